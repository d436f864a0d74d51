/*
 * Runs one game session in a Unity scene. InitGameManager finds the camera, player, level and
 * sound roots, adds the camera and level components, then loads the UI scene additively. After
 * that load, the players are set up (a second player is cloned from the first in a two-player
 * game), the level data is loaded, the level is generated, the players are placed at the entrance
 * and LevelStarting is raised. After that, GameEventManager calls back through ProcessGameEvent
 * with CmdGame commands and untyped arguments, which drive regeneration, door transitions, pause,
 * level change, display updates and the end of the game. currentGameState picks the per-frame
 * camera work in Update, and Time.timeScale is speedGame during play and 0 while paused.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	
	/// <summary>
	/// Read by Update to pick the per-frame work, and set by door switches, pause, world resets and
	/// the end of the game.
	/// </summary>
	public GAME_STATE currentGameState;
	/// <summary>
	/// Saved when pause is turned on and restored when it is turned off; CmdSwitchPlaceByDoor uses
	/// a local of the same name, so door switches leave this field unchanged.
	/// </summary>
	public GAME_STATE previousGameState;
	private CameraManager cameraManager;
	
	public GameObject levelGo;
	private LevelManager levelManager;
	
	public GameObject player;
	private PlayerManager playerManager;
	public GameObject player2;
	private PlayerManager player2Manager;
	
	private SoundManager soundManager;
	
	private GameEventManager gameEventManager;
	
	private GlobalManager globalManager;
	
	/// <summary>
	/// Time scale restored whenever play resumes; pausing sets Time.timeScale to 0 instead.
	/// </summary>
	public float speedGame = 1f;
	
	public enum CmdGame
	{
		RegenerateCurrentLevel,
		NextLevel,
		RestartGame,
		ExitToMainMenu,
		SwitchPlaceByDoor,
		PauseMenu,
		EndGame,
		UpdateDisplay,
		SetShakeCamera
	}
	
	public enum GAME_STATE
	{
		GENERATE,
		IN_WORLD,
		IN_CHALLENGE,
		PAUSE,
		IN_SELLER,
		IN_BOSS,
		END_MENU
	}
	
	private GameManager()
	{
	}
	
	/// <summary>
	/// Entry point that must run before any other method here. Roots are matched by exact name and
	/// others are ignored; a missing RootPlayer leaves playerManager null, so OnUILoaded would
	/// throw.
	/// </summary>
	public void InitGameManager(Loading loadingComponent)
	{
		Time.timeScale = speedGame;

		globalManager = GlobalManager.Instance;
		GameObject[] rootGo = GlobalManager.GetRootGoByPartNameScene("GameBase");
		foreach(GameObject go in rootGo)
		{
			if(go.name == "RootCamera")
			{
				cameraManager = gameObject.AddComponent<CameraManager>();
				cameraManager.RecoverCameraFromRoot(go, globalManager.isTowPlayerGame);
			}
			else if(go.name == "RootPlayer")
			{
				// Player one is the first child of RootPlayer and starts inactive; the two-player
				// clone is made from this object later.
				player = go.transform.GetChild(0).gameObject;
				playerManager = player.GetComponent<PlayerManager>();
				player.SetActive(false);
			}
			else if(go.name == "RootLevel")
			{
				levelGo = go;
				levelManager = gameObject.AddComponent<LevelManager>();
			}
			else if(go.name == "RootSound")
			{
				soundManager = go.GetComponent<SoundManager>();
			}
		}
		// ProcessGameEvent is handed over as the callback, which is how CmdGame commands reach
		// this class.
		gameEventManager = new GameEventManager(loadingComponent, ProcessGameEvent);
		// All further setup waits for OnUILoaded, which runs once the UI scene has loaded on top
		// of the current one.
		globalManager.LaunchLoadScene("UIGameScene", LoadSceneMode.Additive, OnUILoaded);
	}

	private void OnUILoaded()
	{
		// Player one is set up before InitPlayerTwo, because the clone is initialised from
		// playerManager; the global UI is passed on only after that.
		playerManager.InitManager(globalManager.GetSkinPlayer1());
		gameEventManager.SetPlayer1Manager(playerManager);
		// Player one gets a null mixer group, while player two is routed to the mixer group found
		// by "Player2".
		playerManager.SetSoundManager(null);
		InitPlayerTwo();
		gameEventManager.SetGlobalUI(playerManager.playerGlobalUI);
		gameEventManager.SetLevelManager(levelManager);
		gameEventManager.SetSoundManager(soundManager);
		OnLoadNewLevel();
	}
	
	private void InitPlayerTwo()
	{
		if(globalManager.isTowPlayerGame)
		{
			// The clone shares player one's parent, is forced active, and takes a "J2" suffix on
			// its name.
			player2 = Instantiate(player);
			player2.transform.SetParent(player.transform.parent);
			player2.SetActive(true);
			player2.name = player.name + "J2";
			player2.tag = "Player2";
			
			// GetComponentsInChildren includes the root transform, so the clone and every
			// descendant end up tagged Player2.
			Transform[] childTransform = player2.GetComponentsInChildren<Transform>();
			foreach(Transform child in childTransform)
			{
				child.tag = "Player2";
			}
			
			player2Manager = player2.GetComponent<PlayerManager>();
			player2Manager.InitializeSecondPlayer(playerManager, globalManager.GetSkinPlayer2());
			
			// Only the first match is used, so the master mixer must have a group matching
			// "Player2" or indexing throws.
			AudioMixerGroup[] mixer = soundManager.master.FindMatchingGroups("Player2");
			player2Manager.SetSoundManager(mixer[0]);
			gameEventManager.SetPlayer2Manager(player2Manager);
		}
		
	}
	
	private void OnLoadNewLevel()
	{
		// Shared by the first level and by OnLoadNextLevel after the level scene is destroyed;
		// generation continues in OnLevelDataLoaded.
		GlobalManager.Instance.LoadCurrentDataScene(OnLevelDataLoaded);
	}
	
	private void OnLevelDataLoaded()
	{
		levelManager.InitScene(levelGo);

		// Level music is always set; boss music is set only when the level returns a boss intro
		// clip.
		soundManager.SetLevelMusic(SoundManager.TypeMusic.Level,levelManager.GetIntroSound(), levelManager.GetLoopSound());
		AudioClip introSoundBoss = levelManager.GetIntroSoundBoss();
		if(introSoundBoss != null)
		{
			soundManager.SetLevelMusic(SoundManager.TypeMusic.Boss, introSoundBoss, levelManager.GetLoopSoundBoss());
		}
		// The event manager is initialised after the level data is in but before GenerateLevel
		// builds the level.
		gameEventManager.InitManagerAfterLevelDataLoading();
		
		levelManager.GenerateLevel();
		
		InitAfterGenerationLevel();
	}
	
	private void OnLoadNextLevel()
	{
		// Order is: advance the index, clear the level manager, destroy the level scene, then
		// reload data and generate again through OnLoadNewLevel.
		GlobalManager.Instance.currentLevelIndex++;
		
		levelManager.ClearLevelManager();
		
		GlobalManager.Instance.DestroyScene("Scene/LevelScene/", OnLoadNewLevel);
	}
	
	private void RestartGame()
	{
		GlobalManager.Instance.ResetGame();
		
	}
	
	/// <summary>
	/// Outside a boss fight the event manager is reset and the level rebuilt, then players are
	/// placed again; in a boss fight the level is kept and only the players are reset.
	/// </summary>
	public void RegenerateWorld()
	{
		if(currentGameState != GAME_STATE.IN_BOSS)
		{
			gameEventManager.Reset();
			levelManager.Regenerate();
			InitAfterGenerationLevel();
		}
		else
		{
			ResetWorldBossState();
		}
		
	}
	
	/// <summary>
	/// Keeps the generated level and puts both players back on floor startSpecialFloor - 1 instead
	/// of 1. For example, a startSpecialFloor of 6 gives 5.
	/// </summary>
	public void ResetWorldBossState()
	{
		// Runs first so that a paused game is unpaused and the time scale is restored before the
		// data is reset.
		ResetGameInWorldState();
		Level level = levelManager.GetLevel();
		GlobalPlayersSaveData data = globalManager.GetPlayerData();
		playerManager.playersGlobalData.ResetGlobalData();
		gameEventManager.ResetLevelAfterDeathInBoss();
		playerManager.InitializeDatas (data.player1Data, level.startSpecialFloor - 1);
		
		if(player2Manager != null)
		{
			player2Manager.InitializeDatas (data.player2Data, level.startSpecialFloor - 1);
		}
		
	}
	
	/// <summary>
	/// Players are placed before the elements are connected, and the state becomes IN_WORLD before
	/// LevelStarting is raised.
	/// </summary>
	private void InitAfterGenerationLevel()
	{	
		InitPlayersAfterGenerationLevel();
		
		gameEventManager.ConnectAllElement();	
		
		ResetGameInWorldState();
		gameEventManager.ProcessGameEvent(GameEvent.LevelStarting);
	}
	
	private void InitPlayersAfterGenerationLevel()
	{
		// player2Manager is null in a single-player game, and that null is passed on here.
		playerManager.CreateGlobaleData(playerManager, player2Manager);
		
		playerManager.SetIfIsTutorialNotUndisplay(GlobalManager.Instance.IsTutorial());
		
		SetPlayer();		
		
		gameEventManager.InitSellerRoom();
		
		// In a two-player game the split screen is turned on and the main camera's mask is
		// removed. The tutorial camera setup runs only in single player, because of the else-if.
		if(GlobalManager.Instance.isTowPlayerGame)
		{
			cameraManager.SetSplitScreenCameras(true);
			cameraManager.SetTwoPlayerProperties();
			cameraManager.RemoveMaskToCamera("Main_Camera_Character");
			SetPlayer2();
			player2Manager.SetIfIsTutorialNotUndisplay(GlobalManager.Instance.IsTutorial());
		}
		else if(globalManager.IsTutorial())
		{
			cameraManager.SetTutorialPlayerProperties();
		}
		
		// Reapplies the stored option values (power-up tips, chrono display, key mapping) after
		// each generation.
		gameEventManager.ApplyEnablePopUpPowerUpTips(gameEventManager.GetValueEnablePopUpPowerUpTips());
		gameEventManager.ApplyEnableShowChrono(gameEventManager.GetValueShowChrono());
		gameEventManager.ApplyMappedKey();
		
		cameraManager.CalculateDistanceToDisplay();
		cameraManager.EnableBackgroundParallax("Main_Camera_Character", true);
		// The second parallax camera is enabled only when a player-two clone exists.
		if(player2 != null)
			cameraManager.EnableBackgroundParallax("Main_Camera_Character_J2", true);
	}
	
	/// <summary>
	/// Sets the camera limits and background, then puts player one at entrance 1 and snaps the
	/// camera there. It initialises global data (difficulty, floor counts, challenge rooms) before
	/// per-player data, starting on floor 1.
	/// </summary>
	public void SetPlayer()
	{
		if(player != null)
		{
			cameraManager.SetTopRightCorner(levelManager.GetLevel().GetLevelTopRightCorner());
			cameraManager.InitCameraOnCharacter(playerManager, "Main_Camera_Character", levelManager.GetBackground());
			
			GameObject entrance = levelManager.GetLevel().GetEntrance(1);
			playerManager.PlacePlayerToStartPosition(entrance.transform.position);
			cameraManager.ResetCameraPosition("Main_Camera_Character", entrance.transform.position, true, true);
			
			GlobalPlayersSaveData data = globalManager.GetPlayerData();
			playerManager.InitializeGlobalDatas(GlobalManager.Instance.GetCurrentDifficulty(), levelManager.GetLevel().GetNbrFloorsInLevel(), levelManager.GetLevel().endGeneratedFloor, 
				levelManager.GetLevel().GetNbrStartChallengeRoom(), true);
			playerManager.InitializeDatas(data.player1Data, 1);
		}
	}
	
	public void SetPlayer2()
	{
		if(player2 != null)
		{	
			// Unlike SetPlayer, this does not set the top-right corner. It puts the second
			// camera's parallax on the UIPlayer2 layer.
			cameraManager.InitCameraOnCharacter(player2Manager, "Main_Camera_Character_J2", levelManager.GetBackground());
			cameraManager.SetLayerParallaxBackGround("Main_Camera_Character_J2", "UIPlayer2");
			
			GameObject entrance = levelManager.GetLevel().GetEntrance(1);
			player2Manager.PlacePlayerToStartPosition(entrance.transform.position);
			cameraManager.ResetCameraPosition("Main_Camera_Character_J2", entrance.transform.position, true, true);
			
			GlobalPlayersSaveData data = globalManager.GetPlayerData();
			player2Manager.InitializeDatas(data.player2Data, 1);
		}
	}

	/// <summary>
	/// Arguments are positional and untyped, so each cast must match what the sender boxed or it
	/// throws. Commands with no case here have no effect.
	/// </summary>
	public void ProcessGameEvent(CmdGame gameCmd, params object[] args)
	{
		switch(gameCmd)
		{
			case CmdGame.RegenerateCurrentLevel:
				RegenerateWorld();
				break;
			case CmdGame.SwitchPlaceByDoor:
				// Expects: target object, camera offset, camera-follow flag, state as int,
				// split-screen flag, and whether player one crossed the door.
				CmdSwitchPlaceByDoor((GameObject)(args[0]), (Vector3)(args[1]), (bool)(args[2]), (GAME_STATE)((int)args[3]), (bool)(args[4]), (bool)(args[5]));
				break;
			case CmdGame.PauseMenu:
				CmdPauseMenu();
				break;
			case CmdGame.NextLevel:
				OnLoadNextLevel();
				break;
			case CmdGame.RestartGame:
				RestartGame();
				break;
			case CmdGame.UpdateDisplay:
				ProcessUpdateDisplay(args);
				break;
			case CmdGame.EndGame:
				ProcessEndGame(args);
				break;
			case CmdGame.SetShakeCamera:
				// Expects an enable flag, then a float value.
				cameraManager.EnableShake((bool)(args[0]), (float)(args[1]));
				break;
		}
			
	}
	
	/// <summary>
	/// Unpauses both players only when the state was PAUSE, then forces IN_WORLD, hides the
	/// game-over display and restores the time scale.
	/// </summary>
	private void ResetGameInWorldState()
	{
		
		if(currentGameState == GAME_STATE.PAUSE)
		{
			playerManager.CmdPlayerPause(false, player2Manager != null, false, true);
			if(player2Manager != null)
			{
				player2Manager.CmdPlayerPause(false, player2Manager != null, false, true);
			}
		}
		
		currentGameState = GAME_STATE.IN_WORLD;
		playerManager.playerGlobalUI.EnableGameOver(false, false);
		Time.timeScale = speedGame;
	}
	
	/// <summary>
	/// Toggles pause. drawAll is false when pausing from the seller, challenge or boss rooms. The
	/// third flag is true only for player one with currentLife above 1, and player two always gets
	/// false.
	/// </summary>
	private void CmdPauseMenu()
	{
		if(currentGameState != GAME_STATE.PAUSE)
		{
			previousGameState = currentGameState;
			currentGameState = GAME_STATE.PAUSE;
			bool drawAll = !(previousGameState == GAME_STATE.IN_SELLER || previousGameState == GAME_STATE.IN_CHALLENGE || previousGameState == GAME_STATE.IN_BOSS);
			playerManager.CmdPlayerPause(true, player2Manager != null, playerManager.playersGlobalData.currentLife > 1, drawAll);
			if(player2Manager != null)
			{
				player2Manager.CmdPlayerPause(true, player2Manager != null, false, true);
			}
			Time.timeScale = 0f;
		}
		else
		{
			// Restores the state saved on pausing; ProcessUIAfterWorlChange then shows the left
			// sliders again in the world when there are two players.
			currentGameState = previousGameState;
			playerManager.CmdPlayerPause(false, player2Manager != null, false, true);
			if(player2Manager != null)
			{
				player2Manager.CmdPlayerPause(false, player2Manager != null, false, true);
			}
			Time.timeScale = speedGame;
			
			ProcessUIAfterWorlChange();
		}
	}
	
	/// <summary>
	/// Both players are moved to the same target, then each destination state sets up parallax,
	/// masks and sliders for the cameras before raising its arrival event.
	/// </summary>
	private void CmdSwitchPlaceByDoor(GameObject placeToGo, Vector3 offsetPositionCamera, bool cameraFollowPlayer, GAME_STATE gameState, 
	                                  bool splitScreen, bool isPlayerOneCrossDoor)
	{
		playerManager.PlacePlayerToStartPosition(placeToGo.transform.position);
		if(player2 != null)
		{
			player2Manager.PlacePlayerToStartPosition(placeToGo.transform.position);
		}
		
		GAME_STATE previousGameState = currentGameState;
		currentGameState = gameState;
		
		switch(gameState)
		{
			case GAME_STATE.IN_WORLD:
				cameraManager.EnableBackgroundParallax("Main_Camera_Character", true);
				// False when coming back from the seller or challenge rooms, true when coming from
				// any other state, such as the boss room.
				bool isInMenu = !(previousGameState == GAME_STATE.IN_SELLER || previousGameState == GAME_STATE.IN_CHALLENGE);
				cameraManager.ResetCameraPosition("Main_Camera_Character", placeToGo.transform.position, false, isInMenu);
				if(player2 != null)
				{
					cameraManager.EnableBackgroundParallax("Main_Camera_Character_J2", true);
					playerManager.playerGlobalUI.SwitchUILeftSliders(true);
					// The mask is removed on the way back to the world and added on entering the
					// other rooms; the parallax value is copied only for the seller and challenge
					// rooms.
					cameraManager.RemoveMaskToCamera("Main_Camera_Character");
					cameraManager.ResetCameraPosition("Main_Camera_Character_J2", placeToGo.transform.position, false, isInMenu);
				}
				gameEventManager.ProcessGameEvent(GameEvent.ArriveToLevel);
				break;
			case GAME_STATE.IN_SELLER:
				cameraManager.EnableBackgroundParallax("Main_Camera_Character", false);
				cameraManager.ResetCameraPosition("Main_Camera_Character", placeToGo.transform.position, false, false);
				if(player2 != null)
				{
					cameraManager.EnableBackgroundParallax("Main_Camera_Character_J2", false);
					cameraManager.ResetCameraPosition("Main_Camera_Character_J2", placeToGo.transform.position, false, false);
					playerManager.playerGlobalUI.SwitchUILeftSliders(false);
					cameraManager.AddMaskToCamera("Main_Camera_Character");
					cameraManager.CopyParallaxBackroundValue(isPlayerOneCrossDoor);
				}
				gameEventManager.ProcessGameEvent(GameEvent.ArriveToSeller);
				break;
			case GAME_STATE.IN_CHALLENGE:
				cameraManager.ResetCameraPosition("Main_Camera_Character", placeToGo.transform.position, false, false);
				if(player2 != null)
				{
					cameraManager.ResetCameraPosition("Main_Camera_Character_J2", placeToGo.transform.position, false, false);	
					playerManager.playerGlobalUI.SwitchUILeftSliders(false);
					cameraManager.AddMaskToCamera("Main_Camera_Character");
					cameraManager.CopyParallaxBackroundValue(isPlayerOneCrossDoor);
				}
				gameEventManager.ProcessGameEvent(GameEvent.ArriveToChallengeRoom);
				break;
			case GAME_STATE.IN_BOSS:
				cameraManager.ResetCameraPosition("Main_Camera_Character", placeToGo.transform.position, false, false);
				if(player2 != null)
				{
					cameraManager.ResetCameraPosition("Main_Camera_Character_J2", placeToGo.transform.position, false, false);
					playerManager.playerGlobalUI.SwitchUILeftSliders(false);
					cameraManager.AddMaskToCamera("Main_Camera_Character");
				}
				gameEventManager.ProcessGameEvent(GameEvent.ArriveToBoss);
				break;
		}

		// The offset is applied only to player one's camera, after its reset, on x and y only. For
		// example, (10,5,-10) plus (2,-1,0) gives (12,4,-10).
		CameraController camCtr = cameraManager.GetCameraByName("Main_Camera_Character");
		Vector3 pos = camCtr.transform.position;
		pos.x += offsetPositionCamera.x;
		pos.y += offsetPositionCamera.y;
		camCtr.transform.position = pos;
		
		// The split-screen choice from the door applies only in a two-player game.
		if(player2 != null)
			cameraManager.SetSplitScreenCameras(splitScreen);

	}	
	
	private void ProcessUIAfterWorlChange()
	{
		
		switch(currentGameState)
		{
			case GAME_STATE.IN_WORLD:
				if(player2 != null)
				{
					playerManager.playerGlobalUI.SwitchUILeftSliders(true);
				}
				break;
			case GAME_STATE.IN_CHALLENGE:
				break;
			case GAME_STATE.IN_SELLER:
				break;
			case GAME_STATE.IN_BOSS:
				break;
		}
	}
	
	/// <summary>
	/// Expects the event as an int, then the floor indices of player one and player two. The camera
	/// limits change only on SwitchToLevel or SwitchToRoomBeforeBoss.
	/// </summary>
	private void ProcessUpdateDisplay(params object[] args)
	{
		GameEvent gameEvent = (GameEvent)((int)args[0]);
		Level level = levelManager.GetLevel();
		int indexFloorPlayer1 = (int)args[1];
		int indexFloorPlayer2 = (int)args[2];
		level.UpdateFloorDisplay(gameEvent, indexFloorPlayer1, indexFloorPlayer2);
		if(gameEvent == GameEvent.SwitchToLevel || gameEvent == GameEvent.SwitchToRoomBeforeBoss)
		{
			Vector2 limitX = level.GetLimitsXFloorInGrid(indexFloorPlayer1);
			int index = level.GetYFloorPositionInGrid(indexFloorPlayer1);
			cameraManager.SetCurrentLimitsCamera("Main_Camera_Character", index, limitX);
			
			if(player2 != null)
			{
				index = level.GetYFloorPositionInGrid(indexFloorPlayer2);
				limitX = level.GetLimitsXFloorInGrid(indexFloorPlayer2);
				cameraManager.SetCurrentLimitsCamera("Main_Camera_Character_J2", index, limitX);
			}
		}
	}
	
	private void ProcessEndGame(params object[] args)
	{
		// Filled through ref by SaveDataWhenLevelEnded. It is saved, global data is marked Win and
		// achievements are processed (null for a missing player two) before the end screen is
		// launched.
		List<int> levelNameEndAPlayed = new List<int>();
		List<UnlockEvent> unlockEvents = globalManager.SaveDataWhenLevelEnded(
			gameEventManager.IsFindedAllMysteryObject(), 
			gameEventManager.IsFindedAllBonusObject(),
			ref levelNameEndAPlayed);
		playerManager.playersGlobalData.SaveGlobalData(SaveState.Win);
		globalManager.ProcessSteamSucces(playerManager.playerData, player2Manager != null ? player2Manager.playerData : null);
		currentGameState = GAME_STATE.END_MENU;
		
		gameEventManager.ProcessGameEvent(GameEvent.LaunchEndScreen, unlockEvents, levelNameEndAPlayed);
	}
	
	/// <summary>
	/// The field starts at GENERATE, the first enum value, so nothing in the switch runs until
	/// ResetGameInWorldState sets IN_WORLD.
	/// </summary>
	void Update () 
	{
		switch(currentGameState)
		{
			case GAME_STATE.IN_WORLD:
				if(player != null)
				{
					cameraManager.UpdateCameraPosition("Main_Camera_Character");
					
					if(gameEventManager.ThereIsIndicatorAvailable(true))
					{
						cameraManager.UpdatecameraIndicator("Main_Camera_Character", gameEventManager.GetCurrentIndicatorAvailable(true));
					}
				}
				if(player2 != null)
				{
					cameraManager.UpdateCameraPosition("Main_Camera_Character_J2");
					
					if(gameEventManager.ThereIsIndicatorAvailable(false))
					{
						cameraManager.UpdatecameraIndicator("Main_Camera_Character_J2", gameEventManager.GetCurrentIndicatorAvailable(false));
					}
				}
				break;
			// In a boss fight only the shake is updated; the cameras are not moved by
			// UpdateCameraPosition.
			case GAME_STATE.IN_BOSS:
				if(player != null)
				{
					cameraManager.UpdateShake();
				}
				break;
		}
		
		// Runs in every state, paused included, since Update is still called when the time scale
		// is 0; the null check covers frames before InitGameManager.
		if(gameEventManager != null)
		{
			gameEventManager.UpdateChrono(globalManager.GetTime());
		}
	}
}
