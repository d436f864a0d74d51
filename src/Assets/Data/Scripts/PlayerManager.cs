/*
 * Coordinates one player character by routing input, physics, attack and animation callbacks
 * through UpdateState, which receives a CmdPlayer plus loosely typed arguments and calls a
 * matching private handler. The handlers share the public bool flags declared below, such as
 * jumpState, isEndAttack and canPlay. Those flags decide which animation plays, whether a command
 * may act, and when an action counts as finished, usually on an animation-end event. Outcomes that
 * concern the wider game go out through the OnGameEvent delegate. The code depends on call order:
 * InitManager (or InitializeSecondPlayer, which calls it) must run before SetGameEvent,
 * SetSoundManager, CreateGlobaleData and InitializeDatas, because those dereference the components
 * InitManager fetches. Play starts only when SetCanPlayerInteract(true) runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// The four listed components are fetched in InitManager with GetComponent and used without null
/// checks, so this attribute is what guarantees they exist on the same GameObject.
/// </summary>
[RequireComponent(typeof(PlayerPhysics), typeof(PlayerAttack), typeof(PlayerController), typeof(PlayerView))]
public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Spine track indexes passed to playerView animation calls. Concentration, loop and idle
	/// overlays for plant and the attack charge run on these higher tracks, while body movement
	/// uses track 0, so the overlays can play on top of movement.
	/// </summary>
	public const int TRACK_PLANT = 6;
	public const int TRACK_PLANT_TECHNO = 8;
	public const int TRACK_PWA = 7; //Tracé 7 utilisé pour le track de l'animation de la Power Attaque;

	public bool facingRight = true;            // For determining which way the player is currently facing.

	/// <summary>
	/// powerJump and jump are set true by the power-jump and jump handlers and are never set false
	/// in this class.
	/// </summary>
	public bool powerJump = false;	
	public bool jump = false;	
	/// <summary>
	/// Recomputed on every JumpDetect command: true only while airborne, not holding down, not
	/// already jumping, and physics reports a jump may still be considered.
	/// </summary>
	public bool waitjump = false;

	/// <summary>
	/// grounded is never assigned in this class but gates jumping, running, crouching, the choice
	/// between air and ground attacks, and glide ending in UpdateCan.
	/// </summary>
	public bool grounded = false;			// Whether or not the player is grounded.
	public bool grounded1 = false;			// Whether or not the player is grounded.
	public bool grounded2 = false;			// Whether or not the player is grounded.
	/// <summary>
	/// Consumed once by CmdPlayerGrounded, which clears it after forcing the ground animation.
	/// </summary>
	public bool haveToForceGroundedAnimation = false; // Boolean true when we want to force animation without le canDO grounded

	public bool fly = false;
	/// <summary>
	/// isEndAttack, isEndPwPlant and isEndAttackCrouch are true when no attack, plant or crouched
	/// attack animation is running. Starting one sets its flag false, and animation-end events,
	/// jumps, hurt recovery or resets set it back. While any of them is false, the grounded and
	/// fall animations are not applied.
	/// </summary>
	public bool isEndAttack = true;
	public bool isEndPwPlant = true;
	public bool isEndAttackCrouch = true;
	public bool goDown = false;
	public bool isCrouched = false;
	/// <summary>
	/// Set in UpdateCan when the vertical axis is below -0.3. In the air it turns an attack into
	/// the downward CreateAttackFly variant.
	/// </summary>
	public bool isHitFlyBottom = false;
	public bool jumpState = false;
	public bool jumpStateInRun = false;
	public bool powerJumpState = false;
	/// <summary>
	/// Set by a released power jump and cleared at level start. CmdPlayerHurtSecretSquare uses it
	/// to choose between making a secret square fall and merely hurting it.
	/// </summary>
	public bool lastJumpIsPowerJump = false;
	public bool canFly = true;
	/// <summary>
	/// False for the invincibility window. UpdateCan advances
	/// playerData.currentTimeElapsedBeforeCanBeHurted and calls ResetCanBeHurt once the timer
	/// reaches playerData.timeInvincible.
	/// </summary>
	public bool canBeHurted = true;
	public bool runState = false;
	public bool isRunning = false;

	/// <summary>
	/// True when the power-jump button was released before any concentration step, so the jump
	/// fires at full level. Cleared by ResetPowerJumpAllConcentrate on fall or glide, which is also
	/// when the UI slots are re-enabled for that case.
	/// </summary>
	private bool isAllConcentratePowerJump = false; //GERE LA DIFFERENCE SI ON VEUT MONTER PLUS HAUT QUE LES PORTAILS OU PAS

	public bool buttonPowerJumpIsPressed = false;
	/// <summary>
	/// Each jump-concentration animation event raises this by one. It is zeroed on each button
	/// press and after each release.
	/// </summary>
	public int concentrationPowerJumpLevel = 0;
	private bool isAllConcentratePowerPlant = false; //GERE LA DIFFERENCE SI ON VEUT MONTER PLUS HAUT QUE LES PORTAILS OU PAS

	public bool buttonPowerPlantIsPressed = false;
	public int concentrationPowerPlantLevel = 0;

	public bool buttonAttackIsPressed = false;
	/// <summary>
	/// Each attack-concentration event raises this by one. CmdPlayerAttackUp caps it at 5 before
	/// firing.
	/// </summary>
	public int concentrationPowerAttackLevel = 0;
	
	/// <summary>
	/// canPowerJump, canDrop and canDown are recomputed from the vertical axis on every UpdateCan
	/// tick. canDownPhysics is not written here and decides whether a grounded jump with down held
	/// becomes a drop-through.
	/// </summary>
	public bool canPowerJump = false;
	public bool canDig = false;
	public bool canDrop = false;
	public bool canDown = false;
	public bool canDownPhysics = false;
	public bool currentIsDie = false;
	/// <summary>
	/// Gate for every command in UpdateState except Update_CandDoState and EndRebirth. In this
	/// class it becomes true only through SetCanPlayerInteract; SetStatePlayer_Start and
	/// CmdPlayerDie set it false.
	/// </summary>
	public bool canPlay = false;
	/// <summary>
	/// Set when an interactable that accepts interaction is entered. OnInputInteract commands are
	/// ignored while this is false.
	/// </summary>
	public bool canUseExitDoor = false;

	public bool canInventoryPowerUp = false; //nouveau fonctionnement du powerUp, compliqué, sert a activé la fonction d'inventaire
	private bool isPlayerOne = true;
	/// <summary>
	/// Stores the raw skin string passed to SetSkin, for example "Bob2", while characterType keeps
	/// only the character family.
	/// </summary>
	private string skinName = Character.Bob.ToString();

	/// <summary>
	/// Only SetCanDisplayPowerUpTips writes this. Entering a power-up loot zone shows its tip only
	/// while this is true and the tutorial lock is off.
	/// </summary>
	bool canDisplayPowerUpTips = true; //Si c'est le 1er PowerUp de type pickable ou le premier PowerUp de type vendeur;

	public bool flyingInputPressed = false;

	#region PROPRIETES
	private PlayerController playerController;
	private PlayerPhysics playerPhysics;
	private PlayerAttack playerAttack;
	public OnGameEvent OnGameEvent;
	public PlayerView playerView;
	public PlayerPowerUp playerPowerUp;
	public PlayersGlobalData playersGlobalData;
	public PlayerGlobalUI playerGlobalUI;
	public PlayerUI playerUI;
	public PlayerData playerData;
	private PlayerSound playerSound;

	/// <summary>
	/// Slot whose power-up button is currently held, or -1 when none is armed. It ties the Down,
	/// Press and Up power-up commands to the same slot.
	/// </summary>
	private int indexPowerUp = -1; //Si != -1 alors on peut re-x 
	/// <summary>
	/// Hold timing for power-up slots. Releasing at or below 0.2 s uses the power-up. Crossing 0.2
	/// s starts the discard feedback once. Reaching 1.0 s discards it. For example, a hold of 0.5 s
	/// shows the discard feedback, and releasing then neither uses nor discards the power-up.
	/// </summary>
	private float TIME_MAX_TO_REMOVE = 1.0f;
	private float TIME_MAX_TO_USE = 0.2f;
	private float currentTimetOrRemove = 0.0f;

	/// <summary>
	/// Its tag selects what CmdPlayerInteractElement does. Entering an interactable sets it, and
	/// ResetCandInteractWithDoor clears it unless called with false.
	/// </summary>
	GameObject CurrentInteractObject = null; 	//Interaction actuelle du perso (sert a savoir si l'on peut rentrer dans une porte, ramasser une potion, etc... 
	private Character characterType;
	/// <summary>
	/// When true, leaving a power-up loot zone does not hide the tutorial view, and entering one
	/// does not show the power-up tip.
	/// </summary>
	private  bool ifIsTutorialNotUndisplay = false;
	/// <summary>
	/// Holds the platforms spawned by the last plant, as handed over by SetPowerPlantCreated.
	/// DestroyPlatformsPlant empties it.
	/// </summary>
	private List<GameObject> powerPlantPlatform = new List<GameObject>();  //Plateform qui seront crée par la powerPlant;

	/// <summary>
	/// Last horizontal axis value. Crouching is allowed only while its magnitude is at most 0.4.
	/// </summary>
	public float xaxisval;
	/// <summary>
	/// False from the start of the hurt animation until EndHurtEvent. While false, the
	/// invincibility timer does not advance and ground, run and fall animations are suppressed.
	/// </summary>
	public bool isEndHurt = true;
	#endregion

	#region Publics Methodes
	/// <summary>
	/// Projectile from the last plant release. CmdPowerPlantCreated sets it to null once it has
	/// turned into platforms; otherwise DestroyPowerPlantGo destroys it.
	/// </summary>
	private GameObject powerPlantProjectile = null;

	/// <summary>
	/// Fetches and wires the sibling components in dependency order: controller, physics, attack,
	/// view, then skin, UI, data and power-ups, with PlayerPowerUp last because its init takes all
	/// the others. isPlayerOne is still true for the first player. InitializeSecondPlayer clears it
	/// before calling this, so the second player skips the debug component and UI creation and
	/// keeps the PlayerUI it already built.
	/// </summary>
	public void InitManager(string skin)
	{
		//Ajouter pour l'initialiser les scripts necessaires
		//Debug PLAYER
		if(isPlayerOne)
		{
			                                                                                                              ((PlayerDebug)gameObject.AddComponent(typeof(PlayerDebug))).enabled = true;
		}

		playerController = GetComponent<PlayerController>();
		// CmdPlayerHurted sets this delegate to null during the hurt animation, and EndHurtEvent
		// subscribes UpdateState again.
		playerController.OnUpdateState += UpdateState;
		if(!isPlayerOne)
		{
			playerController.isPlayer2 = true;
		}
		playerController.Init();

		playerPhysics = GetComponent<PlayerPhysics>();
		playerPhysics.SetPlayerManager(this);
		playerPhysics.OnUpdateState += UpdateState;

		playerAttack = GetComponent<PlayerAttack>();
		playerAttack.InitPlayerAttack();
		playerAttack.ConnectEventAttack(UpdateState);

		playerView = GetComponent<PlayerView>();
		playerView.InitPlayerView();
		playerView.ConnectEventView(UpdateState);


		// Must follow the playerPhysics and playerView assignments above, because SetSkin writes
		// speed caps to physics and the skin to the view.
		SetSkin(skin);

		if(isPlayerOne)
		{
			playerGlobalUI = GetComponent<PlayerGlobalUI>();
			playerGlobalUI.InitPlayerUI();
			playerUI = ((PlayerUI)gameObject.AddComponent(typeof(PlayerUI)));
			playerUI.InitUIFromGlobalRoot(playerGlobalUI.GetUIRoot(), skin);
		}
		// PlayerData receives playerUI, which for the second player is the clone created in
		// InitializeSecondPlayer and for the first is the one created just above.
		playerData = ((PlayerData)gameObject.AddComponent(typeof(PlayerData)));
		playerData.SetPlayerUI(playerUI);
		playerData.SetPlayerAttack(playerAttack, playerView);

		// PlayerPowerUp is not in RequireComponent, so it has to be present on the GameObject
		// already.
		playerPowerUp = (PlayerPowerUp)GetComponent(typeof(PlayerPowerUp));
		playerPowerUp.InitPlayerPowerUp(playerData, playerUI, playerAttack, playerView, playerPhysics, this);

	}
	/// <summary>
	/// Maps a skin string to physics tuning and a Character. For example, "Lola2" gives fall cap
	/// -10, horizontal cap 2, run-jump cap 4, a glide time of 1.0 and Character.Lola. Any
	/// unrecognised string gets the same numbers as Bob but Character.Tank. ResetMaxVelocity is
	/// called after the caps are written.
	/// </summary>
	public void SetSkin(string skin)
	{
		if (skin == "Bob" || skin == "Bob2")
		{
			playerPhysics.veryMaxSpeedFall = -6.0f;
			playerPhysics.MAX_SPEED_HORI = 3.0f;
			playerPhysics.MAX_SPEED_JUMP_IN_RUN_HORI = 5.0f;
			characterType = Character.Bob;
		}
		else if (skin == "Lola" || skin == "Lola2")
		{
			playerPhysics.veryMaxSpeedFall = -10.0f;
			playerPhysics.MAX_SPEED_HORI = 2.0f;
			playerPhysics.MAX_SPEED_JUMP_IN_RUN_HORI = 4.0f;
			playerPhysics.SetTimeCanGlide(1.0f);
			characterType = Character.Lola;

		}
		else if (skin == "Ralph" || skin == "Ralph2")
		{
			playerPhysics.veryMaxSpeedFall = -4.0f;
			playerPhysics.MAX_SPEED_HORI = 3.5f;
			playerPhysics.MAX_SPEED_JUMP_IN_RUN_HORI = 6.0f;
			characterType = Character.Ralph;
		}
		else
		{
			playerPhysics.veryMaxSpeedFall = -6.0f;
			playerPhysics.MAX_SPEED_HORI = 3.0f;
			playerPhysics.MAX_SPEED_JUMP_IN_RUN_HORI = 5.0f;
			characterType = Character.Tank;
		}
		playerPhysics.ResetMaxVelocity();
		playerView.SetSkinPlayer(skin);
		skinName = skin;
	}
	public string GetSkin()
	{
		return skinName;
	}
	public Character GetSkinType()
	{
		return characterType;
	}
	public bool IsPlayerOne()
	{
		return isPlayerOne;
	}
	public PlayerController GetPlayerController()
	{
		return playerController;
	}
	/// <summary>
	/// Requires InitManager first, since it dereferences playerController and playerPowerUp. Hands
	/// the same delegate to both so all three raise game events through one handler.
	/// </summary>
	public void SetGameEvent(OnGameEvent processGameEvent)
	{
		OnGameEvent = processGameEvent;
		playerController.OnGameEvent = OnGameEvent;
		playerPowerUp.SetGameEvent(OnGameEvent);
	}
	/// <summary>
	/// Adds a new PlayerSound on each call. The mixer group is applied only for the second player,
	/// and the pitch comes from characterType, so SetSkin must already have run. Until this is
	/// called, CmdPlayerPlaySound only logs an error.
	/// </summary>
	public void SetSoundManager(UnityEngine.Audio.AudioMixerGroup mixerGroup = null)
	{
		playerSound = ((PlayerSound)gameObject.AddComponent(typeof(PlayerSound)));
		playerSound.InitPlayerSound(isPlayerOne);
		if(!isPlayerOne)
		{
			playerSound.SetMaster(mixerGroup);
		}
		playerSound.SetPitchValue(GetPitchValue(characterType));
	}
	/// <summary>
	/// Same string mapping as SetSkin, without touching physics or view; unknown strings yield
	/// Tank.
	/// </summary>
	static public Character GetCharaTypeFromString(string skin)
	{
		if (skin == "Bob" || skin == "Bob2")
		{
			return Character.Bob;
		}
		else if (skin == "Lola" || skin == "Lola2")
		{
			return Character.Lola;
		}
		else if (skin == "Ralph" || skin == "Ralph2")
		{
			return Character.Ralph;
		}
		else
		{
			return Character.Tank;
		}
	}
	/// <summary>
	/// Bob has no case and gets the default 1.0 pitch.
	/// </summary>
	static public float GetPitchValue(Character chara)
	{
		switch (chara)
		{
			case Character.Lola:
				return 1.2f;
			case Character.Ralph:
				return 1.4f;
			case Character.Tank:
				return 0.6f;
			default:
				return 1.0f;
		}
	}
	/// <summary>
	/// Turns this object into player two. isPlayerOne is cleared first so InitManager skips the
	/// debug and UI creation. The per-player components are destroyed, player one's global UI is
	/// shared and switched to two-player mode, and player one's UI root is cloned under it with a
	/// "J2" suffix. Both UIs are then set to split-screen width before InitManager and the layer
	/// change run.
	/// </summary>
	public void InitializeSecondPlayer(PlayerManager player1, string skin)
	{
		isPlayerOne = false;
		Destroy(GetComponent<PlayerGlobalUI>());
		Destroy(GetComponent<PlayerUI>());
		Destroy(GetComponent<PlayerDebug>());
		Destroy(GetComponent<PlayerData>());
		playerGlobalUI = player1.playerGlobalUI;
		playerGlobalUI.SwitchUI(true);

		//Duplique la précédente 
		GameObject go = Instantiate(player1.playerUI.GetUIRoot());
		go.name += "J2";
		go.transform.SetParent(playerGlobalUI.GetUIRoot().transform, false);
		go.transform.SetSiblingIndex(player1.playerUI.transform.GetSiblingIndex()+1);
		playerUI = (PlayerUI)gameObject.AddComponent(typeof(PlayerUI));
		playerUI.InitUIFromRoot(go,skin,isPlayerOne);
		playerUI.SetWidthUIForSplitScreen(true);
		player1.playerUI.SetWidthUIForSplitScreen(false);

		InitManager(skin);
		// Must follow InitManager, because it uses playerPhysics, playerView and playerPowerUp.
		SetLayerPlayer2();

	}
	void SetLayerPlayer2()
	{
		playerPhysics.SetLayer("Player2");
		playerView.SetLayer("Player2");
		playerPowerUp.SetLayer();
	}
	/// <summary>
	/// Creates one PlayersGlobalData shared by both players and linked to the global UI. The
	/// instance this is called on and refPlayer2 get the field set directly, while refPlayer1
	/// receives it only through its PlayerData. A null refPlayer2 means a single-player run.
	/// </summary>
	public void CreateGlobaleData(PlayerManager refPlayer1, PlayerManager refPlayer2)
	{
		playersGlobalData = new PlayersGlobalData();
		playersGlobalData.SetPlayerUI(playerGlobalUI);
		refPlayer1.playerData.SetGlobalData(playersGlobalData);
		if (refPlayer2 != null)
		{
			refPlayer2.playersGlobalData = playersGlobalData;
			refPlayer2.playerData.SetGlobalData(playersGlobalData);
		}
		playersGlobalData.SetGlobalRef(refPlayer1, refPlayer2);
	}
	public void InitializeGlobalDatas( DifficultyMode difficulty, int nbrFloors, int nbrBonus, int nbrChallengeRoom, bool resetSpecialObject = true)
	{
		playersGlobalData.InitializeGlobalDatas(difficulty, nbrFloors, nbrBonus, nbrChallengeRoom, resetSpecialObject);
	}
	/// <summary>
	/// Applies a per-character minimum energy before resetting PlayerData. Lola gets 4, Ralph 2,
	/// all others 3. For example, Ralph saved with 1 energy starts with 2, and Lola saved with 5
	/// keeps 5. Saved power-ups are then re-granted, and the start state leaves canPlay and input
	/// off until SetCanPlayerInteract(true).
	/// </summary>
	public void InitializeDatas(PlayerSaveData playerSaveData, int startFloor = 1)
	{

		int slotEnergy = playerSaveData.nbrSlotEnergy;
		int energy = playerSaveData.nbrEnergy;
		switch (characterType)
		{
			case Character.Lola:
				if (energy < 4)
				{
					energy = 4;					
				}
				playerData.currentBaseEnergy = 4;

				break;
			case Character.Ralph:
				if (energy < 2)
				{
					energy = 2;					
				}
				playerData.currentBaseEnergy = 2;
				break;
			default:
				if (energy < 3)
				{
					energy = 3;					
				}
				playerData.currentBaseEnergy = 3;
				break;
		}
		playerData.Reset(slotEnergy, energy, startFloor);
		//INIT Powers;
		RestorePowerUp(playerSaveData);
		// End powers;	
		SetStatePlayer_Start();
		playerView.Reset();
		playerPhysics.Reset();
		playerGlobalUI.StopTimerUI();
	}
	/// <summary>
	/// Empties all three power-up slots, 0 to 2, removing each effect without dropping loot and
	/// clearing its UI icon.
	/// </summary>
	public void CleanPowerUp()
	{
		//Clean PowerUp;
		playerPowerUp.RemoveEffectWithoutCreateLoot(0);
		playerUI.RemovePowerUp(0);

		playerPowerUp.RemoveEffectWithoutCreateLoot(1);
		playerUI.RemovePowerUp(1);

		playerPowerUp.RemoveEffectWithoutCreateLoot(2);
		playerUI.RemovePowerUp(2);
	}
	public PlayerAttack GetPlayerAttack()
	{
		return playerAttack;
	}
	#endregion

	#region Privates Methodes
	/// <summary>
	/// Re-grants saved power-ups in slot order 1, 2, 3 with their saved levels, skipping slots
	/// whose type is NONE.
	/// </summary>
	void RestorePowerUp(PlayerSaveData playerSaveData)
	{
		if(playerSaveData.powerSlot1.type != TypePowerUp.NONE)
		{
			playerPowerUp.PowerUpTaked(playerSaveData.powerSlot1.type, playerSaveData.powerSlot1.level);
		}
		if(playerSaveData.powerSlot2.type != TypePowerUp.NONE)
		{
			playerPowerUp.PowerUpTaked(playerSaveData.powerSlot2.type, playerSaveData.powerSlot2.level);
		}
		if(playerSaveData.powerSlot3.type != TypePowerUp.NONE)
		{
			playerPowerUp.PowerUpTaked(playerSaveData.powerSlot3.type, playerSaveData.powerSlot3.level);
		}

	}
	#region UpdateState
	/// <summary>
	/// Single entry point for every component callback. The args are positional and cast directly,
	/// so a command sent with too few arguments or a differently boxed type (for example a double
	/// where float is unboxed) throws. Update_CandDoState expects horizontal float, vertical float,
	/// flying bool, run bool.
	/// </summary>
	public void UpdateState(CmdPlayer cmdPlayer, params object[] args)
	{
		switch(cmdPlayer)
		{
			case CmdPlayer.Update_CandDoState:
				{
					UpdateCan((float) args[0], (float) args[1], (bool) args[2], (bool)args[3]);
					break;
				}
			case CmdPlayer.EndRebirth:
			{
				EndRebirth();
				break;
			}
			default:
				// All remaining commands are dropped silently while canPlay is false, for example
				// before the level starts or after death.
				if(canPlay )
				{
					switch(cmdPlayer)
					{
						case CmdPlayer.Grounded:
							{
								CmdPlayerGrounded();
								break;
							}
						case CmdPlayer.Move_Horizontal:
							{
								CmdPlayerMoveHorizontal((float) args[0]);
								break;
							}
						case CmdPlayer.Run:
							{
								CmdPlayerRun((bool) args[0]);
								break;
							}
						case CmdPlayer.Flip:
							{
								CmdPlayerFlip();
								break;
							}
						case CmdPlayer.Fall:
							{
								CmdPlayerFall();
								break;
							}
						case CmdPlayer.JumpDetect:
							{
								CmdPlayerJumpDetect();
								break;
							}
						case CmdPlayer.Jump:
							{
								CmdPlayerJump();
								break;
							}
						case CmdPlayer.JumpView:
							{
								CmdPlayerJumpView();
								break;
							}
						case CmdPlayer.PowerJumpDown:
							{
								CmdPlayerPowerJumpDown();
								break;
							}
						case CmdPlayer.PowerJumpEvent:
							{
								CmdPlayerEventPowerJump((string) args[0]);
								break;
							}
						case CmdPlayer.PowerJumpUp:
							{
								CmdPlayerPowerJumpUp();
								break;
							}
						case CmdPlayer.PowerPlantDown:
							{
								CmdPlayerPowerPlantDown();
								break;
							}
						case CmdPlayer.PowerPlantEvent:
							{
								CmdPlayerEventPowerPlant((string) args[0]);
								break;
							}
						case CmdPlayer.PowerPlantUp:
							{
								CmdPlayerPowerPlantUp();
								break;
							}
						case CmdPlayer.EndPowerPlantEventAnimation:
							{
								CmdPlayerEndPowerPlantEventAnimation((string) args[0]);
								break;
							}
						case CmdPlayer.PowerPlantCreated:
							{
							// The fourth argument may be null; the first three are cast without
							// checks.
							CmdPowerPlantCreated((Vector3)args[0], (int)args[1], (GameObject)args[2], (args[3] != null? (GameObject)args[3] : null) );
								break;
							}
						case CmdPlayer.Glide:
							{
								CmdPlayerPlane();
								break;
							}
						case CmdPlayer.Attack:
							{
								CmdPlayerAttack( );
								break;
							}
						case CmdPlayer.AttackPress:
							{
								CmdPlayerAttackPress( );
								break;
							}
						case CmdPlayer.AttackUp:
							{
								CmdPlayerAttackUp( );
								break;
							}
						case CmdPlayer.BulletDestroy:
							{
								CmdPlayerBulletDestroy((bool)args[0] );
								break;
							}
						case CmdPlayer.EndAttackEventAnimation:
							{
								CmdPlayerEndAttackEventAnimation((string) args[0]);
								break;
							}
						case CmdPlayer.EventPowerAttack:
							{
								CmdPlayerEventPowerAttack((string) args[0]);
								break;
							}
						case CmdPlayer.KillEnnemy:
							{
								CmdPlayerKill((GameObject) args[0], (int) args[1], (bool) args[2]);
								break;
							}
						case CmdPlayer.ApplyEffectOnEnemy:
							{
								CmdPlayerApplyEffectOnEnemy((TypeBlast) (int) args[0], (Enemy) args[1]);
								break;
							}
						case CmdPlayer.ApplyInvincibilityEffect:
							{
								CmdPlayerApplyInvincibilityEffect((GameObject) args[0]);
								break;
							}
						case CmdPlayer.Hurted:
							{
								CmdPlayerHurted((GameObject) args[0]);
								break;
							}
						case CmdPlayer.Die:
							{
								CmdPlayerDie();
								break;
							}
						case CmdPlayer.Loot:
							{
								CmdPlayerLoot((GameObject) args[0]);
								break;
							}
						case CmdPlayer.HurtSecretSquare:
							{
								CmdPlayerHurtSecretSquare((GameObject)args[0]);
								break;
							}
						case CmdPlayer.OnInputInteract:
							{
							    // Interaction input does nothing unless an entered interactable
							    // has set canUseExitDoor.
							    if (canUseExitDoor)
							    {
							        CmdPlayerInteractElement();
							    }
							    break;
						    }
						case CmdPlayer.OnEnterExitDoor:
							{
								CmdPlayerInteractWithExitDoor(false, (GameObject)args[0]);
								break;
							}
						case CmdPlayer.OnLeaveExitDoor:
							{
								CmdPlayerInteractWithExitDoor(true, (GameObject)args[0]);
								break;
							}
						case CmdPlayer.OnEnterPortalDoor:
							{
								CmdPlayerInteractWithPortal(false, (int) args[0]);
								break;
							}
						case CmdPlayer.OnLeavePortalDoor:
							{
								CmdPlayerInteractWithPortal(true, (int) args[0]);
								break;
							}
						case CmdPlayer.PlayBodySound:
						case CmdPlayer.PlayPwASound:
						case CmdPlayer.PlayPwJSound:
						case CmdPlayer.PlayPwPSound:
						case CmdPlayer.PlayPwASoundCon:
						case CmdPlayer.PlayPwUpInvincibility:
						case CmdPlayer.PlayPwUpInvincibilityActivate:
						case CmdPlayer.PlayPWShield:
						case CmdPlayer.PlayPWUI:
						case CmdPlayer.PlayEffectSound:
						{
							// The optional second argument is the stop flag and defaults to true
							// when absent.
							CmdPlayerPlaySound(cmdPlayer, (string)args[0], args.Length > 1? (bool)args[1] : true);
							break;
						}
						case CmdPlayer.PowerUpDown:
						{
							CmdPlayerPowerUpDown((int)args[0]);
							break;
						}
						case CmdPlayer.PowerUpIsPressed:
						{
							CmdPlayerPowerUpPress((int)args[0]);
							break;
						}
						case CmdPlayer.PowerUpUp:
						{
							CmdPlayerPowerUpUp((int)args[0]);
							break;
						}
						default:
						{
							Debug.LogError("[PlayerManager] CmdPlayer not Manage : " + cmdPlayer.ToString());
							break;
						}
					}
				}
				break;
		}

	}
	public void CmdPlayerUpdateIndicators( TypePositionIndicator indicator, bool enable, Vector3 directionBetween)
	{
		playerUI.EnableUIIndicatorByType(indicator, enable, directionBetween);
	}
	#region POWER UP METHODES

	/// <summary>
	/// Any slot already armed has its discard feedback cancelled first. The new slot is armed only
	/// if it holds a power-up, otherwise indexPowerUp stays -1 and the following Press and Up
	/// commands do nothing.
	/// </summary>
	private void CmdPlayerPowerUpDown(int indexSlot)
	{
		if (indexPowerUp != -1  )
		{
			playerUI.ResetDiscardPowerUp(indexPowerUp);
			indexPowerUp = -1;
			currentTimetOrRemove = 0;
		}
		if (playerData.ThereIsPowerUpInSlot(indexSlot))
		{
			indexPowerUp = indexSlot;
			currentTimetOrRemove = 0;
		}
	}

	/// <summary>
	/// Runs each frame while the slot button is held and accumulates Time.deltaTime. canLaunch is
	/// taken before adding the delta, so the discard sound and feedback fire on the single frame
	/// that crosses 0.2 s. For example, 0.18 + 0.03 = 0.21 triggers it, and on the next frame
	/// canLaunch is false.
	/// </summary>
	private void CmdPlayerPowerUpPress(int indexSlot)
	{
		if (indexPowerUp == indexSlot)
		{
			bool canLaunch = true;
			if (currentTimetOrRemove >= TIME_MAX_TO_USE)
			{
				canLaunch = false;
			}
			currentTimetOrRemove += Time.deltaTime;
			if (currentTimetOrRemove >= TIME_MAX_TO_USE && canLaunch)
			{
				//Launch Sound testeur qui test;
				CmdPlayerPlaySound(CmdPlayer.PlayPWUI, "PwUP_discarding");
				playerUI.StartDiscardPowerUp(indexSlot);

			}
			if (currentTimetOrRemove >= TIME_MAX_TO_REMOVE)
			{
				indexPowerUp = -1;
				currentTimetOrRemove = 0;
				PowerUpData powerUpQuit = playerData.GetPowerUpInSlot(indexSlot);
				PowerUpData powerUpData = null;
				// Type and level are copied from the slot before DiscardPowerUpEvent empties it,
				// and only when the loot may go to an inventory slot.
				if(canInventoryPowerUp)
				{
					powerUpData = new PowerUpData(powerUpQuit.type, powerUpQuit.level);
				}
				LootPowerUp newLoot = playerPowerUp.DiscardPowerUpEvent(indexSlot);
				
				// Standing in an inventory slot stores the dropped loot there instead of leaving
				// it loose. canInventoryPowerUp is then cleared, so each entry into the slot
				// stores one item.
				if(canInventoryPowerUp && CurrentInteractObject != null && CurrentInteractObject.tag == InteractElement.InventorySlot.ToString())
				{
					CmdPlayerPlaySound(CmdPlayer.PlayPWUI, "inventory_powerup");
					newLoot.SetLaunchSoundAppear(false);
					playersGlobalData.InventoryPowerUp(CurrentInteractObject, newLoot, powerUpData);
					OnGameEvent(GameEvent.PowerUpTaked, CurrentInteractObject);
					canInventoryPowerUp = false;
				}


			}
		}
	}

	/// <summary>
	/// Uses the power-up only for the armed slot and a hold of at most 0.2 s. The discard UI, armed
	/// slot and timer are reset whatever slot was released.
	/// </summary>
	private void CmdPlayerPowerUpUp(int indexSlot)
	{
		if (indexPowerUp == indexSlot && currentTimetOrRemove <= TIME_MAX_TO_USE)
		{
			playerPowerUp.UsePowerUp(indexSlot);

		}
		playerUI.ResetDiscardPowerUp(indexSlot);
		indexPowerUp = -1;
		currentTimetOrRemove = 0;
	}
	#endregion
	public bool IsInPaltformMove()
	{
		return playerPhysics.IsInMovePlatform();
	}
	/// <summary>
	/// Callers pass an empty name with a channel command, for example at the start of a fall or on
	/// release of a power key, to act on that channel without naming a sound.
	/// </summary>
	public void CmdPlayerPlaySound(CmdPlayer cmdPlayer, string nameSound, bool isStop = true, bool isloop = false)
	{
		if (playerSound != null)
		{
			playerSound.PlaySound(cmdPlayer, nameSound, isStop, isloop);
		}
		else
		{
			Debug.LogError("playerSound Not Founded");
		}
	}

	/// <summary>
	/// Per-tick input processing, skipped while dead or not playable. Facing is flipped to match
	/// the axis sign, and a zero axis keeps the current facing. Run and horizontal move go through
	/// UpdateState, then the invincibility timer advances, the axis thresholds refresh the can-do
	/// flags, glide end is checked and the crouch state is recomputed.
	/// </summary>
	void UpdateCan(float axisHorizontalValue, float axisVerticalValue, bool flyingInput, bool runInput)
	{

		if (!currentIsDie && canPlay)
		{

			if (axisHorizontalValue > 0 && !facingRight)
			{
				CmdPlayerFlip();
			}
			else if (axisHorizontalValue < 0 && facingRight)
			{
				CmdPlayerFlip();
			}
			UpdateState(CmdPlayer.Run, runInput);
			UpdateState(CmdPlayer.Move_Horizontal, axisHorizontalValue);
			

			// The invincibility timer starts counting only after the hurt animation ends.
			if (!canBeHurted)
			 {
				if (isEndHurt)
				{
					if (playerData.currentTimeElapsedBeforeCanBeHurted < playerData.timeInvincible)
					{
						playerData.currentTimeElapsedBeforeCanBeHurted += Time.deltaTime;
						float ratio = playerView.DisplayInvicibleFeedback();
						if (playerPowerUp.ThereIsInvincibilityActivated())
						{
							// When an invincibility power-up is active, its visual fades during
							// the last 5 s. For example, with timeInvincible 8 and 4 s elapsed the
							// difference is 4, so the alpha becomes 1 minus the feedback ratio.
							float diff = playerData.timeInvincible - playerData.currentTimeElapsedBeforeCanBeHurted;
							if (diff < 5)
							{
								playerPowerUp.SetAlphaInvincibility(1- ratio);
							}
						}
					}
					else
					{
						ResetCanBeHurt();
					}
				}
			}

			//Power jump ?;
			if (axisVerticalValue > 0.9f)
			{
				canPowerJump = true;
			}
			else
			{
				canPowerJump = false;
			}

			//Drop = Spawn de bombe?;
			if (axisVerticalValue < -0.5f)
			{
				canDrop = true;
			}
			else
			{
				canDrop = false;
			}

			if (goDown)
			{
				goDown = false;
			}

			//Planer
			flyingInputPressed = flyingInput;
			// Gliding stops as soon as the flying input is released or the player lands. Resetting
			// the glide timer to -1 returns it to the not-started value that CmdPlayerPlane
			// checks.
			if(fly)
			{
				if(!flyingInput || grounded)
				{
					fly = false;
					flyingInputPressed = false;
					playerPhysics.currentTimeBeforeEndPlane = -1;
				}
			}
			//Crouch
			if(!runInput && axisVerticalValue <= -0.95f)
			{
				// Crouch requires the vertical axis at or below -0.95 and no run input.
				canDown = true;
				
			}
			else
			{
				canDown = false;	
			}
			xaxisval = axisHorizontalValue;

			// Example of the vertical thresholds: at -0.7, canDrop is true (below -0.5),
			// isHitFlyBottom is true (below -0.3) and canDown is false (not at or below -0.95).
			// Above 0.9, canPowerJump is true.
			isHitFlyBottom = axisVerticalValue < -0.3f;

			// The previous crouch state is kept so collider and attack origin change only on a
			// transition. isCrouched is reset each tick, so it is false whenever the player is
			// airborne.
			bool cIsCrouched = isCrouched;
			isCrouched = false;
			if(grounded)
			{
				// Crouching needs down held with little sideways input. For example, an axis of
				// 0.3 crouches and 0.5 does not. The crouch animation is skipped while a crouched
				// attack is still playing.
				if (canDown && grounded && Mathf.Abs(xaxisval) <= 0.4f)
				{
					isCrouched = true;
					if (isEndAttackCrouch == true)
					{
						isEndAttack = true;
						playerView.BODY_SetAnimationState(BodyState.CROUCH, true, 1f, false, 0);
					}
				}
				else if(!isCrouched)
				{
					UpdateState(CmdPlayer.Grounded);
				}
			}
			// Only a change in crouch state moves the attack start position and resizes the
			// physics collider.
			if(cIsCrouched != isCrouched)
			{
				playerAttack.SetCrouchedStartAttackPosition(isCrouched);
				playerPhysics.SetCrouchedColliderState(isCrouched);
			}
		}
	}

	/// <summary>
	/// Applies the idle or walk ground animation only when no jump, power jump, attack, plant or
	/// hurt animation owns the body, unless a one-shot force was requested.
	/// </summary>
	void CmdPlayerGrounded()
	{
		if (haveToForceGroundedAnimation || (!jumpState && !powerJumpState && isEndAttack && isEndPwPlant && isEndHurt))
		{
			playerView.BODY_SetGroundAnimation(this, playerPhysics, playerPhysics.GetIsWalking(),false);
			haveToForceGroundedAnimation = false;
		}
	}
		
	void CmdPlayerMoveHorizontal(float axisHorizontalValue)
	{
		playerPhysics.currentHoriValue = axisHorizontalValue;
	}
	/// <summary>
	/// On the ground, a run input that differs from runState marks isRunning and switches between
	/// run and walk animations when nothing else is playing. In the air, isRunning is cleared and
	/// physics run state is dropped only if physics is not walking.
	/// </summary>
	void CmdPlayerRun(bool run)
	{
		if (grounded)
		{
			if (run != runState)
			{
				isRunning = true;
				if(! fly && ! jumpState && ! powerJumpState && isEndAttack && isEndPwPlant && isEndHurt)
				{
					playerView.BODY_SetGroundAnimation(this, playerPhysics, ! run, false);
				}
			}
			playerPhysics.SetRunPhysicsState(run, grounded);
		}
		else
		{
			isRunning = false;
			if (!playerPhysics.GetIsWalking())
			{
				playerPhysics.SetRunPhysicsState(false, false);
			}
		}
	}

	void CmdPlayerFlip()
	{
		// Switch the way the player is labelled as facing.
		facingRight = !facingRight;
		ForceFlip(facingRight);
	}

	/// <summary>
	/// Sets facing on attack, power-ups and view together so bullets, power-up effects and the
	/// sprite agree. SetCrossDoorState calls it directly to force a right-facing player.
	/// </summary>
	void ForceFlip(bool flip)
	{
		facingRight = flip;
		playerAttack.SetFacingRight(facingRight);
		playerPowerUp.SetFacingRight(facingRight);
		playerView.SetFlipPlayeView(facingRight);
	}

	/// <summary>
	/// Gliding is possible only with canFly, while airborne and not rising. A glide timer of -1
	/// means not started. The first call uses the single available glide and starts the timer at 0,
	/// later calls advance it until currentTimeMaxInAir, and then the glide stops until ResetGlide
	/// restores the charge. Returns true whenever those entry conditions held, even if the glide
	/// just ended.
	/// </summary>
	bool CmdPlayerPlane()
	{
		if (canFly && !grounded && playerPhysics.GetVerticalVelocity() <= 0)
		{
			fly = true;
			//Arrive a la fin de son timer
            
			if (playerPhysics.currentTimeBeforeEndPlane >= 0 && playerPhysics.currentTimeBeforeEndPlane < playerPhysics.currentTimeMaxInAir)
			{
				playerPhysics.currentTimeBeforeEndPlane += Time.deltaTime;

			}
			else if (playerData.nbrPlaneAvailable > 0)
			{
				playerPhysics.currentTimeBeforeEndPlane = 0;
				playerData.nbrPlaneAvailable = 0;
				playerView.BODY_SetAnimationStateWithStart(BodyState.GLIDE, true, 1f, false, 0);
				if(playerPhysics.GetVelocityFixedUpdate().y <= 0)
				{
					CmdPlayerPlaySound(CmdPlayer.PlayBodySound, BodyState.GLIDE.ToString().ToLower());
				}
			}
			else
			{
				fly = false;
				flyingInputPressed = false;
				playerPhysics.currentTimeBeforeEndPlane = -1;
			}
			// Starting or continuing a glide ends a pending full-concentration power-jump state
			// and restores its UI slots.
			if (isAllConcentratePowerJump)
			{
				ResetPowerJumpAllConcentrate();
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Restores the one glide charge consumed by CmdPlayerPlane and the bomber count used by glide
	/// attacks.
	/// </summary>
	public void ResetGlide()
	{
		playerData.nbrPlaneAvailable = 1;
		playerAttack.ResetNbrGlideBomberRemain();
	}
	/// <summary>
	/// Clears all jump states and plays the fall animation only when no jump start, attack, glide,
	/// hurt or plant is in progress. A pending full-concentration power jump is reset in every
	/// case.
	/// </summary>
	void CmdPlayerFall()
	{
 		if (!jump && isEndAttack && !fly && isEndHurt && isEndPwPlant)
		{
			CmdPlayerPlaySound(CmdPlayer.PlayBodySound,string.Empty);
			jumpState = false;
			jumpStateInRun = false;
			powerJumpState = false;
			if(isEndHurt)
			{
				playerView.BODY_SetAnimationStateWithStart(BodyState.FALL, true, 1f, false, 0);
			}
		}
		if (isAllConcentratePowerJump)
		{
			ResetPowerJumpAllConcentrate();
		}
	}
	/// <summary>
	/// Buffers a jump request while airborne, so a press shortly before landing or within the
	/// physics tolerance window still counts.
	/// </summary>
	void CmdPlayerJumpDetect()
	{
		if (!grounded && !canDown && !jumpState)
		{
			waitjump = playerPhysics.CanConsiderateJump() || playerPhysics.IsToleranceAvailable();
		}
		else
		{
			waitjump = false;
		}
	}
	/// <summary>
	/// A grounded press with down not held starts one jump and marks any attack or plant finished,
	/// so those flags do not block the jump animations. With down held and canDownPhysics set,
	/// goDown enables one-way platform passing; UpdateCan clears goDown on its next tick.
	/// </summary>
	void CmdPlayerJump()
	{
		if (grounded)
		{
			CmdPlayerPlaySound(CmdPlayer.PlayBodySound, string.Empty);
			if (!canDown)
			{
				if (!jumpState)
				{
					jump = true;
					if(isRunning)
					{
					jumpStateInRun = true;
					}
					jumpState = true;
					isEndAttack = true;
					isEndPwPlant = true;
				}
			}
			//DESCENDRE
			else if (!goDown && canDownPhysics)
			{
				goDown = true;
			}
		}
		if (goDown)
		{
			playerPhysics.EnableCollisionOneWay(true);
		}
	}
	void CmdPlayerJumpView()
	{
		if(!fly)
		{
			playerView.BODY_SetAnimationState(BodyState.JUMP, true, 1f, false, 0);
		}
	}

	/// <summary>
	/// The floor's power-jump value N allows N-1 concentration steps, and values of 1 or less
	/// disable concentration. For example, N = 3 starts the concentration animation with 2 steps.
	/// buttonPowerJumpIsPressed ignores repeated Down commands until release.
	/// </summary>
	void CmdPlayerPowerJumpDown()
	{
		concentrationPowerJumpLevel = 0;
		if (!buttonPowerJumpIsPressed)
		{
			buttonPowerJumpIsPressed = true;
			if (playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] > 1)
			{
				CmdPlayerPlaySound(CmdPlayer.PlayPwJSound, "PwJump_concentrating");
				playerView.PARTSPINE_SwitchParent(false, PartSpine.POWER_JUMP);
				playerView.PWJUMP_TECHNO_SetAnimationState(PowerKeyState.CONCENTRATION, false, playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1, 0.5f);
			}
		}
	}
	/// <summary>
	/// Counts one concentration step per animation event. For example, with N = 3 the first event
	/// plays the concentration animation on track 2, and the second reaches N-1 = 2, switching to
	/// the loop and playing the concentrated sound.
	/// </summary>
	void CmdPlayerEventPowerJump(string nameAnimation)
	{
		if (nameAnimation.Contains(PowerKeyState.CONCENTRATION.ToString()))
		{
			concentrationPowerJumpLevel++;
			playerUI.SetSlotPowerJumpConcentration(concentrationPowerJumpLevel);
			string animName = BodyState.POWERJUMP.ToString().ToLower() + "-";

			if (concentrationPowerJumpLevel == playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1)
			{
				playerView.BODY_SetAnimationState(animName + "loop", true, 1f, false, 2);
				CmdPlayerPlaySound(CmdPlayer.PlayPwJSound, "PwJump_concentrated");
			}
			else
			{
				playerView.BODY_SetAnimationState(animName + "concentration", false, 1f, false, 2);
			}
		}

	}
	/// <summary>
	/// On release, a power jump needs ground or the tolerance window, no down input, no jump
	/// already running, and a floor value above 1. Otherwise any charge is cancelled. The
	/// concentration level is zeroed at the end in every case.
	/// </summary>
	void CmdPlayerPowerJumpUp()
	{
		buttonPowerJumpIsPressed = false;
		//Sound

		CmdPlayerPlaySound(CmdPlayer.PlayPwJSound,string.Empty );
		if (grounded || playerPhysics.IsToleranceAvailable())
		{
			if (!canDown && !jumpState && !powerJumpState && playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] > 1)
			{
				// A tap with no concentration steps jumps at full strength. For example, with N =
				// 3 the level becomes 2, physics receives 3 and the sound "PwJump_lvl2" plays.
				if (concentrationPowerJumpLevel == 0)
				{
					isAllConcentratePowerJump = true;
					concentrationPowerJumpLevel = playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1;
					playerUI.SetSlotsPowerJumpConcentration(concentrationPowerJumpLevel);
				}
				powerJump = true;
				powerJumpState = true;
				lastJumpIsPowerJump = true;
				isEndAttack = true;
				isEndPwPlant = true;
				if(isRunning)
				{
					jumpStateInRun = true;
				}
					//DYNAMIC VALUE FROM PlayerPhysics;
				playerPhysics.SetPowerJump(concentrationPowerJumpLevel + 1);
				playerView.BODY_SetAnimationState(BodyState.POWERJUMP, true, 2f, false, 0);

				playerView.PARTSPINE_SwitchParent(true, PartSpine.POWER_JUMP);

				playerView.PWJUMP_TECHNO_SetAnimationState(PowerKeyState.DIE, false, concentrationPowerJumpLevel, 1f);
				CmdPlayerPlaySound(CmdPlayer.PlayPwJSound, "PwJump_lvl" + concentrationPowerJumpLevel);

				// UI slots are re-enabled here only for a charged jump. For a full-concentration
				// jump this waits until ResetPowerJumpAllConcentrate runs on fall or glide.
				if (!isAllConcentratePowerJump)
				{
					playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1, true);
				}

				playerView.BODY_SetAnimationState(BodyState.POWERJUMP.ToString().ToLower() + "-idle", false, 1, false, 2);
			}
			else
			{
				if (concentrationPowerJumpLevel > 0)
				{
					ResetPowerJumpAllConcentrate();
				}
				playerView.PWJUMP_TECHNO_SetEndContration();
			}
		}
		else
		{
			if (concentrationPowerJumpLevel > 0)
			{
				ResetPowerJumpAllConcentrate();
			}
			playerView.PWJUMP_TECHNO_SetEndContration();
		}
		concentrationPowerJumpLevel = 0;
	}
	void ResetPowerJumpAllConcentrate()
	{
		isAllConcentratePowerJump = false;
		playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1, true);
		playerView.BODY_SetAnimationState(BodyState.POWERJUMP.ToString().ToLower() + "-idle", false, 1, false, 2);
	}
	/// <summary>
	/// Full cancel used when hurt: releases the button state, ends the concentration visuals,
	/// restores the idle overlay and UI slots, and clears the level.
	/// </summary>
	void ResetPowerJump()
	{
		buttonPowerJumpIsPressed = false;
		playerView.PWJUMP_TECHNO_SetEndContration();
		playerView.BODY_SetAnimationState(BodyState.POWERJUMP.ToString().ToLower() + "-idle", false, 1, false, 2);
		playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[playerData.currentFloor] - 1, true);
		concentrationPowerJumpLevel = 0;
	}

	void CmdPlayerEndPowerPlantEventAnimation( string nameAnimation)
	{
		// Any ending animation whose name contains the lowercased POWERPLANT name marks the plant
		// as finished.
		if(nameAnimation.Contains(BodyState.POWERPLANT.ToString().ToLower()))
		{
			isEndPwPlant = true;
		}
	}
	/// <summary>
	/// Same press pattern as the power jump, using the floor's plant value N with N-1 concentration
	/// steps.
	/// </summary>
	void CmdPlayerPowerPlantDown()
	{
		concentrationPowerPlantLevel = 0;
		if (!buttonPowerPlantIsPressed)
		{
			buttonPowerPlantIsPressed = true;
			if (playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] > 1)
			{
				playerView.PWPLANT_TECHNO_SetAnimationState(PowerPlantState.CONCENTRATION, false, playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] - 1, 0.5f);
			}
		}
	}

	/// <summary>
	/// Same counting as the power jump, but the overlay plays on TRACK_PLANT_TECHNO and the
	/// concentrating sound plays on every step below the maximum.
	/// </summary>
	void CmdPlayerEventPowerPlant(string nameAnimation)
	{
		if (nameAnimation.Contains(PowerKeyState.CONCENTRATION.ToString()))
		{
			concentrationPowerPlantLevel++;
			playerUI.SetSlotPowerPlantConcentration(concentrationPowerPlantLevel);
			string animName = BodyState.POWERPLANT.ToString().ToLower() + "-";

			if (concentrationPowerPlantLevel == playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] - 1)
			{
				playerView.BODY_SetAnimationState(animName + "loop", true, 1f, false, TRACK_PLANT_TECHNO);
				CmdPlayerPlaySound(CmdPlayer.PlayPwPSound, "PwPlant_concentrated");
			}
			else
			{
				playerView.BODY_SetAnimationState(animName + "concentration", false, 1f, false, TRACK_PLANT_TECHNO);
				    CmdPlayerPlaySound(CmdPlayer.PlayPwPSound,"PwPlant_concentrating");
			}
		}
	}
	void CmdPlayerPowerPlantUp()
	{
		buttonPowerPlantIsPressed = false;
		//Sound
		CmdPlayerPlaySound(CmdPlayer.PlayPwJSound, string.Empty);
        // Planting needs the player not crouched and a floor plant value above 1. A tap with no
        // steps uses the full level N-1, as with the power jump.
        if (!isCrouched && playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] > 1)
		{
			if (concentrationPowerPlantLevel == 0)
			{
				isAllConcentratePowerPlant = true;
				concentrationPowerPlantLevel = playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] - 1;
				playerUI.SetSlotsPowerPlantConcentration(concentrationPowerPlantLevel);
			}
            CmdPlayerPlaySound(CmdPlayer.PlayPwPSound, "Plant_appear");
            // isEndPwPlant stays false until an animation-end event whose name contains the plant
            // name, which keeps ground and fall animations from overriding the plant animation.
            isEndPwPlant = false;
			// Instantiating the projectile at the position and rotation this transform
			DestroyPowerPlantGo();
			// The earlier projectile and platforms are removed just before this, so each player
			// has at most one plant set in the scene.
			powerPlantProjectile  = playerAttack.CreatePowerPlantProjectile(concentrationPowerPlantLevel);
			playerView.BODY_SetAnimationState(BodyState.POWERPLANT, false, 1, false, 0);

			ResetPowerPlantAllConcentrate(true);
		}
		else
		{
			if (concentrationPowerPlantLevel > 0)
			{
				ResetPowerPlantAllConcentrate(true);
			}
		}
		concentrationPowerPlantLevel = 0;
	}
	/// <summary>
	/// For a full-concentration plant the UI slots stay disabled here; CmdPowerPlantCreated
	/// re-enables them when the projectile lands.
	/// </summary>
	void ResetPowerPlantAllConcentrate( bool clean = true)
	{
		playerView.PWPLANT_TECHNO_SetEndContration();
		if (!isAllConcentratePowerPlant )
		{
			playerUI.SetNbrPowerPlantSlotEnable(playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] - 1, true);
		}
		playerView.BODY_SetAnimationState(BodyState.POWERJUMP.ToString().ToLower() + "-idle", false, 1, false, TRACK_PLANT_TECHNO);
	}
	void ResetPowerPlant()
	{
		ResetPowerPlantAllConcentrate(true);
		concentrationPowerPlantLevel = 0;
	}
	/// <summary>
	/// Removes platforms first, then the projectile with its disappear sound. The field is not set
	/// to null, but Unity's == treats a destroyed object as null, so later calls skip it.
	/// </summary>
	public void DestroyPowerPlantGo()
	{
		DestroyPlatformsPlant();
		if (powerPlantProjectile != null)
		{
			CmdPlayerPlaySound(CmdPlayer.PlayPwPSound,"Plant_desappear");
			Destroy(powerPlantProjectile);
        }
	}

	/// <summary>
	/// Called when the projectile turns into platforms. Clearing the field keeps
	/// DestroyPowerPlantGo from destroying it or playing its sound again. The old platforms are
	/// removed before the game event asks for new ones with the floor, position, count, prefab,
	/// owner and collided object.
	/// </summary>
	void CmdPowerPlantCreated(Vector3 position, int nbrPlant, GameObject objectToInstantiate, GameObject collideObject)
	{
		if (isAllConcentratePowerPlant)
		{
			isAllConcentratePowerPlant = false;
			playerUI.SetNbrPowerPlantSlotEnable(playersGlobalData.playerfloorsPowerPlantData[playerData.currentFloor] - 1, true);
		}

		CmdPlayerPlaySound(CmdPlayer.PlayPwPSound, "PwPlant_lvl" + nbrPlant);

		powerPlantProjectile = null;
		DestroyPlatformsPlant();
		OnGameEvent(GameEvent.CreatePowerPlantPlatform, playerData.currentFloor, position, nbrPlant, objectToInstantiate, isPlayerOne, collideObject);
	}

	/// <summary>
	/// Stores the list reference itself, so DestroyPlatformsPlant empties the caller's list too.
	/// </summary>
	public void SetPowerPlantCreated(List<GameObject> platforms)
	{
		powerPlantPlatform = platforms;
	}
	public void DestroyPlatformsPlant()
	{
		// Takes platforms from the front one at a time and hands each to SpineManager with "die";
		// an empty list does nothing.
		if (powerPlantPlatform.Count > 0)
		{
			while (powerPlantPlatform.Count > 0)
			{
				GameObject go = powerPlantPlatform[0];
				powerPlantPlatform.RemoveAt(0);
				SpineManager.AddDestroyComponent(go, "die");
			}
		}
	}
	void CmdPlayerAttackPress()
	{
		if (!buttonAttackIsPressed)
		{
			// Repeated Press commands are ignored until AttackUp. The concentration visuals start
			// only when the shared currentPowerAttack is above 0.
			buttonAttackIsPressed = true;
			// Instantiating the projectile at the position and rotation this transform
			if (playersGlobalData.currentPowerAttack > 0)
			{
				playerView.PWA_TECHNO_SetAnimationState(PowerAttackState.CONCENTRATION, playersGlobalData.currentPowerAttack);
                CmdPlayerPlaySound(CmdPlayer.PlayPwASoundCon, "PwAttack_concentrating");
            }

		}
	}
	void CmdPlayerEventPowerAttack(string nameAnimation)
	{
		if (nameAnimation.Contains(PowerAttackState.CONCENTRATION.ToString()))
		{
			concentrationPowerAttackLevel++;
			playerUI.SetSlotPowerAttackConcentration(concentrationPowerAttackLevel);
			string animName = BodyState.POWERATTACK.ToString().ToLower() + "-";

			// Unlike jump and plant, the maximum here is currentPowerAttack itself. For example,
			// with 2 the first event plays the concentration animation and the second switches to
			// the loop and a looping concentrated sound.
			if (concentrationPowerAttackLevel == playersGlobalData.currentPowerAttack)
			{
				playerView.BODY_SetAnimationState(animName + "loop", true, 1f, false, TRACK_PWA);
                CmdPlayerPlaySound(CmdPlayer.PlayPwASoundCon, "PwAttack_concentrated",true, true);
            }
			else
			{
				playerView.BODY_SetAnimationState(animName + "concentration", false, 1f, false, TRACK_PWA);
            }
		}
	}
	void CmdPlayerAttackUp()
	{
		buttonAttackIsPressed = false;
		CmdPlayerPlaySound(CmdPlayer.PlayPwASoundCon, string.Empty);
		// Only a charged release fires from here, capped at level 5; an uncharged shot comes from
		// the separate Attack command.
		if (concentrationPowerAttackLevel > 0)
		{
			if (concentrationPowerAttackLevel > 5)
			{
				concentrationPowerAttackLevel = 5;
			}
			CmdPlayerAttack(concentrationPowerAttackLevel);
		}
		playerView.BODY_SetAnimationState(BodyState.POWERATTACK.ToString().ToLower() + "-idle", false, 1f, false, TRACK_PWA);
		// The concentration effect is ended here only when nothing was charged, because
		// CmdPlayerAttack already ends it after a charged shot.
		if(concentrationPowerAttackLevel == 0 && playersGlobalData.currentPowerAttack > 0)
		{
			playerView.PWA_TECHNO_SetEndContration();
		}
		concentrationPowerAttackLevel = 0;
		playerUI.SetNbrPowerAttackSlotEnable(playersGlobalData.currentPowerAttack, true);

	}
	/// <summary>
	/// Used when hurt: drops the button and charge, marks all attack and plant animations finished
	/// so movement animations can resume, and restores the UI slots.
	/// </summary>
	void ResetPowerAttack()
	{

		buttonAttackIsPressed = false;
		concentrationPowerAttackLevel = 0;
		isEndAttack = true;
		isEndPwPlant = true;
		isEndAttackCrouch = true;
		playerView.BODY_SetAnimationState(BodyState.POWERATTACK.ToString().ToLower() + "-idle", false, 1f, false, TRACK_PWA);
		if (concentrationPowerAttackLevel == 0 && playersGlobalData.currentPowerAttack > 0)
		{
			playerView.PWA_TECHNO_SetEndContration();
		}
		playerUI.SetNbrPowerAttackSlotEnable(playersGlobalData.currentPowerAttack, true);
	}


	void CmdPlayerEndAttackEventAnimation(string nameAnimation )
	{
		// Ending a hit or power-attack animation clears all three attack and plant flags together.
		if ( nameAnimation.Contains(BodyState.HIT.ToString().ToLower()) || nameAnimation.Contains(BodyState.POWERATTACK.ToString().ToLower()))
		{
			isEndAttack = true;
			isEndPwPlant = true;
			isEndAttackCrouch = true;
		}
	}

	void CmdPlayerAttack(int concentration = 0)
	{
		// In the air, a shot needs a bullet left. Without downward aim it fires forward with the
		// glide-hit animation, and with downward aim it uses CreateAttackFly. Glide is queued
		// after either so the body returns to gliding.
		if (!grounded)
		{
			if (playerAttack.currentBulletRemain > 0)
			{

				isEndAttack = false;
				playerAttack.UpdateCurrentBulletRemain(-1);
				Vector3 posFeedback = Vector3.zero;
				if (!isHitFlyBottom)
				{
					playerView.BODY_SetAnimationState(BodyState.HIT_GLIDE, false, 1f, false, 0);
					playerView.BODY_AddAnimationState(BodyState.GLIDE, true, 0);

					posFeedback = playerAttack.CreateAttackBullet(facingRight, concentration, isCrouched);

                }
				else
				{
					playerView.BODY_SetAnimationState(BodyState.HIT_GLIDE_UNDER, false, 2f, false, 0);
					playerView.BODY_AddAnimationState(BodyState.GLIDE, true, 0);
					posFeedback = playerAttack.CreateAttackFly(concentration);
				}
				playerView.PARTSPINE_SwitchParent(true, PartSpine.POWER_ATTACK, new object[] { concentration, playerAttack.GetMirrorBullet(), posFeedback, isHitFlyBottom });
				playerView.PWA_TECHNO_SetEndContration();
			}
			// A bomber drop does not depend on bullets. It needs glide active, or flying input
			// held while rising at up to 3 units of vertical speed, plus CanBomber.
			if((fly || (flyingInputPressed && playerPhysics.GetVerticalVelocity() <= 3 && playerPhysics.GetVerticalVelocity() > 0)) && playerAttack.CanBomber())
			{
				playerAttack.CreateBomber(playerAttack.currentGlideBomberType, playerAttack.currentBlastType, playerPhysics.GetIsWalking(), facingRight);
			}
		}
		else if (playerAttack.currentBulletRemain > 0 || concentration > 0)
		{
			// On the ground a charged shot fires even with no bullets left, and still decrements
			// the count. A crouched attack keeps isEndAttackCrouch false, which blocks the crouch
			// animation until its end event.
			isEndAttack = false;
			isEndAttackCrouch = !isCrouched;

			playerAttack.UpdateCurrentBulletRemain(-1);
			if (isCrouched)
			{
				playerView.BODY_SetAnimationState(BodyState.HIT_GLIDE_UNDER, false, 2f,false, 0);
				Vector3 posFeedback = playerAttack.CreateAttackFly(concentration);
				playerView.PARTSPINE_SwitchParent(true, PartSpine.POWER_ATTACK, new object[] { concentration, playerAttack.GetMirrorBullet(), posFeedback, isHitFlyBottom });
				playerView.PWA_TECHNO_SetEndContration();
			}
			else
			{
				// Animation choice: zero horizontal velocity with no charge gives HIT, zero
				// velocity with a charge gives RUN_HIT, and any movement gives HIT_WALK on track 1
				// so the legs keep their track-0 animation. The velocity is compared exactly to 0.
				BodyState animName = playerPhysics.GetVelocity().x == 0 ? concentration == 0 ? BodyState.HIT : BodyState.RUN_HIT : BodyState.HIT_WALK;
				
				playerView.BODY_SetAnimationState(animName, false, 1f, false, playerPhysics.GetVelocity().x == 0 ? 0 : 1);
				Vector3 posFeedback = playerAttack.CreateAttackBullet(facingRight, concentration, isCrouched);
				playerView.PARTSPINE_SwitchParent(true, PartSpine.POWER_ATTACK, new object[] { concentration, playerAttack.GetMirrorBullet(), posFeedback, false });
				playerView.PWA_TECHNO_SetEndContration();
			}
		}
	}
	/// <summary>
	/// Returns the bullet taken by CmdPlayerAttack, but only for the originating bullet, so derived
	/// projectiles do not raise the count.
	/// </summary>
	void CmdPlayerBulletDestroy( bool isOriginBullet)
	{
		if (isOriginBullet)
		{
			playerAttack.UpdateCurrentBulletRemain(1);
		}
	}

	/// <summary>
	/// Refunds the bullet before anything else. Then it looks for an Enemy in the hit object's
	/// parents and counts a kill only when OnEnemyIsHurt authorises it. A Chicken reports the enemy
	/// it replaced. Without an Enemy, a SecretSquare in the parents is made to fall with the hit
	/// count.
	/// </summary>
	void CmdPlayerKill(GameObject enemyGo, int hit = 1, bool isOriginBullet = true)
	{
		CmdPlayerBulletDestroy(isOriginBullet);
		bool authorize = false;

		Enemy enemy = enemyGo.GetComponentInParent<Enemy>();

		if (enemy != null)
		{
			authorize = enemy.OnEnemyIsHurt(hit,true, enemyGo);
			if (authorize)
			{
				playerData.currentEnemyKilled++;
				GameObject go = enemy.gameObject;
				if(enemy is Chicken)
				{
					go = ((Chicken) enemy).GetEnemyReplaced();
				}
				OnGameEvent(GameEvent.ChallengeUpdated, TypeReward.KillEnemy, playerData.currentFloor, go);
			}
		}
		else
		{
			SecretSquare secretSquare = enemyGo.GetComponentInParent<SecretSquare>();
			if (secretSquare != null)
			{
				secretSquare.InitFall( playerData.currentFloor, hit);
			}
		}
	}
	void CmdPlayerApplyEffectOnEnemy(TypeBlast typeEffect, Enemy enemyComponent)
	{
		if (enemyComponent != null && enemyComponent.canBeAffectedByEffect)
		{
			// The Chicken blast swaps in the chicken prefab and every other blast uses the generic
			// effect prefab. A null enemy or one with canBeAffectedByEffect off is left untouched.
			if (typeEffect == TypeBlast.Chicken)
			{
				enemyComponent.SetPrefabTransformation( playerAttack.prefabChicken);
			}
			else
			{
				enemyComponent.SetPrefabTransformation(playerAttack.prefabPowerEffect);
			}
			enemyComponent.EnableEffect(typeEffect);
		}
	}
	void CmdPlayerApplyInvincibilityEffect(GameObject enemyAttack)
	{
		playerPowerUp.ProcessInvincibilityHurtEffect(enemyAttack);
	}

	void CmdPlayerHurted(GameObject go = null)
	{
		// A crouching Tank ignores the hit completely, without losing energy or gaining
		// invincibility. Every other case is processed.
		bool isClear = (characterType != Character.Tank || (characterType == Character.Tank && !isCrouched));

		if (isClear)
		{
			// When ProcessShieldHurt returns false no energy is lost and only the invincibility
			// window starts.
			if (playerPowerUp.ProcessShieldHurt(go))
			{
				//Si pas de game Over, on Crée la vie
				bool isStillAlive = !playerData.UpdateEnergyData(-1, true);

                ResetPowerAttack();
				ResetPowerJump();

				// UpdateEnergyData returning true means energy ran out. Otherwise the player
				// survives, with gravity locked, input cut and invincibility started for the hurt
				// animation.
				if (isStillAlive)
				{
					playerAttack.CreatePowerAttackLoose("heart");
					playerPhysics.LockGravity(true);
					// Assigning null removes every subscriber of the controller delegate, not only
					// UpdateState. EndHurtEvent subscribes UpdateState again.
					playerController.OnUpdateState = null;
					playerController.InputActivated = false;
					EnableInvincibility(TypePowerUp.NONE);
					playerAttack.SetHurtAndDieState();
					isEndHurt = false;
					playerView.canRand = false;
					playerView.ClearRand();
					playerView.BODY_SetAnimationState(BodyState.HURT, false, 1f, false, 0);
					// EndHurtEvent is subscribed here and unsubscribes itself once the hurt
					// animation ends.
					playerView.skeletonAnimationBODY.state.End += EndHurtEvent;
				}
				else
				{
					//Reduce d'une vie;
					playerData.nbrRebirthRemain--;

                    // canPlay is still true at this point, so the Die command passed to
                    // UpdateState is dispatched rather than dropped.
                    OnGameEvent(GameEvent.PlayerDying, isPlayerOne);
					UpdateState(CmdPlayer.Die);
				}
			}
			else
			{
				EnableInvincibility(TypePowerUp.NONE);
			}
		}
	}
	public bool HaveInvicibilityEffect()
	{
		return playerPowerUp.ThereIsInvincibilityActivated();
	}

	/// <summary>
	/// Ends invincibility: clears the timer and tint, turns off the power-up invincibility, and
	/// passes empty names to both invincibility sound channels.
	/// </summary>
	private void ResetCanBeHurt()
	{
		canBeHurted = true;
		playerData.ResetInvincibilityTime();
		playerView.ResetColorAndAlpha();
		playerPowerUp.ProcessInvincibily(false, TypePowerUp.NONE);
		CmdPlayerPlaySound(CmdPlayer.PlayPwUpInvincibility, string.Empty);
		CmdPlayerPlaySound(CmdPlayer.PlayPwUpInvincibilityActivate, string.Empty);
	}
	/// <summary>
	/// Restarts the window at 0 elapsed, and UpdateCan advances it. Hurt and rebirth pass NONE and
	/// get no sounds. The listed power-up types pick their activation and loop sounds, and any
	/// other type passes empty names.
	/// </summary>
	public void EnableInvincibility(TypePowerUp type = TypePowerUp.NONE)
	{
		canBeHurted = false;
		playerData.currentTimeElapsedBeforeCanBeHurted = 0.0f;
		if (type != TypePowerUp.NONE)
		{
			string nameSoundAct = string.Empty;
			string nameSoundLoop = string.Empty;

			switch (type)
			{
				case TypePowerUp.C_Invincibility:
				{
					nameSoundAct = "PwUP_invincibility_activated";
					nameSoundLoop = "PwUP_invincibility_loop";
					break;
				}
				case TypePowerUp.C_Invincibility_Hurt:
				{
					nameSoundAct = "PwUP_invincibility_hurt_activated";
					nameSoundLoop = "PwUP_invincibility_hurt_loop";
					break;
				}
				case TypePowerUp.S_SendBack:
				case TypePowerUp.C_Invincibility_SendBack:
				{
					nameSoundAct = "PwUP_invincibility_sendback_activated";
					nameSoundLoop = "PwUP_invincibility_sendback_loop";
					break;
				}
			}

			CmdPlayerPlaySound(CmdPlayer.PlayPwUpInvincibility, nameSoundLoop, true, true);
			CmdPlayerPlaySound(CmdPlayer.PlayPwUpInvincibilityActivate, nameSoundAct);
		}
	}
	private void EndHurtEvent(Spine.AnimationState state, int trackIndex)
	{
		//Gérer la fin des animations
		//On vérifie a chaque fois la 1er anim
		string nameState = state.GetCurrent(trackIndex).animation.name;
		// The End event fires for every track. This handler acts only when the ending track's
		// animation is the lowercased HURT name, and then unsubscribes itself, restores all flags,
		// gravity and input, resubscribes UpdateState and asks the controller to read input and
		// refresh the can-do flags right away.
		if (nameState == BodyState.HURT.ToString().ToLower())
		{
			playerView.canRand = true;
			playerView.ResetRandUpdate(true);
			playerView.skeletonAnimationBODY.state.End -= EndHurtEvent;
			isEndHurt = true;
			isEndAttack = true;
			isEndPwPlant = true;
			isEndAttackCrouch = true;
			playerController.InputActivated = true;
			playerPhysics.LockGravity(false);
			playerController.OnUpdateState += UpdateState;
			playerController.GetInputAndUpdateCanDo();
			playerAttack.ResetHurtAndDieState();
		}
	}
	void CmdPlayerDie()
	{
		playerAttack.SetHurtAndDieState();
		CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "die");
		playerController.InputActivated = false;
		canPlay = false;
		currentIsDie = true;
		playerView.ClearRand();
		// DYING is followed by queued DEAD. The handler chain below swaps EndDyingEvent for
		// EndDieEvent on the first End callback and raises PlayerDie on the next one.
		playerView.BODY_SetAnimationState(BodyState.DYING, false, 1f, false, 0);
        playerView.BODY_AddAnimationState(BodyState.DEAD, false, 0);
        playerView.skeletonAnimationBODY.state.End += EndDyingEvent;
	}
	private void EndDyingEvent(Spine.AnimationState state, int trackIndex)
	{
		playerView.skeletonAnimationBODY.state.End -= EndDyingEvent;
		playerView.skeletonAnimationBODY.state.End += EndDieEvent;
	}
	private void EndDieEvent(Spine.AnimationState state, int trackIndex)
	{
		playerView.skeletonAnimationBODY.state.End -= EndDieEvent;
		EndDie();
	}
	/// <summary>
	/// Reached through UpdateState even while canPlay is false, because EndRebirth bypasses the
	/// gate. It raises PlayerDying then PlayerDie in that order.
	/// </summary>
	void EndRebirth()
	{
        playerAttack.ResetHurtAndDieState();
        OnGameEvent(GameEvent.PlayerDying, isPlayerOne);

		EndDie();
	}
	void EndDie()
	{
        OnGameEvent(GameEvent.PlayerDie, isPlayerOne);
	}
	/// <summary>
	/// Stops play and input but passes false so gravity is not locked, and lets the view offer the
	/// rebirth interaction.
	/// </summary>
	public void SetStateCanBeRebirth()
	{
		//Arrete les interactions de mov et prépare le Rebirth
		SetCanPlayerInteract(false, false);
		playerView.EnableRebirthInteract(true);
	}
	/// <summary>
	/// Gives back one energy and starts the rebirth animation. Control returns only in
	/// EndRebirthAnimation, which grants invincibility and calls SetCanPlayerInteract(true).
	/// </summary>
	public void Rebirth()
	{
		CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "rebirth");
		playerView.BODY_SetAnimationState(BodyState.REBIRTH, false, 1f, false, 0);
		playerView.skeletonAnimationBODY.state.End += EndRebirthAnimation;
		playerView.EnableRebirthInteract(false);

		playerData.UpdateEnergyData(1, false);
	}
	public void SetEventRebith(OnUpdatePlayerStateEvent playerEvent)
	{
		playerView.ConnectRebirthView(isPlayerOne, playerEvent );
	}

	void EndRebirthAnimation( Spine.AnimationState state, int trackIndex)
	{
		EnableInvincibility(TypePowerUp.NONE);
		playerView.skeletonAnimationBODY.state.End -= EndRebirthAnimation;
		currentIsDie = false;
		SetCanPlayerInteract(true);
	}
	void CmdPlayerLoot(GameObject loot)
	{
		loot.GetComponent<Loot>().SetLootDie();
		// The loot's tag must exactly match a TypeReward name, since Enum.Parse throws on any
		// other tag.
		TypeReward lootType = (TypeReward)Enum.Parse(typeof(TypeReward), loot.tag);
		switch (lootType)
		{
			case TypeReward.LootPieceOfLife:
				playerData.currentPieceOfLifeLooted++;
				playersGlobalData.UpdateLootData(1);
				OnGameEvent(GameEvent.ChallengeUpdated, lootType, playerData.currentFloor, loot, playersGlobalData.currentLoot);
				break;
			case TypeReward.LootPowerJump:
				// Power-jump upgrades are bounded by the length of physics' force table. When the
				// upgrade succeeds, a portal event for the floor is raised, with true for jump
				// here and false for plant below.
				if (playersGlobalData.UpPowerJumpData(playerData.currentFloor, playerPhysics.powerJumpForceTab.Length))
				{
					OnGameEvent(GameEvent.PortalUpdated,SpineEntity.STATE.APPEAR_DISAPPEAR, playerData.currentFloor,1, true);
				}
				break;
				case TypeReward.LootPowerPlant:
					if (playersGlobalData.UpPowerPlantData(playerData.currentFloor))
				{
					OnGameEvent(GameEvent.PortalUpdated, SpineEntity.STATE.APPEAR_DISAPPEAR, playerData.currentFloor, 1, false);
				}
				break;
			case TypeReward.LootPowerAttack:
				playersGlobalData.AddPowerAttackData(1);
				break;
			case TypeReward.LootMysteryObject:
				string[] split = loot.name.Split("_".ToCharArray());
				string[] splitName = split;
				// The mystery index is the number after the last underscore in the loot name plus
				// one. For example, a name ending in "_2" gives index 3.
				int index = (int.Parse(splitName[splitName.Length - 1]) ) + 1;
				playersGlobalData.UpdateMysteryObjectData(index);
				playersGlobalData.dicoDataMystery[index] = true;
				OnGameEvent(GameEvent.ChallengeUpdated, lootType, playerData.currentFloor, loot, playersGlobalData.currentMysteryObject);
				break;
			case TypeReward.LootMoney:
				playerData.currentCoinLooted++;
				playersGlobalData.UpdateMoneyData(1);
				break;
			case TypeReward.LootBonusObject:
				playersGlobalData.UpdateBonusObjectData(1);
				OnGameEvent(GameEvent.ChallengeUpdated, lootType, playerData.currentFloor, loot, playersGlobalData.currentBonusObject);
				break;
			case TypeReward.LootEnergy:
				// As in CmdPlayerHurted, a true result from UpdateEnergyData leads to the Die
				// command.
				if (playerData.UpdateEnergyData(1, true))
				{
					UpdateState(CmdPlayer.Die);
				}
				break;
			case TypeReward.LootLife:
				playersGlobalData.UpdateLifeData(1);
				break;
			case TypeReward.LootSlotEnergy:
				playerData.UpdatePowerUpSlotEnergy();
				break;
			default:
				Debug.LogError("Loot non traité : " + loot.tag);
				break;
		}
	}
	void CmdPlayerHurtSecretSquare(GameObject secretSquare)
	{
		SecretSquare secret = secretSquare.GetComponentInParent<SecretSquare>();

		if (secret != null)
		{
			// After a power jump the square falls and receives the game-event delegate. After a
			// normal jump it is only hurt.
			if(lastJumpIsPowerJump)
			{
				secret.onGameEvent = OnGameEvent;
				secret.InitFall( playerData.currentFloor, 1);
			}
			else
			{
				secret.InitHurt();
			}
		}
	}

	void CmdPlayerInteractWithPortal( bool leave, int indexFloor)
	{
		if (!leave)
		{
			// A portal counts when entered while falling or left while rising. The previous floor
			// is read before SetPowerJumpData and SetPowerPlantData change it, and any plant from
			// that floor is removed.
			if (playerPhysics.GetVerticalVelocity() < 0)
			{
				bool stopTimerFlag = true;
				int previousFloor = playerData.currentFloor;
				playerData.SetPowerJumpData(indexFloor);
				playerData.SetPowerPlantData(indexFloor);

				DestroyPowerPlantGo();

				// The timer stop flag stays true only if the previous floor has no power-jump
				// upgrade and the other player is not placed there. For example, from floor 3 with
				// a value of 1 and no partner, LOOSE_TOP is sent for 2 with stop true.
				if (playersGlobalData.playerfloorsPowerJumpData[previousFloor] > 1 || playersGlobalData.GetPositionOtherPlayerForPortal(isPlayerOne, previousFloor))
				{
					stopTimerFlag = false;
				}
				OnGameEvent(GameEvent.PortalUpdated, SpineEntity.STATE.LOOSE_TOP, previousFloor - 1, stopTimerFlag);


			}
		}
		else
		{
			if (playerPhysics.GetVerticalVelocity() > 0)
			{
				int previousFloor = playerData.currentFloor;
				playerData.SetPowerJumpData(indexFloor);
				playerData.SetPowerPlantData(indexFloor);

				DestroyPowerPlantGo();
				OnGameEvent(GameEvent.PortalUpdated, SpineEntity.STATE.LOOSE_UNDER,previousFloor);
			}
		}
	}

	public Vector2 GetVelocity()
	{
		return playerPhysics.GetVelocity();
	}
	public void PlacePlayerToStartPosition(Vector3 entrancePosition)
	{
		transform.position = entrancePosition;
		gameObject.SetActive(true);
	}

	void SetStatePlayer_Start()
	{
		isEndAttack = true;
		isEndPwPlant = true;
		canPlay = false;
		playerController.InputActivated = false;
		jumpState = false;
		jumpStateInRun = false;
		powerJumpState = false;
		lastJumpIsPowerJump = false;
		currentIsDie = false;
		playerView.canRand = true;

		// -1 marks the invincibility and glide timers as not running; CmdPlayerPlane treats a
		// negative glide timer as not started.
		playerData.currentTimeElapsedBeforeCanBeHurted = -1.0f;
		playerPhysics.currentTimeBeforeEndPlane = -1.0f;

		ResetCandInteractWithDoor();
	}

	public void CmdPlayerPause(bool enable, bool thereIsTwoPlaye, bool canRetry = false, bool updateSplit = true)
	{
		if(isPlayerOne)
		{
			// Only player one owns the global pause UI. Both players pause input and sound, so
			// SetSoundManager must have run before this.
			playerGlobalUI.EnablePause(enable, thereIsTwoPlaye, canRetry, updateSplit);
		}
		playerController.PauseActivated = enable;
		playerSound.SetPause(enable);
	}
	void CmdPlayerInteractWithExitDoor(bool leave, GameObject doorGo =null)
	{
		if(leave)
		{
            // Leaving the current interactable deactivates it and clears it. Leaving a different
            // one only deactivates that object's highlight and tips.
            if (CurrentInteractObject == doorGo)
            {
                {
                    ResetInteractionIsActif_CurrentInteractObject(CurrentInteractObject, false);
                    ResetCandInteractWithDoor();
                }
            }
            //Si était une porte d'interaction-> reset les indéxats
            else if (doorGo != null)
            {
                ResetInteractionIsActif_CurrentInteractObject(doorGo, false);
            }
        }

		else {
            // Entering deactivates the previous interactable, then the tag decides whether this
            // one becomes interactable (isPop). Loot power-ups depend on whether they can be
            // taken, and seller items on price and need. Inventory slots become current and enable
            // storing without exit feedback, and any other tag pops.
            if (doorGo != null)
			{
				if(CurrentInteractObject != null)
				{
					ResetInteractionIsActif_CurrentInteractObject(CurrentInteractObject, false);
				}

				bool isPop = true;
				if(doorGo.tag == InteractElement.LootPowerUp.ToString())
				{
					string namePowerUp = string.Empty;
					bool tmp = false;
					isPop = playerPowerUp.CanTakeThisPowerUp(doorGo, ref namePowerUp, ref tmp);
					if (!ifIsTutorialNotUndisplay && canDisplayPowerUpTips)
					{
						playerGlobalUI.EnableTutorialView(true, namePowerUp, true );
					}
				}
				else if(doorGo.tag == InteractElement.SellerItemPowerUp.ToString() 
					|| doorGo.tag == InteractElement.SellerItemHearth.ToString()
					|| doorGo.tag == InteractElement.SellerItemPWA.ToString())
				{
					string nameStep = string.Empty;
					// Seller items always show their tutorial step. The step name comes from
					// CanInteractWithSellerItem, and interaction is enabled only if the item is
					// affordable and useful.
					isPop = CanInteractWithSellerItem(doorGo, ref nameStep);
					playerGlobalUI.EnableTutorialView(true, nameStep, true);
				}
				else if (doorGo.tag == InteractElement.InventorySlot.ToString())
				{
					canInventoryPowerUp = true;
					playerGlobalUI.EnableTutorialView(true, doorGo.tag, true);
					CurrentInteractObject = doorGo;
					isPop = false;
				}
				if (isPop)
				{
					CurrentInteractObject = doorGo;
					ResetInteractionIsActif_CurrentInteractObject(CurrentInteractObject, true);
					canUseExitDoor = true;
					playerView.EnableExitFeedBack(true, CurrentInteractObject);
				}
			}
	     	else
		    {
			    Debug.LogError("Interaction Not Managed ");
		    }
	    }
	}
	private bool CanInteractWithSellerItem( GameObject interactObject, ref string nameStep)
	{
		bool interact = false;
		int cost = 0;
		if (interactObject != null)
		{
			nameStep = interactObject.tag;
			// nameStep starts as the tag. For a power-up seller it becomes the Spine skin name,
			// which also identifies the power-up type. Any tag other than power-up or heart is
			// priced as SellerItemPWA. A null object returns false.
			if(nameStep == InteractElement.SellerItemPowerUp.ToString())
			{
				SkeletonAnimation skeleton = interactObject.GetComponentInChildren<SkeletonAnimation>();
				if(skeleton != null)
				{
					nameStep = skeleton.skeleton.skin.name;
				}
				cost = ChallengeDataContainer.GetCostObjectPowerUp(interactObject);
				if (playersGlobalData.currentMoney >= cost)
				{
					interact = playerPowerUp.CanTakeThisPowerUp(PlayerPowerUp.GetTypePowerUpFromString(nameStep));
				}
			}
			else if(nameStep == InteractElement.SellerItemHearth.ToString())
			{
				cost = ChallengeDataContainer.GetCostObject(InteractElement.SellerItemHearth);
				if (playersGlobalData.currentMoney >= cost)
				{
					// A heart is offered only when energy is not full, and a SellerItemPWA item
					// only when the shared power attack is not full.
					interact = ! playerData.IsFullEnergy();
				}
			}
			else
			{
				cost = ChallengeDataContainer.GetCostObject(InteractElement.SellerItemPWA);
				if (playersGlobalData.currentMoney >= cost)
				{
					interact = !playersGlobalData.IsFullPowerAttack();
				}
			}
		}
		return interact;
	}
	void ResetInteractionIsActif_CurrentInteractObject(GameObject interactObject,bool enable)
	{
		if(interactObject != null)
		{
			if (interactObject.tag == InteractElement.LootPowerUp.ToString())
			{
				// The LootPowerUp component is looked up on parents first and then on the object
				// itself. The highlight is toggled for this player only.
				LootPowerUp lootPower = interactObject.GetComponentInParent<LootPowerUp>();
				if(lootPower == null)
                {
					lootPower = interactObject.GetComponent<LootPowerUp>();
				}
				lootPower.SetInteractionIsActif(enable, isPlayerOne);
				if(!ifIsTutorialNotUndisplay && ! enable)
				{
					DisableTutorialView(interactObject);
				}
			}
			else if(interactObject.tag == InteractElement.TutorialRock.ToString())
			{

			    DisableTutorialView(interactObject, true);
            }
			else if(interactObject.tag == InteractElement.Mercant.ToString())
			{
				DisableTutorialView(interactObject);
			}
			// Any deactivation also ends inventory storing and hides the seller or inventory tip.
			if(! enable)
			{
				canInventoryPowerUp = false;
				if(interactObject.tag == InteractElement.SellerItemPowerUp.ToString() || 
					interactObject.tag == InteractElement.SellerItemPWA.ToString() || 
					interactObject.tag == InteractElement.SellerItemHearth.ToString() ||
					interactObject.tag == InteractElement.InventorySlot.ToString())
				{
					DisableTutorialView(interactObject);
				}
			}
		}
	}

	public void SetIfIsTutorialNotUndisplay(bool isTutorial)
	{
		ifIsTutorialNotUndisplay = isTutorial;
		Debug.Log(ifIsTutorialNotUndisplay);
	}
	public void SetCanDisplayPowerUpTips(bool enable)
	{
		canDisplayPowerUpTips = enable;
	}
	private void DisableTutorialView(GameObject interactObject, bool animate = false)
	{
		SquareExit currentexit = interactObject.GetComponent<SquareExit>();
		// The object must carry a SquareExit. The tip is hidden only when CanDisableInteraction
		// agrees for this player.
		if (currentexit.CanDisableInteraction(isPlayerOne))
		{
		    playerGlobalUI.EnableTutorialView(false,string.Empty,  animate);
		}
	}
	public void DisableFeedbackInteract(GameObject objectToAdd)
	{
		if (CurrentInteractObject != null && CurrentInteractObject == objectToAdd)
		{
			ResetCandInteractWithDoor();
		}
	}

	void ResetCandInteractWithDoor(bool clearInteractObject = true)
	{
		// Passing false keeps the current object while turning off interaction and feedback. The
		// tutorial rock and merchant branches use this, so a later leave still matches the object
		// and cleans it up.
		if(clearInteractObject)
		{
			CurrentInteractObject = null;
		}
			canUseExitDoor = false;
			canInventoryPowerUp = false;
			playerView.EnableExitFeedBack(false);

	}

	public void ClearPopView()
	{
		playerGlobalUI.EnableTutorialView(false, string.Empty, true);
	}
	void CmdPlayerInteractElement()
	{
		if (CurrentInteractObject != null)
		{
			// The tag must be an InteractElement name, or Enum.Parse throws. Door types raise
			// their switch or ending events, and seller items raise BuySomething.
			InteractElement type =(InteractElement) Enum.Parse(typeof(InteractElement), CurrentInteractObject.tag);
			if (type == InteractElement.SellerDoor)
			{
				OnGameEvent(GameEvent.SwitchToSeller, CurrentInteractObject, playerData.currentFloor, isPlayerOne);
				CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");
            }
            else if (type == InteractElement.SecretDoor)
			{
				OnGameEvent(GameEvent.SwitchToChallengeRoom, CurrentInteractObject, playerData.currentFloor, isPlayerOne);
                CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");

            }
			else if (type == InteractElement.GoToLevelDoor)
			{
				OnGameEvent(GameEvent.SwitchToLevel, CurrentInteractObject);
                CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");

            }
			else if (type == InteractElement.SellerItemHearth || 
			         type == InteractElement.SellerItemPWA ||
			         type == InteractElement.SellerItemLife || 
			         type == InteractElement.SellerItemPowerUp)
			{
				OnGameEvent(GameEvent.BuySomething, type,CurrentInteractObject, isPlayerOne);

			}
			else if (type == InteractElement.ExitDoor)
			{
                OnGameEvent(GameEvent.LevelEnding);
                CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");

            }
			else if(type == InteractElement.TutorialRock)
			{
				GameObject go = CurrentInteractObject;
				// The rock stays current, but interaction is switched off so another press does
				// not retrigger it while its tutorial is open.
				ResetCandInteractWithDoor(false);
				playerGlobalUI.EnableTutorialView(true, go.name,true );
                CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");

            }
			else if ( type == InteractElement.LootPowerUp)
			{
				GameObject go = CurrentInteractObject;
				
					// PowerUpTaked returns null when the power-up is not taken. The sound and the
					// LootPowerUp event happen either way, and only a taken loot is removed from
					// the inventory and marked dead.
					LootPowerUp loot = playerPowerUp.PowerUpTaked(go);
					if(loot != null)
					{
						if(loot.isInventory)
						{
							playersGlobalData.DisInventoryPowerUp(loot.gameObject);
						}
						playerGlobalUI.EnableTutorialView(false, string.Empty, true);
					}
                    CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out");

                    if (loot != null)
                    {
                        loot.SetLootDie();
                    }
					OnGameEvent(GameEvent.LootPowerUp);
			}
			else if (type == InteractElement.PlayerDead)
			{
				// Interacting with a dead partner requests their rebirth and clears the
				// interaction.
				playerView.ClearRebirthInteract();
				OnGameEvent(GameEvent.RebirthPlayer, isPlayerOne);
				ResetCandInteractWithDoor();
			}
			else if(type == InteractElement.Mercant)
			{
				ResetCandInteractWithDoor(false);
				playerGlobalUI.EnableTutorialView(true, CurrentInteractObject.name, true);
			}
		}
		else
		{
			ResetCandInteractWithDoor();
		}
	}
	public void CmdPlayerBuySomething(InteractElement tagType, int costObject, GameObject goSellerPowerUp = null)
	{
		// Money is checked again here. For example, with 10 money and cost 4 the purchase applies
		// and leaves 6, and a cost of 12 does nothing at all.
		if (playersGlobalData.currentMoney >= costObject)
		{
			playersGlobalData.currentMoney -= costObject;
			playerAttack.CreatePowerAttackLoose("coin");

			playerGlobalUI.UpdateMoneyUIText(playersGlobalData.currentMoney.ToString());
			playerData.currentNbrBuying++;

			switch (tagType)
			{
				case InteractElement.SellerItemHearth:
					playerData.UpdateEnergyData(1, true);
					break;
				case InteractElement.SellerItemLife:
					playersGlobalData.UpdateLifeData(1);
					break;
				case InteractElement.SellerItemPWA:
					playersGlobalData.AddPowerAttackData(1);
					break;
				case InteractElement.SellerItemPowerUp:
					// Includes inactive children when looking for the skin. A null goSellerPowerUp
					// would throw here, so it is required for SellerItemPowerUp.
					SkeletonAnimation skeleton = goSellerPowerUp.GetComponentInChildren<SkeletonAnimation>             (true);
					if (skeleton != null)
					{
						TypePowerUp type = PlayerPowerUp.GetTypePowerUpFromString(skeleton.skeleton.skin.name);
						playerPowerUp.PowerUpTaked(type, 1);
					}
				
				break;
			}
			string nameStep = string.Empty;
			// The current item is re-checked after paying. If another purchase is no longer
			// possible, for example energy is now full or money is short, interaction is switched
			// off.
			if (!CanInteractWithSellerItem(CurrentInteractObject, ref nameStep))
			{
				ResetCandInteractWithDoor();
			}
			
                    CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "in_out", false);
			CmdPlayerPlaySound(CmdPlayer.PlayBodySound, "buy", false);

		}
	}

	public void SetCrossDoorState(bool isEntering, bool isAnimated = true, bool physics = false, bool lockPhysics = false, bool forceFlipToRight = false)
	{
		// Only the leaving direction does anything: play stops, tips close, walk or idle plays,
		// gravity is optionally set, physics resets and facing may be forced right.
		if( ! isEntering)
		{
			SetCanPlayerInteract(false, false);
			ClearPopView();
			if (isAnimated)
			{
				playerView.BODY_SetAnimationState(BodyState.WALK, true, 1f, false, 0);
			}
			else
			{
				playerView.BODY_SetAnimationState(BodyState.IDLE, true, 1f, false, 0);
				
			}
			if (physics)
			{
				playerPhysics.LockGravity(lockPhysics);
				
			}
			
			playerPhysics.Reset();
			if (forceFlipToRight)
			{
				ForceFlip(true);
			}
		}
	}

    public void SetCanPlayerInteract(bool canInteract, bool lockPhysics = true)
	{
		ResetCandInteractWithDoor();
		canPlay = canInteract;
		playerController.InputActivated = canInteract;
        // Gravity is locked while interaction is off and unlocked when it is restored, unless
        // lockPhysics is false, as in SetStateCanBeRebirth and SetCrossDoorState.
        if (lockPhysics)
        {
            playerPhysics.LockGravity(!canInteract);
		}

		// Turning play back on refills the bullets, for example after a rebirth or a door
		// crossing.
		if (canInteract)
		{
			playerAttack.ResetBulletRemain();
		}
	}
	#endregion
}
	#endregion
