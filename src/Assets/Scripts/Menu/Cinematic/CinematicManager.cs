/*
 * Runs an intro or end cinematic screen as a small state machine driven by the loading-overlay
 * callbacks from UIMenuBase. Start sets Arrive, hooks the animator's StateItemBehavior exit to
 * EndCinematic, localizes the texts and starts music; when the loading screen reports it is not
 * displayed, Arrive becomes Playing. During Playing the validate button first reveals the skip
 * prompt and a second press ends early. Either that or the animation's own end moves to Quit and
 * fades the loading screen in, and once it is fully shown the music stops and the level menu
 * loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CinematicManager : UIMenuBase {

    /// <summary>
    /// None holds only before Start; Arrive waits for the loading screen to clear, Playing accepts
    /// skip input, Quit waits for the fade to finish.
    /// </summary>
    public enum StateCinematic { None, Arrive, Playing, Quit }

    public bool isIntroCinematic = true;



    #region attribute MonoBehavior

    /// <summary>
    /// Cinematic images Text
    /// /!\ En index de 0 - 6
    /// Intro Cinematic := 7 textes
    /// End Cinematic := 4 textes
    /// </summary>
    public List<Text> textCinematic;

    /// <summary>
    /// Text who display the button to skip the cinematic
    /// </summary>
    public Text skiptext;

    #endregion

    #region attribut technique

    /// <summary>
    /// Animator state behaviour whose OnExitState Start points at EndCinematic.
    /// </summary>
    StateItemBehavior endCinematic;

    Animator cinematicAnimator;

    /// <summary>
    /// Boolean to know if the player can skip the cinematic
    /// </summary>
    bool canPass = false;

    /// <summary>
    /// Boolean to know if the cinematic has ended
    /// </summary>
    bool isCinematicEnded = false;

    GameObject skipContainer;

    AudioSourceContainer buttonSource;
    #endregion

    #region attribute state pattern
    StateCinematic currentState = StateCinematic.None;
    #endregion


    // Use this for initialization
    public override void Start () {
        base.Start();

        // Arrive is the state that lets OnNoDisplayLoading start the cinematic.
        this.SetState(StateCinematic.Arrive);

        cinematicAnimator = GetComponent<Animator>();
        // If the animator has no StateItemBehavior this returns null and the next line throws.
        endCinematic = cinematicAnimator.GetBehaviour<StateItemBehavior>();
		endCinematic.OnExitState = EndCinematic;

        skipContainer = HelperGO.GetGOByNameRecursivlyFromParent("SkipContainer",this.gameObject, false);

        // The skip prompt starts hidden and appears on the first validate press.
        skipContainer.SetActive(false);
        this.LoadLoadIngUI();

        SetTextLanguage();

        soundManager.PlayMusic(SoundManager.TypeMusic.MainTheme, 50);

        buttonSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIButton).GetComponent<AudioSourceContainer>();
    }

    void SetTextLanguage() {
        var isFrench = GlobalText.IsFrenchLanguage();

        if (isIntroCinematic)
        {
            // Texts are filled only when the list has exactly 7 entries for the intro or 4 for the
            // end; any other count leaves them untouched, while the skip label is set in every
            // case.
            if (textCinematic != null && textCinematic.Count == 7)
            {
                textCinematic[0].text = GlobalText.GetTextCinematicIntro(0, isFrench);
                textCinematic[1].text = GlobalText.GetTextCinematicIntro(1, isFrench);
                textCinematic[2].text = GlobalText.GetTextCinematicIntro(2, isFrench);
                textCinematic[3].text = GlobalText.GetTextCinematicIntro(3, isFrench);
                textCinematic[4].text = GlobalText.GetTextCinematicIntro(4, isFrench);
                textCinematic[5].text = GlobalText.GetTextCinematicIntro(5, isFrench);
                textCinematic[6].text = GlobalText.GetTextCinematicIntro(6, isFrench);
            }
        } else
        {
            if (textCinematic != null && textCinematic.Count == 4)
            {
                textCinematic[0].text = GlobalText.GetTextCinematicEnd(0, isFrench);
                textCinematic[1].text = GlobalText.GetTextCinematicEnd(1, isFrench);
                textCinematic[2].text = GlobalText.GetTextCinematicEnd(2, isFrench);
                textCinematic[3].text = GlobalText.GetTextCinematicEnd(3, isFrench);
            }
        }

        skiptext.text = isFrench ? "PASSER" : "SKIP";
    }

    #region List Event UiBase
    /// <summary>
    /// Only Arrive reacts, so later loading-hidden callbacks do not restart the cinematic.
    /// </summary>
    protected override void OnNoDisplayLoading()
    {
        switch (currentState)
        {
            case StateCinematic.Arrive:
                this.LaunchCinematic();
                break;
        }
    }
    /// <summary>
    /// Only Quit reacts: this is where the fade begun by EndCinematic finishes and the scene is
    /// left.
    /// </summary>
    protected override void OnFullDisplayLoading()
    {
        switch (this.currentState)
        {
            case StateCinematic.Quit:
                this.QuitCinematic();
                break;
        }
    }
    #endregion


    #region Unity Call

    // Update is called once per frame
    void Update () {
        // Skip input counts only while Playing and before the end has begun.
        if (menuPlayerActions != null && currentState == StateCinematic.Playing && !isCinematicEnded && menuPlayerActions.validate.WasReleased)
        {
            this.OnClickPass();
        }
    }
    #endregion

    #region State pattern function

    void SetState(StateCinematic newState)
    {
        this.currentState = newState;
    }
    #endregion

    #region Player action
    /// <summary>
    /// When player click on the pass button
    /// </summary>
	void OnClickPass()
	{
        // Two presses are needed: the first shows the skip prompt, the second ends the cinematic;
        // the click sound plays on both.
        if (canPass)
        {
            this.EndCinematic();
        } else
        {
            this.canPass = true;
            this.skipContainer.SetActive(true);
        }
        buttonSource.PlayAudioSource("Validated", true);
    }
    #endregion

    #region Cinematc Manager

    /// <summary>
    /// Display cinematic
    /// </summary>
    void LaunchCinematic()
    {
        this.SetState(StateCinematic.Playing);

        isCinematicEnded = false;
    }

    /// <summary>
    /// Event when the cinematic has end		
    /// </summary>
	void EndCinematic()
    {
        // Keeps the animator exit and a skip from both starting the fade; the flag is set either
        // way.
        if (!isCinematicEnded)
        {
            this.SetState(StateCinematic.Quit);

            uiLoadingComponent.FadeIn(1f);
            
        }
        isCinematicEnded = true;
    }

    /// <summary>
    /// Quit the cinematic
    /// </summary>
    protected void QuitCinematic()
    {
        // Music is stopped before leaving for the level menu.
        soundManager.StopCurrentMusic();
        globalManager.ReturnToLevelMenu();
    }
    #endregion
}
