/*
 * Runs the end-of-level results screen as a chain of animation callbacks: Launch shows the title,
 * then the mystery slots appear one by one, then the bonus counter counts up, then the menu with
 * the next-level button becomes usable. Each step hands over to the next either through
 * HelperUI.Connect on a container or by setting OnExitState on a StateItemBehavior, so the order
 * only works if the animator states exist and exit. InitView must run before anything else, and
 * SetSounds before any step that plays audio. Pressing next level first walks through the queued
 * unlock events as yes-only pop-ups, then raises OnButtonEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

public class EndGameView : MonoBehaviour
{
    private InputGamePadForce inputGamePadForce;
    private CanvasGroup canvasContainer;

    #region event

    public delegate void OnUIEvent(GameObject sender);

    #endregion

    /// <summary>
    /// Raised with GameEvent.UIEvent and UIButtonEvent.NextLevel once the pop-ups are done; when
    /// nothing is subscribed, OnClickButton does nothing at all.
    /// </summary>
    public OnGameEvent OnButtonEvent;

    #region GameObject
    private GameObject uiNextLevelButton;

    private GameObject buttonContainer;
    private GameObject titleContainer;

    private GameObject mysteryContainer;
    private Dictionary<int, GameObject> mysteryObjects;
    /// <summary>
    /// Slot number to whether that slot is revealed; EnableEndGame replaces it with the caller's
    /// dictionary, which may be null. EnableItemMystery reads keys up to 4, so any dictionary given
    /// needs entries for every key from the revealed slot up to 4.
    /// </summary>
    private Dictionary<int, bool> dicoDataMystery = new Dictionary<int, bool>()
    {
        {1, true},
        {2, true},
        {3, true},
        {4, true},
    };
    /// <summary>
    /// -1 skips the mystery container entirely; 0 shows it but reveals no slot; a positive value
    /// plays the slot reveals.
    /// </summary>
    private int currentMaxMystery = 4;
    /// <summary>
    /// Key of the next slot to reveal; a value with no slot key (0 after a reset, or past the last
    /// slot) sends ProcessEndEventMystery on to the bonus container.
    /// </summary>
    private int currentIndexMystery;

    private GameObject bonusContainer;
    /// <summary>
    /// Number the bonus counter counts up to; currentTotalBonus is only the denominator shown after
    /// the slash.
    /// </summary>
    private int currentMaxBonus = 7;
    private int currentIndexBonus;
    private int currentTotalBonus = 7;
    #endregion

    List<Button> listButtons = new List<Button>();

    #region pop up yes/no
    private GameObject popUpContainer;
    private GameObject yesNoContainer;
    private GameObject yesButton;
    private GameObject noButton;
    private InputGamePadForce inputGamePadForcePopUpContainer;
    private CanvasGroup canvasPopUpContainer;
    private Text popUpText;
    #endregion

    List<UnlockEvent> unlockEvents = new List<UnlockEvent>();
    #region Sound
    private SoundManager soundManager;
    private AudioSourceContainer buttonSource;
    private AudioSourceContainer popupSource;

    #endregion

    #region Button event
    /// <summary>
    /// Position in unlockEvents of the next pop-up to show; reset by SetUnlockEvent.
    /// </summary>
    private int currentIndexUnlockEvent;
    #endregion

    /// <summary>
    /// Caches components and named children and wires the next-level button into listButtons. Slots
    /// are numbered from 1 in child order, counting only children whose name contains "Slot", so
    /// three such children among five give keys 1, 2, 3. The pop-up is hidden here so it only
    /// appears through EnablePopUp.
    /// </summary>
    public void InitView(GameObject popUpContainer)
    {
        listButtons = new List<Button>();
        gameObject.SetActive(true);
        Animator animator = gameObject.GetComponent<Animator>();
        inputGamePadForce = GetComponent<InputGamePadForce>();
        canvasContainer = GetComponent<CanvasGroup>();

        #region init view
        GameObject viewContainer = HelperGO.GetGOByNameRecursivlyFromParent("ResultContainer", gameObject);
        mysteryContainer = HelperGO.GetGOByNameRecursivlyFromParent("MysteryContainer", viewContainer);
        GameObject mysterySlotContainer = HelperGO.GetGOByNameRecursivlyFromParent("MysterySlotContainer", mysteryContainer);
        mysteryObjects = new Dictionary<int, GameObject>();
        int currentIndexMystery = 1;
        for(int i=0; i< mysterySlotContainer.transform.childCount; i++)
        {
            GameObject go = mysterySlotContainer.transform.GetChild(i).gameObject;
            if(go.name.Contains("Slot"))
            {
                mysteryObjects.Add(currentIndexMystery, go);
                currentIndexMystery++;
            }
        }

        bonusContainer = HelperGO.GetGOByNameRecursivlyFromParent("BonusContainer", viewContainer);
        titleContainer = HelperGO.GetGOByNameRecursivlyFromParent("Title", viewContainer);
        buttonContainer = HelperGO.GetGOByNameRecursivlyFromParent("MenuButtonBackGround", viewContainer);
        uiNextLevelButton = HelperUI.InitButton(buttonContainer, UIButtonEvent.NextLevel, OnClickButton, ref listButtons);
        #endregion
        #region init pop up
        this.popUpContainer = popUpContainer;
        yesNoContainer = HelperGO.GetGOByNameRecursivlyFromParent("YesNoButton", popUpContainer);
        inputGamePadForcePopUpContainer = yesNoContainer.GetComponent<InputGamePadForce>();
        canvasPopUpContainer = yesNoContainer.GetComponent<CanvasGroup>();
        yesButton = HelperGO.GetGOByNameRecursivlyFromParent("Yes", yesNoContainer);
        noButton = HelperGO.GetGOByNameRecursivlyFromParent("No", yesNoContainer);

        popUpContainer.SetActive(false);

        popUpText = HelperGO.GetGOByNameRecursivlyFromParent("PopUpText", popUpContainer).GetComponent<Text>();
        #endregion
    }

    /// <summary>
    /// Locks the canvas, gamepad input and selection before branching so the player cannot press
    /// again while pop-ups or the level change run; ProcessEndMenu is what unlocks them.
    /// </summary>
    public void OnClickButton(UIButtonEvent sender)
    {
        if (sender == UIButtonEvent.NextLevel)
        {
            if (OnButtonEvent != null)
            {
                canvasContainer.interactable = false;
                inputGamePadForce.enabled = false;
                EventSystem.current.SetSelectedGameObject(null);

                if (unlockEvents.Count == 0)
                {
                    LaunchNextLevel();
                }
                else
                {
                    LaunchUnlockPopUp();
                }
            }
        }
    }

    private void LaunchNextLevel()
    {
        if (OnButtonEvent != null)
        {
            OnButtonEvent(GameEvent.UIEvent, UIButtonEvent.NextLevel);
        }
    }

    /// <summary>
    /// Stores the counts and mystery data used later by Launch and its callbacks. Input stays
    /// locked even when enabling, because the menu only becomes interactive at the end of the
    /// animation chain.
    /// </summary>
    public void EnableEndGame(bool enable, int currentMysteryObject = 0, Dictionary<int,bool> dicoDataMystery = null, int currentBonusObject = 0, int totalBonusObject = 0, bool thereIsTwoPlayer = false)
    {
        EnableButtons(enable);
        gameObject.SetActive(enable);
        inputGamePadForce.enabled = false;
        EventSystem.current.SetSelectedGameObject(null);
        canvasContainer.interactable = false;
        currentMaxMystery = currentMysteryObject;
        currentMaxBonus = currentBonusObject;
        currentTotalBonus = totalBonusObject;
        this.dicoDataMystery = dicoDataMystery;

        if(enable)
        {
            ConnectPopUp();
        }
    }

    /// <summary>
    /// The Yes listeners are cleared before InitButton registers OnClickYesButtonPopUp again, so
    /// calling EnableEndGame more than once should not stack click handlers.
    /// </summary>
    private void ConnectPopUp()
    {
        HelperUI.ClearListenersOnClick(yesButton);
        yesButton = HelperUI.InitButton<string>(yesNoContainer, "Yes", OnClickYesButtonPopUp);
    }

    /// <summary>
    /// Resets all containers to hidden, then shows the title with DisplayMysteryContainer
    /// registered as the next step through HelperUI.
    /// </summary>
    public void Launch()
    {
        ResetAnimation();
        HelperUI.Connect(titleContainer, DisplayMysteryContainer);
        HelperUI.SetUIVisibility(true, titleContainer);
    }

    /// <summary>
    /// With currentMaxMystery at -1 the mystery container is never shown; after a reset
    /// currentIndexMystery is 0, which is no slot key, so ProcessEndEventMystery goes straight to
    /// the bonus container.
    /// </summary>
    public void DisplayMysteryContainer()
    {
        if (currentMaxMystery != -1)
        {
            HelperUI.Connect(mysteryContainer, ProcessEndEventOpen);
            HelperUI.SetUIVisibility(true, mysteryContainer);
        }
        else
        {
            if (currentTotalBonus > 0)
            {
                currentIndexBonus = 0;
                ProcessEndEventMystery();
            }
            else
            {
                DisplayEndMenu();
            }
        }
    }

    /// <summary>
    /// Same fallback as DisplayMysteryContainer, reached after the mystery container has been shown
    /// but with zero slots to reveal.
    /// </summary>
    public void ProcessEndEventOpen()
    {
        if (currentMaxMystery > 0)
        {
            StartEndAnimation();
        }
        else
        {
            if (currentTotalBonus > 0)
            {
                currentIndexBonus = 0;
                ProcessEndEventMystery();
            }
            else
            {
                DisplayEndMenu();
            }
        }
    }

    /// <summary>
    /// Reveals the first slot whose entry in dicoDataMystery is true and sends a Disappear trigger
    /// to every other slot. Example with {1:true, 2:false, 3:true, 4:false}: slot 1 appears, and
    /// EnableItemMystery leaves currentIndexMystery at 3 for the next reveal.
    /// </summary>
    public void StartEndAnimation()
    {
        
        GameObject textEndOpen = HelperGO.GetGOByNameRecursivlyFromParent("Text", bonusContainer);
        Text textOpen = textEndOpen.GetComponent<Text>();
        textOpen.text = currentIndexBonus + "/"+ currentTotalBonus;

        bool foundAMysteryToEnable = false;
        foreach(int index in mysteryObjects.Keys)
        {
            GameObject gameObjectMystery = mysteryObjects[index];
            if (!foundAMysteryToEnable && dicoDataMystery != null && dicoDataMystery[index])
            {
                currentIndexMystery = index;
                foundAMysteryToEnable = true;
                EnableItemMystery(true, gameObjectMystery);
            }
            else
            {
                EnableItemMystery(false, gameObjectMystery);
            }
        }

        if (!foundAMysteryToEnable)
        {
            Debug.LogError("BIG FAT ERROR");
        }
    }

    /// <summary>
    /// Puts every container and counter back to its starting state so Launch can replay the whole
    /// sequence.
    /// </summary>
    public void ResetAnimation()
    {
        currentIndexMystery = 0;
        foreach (int index in mysteryObjects.Keys)
        {
            EnableItemMystery(false, mysteryObjects[index]);
        }

        #region reset for bonus
        currentIndexBonus = 0;
        GameObject textEndOpen = HelperGO.GetGOByNameRecursivlyFromParent("Text", bonusContainer);
        Text textOpen = textEndOpen.GetComponent<Text>();
        textOpen.text = currentIndexBonus + "/" + currentTotalBonus;
        #endregion

        EventSystem.current.SetSelectedGameObject(null);
        HelperUI.SetUIVisibility(false, titleContainer);
        HelperUI.SetUIVisibility(false, buttonContainer);
        HelperUI.SetUIVisibility(false, bonusContainer);
        HelperUI.SetUIVisibility(false, mysteryContainer);
    }

    #region mystery
    /// <summary>
    /// On enable, plays the reveal and sets ProcessEndEventMystery to run when the slot's state
    /// exits. It then moves currentIndexMystery past every false entry up to key 4. Example: from 3
    /// with {3:true, 4:false}, the increment gives 4, entry 4 is false, so it ends at 5, which is
    /// no slot key and leads to the bonus step.
    /// </summary>
    private void EnableItemMystery(bool enable, GameObject slot)
    {
        Animator animatorMystery = slot.GetComponent<Animator>();
        
        if (enable)
        {
            buttonSource.PlayAudioSource("obtained");
            animatorMystery.SetTrigger("Appear");
            animatorMystery.SetBool("Disappear", false);
            StateItemBehavior stateMachine = animatorMystery.GetBehaviour<StateItemBehavior>();
            // GetBehaviour returns the first StateItemBehavior on this animator, so the slot's
            // controller needs one on the state whose exit should continue the chain.
            stateMachine.OnExitState = this.ProcessEndEventMystery;

            currentIndexMystery++;

            for (int i= currentIndexMystery; i <= 4; i++)
            {
                if(!dicoDataMystery[i])
                {
                    currentIndexMystery++;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            animatorMystery.SetTrigger("Disappear");
            animatorMystery.SetBool("Appear", false);
        }
    }

    /// <summary>
    /// Called for each slot's exit in turn; once currentIndexMystery matches no slot, the bonus
    /// container is shown with EnableItemBonus as its follow-up.
    /// </summary>
    public void ProcessEndEventMystery()
    {
        if (mysteryObjects.ContainsKey(currentIndexMystery))
        {
            EnableItemMystery(true, mysteryObjects[currentIndexMystery]);
        }
        else
        {
            HelperUI.Connect(bonusContainer, this.EnableItemBonus);
            HelperUI.SetUIVisibility(true, bonusContainer);
        }
    }
    #endregion
    #region bonus
    private void EnableItemBonus()
    {
        currentIndexBonus = 0;
        ProcessEndEventBonus();
    }

    /// <summary>
    /// Each call adds one to the counter and bumps the text. The bump state's exit calls
    /// ProcessEndEventBonusNumber, which loops back here until the maximum is reached. Example with
    /// max 3 and total 7: the text shows 1/7, 2/7, 3/7, then the menu opens. With max 0 the counter
    /// stays at 0, shows 0/7 once, then goes to the menu.
    /// </summary>
    public void ProcessEndEventBonus()
    {
        if (currentMaxBonus == 0)
        {
            currentIndexBonus = currentMaxBonus;
        }
        else
        {
            currentIndexBonus++;
        }

        GameObject spineContainer = HelperGO.GetGOByNameRecursivlyFromParent("SpineGo", bonusContainer);
        SkeletonGraphic skeletonGraphicText = spineContainer.GetComponent<SkeletonGraphic>();
        skeletonGraphicText.AnimationState.SetAnimation(0, "rand-idle-rotate-obj_bonus", false);

        GameObject textEndOpen = HelperGO.GetGOByNameRecursivlyFromParent("Text", bonusContainer);
        Text textOpen = textEndOpen.GetComponent<Text>();
        textOpen.text = currentIndexBonus + "/" + currentTotalBonus;

        Animator animator = textEndOpen.GetComponent<Animator>();
        animator.SetTrigger("Bump");


        StateItemBehavior stateMachine = animator.GetBehaviour<StateItemBehavior>();
        // Set after the Bump trigger; StateItemBehavior clears its delegate before calling it, so
        // setting it again from inside the previous callback is kept.
        stateMachine.OnExitState = this.ProcessEndEventBonusNumber;

        popupSource.PlayAudioSource("obtained");

    }

    public void ProcessEndEventBonusNumber()
    {
        if (currentIndexBonus < currentMaxBonus)
        {
            ProcessEndEventBonus();
        }
        else
        {
            DisplayEndMenu();
        }
    }
    #endregion

    private void DisplayEndMenu()
    {
        HelperUI.Connect(buttonContainer, this.ProcessEndMenu);
        HelperUI.SetUIVisibility(true, buttonContainer);
    }

    /// <summary>
    /// Last link of the chain: interaction and gamepad input come back on and the next-level button
    /// is selected for controller navigation.
    /// </summary>
    private void ProcessEndMenu()
    {
        canvasContainer.interactable = true;
        inputGamePadForce.enabled = true;
        EventSystem.current.SetSelectedGameObject(uiNextLevelButton);
    }

    /// <summary>
    /// Must follow InitView, because it reads listButtons and yesButton, and must come before any
    /// reveal, bonus step or pop-up, which play through buttonSource and popupSource.
    /// </summary>
    public void SetSounds(SoundManager soundManager)
    {
        this.soundManager = soundManager;
        foreach(Button button in listButtons)
        {
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
        }

        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);

        buttonSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIButton).GetComponent<AudioSourceContainer>();
        popupSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>();
    }

    public void EnableButtons(bool enable)
    {
        foreach(Button button in listButtons)
        {
            button.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Each label is a localised prefix from GlobalText followed by the value passed in; the
    /// campaign lines are hidden, and their text is left unchanged, when thereisTimeCampagin is
    /// false.
    /// </summary>
    public void EnableTime(bool enable, string timeLevel = "", string recordLevel = "", bool thereisTimeCampagin = false, string timeCampaign = "", string recordCampaign = "")
    {
        GameObject go = HelperGO.GetGOByNameRecursivlyFromParent("BackGroundGlobalResult", titleContainer);
        go.SetActive(enable);

        if(enable)
        {
            GameObject goTimeContainer = HelperGO.GetGOByNameRecursivlyFromParent("TimeResultContainer", go);

            GameObject goTimeLevel = HelperGO.GetGOByNameRecursivlyFromParent("TimeLevel", goTimeContainer);
            goTimeLevel.GetComponent<Text>().text = GlobalText.GetTextTimeLevel_EndGame()+timeLevel;

            goTimeLevel = HelperGO.GetGOByNameRecursivlyFromParent("RecordLevel", goTimeContainer);
            goTimeLevel.GetComponent<Text>().text = GlobalText.GetTextRecordLevel_EndGame()+recordLevel;

            goTimeLevel = HelperGO.GetGOByNameRecursivlyFromParent("TimeCampaign", goTimeContainer);
            goTimeLevel.SetActive(thereisTimeCampagin);
            if(thereisTimeCampagin)
            {
                goTimeLevel.GetComponent<Text>().text = GlobalText.GetTextTimeCampaign_EndGame()+timeCampaign;
            }

            goTimeLevel = HelperGO.GetGOByNameRecursivlyFromParent("RecordCampaign", goTimeContainer);
            goTimeLevel.SetActive(thereisTimeCampagin);
            if (thereisTimeCampagin)
            {
                goTimeLevel.GetComponent<Text>().text = GlobalText.GetTextRecordCampaign_EndGame()+ recordCampaign;
            }
        }
    }

    /// <summary>
    /// Shows the "New" badge for each time record in unlockEvents and removes that record from the
    /// list. Removed records are never shown as pop-ups by LaunchUnlockPopUp, and the removal acts
    /// on the list the caller passed to SetUnlockEvent.
    /// </summary>
    public void UpdateNewTimeState()
    {
        if(unlockEvents != null)
        {
            GameObject go = HelperGO.GetGOByNameRecursivlyFromParent("BackGroundGlobalResult", titleContainer);

            GameObject childObject = HelperGO.GetGOByNameRecursivlyFromParent("TimeLevel", go);
            childObject = HelperGO.GetGOByNameRecursivlyFromParent("New", childObject);
            if(unlockEvents.Contains(UnlockEvent.TimeRecordLevel))
            {
                childObject.SetActive(true);
                unlockEvents.Remove(UnlockEvent.TimeRecordLevel);
            }
            else
            {
                childObject.SetActive(false);
            }
            
            childObject = HelperGO.GetGOByNameRecursivlyFromParent("TimeCampaign", go);
            childObject = HelperGO.GetGOByNameRecursivlyFromParent("New", childObject);
            if (unlockEvents.Contains(UnlockEvent.TimeRecordCampaign))
            {
                childObject.SetActive(true);
                unlockEvents.Remove(UnlockEvent.TimeRecordCampaign);
            }
            else
            {
                childObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Looks up Player1Result or Player2Result under the menu container. Resources.Load gives null
    /// when no asset exists at that path, which leaves the image without a sprite. The background
    /// is searched under the whole view, so both players set the same image.
    /// </summary>
    public void EnableSpecificPlayer(bool isPlayerOne, bool enable, int currentEnemyKilled = 0, int currentPieceOfLifeLooted = 0, string skin = "")
    {
        GameObject container = HelperGO.GetGOByNameRecursivlyFromParent((isPlayerOne) ? "Player1Result" : "Player2Result", buttonContainer);
        container.SetActive(enable);

        if (enable)
        {
            GameObject lootContaiener = HelperGO.GetGOByNameRecursivlyFromParent("LootResultContainer", container);
            lootContaiener = HelperGO.GetGOByNameRecursivlyFromParent("Text", lootContaiener);
            lootContaiener.GetComponent<Text>().text = currentPieceOfLifeLooted.ToString() + string.Empty;

            GameObject enemieContainer = HelperGO.GetGOByNameRecursivlyFromParent("EnemyResultContainer", container);
            enemieContainer = HelperGO.GetGOByNameRecursivlyFromParent("Text", enemieContainer);
            enemieContainer.GetComponent<Text>().text = currentEnemyKilled.ToString() + string.Empty;

            #region Skin
            Sprite sprite = Resources.Load<Sprite>("Character/SheetProfil/" + skin);

            GameObject characterSkin = HelperGO.GetGOByNameRecursivlyFromParent("Character", container);
            Image image = characterSkin.GetComponent<Image>();
            image.sprite = sprite;

            #region Background
            string part = Singleton<GlobalManager>.Instance.GetPartNameCurrentLevel();
            Sprite spriteBackGround = Resources.Load<Sprite>("GlobalBackGround/"+part);

            GameObject background = HelperGO.GetGOByNameRecursivlyFromParent("Background", gameObject);
            image = background.GetComponent<Image>();
            image.sprite = spriteBackGround;
            #endregion
            #endregion
        }
    }

    /// <summary>
    /// Keeps the caller's list itself and strips the time-record events out of it straight away
    /// through UpdateNewTimeState.
    /// </summary>
    public void SetUnlockEvent(List<UnlockEvent> list)
    {
        currentIndexUnlockEvent = 0;
        unlockEvents = list;
        UpdateNewTimeState();
    }

    #region yes/no pop up
    /// <summary>
    /// Each Yes press moves to the next unlock pop-up, or closes the pop-up and starts the next
    /// level after the last one.
    /// </summary>
    private void OnClickYesButtonPopUp(string name)
    {
        LaunchUnlockPopUp();
    }

    /// <summary>
    /// Shows unlockEvents[currentIndexUnlockEvent] and then advances the index. Example with two
    /// events: the first click shows event 0, Yes shows event 1, and the next Yes finds the index
    /// at 2, hides the pop-up and raises the next-level event.
    /// </summary>
    private void LaunchUnlockPopUp()
    {
        if (unlockEvents.Count > currentIndexUnlockEvent)
        {
            if (unlockEvents[currentIndexUnlockEvent] == UnlockEvent.UnlockCheckPoint)
            {
                popupSource.PlayAudioSource("pop_up_checkpoint_reach");
            }
            else
            {
                popupSource.PlayAudioSource("pop_up_reward");
            }
            LauncPopUp(true, yesButton, unlockEvents[currentIndexUnlockEvent]);
            currentIndexUnlockEvent++;
        }
        else
        {
            LauncPopUp(false, null);
            LaunchNextLevel();
        }
    }

    /// <summary>
    /// Passes only the enable flag and the event on to EnablePopUp.
    /// </summary>
    private void LauncPopUp(bool enable, GameObject buttonGo, UnlockEvent unlockEvent = UnlockEvent.None)
    {
        EnablePopUp(enable, unlockEvent);
    }

    /// <summary>
    /// These pop-ups are yes-only: No is hidden. Yes is selected so a gamepad can confirm, and when
    /// closing, the selection is cleared before the container is deactivated.
    /// </summary>
    private void EnablePopUp(bool enable, UnlockEvent unlockEvent = UnlockEvent.None)
    {
        if(enable)
        {
            yesButton.SetActive(true);
            noButton.SetActive(false);
            popUpContainer.SetActive(true);
            SetTextPopUp(unlockEvent);
        }

        inputGamePadForcePopUpContainer.enabled = enable;
        canvasPopUpContainer.interactable = enable;
        EventSystem.current.SetSelectedGameObject((enable)?yesButton : null);

        if(!enable)
        {
            popUpContainer.SetActive(false);
        }
    }

    private void SetTextPopUp(UnlockEvent unlockEvent)
    {
        popUpText.text = GlobalText.GetTextPopUp_EndGame(unlockEvent);
        yesButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextContinueButton();
    }
    #endregion
}

/// <summary>
/// Animator state behaviour that runs OnExitState once when its state exits. The delegate is
/// cleared before it is invoked, so a callback that sets a new OnExitState keeps it, and a later
/// exit with nothing set does nothing.
/// </summary>
public class StateItemBehavior : StateMachineBehaviour
{
    public OnUpdateStateEvent OnExitState;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnExitState != null)
        {
            OnUpdateStateEvent del = OnExitState;
            OnExitState = null;
            del();
        }
    }
}

/// <summary>
/// Same one-shot exit callback as StateItemBehavior, as a separate type so an animator can hold
/// both and GetBehaviour can tell them apart.
/// </summary>
public class StateItemBehaviorSecond : StateMachineBehaviour
{
    public OnUpdateStateEvent OnExitState;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnExitState != null)
        {
            OnUpdateStateEvent del = OnExitState;
            OnExitState = null;
            del();
        }
    }
}
