/*
 * Persistent game-wide state, created once through Singleton. It holds the save data, the Steam
 * helper, the language, the input mode, the list of levels to play and the level timer. Menus and
 * cinematics go through LoadSceneAlone, which unloads every scene except the loading screen, loads
 * the next one additively and makes it active. Level scenes are loaded additively by
 * LoadCurrentDataScene and unloaded by DestroyScene. At the end of a won level,
 * SaveDataWhenLevelEnded updates records and unlocks and then saves, and ProcessSteamSucces sends
 * the players' counters to Steam.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class GlobalManager : Singleton<GlobalManager> {
	
	private const string MAIN_MENU_SCENE = "MainMenu";
	private const string LEVEL_MENU_SCENE = "LevelMenu";
	private const string INTRO_CINEMATIC_SCENE = "IntroCinematic";
	private const string END_CINEMATIC_SCENE = "EndCinematic";
	private const string GAME_BASE_SCENE = "GameBase";
	private const string LOADING_SCENE = "UILoading";
	private const string LEVEL_SCENE_PATH = "Scene/LevelScene/";
	private const string TUTORIAL_LEVEL = "Tutorial";
	
	public bool startGame;
	public bool isTowPlayerGame;
	public int currentLevelIndex;
	public bool thereIsController;
	public LevelMenuState currentLevelGameState = LevelMenuState.None;
	public LevelMenuButton levelLaunch = LevelMenuButton.None;
	public bool winLastLevel;
	
	private SaveData saveData;
	private SteamGlobalManager steamGlobalManager;
	private SystemLanguage systemLanguage;
	private bool isControlJoystick;
	
	/// <summary>
	/// Level names played in order and indexed by currentLevelIndex; a name is compared with
	/// Tutorial and converted to a LevelMenuButton in ProcessSteamSucces.
	/// </summary>
	private List<string> levels = new List<string>();
	private string skinPlayer1 = Character.Bob.ToString();
	private string skinPlayer2 = Character.Lola.ToString();
	
	/// <summary>
	/// updateTime gates the timer that Update accumulates; EnableUpdateTime sets it, and it is
	/// cleared when a level ends, on return to the level menu and before the end cinematic.
	/// </summary>
	private bool updateTime;
	private float currentTime;
	
	protected override void Awake()
	{
		// base.Awake registers this object as the instance and keeps it across scene loads.
		base.Awake();
		
		saveData = new SaveData();
		
		steamGlobalManager = gameObject.AddComponent<SteamGlobalManager>();
		steamGlobalManager.Init();
		// 0 : francais (ou hors ligne), 1 : autre langue
		systemLanguage = steamGlobalManager.GetSteamLanguage() == 0 ? SystemLanguage.French : SystemLanguage.English;
		
		// Joystick mode follows whether any device is attached, at start and on every attach or
		// detach, which overrides a choice made with SwitchController.
		thereIsController = InputManager.Devices.Count > 0;
		isControlJoystick = thereIsController;
		InputManager.OnDeviceAttached += OnDeviceChanged;
		InputManager.OnDeviceDetached += OnDeviceChanged;
	}
	
	void Start()
	{
		Debug.Log("GlobalManager - saves : " + saveData.GetIndexSaveExist().Count + " - language : " + systemLanguage);
		// MainMenu is loaded in Single mode, which replaces the current scenes; DontDestroyOnLoad
		// from Singleton keeps this object alive.
		SceneManager.LoadScene(MAIN_MENU_SCENE);
	}
	
	void Update()
	{
		if(updateTime)
		{
			currentTime += Time.deltaTime;
		}
	}
	
	private void OnDeviceChanged(InputDevice device)
	{
		thereIsController = InputManager.Devices.Count > 0;
		isControlJoystick = thereIsController;
	}
	
	#region Flow
	public void StartGame()
	{
		startGame = true;
		winLastLevel = false;
		currentLevelIndex = 0;
		// Resets the run to the first level before loading GameBase; OnGameBaseLoaded then hands
		// the loading screen to a GameManager.
		LoadSceneAlone(GAME_BASE_SCENE, OnGameBaseLoaded);
	}
	
	private void OnGameBaseLoaded()
	{
		// Needs an object named UIRootLoading in a loaded scene; only the first GameManager found
		// among the roots of scenes named GameBase is initialised.
		Loading loading = GameObject.Find("UIRootLoading").GetComponentInChildren<Loading>();
		foreach(GameObject go in GetRootGoByPartNameScene(GAME_BASE_SCENE))
		{
			GameManager gameManager = go.GetComponentInChildren<GameManager>();
			if(gameManager != null)
			{
				gameManager.InitGameManager(loading);
				break;
			}
		}
	}
	
	// nouvelle campagne : la cinématique d'intro revient au menu des niveaux
	public void StartCampaign()
	{
		levelLaunch = LevelMenuButton.None;
		LoadSceneAlone(INTRO_CINEMATIC_SCENE, null);
	}
	
	public void ReturnToLevelMenu()
	{
		updateTime = false;
		LoadSceneAlone(LEVEL_MENU_SCENE, null);
	}
	
	public void ReturnToMainMenu()
	{
		LoadSceneAlone(MAIN_MENU_SCENE, null);
	}
	
	public void ResetGame()
	{
		StartGame();
	}
	#endregion
	
	#region Scenes
	public void LaunchLoadScene(string sceneName, LoadSceneMode mode, OnUpdateStateEvent callback)
	{
		StartCoroutine(LoadSceneCoroutine(sceneName, mode, callback));
	}
	
	private IEnumerator LoadSceneCoroutine(string sceneName, LoadSceneMode mode, OnUpdateStateEvent callback)
	{
		// The callback runs only once the async load has finished.
		yield return SceneManager.LoadSceneAsync(sceneName, mode);
		if(callback != null)
		{
			callback();
		}
	}
	
	public void LoadCurrentDataScene(OnUpdateStateEvent callback)
	{
		// There are three outcomes. If a level remains, its scene under Scene/LevelScene/ is
		// loaded additively. If the list is used up after winning a run launched from Top_3, the
		// end cinematic plays. Otherwise the level menu loads, for example when there is one
		// level, the index is 1 and the last win was launched from another button.
		if(currentLevelIndex < levels.Count)
		{
			LaunchLoadScene(LEVEL_SCENE_PATH + levels[currentLevelIndex], LoadSceneMode.Additive, callback);
		}
		else if(winLastLevel && levelLaunch == LevelMenuButton.Top_3)
		{
			// fin de la campagne
			updateTime = false;
			LoadSceneAlone(END_CINEMATIC_SCENE, null);
		}
		else
		{
			ReturnToLevelMenu();
		}
	}
	
	public void DestroyScene(string pathPrefix, OnUpdateStateEvent callback)
	{
		StartCoroutine(DestroySceneCoroutine(pathPrefix, callback));
	}
	
	private IEnumerator DestroySceneCoroutine(string pathPrefix, OnUpdateStateEvent callback)
	{
		// Unloads every loaded scene whose path contains the prefix, then calls back.
		yield return StartCoroutine(UnloadScenes(scene => scene.path.Contains(pathPrefix)));
		if(callback != null)
		{
			callback();
		}
	}
	
	// la scène de chargement (le fondu) reste entre les scènes
	private void LoadSceneAlone(string sceneName, OnUpdateStateEvent callback)
	{
		StartCoroutine(LoadSceneAloneCoroutine(sceneName, callback));
	}
	
	private IEnumerator LoadSceneAloneCoroutine(string sceneName, OnUpdateStateEvent callback)
	{
		// Order matters: the old scenes are unloaded, the new one is loaded additively, and only
		// then can it be made the active scene.
		yield return StartCoroutine(UnloadScenes(scene => scene.name != LOADING_SCENE));
		yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
		if(callback != null)
		{
			callback();
		}
	}
	
	private IEnumerator UnloadScenes(System.Predicate<Scene> match)
	{
		// Matches are gathered first and unloaded afterwards, so unloading does not shift
		// sceneCount and the indices during the scan.
		List<Scene> toUnload = new List<Scene>();
		for(int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			if(match(scene))
			{
				toUnload.Add(scene);
			}
		}
		foreach(Scene scene in toUnload)
		{
			// Each unload is awaited before the next one starts.
			yield return SceneManager.UnloadSceneAsync(scene);
		}
	}
	
	public static GameObject[] GetRootGoByPartNameScene(string partName)
	{
		List<GameObject> rootGo = new List<GameObject>();
		for(int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			// This is a substring match, so every scene whose name contains partName adds its root
			// objects.
			if(scene.name.Contains(partName))
			{
				rootGo.AddRange(scene.GetRootGameObjects());
			}
		}
		return rootGo.ToArray();
	}
	#endregion
	
	#region Levels
	public void SetLevel(params string[] levelNames)
	{
		// Copies the names and restarts at the first one.
		levels = new List<string>(levelNames);
		currentLevelIndex = 0;
	}
	
	public bool IsTutorial()
	{
		return GetCurrentLevelName() == TUTORIAL_LEVEL;
	}
	
	private string GetCurrentLevelName()
	{
		// Past the end this gives an empty string, so IsTutorial is false and
		// GetPartNameCurrentLevel also returns an empty string.
		return currentLevelIndex < levels.Count ? levels[currentLevelIndex] : string.Empty;
	}
	
	// Bottom_1 -> Bottom
	public string GetPartNameCurrentLevel()
	{
		return GetCurrentLevelName().Split('_')[0];
	}
	#endregion
	
	#region Skins
	public void SetSkinPlayer1(string skin)
	{
		skinPlayer1 = skin;
	}
	
	public void SetSkinPlayer2(string skin)
	{
		skinPlayer2 = skin;
	}
	
	public string GetSkinPlayer1()
	{
		return skinPlayer1;
	}
	
	public string GetSkinPlayer2()
	{
		return skinPlayer2;
	}
	#endregion
	
	#region Save
	public SaveData GetSaveData()
	{
		return saveData;
	}
	
	public void Save()
	{
		saveData.Save();
	}
	
	public void EraseCampaign()
	{
		// Replaces the campaign progress with a new CampaignMode and saves at once; the collection
		// data is kept.
		saveData.GetGlobalSaveData().campaign = new CampaignMode();
		saveData.Save();
	}
	
	private bool IsCampaign()
	{
		return currentLevelGameState == LevelMenuState.Campaign;
	}
	
	public GlobalPlayersSaveData GetPlayerData()
	{
		return saveData.GetPlayerData(IsCampaign());
	}
	
	public DifficultyMode GetCurrentDifficulty()
	{
		// Outside campaign play the difficulty is always NORMAL.
		return IsCampaign() ? saveData.GetGlobalSaveData().campaign.difficultyMode : DifficultyMode.NORMAL;
	}
	
	// times : temps niveau, record niveau (+ temps campagne, record campagne en campagne), vide pour le tutoriel
	public List<UnlockEvent> SaveDataWhenLevelEnded(bool allMystery, bool allBonus, ref List<int> times)
	{
		List<UnlockEvent> unlockEvents = new List<UnlockEvent>();
		// The timer stops before the tutorial check, so the tutorial also stops it, returns an
		// empty list and leaves times unchanged.
		updateTime = false;
		if(IsTutorial())
		{
			return unlockEvents;
		}
		
		GlobalSaveData globalData = saveData.GetGlobalSaveData();
		CollectionMode collection = globalData.collection;
		LevelSaveData levelData = collection.GetLevelData(GetCurrentLevelName());
		
		//le niveau gagné est jouable en mode libre
		collection.SetLevelUnlock(levelData.levelName);
		
		//record du niveau
		int time = Mathf.RoundToInt(currentTime);
		// The time is rounded to whole seconds, so 61.4 s is stored as 61. A stored 0 means there
		// is no record yet, so the first win always sets one, with previousMinTime then 0.
		if(levelData.minTime == 0 || time < levelData.minTime)
		{
			levelData.previousMinTime = levelData.minTime;
			levelData.minTime = time;
			unlockEvents.Add(UnlockEvent.TimeRecordLevel);
		}
		// times receives the level time and the level best in that order, then, in campaign play,
		// the campaign total and the campaign best.
		times.Add(time);
		times.Add(levelData.minTime);
		
		if(IsCampaign())
		{
			CampaignMode campaign = globalData.campaign;
			winLastLevel = true;
			campaign.currentTime += time;
			
			// Before Top_3, the campaign saves the next LevelMenuButton value as its current
			// level. Clearing Bottom_3 or Middle_3 outside HARDCORE also reports a checkpoint
			// unlock.
			if(levelData.levelName < LevelMenuButton.Top_3)
			{
				campaign.SaveCurrentLevel(levelData.levelName + 1);
				if((levelData.levelName == LevelMenuButton.Bottom_3 || levelData.levelName == LevelMenuButton.Middle_3) && campaign.difficultyMode != DifficultyMode.HARDCORE)
				{
					unlockEvents.Add(UnlockEvent.UnlockCheckPoint);
				}
			}
			else
			{
				//fin de campagne : record et nouveau personnage
				if(collection.TimeIsEmpty() || campaign.currentTime < collection.minTimeCampaign)
				{
					collection.previousMinTimeCampaign = collection.minTimeCampaign;
					collection.minTimeCampaign = campaign.currentTime;
					unlockEvents.Add(UnlockEvent.TimeRecordCampaign);
				}
				// HARDCORE unlocks Tank and any other difficulty unlocks Ralph; the event is added
				// only when SetUnlockCharacter returns true.
				Character unlockCharacter = campaign.difficultyMode == DifficultyMode.HARDCORE ? Character.Tank : Character.Ralph;
				if(collection.SetUnlockCharacter(unlockCharacter))
				{
					unlockEvents.Add(unlockCharacter == Character.Tank ? UnlockEvent.UnlockTank : UnlockEvent.UnlockRalph);
				}
			}
			times.Add(campaign.currentTime);
			times.Add(collection.minTimeCampaign);
		}
		
		// SetBonusUnlock runs only when all bonuses were collected.
		if(allBonus && levelData.SetBonusUnlock())
		{
			unlockEvents.Add(UnlockEvent.UnlockStory);
		}
		
		if(allMystery)
		{
			levelData.SetMysteryUnlock();
			if(collection.SetUnlockHiddenLevel())
			{
				unlockEvents.Add(UnlockEvent.UnlockHiddenLevel);
			}
		}
		
		// All changes above are written in a single save at the end.
		saveData.Save();
		return unlockEvents;
	}
	
	public void CheckSteamSuccess()
	{
		steamGlobalManager.CheckSteamSuccess(saveData);
	}
	
	// fin de niveau gagné : les compteurs des joueurs vont aux stats et succès Steam
	public void ProcessSteamSucces(PlayerData player1, PlayerData player2)
	{
		SuccessData successData = new SuccessData();
		// A null player 2 adds no counters and marks the level as solo.
		foreach(PlayerData playerData in new PlayerData[] { player1, player2 })
		{
			if(playerData != null)
			{
				successData.nbrEnemy += playerData.currentEnemyKilled;
				successData.nbrPieceOfLoot += playerData.currentPieceOfLifeLooted;
				successData.nbrCoin += playerData.currentCoinLooted;
				successData.nbrBuying += playerData.currentNbrBuying;
			}
		}
		successData.isCoop = player2 != null;
		successData.playerSkin1 = HelperGO.GetEnumFromString<Character>(skinPlayer1);
		successData.playerSkin2 = HelperGO.GetEnumFromString<Character>(skinPlayer2);
		successData.isTutorial = IsTutorial();
		successData.isCampaign = IsCampaign();
		successData.isWinLevel = true;
		// The tutorial reports None; any other level name is converted to a LevelMenuButton.
		successData.levelEnded = IsTutorial() ? LevelMenuButton.None : HelperGO.GetEnumFromString<LevelMenuButton>(GetCurrentLevelName());
		steamGlobalManager.ProcessSteamSucces(saveData.GetGlobalSaveData(), successData);
	}
	#endregion
	
	#region Time
	public void EnableUpdateTime(bool enable, bool reset)
	{
		// Disabling without reset pauses the timer; reset sets it back to 0 whether it is enabled
		// or not.
		updateTime = enable;
		if(reset)
		{
			currentTime = 0f;
		}
	}
	
	public float GetTime()
	{
		return currentTime;
	}
	#endregion
	
	#region Input and language
	public bool IsControlJoystick()
	{
		return isControlJoystick;
	}
	
	public void SwitchController()
	{
		// Toggles the input mode until the next device attach or detach overwrites it.
		isControlJoystick = !isControlJoystick;
	}
	
	public SystemLanguage GetSystemLanguage()
	{
		return systemLanguage;
	}
	#endregion
}
