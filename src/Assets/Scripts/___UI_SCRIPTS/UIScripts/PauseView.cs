/*
 * Runs the in-game pause menu. InitView finds child objects by name, wires each button to
 * OnClickButton and builds a navigable remap grid, and Enable then opens or closes the menu with
 * its sound. A click either switches a local panel (command panel, remap panel, or the yes/no
 * confirmation for Retry and MainMenu) or goes out through OnButtonEvent. Update drives two
 * optional per-frame delegates: OnUpdatePauseActive runs one deferred step and clears itself, and
 * OnListenReMapKey polls for the key to remap. InitView must run before SetSounds and Enable, and
 * SetSounds must run before anything opens a popup, because popupSource is set only there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;
using UnityEngine.EventSystems;


public class PauseCloseBehavior: StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}

public class PauseView : MonoBehaviour
{
    public delegate void OnUIEvent(GameObject sender);

    private Animator animatorContainer;
    private InputGamePadForce inputGamePadForce;

    private GameObject menuButtonContainer;

    private CanvasGroup canvasContainer;

    /// <summary>
    /// Holds at most one deferred step for the next Update; each target (ContinueEvent,
    /// SelectContinue, ChangeCommand) sets it back to null so it runs once.
    /// </summary>
    private OnUpdateStateEvent OnUpdatePauseActive;

    private GameObject containerCommand;
    private GameObject commandPC;
    private GameObject commandXbox;
    private GameObject buttonContinue;
    private GameObject buttonBack;
    private GameObject buttonCommand;
    private GameObject buttonCommandChange;
    private GameObject buttonRetry;
    private GameObject buttonMainMenu;
    private GameObject buttonTipsPowerUp;
    private GameObject buttonChrono;
    private List<Button> listButtons = new List<Button>();

    private GameObject containerRemap;
    private GameObject buttonRemap;
    private GameObject buttonEndRemap;
    private GameObject buttonToDefault;
    private Text textChangeCommand;

    public OnGameEvent OnButtonEvent;

    private SoundManager soundManager;
    private AudioSourceContainer popupSource;

    private GameObject popUpContainer;
    private GameObject yesNoContainer;
    private GameObject yesButton;
    private GameObject noButton;
    private InputGamePadForce inputGamePadForcePopUpContainer;
    private CanvasGroup canvasPopUpContainer;

    private Text popUpText;

    /// <summary>
    /// Records which button opened the yes/no popup. Back serves as the "no popup" value, and the
    /// Yes/No handlers act only on Retry or MainMenu.
    /// </summary>
    private UIButtonEvent lastButtonOnLaunchPopUp;


    private OnUpdateStateEvent OnListenReMapKey;
    private ReMapKey currentRemapKey;
    private Dictionary<ReMapKey, Button> remapButtonsDico;
    private GameObject textPushAKey;
    /// <summary>
    /// Remap capture state: counterBeforeListen adds unscaled seconds until it reaches
    /// tresholdBeforeCanListen, and isPressed marks that a press has already been seen.
    /// </summary>
    private float counterBeforeListen = 0;
    private float tresholdBeforeCanListen = 0.5f;
    private bool isPressed = false;

    public void Start()
    {
        
    }


    void Update()
    {
        if (OnUpdatePauseActive != null)
            OnUpdatePauseActive();


        if (OnListenReMapKey != null)
            OnListenReMapKey();

    }

    //Public Function//

    #region InitView

    public void InitView(GameObject popUpContainer)
    {
        // Cleared first so a second InitView rebuilds the list instead of appending another copy
        // of every button.
        listButtons.Clear();

        gameObject.SetActive(true);

        animatorContainer = GetComponent<Animator>();
        inputGamePadForce = GetComponent<InputGamePadForce>();

        canvasContainer = GetComponent<CanvasGroup>();

        //Button Command

        containerCommand = HelperGO.GetGOByNameRecursivlyFromParent("CommandContainer", gameObject);
        commandXbox = HelperGO.GetGOByNameRecursivlyFromParent("XboxControl", containerCommand);
        commandPC = HelperGO.GetGOByNameRecursivlyFromParent("PCControl", containerCommand);
        buttonCommandChange = InitButton(containerCommand, UIButtonEvent.ChangeCommand, ref listButtons);
        textChangeCommand = buttonCommandChange.GetComponentInChildren<Text>();
        buttonBack = InitButton(containerCommand, UIButtonEvent.Back, ref listButtons);
        buttonRemap = InitButton(containerCommand, UIButtonEvent.ReMap, ref listButtons);
        //Button Pause

        menuButtonContainer = HelperGO.GetGOByNameRecursivlyFromParent("MenuButton", gameObject);

        buttonContinue = InitButton(menuButtonContainer, UIButtonEvent.Continue, ref listButtons);
        buttonRetry = InitButton(menuButtonContainer, UIButtonEvent.Retry, ref listButtons);
        buttonMainMenu = InitButton(menuButtonContainer, UIButtonEvent.MainMenu, ref listButtons);
        buttonCommand = InitButton(menuButtonContainer, UIButtonEvent.Command, ref listButtons);
        buttonChrono = InitButton(menuButtonContainer, UIButtonEvent.EnableChrono, ref listButtons);
        buttonTipsPowerUp = InitButton(menuButtonContainer, UIButtonEvent.EnablePowerUpTips, ref listButtons);

        // Also adds EndReMap and ToDefault to listButtons, so EnableButtons and SetSounds cover
        // them.
        InitButtonRemap();

        // The menu starts inert: not interactable, no gamepad forcing, nothing selected, and every
        // listed button inactive until Enable(true).
        canvasContainer.interactable = false;
        inputGamePadForce.enabled = false;

        EventSystem.current.SetSelectedGameObject(null);

        EnableButtons(false);

        //PopUp

        this.popUpContainer = popUpContainer;       
        yesNoContainer = HelperGO.GetGOByNameRecursivlyFromParent("YesNoButton", popUpContainer);
        inputGamePadForcePopUpContainer = yesNoContainer.GetComponent<InputGamePadForce>();
        canvasPopUpContainer = yesNoContainer.GetComponent<CanvasGroup>();
        yesButton = HelperGO.GetGOByNameRecursivlyFromParent("Yes", yesNoContainer);
        noButton = HelperGO.GetGOByNameRecursivlyFromParent("No", yesNoContainer);
        popUpContainer.SetActive(false);

        popUpText = HelperGO.GetGOByNameRecursivlyFromParent("PopUpText", popUpContainer).GetComponent<Text>();

        UpdateText();
    }

    void UpdateText()
    {
        bool displayFrenchText = GlobalText.IsFrenchLanguage();

        TextInGame textInGame = GetComponent<TextInGame>();
        if (textInGame != null)
            textInGame.SetLanguage(displayFrenchText);
    }

    /// <summary>
    /// Finds the child named exactly after the enum value and registers a click listener that
    /// passes that value to OnClickButton. It then adds the Button to the supplied list and returns
    /// the GameObject so callers can keep it for selection.
    /// </summary>
    public GameObject InitButton(GameObject container, UIButtonEvent nameButton, ref List<Button> buttons)
    {
        GameObject button = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);

        Button buttonComponent = button.GetComponent<Button>();
        buttonComponent.onClick.AddListener(() => OnClickButton(nameButton));
        buttons.Add(buttonComponent);

        return button;
    }

    #endregion

    #region ButtonEvent


    /// <summary>
    /// Continue and ChangeCommand are not raised here; they are stored in OnUpdatePauseActive and
    /// raised on the next Update. Retry and MainMenu open the confirmation, while Command, Back,
    /// ReMap and EndReMap switch panels locally. Anything else, such as ToDefault or the chrono and
    /// tips toggles, goes to OnButtonEvent when it has a subscriber.
    /// </summary>
    public void OnClickButton(UIButtonEvent sender)
    {
        if (sender == UIButtonEvent.Continue)
        {
            OnUpdatePauseActive = new OnUpdateStateEvent(ContinueEvent);
        }
        else if (sender == UIButtonEvent.Retry || sender == UIButtonEvent.MainMenu)
        {
            // Set before LauncPopUp because EnablePopUp builds the popup texts from it.
            lastButtonOnLaunchPopUp = sender;
            LauncPopUp(true, null);
        }
        else if (sender == UIButtonEvent.Command)
        {
            EnablePopUpCommand(true);
        }
        else if (sender == UIButtonEvent.ChangeCommand)
        {
            OnUpdatePauseActive = new OnUpdateStateEvent(ChangeCommand);
        }
        else if (sender == UIButtonEvent.Back)
        {
            containerCommand.SetActive(false);
            EventSystem.current.SetSelectedGameObject(buttonCommand);
        }
        else if (sender == UIButtonEvent.ReMap)
        {
            EnablePopUpRemap(true, true);
        }
        else if (sender == UIButtonEvent.EndReMap)
        {
            EnablePopUpRemap(false, true);
        }
        else if (OnButtonEvent != null)
        {
            OnButtonEvent(GameEvent.UIEvent, sender);
        }
    }


    /// <summary>
    /// Clears itself before raising the event, so the event fires once. OnButtonEvent is called
    /// here without a null test, so a subscriber must be attached before Continue is clicked.
    /// </summary>
    private void ContinueEvent()
    {
        OnUpdatePauseActive = null;
        OnButtonEvent(GameEvent.UIEvent, UIButtonEvent.Continue);
    }

    /// <summary>
    /// Scheduled by Enable(true), so Continue is selected on the frame after the menu opens rather
    /// than within that call.
    /// </summary>
    private void SelectContinue()
    {
        OnUpdatePauseActive = null;

        EventSystem.current.SetSelectedGameObject(buttonContinue);
    }

    #endregion 

    public void Enable(bool enable, bool canRetry = false)
    {
        // Reset so a Retry or MainMenu left over from an earlier pause cannot drive the yes/no
        // handlers.
        lastButtonOnLaunchPopUp = UIButtonEvent.Back;

        // Music is set with -30 while paused and restored on close; this block is skipped until
        // SetSounds has supplied a SoundManager.
        if (soundManager != null)
        {
            if (enable)
            {
                popupSource.PlayAudioSource("pause_opening");
                soundManager.SetMusicSound(-30);
            }
            else
            {
                soundManager.RestoreMusicSound();
            }
        }


        EventSystem.current.SetSelectedGameObject(null);
        if (enable)
        {
            EnableButtons(enable);
            ConnectPopUp();

            // Retry is interactable only when the caller passes canRetry, which defaults to false.
            Button retry = buttonRetry.GetComponent<Button>();
            if (retry != null)
                retry.interactable = canRetry;

            OnUpdatePauseActive = new OnUpdateStateEvent(SelectContinue);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
            // Closing the pause also closes any open yes/no confirmation.
            EnablePopUp(false);
        }

        if (inputGamePadForce != null)
            inputGamePadForce.enabled = enable;

        canvasContainer.interactable = enable;

        

        // Both sub-panels are hidden on every call, whether opening or closing; passing false
        // keeps EnablePopUpRemap from reopening the command panel.
        containerCommand.SetActive(false);
        EnablePopUpRemap(false, false);
        HelperUI.SetUIVisibility(enable, animatorContainer);
    }


    #region PopUpQuitRetry

    /// <summary>
    /// Runs on every Enable(true); each Yes/No button's click listeners are cleared before its
    /// handler is registered again.
    /// </summary>
    private void ConnectPopUp()
    {
        HelperUI.ClearListenersOnClick(yesButton);
        HelperUI.InitButton<string>(yesNoContainer, "Yes", OnClickYesButtonPopUp);
        HelperUI.ClearListenersOnClick(noButton);
        HelperUI.InitButton<string>(yesNoContainer, "No", OnClickNoButtonPopUp);
    }


    /// <summary>
    /// Must follow InitView, since it walks listButtons, the Yes/No buttons and remapButtonsDico,
    /// all filled there. It also sets popupSource, which EnablePopUp, EnablePopUpRemap and
    /// UpdateListenRemap play through.
    /// </summary>
    public void SetSounds(SoundManager soundManager)
    {
        this.soundManager = soundManager;

        //Init juciness sound in UI
        foreach (Button item in listButtons)
        {
            HelperUI.ConnectSound(item, soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
            HelperUI.ConnectSound(item, soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
        }

        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);

        HelperUI.ConnectSound(noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
        HelperUI.ConnectSound(noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);

        popupSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>();

        foreach (ReMapKey key in remapButtonsDico.Keys)
        {
            HelperUI.ConnectSound(remapButtonsDico[key], soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
            HelperUI.ConnectSound(remapButtonsDico[key], soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
        }
    }


    /// <summary>
    /// Toggles every registered button, including the ones inside the command and remap panels.
    /// </summary>
    public void EnableButtons(bool enable)
    {
        foreach (Button item in listButtons)
        {
            item.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Back is selected in both directions. On opening, the panel is activated before the
    /// selection; on closing, it is deactivated after it. EnablePopUpRemap calls this with false
    /// and then replaces the selection with End.
    /// </summary>
    private void EnablePopUpCommand(bool enable)
    {
        if (enable)
            containerCommand.SetActive(enable);

        EventSystem.current.SetSelectedGameObject(buttonBack);

        if (!enable)
            containerCommand.SetActive(enable);
    }

    private void ChangeCommand()
    {
        OnUpdatePauseActive = null;
        OnButtonEvent(GameEvent.UIEvent, UIButtonEvent.ChangeCommand);
    }

    /// <summary>
    /// commandPC.activeSelf already reflects the line above, so the label is chosen with true when
    /// no controller is present.
    /// </summary>
    public void SetUIControllerJoystick(bool thereIsController)
    {
        commandPC.SetActive(!thereIsController);
        commandXbox.SetActive(thereIsController);
        textChangeCommand.text = GlobalText.GetTextButtonControllerKeyBoard(commandPC.activeSelf);
    }

    /// <summary>
    /// Acts only when Retry or MainMenu opened the popup: it closes the popup and forwards that
    /// button with an extra true argument. The name parameter is not read.
    /// </summary>
    private void OnClickYesButtonPopUp(string name)
    {
        switch (lastButtonOnLaunchPopUp)
        {
            case UIButtonEvent.Retry:
            case UIButtonEvent.MainMenu:
                EventSystem.current.SetSelectedGameObject(null);
                EnablePopUp(false);
                if (OnButtonEvent != null)
                    OnButtonEvent(GameEvent.UIEvent, lastButtonOnLaunchPopUp, true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Declining resets the source to Back and closes the popup through LauncPopUp, which also
    /// gives input back to the main panel.
    /// </summary>
    private void OnClickNoButtonPopUp(string name)
    {
        switch (lastButtonOnLaunchPopUp)
        {
            case UIButtonEvent.Retry:
                lastButtonOnLaunchPopUp = UIButtonEvent.Back;
                LauncPopUp(false, buttonRetry);
                break;
            case UIButtonEvent.MainMenu:
                lastButtonOnLaunchPopUp = UIButtonEvent.Back;
                LauncPopUp(false, buttonMainMenu);
                break;
            default:
                break;

        }
    }



    /// <summary>
    /// The main panel's interactable state and gamepad forcing are always the opposite of the
    /// popup's, so only one of the two takes input. The selection set here is followed by
    /// EnablePopUp's own selection call.
    /// </summary>
    private void LauncPopUp(bool enable, GameObject buttonGo)
    {
        canvasContainer.interactable = !enable;
        inputGamePadForce.enabled = !enable;
        EventSystem.current.SetSelectedGameObject(buttonGo);
        EnablePopUp(enable);
    }

    /// <summary>
    /// Opening plays the sound, shows the Yes/No buttons and container, fills the texts, then gives
    /// the popup input and selects No. Closing removes input and selection before hiding the
    /// container.
    /// </summary>
    private void EnablePopUp(bool enable)
    {
        if (enable)
        {
            popupSource.PlayAudioSource("pop_up_appear");
            yesButton.SetActive(true);
            noButton.SetActive(true);
            popUpContainer.SetActive(true);
            SetTextPopUp();
        }
        inputGamePadForcePopUpContainer.enabled = enable;
        canvasPopUpContainer.interactable = enable;
        EventSystem.current.SetSelectedGameObject(enable ? noButton : null);
        if (!enable)
        {
            popUpContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Index 0 is the question, 1 the Yes label and 2 the No label, all chosen by
    /// lastButtonOnLaunchPopUp.
    /// </summary>
    private void SetTextPopUp()
    {
        popUpText.text = GlobalText.GetTextPopUp_PauseGame(lastButtonOnLaunchPopUp, 0);
        yesButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUp_PauseGame(lastButtonOnLaunchPopUp, 1);
        noButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUp_PauseGame(lastButtonOnLaunchPopUp, 2);
    }

    #endregion


    #region TipsPowerUp

    public void SetTextEnableTipsPowerUpButton(bool enable)
    {
        buttonTipsPowerUp.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPowerUpTipsButton(enable);
    }

    public void SetTextShowChrono(bool enable)
    {
        buttonChrono.GetComponentInChildren<Text>(true).text = GlobalText.GetTextShowChrono(enable);
    }

    #endregion

    #region Remap

    /// <summary>
    /// Wires End and ToDefault, then walks the children of GridReMapButton. Each child is
    /// registered as a remap button and given explicit navigation for a two-column layout whose
    /// first column ends at middleButtonIndex.
    /// </summary>
    private void InitButtonRemap()
    {
        containerRemap = HelperGO.GetGOByNameRecursivlyFromParent("ReMapContainer", gameObject);
        textPushAKey = HelperGO.GetGOByNameRecursivlyFromParent("TextPushAKey", containerRemap);

        buttonEndRemap = InitButton(containerRemap, UIButtonEvent.EndReMap, ref listButtons);
        Button endButton = buttonEndRemap.GetComponent<Button>();
        buttonToDefault = InitButton(containerRemap, UIButtonEvent.ToDefault, ref listButtons);



        //Init all remap buttons
        GameObject remapContainer = HelperGO.GetGOByNameRecursivlyFromParent("GridReMapButton", containerRemap);
        remapButtonsDico = new Dictionary<ReMapKey, Button>();

        // Only children that connected successfully become previousButton, so a skipped child does
        // not break the vertical chain.
        Button previousButton = null;
        int buttonCount = remapContainer.transform.childCount;
        int lastIndex = buttonCount - 1;
        // Last index of the first column: with 8 children it is 3, so children 0 to 3 form the
        // left column and 4 to 7 the right.
        int middleButtonIndex = buttonCount / 2 - 1;
        

        for (int i = 0; i < buttonCount; i++)
        {
            Transform buttonTrans = remapContainer.transform.GetChild(i);
            Button curButton = ConnectRemapButton(buttonTrans.gameObject, HelperGO.GetEnumFromString<ReMapKey>(buttonTrans.name));

            if (curButton != null)
            {
                //Navigation verticale
                Navigation nav = curButton.navigation;

                if (previousButton != null)
                {
                    Navigation navPrev = previousButton.navigation;

                    // Filled only when empty, so the End link already given to the first column's
                    // last button survives when the next button is processed.
                    if (navPrev.selectOnDown == null)
                    {
                        navPrev.selectOnDown = curButton;
                        previousButton.navigation = navPrev;
                    }

                    nav.selectOnUp = previousButton;
                }

                //Navigation horizontale
                if (i > middleButtonIndex)
                {
                    // The left partner is found by ReMapKey value i - middleButtonIndex, not by
                    // child index: with 8 children, child 4 looks for value 1 and child 7 for
                    // value 4.
                    int indexLeft = i - middleButtonIndex;

                    // With two or three children middleButtonIndex is 0, so indexLeft equals i and
                    // no horizontal link is made.
                    if (indexLeft != i)
                    {
                        ReMapKey keyRef = (ReMapKey)indexLeft;
                        if (remapButtonsDico.ContainsKey(keyRef))
                        {
                            Button buttonLeft = remapButtonsDico[keyRef];

                            Navigation navLeft = buttonLeft.navigation;

                            navLeft.selectOnRight = curButton;
                            buttonLeft.navigation = navLeft;

                            nav.selectOnLeft = buttonLeft;
                        }
                    }
                }

                // Navigation vers le bas
                if (i == lastIndex || i == middleButtonIndex)
                {
                    // The bottom of each column leads down to End, and End's up link goes to the
                    // bottom of the first column.
                    nav.selectOnDown = endButton;
                    if (i == middleButtonIndex)
                    {
                        Navigation navEnd = endButton.navigation;
                        navEnd.selectOnUp = curButton;
                        endButton.navigation = navEnd;
                    }
                }


                // Navigation is a struct, so the edited copy has to be assigned back, as with the
                // neighbours above.
                curButton.navigation = nav;


                previousButton = curButton;
            }
        }
    }

    /// <summary>
    /// Returns null and registers nothing for ReMapKey.None, or for a key already in the
    /// dictionary, which also logs an error. Otherwise it turns the button's Light child off, wires
    /// its click to OnClickRemapButton, stores it and writes its command label.
    /// </summary>
    private Button ConnectRemapButton(GameObject container, ReMapKey nameButton)
    {
        if (nameButton != ReMapKey.None)
        {
            if (!remapButtonsDico.ContainsKey(nameButton))
            {
                GameObject button = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);

                GameObject light = HelperGO.GetGOByNameRecursivlyFromParent("Light", button);
                light.SetActive(false);

                Button buttonComponent = button.GetComponent<Button>();
                buttonComponent.onClick.AddListener(() => OnClickRemapButton(nameButton));

                remapButtonsDico.Add(nameButton, buttonComponent);

                GameObject textCommand = HelperGO.GetGOByNameRecursivlyFromParent("TextCommand", button);
                

                if (textCommand != null)
                {
                    Text textCommandComp = textCommand.GetComponent<Text>();
                    textCommandComp.text = GlobalText.GetTextReMapKey_PauseGame(nameButton);
                }

                return buttonComponent;
            }
            else
                Debug.LogError("Dictionary remap button already contain : " + nameButton);
        }
        return null;
    }

    /// <summary>
    /// Always cancels any pending key capture and hides the prompt first. Opening shows the remap
    /// panel, hides the command panel and selects End. Closing clears the selection, reopens the
    /// command panel (selecting Back) only when enableCommandPopup is true, as for an EndReMap
    /// click but not from Enable, and then hides the remap panel.
    /// </summary>
    private void EnablePopUpRemap(bool enable, bool enableCommandPopup)
    {
        currentRemapKey = ReMapKey.None;
        EnableListenerRemap(false);
        EnablePushAKeyText(false);
        if (enable)
        {
            popupSource.PlayAudioSource("pop_up_appear");
            containerRemap.SetActive(true);
            EnablePopUpCommand(false);
        }

        EventSystem.current.SetSelectedGameObject(enable ? buttonEndRemap : null);
        if (!enable)
        {
            if (enableCommandPopup)
                EnablePopUpCommand(true);

            containerRemap.SetActive(false);
        }
    }


    /// <summary>
    /// Stores the key, turns off gamepad forcing and clears the selection, then shows the prompt
    /// with the command's label and starts polling in Update.
    /// </summary>
    private void OnClickRemapButton(ReMapKey remap)
    {
        if (remap != ReMapKey.None)
        {
            currentRemapKey = remap;
            DisableInteract();
            EnablePushAKeyText(true, GetTextCommand(remap));
            EnableListenerRemap(true);
        }
    }

    private string GetTextCommand(ReMapKey remap)
    {
        if (remapButtonsDico.ContainsKey(remap))
        {
            GameObject textCommand = HelperGO.GetGOByNameRecursivlyFromParent("TextCommand", remapButtonsDico[remap].gameObject);
            if (textCommand != null)
            {
                Text textCommandComp = textCommand.GetComponent<Text>();
                return textCommandComp.text;
            }
        }

        return string.Empty;
    }

    private void DisableInteract()
    {
        inputGamePadForce.enabled = false;
        EventSystem.current.SetSelectedGameObject(null);
    }

    private void EnablePushAKeyText(bool enable, string name = "")
    {
        textPushAKey.SetActive(enable);

        GameObject textKey = HelperGO.GetGOByNameRecursivlyFromParent("TextKey", textPushAKey);
        if (textKey != null)
        {
            Text textKeyTemp = textKey.GetComponent<Text>();
            textKeyTemp.text = "\"" + name + "\"";
        }
    }

    private void EnableListenerRemap(bool enable)
    {
        // Both fields are reset on start and on stop, so each capture waits the full delay again.
        counterBeforeListen = 0;
        isPressed = false;
        if (enable)
        {
            OnListenReMapKey = new OnUpdateStateEvent(UpdateListenRemap);
        }
        else
        {
            OnListenReMapKey = null;
        }
    }

    /// <summary>
    /// Waits tresholdBeforeCanListen (0.5) seconds of unscaled time, so the delay still elapses
    /// when Time.timeScale is 0. The first frame with any key pressed only sets isPressed; the
    /// capture happens on a later frame that also has a key pressed.
    /// </summary>
    private void UpdateListenRemap()
    {
        if (counterBeforeListen >= tresholdBeforeCanListen)
        {
            if (InputManager.AnyKeyIsPressed)
            {
                if (isPressed)
                {
                    EnableListenerRemap(false);

                    KeyCombo keyCombo = KeyCombo.Detect(true);
                    Debug.Log(keyCombo.ToString());

                    inputGamePadForce.enabled = true;
                    popupSource.PlayAudioSource("pop_up_appear");
                    // On success the remapped button is reselected, and ReMap is forwarded with
                    // the key and the detected combo as text. Without a current key, End is
                    // selected and an error is logged.
                    if (currentRemapKey != ReMapKey.None && remapButtonsDico.ContainsKey(currentRemapKey))
                    {
                        EventSystem.current.SetSelectedGameObject(remapButtonsDico[currentRemapKey].gameObject);
                        if (OnButtonEvent != null)
                            OnButtonEvent(GameEvent.UIEvent, UIButtonEvent.ReMap, currentRemapKey, keyCombo.ToString());
                    }
                    else
                    {
                        EventSystem.current.SetSelectedGameObject(buttonEndRemap);
                        Debug.LogError("Erreur aucune key map selected !");
                    }

                    EnablePushAKeyText(false);
                }
                else
                {
                    isPressed = true;
                }
            }
        }
        else
        {
            counterBeforeListen += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Writes each mapped name into the InputKeyboard text of the matching remap button. A null
    /// dictionary does nothing, and keys without a button are skipped.
    /// </summary>
    public void UpdateTextKeyMap(Dictionary<ReMapKey, string> mappedKeyDico)
    {
        if (mappedKeyDico != null)
        {
            foreach (ReMapKey key in mappedKeyDico.Keys)
            {
                if (remapButtonsDico.ContainsKey(key))
                {
                    GameObject textKeyGo = HelperGO.GetGOByNameRecursivlyFromParent("InputKeyboard", remapButtonsDico[key].gameObject);
                    if (textKeyGo != null)
                    {
                        Text textKey = textKeyGo.GetComponent<Text>();
                        textKey.text = mappedKeyDico[key];
                    }
                }
            }
        }
    }

    #endregion
}
