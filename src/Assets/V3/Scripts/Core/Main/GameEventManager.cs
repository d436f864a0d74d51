/*
 * Coordinates game flow for one or two players. Players, UI views, challenge generators and bosses
 * all report a GameEvent through ProcessGameEvent, which routes it. Events that need a screen
 * transition run in two halves: StartProcessLoadingEvent records the event in
 * currentProcessLoadingEvent and runs the start half, which usually locks players and starts a
 * fade. When the Loading component calls back EventLoading, EndProcessLoadingEvent clears the
 * record and runs the end half. Only one transition can be recorded at a time. The class also
 * keeps per-player position indicators, door and portal registries per floor, and two pause-menu
 * toggles stored in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;


public class GameEventManager 
{
    /// <summary>
    /// Merchant doors in the level, keyed by the index passed as args[3] of an AddInteractElement
    /// event. A SwitchToSeller request without a door object looks its door up here. Reset replaces
    /// the dictionary.
    /// </summary>
    private Dictionary<int, GameObject> sellerDoor = new Dictionary<int, GameObject>();
    /// <summary>
    /// Secret doors registered by AddInteractElement. Each key is the pre-incremented
    /// indexChallenge, so the first key is 1. Each value is a list holding the door's SquareExit
    /// child object. A SwitchToChallengeRoom request without a door argument takes and removes the
    /// first key the dictionary enumerates.
    /// </summary>
    private Dictionary<int, List<GameObject>> dicoSecretDoor = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// Its OnLoading callback is pointed at EventLoading in the constructor. That callback is the
    /// only route by which the end half of a transition runs.
    /// </summary>
    private Loading uiLoadingComponent = null;
    /// <summary>
    /// Callback that takes GameManager.CmdGame commands, such as SwitchPlaceByDoor, UpdateDisplay,
    /// NextLevel and EndGame, each followed by command-specific arguments.
    /// </summary>
    private OnUpdateGameStateEvent OnGameStateEvent = null;
    private PlayerManager player1Manager = null;
    private PlayerManager player2Manager = null;
    private PlayerGlobalUI playerGlobalUI = null;
    private LevelManager levelManager = null;
    private SoundManager soundManager = null;
    /// <summary>
    /// Portals keyed by floor index, built in ConnectAllElement and holding floors 1 to
    /// startSpecialFloor - 1 only. It stays null until then, and GetPortalFromFloorIndex checks for
    /// that.
    /// </summary>
    private Dictionary<int, Portal> dicoPortal = null;
    private ChallengeDataContainer challengeData = null;
    /// <summary>
    /// Taken from the ChallengesGenerator in SetChallengeManager. ChallengeUpdated events are
    /// forwarded to it when it is set.
    /// </summary>
    private OnUpdateChallengeStateEvent OnUpdateChallenge = null;
    /// <summary>
    /// Passed to EnableUpdateTime when a level starts. ResetLevelAfterDeathInBoss sets it to false
    /// so the running time is kept, and Reset sets it back to true.
    /// </summary>
    private bool resetTimer = true;
    private GameObject entranceDoor = null;
    private GameObject exitDoor = null;
    /// <summary>
    /// Child named "Door" of sellerRoom, found in InitSellerRoom. Players are placed at it when
    /// entering the merchant room, and objects sent to floor 0 are parented under its parent.
    /// </summary>
    private GameObject sellerRoomDoor = null;
    /// <summary>
    /// Merchant room object, recorded from the non-first SellerDoor event. It stays inactive except
    /// between the start of ArriveToSeller and the start of ArriveToLevel.
    /// </summary>
    private GameObject sellerRoom = null;

    /// <summary>
    /// Door used to return to the level on SwitchToLevel. Entering a challenge room or the merchant
    /// records the door that was crossed, and the end of ArriveToLevel sets it back to null.
    /// </summary>
    private GameObject doorCrossedInLevel = null;
    /// <summary>
    /// Floor of doorCrossedInLevel. Power jump and power plant data are set for this floor when
    /// players return through it. It falls back to 1.
    /// </summary>
    private int indexFloorDoorCrossedInLevel = 1;
    /// <summary>
    /// Taken from args[2] of a door crossing. It is passed with SwitchPlaceByDoor when entering a
    /// challenge room or the merchant.
    /// </summary>
    private bool isPlayerOneCrossDoor = false;
    /// <summary>
    /// Door handled by the door crossing in progress. Its parent's SecretDoor links the level door
    /// to the challenge room door.
    /// </summary>
    private GameObject currentProcessedDoor = null;
    /// <summary>
    /// GameEvent.None means no transition is running. Any other value is the event whose end half
    /// EndProcessLoadingEvent will run.
    /// </summary>
    private GameEvent currentProcessLoadingEvent = GameEvent.None;

    /// <summary>
    /// Counter used only as the key source for dicoSecretDoor. Reset sets it back to 0.
    /// </summary>
    private int indexChallenge = 0;

    /// <summary>
    /// Camera offsets passed with SwitchPlaceByDoor. The seller, challenge and boss offsets are
    /// used when entering those places, and the boss offset is reused when returning from the boss
    /// floor.
    /// </summary>
    private Vector3 decalCameraToTop = new Vector3(-4, 2, 0);
    private Vector3 decalCameraToSeller = new Vector3(-5.25f, 2.5f, 0);
    private Vector3 decalCameraToTopChallenge = new Vector3(0, 3.5f, 0);
    private Vector3 decalCameraToBoss = new Vector3(0.5f, 3, 0);

    //Events share by two players
    private Dictionary<TypePositionIndicator, GameObject> player1IndicatorActivated = null;
    /// <summary>
    /// Both indicator dictionaries stay null until SetPlayer1Manager or SetPlayer2Manager creates
    /// them. Each maps an indicator type to the GameObject it points at.
    /// </summary>
    private Dictionary<TypePositionIndicator, GameObject> player2IndicatorActivated = null;

    /// <summary>
    /// Toggled by ProcessPlayerDying in two-player games. While true, one player is down and can
    /// still be revived. Door crossings and the PlayerDie transition are refused, and
    /// ProcessRebirthPlayer clears the flag.
    /// </summary>
    private bool waitFoRebirth = false;

    /// <summary>
    /// PlayerPrefs keys whose int values are read as booleans: 0 is off and anything else is on.
    /// </summary>
    private string KEY_POPUP_POWERUP_TIPS = "Popup_Powerup_Tips";
    private string KEY_SHOW_CHRONO = "Show_Chrono";
    #region GestionResetInstance
    /// <summary>
    /// Wiring the loading callback here means every fade the loading component finishes comes back
    /// through EventLoading, even before the players are set.
    /// </summary>
    public GameEventManager(Loading loading, OnUpdateGameStateEvent gameStateEvent)
    {
        uiLoadingComponent = loading;
        OnGameStateEvent = gameStateEvent;
        uiLoadingComponent.OnLoading = EventLoading;
    }

    public void SetResetTimer(bool reset)
    {
        resetTimer = reset;
    }

    /// <summary>
    /// Must run before SetPlayer2Manager, which reads player1Manager to cross-wire the rebirth
    /// callbacks.
    /// </summary>
    public void SetPlayer1Manager(PlayerManager player1)
    {
        player1Manager = player1;
        // Every event the player raises enters ProcessGameEvent.
        player1Manager.SetGameEvent(ProcessGameEvent);
        player1IndicatorActivated = new Dictionary<TypePositionIndicator, GameObject>();
    }

    public void SetPlayer2Manager(PlayerManager player2)
    {
        player2Manager = player2;
        player2Manager.SetGameEvent(ProcessGameEvent);
        // Each player's rebirth event drives the other player's UpdateState, so one player can
        // revive the other.
        player2Manager.SetEventRebith(player1Manager.UpdateState);
        player1Manager.SetEventRebith(player2Manager.UpdateState);
        player2IndicatorActivated = new Dictionary<TypePositionIndicator, GameObject>();
    }

    public void SetGlobalUI(PlayerGlobalUI playerGlobalUI)
    {
        this.playerGlobalUI = playerGlobalUI;
        // Buttons in the pause, end-game and game-over views arrive as GameEvent.UIEvent and are
        // handled in ProcessUIEvent.
        playerGlobalUI.pauseView.OnButtonEvent = ProcessGameEvent;
        playerGlobalUI.endGameView.OnButtonEvent = ProcessGameEvent;
        playerGlobalUI.gameOverView.OnButtonEvent = ProcessGameEvent;
        playerGlobalUI.endGameView.gameObject.SetActive(false);
        playerGlobalUI.gameOverView.gameObject.SetActive(false);
        // Sets the UI to joystick or keyboard layout from the current global controller setting.
        ForceChangeUI(Singleton<GlobalManager>.Instance.IsControlJoystick());
    }

    public void SetLevelManager(LevelManager levelManager)
    {
        this.levelManager = levelManager;
    }

    public void SetSoundManager(SoundManager soundManager)
    {
        this.soundManager = soundManager;
        // Requires SetGlobalUI to have been called first, because playerGlobalUI is used here.
        playerGlobalUI.SetSounds(soundManager);
    }

    /// <summary>
    /// The player's dictionary must already exist, so the matching SetPlayer…Manager call must have
    /// been made first.
    /// </summary>
    public bool ThereIsIndicatorAvailable(bool isPlayerOne)
    {
        return GetCurrentIndicatorAvailable(isPlayerOne).Count>0;
    }
    public Dictionary<TypePositionIndicator, GameObject> GetCurrentIndicatorAvailable(bool isPlayerOne)
    {
        return isPlayerOne ? player1IndicatorActivated : player2IndicatorActivated;
    }

    public PlayerManager GetPlayerManager(bool isPlayerOne)
    {
        return isPlayerOne ? player1Manager : player2Manager;
    }

    /// <summary>
    /// Adds the entry, or overwrites the target object when the type is already present. Only the
    /// stored dictionary changes; nothing is sent to the player manager here.
    /// </summary>
    void UpdateIndicatorAvailable(bool isPlayerOne, TypePositionIndicator type,  GameObject goToIndicate)
    {
        Dictionary<TypePositionIndicator, GameObject> dicoIndicator = GetCurrentIndicatorAvailable(isPlayerOne);

        if (dicoIndicator.ContainsKey(type))
        {
            dicoIndicator[type] = goToIndicate;
        }
        else
        {
            dicoIndicator.Add(type,goToIndicate);
        }
    }

    /// <summary>
    /// Removes the entry if present, and always tells that player's manager to hide the indicator,
    /// even when no entry existed.
    /// </summary>
    void RemoveIndicatorAvailable(bool isPlayerOne, TypePositionIndicator type)
    {
        Dictionary<TypePositionIndicator, GameObject> dicoIndicator = GetCurrentIndicatorAvailable(isPlayerOne);
        if (dicoIndicator.ContainsKey(type))
        {
            dicoIndicator.Remove(type);
        }

        PlayerManager playerManager = GetPlayerManager(isPlayerOne);
        playerManager.CmdPlayerUpdateIndicators(type, false, Vector3.zero);
    }

    void RemoveAllIndicatorAvailable(bool isPlayerOne)
    {
        Dictionary<TypePositionIndicator, GameObject> dicoIndicator = GetCurrentIndicatorAvailable(isPlayerOne);
        // The keys are copied first because RemoveIndicatorAvailable removes entries, and removing
        // from a dictionary while enumerating its live key collection throws.
        List<TypePositionIndicator> listToRemove = dicoIndicator.Keys.ToList<TypePositionIndicator>();
        foreach(TypePositionIndicator ind in listToRemove)
        {
            RemoveIndicatorAvailable(isPlayerOne, ind);
        }
    }

    /// <summary>
    /// Player two's side is handled only when a second player exists, since its dictionary is
    /// created only by SetPlayer2Manager.
    /// </summary>
    void ResetIndicatorData()
    {
        RemoveAllIndicatorAvailable(true);
        player1IndicatorActivated.Clear();
        if (player2Manager != null)
        {
            RemoveAllIndicatorAvailable(false);
            player2IndicatorActivated.Clear();
        }
    }

    /// <summary>
    /// Refreshes both players. The per-player overload skips player two when there is no second
    /// player.
    /// </summary>
    void UpdateIndicatorPortal()
    {
        UpdateIndicatorPortal(true);
        UpdateIndicatorPortal(false);
    }

    /// <summary>
    /// Shows a portal indicator when the player's current floor has a registered portal that
    /// reports open, and removes it otherwise. dicoPortal must already be built by
    /// ConnectAllElement.
    /// </summary>
    void UpdateIndicatorPortal(bool isPlayerOne)
    {
        PlayerManager playerManager = GetPlayerManager(isPlayerOne);
        if (playerManager!= null)
        {
            int floor = playerManager.playerData.currentFloor;
            if (dicoPortal.ContainsKey(floor) && dicoPortal[floor].IsOpen())
            {
                UpdateIndicatorAvailable(isPlayerOne,TypePositionIndicator.Portal , dicoPortal[floor].gameObject);
            }
            else
            {
                RemoveIndicatorAvailable(isPlayerOne, TypePositionIndicator.Portal);
            }
        }
    }

    /// <summary>
    /// Runs once the level is built. It records the entrance of floor 1 and the exit, wires exit
    /// and tutorial squares to the players' UpdateState, and registers the portals of the regular
    /// floors.
    /// </summary>
    public void ConnectAllElement()
    {
        Level level = levelManager.GetLevel();
        entranceDoor = level.GetEntrance(1);

        exitDoor = level.GetExit();
        if(exitDoor != null)
        {
            SquareExit squareExit = exitDoor.GetComponent<SquareExit>();
            if (squareExit != null)
            {
                // When SquareExit is given one callback it is the single-player form; with two
                // callbacks, both players receive its state changes. The same pattern recurs
                // wherever a SquareExit is initialised.
                if (player2Manager == null)
                {
                    squareExit.InitSquareExit(player1Manager.UpdateState);
                }
                else
                {
                    squareExit.InitSquareExit(player1Manager.UpdateState,player2Manager.UpdateState);
                }
            }
        }

        dicoPortal = new Dictionary<int, Portal>();
        // Covers floors 1 to startSpecialFloor - 1. For example, with startSpecialFloor 6, portals
        // on floors 1 to 5 are registered, keyed by each floor's own indexFloor. Floors whose exit
        // has no Portal child are skipped.
        for(int indexFloor = 1; indexFloor <= level.startSpecialFloor -1; indexFloor++)
        {
            GameObject exitFloor = level.floorDictionnary[indexFloor].exit;
            if(exitFloor != null)
            {
                Portal portal = exitFloor.GetComponentInChildren<Portal>();
                if(portal != null)
                {
                    portal.InitPortal(level.floorDictionnary[indexFloor].indexFloor,level.floorDictionnary[indexFloor].nbrPWJump, level.floorDictionnary[indexFloor].nbrPWPlant, player1Manager, player2Manager);
                    dicoPortal.Add(level.floorDictionnary[indexFloor].indexFloor, portal);
                }
            }
        }

        List<GameObject> listStepTuto = level.GetStepTutorial();
        if(listStepTuto!= null && listStepTuto.Count>0)
        {
            foreach(GameObject stepTuto in listStepTuto)
            {
                InitSquareInteract(stepTuto); 
            }
        }
    }
    /// <summary>
    /// Wires one tutorial step square. Objects without a SquareExit are left unchanged.
    /// </summary>
    void InitSquareInteract(GameObject squareInteract)
    {
        SquareExit squareExit = squareInteract.GetComponent<SquareExit>();
        if (squareExit != null)
        {
            if (player2Manager == null)
            {
                squareExit.InitSquareExit(player1Manager.UpdateState);
            }
            else
            {
                squareExit.InitSquareExit(player1Manager.UpdateState, player2Manager.UpdateState);
            }
        }
    }

    /// <summary>
    /// Challenge wiring happens only when the level has challenges, so challengeData stays as it
    /// was otherwise. Reset then clears the door registries, the indicators and the rebirth wait.
    /// </summary>
    public void InitManagerAfterLevelDataLoading()
    {
        Level level = levelManager.GetLevel();
        if(level.IsContainChallenges())
        {
            SetChallengeManager(level.challenges);
        }
        Reset();
    }

    /// <summary>
    /// Challenge updates reach the generator through OnUpdateChallenge, and the generator's own
    /// events come back through ProcessGameEvent.
    /// </summary>
    public void SetChallengeManager(ChallengesGenerator challengeManager)
    {
        challengeData = challengeManager.GetChallengeData();
        OnUpdateChallenge = challengeManager.OnUpdateChallenge;
        challengeManager.OnGameEvent = ProcessGameEvent;
    }

    /// <summary>
    /// Leaves doorCrossedInLevel, currentProcessedDoor, sellerRoom, dicoPortal and
    /// currentProcessLoadingEvent unchanged.
    /// </summary>
    public void Reset()
    {
        dicoSecretDoor = new Dictionary<int, List<GameObject>>();
        sellerDoor = new Dictionary<int, GameObject>();
        indexChallenge = 0;
        waitFoRebirth = false;
        resetTimer = true;
        ResetIndicatorData();
    }
    #endregion
    /// <summary>
    /// Central dispatcher for every GameEvent. The meaning and order of args depends on the event,
    /// and each handler casts positions directly, so callers must box exactly the expected types.
    /// </summary>
    public void ProcessGameEvent(GameEvent gameEvent, params object[] args)
    {
        switch (gameEvent)
        {
            case GameEvent.LevelStarting: // StartProcessLoadingEvent
            case GameEvent.LevelEnding: // StartProcessLoadingEvent
            case GameEvent.LaunchEndScreen:// StartProcessLoadingEvent
            case GameEvent.GoToNextLevel:// StartProcessLoadingEvent
            case GameEvent.RegenerateLevel:// StartProcessLoadingEvent
            case GameEvent.RestartGame:// StartProcessLoadingEvent
            case GameEvent.PlayerDie:// StartProcessLoadingEvent
            case GameEvent.PlayerGameOver:// StartProcessLoadingEvent
            case GameEvent.SwitchToLevel:// StartProcessLoadingEvent
            case GameEvent.SwitchToChallengeRoom:// StartProcessLoadingEvent
            case GameEvent.SwitchToSeller:// StartProcessLoadingEvent
            case GameEvent.ArriveToLevel:// StartProcessLoadingEvent
            case GameEvent.ArriveToChallengeRoom:// StartProcessLoadingEvent
            case GameEvent.ArriveToSeller:// StartProcessLoadingEvent
            case GameEvent.ReturnToMainMenu:// StartProcessLoadingEvent
            case GameEvent.SwitchToBoss:// StartProcessLoadingEvent
            case GameEvent.ArriveToBoss:// StartProcessLoadingEvent
            case GameEvent.PlayerDieScreen:// StartProcessLoadingEvent
                // All of these events need a fade, so they go through the single-transition gate
                // in StartProcessLoadingEvent.
                StartProcessLoadingEvent(gameEvent, args);
                break;
            case GameEvent.UIEvent:
                ProcessUIEvent(args);
                break;
            case GameEvent.ChallengeUpdated:
                ProcessChallengeEvent(args);
                break;
            case GameEvent.PortalUpdated:
                ProcessPortalEvent(args);
                break;
            case GameEvent.PauseEvent:
                ProcessPauseEvent(args);
                break;
            case GameEvent.AddInteractElement:
                ProcessAddInteractElement(args);
                break;
            case GameEvent.BuySomething:
                ProcessBuy(args);
                break;
            case GameEvent.SecretRoom_EndTimer:
                playerGlobalUI.StopTimerUI();
                break;
            case GameEvent.ChangeUIControl:
                ProcessChangeUIControl();
                break;
            case GameEvent.SetParentObjectInLevel:
                ProcessAddObjectInLevel(args);
                break;
            case GameEvent.PowerUpTaked:
                ProcessPowerUpTaked(args);
                break;
            case GameEvent.CreatePowerPlantPlatform:
                ProcessCreatePowerPlantPlatform(args);
                break;
            case GameEvent.RebirthPlayer:
                ProcessRebirthPlayer(args);
                break;
            case GameEvent.PlayerDying:
                ProcessPlayerDying(args);
                break;
            case GameEvent.BossKilled:
                ProcessBossDie();
                break;
            case GameEvent.ResetFloorPowerJump:
                ProcessResetFloorPowerKey();
                break;
            case GameEvent.BossIntroEnded:
                ProcessIntroEnded();
                break;
            case GameEvent.BossAppearEnded:
                ProcessAppearBossEnded();
                break;
            case GameEvent.ShakeCamera:
                // args[0] must be a boxed bool and args[1] a boxed float, because unboxing casts
                // require the exact type.
                ProcessShake((bool)args[0],(float)args[1]);
                break;
            case GameEvent.LootPowerUp:
                ProcessLootPowerUp();
                break;
            default:
                Debug.LogError("[ProcessGameEvent] Game event not processed : " + gameEvent);
                break;

        }
    }

    /// <summary>
    /// args: [0] floor index, [1] start position, [2] number of platforms, [3] prefab, [4] bool for
    /// player one, [5] optional parent. Platforms stack upward one unit at a time and stop at the
    /// first cell outside the floor or holding a solid platform. For example, with y = 2, three
    /// platforms, and a solid platform at y = 4, it spawns at y = 2 and 3 and hands a list of two
    /// to the player.
    /// </summary>
    void ProcessCreatePowerPlantPlatform(params object[] args)
    {       
        int floor = (int)args[0];
        Vector3 pos = (Vector3)args[1];
        int nbrPlatform = (int)args[2];
        GameObject prefabToCreate = (GameObject)args[3];
        bool isPlayerOne = (bool)args[4];
        GameObject parentContainer = args[5] != null ? (GameObject)args[5] : null;

        Floor floorComponement = levelManager.GetLevel().floorDictionnary[floor];
        List<GameObject> listSpawned = new List<GameObject>();
        for (int i =0;i< nbrPlatform; i++)
        {
            // The floor cell is looked up half a unit to the right of pos.x, while the object
            // itself is spawned at pos.
            IntPosition position = floorComponement.GetIntPositionFloorFromGlobal(pos.x + 0.5f, pos.y);
            if (floorComponement.IsPositionInFloor(position) && !floorComponement.SuperBlocksManager.PositionContainRuleObject(RuleObject.PlatformSolid, position))
            {
                GameObject spawned = CreateObjectInLevel(prefabToCreate, floorComponement.enemyContainer, pos);
                if (parentContainer != null)
                {
                    spawned.transform.SetParent(parentContainer.transform, true);
                }
                listSpawned.Add(spawned);
            }
            else
            {
                break;
            }
            pos.y += 1;

        }
        // The list is handed over even when it is empty.
        if (isPlayerOne)
        {
            player1Manager.SetPowerPlantCreated(listSpawned);
        }
        else
        {
            player2Manager.SetPowerPlantCreated(listSpawned);
        }
    }

    /// <summary>
    /// The spawned object is parented to the parent of parentContainer, not to parentContainer
    /// itself. If it has a Spine skeleton, it plays "start" once and then loops "idle".
    /// </summary>
    public GameObject CreateObjectInLevel(GameObject objectToInstantiate, GameObject parentContainer, Vector3 pos)
    {
        GameObject spawned = GameObject.Instantiate(objectToInstantiate);
        spawned.transform.parent = parentContainer.transform.parent;
        spawned.transform.position = pos;
        spawned.SetActive(true);

        // Animate Apparition
        SkeletonAnimation skeletonAnimation = spawned.GetComponentInChildren<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            skeletonAnimation.state.SetAnimation(0, "start", false);
            skeletonAnimation.state.AddAnimation(0, "idle", true, 0);
        }

        return spawned;
    }

    /// <summary>
    /// Does nothing unless the global manager reports a controller. Otherwise it switches input and
    /// redraws the UI for the new input type.
    /// </summary>
    void ProcessChangeUIControl()
    {
        GlobalManager globalManager = Singleton<GlobalManager>.Instance;
        if (globalManager.thereIsController)
        {
            globalManager.SwitchController();
            ForceChangeUI(globalManager.IsControlJoystick());
        }
    }
    /// <summary>
    /// args[0] is the power-up object. Each existing player stops showing its interact feedback for
    /// it.
    /// </summary>
    void ProcessPowerUpTaked(params object[] args)
    {
        GameObject go = (GameObject)args[0];
        player1Manager.DisableFeedbackInteract(go);

        if (player2Manager != null)
        {
            player2Manager.DisableFeedbackInteract(go);
        }
    }

    /// <summary>
    /// args: [0] object, [1] floor. Floor 0 goes under the merchant room when its door is known.
    /// Any other floor, or floor 0 without a merchant door, goes under that floor's loot container,
    /// keeping the object's world position.
    /// </summary>
    void ProcessAddObjectInLevel(params object[] args)
    {
        GameObject go = (GameObject)args[0];
        int floor = (int)args[1];
        Transform parent = null;

        if(floor == 0 && sellerRoomDoor != null)
        {
            parent = sellerRoomDoor.transform.parent;
        }
        else
        {
            parent = levelManager.GetLevel().floorDictionnary[floor].lootContainer.transform;
        }
        go.transform.SetParent(parent, true);

    }

    void ForceChangeUI(bool isJoystick)
    {
        playerGlobalUI.SetUIController(isJoystick);
    }

    /// <summary>
    /// args: [0] InteractElement as a boxed int, [1] bool first, [2] GameObject, and for a first
    /// SellerDoor, [3] an int index. Types not listed here are ignored.
    /// </summary>
    void ProcessAddInteractElement(params object[] args)
    {
        InteractElement interactType = (InteractElement)(int)args[0];
        bool first = (bool)args[1];
        GameObject go = (GameObject)args[2];

        switch (interactType)
        {
            case InteractElement.SellerDoor:
                if (first)//Il a deux porte marchand
                {
                    // A duplicate index is only logged, and the door is still wired to the
                    // players.
                    int indexLevel = (int)args[3];
                    if (!sellerDoor.ContainsKey(indexLevel))
                    {
                        sellerDoor.Add(indexLevel, go);
                    }
                    else
                    {
                        Debug.LogError("YA UN PROBLEME !!! ");
                    }
                    InitInteractElement(go);
                }
                else
                {
                    // The non-first seller event is the room itself, stored for InitSellerRoom and
                    // shown or hidden on arrival.
                    sellerRoom = go;
                }
                break;            
            case InteractElement.SecretDoor:
                if (!first)
                {
                    // A non-first secret door is retagged so that crossing it leads back to the
                    // level.
                    SetDoorAsGoToLevel(go);
                }
                else
                {
                    List<GameObject> allSquareSecretDoor = new List<GameObject>();
                    // Pre-increment, so keys start at 1 and each first secret door gets a new key.
                    indexChallenge++;
                    SquareExit childSecretDoor = go.GetComponentInChildren<SquareExit>();
                    allSquareSecretDoor.Add(childSecretDoor.gameObject);
                    dicoSecretDoor.Add(indexChallenge, allSquareSecretDoor);
                }
                InitInteractElement(go);
                break;
            case InteractElement.LootPowerUp:                                              
                InitInteractElement(go);
                break;
        }
    }

    /// <summary>
    /// Returns null before ConnectAllElement has run, or for floors without a portal.
    /// </summary>
    public GameObject GetPortalFromFloorIndex(int currentFloor)
    {
        if(dicoPortal!=null &&  dicoPortal.ContainsKey(currentFloor))
        {
            return dicoPortal[currentFloor].gameObject;
        }
        return null;
    }

    void InitInteractElement(GameObject door)
    {
       if (door != null)
        {
            // Inactive children are included in the search, so a hidden SquareExit is still wired.
            SquareExit childSecretDoor = door.GetComponentInChildren<SquareExit>(true);
            if (player2Manager == null)
            {
                childSecretDoor.InitSquareExit(player1Manager.UpdateState);
            }
            else
            {
                childSecretDoor.InitSquareExit(player1Manager.UpdateState, player2Manager.UpdateState);
            }
        }
    }

    /// <summary>
    /// Requires the room from a SellerDoor event and challengeData. The room door is retagged to
    /// lead back to the level. Every SquareExit in the room is wired, and price texts are filled:
    /// fixed values for heart and PWA items, and the item's cost for power-up items. Inventory
    /// slots are filled from player one's data. The room is then hidden.
    /// </summary>
    public void InitSellerRoom()
    {
        if (sellerRoom != null)
        {
            GameObject firstDoor = HelperGO.GetGOByNameRecursivlyFromParent("Door", sellerRoom);
            sellerRoomDoor = firstDoor;
            SetDoorAsGoToLevel(sellerRoomDoor);

            // Three indexes are requested for the power-up slots and consumed in the order the
            // slots are found.
            List<int> allIndex = challengeData.GetListIndexAvailableRandomly(3);

            int currentIndex = 0;
            SquareExit[] allInteract = sellerRoom.GetComponentsInChildren<SquareExit>();
            for (int i = 0; i < allInteract.Length; i++)
            {
                SquareExit squareExit = allInteract[i];
                if (player2Manager == null)
                {
                    squareExit.InitSquareExit(player1Manager.UpdateState);
                }
                else
                {
                    squareExit.InitSquareExit(player1Manager.UpdateState, player2Manager.UpdateState);
                }

                Text textContainer = squareExit.gameObject.GetComponentInChildren<Text>();
                if (textContainer != null)
                {
                    if(squareExit.gameObject.tag == InteractElement.SellerItemHearth.ToString())
                    {
                        textContainer.text = "" + 3;
                    }
                    else if (squareExit.gameObject.tag == InteractElement.SellerItemPWA.ToString())
                    {
                        textContainer.text = "" + 5;
                    }
                    else if (squareExit.gameObject.tag == InteractElement.SellerItemPowerUp.ToString())
                    {
                        if (allIndex.Count > 0)
                        {
                            // currentIndex goes back to 0 once it reaches the number of power-up
                            // objects. For example, with two objects, the third power-up slot
                            // reuses allIndex[0].
                            if (challengeData.powerUpObject.Count <= currentIndex)
                            {
                                currentIndex = 0;
                            }
                            PowerUpObject powerUpData = challengeData.powerUpObject[allIndex[currentIndex]];
                            textContainer.text = "" + PlayerPowerUp.GetNumberCostByType(powerUpData.type);
                            SkeletonAnimation skelAnim = squareExit.gameObject.GetComponentInChildren<SkeletonAnimation>(true);
                            if (skelAnim != null)
                            {
                                // The slot's Spine skin is named after the power-up type.
                                // SetToSetupPose applies the new skin straight away.
                                skelAnim.skeleton.SetSkin(powerUpData.type.ToString());
                                skelAnim.skeleton.SetToSetupPose();
                            }
                            currentIndex++;
                        }
                    }


                }
                else
                {
                    // Slots without a Text are inventory slots. Each slot object's name is the key
                    // used to fetch the stored power-up from player one's global data.
                    if (squareExit.tag == InteractElement.InventorySlot.ToString())
                    {
                        if(player1Manager.playersGlobalData != null)
                        {
                            PowerUpData pwData = player1Manager.playersGlobalData.GetPowerUpDataInventory(squareExit.name);
                            if (pwData != null)
                            {
                                LootPowerUp lootPW = player1Manager.playerPowerUp.CreatePowerUpLoot(pwData, 0);
                                // Placing saved loot is silent, so the appear sound is turned off.
                                lootPW.SetLaunchSoundAppear(false);
                                player1Manager.playersGlobalData.PlacePowerUpLootInGo(squareExit.gameObject, lootPW);
                            }

                        }
                    }

                }
            }
            sellerRoom.SetActive(false);
        }
    }

    /// <summary>
    /// args: [0] InteractElement, [1] item object, [2] bool for player one. Power-up prices come
    /// from the item object and other prices from the item type. The chosen player's manager then
    /// handles the purchase.
    /// </summary>
    void ProcessBuy(params object[] args)
    {
        if(args!= null && args.Length>0 && args[0] is InteractElement )
        {
            InteractElement interactType = (InteractElement)(int)args[0];
            GameObject go = (GameObject)args[1];
            bool isPlayerOne = (bool)args[2];
            int price = 0;
            if (interactType == InteractElement.SellerItemPowerUp)
            {
                price = ChallengeDataContainer.GetCostObjectPowerUp(go);
            }
            else
            {
                price = ChallengeDataContainer.GetCostObject(interactType);
            }
            {
                if (isPlayerOne)
                {
                    player1Manager.CmdPlayerBuySomething(interactType, price, go);
                }
                else
                {
                    player2Manager.CmdPlayerBuySomething(interactType, price,go);
                }
                
            }
        }
    }

    /// <summary>
    /// Only the door and its direct children are retagged; deeper descendants keep their tags.
    /// </summary>
    void SetDoorAsGoToLevel(GameObject door)
    {
        if (door != null)
        {
            door.tag = InteractElement.GoToLevelDoor.ToString();
            for (int i = 0; i < door.transform.childCount; i++)
            {
                Transform child = door.transform.GetChild(i);
                child.tag = door.tag;
            }
        }
    }
    #region LoadingManagement

    /// <summary>
    /// The event is recorded before its start half runs, so a handler may overwrite the record, as
    /// PlayerDie does, or reset it to None to refuse. While another event is recorded, the request
    /// is logged and dropped rather than queued.
    /// </summary>
    void StartProcessLoadingEvent(GameEvent gameEvent, params object[] args)
    {
        if(this.currentProcessLoadingEvent == GameEvent.None)
        {
            this.currentProcessLoadingEvent = gameEvent;
            switch (gameEvent)
            {       
                case GameEvent.LevelStarting:
                    ManageEvent_LevelStarting(true);
                    break;
                case GameEvent.LevelEnding:
                    ManageEvent_LevelEnding(true);
                    break;
                case GameEvent.LaunchEndScreen:
                    ManageEvent_LaunchEndScreen(true, args);
                    break;
                case GameEvent.GoToNextLevel:
                    ManageEvent_LaunchGotToNextLevel(true);
                    break;
                case GameEvent.RegenerateLevel:
                    ManageEvent_RegenerateWorld(true);
                    break;
                case GameEvent.RestartGame:
                    ManageEvent_RestartGame(true);
                    break;
                case GameEvent.PlayerDie:
                    ManageEvent_PlayerDie(true,args);
                    break;
                case GameEvent.PlayerGameOver:
                    ManageEvent_PlayerGameOver(true);
                    break;
                case GameEvent.PlayerDieScreen:
                    ManageEvent_PlayerDieScreen(true);
                    break;
                case GameEvent.ReturnToMainMenu:
                    ManageEvent_GotToMainMenu(true, args);
                    break;
                case GameEvent.SwitchToLevel:
                case GameEvent.SwitchToChallengeRoom:
                case GameEvent.SwitchToSeller:
                    ManageEvent_PlayerCrossDoor(true, gameEvent, args);
                    break;
                case GameEvent.ArriveToLevel:
                case GameEvent.ArriveToChallengeRoom:
                case GameEvent.ArriveToSeller:
                    ManageEvent_PlayerArriveFromtDoor(true, gameEvent, args);
                    break;
                case GameEvent.SwitchToBoss:
                    ManageEvent_SwitchToBoss(true, args);
                    break;
                case GameEvent.ArriveToBoss:
                    ManageEvent_ArriveToBoss(true, args);
                    break;

                default:
                    // Clears the record so an unsupported event does not block later transitions.
                    currentProcessLoadingEvent = GameEvent.None;
                    Debug.LogError("[StartProcessLoadingEvent] Game event Not Processed in This Function : " + gameEvent);
                    break;
            }
        }
        else
        {
            Debug.LogWarning(" Game event Already Process Event : " + currentProcessLoadingEvent + " Asked => " + gameEvent);
            
        }

    }

    /// <summary>
    /// Only FullDisplay and NoDisplay finish a transition. Other loading notifications are ignored.
    /// </summary>
    public void EventLoading(LoadingEvent cmd, params object[] args)
    {  
        switch (cmd)
        {
            case LoadingEvent.FullDisplay:
            case LoadingEvent.NoDisplay:
                EndProcessLoadingEvent(cmd);
                break;           
        }
      
    }

    /// <summary>
    /// The record is cleared before dispatch, so an end half may start a new transition.
    /// PlayerGameOver uses this: FullDisplay re-enters ProcessGameEvent to run its start half
    /// again, which shows the screen and fades out. The following NoDisplay then runs the end half
    /// that makes the view interactive.
    /// </summary>
    void EndProcessLoadingEvent(LoadingEvent cmd)
    {
        GameEvent currentProcess = currentProcessLoadingEvent;
        currentProcessLoadingEvent = GameEvent.None;

        switch (currentProcess)
        {
            case GameEvent.GoToNextLevel:
                ManageEvent_LaunchGotToNextLevel(false); 
                break;
            case GameEvent.RegenerateLevel:
                ManageEvent_RegenerateWorld(false);
                break;
            case GameEvent.RestartGame:
                ManageEvent_RestartGame(false); 
                break;
            case GameEvent.LevelStarting:
                ManageEvent_LevelStarting(false);
                break;
            case GameEvent.LevelEnding:
                ManageEvent_LevelEnding(false);
                break;
            case GameEvent.LaunchEndScreen:
                ManageEvent_LaunchEndScreen(false);
                break;
            case GameEvent.PlayerGameOver:
                if (cmd == LoadingEvent.FullDisplay)
                {
                    ProcessGameEvent(GameEvent.PlayerGameOver);
                }
                else
                {
                    ManageEvent_PlayerGameOver(false);
                }
                break;
            case GameEvent.PlayerDieScreen:
                if (cmd == LoadingEvent.FullDisplay)
                {
                    ProcessGameEvent(GameEvent.PlayerDieScreen);
                }
                else
                {
                    ManageEvent_PlayerDieScreen(false);
                  
                }
                break;
            case GameEvent.ReturnToMainMenu:
                ManageEvent_GotToMainMenu(false);
                break;
            case GameEvent.SwitchToLevel:
            case GameEvent.SwitchToChallengeRoom:
            case GameEvent.SwitchToSeller:
                ManageEvent_PlayerCrossDoor(false, currentProcess);
                break;
            case GameEvent.ArriveToLevel:
            case GameEvent.ArriveToChallengeRoom:
            case GameEvent.ArriveToSeller:
                ManageEvent_PlayerArriveFromtDoor(false, currentProcess);
                break;
            case GameEvent.SwitchToBoss:
                ManageEvent_SwitchToBoss(false);
                break;
            case GameEvent.ArriveToBoss:
                ManageEvent_ArriveToBoss(false);
                break;
            case GameEvent.None:
                break;
            default:
                Debug.LogError("[EndProcessLoadingEvent] Game event Not Processed in This Function : " + currentProcessLoadingEvent);
                break;
        }
    
    }
   
    /// <summary>
    /// Start half shows level UI, puts the players in their cross-door state, fades out, starts the
    /// level music and the timer, and plays the opening tutorial. End half reports floor 1 for both
    /// players, gives control back and plays the entrance door's closing animation.
    /// </summary>
    void ManageEvent_LevelStarting(bool isStartEvent)
    {
        if (isStartEvent)
        {
            playerGlobalUI.EnableMysteryObjectUI(challengeData != null && challengeData.mysteryObjectInLevel);
            playerGlobalUI.EnableBonusObjectUI(challengeData != null && challengeData.bonusObjectInLevel);
            playerGlobalUI.DisableAllScreenUI();
            playerGlobalUI.SetTitleLevel(levelManager.GetLevelName());
            if (player2Manager != null)
            {
                // Reached only with a second player, so the UI always switches to its two-player
                // layout here.
                playerGlobalUI.SwitchUI(player2Manager != null);
            }
            player1Manager.SetCrossDoorState(false, true, false, false, false);
            if (player2Manager != null)
            {              
                player2Manager.SetCrossDoorState(false, true, false, false, false);

                // The players start at the same point; shifting each by 0.2 puts them 0.4 units
                // apart.
                player1Manager.transform.Translate(-0.2f,0,0);
                player2Manager.transform.Translate(0.2f,0,0);
            }
            uiLoadingComponent.FadeOut(0.4f);
            soundManager.PlayMusicAndStop(SoundManager.TypeMusic.Level, 30);

            Singleton<GlobalManager>.Instance.EnableUpdateTime(true, resetTimer);
            PlayStartStepTutorial();
        }
        else
        {
            OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToLevel, 1, 1);
            player1Manager.SetCanPlayerInteract(true);
            if (player2Manager != null)
            {
                player2Manager.SetCanPlayerInteract(true);
            }
            OpenDoor(entranceDoor);
        }

        // Sliders are shown during the start half and hidden when the end half runs.
        playerGlobalUI.ShowAllSliders(isStartEvent);
    }

    void ManageEvent_LevelEnding(bool isStartEvent)
    {
        if (isStartEvent)
        {
            LockPlayersAndFadeIn();
        }
        else
        {
            // A mystery value of -1 and a bonus total of 0 tell the end view that the level has
            // none of those objects.
            int mystery = challengeData != null && challengeData.mysteryObjectInLevel ? player1Manager.playersGlobalData.currentMysteryObject : -1;
            int bonus = player1Manager.playersGlobalData.currentBonusObject;
            int totalBonus = challengeData != null && challengeData.bonusObjectInLevel ? player1Manager.playersGlobalData.totalBonusObject : 0;
            playerGlobalUI.EnableEndGame(true, mystery, player1Manager.playersGlobalData.dicoDataMystery, bonus, totalBonus, false, player2Manager != null);
            OnGameStateEvent(GameManager.CmdGame.EndGame);
        }
    }

    public bool IsFindedAllMysteryObject()
    {
        if(challengeData != null && challengeData.mysteryObjectInLevel)
        {
            // True once at least four mystery objects are counted on player one's global data,
            // which both players share.
            return player1Manager.playersGlobalData.currentMysteryObject >= 4;
        }
        return false;
    }

    public bool IsFindedAllBonusObject()
    {
        if (challengeData != null && challengeData.bonusObjectInLevel)
        {
            // Compares player one's shared counters, so collecting the total or more counts as all
            // found.
            return player1Manager.playersGlobalData.currentBonusObject >= player1Manager.playersGlobalData.totalBonusObject;
        }
        return false;
    }

    /// <summary>
    /// args: [0] List of UnlockEvent and [1] List of int times. An empty list hides time. Two
    /// entries show total and detail time, and four entries add a second pair. Any other count
    /// leaves the time display unchanged. The end half only launches the view.
    /// </summary>
    void ManageEvent_LaunchEndScreen(bool isStartEvent, params object[] args)
    {
        if (isStartEvent)
        {
            playerGlobalUI.endGameView.SetUnlockEvent((List<UnlockEvent> )args[0]);

            List<int> listChrono = (List<int>)args[1];
            if(listChrono.Count == 0)
            {
                playerGlobalUI.endGameView.EnableTime(false, string.Empty, string.Empty, false, string.Empty, string.Empty);
            }
            else if(listChrono.Count == 2 || listChrono.Count == 4)
            {
                string totalTime = HelperUI.GetTimeFromInt(listChrono[0]);
                string detailTime = HelperUI.GetTimeFromInt(listChrono[1]);
                if (listChrono.Count == 2)
                {
                    playerGlobalUI.endGameView.EnableTime(true, totalTime, detailTime, false, string.Empty, string.Empty);
                }
                else
                {
                    playerGlobalUI.endGameView.EnableTime(true, totalTime, detailTime,true, HelperUI.GetTimeFromInt(listChrono[2]), HelperUI.GetTimeFromInt(listChrono[3]));
                }
            }

            playerGlobalUI.endGameView.EnableSpecificPlayer(true, true, player1Manager.playerData.currentEnemyKilled, player1Manager.playerData.currentPieceOfLifeLooted, player1Manager.GetSkin());
            if (player2Manager != null)
            {
                playerGlobalUI.endGameView.EnableSpecificPlayer(false, true, player2Manager.playerData.currentEnemyKilled, player2Manager.playerData.currentPieceOfLifeLooted,player2Manager.GetSkin());
            }
            else
            {
                playerGlobalUI.endGameView.EnableSpecificPlayer(false, false, 0, 0, string.Empty);
            }
            uiLoadingComponent.FadeOut(0.4f);
            soundManager.PlayMusicAndStop(SoundManager.TypeMusic.MainTheme, 50);
        }
        else
        {
            playerGlobalUI.endGameView.Launch();
        }
    }

    void ManageEvent_LaunchGotToNextLevel(bool isStartEvent)
    {
        if (isStartEvent)
        {
            LockPlayersAndFadeIn();
        }
        else
        {
            OnGameStateEvent(GameManager.CmdGame.NextLevel);
        }
    }

    /// <summary>
    /// With isOpen false, plays "disappear", then loops "idle_close", with the "closing" sound.
    /// With isOpen true, it plays "appear", "idle_open" and "opening". The door needs an
    /// AudioSourceContainer child. Colliders change only when processColliderDoor is set, and each
    /// is enabled exactly when the door is open.
    /// </summary>
    void OpenDoor(GameObject door, bool isOpen = false, bool processColliderDoor = false)
    {
        SpineManager.SetAnimation(door, (isOpen) ? "appear" : "disappear", false);
        SpineManager.AddAnimation(door, (isOpen) ? "idle_open" : "idle_close", true);
        AudioSourceContainer audioSourceContainer = door.GetComponentInChildren<AudioSourceContainer>(true);
        audioSourceContainer.PlayAudioSource((isOpen) ? "opening" : "closing", true);

        if (processColliderDoor)
        {
            // Called without an include-inactive flag, so only colliders on active objects are
            // switched.
            Collider2D[] allCollider2D = door.GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < allCollider2D.Length; i++)
            {
                Collider2D col = allCollider2D[i];
                col.enabled = isOpen;
            }
        }
    }

    /// <summary>
    /// args[0] true means player one revived player two: player two is reborn and player one's
    /// indicator pointing at the fallen partner is removed. False is the mirror case.
    /// </summary>
    void ProcessRebirthPlayer(params object[] args)
    {
        bool isPlayerOneRebitrh = (bool)args[0];
        waitFoRebirth = false;

        if (isPlayerOneRebitrh)
        {
            player2Manager.Rebirth();
            RemoveIndicatorAvailable(true, TypePositionIndicator.Player);
        }
        else
        {
            player1Manager.Rebirth();
            RemoveIndicatorAvailable(false, TypePositionIndicator.Player);
        }
    }

    /// <summary>
    /// args[0] is the dying player. In two-player games each call flips waitFoRebirth. For example,
    /// when player one falls with rebirths left, the flag becomes true and player two gets an
    /// indicator pointing at player one. If the second player then falls, the flag flips back to
    /// false. A faller with no rebirths left keeps the flag false.
    /// </summary>
    void ProcessPlayerDying(params object[] args)
    {
        bool isPlayerOne = (bool)args[0];
        if (player2Manager != null)
        {
            waitFoRebirth = !waitFoRebirth;
            if (waitFoRebirth)
            {
                if (
                    (isPlayerOne && player1Manager.playerData.nbrRebirthRemain <= 0) ||
                    (!isPlayerOne && player2Manager.playerData.nbrRebirthRemain <= 0)
                    )
                {
                    waitFoRebirth = false;
                }
                else if (isPlayerOne)
                {
                    UpdateIndicatorAvailable(false, TypePositionIndicator.Player, player1Manager.gameObject);
                }
                else
                {
                    UpdateIndicatorAvailable(true, TypePositionIndicator.Player,player2Manager.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// With a player argument, a two-player game that is waiting for rebirth refuses the transition
    /// and marks that player as revivable. Otherwise the shared life count drops by one and a fade
    /// starts towards game over, when life reaches 0, or towards the die screen. The Retry button
    /// raises this with no arguments, which counts as player one.
    /// </summary>
    void ManageEvent_PlayerDie(bool isStartEvent, params object[] args)
    {
        bool canPass = true;
        bool isPlayerOne = true;
        if (args != null && args.Length > 0)
        {
            isPlayerOne = (bool)args[0];
            if (player2Manager != null && waitFoRebirth)
            {
                currentProcessLoadingEvent = GameEvent.None;
                canPass = false;
            }

        }
        if (canPass)
        {
            player1Manager.playersGlobalData.UpdateLifeData(-1);
            bool gameOver = player1Manager.playersGlobalData.currentLife == 0;
            if (isStartEvent)
            {              
                // The recorded event is replaced, so the finished fade is handled by the
                // PlayerGameOver or PlayerDieScreen case in EndProcessLoadingEvent.
                currentProcessLoadingEvent = GameEvent.None;
                if (gameOver)
                {
                    LockPlayersAndFadeIn();
                    currentProcessLoadingEvent = GameEvent.PlayerGameOver;
                }
                else
                {
                    LockPlayersAndFadeIn();
                    currentProcessLoadingEvent = GameEvent.PlayerDieScreen;
                }
            }       
        }
        else
        {
            if (isPlayerOne)
            {
                player1Manager.SetStateCanBeRebirth();
            }
            else
            {
                player2Manager.SetStateCanBeRebirth();
            }
        }
    }

    /// <summary>
    /// The start half shows the game-over view, fades out and deactivates the players. The end half
    /// runs after that fade and lets the view take input.
    /// </summary>
    void ManageEvent_PlayerGameOver(bool isStartEvent)
    {
        if(isStartEvent)
        { 
            playerGlobalUI.EnableGameOver(true);
            uiLoadingComponent.FadeOut(1);
            EnablePalyerManagerGo(false);
        }
        else
        {
            playerGlobalUI.EnableGameOverViewInteract();
        }
    }

    void ManageEvent_PlayerDieScreen(bool isStartEvent)
    {
        if (isStartEvent)
        {
            // Shows the life count before the loss, then the current count with the animation flag
            // in the end half. For example, going from 3 lives to 2 shows 3 first, then 2.
            playerGlobalUI.SetNbrLifeDieScreen(player1Manager.playersGlobalData.currentLife + 1, false);
            playerGlobalUI.EnableGameOver(true,true);

            string deadPlayer2SpriteName = string.Empty;
            if(player2Manager!= null)
            {
                deadPlayer2SpriteName = player2Manager.GetSkin();
            }
            playerGlobalUI.GameOverViewSetDeadSprite(player1Manager.GetSkin(), deadPlayer2SpriteName);
            uiLoadingComponent.FadeOut(1);
            EnablePalyerManagerGo(false);
        }
        else
        {
            playerGlobalUI.EnableGameOverViewInteract();
            playerGlobalUI.SetNbrLifeDieScreen(player1Manager.playersGlobalData.currentLife, true);
        }
    }
    void EnablePalyerManagerGo(bool enable)
    {
        player1Manager.gameObject.SetActive(enable);
        if (player2Manager != null)
        {
            player2Manager.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Global data is saved with SaveState.Die before the fade. The end half asks the game state to
    /// regenerate the current level.
    /// </summary>
    void ManageEvent_RegenerateWorld(bool isStartEvent)
    {
        if (isStartEvent)
        {
            player1Manager.playersGlobalData.SaveGlobalData(SaveState.Die);

            LockPlayersAndFadeIn();
        }
        else
        {  
            OnGameStateEvent(GameManager.CmdGame.RegenerateCurrentLevel);
        }
    }

    void ManageEvent_RestartGame(bool isStartEvent)
    {
        if (isStartEvent)
        {
            LockPlayersAndFadeIn();
        }
        else
        {
            OnGameStateEvent(GameManager.CmdGame.RestartGame);
        }
    }

    /// <summary>
    /// args[1] is the bool forwarded from the main-menu button. True saves as Win and, in campaign
    /// mode, first resets the current campaign level to its checkpoint; false saves as Continue.
    /// Only the start half reads args.
    /// </summary>
    void ManageEvent_GotToMainMenu(bool isStartEvent, params object[] args)
    {
        if (isStartEvent)
        {
            if ((bool)args[1] && Singleton<GlobalManager>.Instance.currentLevelGameState == LevelMenuState.Campaign)
            {
                Singleton<GlobalManager>.Instance.GetSaveData().GetGlobalSaveData().campaign.ResetCurrentLevelToCheckPoint();
            }
            player1Manager.playersGlobalData.SaveGlobalData((bool)args[1] ? SaveState.Win : SaveState.Continue);
            LockPlayersAndFadeIn();
        }
        else
        {
            Singleton<GlobalManager>.Instance.ReturnToLevelMenu();
        }
    }

    /// <summary>
    /// Start half, unless waiting for rebirth, picks the door to cross and fades. With a door
    /// argument, args are: [0] door, [1] optional int floor, [2] optional bool for player one.
    /// Without one, the door is chosen from the event type. End half moves players and camera to
    /// the destination and sets that floor's power data.
    /// </summary>
    void ManageEvent_PlayerCrossDoor(bool isStartEvent, GameEvent processEvent, params object[] args)
    {
        if(isStartEvent)
        {           
            if (!waitFoRebirth)
            {
                if(args!= null && args.Length>0 && args[0] is GameObject)
                {
                    currentProcessedDoor = (GameObject)args[0];
                    if(args.Length > 1 && args[1] is int)
                    {
                        // An already recorded level door is kept.
                        if(doorCrossedInLevel == null)
                        {
                            doorCrossedInLevel = (GameObject)args[0];
                        }

                        indexFloorDoorCrossedInLevel = (int)args[1];
                        // Enemies and traps on the crossed door's floor are frozen with speed 0;
                        // they resume only when ArriveToLevel ends.
                        LockAllEnemyAtFloor(0, indexFloorDoorCrossedInLevel);
                    }
                    if (args.Length>2 && args[2] is bool)
                    {
                        isPlayerOneCrossDoor = (bool)args[2];
                    }
                   
                    LockPlayersAndFadeIn();
                    
                }
                else
                {
                    switch (processEvent)
                    {
                        case GameEvent.SwitchToLevel:
                            if (doorCrossedInLevel == null)
                            {
                                // With no recorded door, returning to the level uses floor 1's
                                // entrance.
                                indexFloorDoorCrossedInLevel = 1;
                                doorCrossedInLevel = entranceDoor;
                            }
                            break;
                        case GameEvent.SwitchToChallengeRoom:
                            if (dicoSecretDoor.Count > 0)
                            {
                                // Takes the first registered secret door and removes it. When none
                                // remain, the level entrance is used instead.
                                int indexSecretDoor = dicoSecretDoor.Keys.ToList<int>()[0];
                                currentProcessedDoor = dicoSecretDoor[indexSecretDoor][0];
                                dicoSecretDoor.Remove(indexSecretDoor);
                            }
                            else
                            {
                                indexFloorDoorCrossedInLevel = 1;
                                currentProcessedDoor = entranceDoor;
                            }
                            break;
                        case GameEvent.SwitchToSeller:
                            // This fallback needs args[1] to be a seller door index already
                            // present in sellerDoor.
                            int level = (int)args[1];
                            currentProcessedDoor = sellerDoor[level];
                            break;

                    }
                    LockPlayersAndFadeIn();
                }

            }
            else
            {
                // Restores idle so the refused crossing does not block later transitions.
                currentProcessLoadingEvent = GameEvent.None;
            }
          
        }
        else
        {            
            switch (processEvent)
            {
                case GameEvent.SwitchToLevel:
                    if (doorCrossedInLevel != null)
                    {
                        player1Manager.playersGlobalData.SetPowerJumpPlayerData(indexFloorDoorCrossedInLevel);
                        player1Manager.playersGlobalData.SetPowerPlantPlayerData(indexFloorDoorCrossedInLevel);
                        // Moves players to the recorded level door in the IN_WORLD state, then
                        // reports the door's floor for both players.
                        OnGameStateEvent(GameManager.CmdGame.SwitchPlaceByDoor, doorCrossedInLevel, Vector3.zero, true, GameManager.GAME_STATE.IN_WORLD, true, true);
                        OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToLevel, indexFloorDoorCrossedInLevel, indexFloorDoorCrossedInLevel);
                    }
                    else
                    {
                        Debug.LogError("DoorCrossed InLevel Not Founded !! ");
                    }
                    break;
                case GameEvent.SwitchToChallengeRoom:
                    doorCrossedInLevel = currentProcessedDoor;
                    if (currentProcessedDoor != null)
                    {
                        if (currentProcessedDoor.transform.parent != null)
                        {
                            // A level secret door's parent holds a SecretDoor that links to the
                            // challenge room door. That door's own SecretDoor gives the floor
                            // index used for the display and the power data.
                            SecretDoor secretDoorInLevel = currentProcessedDoor.transform.parent.GetComponent<SecretDoor>();
                            if (secretDoorInLevel != null)
                            {
                                GameObject challengeDoor = secretDoorInLevel.GetChallengeDoor();
                                if (challengeDoor != null)
                                {
                                    // The level's secret door is hidden once it has been used to
                                    // enter its challenge room.
                                    secretDoorInLevel.gameObject.SetActive(false);
                                    SecretDoor secretChallengeDoor = challengeDoor.GetComponent<SecretDoor>();
                                    if (secretChallengeDoor != null)
                                    {
                                        OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToChallengeRoom, secretChallengeDoor.indexFloor, secretChallengeDoor.indexFloor);
                                        player1Manager.playersGlobalData.SetPowerJumpPlayerData(secretChallengeDoor.indexFloor);
                                        player1Manager.playersGlobalData.SetPowerPlantPlayerData(secretChallengeDoor.indexFloor);
                                    }
                                    else
                                    {
                                        Debug.LogError("Secret Door in room n'a pas de component Secret Door dans la challenge room!! ");
                                    }
                                    OnGameStateEvent(GameManager.CmdGame.SwitchPlaceByDoor, challengeDoor, decalCameraToTopChallenge, false, GameManager.GAME_STATE.IN_CHALLENGE, false, isPlayerOneCrossDoor);
                                }
                                else
                                {
                                    Debug.LogError("Secret Door - Not have GameObject target in challenge room !! name " + secretDoorInLevel.name,secretDoorInLevel);
                                }
                            }
                            else
                            {
                                Debug.LogError("DoorChallengeRoom Not Founded !! ");
                            }
                        }
                        else
                        {
                            Debug.LogError("currentProcessedDoor n'a pa de parent : transform.parent NULL");
                        }
                    }
                    else
                    {
                        Debug.LogError("currentProcessedDoor : NULL");
                    }
                    break;
                case GameEvent.SwitchToSeller:
                    doorCrossedInLevel = currentProcessedDoor;
                    // The merchant room uses floor 0 for power jump and power plant data.
                    player1Manager.playersGlobalData.SetPowerJumpPlayerData(0);
                    player1Manager.playersGlobalData.SetPowerPlantPlayerData(0);
                    OnGameStateEvent(GameManager.CmdGame.SwitchPlaceByDoor, sellerRoomDoor, decalCameraToSeller, false, GameManager.GAME_STATE.IN_SELLER, false, isPlayerOneCrossDoor);

                    break;
            }
            // Runs after every crossing end, so portal indicators match the floors the players are
            // now on.
            UpdateIndicatorPortal();
        }
    }

    /// <summary>
    /// Start half places the players, fades out, picks the music, and shows or hides the merchant
    /// room. End half gives control back and finishes the place-specific setup: enemies resume,
    /// door state clears, a challenge timer starts, or the money UI shows.
    /// </summary>
    void ManageEvent_PlayerArriveFromtDoor(bool isStartEvent, GameEvent processEvent, params object[] args)
    {
        if(isStartEvent)
        {           
            player1Manager.SetCrossDoorState(false, true, true, false, false);
            if (player2Manager != null)
            {   
                player2Manager.SetCrossDoorState(false, true, true, false, false);

                player1Manager.transform.Translate(-0.2f, 0, 0);
                player2Manager.transform.Translate(0.2f, 0, 0);
            }
            uiLoadingComponent.FadeOut(0.4f);
            switch (processEvent)
            {
                case GameEvent.ArriveToLevel:
                    // The default floor index means player one's current floor is frozen until the
                    // end half sets speed 1 again.
                    LockAllEnemyAtFloor(0);
                    soundManager.PlayMusicAndStop(SoundManager.TypeMusic.Level, 20);
                    if(sellerRoom !=null)
                    {
                        sellerRoom.SetActive(false);
                    }
                    break;
                case GameEvent.ArriveToChallengeRoom:
                    soundManager.PlayMusicAndStop(SoundManager.TypeMusic.SecretRoom, 30);
                    break;
                case GameEvent.ArriveToSeller:
                    soundManager.PlayMusicAndStop(SoundManager.TypeMusic.Merchant, 30);
                    if (sellerRoom != null)
                    {
                        sellerRoom.SetActive(true);
                    }
                    break;
            }
        }
        else
        {
            player1Manager.SetCanPlayerInteract(true);
            if (player2Manager != null)
            {
                player2Manager.SetCanPlayerInteract(true);
            }

            switch (processEvent)
            {
                case GameEvent.ArriveToLevel:
                    LockAllEnemyAtFloor(1);
                    playerGlobalUI.ShowMoneyUI(false);
                    doorCrossedInLevel = null;
                    indexFloorDoorCrossedInLevel = 1;
                    break;
                case GameEvent.ArriveToChallengeRoom:
                    if (currentProcessedDoor != null)
                    {                      
                        SecretDoor secretDoorInLevel = currentProcessedDoor.transform.parent.GetComponent<SecretDoor>();
                        if (secretDoorInLevel != null)
                        {
                            GameObject challengeDoor = secretDoorInLevel.GetChallengeDoor();
                            SecretDoor secretChallengeDoor = challengeDoor.GetComponent<SecretDoor>();
                            if (secretChallengeDoor != null && secretChallengeDoor.challengeRoom != null)
                            {
                                // Challenge rooms run on a 20-second timer.
                                playerGlobalUI.UpdateTimerUI(20);

                                // OnEndEvent is assigned, which drops any handler from an earlier
                                // room, before the room's timeout handler is added.
                                // OnFiveSecondRemainEvent is only ever added to.
                                playerGlobalUI.OnEndEvent = secretChallengeDoor.OnEndTimerChallenge;
                                playerGlobalUI.OnFiveSecondRemainEvent += secretChallengeDoor.OnFiveSecondRemainEvent;
                                playerGlobalUI.OnEndEvent += secretChallengeDoor.challengeRoom.OnTimeOutChallenge;
                                secretChallengeDoor.ActivateDoor(false, false);
                                secretChallengeDoor.PlayStartChallengeSound();
                            }
                        }
                    }                 
                    break;               
                case GameEvent.ArriveToSeller:
                    playerGlobalUI.ShowMoneyUI(true);
                    break;
            }
        }

    }

    /// <summary>
    /// Shared start of most transitions. Players stop interacting, and the fade-in's completion
    /// reaches EventLoading to run the end half.
    /// </summary>
    void LockPlayersAndFadeIn()
    {
        player1Manager.SetCanPlayerInteract(false);
        if (player2Manager != null)
        {
            player2Manager.SetCanPlayerInteract(false);
        }
        uiLoadingComponent.FadeIn(1);
        soundManager.StartFadeIn();
    }

    /// <summary>
    /// Speed 0 freezes and 1 resumes the enemies and traps among the direct children of the floor's
    /// containers. An index of -1 means player one's current floor, and an unknown floor does
    /// nothing.
    /// </summary>
    void LockAllEnemyAtFloor(float speed, int indexFloor = -1)
    {
        Level level = levelManager.GetLevel();
        if (indexFloor == -1)
        {
            indexFloor = player1Manager.playerData.currentFloor;
        }
        if (level.floorDictionnary.ContainsKey(indexFloor))
        {
            Floor floor = level.floorDictionnary[indexFloor];
            for (int i = 0; i < floor.enemyContainer.transform.childCount; i++)
            {
                Transform child = floor.enemyContainer.transform.GetChild(i);
                Enemy enemyComponent = child.GetComponent<Enemy>();
                if (enemyComponent != null)
                {
                    enemyComponent.SetSpeed(speed);
                }
            }
            for (int i = 0; i < floor.trapContainer.transform.childCount; i++)
            {
                Transform child = floor.trapContainer.transform.GetChild(i);
                Enemy enemyComponent = child.GetComponent<Enemy>();
                if (enemyComponent != null)
                {
                    enemyComponent.SetSpeed(speed);
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Ignored while a transition is recorded, so buttons cannot start a second one. args[0] is the
    /// UIButtonEvent as a boxed int.
    /// </summary>
    public void ProcessUIEvent(params object[] args)
    {
        if(currentProcessLoadingEvent == GameEvent.None)
        {
            UIButtonEvent cmd = (UIButtonEvent)(int)args[0];
            switch (cmd)
            {
                case UIButtonEvent.Retry:
                    ProcessGameEvent(GameEvent.PlayerDie);
                    break;
                case UIButtonEvent.Restart:
                    ProcessGameEvent(GameEvent.RegenerateLevel);
                    break;
                case UIButtonEvent.Continue:
                    ProcessGameEvent(GameEvent.PauseEvent);
                    break;
                case UIButtonEvent.NextLevel:
                    ProcessGameEvent(GameEvent.GoToNextLevel);

                    break;
                case UIButtonEvent.MainMenu:
                    // The full args are forwarded, so args[1] reaches ManageEvent_GotToMainMenu as
                    // its save flag.
                    ProcessGameEvent(GameEvent.ReturnToMainMenu, args);
                    break;
                case UIButtonEvent.ChangeCommand:
                    ProcessGameEvent(GameEvent.ChangeUIControl);
                    break;
                case UIButtonEvent.EnablePowerUpTips:
                    EnablePopUpPowerUpTips();
                    break;
                case UIButtonEvent.EnableChrono:
                    SetValueShowChrono();
                    break;
                case UIButtonEvent.ReMap:
                    ProcessRemapKey(args);
                    break;
                case UIButtonEvent.ToDefault:
                    SetToDefaultMapping();
                    break;
                case UIButtonEvent.EndReMap:
                    break;
            }
        }
    }

    void ProcessPauseEvent(params object[] args)
    {
        OnGameStateEvent(GameManager.CmdGame.PauseMenu);
    }

    /// <summary>
    /// args: [0] portal state as a boxed int and [1] floor id. The whole args are also passed to
    /// the portal itself. Unknown floors are ignored.
    /// </summary>
    void ProcessPortalEvent(params object[] args)
    {
        if(args!=null && args.Length > 0)
        {
            int id = (int)args[1];
            if(dicoPortal.ContainsKey(id))
            {
                SpineEntity.STATE state = (SpineEntity.STATE)(int)args[0];
                ProcessTutorialStep(id, args); 
                dicoPortal[id].OnUpdateState(args);
                UpdateIndicatorPortal();
                // When a portal reports a LOOSE state, the boss starts if the level manager says
                // so for the players' floors. Otherwise the display is updated for those floors.
                if (state == SpineEntity.STATE.LOOSE_TOP || state == SpineEntity.STATE.LOOSE_UNDER)
                {
                    int indexPlayerOne = GetPlayerManager(true).playerData.currentFloor;
                    // Without a second player, player two's floor is reported as player one's.
                    int indexPlayerTwo = GetPlayerManager(false) != null ? GetPlayerManager(false).playerData.currentFloor: indexPlayerOne;
                    if (levelManager.HaveToLaunchBoss(indexPlayerOne, indexPlayerTwo))
                    {
                        ProcessGameEvent(GameEvent.SwitchToBoss);                       
                    }
                    else
                    {
                        OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToLevel, indexPlayerOne, indexPlayerTwo); 
                    }
                }
            }
        }
    }

    void ProcessChallengeEvent(params object[] args)
    {   
        if (OnUpdateChallenge != null)
        {
            OnUpdateChallenge(args);
        }
    }

    #region BossManagement

    /// <summary>
    /// Start half sets the players' boss cross state, fades in over 0.6 and closes the portal on
    /// the last regular floor, startSpecialFloor - 1. The end half builds the boss and moves
    /// everyone.
    /// </summary>
    void ManageEvent_SwitchToBoss(bool isStartEvent, params object[] args)
    {
        Debug.Log("ManageEvent_SwitchToBoss " + isStartEvent);
        if (isStartEvent)
        {
            player1Manager.SetCrossDoorState(false, false, true, true, false);
            if (player2Manager != null)
            {
                player2Manager.SetCrossDoorState(false, false, true, true,false);
            }

            uiLoadingComponent.FadeIn(0.6f);
            soundManager.StartFadeIn();
            Portal portalToClose = dicoPortal[(levelManager.GetLevel().startSpecialFloor - 1)];
            portalToClose.ClosePortal();
        }
        else
        {
            ProcessBossCreation();
        }
    }

    /// <summary>
    /// On the boss floor, the boss stands at column endX - 2, the players at startX + 1, and the
    /// camera anchor at the middle minus one. For example, with startX 0 and endX 20, the boss is
    /// at 18, the players at 1 and the camera at 9.
    /// </summary>
    void ProcessBossCreation()
    {
        Level level = levelManager.GetLevel();
        Floor floorBoss = level.floorDictionnary[level.startSpecialFloor];
        string posStepBoss = IntPosition.GetKeyFromPosition(floorBoss.endX - 2, 0);
        GameObject bossStep = floorBoss.Plaforms.GetSquarePlatform(posStepBoss, false);

        GameObject prefabToCreateBoss = level.CurrentRuleLevel.GetBossPrefab();
        IntPosition positionBoss = IntPosition.GetIntPositionFromKey(posStepBoss);
        GameObject boss = RuleEnemy.GenerateEnemyStatic(floorBoss.indexFloor, prefabToCreateBoss, floorBoss.enemyContainer, false,null, positionBoss, ref floorBoss.Enemies.currentIndexSortingLayer,true);
        IntPosition bossPos = positionBoss;
        // Moves the boss only when GetPosition returns true with an adjusted position.
        if (floorBoss.Enemies.GetPosition(ref bossPos, positionBoss))
        {
            boss.transform.position = bossPos.GetPositionAsVector3();
        }
        Boss bossComponenet = boss.GetComponent<Boss>();
        if (bossComponenet != null)
        {
            level.Boss = bossComponenet;
            // The boss raises its intro, appear and death events through ProcessGameEvent.
            bossComponenet.OnGameEvent = ProcessGameEvent;
            bossComponenet.SetWaitIntroState();
            IntPosition pos = positionBoss;
            floorBoss.Enemies.GetPosition(ref pos, positionBoss);
            bossComponenet.InitStateAtStart(pos, floorBoss.startX, floorBoss.endX);
            if (bossComponenet.thereIsFlyPart)
            {
                bossComponenet.InitFlyComponent(pos);
            }
        }
        else
        {
            Debug.LogError("Boss Prefab Doesn't have 'Boss' component");
        }
        string posStepPlayers = IntPosition.GetKeyFromPosition(floorBoss.startX + 1, 0);
        GameObject playerStep = floorBoss.Plaforms.GetSquarePlatform(posStepPlayers, false);

        int centerPoint = floorBoss.startX + ((floorBoss.endX - floorBoss.startX) / 2) - 1;
        string posCameraPos = IntPosition.GetKeyFromPosition(centerPoint, 0);
        GameObject cameraGo = floorBoss.Plaforms.GetSquarePlatform(posCameraPos, false);

        GetPlayerManager(true).playersGlobalData.SetPowerJumpPlayerData(level.startSpecialFloor);
        GetPlayerManager(true).playersGlobalData.SetPowerPlantPlayerData(level.startSpecialFloor);


        OnGameStateEvent(GameManager.CmdGame.SwitchPlaceByDoor, cameraGo, decalCameraToBoss, false, GameManager.GAME_STATE.IN_BOSS, false, true);
        // Both players are placed on the same step, then spread 0.4 units apart.
        player1Manager.transform.position = playerStep.transform.position;
        if (player2Manager != null)
        {
            player2Manager.transform.position = playerStep.transform.position;
            player1Manager.transform.Translate(-0.2f, 0, 0);
            player2Manager.transform.Translate(0.2f, 0, 0);
        }
    }

    /// <summary>
    /// Start half fades out, plays boss music, refreshes portals and reports the boss display. End
    /// half starts the boss intro and plays the exit door's closing animation with its colliders
    /// disabled, and turns off the floor's one-way exit until the boss dies.
    /// </summary>
    void ManageEvent_ArriveToBoss(bool isStartEvent, params object[] args)
    {
        Debug.Log("ManageEvent_ArriveToBoss " + isStartEvent);
        if (isStartEvent)
        {
            player1Manager.SetCrossDoorState(false, false, false, false, true);
            if (player2Manager != null)
            {
                player2Manager.SetCrossDoorState(false, false, false, false, true);
            }

            uiLoadingComponent.FadeOut(0.6f);
            soundManager.PlayMusicAndStop(SoundManager.TypeMusic.Boss, 20);

            UpdateIndicatorPortal();

            int indexPlayerOne = GetPlayerManager(true).playerData.currentFloor;
            int indexPlayerTwo = GetPlayerManager(false) != null ? GetPlayerManager(false).playerData.currentFloor : indexPlayerOne;

            OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToBoss, indexPlayerOne, indexPlayerTwo);
        }
        else
        {
            Level level = levelManager.GetLevel();
            Floor floorBoss = level.floorDictionnary[level.startSpecialFloor];

            level.Boss.InitIntroAnimation();
            OpenDoor(exitDoor, false, true);
            floorBoss.EnableOneWayExit(false);
        }

    }

    void ProcessShake(bool enable, float time = -1f)
    {
        OnGameStateEvent(GameManager.CmdGame.SetShakeCamera, enable, time);
    }
    
    void ProcessAppearBossEnded()
    {
        ProcessGameEvent(GameEvent.ShakeCamera,false, -1f);
    }
    /// <summary>
    /// Players get control back only once the boss intro has ended.
    /// </summary>
    void ProcessIntroEnded()
    {
        player1Manager.SetCanPlayerInteract(true);
        if (player2Manager != null)
        {
            player2Manager.SetCanPlayerInteract(true);
        }
    }
    /// <summary>
    /// Sets the run back to the last regular floor after a death in the boss fight, keeping the
    /// running time. For example, with startSpecialFloor 6: floor 6 power data is cleared, floor 5
    /// data is set, plant objects are destroyed, the boss floor is cleared, portal 5 is reopened
    /// and the portal at endGeneratedFloor is closed. Players are then moved to floor 5's entrance.
    /// </summary>
    public void ResetLevelAfterDeathInBoss()
    {
        Level level = levelManager.GetLevel();
        resetTimer = false;
        player1Manager.playersGlobalData.CleanPowerJumpData(level.startSpecialFloor);
        player1Manager.playersGlobalData.CleanPowerPlantData(level.startSpecialFloor);
        player1Manager.playersGlobalData.SetPowerJumpPlayerData(level.startSpecialFloor - 1);
        player1Manager.playersGlobalData.SetPowerPlantPlayerData(level.startSpecialFloor - 1);
        player1Manager.DestroyPowerPlantGo();
        if (player2Manager != null)
        {
            player2Manager.DestroyPowerPlantGo();
        }
        Floor floorBoss = level.floorDictionnary[level.startSpecialFloor];      
        OpenDoor(exitDoor, true, true);
        floorBoss.EnableOneWayExit(true);
        floorBoss.ClearFloorInstantiatedObject();
        Portal portalToOpen = dicoPortal[(levelManager.GetLevel().startSpecialFloor - 1)];
        portalToOpen.OpenPortal();
        portalToOpen = dicoPortal[levelManager.GetLevel().endGeneratedFloor];
        portalToOpen.ClosePortal();

        int indexPlayerOne = GetPlayerManager(true).playerData.currentFloor;
        int indexPlayerTwo = GetPlayerManager(false) != null ? GetPlayerManager(false).playerData.currentFloor : indexPlayerOne;
       
        floorBoss = level.floorDictionnary[(level.startSpecialFloor - 1)];

        string posStepPlayers = IntPosition.GetKeyFromPosition(floorBoss.entranceX, 0);
        GameObject playerStep = floorBoss.Plaforms.GetSquarePlatform(posStepPlayers, false);
       
        ResetIndicatorData();
        OnGameStateEvent(GameManager.CmdGame.SwitchPlaceByDoor, playerStep, decalCameraToBoss, true, GameManager.GAME_STATE.IN_WORLD, true, true);
        OnGameStateEvent(GameManager.CmdGame.UpdateDisplay, GameEvent.SwitchToRoomBeforeBoss, indexPlayerOne, indexPlayerTwo);
    }
    
    /// <summary>
    /// The music stops, a win jingle plays, and the exit door opens with colliders enabled so
    /// players can leave through the one-way exit.
    /// </summary>
    void ProcessBossDie()
    {
        Level level = levelManager.GetLevel();
        Floor floorBoss = level.floorDictionnary[level.startSpecialFloor];
       
        soundManager.StopCurrentMusic();
        soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>().PlayAudioSource("win_boss_jingle", false);
        OpenDoor(exitDoor, true, true);
        floorBoss.EnableOneWayExit(true);
    }

    /// <summary>
    /// Clears power jump and plant data for player one's current floor and destroys player one's
    /// plant objects only.
    /// </summary>
    void ProcessResetFloorPowerKey()
    {
        player1Manager.playersGlobalData.CleanPowerJumpData(player1Manager.playerData.currentFloor);
        player1Manager.playersGlobalData.CleanPowerPlantData(player1Manager.playerData.currentFloor);
        player1Manager.DestroyPowerPlantGo(); 
    }
    #endregion
    
    /// <summary>
    /// Plays nothing unless the first step is non-empty. One step is shown for 10 seconds. Several
    /// steps use the timer list of 6 and -1, which holds two entries whatever the number of steps.
    /// </summary>
    void PlayStartStepTutorial()
    {
        RuleLevel ruleLevel = levelManager.GetLevel().CurrentRuleLevel;

        if (ruleLevel != null && ruleLevel.ThereIsStartTutoriel())
        {
            List<string> steps = ruleLevel.GetStartTutoriel();
            if (!string.IsNullOrEmpty(steps[0]))
            {
                if (steps.Count == 1)
                {
                    playerGlobalUI.tutorialView.PlayStep(true, steps[0], 10f, true, true, false);
                }
                else
                {
                    List<float> timers = new List<float>();
                    timers.Add(6);
                    timers.Add(-1);
                    playerGlobalUI.tutorialView.PlaySteps(steps,timers,false);
                }
            }
        }

    }

    /// <summary>
    /// args[0] is the portal state. A LOOSE_UNDER state advances the tutorial when the current step
    /// index is at most the floor, or the floor is 4 or more. For example, at step 2 a floor of 1
    /// plays nothing, while floor 4 plays the next step. An empty next step hides the tutorial.
    /// </summary>
    void ProcessTutorialStep(int indexFloor, params object[] args)
    {
        RuleLevel ruleLevel = levelManager.GetLevel().CurrentRuleLevel;

        if (ruleLevel != null && ruleLevel.ThereIsTutorielStep())
        {
            SpineEntity.STATE  state = (SpineEntity.STATE)(int)args[0];
            if (state == SpineEntity.STATE.LOOSE_UNDER)
            {
                if ((ruleLevel.GetCurrentStepTuto() <= indexFloor)
                    || indexFloor >= 4)
                {
                    string stepToPlay = ruleLevel.GetNextStepTutoriel();

                    if (!string.IsNullOrEmpty(stepToPlay))
                    {
                        playerGlobalUI.tutorialView.PlayStep(true, stepToPlay, 0f, true, true, true);
                    }
                    else
                    {
                        playerGlobalUI.tutorialView.PlayStep(false, string.Empty, 0f, false, true, true);
                    }
                }
            }
            else if(state == SpineEntity.STATE.APPEAR_DISAPPEAR && ruleLevel.GetCurrentStepTuto() == 0)
            {
                // APPEAR_DISAPPEAR plays the first step only while the step index is still 0.
                string stepToPlay = ruleLevel.GetNextStepTutoriel();

                if (!string .IsNullOrEmpty(stepToPlay))
                {
                    playerGlobalUI.tutorialView.PlayStep(true, stepToPlay, 0f, true, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Each power-up loot advances the tutorial by one step when the level has tutorial steps.
    /// </summary>
    void ProcessLootPowerUp()
    {
        RuleLevel ruleLevel = levelManager.GetLevel().CurrentRuleLevel;

        if (ruleLevel != null && ruleLevel.ThereIsTutorielStep())
        {           
            {
                string stepToPlay = ruleLevel.GetNextStepTutoriel();

                if (!string.IsNullOrEmpty(stepToPlay))
                {
                    playerGlobalUI.tutorialView.PlayStep(true, stepToPlay, 0f, true, true, true);
                }
            }           
        }
    }
    #region MANAGE VALUE PLAYERPREF + PAUSE MENU
    /// <summary>
    /// Flips the stored tips flag and applies the new value. When no key exists yet, 1 is stored
    /// and nothing is applied, so the first press leaves tips on.
    /// </summary>
    void EnablePopUpPowerUpTips()
    {
        if (PlayerPrefs.HasKey(KEY_POPUP_POWERUP_TIPS))
        {
            bool oldvalue = PlayerPrefs.GetInt(KEY_POPUP_POWERUP_TIPS) != 0;

            PlayerPrefs.SetInt(KEY_POPUP_POWERUP_TIPS, oldvalue ? 0 : 1);

            ApplyEnablePopUpPowerUpTips(!oldvalue);
        }
        else
        {
            PlayerPrefs.SetInt(KEY_POPUP_POWERUP_TIPS, 1);
        }
    }

    public void ApplyEnablePopUpPowerUpTips(bool enable)
    {
        player1Manager.SetCanDisplayPowerUpTips(enable);
        if (player2Manager != null)
        {
            player2Manager.SetCanDisplayPowerUpTips(enable);
        }
        playerGlobalUI.pauseView.SetTextEnableTipsPowerUpButton(enable);
    }

    /// <summary>
    /// A missing key is written as 1, so tips default to on.
    /// </summary>
    public bool GetValueEnablePopUpPowerUpTips()
    {
        if (!PlayerPrefs.HasKey(KEY_POPUP_POWERUP_TIPS))
        {
            PlayerPrefs.SetInt(KEY_POPUP_POWERUP_TIPS, 1);
            return true;
        }
        else
        {
            return PlayerPrefs.GetInt(KEY_POPUP_POWERUP_TIPS) != 0;
        }
    }

    /// <summary>
    /// Flips the stored chrono flag and applies it. With no key, 0 is stored and nothing is
    /// applied, so the first press leaves the chrono hidden.
    /// </summary>
    public void SetValueShowChrono()
    {
        if (PlayerPrefs.HasKey(KEY_SHOW_CHRONO))
        {
            bool value = PlayerPrefs.GetInt(KEY_SHOW_CHRONO) != 0;
            PlayerPrefs.SetInt(KEY_SHOW_CHRONO, value ? 0 : 1);
            ApplyEnableShowChrono(!value);
        }
        else
        {
            PlayerPrefs.SetInt(KEY_SHOW_CHRONO,0);         
        }
    }

    /// <summary>
    /// A missing key is written as 0, so the chrono defaults to hidden.
    /// </summary>
    public bool GetValueShowChrono()
    {
        if (!PlayerPrefs.HasKey(KEY_SHOW_CHRONO))
        {
            PlayerPrefs.SetInt(KEY_SHOW_CHRONO, 0);
            return false;
        }
        else
        {
            return PlayerPrefs.GetInt(KEY_SHOW_CHRONO) != 0;
        }
    }

    public void ApplyEnableShowChrono(bool enable)
    {
        if (playerGlobalUI != null)
        {
            playerGlobalUI.ShowChrono(enable);
            playerGlobalUI.pauseView.SetTextShowChrono(enable);
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so without a stored value the chrono is not
    /// updated.
    /// </summary>
    public void UpdateChrono(float chrono)
    {
        if (playerGlobalUI != null && PlayerPrefs.GetInt(KEY_SHOW_CHRONO) != 0)
        {
            playerGlobalUI.UpdateChrono(chrono);
        }
    }

    /// <summary>
    /// args: [0] button event, [1] ReMapKey as a boxed int, [2] key code string. Only player one's
    /// controller is remapped, and the pause view is refreshed only when the remap is accepted.
    /// </summary>
    public void ProcessRemapKey(params object[] args)
    {
        if (player1Manager != null)
        {
            PlayerController controller = player1Manager.GetPlayerController();
            if (controller != null)
            {
                ReMapKey keyTypeModified = (ReMapKey)(int)args[1];
                string keyCode = (string)args[2];

                if (controller.RemapKey(keyTypeModified, keyCode))
                {
                    UpdateMappedKeyView(controller);
                }
            }
        }
    }

    public void ApplyMappedKey()
    {
        if (player1Manager != null)
        {
            PlayerController controller = player1Manager.GetPlayerController();
            UpdateMappedKeyView(controller);
        }
    }

    /// <summary>
    /// Reads the UI through player one's manager, not through this class's playerGlobalUI field.
    /// </summary>
    void UpdateMappedKeyView(PlayerController controller)
    {
        if(controller != null && player1Manager.playerGlobalUI != null)
        {
            player1Manager.playerGlobalUI.pauseView.UpdateTextKeyMap(controller.GetAllKeyMappedByAction());
        }
    }

    /// <summary>
    /// Restores player one's default key mapping and refreshes the key text in the pause view.
    /// </summary>
    void SetToDefaultMapping()
    {
        if (player1Manager != null)
        {
            PlayerController controller = player1Manager.GetPlayerController();
            if (controller != null)
            {
                controller.SetToDefaultMapping();
                UpdateMappedKeyView(controller);
            }
        }
    }
    #endregion
}
