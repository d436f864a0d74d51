/*
 * Shows tutorial steps, each one a named child of Background, inside an animated container; only
 * one step is active at a time. PlayStep shows a step and can start a countdown that Update runs
 * each frame through OnPopUpIsShowWithTimer. When the countdown ends, the container either hides
 * or moves to the one step queued by PlaySteps.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialGameView : MonoBehaviour
{
    private Animator animatorContainer;

    private GameObject background;
    /// <summary>
    /// Step name to its GameObject, built once by InitView from the direct children of Background.
    /// </summary>
    private Dictionary<string, GameObject> dicoStepAvailable = new Dictionary<string, GameObject>();

    AudioSourceContainer popupSource;
    #region timer

    private string nextStep = string.Empty;

    #endregion

    /// <summary>
    /// Non-null only while a timed step is counting; Update calls it every frame.
    /// </summary>
    private PlayerGlobalUI.OnUIEvent OnPopUpIsShowWithTimer;
    private float counter;
    private float counterMaxReach;
    /// <summary>
    /// When two children share a name, an error is logged and only the first is kept as that step.
    /// </summary>
    public void InitView()
    {
        animatorContainer = GetComponent<Animator>();

        background = HelperGO.GetGOByNameRecursivlyFromParent("Background", gameObject);
        for (int i=0; i< background.transform.childCount; i++)
        {
            Transform transform = background.transform.GetChild(i);
            if(!dicoStepAvailable.ContainsKey(transform.name))
            {
                dicoStepAvailable.Add(transform.name, transform.gameObject);
            }
            else
            {
                Debug.LogError("Already Contains step : "+ transform.name);
            }
        }
    }

    public void SetSounds(SoundManager soundManager)
    {
        popupSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>();
    }

    /// <summary>
    /// Asking for a step name that is not in dicoStepAvailable is treated as a request to hide the
    /// tutorial. A timer above zero starts the countdown; zero or any hide stops it.
    /// </summary>
    public void PlayStep(bool enable, string step = "", float timer = 0f, bool forceDisable = false, bool animate = true, bool playSound = true)
    {
        if (forceDisable)
        {
            this.animatorContainer.gameObject.SetActive(false);
        }

        if (enable)
        {
            if(dicoStepAvailable.ContainsKey(step))
            {
                if (playSound)
                {
                    popupSource.PlayAudioSource("pop_up_appear");
                }
                gameObject.SetActive(enable);
                foreach (var replaceInR in dicoStepAvailable.Keys)
                {
                    dicoStepAvailable[replaceInR].SetActive((step == replaceInR));
                }
            }
            else
            {
                enable = false;
            }
            
        }

        if (animate)
        {
            HelperUI.SetUIVisibility(enable, animatorContainer);
        }
        else
        {
            animatorContainer.gameObject.SetActive(enable);
        }

        if (enable)
        {
            if (timer > 0f)
            {
                this.counter = 0f;
                this.counterMaxReach = timer;
                OnPopUpIsShowWithTimer = this.UpdateTimerPopUp;
            }
            else
            {
                OnPopUpIsShowWithTimer = null;
            }
        }

        if (!enable)
        {
            OnPopUpIsShowWithTimer = null;
        }
    }

    /// <summary>
    /// Needs at least two steps: the first is shown with listTime[0] as its duration and the second
    /// is queued; listTime[1] is not read.
    /// </summary>
    public void PlaySteps(List<string> listSteps, List<float> listTime, bool playSound = true)
    {
        nextStep = listSteps[1];
        PlayStep(true, listSteps[0], listTime[0], false, true, playSound);
    }

    void Update()
    {
        if(OnPopUpIsShowWithTimer != null)
        {
            OnPopUpIsShowWithTimer();
        }
    }

    /// <summary>
    /// Example with a 3 second timer: Time.deltaTime is added each frame until the counter reaches
    /// 3. The callback is cleared first, then either the container is hidden or the queued step is
    /// shown with forceDisable and no timer.
    /// </summary>
    public void UpdateTimerPopUp()
    {
        if (counter < counterMaxReach)
        {
            counter+=Time.deltaTime;
        }
        else
        {
            OnPopUpIsShowWithTimer = null;
            if (string.IsNullOrEmpty(nextStep))
            {
                HelperUI.SetUIVisibility(false, animatorContainer);
            }
            else
            {
                PlayStep(true, nextStep, 0f, true);
                nextStep = string.Empty;
            }
        }
    }

    /// <summary>
    /// Steps without a "Joystick" or "Keyboard" child are skipped for that child, and the two
    /// children, when present, are always set opposite to each other.
    /// </summary>
    public void SetUIControllerJoystick(bool isJoystick)
    {
        foreach (var replaceInR in dicoStepAvailable.Keys)
        {
            GameObject go = HelperGO.GetGOByNameRecursivlyFromParent("Joystick", dicoStepAvailable[replaceInR]);
            if(go != null)
            {
                go.gameObject.SetActive(isJoystick);
            }

            go = HelperGO.GetGOByNameRecursivlyFromParent("Keyboard", dicoStepAvailable[replaceInR]);
            if (go != null)
            {
                go.gameObject.SetActive(!isJoystick);
            }

        }
    }
}
