/*
 * Runs a level-selection menu with a free mode, a campaign mode, a galery, a yes/no popup and a
 * one- or two-player character choice. Start binds player 1's InControl actions to the event
 * system's input module and calls InitUI, which finds scene objects by name; the LoadLoadingUI
 * coroutine then loads the loading scene if needed and builds the mode UI from save data read
 * through GlobalManager. currentState is the shared hub: Update, OnClickCancel, the popup Yes and
 * No handlers and the loading callbacks all switch on it, so every transition sets the state
 * before it opens a popup or starts a fade. Fades go through the Loading component, and its
 * NoDisplay and FullDisplay events resume the flow through EventLoading. In the ChoosePlayer state
 * the input module is switched off, and each frame the two action sets are read directly with a
 * per-player cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Spine.Unity;
using InControl;

public class LevelMenu : MonoBehaviour
{
	/// <summary>
	/// These four flags are read once, in ProcessLevelMenuState, after the save data is loaded and
	/// before the galery and level slots are built; each one alters currentGlobalData in place.
	/// </summary>
	public bool unlockAllLevel = false;
	public bool unlockAllCharacter = false;
	public bool unlockAllStory = false;
	/// <summary>
	/// Forces campaign.currentLevel to Top_3, so in campaign mode every slot with a lower list
	/// index is drawn as done.
	/// </summary>
	public bool setToEndCampaign = false;

    [Header("Ref Choose Player image")]
    public List<Sprite> listSheetChara = new List<Sprite>();
    /// <summary>
    /// SelectButtonCharacter matches these sprites by name against the character button names;
    /// listSheetChara matches when the button name contains the sprite name, and the other lists
    /// need an exact match.
    /// </summary>
    public List<Sprite> listBackCharacter = new List<Sprite>();
    /// <summary>
    /// listBackCharacter also needs a sprite named "Lock", which is shown for locked characters.
    /// </summary>
    public List<Sprite> listImageCharacter = new List<Sprite>();
    public List<Sprite> listImageCharacterChoosen = new List<Sprite>();

    /// <summary>
    /// globalManager is assigned only in the LoadLoadingUI coroutine, so it is null during InitUI
    /// and until the loading scene is ready.
    /// </summary>
    private GlobalManager globalManager = null;
    /// <summary>
    /// soundManager is set by InitSound, which also runs inside the coroutine.
    /// </summary>
    private SoundManager soundManager = null;

    private GameObject UILoadingRoot = null;
    /// <summary>
    /// Set once the loading scene's root is found; its OnLoading callback is pointed at
    /// EventLoading, and SetFade drives its fades.
    /// </summary>
    private Loading uiLoadingComponent = null;

    /// <summary>
    /// InitButton fills this list in InitUI in the order Bottom_1 through Top_Hidden. Campaign
    /// logic relies on that order, because it treats a slot's enum value minus 2 as its index here.
    /// </summary>
    private List<Button> listLevelButtons = new List<Button>();

    private MenuPlayerActions menuPlayer1Actions;
    /// <summary>
    /// Created only once a second device is present, at Start or in DeviceAttached;
    /// UpdateChoosePlayer skips player 2 while this is null.
    /// </summary>
    private MenuPlayerActions menuPlayer2Actions;

    private GameObject containerMode = null;
    // Free
    private GameObject containerModeFree = null;
    // Campaign
    private GameObject containerModeCampaign = null;
    
    // container resume popup
    private GameObject containerResumePopup = null;
    // - Galery
    private GameObject containerResumeGalery = null;
    private Text textResumeGalery = null;
    // - Campaign
    private GameObject containerResumeCampaign = null;
    private Text timeMinResumeCampaign = null;    
    private Text difficultyResumeCampaign = null;
    // - Level
    private GameObject containerResumeLevel = null;
    private Text titleLevelResume = null;
    private Text timeMinResumeLevel = null;

    private GameObject objectBonusResumeLevel = null;
    private GameObject objectMysteryResumeLevel = null;

    // container galery
    private GameObject containerGalery = null;
    private GameObject contentGaleryButton = null;
    private GameObject firstGaleryElement = null;
    private ScrollRect scrollRectGalery = null;
    private Text textCurrentStory = null;
    /// <summary>
    /// Each InputGamePadForce is switched on and off together with its CanvasGroup.interactable,
    /// and the pair decides which container takes gamepad input.
    /// </summary>
    private InputGamePadForce inputGamePadForceGaleryContainer = null;
    private CanvasGroup canvasGaleryContainer = null;

    // Level Container
    private GameObject startCampaignButton = null;
    private GameObject galeryButton = null;
    private GameObject levelContainer = null;
    private GameObject firstLevelButton = null;
    private InputGamePadForce inputGamePadForceLevelContainer = null;
    private CanvasGroup canvasLevelContainer = null;

    //PopUp
    private GameObject popUpContainer = null;
    private GameObject yesNoContainer = null;
    private GameObject yesButton = null;
    private GameObject noButton = null;
    private InputGamePadForce inputGamePadForcePopUpContainer = null;
    private CanvasGroup canvasPopUpContainer = null;
    private Text popUpText = null;

    private AudioSourceContainer popupSource = null;
    private AudioSourceContainer buttonSource = null;
    private AudioSourceContainer playerSource = null;

    /// <summary>
    /// Drives almost every branch in the class; it falls back to
    /// globalManager.currentLevelGameState when a popup or the character choice closes.
    /// </summary>
    private LevelMenuState currentState;
    /// <summary>
    /// Last button reported by OnSelected; SelectLevelButtonFromPrevious uses it to restore focus
    /// after a popup, the galery or the character choice closes.
    /// </summary>
    private LevelMenuButton currentLevelButtonSelected = LevelMenuButton.None;
    /// <summary>
    /// Campaign slot to focus when input returns; SetSelectButtonModeCampaign moves it one enum
    /// value forward after a win.
    /// </summary>
    private LevelMenuButton currentCampaingLevel = LevelMenuButton.None;
    /// <summary>
    /// Cleared by every SetFade and set only when a NoDisplay event arrives in Free or Campaign
    /// state, so OnClickCancel ignores cancel while a fade is running.
    /// </summary>
    private bool isEndFade = false;
    /// <summary>
    /// Cooldown in seconds after each move, validate or cancel in the character popup; at 60 frames
    /// per second, input is ignored for about 15 frames.
    /// </summary>
    private float timeBeforeReInput = 0.25f;

    private InControlInputModule standaloneInputModule;
    private GlobalSaveData currentGlobalData = null;

    // Pop up Player & Character choose
    private GameObject popUpChoosePlayer = null;
    private GameObject characterContainer = null;
    private List<Button> buttonsCharacter = null;
    private GameObject player1SheetContainer = null;
    private GameObject player2SheetContainer = null;
    private GameObject player2SheetContainerEmpty = null;
    private GameObject launchGame = null;

    private Button currentPlayer1Selected = null;
    private Button currentPlayer2Selected = null;
    /// <summary>
    /// Countdowns that UpdateChoosePlayer1 and UpdateChoosePlayer2 decrease by Time.deltaTime; each
    /// player's input is read only once its own value is at or below zero.
    /// </summary>
    private float currentTimePlayer1;
    private float currentTimePlayer2;

    /// <summary>
    /// An empty string means no character is validated yet; ValidateCanLaunchGame and the update
    /// methods test these with IsNullOrEmpty.
    /// </summary>
    private string characterChoosenPlayer1 = string.Empty;
    private string characterChoosenPlayer2 = string.Empty;
    /// <summary>
    /// Set true only by EnableChoosePlayer2(true), and reset each time EnableChoosePlayerUI opens
    /// or closes the popup.
    /// </summary>
    private bool playerTwoJoined = false;

	void Start ()
    {
        // Device 0 goes to player 1 and device 1 to player 2. Player 1's action set is created
        // even with no device, because Update and the input module binding below need it.
        menuPlayer1Actions = new MenuPlayerActions(true);

        if (InputManager.Devices.Count > 0)
            menuPlayer1Actions.Device = InputManager.Devices[0];

        if (InputManager.Devices.Count > 1)
        {
            menuPlayer2Actions = new MenuPlayerActions(false);
            menuPlayer2Actions.Device = InputManager.Devices[1];
        }
        InputManager.OnDeviceAttached += DeviceAttached;

        // Submit, cancel and move of the event system come only from player 1's actions, so player
        // 2 can never drive the normal menu navigation.
        standaloneInputModule = EventSystem.current.GetComponent<InControlInputModule>();
        standaloneInputModule.SubmitAction = menuPlayer1Actions.validate;
        standaloneInputModule.CancelAction = menuPlayer1Actions.cancel;
        standaloneInputModule.MoveAction = menuPlayer1Actions.move;

        // InitUI only finds objects; the data-dependent setup happens later in the LoadLoadingUI
        // coroutine it starts.
        InitUI();
	}

    private void DeviceAttached(InputDevice device)
    {
        // The handler ignores which device arrived and reads the list again, so the action sets
        // always follow list order: index 0 to player 1 and index 1 to player 2.
        Debug.Log("Attached: " + device.Name);

        if (InputManager.Devices.Count > 0)
            menuPlayer1Actions.Device = InputManager.Devices[0];

        if (InputManager.Devices.Count > 1)
        {
            if (menuPlayer2Actions == null)
                menuPlayer2Actions = new MenuPlayerActions(false);
            
            menuPlayer2Actions.Device = InputManager.Devices[1];
        }
    }

	private void InitSound()
	{
		// Looks for "RootSound" under this object's parent, so the menu must sit beside the sound
		// root in the hierarchy.
		GameObject rootSoundObject = HelperGO.GetGOByNameRecursivlyFromParent ("RootSound", this.transform.parent.gameObject, false);
		
		soundManager = rootSoundObject.GetComponent<SoundManager>();
		soundManager.InitSoundManager();

		// Needs InitUI to have filled listLevelButtons and found contentGaleryButton and the popup
		// buttons first; it is called from the coroutine, after InitUI.
		foreach ( Button currentButton in listLevelButtons )
		{
			HelperUI.ConnectSound (currentButton, soundManager, SoundManager.TypeSound.UIButton, "slot_level_selected", EventTriggerType.Select);
			HelperUI.ConnectSound (currentButton, soundManager, SoundManager.TypeSound.UIButton, "slot_level_validated", EventTriggerType.Submit);
		}

		foreach ( Button currentButton in contentGaleryButton.GetComponentsInChildren<Button>(true) )
		{
			HelperUI.ConnectSound (currentButton, soundManager, SoundManager.TypeSound.UIButton, "galery_button_selected", EventTriggerType.Select);
		}

		HelperUI.ConnectSound (startCampaignButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
		HelperUI.ConnectSound (startCampaignButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);

		HelperUI.ConnectSound (galeryButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
		HelperUI.ConnectSound (galeryButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);

		HelperUI.ConnectSound (yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
		HelperUI.ConnectSound (yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);

		HelperUI.ConnectSound (noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
		HelperUI.ConnectSound (noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);

		// Three sound sources are cached: buttonSource and playerSource also serve as the player 1
		// and player 2 channels in the character popup, and popupSource plays popup sounds.
		buttonSource = soundManager.GetUIButtonSouce( SoundManager.TypeSound.UIButton ).GetComponent<AudioSourceContainer>();
		popupSource = soundManager.GetUIButtonSouce( SoundManager.TypeSound.UIPopUp ).GetComponent<AudioSourceContainer>();
		playerSource = soundManager.GetUIButtonSouce( SoundManager.TypeSound.UIPlayer ).GetComponent<AudioSourceContainer>();
	}

    private void SetCurrentMenuState(LevelMenuState newState)
    {
        // Every state change goes through this method and is logged with the old and new value.
        Debug.Log("SetCurrentMenuState - New State : " + newState + " Previous State : " + currentState);

        currentState = newState;
    }

    void Update()
    {
        // In ChoosePlayer state all input, cancel included, is handled by UpdateChoosePlayer;
        // otherwise only player 1's cancel is polled here, and submit and move reach buttons
        // through the event system.
        if ( this.menuPlayer1Actions != null )
        {
            if ( currentState == LevelMenuState.ChoosePlayer )
            {
                UpdateChoosePlayer();
            }
            else if ( this.menuPlayer1Actions.cancel.WasPressed )
            {
                OnClickCancel();
            }
        }
    }

    #region INIT UI

    /// <summary>
    /// Assumes the named children exist; lookups use GetGOByNameRecursivlyFromParent, and a missing
    /// name leads to a failure on the following GetComponent call. The order matters only at the
    /// end, where LoadLoadIngUI starts the coroutine that needs all these references.
    /// </summary>
    private void InitUI()
    {
        // CONTAINER MODE
        containerMode = HelperGO.GetGOByNameRecursivlyFromParent("ModeMenu", this.gameObject, false);
        containerModeCampaign = HelperGO.GetGOByNameRecursivlyFromParent("ModeCampaignContainer", containerMode, false);
        containerModeFree = HelperGO.GetGOByNameRecursivlyFromParent("ModeFreeContainer", containerMode, false);

        // CONTAINER RESUME POPUP
        containerResumePopup = HelperGO.GetGOByNameRecursivlyFromParent("PopUpResume", this.gameObject, false);
        // container galery
        containerResumeGalery = HelperGO.GetGOByNameRecursivlyFromParent("ResumeGalery", containerResumePopup, false);
        textResumeGalery = HelperGO.GetGOByNameRecursivlyFromParent("NbrUnlock", containerResumeGalery, false).GetComponent<Text>();

        // container campaign
        containerResumeCampaign = HelperGO.GetGOByNameRecursivlyFromParent("ResumeCampaign", containerResumePopup, false);
        timeMinResumeCampaign = HelperGO.GetGOByNameRecursivlyFromParent("TimeMin", containerResumeCampaign, false).GetComponent<Text>();
        difficultyResumeCampaign = HelperGO.GetGOByNameRecursivlyFromParent("Difficulty", containerResumeCampaign, false).GetComponent<Text>();

        // container level
        containerResumeLevel = HelperGO.GetGOByNameRecursivlyFromParent("ResumeLevel", containerResumePopup, false);
        titleLevelResume = HelperGO.GetGOByNameRecursivlyFromParent("NameLevel", containerResumeLevel, false).GetComponent<Text>();
        timeMinResumeLevel = HelperGO.GetGOByNameRecursivlyFromParent("TimeMin", containerResumeLevel, false).GetComponent<Text>();
        objectBonusResumeLevel = HelperGO.GetGOByNameRecursivlyFromParent("BonusObject", containerResumeLevel, false);
        objectMysteryResumeLevel = HelperGO.GetGOByNameRecursivlyFromParent("MysteryObject", containerResumeLevel, false);

        // Level Container
        levelContainer = HelperGO.GetGOByNameRecursivlyFromParent("LevelContainer", this.gameObject, false);
        inputGamePadForceLevelContainer = levelContainer.GetComponent<InputGamePadForce>();
        canvasLevelContainer = levelContainer.GetComponent<CanvasGroup>();
        // The level buttons share OnClickButton and are appended through the ref list in the order
        // listed, which sets the index that campaign logic uses; Campaign and Galery are kept
        // apart in their own fields.
        startCampaignButton = HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Campaign, OnClickButton);
        ConnectOnSelectedButton(startCampaignButton);
        firstLevelButton = HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Bottom_1, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Bottom_2, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Bottom_3, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Middle_1, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Middle_2, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Middle_3, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Top_1, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Top_2, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Top_3, OnClickButton, ref listLevelButtons);
        HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Top_Hidden, OnClickButton, ref listLevelButtons);
        galeryButton = HelperUI.InitButton<LevelMenuButton>(levelContainer, LevelMenuButton.Galery, OnClickButton);
        ConnectOnSelectedButton(galeryButton);

        // Only these buttons, plus Campaign and Galery, report selection to OnSelected, which
        // keeps the resume panel in step with the focused button.
        foreach ( Button button in listLevelButtons )
        {
            ConnectOnSelectedButton(button.gameObject);
        }

        // PopUp
        popUpContainer = HelperGO.GetGOByNameRecursivlyFromParent("PopUpMenuInteract", this.gameObject, false);
        yesNoContainer = HelperGO.GetGOByNameRecursivlyFromParent("YesNoButton", popUpContainer, false);
        inputGamePadForcePopUpContainer = yesNoContainer.GetComponent<InputGamePadForce>();
        canvasPopUpContainer = yesNoContainer.GetComponent<CanvasGroup>();
        yesButton = HelperUI.InitButton(yesNoContainer, "Yes", OnClickYesButtonPopUp);
        noButton = HelperUI.InitButton(yesNoContainer, "No", OnClickNoButtonPopUp);
        // The popup is hidden only after its buttons are wired, so their lookups still succeed.
        popUpContainer.SetActive(false);
        popUpText = HelperGO.GetGOByNameRecursivlyFromParent("PopUpText", popUpContainer, false).GetComponent<Text>();

        // Init Pop UP
        InitCharacterChooseUI();

        // init container galery
        containerGalery = HelperGO.GetGOByNameRecursivlyFromParent("PopUpGalery", this.gameObject, false);
        scrollRectGalery = containerGalery.GetComponentInChildren<ScrollRect>(true);
        contentGaleryButton = HelperGO.GetGOByNameRecursivlyFromParent("Content", containerGalery, false);
        // Each galery child reports its own name on selection; OnButtonGalerySelected parses that
        // name as a LevelMenuButton, so the children must be named after enum values.
        for ( int i = 0; i < contentGaleryButton.transform.childCount; i++ )
        {
            Transform storyItem = contentGaleryButton.transform.GetChild(i);
            HelperUI.ConnectEventSelected(storyItem.gameObject, OnButtonGalerySelected);
        }
        inputGamePadForceGaleryContainer = contentGaleryButton.GetComponent<InputGamePadForce>();
        canvasGaleryContainer = contentGaleryButton.GetComponent<CanvasGroup>();
        // The child named like Bottom_1 is the galery's first selection each time it opens.
        firstGaleryElement = HelperGO.GetGOByNameRecursivlyFromParent(LevelMenuButton.Bottom_1.ToString(), contentGaleryButton, false);
        textCurrentStory = HelperGO.GetGOByNameRecursivlyFromParent("TextCurrentStory", containerGalery, false).GetComponent<Text>();
        containerGalery.SetActive(false);

        LoadLoadIngUI();
    }

    private void ConnectOnSelectedButton(GameObject button)
    {
        // Buttons without an EventTrigger get no Select hookup and never update the resume panel.
        EventTrigger trigger = button.GetComponent<EventTrigger>();

        if (trigger != null)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Select;

            // The name is copied into a local at hookup time, so the callback passes that name to
            // OnSelected when the button is selected.
            string name = button.name;
            entry.callback.AddListener((eventData) => { OnSelected(name); });

            trigger.triggers.Add(entry);
        }
    }

    private void LoadLoadIngUI()
    {
        StartCoroutine("LoadLoadingUI");
    }

    /// <summary>
    /// Reuses an existing "UIRootLoading" when one is present; otherwise it loads the UILoading
    /// scene additively and waits for it, so the loading screen survives menu reloads.
    /// </summary>
    IEnumerator LoadLoadingUI()
    {
        UILoadingRoot = GameObject.Find("UIRootLoading");
        if (UILoadingRoot == null)
        {
            AsyncOperation op = SceneManager.LoadSceneAsync("UILoading", LoadSceneMode.Additive);
            yield return op;

            UILoadingRoot = GameObject.Find("UIRootLoading");
        }

        if (UILoadingRoot != null)
        {
            uiLoadingComponent = UILoadingRoot.GetComponentInChildren<Loading>();
        }

        // Order matters: InitSound must precede ProcessLevelMenuState, which plays music and wires
        // slot sounds, and the OnLoading callback is set before SetFade(false), so the fade's end
        // reaches EventLoading.
        globalManager = GlobalManager.Instance;
        globalManager.startGame = false;
        InitSound();
        ProcessLevelMenuState();
        UpdateText();
        uiLoadingComponent.InitLoading();
        uiLoadingComponent.OnLoading = EventLoading;

        SetFade(false);
    }

	private void UpdateText()
	{
		// Text components are switched between French and the other language only when a
		// TextLevelMenu sits on this object.
		bool isFrench = GlobalText.IsFrenchLanguage ();
		TextLevelMenu textLevelMenu = this.GetComponent<TextLevelMenu> ();

		if (textLevelMenu != null)
		{
			textLevelMenu.SetLanguage (isFrench);
		}
	}

    private void ProcessLevelMenuState ()
    {
        // currentLevelGameState lives on GlobalManager and survives scene loads, so returning from
        // gameplay reopens the menu in the mode that was left; None, as after leaving the menu,
        // becomes Free.
        SaveData saveData = globalManager.GetSaveData();
        currentGlobalData = saveData.GetGlobalSaveData();

        //默认
        if (globalManager.currentLevelGameState == LevelMenuState.None)
        {
            globalManager.currentLevelGameState = LevelMenuState.Free;
        }

        // 根据状态进行设置
        SetCurrentMenuState(globalManager.currentLevelGameState);

        // toutes les test
        if (unlockAllLevel)
        {
            currentGlobalData.UnlockAllLevel();
        }

        if (unlockAllCharacter)
        {
            currentGlobalData.UnlockAllCharacter();
        }

        if (unlockAllStory)
        {
            currentGlobalData.UnlockAllStory();
        }

        if (setToEndCampaign)
        {
            currentGlobalData.campaign.currentLevel = LevelMenuButton.Top_3;
        }


        // Built before the mode branch so the galery count text is set in either mode.
        InitGaleryData();

        switch ( currentState )
        {
            case LevelMenuState.Free:
                ProcessLevelMenuStateFreeAfterDataLoaded();
                break;
            case LevelMenuState.Campaign:
                ProcessLevelMenuStateCampaignAfterDataLoaded();
                break;
            default:
                // An unexpected state logs an error and leaves the level UI unbuilt, but the
                // character popup below is still reset.
                Debug.LogError("CAN'T INIT LEVEL MENU WITH STATE : " + this.currentState);
                break;
        }

        // dans tout les cas
        SetCharacterChooseUIAfterDataLoaded();
    }

    private void UpdateModeUI(bool isFreeMode)
    {
        // Exactly one of the free and campaign mode containers is active.
        containerModeFree.SetActive(isFreeMode);
        containerModeCampaign.SetActive(!isFreeMode);
    }

    /// <summary>
    /// Sets up free mode in place; it is also reused by EndFadeQuitCampaign when leaving a campaign
    /// without reloading the scene.
    /// </summary>
    private void ProcessLevelMenuStateFreeAfterDataLoaded ()
    {
        startCampaignButton.SetActive(true);
        galeryButton.SetActive(true);
        UpdateModeUI(true);

        // campaign save
        if (currentGlobalData.campaign.difficultyMode == DifficultyMode.NONE)
        {
            SetTextResumeEmptyCampaign();
        }
        else
        {
            SetTextResumeCampaign();
        }

        // Level save
        foreach (Button button in listLevelButtons)
        {
            // Buttons with no level save data keep whatever state they had; the others are shown,
            // and locked ones get button.enabled false, so touch and click ignore them.
            LevelSaveData levelData = currentGlobalData.collection.GetLevelData(button.name);
            if (levelData != null)
            {
                // slot level state
                button.gameObject.SetActive(true);
                SetLevelSlotState(button.gameObject, levelData.isUnlock ? LevelState.Unlock : LevelState.Lock, false, false);

                // set true for finger detect
                button.enabled = levelData.isUnlock;
            }
        }

        // PopUp resume
        EnableResumePopup(false);

        // The resume panel stays hidden until the NoDisplay event, when ProcessEndLoadingNoDisplay
        // shows it.
        soundManager.PlayMusic( SoundManager.TypeMusic.FreeMode, 50f );
    }

    /// <summary>
    /// Draws the campaign track: slots before the current one are done, the current one is unlocked
    /// and the rest are locked. It is reused by EndFadeInContinueCampaign.
    /// </summary>
    private void ProcessLevelMenuStateCampaignAfterDataLoaded ()
    {
        startCampaignButton.SetActive(false);
        UpdateModeUI(false);

        // campaign save
        int indexCampaignSlot = 2;
        // The slot comes from the saved campaign level, unless a level was just launched from the
        // menu, in which case levelLaunch wins; the initial 2 is always overwritten.
        if ( globalManager.levelLaunch == LevelMenuButton.None )
        {
            indexCampaignSlot = (int) currentGlobalData.campaign.currentLevel;
        }
        else
        {
            indexCampaignSlot = (int) globalManager.levelLaunch;
        }

        // After a win, the focused slot is the level just played, so SetSelectButtonModeCampaign
        // can mark it done and unlock the next. Without a valid launched level, the win flag is
        // dropped and focus falls back to Bottom_1.
        if ( globalManager.winLastLevel )
        {
            if ( globalManager.levelLaunch == LevelMenuButton.None || globalManager.levelLaunch == LevelMenuButton.Campaign )
            {
                Debug.LogError( "Error Win globalManager.levelLaunch : " + globalManager.levelLaunch );
                globalManager.winLastLevel = false;
                currentCampaingLevel = LevelMenuButton.Bottom_1;
            }
            else
            {
                currentCampaingLevel = globalManager.levelLaunch;
            }
        }
        else
        {
            currentCampaingLevel = (LevelMenuButton) (indexCampaignSlot);
        }

        // Worked case: if the slot value is 5, indexCampaignList is 3, so list entries 0 to 2 are
        // Done, entry 3 is Unlock and the rest are Lock.
        int indexCampaignList = indexCampaignSlot - 2;

        bool isCheckPointDone;
        for ( int i = 0; i < listLevelButtons.Count; i++ )
        {
            isCheckPointDone = false;
            Button button = listLevelButtons[i];
            LevelState state = LevelState.Lock;
            if ( i < indexCampaignList )
            {
                state = LevelState.Done;
                // Done entries whose enum value (i + 2) is Bottom_3 or Middle_3 show the
                // checkpoint animation instead of the plain done loop.
                if ( (i + 2) == (int)LevelMenuButton.Bottom_3 || (i + 2) == (int)LevelMenuButton.Middle_3 )
                {
                    isCheckPointDone = true;
                }
            }
            else if ( i == indexCampaignList )
            {
                state = LevelState.Unlock;
            }

            SetLevelSlotState(button.gameObject, state, isCheckPointDone);

            // set true for finger detect
            button.enabled = state == LevelState.Unlock;
        }

        // hidden level
        Button hiddenButton = this.listLevelButtons.Find(b => b.name.ToString() == LevelMenuButton.Top_Hidden.ToString());
        hiddenButton.gameObject.SetActive(false);
        galeryButton.SetActive(false);

        // PopUp resume
        EnableResumePopup(false);

        // The resume panel stays hidden until the NoDisplay event shows it.
        soundManager.PlayMusicAndStop( SoundManager.TypeMusic.Campaign, 50f );
    }

    /// <summary>
    /// Uses track 0 of the slot's Spine graphic. Without tracking, the skeleton is reset and the
    /// state's lower-case name loops, so Lock plays "lock" and Done plays "done". With tracking, a
    /// one-shot transition is queued before that loop; a tracked Lock with no checkpoint plays
    /// nothing.
    /// </summary>
    private void SetLevelSlotState(GameObject buttonGo, LevelState state, bool isCheckPointDone = false, bool isTrack = false)
    {
        SkeletonGraphic graphic = buttonGo.GetComponentInChildren<SkeletonGraphic>(true);

        if ( isCheckPointDone )
        {            
            if (isTrack)
            {
                graphic.AnimationState.SetAnimation(0, "unlock_checkpoint", false);
                graphic.AnimationState.AddAnimation(0, "checkpoint", true, 0);
            }
            else
            {
                graphic.AnimationState.SetAnimation(0, "checkpoint", true);
            }
        }
        else if ( isTrack )
        {
            if ( state == LevelState.Unlock )
            {
                graphic.AnimationState.SetAnimation(0, "unlocking", false);
                graphic.AnimationState.AddAnimation(0, state.ToString().ToLower(), true, 0);
            }
            else if ( state == LevelState.Done )
            {
                graphic.AnimationState.SetAnimation(0, "doing", false);
                graphic.AnimationState.AddAnimation(0, state.ToString().ToLower(), true, 0);
            }
        }
        else
        {
            graphic.Skeleton.SetToSetupPose();
            graphic.AnimationState.SetAnimation(0, state.ToString().ToLower(), true);
        }
    }

    #endregion

    #region END LOADING

    public void EventLoading(LoadingEvent cmd, params object[] args)
    {
        // Only NoDisplay and FullDisplay are handled; other loading events are ignored.
        switch (cmd)
        {
            case LoadingEvent.NoDisplay:
                {
                    ProcessEndLoadingNoDisplay();
                }
                break;

            case LoadingEvent.FullDisplay:
                {
                    ProcessEndLoadinfFullDisplay();
                }
                break;
        }
    }

    /// <summary>
    /// Input is enabled here, once the menu is visible: isEndFade allows cancel, the resume panel
    /// appears, and focus goes to a button.
    /// </summary>
    private void ProcessEndLoadingNoDisplay()
    {
        switch (currentState)
        {
            case LevelMenuState.Free:
                isEndFade = true;
                EnableResumePopup(true);
                globalManager.winLastLevel = false;
                // on met le current Level à LevelMenuButton.None pour en pas avoir le menu et l'indication
                // Select on Campaigne Button
                SetSelectButtonModeFree(true, LevelMenuButton.None);
                break;

            case LevelMenuState.Campaign:
                isEndFade = true;
                EnableResumePopup(true);
                SetSelectButtonModeCampaign();
                break;

            default:
                Debug.LogError("NoDisplay - CAN'T INIT LEVEL MENU WITH STATE : " + this.currentState);
                break;
        }
    }

    /// <summary>
    /// The target comes from the state set just before SetFade(true). Free and Campaign never reach
    /// a fade-in, so they fall to the log line.
    /// </summary>
    private void ProcessEndLoadinfFullDisplay()
    {
        switch ( this.currentState )
        {
            case LevelMenuState.LaunchLevel:
                globalManager.StartGame();
                break;
            case LevelMenuState.LaunchCampaign:
                EndFadeInLaunchCampaign();
                break;
            case LevelMenuState.ContinueCampaign:
                EndFadeInContinueCampaign();
                break;
            case LevelMenuState.PopUpQuitCampaign:
                EndFadeQuitCampaign();
                break;
            case LevelMenuState.PopUpQuiteLevelMenu:
                EndFadeInQuitLevelMenu();
                break;

            default:
                Debug.Log("FullDisplay - CAN LAUNCH AFTER FULL STATE : " + this.currentState);
                break;
        }
    }

    private void EnableResumePopup(bool enable)
    {
        // The panel's content is chosen later by OnSelected, which switches between its three
        // sub-containers.
        containerResumePopup.SetActive(enable);
    }

    #endregion

    #region Selection Manage

    /// <summary>
    /// Runs the post-win sequence once, then focuses currentCampaingLevel. Example: after a win on
    /// Middle_3, the boss sound plays, the slot turns Done with a tracked checkpoint animation, and
    /// the next enum value is unlocked and focused if it is not past Top_3.
    /// </summary>
    private void SetSelectButtonModeCampaign ()
    {
        if (globalManager.winLastLevel)
        {
            // show win particle
            LevelMenuButton toUnlock = currentCampaingLevel + 1;

			bool isBossLevel = false;
			if ( currentCampaingLevel == LevelMenuButton.Bottom_3 || currentCampaingLevel == LevelMenuButton.Middle_3 )
			{
				// son boss
				isBossLevel = true;
				playerSource.PlayAudioSource( "slot_level_boss_win", true, 1, false );
			}
			else
			{
				// son classique
				playerSource.PlayAudioSource( "slot_level_win", true, 1, false );
			}

			// ouverture du popup
			popupSource.PlayAudioSource( "slot_level_open", true, 1, false );



            Button buttonWin = this.listLevelButtons.Find(l => l.name == currentCampaingLevel.ToString());
            SetLevelSlotState(buttonWin.gameObject, LevelState.Done, isBossLevel, true);
            buttonWin.enabled = false;

            if ( toUnlock <= LevelMenuButton.Top_3 ) {
                // unlock next level
                Button buttonToUnlock = this.listLevelButtons.Find(l => l.name == toUnlock.ToString());
                SetLevelSlotState(buttonToUnlock.gameObject, LevelState.Unlock, false, true);
				currentCampaingLevel = toUnlock;

                buttonToUnlock.enabled = true;
            }
            else {
                // end of campaign win
                Debug.LogError("Campaign Win TODO !");
                buttonWin.enabled = true;
            }

            // Cleared here so the win sequence does not replay if the campaign state is rebuilt
            // later.
            globalManager.winLastLevel = false;
        }

        SetSelectButtonModeFree(true, currentCampaingLevel);
    }

    // on doit save les informations des level avant de partir sur l'accueil du campaign ( la position ) 
    // et info resume panel
    private void ClickOnButtonLaunchCampaign ()
    {
        // The level container stops taking input while the popup is open.
        SetSelectButtonModeFree(false);

        // An existing campaign (difficulty other than NONE) gets the continue-or-erase popup;
        // otherwise the difficulty popup opens.
        if ( currentGlobalData.campaign.difficultyMode != DifficultyMode.NONE )
        {
            SetCurrentMenuState(LevelMenuState.PopUpLaunchCampaign);
        }
        else
        {
            SetCurrentMenuState(LevelMenuState.PopUpChooseDifficulty);
        }

        EnablePopUp(true);
    }

    /// <summary>
    /// Called from the difficulty popup, where Yes gives NORMAL and No gives HARDCORE.
    /// </summary>
    private void CreateCampaign(bool isNormalDiffculty)
    {
        EnablePopUp(false);

        // create campagn
        currentGlobalData.CreateNewCampaign( isNormalDiffculty ? DifficultyMode.NORMAL : DifficultyMode.HARDCORE ) ;

        // save campagn
        globalManager.Save();

        // stat campagen
        SetCurrentMenuState(LevelMenuState.LaunchCampaign);
        SetFade(true);

		soundManager.StopCurrentMusic( 20f );
    }

    private void ContinueCampaign()
    {
        EnablePopUp(false);
        // levelLaunch is cleared so the campaign rebuild uses the saved current level rather than
        // a level launched earlier from free mode.
        globalManager.levelLaunch = LevelMenuButton.None;
        SetCurrentMenuState(LevelMenuState.ContinueCampaign);
        SetFade(true);

		soundManager.StopCurrentMusic( 20f );
    }

    /// <summary>
    /// Switches to campaign within the same scene and fades back out; the NoDisplay event then runs
    /// SetSelectButtonModeCampaign.
    /// </summary>
    private void EndFadeInContinueCampaign ()
    {
        globalManager.currentLevelGameState = LevelMenuState.Campaign;
        SetCurrentMenuState(globalManager.currentLevelGameState);
        ProcessLevelMenuStateCampaignAfterDataLoaded();
        SetFade(false);

		soundManager.PlayMusicAndStop( SoundManager.TypeMusic.Campaign, 50f );
    }

    private void AskToRemoveCampaign(bool enable)
    {
        // Closed and reopened so EnablePopUp picks the erase text and the default No selection for
        // the new state.
        EnablePopUp(false);
        SetCurrentMenuState(LevelMenuState.PopUpEraseCampaign);
        EnablePopUp(true);
    }

    private void EraseCampaign ()
    {
        // The resume text is set to the empty-campaign text before the erase, and focus returns to
        // the level container.
        SetTextResumeEmptyCampaign();
        globalManager.EraseCampaign();
        this.DisablePopUpAndGoPrevious();

        playerSource.PlayAudioSource( "save_erase", true, 1, false );
    }

    /// <summary>
    /// The state stays PopUpQuitCampaign during the fade, which routes the FullDisplay event to
    /// EndFadeQuitCampaign.
    /// </summary>
    private void QuitCampaign()
    {
        this.EnablePopUp(false);
        SetFade(true);

		soundManager.StopCurrentMusic( 20f );
    }

    private void EndFadeInLaunchCampaign()
    {
        // Stored on GlobalManager so the menu reopens in campaign mode when it is loaded again.
        globalManager.currentLevelGameState = LevelMenuState.Campaign;
        globalManager.StartCampaign();
    }

    /// <summary>
    /// The state stays PopUpQuiteLevelMenu during the fade, which routes the FullDisplay event to
    /// EndFadeInQuitLevelMenu.
    /// </summary>
    private void QuitLevelMenu ()
    {
        this.EnablePopUp(false);
        SetFade(true);

		soundManager.StopCurrentMusic( 20f );
    }

    /// <summary>
    /// Rebuilds free mode within the same scene; levelLaunch is cleared so the Campaign button gets
    /// focus after the fade.
    /// </summary>
    private void EndFadeQuitCampaign ()
    {
        globalManager.currentLevelGameState = LevelMenuState.Free;
        globalManager.levelLaunch = LevelMenuButton.None;
        SetCurrentMenuState(globalManager.currentLevelGameState);
        ProcessLevelMenuStateFreeAfterDataLoaded();
        SetFade(false);
    }

    private void EndFadeInQuitLevelMenu()
    {
        // Reset to None so the next menu entry defaults to Free in ProcessLevelMenuState.
        globalManager.currentLevelGameState = LevelMenuState.None;
        globalManager.ReturnToMainMenu();
    }

    /// <summary>
    /// Turns level-container input on or off in both modes. When on, the priority is levelSelected,
    /// then globalManager.levelLaunch, then the Campaign button; for example, None with no launched
    /// level focuses Campaign.
    /// </summary>
    private void SetSelectButtonModeFree(bool enable, LevelMenuButton levelSelected = LevelMenuButton.None)
    {
        inputGamePadForceLevelContainer.enabled = enable;
        canvasLevelContainer.interactable = enable;

        if (enable)
        {
            LevelMenuButton toSelect = LevelMenuButton.Campaign;

            if ( levelSelected == LevelMenuButton.None )
            {
                if ( globalManager.levelLaunch != LevelMenuButton.None )
                {
                    toSelect = globalManager.levelLaunch;
                }
            }
            else
            {
                // Select level name in param
                toSelect = levelSelected;
            }

            SelectLevelButton( toSelect );
        }
        else
        {
            // Clearing the selection stops the event system from acting on a hidden button while a
            // popup is open.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    private void SelectLevelButtonFromPrevious ()
    {
        // When nothing has been selected yet, free mode falls back to the Campaign button and
        // campaign mode to Bottom_1.
        LevelMenuButton previous = currentLevelButtonSelected;

        if ( currentLevelButtonSelected == LevelMenuButton.None )
        {
            if ( this.globalManager.currentLevelGameState == LevelMenuState.Free )
            {
                currentLevelButtonSelected = LevelMenuButton.Campaign;
            }
            else
            {
                currentLevelButtonSelected = LevelMenuButton.Bottom_1;
            }
        }

        Debug.Log("SelectLevelButtonFromPrevious - New Previous : " + currentLevelButtonSelected + " Previous Previous : " + previous);

        SetSelectButtonModeFree (true, currentLevelButtonSelected);
    }

    private void SelectLevelButton(LevelMenuButton buttonName)
    {
        // A level button is found by an object name equal to the enum name; an unknown value or a
        // missing button leaves buttonGo null, which clears the selection.
        GameObject buttonGo = null;
        switch (buttonName)
        {
            case LevelMenuButton.Campaign:
                buttonGo = startCampaignButton;
                break;

            case LevelMenuButton.Bottom_1:
            case LevelMenuButton.Bottom_2:
            case LevelMenuButton.Bottom_3:
            case LevelMenuButton.Middle_1:
            case LevelMenuButton.Middle_2:
            case LevelMenuButton.Middle_3:
            case LevelMenuButton.Top_1:
            case LevelMenuButton.Top_2:
            case LevelMenuButton.Top_3:
            case LevelMenuButton.Top_Hidden:
                Button goLevel = this.listLevelButtons.Find(b => b.name == buttonName.ToString());
                if ( goLevel != null )
                {
                    buttonGo = goLevel.gameObject;
                }
                break;

            case LevelMenuButton.Galery:
                buttonGo = galeryButton;
                break;

            default:
                Debug.LogError("Button Can't be selected : " + buttonName);
                break;
        }

        EventSystem.current.SetSelectedGameObject(buttonGo);
    }

    #endregion

    #region Callback Button

    // Button Level Select
    public void OnClickButton(LevelMenuButton sender)
    {
        // Level slots launch directly in free mode; in campaign mode only the unlocked slot has
        // button.enabled set.
        switch ( sender )
        {
            case LevelMenuButton.Campaign:
                ClickOnButtonLaunchCampaign();
                break;

            case LevelMenuButton.Bottom_1:
            case LevelMenuButton.Bottom_2:
            case LevelMenuButton.Bottom_3:
            case LevelMenuButton.Middle_1:
            case LevelMenuButton.Middle_2:
            case LevelMenuButton.Middle_3:
            case LevelMenuButton.Top_1:
            case LevelMenuButton.Top_2:
            case LevelMenuButton.Top_3:
            case LevelMenuButton.Top_Hidden:
                LaunchLevelFree(sender);
                break;

            case LevelMenuButton.Galery:
                LaunchGalery(true);
                break;
        }
    }

    // resume popup
    // When selected level container
    public void OnSelected( string nameButton )
    {
        // The button's object name must parse to a LevelMenuButton; the result becomes the focus
        // that SelectLevelButtonFromPrevious restores.
        LevelMenuButton buttonSelected = HelperGO.GetEnumFromString<LevelMenuButton>(nameButton);
        Debug.Log("OnSelected - New Button : " + buttonSelected + " Previous Button : " + currentLevelButtonSelected);

		// mise à jour
		this.currentLevelButtonSelected = buttonSelected;

        switch ( buttonSelected )
        {
            case LevelMenuButton.Campaign:
                ProcessResumeUICampaign ();
                break;

            case LevelMenuButton.Bottom_1:
            case LevelMenuButton.Bottom_2:
            case LevelMenuButton.Bottom_3:
            case LevelMenuButton.Middle_1:
            case LevelMenuButton.Middle_2:
            case LevelMenuButton.Middle_3:
            case LevelMenuButton.Top_1:
            case LevelMenuButton.Top_2:
            case LevelMenuButton.Top_3:
                ProcessResumeUILevel(buttonSelected, true);
                break;

            // The hidden level shows its resume without the mystery row.
            case LevelMenuButton.Top_Hidden:
                ProcessResumeUILevel(buttonSelected, false);
                break;

            case LevelMenuButton.Galery:
                ProcessResumeGalery();
                break;
        }
    }

    private void ProcessResumeUICampaign ()
    {
        containerResumeCampaign.SetActive(true);
        containerResumeLevel.SetActive(false);
        containerResumeGalery.SetActive(false);
    }

    private void ProcessResumeGalery()
    {
        containerResumeCampaign.SetActive(false);
        containerResumeLevel.SetActive(false);
        containerResumeGalery.SetActive(true);
    }

    /// <summary>
    /// Shows the level resume; the title is always set, but when the level has no save data, the
    /// time and objective markers keep their previous values.
    /// </summary>
    private void ProcessResumeUILevel (LevelMenuButton sender, bool thereIsMystery)
    {
        containerResumeCampaign.SetActive(false);
        containerResumeLevel.SetActive(true);
        containerResumeGalery.SetActive(false);

        // Synchro level save data and resume level data
        titleLevelResume.text = GlobalText.GetNameLevel(sender);
        LevelSaveData currentLevel = currentGlobalData.collection.levels.Find(l => l.levelName == sender);

        if ( currentLevel != null )
        {
            SetTimelevelText(currentLevel.minTime);
            
            EnableValidate(objectBonusResumeLevel, currentLevel.bonusUnlock);

            // The mystery row is hidden rather than marked when a level has no mystery.
            objectMysteryResumeLevel.SetActive( thereIsMystery );
            if ( thereIsMystery )
            {
                EnableValidate( objectMysteryResumeLevel, currentLevel.mysteryUnlock );
            }
        }
    }

    private void EnableValidate(GameObject container, bool isValidate)
    {
        // Shows exactly one of the container's "Validate" and "NotValidate" children.
        GameObject go = HelperGO.GetGOByNameRecursivlyFromParent( "Validate", container, false);
        go.SetActive(isValidate);

        go = HelperGO.GetGOByNameRecursivlyFromParent( "NotValidate", container, false);
        go.SetActive(!isValidate);
    }

    #endregion

    #region Book Manage

    /// <summary>
    /// Counts galery items whose level data has bonusUnlock and shows or hides each item's lock,
    /// unlock and text children. Items without save data are left as they are and do not count.
    /// Example: three unlocked items give GetTextIndexGalery(3).
    /// </summary>
    private void InitGaleryData ()
    {
        CollectionMode collection = currentGlobalData.collection;
        int nbUnlock = 0;
        for ( int i = 0; i < contentGaleryButton.transform.childCount; i++ )
        {
            Transform storyItem = contentGaleryButton.transform.GetChild(i);

            LevelSaveData storyLevel = collection.GetLevelData(storyItem.name);

            if ( storyLevel != null )
            {
                GameObject storyLocker = HelperGO.GetGOByNameRecursivlyFromParent("Lock", storyItem.gameObject, false);
                GameObject storyUnlocker = HelperGO.GetGOByNameRecursivlyFromParent("Unlock", storyItem.gameObject, false);
                GameObject storyText = HelperGO.GetGOByNameRecursivlyFromParent("Text", storyItem.gameObject, false);
                if ( storyLevel.bonusUnlock )
                {
                    nbUnlock++;

                    storyLocker.SetActive(false);
                    storyUnlocker.SetActive(true);
                    storyText.SetActive(true);
                }
                else
                {
                    storyLocker.SetActive(true);
                    storyUnlocker.SetActive(false);
                    storyText.SetActive(false);
                }
            }
        }

        textResumeGalery.text = GlobalText.GetTextIndexGalery(nbUnlock);
    }

    private void LaunchGalery (bool enable)
    {
        // Moves input from the level container to the galery, resets the scroll to its start and
        // focuses the first element.
        if ( enable )
        {
            this.containerGalery.SetActive(true);
            this.inputGamePadForceGaleryContainer.enabled = true;
            this.canvasGaleryContainer.interactable = true;

            this.inputGamePadForceLevelContainer.enabled = false;
            this.canvasLevelContainer.interactable = false;

            scrollRectGalery.horizontalNormalizedPosition = 0;

            EventSystem.current.SetSelectedGameObject(firstGaleryElement);

            this.SetCurrentMenuState( LevelMenuState.Galery );

			popupSource.PlayAudioSource( "pop_up_appear", true, 1, false );
        }
        else
        {
            this.inputGamePadForceGaleryContainer.enabled = false;
            this.canvasGaleryContainer.interactable = false;
            this.containerGalery.SetActive(false);

            // Closing always returns to Free, which holds because the galery button is hidden in
            // campaign mode.
            this.SetCurrentMenuState( LevelMenuState.Free );
            this.SelectLevelButtonFromPrevious();
        }
    }

    private void OnButtonGalerySelected (string nameButton )
    {
        LevelMenuButton buttonSelected = HelperGO.GetEnumFromString<LevelMenuButton>(nameButton);

        // Each step along the enum moves the scroll by about 0.1111112: an item whose enum value
        // minus 2 is 3 scrolls to about 0.333, and its text uses index 4.
        float partSelected = 1.1111112f;
        partSelected -= 1;

        int index = (int) buttonSelected - 2;
        
        scrollRectGalery.horizontalNormalizedPosition = partSelected * (float) index;

        textCurrentStory.text = GlobalText.GetTextIndexGalery(index + 1);
    }


    #endregion

    #region Launch Level

    private void LaunchLevelFree( LevelMenuButton level )
    {
        // Bottom_1 first asks about the tutorial, and LaunchLevelTutorial then opens the character
        // choice; any other level is set on GlobalManager at once.
        if ( level == LevelMenuButton.Bottom_1 )
        {
            this.SetCurrentMenuState(LevelMenuState.PopUpLaunchTutorial);
            this.SetSelectButtonModeFree(false);
            this.EnablePopUp(true);
        }
        else
        {
            globalManager.levelLaunch = level;
            globalManager.SetLevel( level.ToString() );
            this.LaunchChoosPlayer();
        }
    }

    private void LaunchLevelTutorial(bool launchTuto)
    {
        globalManager.levelLaunch = LevelMenuButton.Bottom_1;

        // Yes queues two scenes, the tutorial and then Bottom_1; No queues Bottom_1 alone. Either
        // way levelLaunch is Bottom_1, so the menu focuses it on return.
        if ( launchTuto )
        {
            globalManager.SetLevel(new string[] {"Tutorial", LevelMenuButton.Bottom_1.ToString()});
        }
        else
        {
            globalManager.SetLevel(LevelMenuButton.Bottom_1.ToString());
        }

        LaunchChoosPlayer();
    }

    private void LaunchLevel()
    {
        // 1 - save levelstate before load gameplay
        // Init Character
        globalManager.SetSkinPlayer1( characterChoosenPlayer1 );

        // The second skin is set only when player 2 joined; isTowPlayerGame tells GlobalManager
        // whether one was chosen.
        globalManager.isTowPlayerGame = playerTwoJoined;
        if ( playerTwoJoined )
        {
            globalManager.SetSkinPlayer2( characterChoosenPlayer2 );
        }

		// son
		buttonSource.PlayAudioSource( "save_launch", true, 1, false );

        // 2 - fade out
        SetCurrentMenuState(LevelMenuState.LaunchLevel);
        // The LaunchLevel state makes the FullDisplay event call globalManager.StartGame.
        SetFade(true);

		soundManager.StopCurrentMusic( 20f );
    }    

    private void LaunchChoosPlayer()
    {
        // With the input module off, only UpdateChoosePlayer reads input; the ChoosePlayer branch
        // of OnClickCancel turns it back on.
        standaloneInputModule.enabled = false;
        SetSelectButtonModeFree (false);
        SetCurrentMenuState(LevelMenuState.ChoosePlayer);
        EnableChoosePlayerUI(true);
    }

    #endregion


    #region Popup Manage

    private void SetFade(bool fadeIn)
    {
        // Every fade clears isEndFade, so cancel stays ignored until a NoDisplay event in Free or
        // Campaign sets it again.
        isEndFade = false;
        if (fadeIn)
        {
            uiLoadingComponent.FadeIn(1f);
        }
        else
        {
            uiLoadingComponent.FadeOut(1f);
        }
    }

    // Determine current state with last state
    private void OnClickCancel ()
    {
        // Cancel works only after a fade has finished. States not listed, such as LaunchLevel
        // during its fade, ignore it. In the erase popup, cancel goes back to the
        // continue-or-erase popup rather than to the menu.
        if ( this.isEndFade )
        {
            switch ( this.currentState )
            {
                // On popUp
                case LevelMenuState.PopUpLaunchCampaign:
                case LevelMenuState.PopUpChooseDifficulty:
                case LevelMenuState.PopUpLaunchTutorial:
                    this.DisablePopUpAndGoPrevious();
                    break;

                // On choose player
                case LevelMenuState.ChoosePlayer:
                    // Closing the character choice restores the event system input and the mode
                    // state, then refocuses the level button selected before.
                    standaloneInputModule.enabled = true;
                    SetCurrentMenuState(this.globalManager.currentLevelGameState);
                    EnableChoosePlayerUI(false);
                    this.SelectLevelButtonFromPrevious();
                    break;

                // On Free
                case LevelMenuState.Free:
                    SetCurrentMenuState(LevelMenuState.PopUpQuiteLevelMenu);
                    this.EnablePopUp(true);
                    break;

                case LevelMenuState.Campaign:
                    SetCurrentMenuState(LevelMenuState.PopUpQuitCampaign);
                    this.EnablePopUp(true);
                    break;

                case LevelMenuState.PopUpQuitCampaign:
                case LevelMenuState.PopUpQuiteLevelMenu:
                    this.DisablePopUpAndGoPrevious();
                    break;

                case LevelMenuState.PopUpEraseCampaign:
                    ClickOnButtonLaunchCampaign();
                    break;

                case LevelMenuState.Galery:
                    LaunchGalery( false );
                    break;
            }
        }
    }

    private void DisablePopUpAndGoPrevious ()
    {
        // The state goes back first, so SelectLevelButtonFromPrevious uses the right mode
        // fallback.
        this.SetCurrentMenuState(this.globalManager.currentLevelGameState);
        this.EnablePopUp(false);
        this.SelectLevelButtonFromPrevious();
    }

    /// <summary>
    /// The state must be set before this call, because the default button and the three texts
    /// depend on it. The container is activated before selection and deactivated only after the
    /// selection is cleared.
    /// </summary>
    public void EnablePopUp(bool enable)
    {
        if ( enable ) popUpContainer.SetActive(enable);

        inputGamePadForcePopUpContainer.enabled = enable;
        canvasPopUpContainer.interactable = enable;

        if ( enable )
        {
            switch ( this.currentState )
            {
                // selected automatique yes
                case LevelMenuState.PopUpLaunchCampaign:
                case LevelMenuState.PopUpChooseDifficulty:
                case LevelMenuState.PopUpLaunchTutorial:
                case LevelMenuState.PopUpQuiteLevelMenu:
                    // Launch, difficulty, tutorial and quit-menu popups default to Yes;
                    // quit-campaign and erase popups default to No.
                    EventSystem.current.SetSelectedGameObject(yesButton);
                    break;

                // selected automatique no
                case LevelMenuState.PopUpQuitCampaign:
                case LevelMenuState.PopUpEraseCampaign:
                    EventSystem.current.SetSelectedGameObject(noButton);
                    break;
            }

			popupSource.PlayAudioSource( "pop_up_appear", true, 1, false );
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        if (!enable)
        {
            popUpContainer.SetActive(enable);
        }
        
        if ( enable )
        {
            SetTextPopUp();
        }
    }

    private void OnClickYesButtonPopUp ()
    {
        // The popup closes first, but currentState still holds the popup state, and the switch
        // below uses it.
        EnablePopUp(false);

        switch (this.currentState)
        {
            case LevelMenuState.PopUpLaunchTutorial:
                LaunchLevelTutorial(true);
                break;
            case LevelMenuState.PopUpChooseDifficulty:
                CreateCampaign(true);
                break;
            case LevelMenuState.PopUpLaunchCampaign:
                ContinueCampaign();
                break;
            case LevelMenuState.PopUpEraseCampaign:
                EraseCampaign();
                break;
            case LevelMenuState.PopUpQuiteLevelMenu:
                QuitLevelMenu();
                break;
            case LevelMenuState.PopUpQuitCampaign:
                QuitCampaign();
                break;
        }
    }

    private void OnClickNoButtonPopUp()
    {
        // For the quit and erase popups, No behaves as cancel: the quit popups return to the mode,
        // and the erase popup returns to the continue-or-erase popup.
        EnablePopUp(false);

        switch (this.currentState)
        {
            case LevelMenuState.PopUpLaunchTutorial:
                LaunchLevelTutorial(false);
                break;
            case LevelMenuState.PopUpChooseDifficulty:
                CreateCampaign(false);
                break;
            case LevelMenuState.PopUpLaunchCampaign:
                // No on an existing campaign opens the erase confirmation instead of closing.
                AskToRemoveCampaign(true);
                break;
            case LevelMenuState.PopUpQuitCampaign:
            case LevelMenuState.PopUpEraseCampaign:
            case LevelMenuState.PopUpQuiteLevelMenu:
                OnClickCancel();
                break;
        }
    }

    #endregion

    #region Pop up Choose Character

    private void InitCharacterChooseUI()
    {
        popUpChoosePlayer = HelperGO.GetGOByNameRecursivlyFromParent("PopUpChoosePlayer", this.gameObject, false);
        characterContainer = HelperGO.GetGOByNameRecursivlyFromParent("CharacterContainer", popUpChoosePlayer, false);

        // Each child's Button is added in child order; index 0 is the starting selection for both
        // players.
        buttonsCharacter = new List<Button>();
        // init char button
        for ( int i = 0; i < characterContainer.transform.childCount; i++ )
        {
            Transform characterButtonTrans = characterContainer.transform.GetChild(i);

            buttonsCharacter.Add( characterButtonTrans.GetComponent<Button>() );
        }

        player1SheetContainer = HelperGO.GetGOByNameRecursivlyFromParent("Player1CharacterSheet", popUpChoosePlayer, false);
        player2SheetContainer = HelperGO.GetGOByNameRecursivlyFromParent("Player2CharacterSheet", popUpChoosePlayer, false);

        player2SheetContainerEmpty = HelperGO.GetGOByNameRecursivlyFromParent("Player2CharacterSheetEmpty", popUpChoosePlayer, false);
        launchGame = HelperGO.GetGOByNameRecursivlyFromParent("LaunchGame", popUpChoosePlayer, false);
    }

    private void SetCharacterChooseUIAfterDataLoaded()
    {
        // Leaves the popup closed, with player 2's empty sheet showing and the launch prompt
        // hidden.
        EnableChoosePlayer2( false );

        EnableLauchGame( false );

        // set disabled
        EnableChoosePlayerUI(false);
    }

    // Remise à zéro des boutons + état
    private void SetInitStateButtonCharacter (GameObject buttonGo)
    {
        // Resets a character button: both player markers off, and the unlocked or locked image by
        // IsUnlockCharacter on the button's name.
        GameObject iconPlayer1 = HelperGO.GetGOByNameRecursivlyFromParent("SelectedPlayer1", buttonGo, false);
        iconPlayer1.SetActive(false);
        GameObject iconPlayer2 = HelperGO.GetGOByNameRecursivlyFromParent("SelectedPlayer2", buttonGo, false);
        iconPlayer2.SetActive(false);

        bool isUnlock = currentGlobalData.collection.IsUnlockCharacter(buttonGo.name);
        GameObject chara = HelperGO.GetGOByNameRecursivlyFromParent("ImageChracter", buttonGo, false);
        chara.SetActive(isUnlock);

        chara = HelperGO.GetGOByNameRecursivlyFromParent("ImageChracterChoosen", buttonGo, false);
        chara.SetActive(false);

        chara = HelperGO.GetGOByNameRecursivlyFromParent("ImageChracterLock", buttonGo, false);
        chara.SetActive(!isUnlock);
    }

    // pour le setup de départ
    private void EnableChoosePlayerUI(bool enable)
    {
        // à reset s'il y a un changement identique
        ResetAllCharacterButton();

        // Choices are reset on both open and close, so reopening always starts with nobody chosen
        // and player 2 not joined.
        this.popUpChoosePlayer.SetActive(enable);
        playerTwoJoined = false;

        if ( enable )
        {
            // init
            currentTimePlayer1 = timeBeforeReInput;
            currentTimePlayer2 = timeBeforeReInput;
            SelectButtonCharacter( true, buttonsCharacter[0], ref currentPlayer1Selected);

			popupSource.PlayAudioSource( "pop_up_appear", true, 1, false );
        }
        else
        {
            EnableChoosePlayer2( false );
        }

        // With nobody chosen, this always hides the launch prompt.
        EnableLauchGame( ValidateCanLaunchGame() );
    }

    private void ResetAllCharacterButton ()
    {
        // reset
        currentPlayer1Selected = null;
        currentPlayer2Selected = null;
        this.characterChoosenPlayer1 = string.Empty;
        this.characterChoosenPlayer2 = string.Empty;

        foreach ( Button button in buttonsCharacter )
        {
            this.SetInitStateButtonCharacter(button.gameObject);
        }
    }

    /// <summary>
    /// Disabling only swaps the sheets; playerTwoJoined is cleared by EnableChoosePlayerUI instead.
    /// </summary>
    private void EnableChoosePlayer2 ( bool enable )
    {
        this.player2SheetContainer.SetActive(enable);
        this.player2SheetContainerEmpty.SetActive(!enable);

        if ( enable )
        {   
            playerTwoJoined = true;
            // A joining player 2 starts on the first character, and the launch prompt is hidden
            // again until player 2 validates.
            SelectButtonCharacter( false, buttonsCharacter[0], ref currentPlayer2Selected);

            EnableLauchGame(ValidateCanLaunchGame());
        }
    }

    private void EnableLauchGame ( bool enable )
    {
        launchGame.SetActive(enable);
    }

    /// <summary>
    /// Rejects a character the other player already validated, and any locked one. Example: if
    /// player 2 chose a character, player 1 cannot validate that same name.
    /// </summary>
    private bool CanChooseThisCharacter( bool isPlayerOne, string nameChoosen)
    {
        // same character chose between player 1 and 2
        if ( isPlayerOne && characterChoosenPlayer2 == nameChoosen )
        {
            return false;
        }
        else if ( !isPlayerOne && characterChoosenPlayer1 == nameChoosen )
        {
            return false;
        }

        return currentGlobalData.collection.IsUnlockCharacter(nameChoosen);
    }

    #endregion

    #region Navigue choose player popup manage

    // state - player choice [if second player after first validate others]
    private void UpdateChoosePlayer()
    {
        // Player 2 is polled only after a second device has been seen.
        UpdateChoosePlayer1();

        if ( menuPlayer2Actions != null )
        {
            UpdateChoosePlayer2();
        }
    }

    /// <summary>
    /// Order per frame: wait out the cooldown; before choosing, navigate, then validate or cancel
    /// the popup; after choosing, validate launches when ValidateCanLaunchGame allows it and cancel
    /// undoes the choice.
    /// </summary>
    private void UpdateChoosePlayer1()
    {
        // 1 - Check if can move without validate
        if (currentTimePlayer1 <= 0)
        {
            // 2 - Check if already choose
            if (string.IsNullOrEmpty(characterChoosenPlayer1))
            {
                // 4 - Click or nav
                UpdateChoosePlayer(true, currentTimePlayer1, menuPlayer1Actions, ref currentPlayer1Selected );

                // Valdiate player one - 3
                if (currentTimePlayer1 <= 0 && menuPlayer1Actions.validate)
                {
                    // The recheck reads the field, not the value passed to UpdateChoosePlayer, so
                    // a move this frame resets the cooldown through EnableLockInput and blocks
                    // validation in the same frame.
                    ValidateChoicePlayer(true, ref currentPlayer1Selected, ref characterChoosenPlayer1 );
                }
                // Cancel Player one
                else if (currentTimePlayer1 <= 0 && menuPlayer1Actions.cancel)
                {
                    // On quit la validation
                    OnClickCancel();
                }
            }
            else if (menuPlayer1Actions.validate)
            {
                // on lance si le 2 emme joeur est true and si les 2 personnages sont validés
                if (ValidateCanLaunchGame())
                {
                    // Only player 1 can start the level, and only once every joined player has
                    // validated.
                    this.LaunchLevel();
                }
            }
            else if (menuPlayer1Actions.cancel)
            {
                this.CancelChoicePlayer(true, ref currentPlayer1Selected, ref characterChoosenPlayer1 );
            }
        }
        else
        {
            // Counts down only while input is locked; at or below zero, input is read again.
            currentTimePlayer1 -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Before joining, player 2's validate joins; after joining, it mirrors player 1 except that
    /// cancel before choosing does nothing, so player 2 cannot close the popup.
    /// </summary>
    private void UpdateChoosePlayer2()
    {
        if (currentTimePlayer2 <= 0)
        {
            if ( this.playerTwoJoined )
            {
                // 2 - Check if already choose
                if (string.IsNullOrEmpty(characterChoosenPlayer2))
                {
                    UpdateChoosePlayer(false, currentTimePlayer2, menuPlayer2Actions, ref currentPlayer2Selected );

                    // Valdiate player two - 3
                    if (currentTimePlayer2 <= 0 && menuPlayer2Actions.validate)
                    {
                        ValidateChoicePlayer( false, ref currentPlayer2Selected, ref characterChoosenPlayer2 );
                    }
                }
                else if (menuPlayer2Actions.cancel)
                {
                    this.CancelChoicePlayer(false, ref currentPlayer2Selected, ref characterChoosenPlayer2 );
                }
            }
            else
            {
                if ( menuPlayer2Actions.validate )
                {
                    this.EnableChoosePlayer2(true);
                }
            }
        }
        else
        {
            currentTimePlayer2 -= Time.deltaTime;
        }
    }

    // Validate choice
    private void ValidateChoicePlayer(bool isPlayerOne, ref Button currentPlayerSelected, ref string characterChoosenPlayer )
    {
        // The cooldown is reset even when CanChooseThisCharacter rejects the choice, so holding
        // validate does not retry every frame.
        if ( currentPlayerSelected != null )
        {
            if ( CanChooseThisCharacter(isPlayerOne, currentPlayerSelected.name ) )
            {
                // The name is stored before SetStateChoosenButtonCharacter, which reads it to pick
                // the confirmation sound's pitch.
                characterChoosenPlayer = currentPlayerSelected.name;
                SetStateChoosenButtonCharacter( true, isPlayerOne, currentPlayerSelected.gameObject );

                EnableLauchGame(ValidateCanLaunchGame());
            }
        }
        else
        {
            Debug.LogError("Error validate choice ");
        }

        this.EnableLockInput(isPlayerOne);
    }

    /// <summary>
    /// Player 1 must have chosen; player 2 counts only after joining, so one player alone can
    /// launch.
    /// </summary>
    private bool ValidateCanLaunchGame()
    {
        // verifie si les personanges sont iff
        bool canLaunchGame = !string.IsNullOrEmpty(characterChoosenPlayer1);

        if ( canLaunchGame && playerTwoJoined )
        {
            canLaunchGame = !string.IsNullOrEmpty(characterChoosenPlayer2);
        }

        return canLaunchGame;
    }
    private void CancelChoicePlayer(bool isPlayerOne, ref Button currentPlayerSelected, ref string characterChoosenPlayer )
    {
        // Cleared first, so ValidateCanLaunchGame below sees the cancelled choice.
        characterChoosenPlayer = string.Empty;

        if ( currentPlayerSelected != null )
        {
            SetStateChoosenButtonCharacter( false, isPlayerOne, currentPlayerSelected.gameObject );
        }
        else
        {
            Debug.LogError("Error Cancel choice ");
        }

        EnableLauchGame( ValidateCanLaunchGame() );
        EnableLockInput(isPlayerOne);
    }

    // Manage Input
    private void UpdateChoosePlayer(bool isPlayerOne,float currentTime, MenuPlayerActions menuPlayerActions, ref Button currentPlayerSelected )
    {
        // A stick value beyond ±0.2 moves to the neighbour given by Unity's Selectable navigation;
        // at an edge the neighbour is null and nothing moves.
        if (menuPlayerActions.moveHori.Value < -0.2f && currentPlayerSelected != null && currentPlayerSelected.FindSelectableOnLeft() != null)
        {
            SelectButtonCharacter( isPlayerOne, currentPlayerSelected.FindSelectableOnLeft().GetComponent<Button>(), ref currentPlayerSelected );
        }

        if (currentTime <= 0 && menuPlayerActions.moveHori.Value > 0.2f && currentPlayerSelected != null && currentPlayerSelected.FindSelectableOnRight() != null)
        {
            SelectButtonCharacter(isPlayerOne, currentPlayerSelected.FindSelectableOnRight().GetComponent<Button>(), ref currentPlayerSelected ); 
        }

        if (currentTime <= 0 && menuPlayerActions.moveVert.Value < -0.2f && currentPlayerSelected != null && currentPlayerSelected.FindSelectableOnDown() != null)
        {
            SelectButtonCharacter(isPlayerOne, currentPlayerSelected.FindSelectableOnDown().GetComponent<Button>(), ref currentPlayerSelected ); 
        }

        if (currentTime <= 0 && menuPlayerActions.moveVert.Value > 0.2f && currentPlayerSelected != null && currentPlayerSelected.FindSelectableOnUp() != null)
        {
            SelectButtonCharacter(isPlayerOne, currentPlayerSelected.FindSelectableOnUp().GetComponent<Button>(), ref currentPlayerSelected ); 
        }
    }

    private void SelectButtonCharacter(bool isPlayerOne, Button newButton, ref Button currentPlayerSelected )
    {
        // The old button's marker and sheet are cleared before the new one is marked, so each
        // player shows one marker at a time.
        if ( currentPlayerSelected != null )
        {
            // deseletctionne le previous
            SelectButtonCharacter(false, isPlayerOne, currentPlayerSelected.gameObject);
        }

        // initialisation
        currentPlayerSelected = newButton;
        SelectButtonCharacter(true, isPlayerOne, currentPlayerSelected.gameObject);

        // lock input
        EnableLockInput(isPlayerOne);
    }

    private void EnableLockInput(bool isPlayerOne)
    {
        if (isPlayerOne)
        {
            currentTimePlayer1 = timeBeforeReInput;
        }
        else
        {
            currentTimePlayer2 = timeBeforeReInput;
        }
    }

    // Manage UI
    private void SelectButtonCharacter(bool enable, bool isPlayerOne, GameObject buttonGo)
    {
        // Toggles this player's marker on the button and fills the player's sheet. An unlocked
        // character shows its portrait, chosen portrait (hidden), sheet and background from the
        // sprite lists; a locked one hides them and uses the "Lock" background.
        string nameIcon = isPlayerOne ? "SelectedPlayer1" : "SelectedPlayer2";
        GameObject iconPlayer1 = HelperGO.GetGOByNameRecursivlyFromParent(nameIcon, buttonGo, false);
        iconPlayer1.SetActive(enable);

        GameObject containerSheet = player1SheetContainer;
		if ( !isPlayerOne )
		{ 
			containerSheet = player2SheetContainer;

			// son
			playerSource.PlayAudioSource( "Selected", true, 1, false );
		}
		else
		{
			// son
			buttonSource.PlayAudioSource( "Selected", true, 1, false );
		}


        // Manage sheet button
        GameObject backCharacter = HelperGO.GetGOByNameRecursivlyFromParent("BackCharacter", containerSheet, false);
        GameObject imageChar = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacterContainer", containerSheet, false);
        GameObject imageCharNo = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacter", imageChar, false);
        GameObject imageCharYes = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacterChoosen", imageChar, false);
        GameObject sheetChar = HelperGO.GetGOByNameRecursivlyFromParent("CharacterSheet", containerSheet, false);

        Image backImage = backCharacter.GetComponent<Image>();
        Sprite backSprite = null;
        if ( this.currentGlobalData.collection.IsUnlockCharacter(buttonGo.name) )
        {
            imageChar.SetActive(true);
            imageCharNo.SetActive(true);
            Image currentImage = imageCharNo.GetComponent<Image>();
            currentImage.sprite = this.listImageCharacter.Find(s => s.name == buttonGo.name);

            imageCharYes.SetActive(false);
            currentImage = imageCharYes.GetComponent<Image>();
            currentImage.sprite = this.listImageCharacterChoosen.Find(s => s.name == buttonGo.name);

            sheetChar.SetActive(true);
            currentImage = sheetChar.GetComponent<Image>();
            // On met à jour la feuille pour le personnage
            currentImage.sprite = this.listSheetChara.Find(s => buttonGo.name.Contains(s.name));

            backSprite = this.listBackCharacter.Find(s => s.name == buttonGo.name);
        }
        else
        {
            // on met le background lock
            imageChar.SetActive(false);
            imageCharNo.SetActive(false);
            imageCharYes.SetActive(false);
            sheetChar.SetActive(false);

            backSprite = this.listBackCharacter.Find(s => s.name == "Lock");
        }
        backImage.sprite = backSprite;
    }

    private void SetStateChoosenButtonCharacter(bool choosen, bool isPlayerOne, GameObject buttonGo)
    {
        // manage button
        GameObject imageChosen = HelperGO.GetGOByNameRecursivlyFromParent("ImageChracterChoosen", buttonGo, false);
        // Swaps the button's normal image for its chosen image, then does the same on the player's
        // sheet.
        imageChosen.SetActive(choosen);

        imageChosen = HelperGO.GetGOByNameRecursivlyFromParent("ImageChracter", buttonGo, false);
        imageChosen.SetActive(!choosen);

		GameObject containerSheet = player1SheetContainer;

        if ( !isPlayerOne )
		{
			containerSheet = player2SheetContainer;
		}

		// The sound plays only when choosing, with a pitch taken from the chosen character's type;
		// player 2 uses playerSource and player 1 uses buttonSource.
		if ( choosen )
		{
			if ( isPlayerOne )
			{
				buttonSource.PlayAudioSource( "in_out", true, PlayerManager.GetPitchValue(PlayerManager.GetCharaTypeFromString(characterChoosenPlayer1)), false );
			}
			else
			{
				playerSource.PlayAudioSource( "in_out", true, PlayerManager.GetPitchValue(PlayerManager.GetCharaTypeFromString(characterChoosenPlayer2)), false );
			}
		}

        // Manage sheet button
        GameObject imageChar = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacterContainer", containerSheet, false);
        GameObject imageCharNo = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacter", imageChar, false);
        GameObject imageCharYes = HelperGO.GetGOByNameRecursivlyFromParent("ImageCharacterChoosen", imageChar, false);
        imageCharNo.SetActive(!choosen);
        imageCharYes.SetActive(choosen);
    }

	#endregion

	#region  Text Manage

	private string GetTimeFromInt( int time )
	{
		// A time of 0 means no recorded time and shows a placeholder; other values are formatted
		// by HelperUI.
		if (time == 0)
			return "- - -";

		return HelperUI.GetTimeFromInt(time);
    }

    private void SetTimelevelText(int timeLevel)
    {
        timeMinResumeLevel.text = GlobalText.GetTimeText() + GetTimeFromInt(timeLevel);
    }

    private void SetTextResumeEmptyCampaign()
    {
        // Both campaign texts show the best campaign time from the collection; they differ only in
        // the difficulty line.
        timeMinResumeCampaign.text = GlobalText.GetTimeText() + GetTimeFromInt(currentGlobalData.collection.minTimeCampaign);
        difficultyResumeCampaign.text = GlobalText.GetEmptyCampagneText();
    }

    private void SetTextResumeCampaign()
    {
        timeMinResumeCampaign.text = GlobalText.GetTimeText() + GetTimeFromInt(currentGlobalData.collection.minTimeCampaign);
        difficultyResumeCampaign.text = GlobalText.GetTextDifficultyTitle() + GlobalText.GetTextFromDifficulty(currentGlobalData.campaign.difficultyMode);
    }

    private void SetTextPopUp()
    {
        // The same state gives three strings: index 0 is the body, 1 the Yes label and 2 the No
        // label.
        popUpText.text = GlobalText.GetTextPopUpLevelMenu ( this.currentState, 0 );
        yesButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUpLevelMenu ( this.currentState, 1 );
        noButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUpLevelMenu ( this.currentState, 2 );
    }

    #endregion
}
