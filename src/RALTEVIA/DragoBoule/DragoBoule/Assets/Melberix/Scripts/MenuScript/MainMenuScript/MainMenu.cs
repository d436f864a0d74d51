/*
 * Runs the main menu screen as a state machine. Start builds the player's input actions, feeds
 * them to the UI event system, and looks up each container by name under the parent object. A
 * coroutine then loads the loading overlay scene if it is missing, and that decides whether the
 * splash sequence plays. Spine End callbacks and animator exit callbacks chain splash, logo, title
 * and menu, each setting currentMenuState. Clicks go through OnClickButton, and cancel and
 * interact presses go through Update, both branching on that state. Save slots, language and
 * volume levels are read and written through the global manager, GlobalText and PlayerPrefs.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class MainMenu : MonoBehaviour
{
    public delegate void OnUIEvent(GameObject sender);
    /// <summary>
    /// TransitionState covers the time while title animations run; OnClickCancel has no case for
    /// it, nor for StartState or LaunchSave, so cancel is ignored in those states.
    /// </summary>
    public enum MainMenuState
    {
        StartState,
        MenuState,
        ChooseSave,
        LaunchSave,
        PopUpEraseSave,
        Options,
        TransitionState,
        PopUpCredits,
    }
    /// <summary>
    /// Starting in TransitionState keeps cancel and interact inert until the title's appear_start
    /// animation ends and ProcessEndStart switches to StartState.
    /// </summary>
    private MainMenuState currentMenuState = MainMenuState.TransitionState;

    public OnStateEvent OnButtonEvent;

    /// <summary>
    /// PlayerPrefs keys for the stored music and sound levels, which run from 0 to 10 and are
    /// seeded to 5 on first run by SetSoundAtStart.
    /// </summary>
    public const string KEY_DEFAULT_MUSIC = "Music";
    public const string KEY_DEFAULT_SOUND = "Sound";

    private GameObject UILoadingRoot;
    public Loading uiLoadingComponent;      
    /// <summary>
    /// Per-frame callback that Update invokes while it is non-null; LaunchStartGameAnimation is
    /// added to it and clears it once the front overlay time has elapsed.
    /// </summary>
    private OnUIMainMenuEvent OnStartShowSlashScreen;

    private SoundManager soundManager;
    private bool waitToStartCampaign = false;
    private GlobalManager globalManager;

    private GameObject uiRoot;    
    private GameObject mainMenuCamera;
    private MenuPlayerActions menuPlayerActions;

    private GameObject frontContainer;
    private GameObject splashScreenContainer;
    private Animator animatorSplashScreen;
    private SkeletonGraphic skeletonGraphicanimatorLogo;
    /// <summary>
    /// Seconds accumulated by LaunchStartGameAnimation; it is compared against TimeFrontDisappear
    /// and reset to zero before the splash path starts.
    /// </summary>
    public float currentTimeFrontDisappear = 0f;
    public float TimeFrontDisappear = 2;
    /// <summary>
    /// Set to true by LoadLoadingUI when the loading root already exists in the hierarchy, which
    /// sends InitGlobalMainMenu straight to the title instead of the logo sequence.
    /// </summary>
    public bool skipSplasScreen = false;

    //TITLE
    private GameObject mainMenuRoot;
    private Canvas uiCanvas;    
    private GameObject menuTitleContainer;
    private Animator menuTitleAnimator;
    private SkeletonGraphic skeletonGraphicTitleAnimator;
    

    //START BUTTON
    private GameObject mainMenuInteractRoot;
    private Canvas uiCanvasInteract;
    private GameObject startButtonContainer;
    private InputGamePadForce inputGamePadForceStartButton;
    private CanvasGroup canvasContainerStartButton;
    private GameObject uiStartButton;
    private GameObject uiJoystickButton;
    private GameObject uiKeyboardButton;

    //MENU BUTTON
    private GameObject menuButtonContainer;
    private InputGamePadForce inputGamePadForceMenuButton;
    private CanvasGroup canvasContainerMenuButton;
    /// <summary>
    /// Filled through the ref lists of HelperUI.InitButton in the order StartCampaign, Options,
    /// Credits, Quit; InitSound and EnableButtons walk these lists.
    /// </summary>
    List<Button> listMenuButtons = new List<Button>();
    private GameObject uiStartCampaignButton;    

    //CAMPAIGN SLOT BUTTON
    private GameObject campaignSlotButtonContainer;
    private InputGamePadForce inputGamePadForceCampaignSlotButton;
    private CanvasGroup canvasContainerCampaignSlotButton;
    List<Button> listCampaignSlotButtons = new List<Button>();
    private GameObject uiFistCampaignSlotButton;
    private GameObject suppressContainer;
    private GameObject uiJoystickButtonDelete;
    private GameObject uiKeyboardButtonDelete;
    

    //OPTIONS BUTTONS    
    private GameObject menuOptionsContainer;
    private InputGamePadForce inputGamePadForceOptionsButton;
    private CanvasGroup canvasContainerOptionsButton;
    List<Button> listOptionsButtons = new List<Button>();
    private GameObject uiFirstOptionsButton;        

    //CREDITS
    private GameObject creditsContainer;

    //POP UP
    private GameObject popUpContainer;
    private GameObject yesNoContainer;
    private GameObject yesButton;
    private GameObject noButton;
    private InputGamePadForce inputGamePadForcePopUpContainer;
    private CanvasGroup canvasPopUpContainer;
    private Text popUpText;        
    private AudioSourceContainer popupSource;

    //TEXT
    List<Text> frenchText = new List<Text>();
    List<Text> englishText = new List<Text>();

    /// <summary>
    /// Last save slot that received UI selection; it restores focus when the slot list reopens and
    /// gives the slot number for the erase prompt and pop-up.
    /// </summary>
    private UIButtonEvent buttonSaveSelected;

    /// <summary>
    /// The order matters: the action set must exist before UpdateDevice binds a device and before
    /// its actions are handed to the input module, so that the same validate, cancel and move
    /// actions drive both this script and the UI navigation.
    /// </summary>
    void Start()
    {
        //Player 1
        menuPlayerActions = new MenuPlayerActions(true);
        UpdateDevice();

        // Listen to when a new device is attached.
        InControl.InputManager.OnDeviceAttached += DeviceAttached;

        // Allow InControl send input to the UI Input System.
        InControl.InControlInputModule inputModule = EventSystem.current.GetComponent<InControl.InControlInputModule>();

        inputModule.SubmitAction = menuPlayerActions.validate;
        inputModule.CancelAction = menuPlayerActions.cancel;
        inputModule.MoveAction = menuPlayerActions.move;       

        InitPlayerUI();
    }

    void DeviceAttached(InControl.InputDevice device)
    {
        UpdateDevice();
    }

    /// <summary>
    /// Binds the actions to whatever device sits at index 0 of the device list, which after an
    /// attach is not necessarily the new one; with no devices the binding is left unchanged.
    /// </summary>
    void UpdateDevice()
    {
        // Just some logic to remap the first available device, for simplicity.
        if (InControl.InputManager.Devices.Count > 0)
        {
            menuPlayerActions.Device = InControl.InputManager.Devices[0];
        }
    }

    void SetCurrentMenuState(MainMenuState menuState)
    {
        Debug.Log("SetCurrentMenuState, news state : " + menuState + " previous state : " + currentMenuState);
        currentMenuState = menuState;
    }

    /// <summary>
    /// Interact only opens the erase pop-up while the slot list is showing. Cancel is always
    /// forwarded, and OnClickCancel decides by state what it does.
    /// </summary>
    void Update()
    {
        if(OnStartShowSlashScreen != null)
        {
            OnStartShowSlashScreen(null);
        }

        if (menuPlayerActions != null)
        {
            if (menuPlayerActions.interact.WasPressed && currentMenuState == MainMenuState.ChooseSave)
            {
                LaunchValidatePopErase();
            }

            if (menuPlayerActions.cancel.WasPressed)
            {
                OnClickCancel();
            }
        }       
    }    

    /// <summary>
    /// Order matters: InitSound walks the menu, options and slot button lists and the yes/no
    /// buttons, so it must follow the Init calls that fill them. LoadLoadIngUI comes last because
    /// its coroutine uses the sound manager, popup source and containers set up here.
    /// </summary>
    public void InitPlayerUI()
    {
        listMenuButtons = new List<Button>();

        uiRoot = transform.parent.gameObject;
        uiCanvas = gameObject.GetComponent<Canvas>();
        mainMenuCamera = HelperGO.GetGOByNameRecursivlyFromParent("MainCamera", uiRoot);
        frontContainer = HelperGO.GetGOByNameRecursivlyFromParent("UIFront", uiRoot);

        InitUISplashScreen();
        InitMainMenuInteract();

        InitStartButton();
        InitMenuButton();
        InitCampaignSlotButton();
        InitPopUp();
        InitOptionsButton();
        InitCredits();

        InitTitle();
        InitSound();

        LoadLoadIngUI();
    }

    /// <summary>
    /// The splash container is forced active so its animator and logo can be found and later driven
    /// by the splash sequence.
    /// </summary>
    private void InitUISplashScreen()
    {//  SplashScreen  --> Animator --->  SceneManager        

        splashScreenContainer = HelperGO.GetGOByNameRecursivlyFromParent("SplashScreen", uiRoot);
        splashScreenContainer.SetActive(true);
        animatorSplashScreen = splashScreenContainer.GetComponentInChildren<Animator>();
        GameObject logoContainer = HelperGO.GetGOByNameRecursivlyFromParent("Logo", splashScreenContainer);
        skeletonGraphicanimatorLogo = logoContainer.GetComponentInChildren<SkeletonGraphic>();
    }   

    /// <summary>
    /// mainMenuInteractRoot is first the canvas object, to read its Canvas, and then is narrowed to
    /// its MainMenuInteract child; the later Init methods search under that child.
    /// </summary>
    void InitMainMenuInteract()
    {
        mainMenuInteractRoot = HelperGO.GetGOByNameRecursivlyFromParent("UIMainMenuInteractCanvas", uiRoot);
        uiCanvasInteract = mainMenuInteractRoot.GetComponent<Canvas>();
        mainMenuInteractRoot = HelperGO.GetGOByNameRecursivlyFromParent("MainMenuInteract", mainMenuInteractRoot);
    }

    /// <summary>
    /// Both prompt icons start hidden and SwitchToKeyBoardUI later shows the one for the active
    /// control type; EnableStarButton(false) also clears UI selection.
    /// </summary>
    void InitStartButton()
    {
        startButtonContainer = HelperGO.GetGOByNameRecursivlyFromParent("StartButton", mainMenuInteractRoot);
        inputGamePadForceStartButton = startButtonContainer.GetComponent<InputGamePadForce>();
        canvasContainerStartButton = startButtonContainer.GetComponent<CanvasGroup>();

        uiStartButton = HelperUI.InitButton(startButtonContainer, UIButtonEvent.Start, OnClickButton);
        uiJoystickButton = HelperGO.GetGOByNameRecursivlyFromParent("Image", uiStartButton);
        uiKeyboardButton = HelperGO.GetGOByNameRecursivlyFromParent("ImageKeyBoard", uiStartButton);

        uiKeyboardButton.SetActive(false);
        uiJoystickButton.SetActive(false);
        EnableStarButton(false);
    }

    void InitMenuButton()
    {
        menuButtonContainer = HelperGO.GetGOByNameRecursivlyFromParent("MenuButton", mainMenuInteractRoot);
        inputGamePadForceMenuButton = menuButtonContainer.GetComponent<InputGamePadForce>();
        canvasContainerMenuButton = menuButtonContainer.GetComponent<CanvasGroup>();
        uiStartCampaignButton = HelperUI.InitButton(menuButtonContainer, UIButtonEvent.StartCampaign, OnClickButton, ref listMenuButtons);
        HelperUI.InitButton(menuButtonContainer, UIButtonEvent.Options, OnClickButton, ref listMenuButtons);
        HelperUI.InitButton(menuButtonContainer, UIButtonEvent.Credits, OnClickButton, ref listMenuButtons);
        HelperUI.InitButton(menuButtonContainer, UIButtonEvent.Quit, OnClickButton, ref listMenuButtons);        
        EnableMenuButton(false);
    }

    /// <summary>
    /// Each slot button reports its own name to OnSelectedSaveSlot when selected, so the button
    /// names must parse to the SaveSlot1..SaveSlot3 enum values. The delete prompt icons start
    /// hidden like the start button's.
    /// </summary>
    void InitCampaignSlotButton()
    {
        campaignSlotButtonContainer = HelperGO.GetGOByNameRecursivlyFromParent("CampaignSlot", mainMenuInteractRoot);
        inputGamePadForceCampaignSlotButton = campaignSlotButtonContainer.GetComponent<InputGamePadForce>();
        canvasContainerCampaignSlotButton = campaignSlotButtonContainer.GetComponent<CanvasGroup>();
        uiFistCampaignSlotButton = HelperUI.InitButton(campaignSlotButtonContainer, UIButtonEvent.SaveSlot1, OnClickButton, ref listCampaignSlotButtons);
        HelperUI.InitButton(campaignSlotButtonContainer, UIButtonEvent.SaveSlot2, OnClickButton, ref listCampaignSlotButtons);
        HelperUI.InitButton(campaignSlotButtonContainer, UIButtonEvent.SaveSlot3, OnClickButton, ref listCampaignSlotButtons);

        suppressContainer = HelperGO.GetGOByNameRecursivlyFromParent("Suppress", campaignSlotButtonContainer);
        uiJoystickButtonDelete = HelperGO.GetGOByNameRecursivlyFromParent("Image", suppressContainer);
        uiKeyboardButtonDelete = HelperGO.GetGOByNameRecursivlyFromParent("ImageKeyBoard", suppressContainer);

        uiJoystickButtonDelete.SetActive(false);
        uiKeyboardButtonDelete.SetActive(false);

        foreach (Button button in listCampaignSlotButtons)
        {
            HelperUI.ConnectEventSelected(button.gameObject, OnSelectedSaveSlot);
        }

        EnableSaveCampaignSlotButton(false);
    }

    void InitOptionsButton()
    {
        menuOptionsContainer = HelperGO.GetGOByNameRecursivlyFromParent("Options", mainMenuInteractRoot);
        inputGamePadForceOptionsButton = menuOptionsContainer.GetComponent<InputGamePadForce>();
        canvasContainerOptionsButton = menuOptionsContainer.GetComponent<CanvasGroup>();

        uiFirstOptionsButton = HelperUI.InitButton(menuOptionsContainer, UIButtonEvent.Language, OnClickButton, ref listOptionsButtons);
        HelperUI.InitButton(menuOptionsContainer, UIButtonEvent.Sound, OnClickButton, ref listOptionsButtons);
        HelperUI.InitButton(menuOptionsContainer, UIButtonEvent.Music, OnClickButton, ref listOptionsButtons);
        EnableOptionsButton(false);
    }

    void InitCredits()
    {
        creditsContainer = HelperGO.GetGOByNameRecursivlyFromParent("PopUpCredits", mainMenuInteractRoot);
    }

    /// <summary>
    /// The title skeleton is set to "hide" right away so it stays invisible until the splash
    /// sequence or ProcessEndSplashScreen shows it.
    /// </summary>
    void InitTitle()
    {
        mainMenuRoot = HelperGO.GetGOByNameRecursivlyFromParent("MainMenu", gameObject);
        menuTitleContainer = HelperGO.GetGOByNameRecursivlyFromParent("MenuTitleContainer", mainMenuRoot);
        menuTitleAnimator = menuTitleContainer.GetComponentInChildren<Animator>();
        GameObject spinningTitle = HelperGO.GetGOByNameRecursivlyFromParent("Title", menuTitleContainer);
        skeletonGraphicTitleAnimator = spinningTitle.GetComponent<SkeletonGraphic>();
        skeletonGraphicTitleAnimator.AnimationState.SetAnimation(0, "hide", false);
    }

    /// <summary>
    /// Every menu, options and slot button plays "Selected" on Select. On Submit, slot buttons play
    /// "save_launch" and the others play "Validated"; the yes/no buttons get the same pair.
    /// popupSource is the pop-up sound source used for appear, erase and logo cues.
    /// </summary>
    void InitSound()
    {
        GameObject root = HelperGO.GetGOByNameRecursivlyFromParent("RootSound", uiRoot);
        soundManager = root.GetComponent<SoundManager>();

        soundManager.InitSoundManager();       

        foreach (Button button in listMenuButtons)
        {
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Selected", UnityEngine.EventSystems.EventTriggerType.Select);
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Validated", UnityEngine.EventSystems.EventTriggerType.Submit);
        }

        foreach (Button button in listOptionsButtons)
        {
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Selected", UnityEngine.EventSystems.EventTriggerType.Select);
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Validated", UnityEngine.EventSystems.EventTriggerType.Submit);
        }

        foreach (Button button in listCampaignSlotButtons)
        {
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "Selected", UnityEngine.EventSystems.EventTriggerType.Select);
            HelperUI.ConnectSound(button, soundManager, SoundManager.TypeSound.UIButton, "save_launch", UnityEngine.EventSystems.EventTriggerType.Submit);
        }

        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", UnityEngine.EventSystems.EventTriggerType.Select);
        HelperUI.ConnectSound(yesButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", UnityEngine.EventSystems.EventTriggerType.Submit);
        HelperUI.ConnectSound(noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Selected", UnityEngine.EventSystems.EventTriggerType.Select);
        HelperUI.ConnectSound(noButton.GetComponent<Button>(), soundManager, SoundManager.TypeSound.UIButton, "Validated", UnityEngine.EventSystems.EventTriggerType.Submit);

        popupSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>();

        SetSoundAtStart();
    }

    /// <summary>
    /// Yes goes to ValidateErasePopUp and No to QuitErasePopUp, both of which act only in
    /// PopUpEraseSave; the container starts hidden until EnablePopUp(true).
    /// </summary>
    void InitPopUp()
    {
        popUpContainer = HelperGO.GetGOByNameRecursivlyFromParent("PopUpMenuInteract", mainMenuInteractRoot);
        yesNoContainer = HelperGO.GetGOByNameRecursivlyFromParent("YesNoButton", popUpContainer);
        inputGamePadForcePopUpContainer = yesNoContainer.GetComponent<InputGamePadForce>();
        canvasPopUpContainer = yesNoContainer.GetComponent<CanvasGroup>();
        yesButton = HelperUI.InitButton(yesNoContainer, "Yes", ValidateErasePopUp);
        noButton = HelperUI.InitButton(yesNoContainer, "No", QuitErasePopUp);
        popUpText = HelperGO.GetGOByNameRecursivlyFromParent("PopUpText", popUpContainer).GetComponent<Text>();
        popUpContainer.SetActive(false);
    }   

    #region LOADING
    void LoadLoadIngUI()
    {
        StartCoroutine("LoadLoadingUI");       
    }

    /// <summary>
    /// If the loading root is already present, the splash is skipped. Otherwise the UILoading scene
    /// is loaded additively, the coroutine waits for it, and then searches again. The loading
    /// component is taken only when the root is found, and InitGlobalMainMenu then uses it
    /// unconditionally.
    /// </summary>
    IEnumerator LoadLoadingUI()
    {
        //Test if sceleton UI2 is set : not the case in SplashScreen
        UILoadingRoot = GameObject.Find("UIRootLoading");
        if (UILoadingRoot == null)
        {
            AsyncOperation op = SceneManager.LoadSceneAsync("UILoading", LoadSceneMode.Additive);
            yield return op;
            UILoadingRoot = GameObject.Find("UIRootLoading");
        }
        else
        {
            skipSplasScreen = true;
        }

        if (UILoadingRoot != null)
        {
            uiLoadingComponent = (Loading)UILoadingRoot.GetComponentInChildren<Loading>();
            uiLoadingComponent.InitLoading();
        }

        globalManager = GlobalManager.Instance;
        globalManager.startGame = false;

        InitGlobalMainMenu();
    }
    #endregion

    /// <summary>
    /// Two paths. Without skip, the front overlay is shown, logo and title are hidden, and
    /// LaunchStartGameAnimation is hooked into the per-frame callback. With skip, the overlay is
    /// hidden and ProcessEndSplashScreen runs at once with the main theme.
    /// </summary>
    void InitGlobalMainMenu()
    {
        InitLoadingState(skipSplasScreen);        

        SwitchToKeyBoardUI();       
        InitSaveSlotFromData();

        CheckIfLanguageIsAlreadySetted();
        UpdateLanguage();

        uiLoadingComponent.FadeOut();

        //MAINMENU
        if (skipSplasScreen == false)
        {
            currentTimeFrontDisappear = 0f;
            frontContainer.SetActive(true);
            skeletonGraphicanimatorLogo.gameObject.SetActive(false);
            skeletonGraphicTitleAnimator.gameObject.SetActive(false);
            OnStartShowSlashScreen += LaunchStartGameAnimation;
            globalManager.CheckSteamSuccess();
        }
        else
        {
            frontContainer.SetActive(false);
            ProcessEndSplashScreen();
            soundManager.PlayMusicAndStop(SoundManager.TypeMusic.MainTheme, 50);
        }
    }   

    /// <summary>
    /// Keyboard icons show when the global manager reports no joystick control, and joystick icons
    /// otherwise; this applies to both the start prompt and the delete prompt.
    /// </summary>
    public void SwitchToKeyBoardUI()
    {
        bool isKeyBoderActive = !globalManager.IsControlJoystick();
        uiKeyboardButton.SetActive(isKeyBoderActive);
        uiJoystickButton.SetActive(!isKeyBoderActive);

        uiKeyboardButtonDelete.SetActive(isKeyBoderActive);
        uiJoystickButtonDelete.SetActive(!isKeyBoderActive);
    }

    /// <summary>
    /// Slot button i (zero-based) stands for save index i + 1. For example, if GetIndexSaveExist
    /// returns [2], buttons 0 and 2 show the localized empty text, while button 1 shows its
    /// TextCampaign child titled with save 2 and its details.
    /// </summary>
    void InitSaveSlotFromData()
    {
        List<int> listIndex = globalManager.GetSaveData().GetIndexSaveExist();
        for (int i = 0; i < listCampaignSlotButtons.Count; i++)
        {
            bool isSaveExist = listIndex.Contains(i + 1);
            Text textMainMenuEmpty = HelperGO.GetGOByNameRecursivlyFromParent("Text", listCampaignSlotButtons[i].gameObject).GetComponent<Text>();
            Text textMainMenuCampaign = HelperGO.GetGOByNameRecursivlyFromParent("TextCampaign", listCampaignSlotButtons[i].gameObject).GetComponent<Text>();

            textMainMenuEmpty.gameObject.SetActive(!isSaveExist);
            textMainMenuCampaign.gameObject.SetActive(isSaveExist);

            if (isSaveExist)
            {
                Text textTitle = HelperGO.GetGOByNameRecursivlyFromParent("TextTitle", textMainMenuCampaign.gameObject).GetComponent<Text>();
                textTitle.text = GetTextTitleExist(i);
                textMainMenuCampaign.text = GetTextCampaignExist(i);
            }
            else
            {
                textMainMenuEmpty.text = GlobalText.GetSaveTextEmpty();
            }
        }
    }

    /// <summary>
    /// For index 0 this returns the localized save word followed by " 1".
    /// </summary>
    string GetTextTitleExist(int index)
    {
        string title = GlobalText.GetSaveText() + " " + (index + 1);
        return title;
    }

    #region LOADING
    /// <summary>
    /// Callback wired in InitLoadingState. When the overlay reports FullDisplay while a save is
    /// being launched, control passes to the global manager's ReturnToLevelMenu; in any other state
    /// the event does nothing.
    /// </summary>
    public void EventLoading(LoadingEvent cmd, params System.Object[] args)
    {
        switch (cmd)
        {
            case LoadingEvent.NoDisplay:
                break;
            case LoadingEvent.FullDisplay:
                if(currentMenuState == MainMenuState.LaunchSave)
                {
                    globalManager.ReturnToLevelMenu();
                }                
                break;
        }
    }

    /// <summary>
    /// Both canvases render through the loading scene's camera. The overlay's order layer is 300
    /// when the splash is skipped and -300 otherwise.
    /// </summary>
    void InitLoadingState(bool skipSplahScreen)
    {
        GameObject cameraLoadingContainer = HelperGO.GetGOByNameRecursivlyFromParent("LoadingMainCamera", uiLoadingComponent.transform.parent.gameObject);
        uiCanvas.worldCamera = cameraLoadingContainer.GetComponent<Camera>();
        uiCanvasInteract.worldCamera = uiCanvas.worldCamera;
       
        uiLoadingComponent.SetOrderLayerCamera(skipSplahScreen ? 300 : -300);
        uiLoadingComponent.OnLoading = EventLoading;                
    }
    #endregion

    /// <summary>
    /// Called once per frame through the per-frame callback. Each call adds Time.deltaTime until
    /// the total reaches TimeFrontDisappear; with the default of 2 at 60 frames per second, that
    /// takes about 120 frames. Then the callback is cleared so this stops running, the logo plays
    /// "longer" once, and ProcessEndTeamLogo waits on its End event.
    /// </summary>
    public void LaunchStartGameAnimation(params object[] args)
    {
        if(currentTimeFrontDisappear >= TimeFrontDisappear)
        {
            OnStartShowSlashScreen = null;
            frontContainer.SetActive(false);
            skeletonGraphicanimatorLogo.gameObject.SetActive(true);
            skeletonGraphicanimatorLogo.AnimationState.SetAnimation(0, "longer", false);
            skeletonGraphicanimatorLogo.AnimationState.End += ProcessEndTeamLogo;
            menuButtonContainer.gameObject.SetActive(false);
            soundManager.PlayMusic(SoundManager.TypeMusic.Logo, 50);
        }
        else
        {
            currentTimeFrontDisappear += Time.deltaTime;
        }
        
    }

    /// <summary>
    /// Hides the logo and triggers HIDE on the splash animator; when the animator leaves the state
    /// carrying StateItemBehavior, ProcessEndSplashScreen runs.
    /// </summary>
    void ProcessEndTeamLogo(Spine.AnimationState state, int trackIndex)
    {
        skeletonGraphicanimatorLogo.gameObject.SetActive(false);
        animatorSplashScreen.SetTrigger("HIDE");

        StateItemBehavior animatorLogoScript = animatorSplashScreen.GetBehaviour<StateItemBehavior>();
        animatorLogoScript.OnExitState = ProcessEndSplashScreen;

        soundManager.PlayMusic(SoundManager.TypeMusic.MainTheme, 50);
    }

    /// <summary>
    /// Queues hide, then appear_start, then looping idle_start on track 0. ProcessEndStart watches
    /// End events to tell when appear_start has finished. This method is also reached from
    /// ReturnToStartMenu through ProcessEndSwitchToStart, so returning replays the title entrance.
    /// </summary>
    void ProcessEndSplashScreen()
    {
        popupSource.PlayAudioSource("logo_dragodino");
        
        mainMenuCamera.SetActive(false);
        animatorSplashScreen.gameObject.SetActive(false);
        skeletonGraphicTitleAnimator.gameObject.SetActive(true);
        skeletonGraphicTitleAnimator.AnimationState.SetAnimation(0, "hide", false);
        skeletonGraphicTitleAnimator.AnimationState.AddAnimation(0, "appear_start", false, 0);
        skeletonGraphicTitleAnimator.AnimationState.AddAnimation(0, "idle_start", true, 0);

        skeletonGraphicTitleAnimator.AnimationState.End += ProcessEndStart;
    }

    /// <summary>
    /// Acts only when the animation on track 0 is appear_start. It then enters StartState, enables
    /// and selects the start button, and unsubscribes so later End events do not enable it again.
    /// </summary>
    void ProcessEndStart(Spine.AnimationState state, int trackIndex)
    {
        Spine.TrackEntry currentTrack = state.GetCurrent(0);       

        if (currentTrack.animation.name == "appear_start")
        {
            SetCurrentMenuState(MainMenuState.StartState);
            EnableStarButton(true);

            skeletonGraphicTitleAnimator.AnimationState.End -= ProcessEndStart;
        }
    }

    void ProcessEndSwitchToStart()
    {
        ProcessEndSplashScreen();
    }

    /// <summary>
    /// Selecting the start button gives it gamepad focus; disabling clears the selection so no
    /// hidden button keeps focus.
    /// </summary>
    void EnableStarButton(bool enable)
    {
        inputGamePadForceStartButton.enabled = enable;
        canvasContainerStartButton.interactable = enable;
        EventSystem.current.SetSelectedGameObject(enable ? uiStartButton : null);
    }

    /// <summary>
    /// When disabling, selection is cleared and the buttons are hidden before the container; when
    /// enabling, the container is activated first so that StartCampaign can be selected, and the
    /// pop-up sound plays.
    /// </summary>
    void EnableMenuButton(bool enable)
    {
        if (enable == false)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EnableButtons(false, ref listMenuButtons);
        }

        menuButtonContainer.SetActive(enable);
        inputGamePadForceMenuButton.enabled = enable;
        canvasContainerMenuButton.interactable = enable;
        if (enable == true)
        {
            EnableButtons(true, ref listMenuButtons);
            EventSystem.current.SetSelectedGameObject(uiStartCampaignButton);
            popupSource.PlayAudioSource("pop_up_appear");
        }
    }

    /// <summary>
    /// On enable, focus goes back to the last selected slot by matching the button name to the enum
    /// name: if SaveSlot2 was selected, the button named "SaveSlot2" is chosen. Otherwise the first
    /// slot gets focus. Selecting a slot fires OnSelectedSaveSlot, which refreshes the delete
    /// prompt.
    /// </summary>
    void EnableSaveCampaignSlotButton(bool enable)
    {
        campaignSlotButtonContainer.SetActive(enable);
        inputGamePadForceCampaignSlotButton.enabled = enable;
        canvasContainerCampaignSlotButton.interactable = enable;

        EnableButtons(enable, ref listCampaignSlotButtons);

        if (enable == true)
        {
            GameObject startButton = uiFistCampaignSlotButton;

            if (buttonSaveSelected == UIButtonEvent.SaveSlot1 || buttonSaveSelected == UIButtonEvent.SaveSlot2 || buttonSaveSelected == UIButtonEvent.SaveSlot3)
            {
                Button buttonToSelected = listCampaignSlotButtons.Find((b) => b.name == buttonSaveSelected.ToString());
                if (buttonToSelected != null)
                {
                    startButton = buttonToSelected.gameObject;
                }
            }

            EventSystem.current.SetSelectedGameObject(startButton);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Toggles each button's GameObject; the list is passed by ref but only read.
    /// </summary>
    public void EnableButtons(bool enable, ref List<Button> listButtons)
    {
        foreach (Button button in listButtons)
        {
            button.gameObject.SetActive(enable);
        }
    }

    #region CLICK BUTTON
    /// <summary>
    /// Slot buttons map to save indices 1 to 3. The language button flips the current language, and
    /// the sound and music buttons each step their level by one.
    /// </summary>
    public void OnClickButton(UIButtonEvent sender)
    {
        switch (sender)
        {
            case UIButtonEvent.Start:
                OnClickStart();
                break;
            case UIButtonEvent.StartCampaign:
                OnClickStartCampaign();
                break;
            case UIButtonEvent.Options:
                OnClickOptions();
                break;
            case UIButtonEvent.Credits:
                OnClickCredits();
                break;
            case UIButtonEvent.SaveSlot1:
                LaunchSave(1);
                break;
            case UIButtonEvent.SaveSlot2:
                LaunchSave(2);
                break;
            case UIButtonEvent.SaveSlot3:
                LaunchSave(3);
                break;            
            case UIButtonEvent.Language:
                UpdateLanguage(true);
                break;
            case UIButtonEvent.Sound:
                UpdateSound();
                break;
            case UIButtonEvent.Music:
                UpdateMusic();
                break;
            case UIButtonEvent.Quit:
                Application.Quit();                
                break;
        }
    }

    /// <summary>
    /// The state stays StartState during the switch, so cancel does nothing. The title loops "hide"
    /// until the animator's SwitchToMenu exit calls ProcessEndSwitchToMenu.
    /// </summary>
    void OnClickStart()
    {
        EnableStarButton(false);
        skeletonGraphicTitleAnimator.AnimationState.SetAnimation(0, "hide", true);
        menuTitleAnimator.SetTrigger("SwitchToMenu");

        StateItemBehavior animatorLogoScript = menuTitleAnimator.GetBehaviour<StateItemBehavior>();
        animatorLogoScript.OnExitState = ProcessEndSwitchToMenu;        
    }    

    /// <summary>
    /// Cancel steps back one level from the current state; any state not listed has no case and
    /// ignores it.
    /// </summary>
    void OnClickCancel()
    {
        switch (currentMenuState)
        {
            case MainMenuState.MenuState:
                ReturnToStartMenu();
                break;
            case MainMenuState.ChooseSave:
                QuitChooseSaveMenu();
                break;
            case MainMenuState.PopUpEraseSave:
                QuitErasePopUp();
                break;
            case MainMenuState.Options:
                BackFromOptions();
                break;
            case MainMenuState.PopUpCredits:
                QuitCredits();
                break;
        }
    }

    /// <summary>
    /// TransitionState blocks further cancels while the title animator switches back. Its
    /// StateItemBehaviorSecond exit leads through ProcessEndSplashScreen to StartState.
    /// </summary>
    void ReturnToStartMenu()
    {
        SetCurrentMenuState(MainMenuState.TransitionState);
        EnableMenuButton(false);
        menuTitleAnimator.SetTrigger("SwitchToStart");
        skeletonGraphicTitleAnimator.AnimationState.SetAnimation(0, "hide", false);
        StateItemBehaviorSecond animatorLogoScript = menuTitleAnimator.GetBehaviour<StateItemBehaviorSecond>();
        animatorLogoScript.OnExitState = ProcessEndSwitchToStart;
    }

    /// <summary>
    /// Goes back to the menu buttons directly through the parameterless ProcessEndAppearMainMenu,
    /// with no title animation.
    /// </summary>
    void QuitChooseSaveMenu()
    {
        EnableSaveCampaignSlotButton(false);
        ProcessEndAppearMainMenu();
    }

    void OnClickStartCampaign()
    {
        EnableMenuButton(false);        
        GoToChooseSaveMenu();
    }

    void GoToChooseSaveMenu()
    {
        SetCurrentMenuState(MainMenuState.ChooseSave);
        EnableSaveCampaignSlotButton(true);
    }

    /// <summary>
    /// Plays appear_mainmenu, then idle_mainmenu looping; the End handler enables the menu once the
    /// entrance has finished.
    /// </summary>
    void ProcessEndSwitchToMenu()
    {
        SetCurrentMenuState(MainMenuState.TransitionState);       
        skeletonGraphicTitleAnimator.AnimationState.SetAnimation(0, "appear_mainmenu", false);
        skeletonGraphicTitleAnimator.AnimationState.AddAnimation(0, "idle_mainmenu", true, 0);
        skeletonGraphicTitleAnimator.AnimationState.End += ProcessEndAppearMainMenu;
    }

    /// <summary>
    /// Filters End events for appear_mainmenu and then unsubscribes, so the looping idle does not
    /// re-enter the menu.
    /// </summary>
    void ProcessEndAppearMainMenu(Spine.AnimationState state, int trackIndex)
    {
        Spine.TrackEntry currentTrack = state.GetCurrent(0);

        if (currentTrack.animation.name == "appear_mainmenu")
        {
            ProcessEndAppearMainMenu();
            skeletonGraphicTitleAnimator.AnimationState.End -= ProcessEndAppearMainMenu;
        }
    }

    /// <summary>
    /// Shared entry into MenuState, used after the title entrance and when returning from the slot
    /// list or from options.
    /// </summary>
    void ProcessEndAppearMainMenu()
    {
        SetCurrentMenuState(MainMenuState.MenuState);
        EnableMenuButton(true);
    }

    void OnClickOptions()
    {
        EnableMenuButton(false);
        SetCurrentMenuState(MainMenuState.Options);
        EnableOptionsButton(true);
    }

    void OnClickCredits()
    {
        EnableMenuButton(false);
        SetCurrentMenuState(MainMenuState.PopUpCredits);
        EnableCredits(true);
    }

    /// <summary>
    /// Menu buttons are re-enabled first, which selects StartCampaign and plays the pop-up sound,
    /// and then the credits panel is hidden.
    /// </summary>
    void QuitCredits()
    {
        EnableMenuButton(true);
        SetCurrentMenuState(MainMenuState.MenuState);
        EnableCredits(false);
    }

    void EnableCredits(bool enable)
    {
        if (enable == true)
        {
            popupSource.PlayAudioSource("pop_up_appear");
        }
        creditsContainer.SetActive(enable);
    }

    /// <summary>
    /// Same order as EnableMenuButton: clear selection before hiding, activate the container before
    /// selecting the first options button.
    /// </summary>
    void EnableOptionsButton(bool enable)
    {
        if (enable == false)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EnableButtons(false, ref listOptionsButtons);
        }

        menuOptionsContainer.SetActive(enable);
        inputGamePadForceOptionsButton.enabled = enable;
        canvasContainerOptionsButton.interactable = enable;
        if (enable == true)
        {
            EnableButtons(true, ref listOptionsButtons);
            EventSystem.current.SetSelectedGameObject(uiFirstOptionsButton);
        }
    }

    void BackFromOptions()
    {
        EnableOptionsButton(false);
        ProcessEndAppearMainMenu();
    }

    /// <summary>
    /// Loads the chosen save into the global save data and refreshes the slot texts. It then blocks
    /// slot input without hiding the list and fades in the loading overlay; the FullDisplay
    /// callback in EventLoading completes the hand-off because the state is now LaunchSave.
    /// </summary>
    void LaunchSave(int indexSave)
    {
        SetCurrentMenuState(MainMenuState.LaunchSave);
        globalManager.GetSaveData().LoadGlobalSaveData(indexSave);
        InitSaveSlotFromData();

        inputGamePadForceCampaignSlotButton.enabled = false;
        canvasContainerCampaignSlotButton.interactable = false;
        EventSystem.current.SetSelectedGameObject(null);
        uiLoadingComponent.FadeIn();
    }
    #endregion  

    /// <summary>
    /// The button name is turned back into a UIButtonEvent. Only the three slot values are recorded
    /// and refresh the delete prompt; any other value is logged as an error and the previous
    /// selection is kept.
    /// </summary>
    public void OnSelectedSaveSlot(string nameButton)
    {
        UIButtonEvent newButtonSelected = HelperGO.GetEnumFromString<UIButtonEvent>(nameButton);
        Debug.Log("OnSelected - New Button : " + newButtonSelected + " Previous Button : " + buttonSaveSelected);
        switch (newButtonSelected)
        {
            case UIButtonEvent.SaveSlot1:
            case UIButtonEvent.SaveSlot2:
            case UIButtonEvent.SaveSlot3:
                buttonSaveSelected = newButtonSelected;
                ProcessEraseInfo();
                break;
            default:
                Debug.LogError("OnSelectedSaveSlot - Error Selected : " + newButtonSelected);
                break;
        }               
    }

    /// <summary>
    /// The slot number comes from the enum name: SaveSlot3 becomes "3" and then 3. The delete
    /// prompt shows only when that save exists. This expects buttonSaveSelected to hold a SaveSlot
    /// value, since int.Parse needs a number left after the prefix is removed.
    /// </summary>
    public void ProcessEraseInfo()
    {
        int indexSave = int.Parse(buttonSaveSelected.ToString().Replace("SaveSlot", string.Empty));
        suppressContainer.SetActive(globalManager.GetSaveData().IsIndexSaveExist(indexSave));
    }

    /// <summary>
    /// The name check lets non-slot values through without parsing; the pop-up opens only for a
    /// slot whose save exists, so empty slots cannot be erased.
    /// </summary>
    void LaunchValidatePopErase()
    {
        if (buttonSaveSelected.ToString().Contains("SaveSlot"))
        {
            int indexSave = int.Parse(buttonSaveSelected.ToString().Replace("SaveSlot", string.Empty));
            if (globalManager.GetSaveData().IsIndexSaveExist(indexSave))
            {
                EnablePopUp(true);
            }
        }
    }

    /// <summary>
    /// After removal, the slot texts are rebuilt so the erased slot shows the empty label, and the
    /// erase sound plays.
    /// </summary>
    private void RemoveSave()
    {
        if (buttonSaveSelected.ToString().Contains("SaveSlot"))
        {
            int indexSave = int.Parse(buttonSaveSelected.ToString().Replace("SaveSlot", string.Empty));           
            globalManager.GetSaveData().RemoveGlobalSaveData(indexSave);
            InitSaveSlotFromData();
            popupSource.PlayAudioSource("save_erase");
        }
    }

    /// <summary>
    /// Guarded by state so a Yes submit outside the pop-up removes nothing; closing returns to the
    /// slot list.
    /// </summary>
    void ValidateErasePopUp()
    {
        if(currentMenuState == MainMenuState.PopUpEraseSave)
        {
            RemoveSave();  
            EnablePopUp(false);
        }
    }

    void QuitErasePopUp()
    {
        if (currentMenuState == MainMenuState.PopUpEraseSave)
        {
            EnablePopUp(false);
        }
    }

    /// <summary>
    /// Opening activates the container first so the No button can receive the default focus, then
    /// enters PopUpEraseSave and fills the localized labels. Closing clears focus, hides the
    /// container, and returns through GoToChooseSaveMenu, which sets ChooseSave and re-selects the
    /// last slot.
    /// </summary>
    void EnablePopUp(bool enable)
    {
        if(enable == true)
        {
            popUpContainer.SetActive(enable);
        }

        inputGamePadForcePopUpContainer.enabled = enable;
        canvasPopUpContainer.interactable = enable;
        EventSystem.current.SetSelectedGameObject(enable ? noButton : null);
        
        if (enable == true)
        {
            SetCurrentMenuState(MainMenuState.PopUpEraseSave);
        }
        else
        {
            popUpContainer.SetActive(enable);            
            GoToChooseSaveMenu();            
        }

        if (enable == true)
        {
            SetTextPopUp();
            popupSource.PlayAudioSource("pop_up_appear");
        }
    }

    /// <summary>
    /// Index 0 is the message, 1 the yes label and 2 the no label; the true argument also finds
    /// Text on inactive children.
    /// </summary>
    void SetTextPopUp()
    {
        popUpText.text = GlobalText.GetTextPopUpMainMenu(0);
        yesButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUpMainMenu(1);
        noButton.GetComponentInChildren<Text>(true).text = GlobalText.GetTextPopUpMainMenu(2); ;
    }

    /// <summary>
    /// Only on first run: French is chosen when the system language is French, and the non-French
    /// language otherwise.
    /// </summary>
    void CheckIfLanguageIsAlreadySetted()
    {        
        if (GlobalText.IsLanguageIsSetted() == false)
        {
            bool isFrenchLanguage = (globalManager.GetSystemLanguage() == SystemLanguage.French);
            GlobalText.SetDefaultLanguage(isFrenchLanguage);
            Debug.Log("[CheckIfLanguageIsAlreadySetted] set default language " + (isFrenchLanguage ? "French" : "Other"));
        }
    }    

    /// <summary>
    /// With changeLanguage, the stored language flips between French and the other language. The
    /// TextMainMenu labels are reapplied when that component is present, and the slot texts are
    /// rebuilt because they are also localized.
    /// </summary>
    void UpdateLanguage(bool changeLanguage = false)
    {
        bool isFrenchLanguage = GlobalText.IsFrenchLanguage();

        if (changeLanguage == true)
        {
            isFrenchLanguage = !isFrenchLanguage;
            GlobalText.SetDefaultLanguage(isFrenchLanguage);
        }

        TextMainMenu textMainMenu = GetComponent<TextMainMenu>();
        if(textMainMenu != null)
        {
            textMainMenu.SetLanguage(isFrenchLanguage);
        }
        InitSaveSlotFromData();
    }

    /// <summary>
    /// Builds three localized lines: time, difficulty and current level. A save with
    /// DifficultyMode.NONE shows dashes on every line, and a missing save returns a single "- - -".
    /// The level shown is the stored value minus one, so a currentLevel of 4 is displayed as 3.
    /// </summary>
    string GetTextCampaignExist(int index)
    {
        GlobalSaveData globalSaveData = globalManager.GetSaveData().LoadGlobalSaveData2(index + 1);
        string textMainMenuCampaign = "- - -";
        if (globalSaveData != null)
        {
            if(globalSaveData.campaign.difficultyMode == DifficultyMode.NONE)
            {
                textMainMenuCampaign = GlobalText.GetTextTimeSaveMainMenu() + "- - -" + "\n";
                textMainMenuCampaign += GlobalText.GetTextDifficultyTitle() + "- - -" + "\n";
                textMainMenuCampaign += GlobalText.GetTextCurrentLevelSaveMainMenu() + "- - -";
            }
            else
            {
                textMainMenuCampaign = GlobalText.GetTextTimeSaveMainMenu() + HelperUI.GetTimeFromInt(globalSaveData.campaign.currentTime) + "\n";            
                textMainMenuCampaign += GlobalText.GetTextDifficultyTitle() + GlobalText.GetTextFromDifficulty(globalSaveData.campaign.difficultyMode) + "\n";
                textMainMenuCampaign += GlobalText.GetTextCurrentLevelSaveMainMenu() + ((int)globalSaveData.campaign.currentLevel - 1);
            }            
        }
        return textMainMenuCampaign;
    }

    /// <summary>
    /// Only the music key is checked. When it exists, both stored levels are applied to the sound
    /// manager; on first run both are written as 5, and the sound manager is not told.
    /// </summary>
    void SetSoundAtStart()
    {
        if (PlayerPrefs.HasKey(KEY_DEFAULT_MUSIC))
        {
            int maxMusicSetting = PlayerPrefs.GetInt(KEY_DEFAULT_MUSIC);
            soundManager.ChangeMaxMusic(maxMusicSetting, false);

            int maxSoundSetting = PlayerPrefs.GetInt(KEY_DEFAULT_SOUND);
            soundManager.ChangeMaxSound(maxSoundSetting);
        }
        else
        {
            PlayerPrefs.SetInt(KEY_DEFAULT_MUSIC, 5);
            PlayerPrefs.SetInt(KEY_DEFAULT_SOUND, 5);
        }
    }

    /// <summary>
    /// Steps the level by one and wraps past 10 to 0: 9 becomes 10, and 10 becomes 11, which wraps
    /// to 0. The value is stored before it is applied, and the labels are then refreshed.
    /// </summary>
    void UpdateSound()
    {
        int maxSoundSetting = PlayerPrefs.GetInt(KEY_DEFAULT_SOUND);
        maxSoundSetting += 1;

        if (maxSoundSetting > 10)
        {
            maxSoundSetting = 0;
        }

        PlayerPrefs.SetInt(KEY_DEFAULT_SOUND, maxSoundSetting);       

        soundManager.ChangeMaxSound(maxSoundSetting);
        UpdateTextSoundAndMusic();
    }

    /// <summary>
    /// Same 0 to 10 wrap as UpdateSound, but ChangeMaxMusic gets true here, while SetSoundAtStart
    /// passes false.
    /// </summary>
    void UpdateMusic()
    {
        int maxMusicSetting = PlayerPrefs.GetInt(KEY_DEFAULT_MUSIC);
        maxMusicSetting += 1;

        if (maxMusicSetting > 10)
        {
            maxMusicSetting = 0;
        }

        PlayerPrefs.SetInt(KEY_DEFAULT_MUSIC, maxMusicSetting);
        soundManager.ChangeMaxMusic(maxMusicSetting, true);

        UpdateTextSoundAndMusic();
    }

    /// <summary>
    /// Refreshes the on-screen sound and music labels in the current language through TextMainMenu.
    /// </summary>
    void UpdateTextSoundAndMusic()
    {
        bool isFrenchLanguage = GlobalText.IsFrenchLanguage();
        TextMainMenu textMainMenu = GetComponent<TextMainMenu>();
        textMainMenu.SetUpdateTextSound(isFrenchLanguage);
    }
}
