/*
 * Drives what one player looks like on screen. It manages a Spine body skeleton, separate
 * skeletons for the power jump, power attack and power plant effects, spawned smoke and loot
 * effects, an exit feedback object and a rebirth countdown. InitPlayerView must run first, because
 * it caches the skeletons, finds child objects by name and subscribes the Spine event handlers.
 * Those handlers forward to the callback given to ConnectEventView, so that callback must be set
 * before any animation plays. Per-frame work runs through three optional delegates that Update
 * polls. All animation changes go through SetAnimationState and AddAnimationState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine.UI;

public class PlayerView : MonoBehaviour
{

	/// <summary>
	/// Seconds the rebirth countdown runs before EndRebirth is sent. The same value is the first
	/// text shown on the counter.
	/// </summary>
	public const float TIME_PLAY_CAN_BE_REBIRTH = 9f;

	public GameObject spineContainerGO;
	[Range(1, 5)] public float speed = 1;


	/// <summary>
	/// Time scale for the power attack concentration animation, so 0.5 plays it at half speed.
	/// </summary>
	private float speedPowerAttack = 0.5f;
	/// <summary>
	/// Step added to or taken from the body alpha on each DisplayInvicibleFeedback call. With 0.1,
	/// a full fade from 1 to 0 takes about ten calls.
	/// </summary>
	private float ALPHA_INVINCIBLE = .1f;	
	/// <summary>
	/// Sign of the alpha step: -1 fades out and 1 fades in. It reverses at the bounds 0 and 1.
	/// </summary>
	private int alphaDir = -1;
	public float currentSpeed;
	/// <summary>
	/// Animation name recorded by BODY_HandleEndEvent and later passed to playerEvent by
	/// UpdateStateWait.
	/// </summary>
	private string animationName = string.Empty;

	Skeleton skeletonBODY;

	//ANIMATIONS BODY
	public SkeletonAnimation skeletonAnimationBODY;
	public BodyState currentState;
	/// <summary>
	/// Delay in seconds before the next random idle animation. It is drawn again with bounds 1 and
	/// 4 each time one plays.
	/// </summary>
	private float TimeBeforeNextRand = 1;

	//ANIMATIONS PWA
	public SkeletonAnimation skeletonAnimationPWA;

	public List<string> slots = new List<string>();


	//ANIMATIONS PWJUMP
	Transform parentWorldRootPlayer;
	/// <summary>
	/// Power jump effect object, which PARTSPINE_SwitchParent moves between spineContainerGO and
	/// the world root.
	/// </summary>
	GameObject spineGOPWJUMP;
	public SkeletonAnimation skeletonAnimationPWJUMP;
	/// <summary>
	/// Local position under the container, recorded in InitPlayerView so the jump effect can be put
	/// back after it has been in the world.
	/// </summary>
	Vector3 originPWJUMPPosition;

	//ANIMATIONS PWPLANT
	private bool facingRightGlobal = true;
	public SkeletonAnimation skeletonAnimationPWPLANT;

	//SMOKE EFFECT FOR JUMP
	public SkeletonAnimation skeletonSmokeJump;
	//LOOT EFFECT
	public SkeletonAnimation skeletonEffectLoot;

	// FEEDBACK FOR PLAY
	GameObject playerFeedbackGO;

	//WAIT
	private OnUpdatePlayerStateEvent playerEvent;
	/// <summary>
	/// Set by BODY_HandleEndEvent. It runs once on the next Update and then removes itself.
	/// </summary>
	private OnUpdateStateEvent OnUpdateStateWait;
	private OnUpdateStateEvent OnUpdateRand;
	/// <summary>
	/// Seconds counted toward TimeBeforeNextRand. A value of -1 means the timer is off.
	/// </summary>
	float currentTimeBeforeNextRand;
	/// <summary>
	/// Body animations whose name contains "rand-", filled in InitPlayerView.
	/// </summary>
	Spine.Animation[] listRandAnimation;
	/// <summary>
	/// Absolute horizontal velocity last read by BODY_SetGroundAnimation.
	/// </summary>
	public float xMove;
	public float xMove2;
	public bool canRand;

	//REBIRTH
	private GameObject rebirthInteractGo;
	private Text textCounterRebirth;
	/// <summary>
	/// Seconds elapsed since the rebirth interact was enabled.
	/// </summary>
	private float currentTimeRebirth;
	private OnUpdateStateEvent OnUpdateTimeRebirth;
	private SquareExit interactComponent;

	//DESTROY PA
	private List<GameObject> PWA_listDieToDestroy = new List<GameObject>();

	/// <summary>
	/// Null while the move effect is off. When on, it holds the ghost components added to the body.
	/// </summary>
	private List<SkeletonGhost> sGhost;
	private GameObject bomberPackGo;
	/// <summary>
	/// Bomber pack skeleton, whose alpha is kept in step with the body.
	/// </summary>
	private Skeleton skeletonBomberPack;

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Every Spine handler here calls playerEvent without a null check, so this must be called
	/// before any event fires.
	/// </summary>
	public void ConnectEventView(OnUpdatePlayerStateEvent playerEvent)
	{
		this.playerEvent = playerEvent;
	}

	/// <summary>
	/// Needs InitPlayerView to have found rebirthInteractGo. The object is activated only while the
	/// SquareExit is found and configured, and it is always left inactive.
	/// </summary>
	public void ConnectRebirthView(bool isPlayerOne, OnUpdatePlayerStateEvent playerEvent)
	{
		rebirthInteractGo.SetActive(true);
		interactComponent = rebirthInteractGo.GetComponentInChildren<SquareExit>(true);
		interactComponent.SetPlayerEvent(isPlayerOne, playerEvent);
		rebirthInteractGo.SetActive(false);
	}

	/// <summary>
	/// Expects children named "Feedback", "RebirthInteractGo" and "BomberPack"; lookups that fail
	/// would throw on the next line. Ends by starting the random idle timer.
	/// </summary>
	public void InitPlayerView()
	{
		// BODY
		skeletonBODY = skeletonAnimationBODY.skeleton;

		//CONNECT EVENT
		skeletonAnimationBODY.state.Event += BODY_HandleEvent;
		skeletonAnimationPWA.state.Event += PWA_HandleEvent;

		//PWJUMP
		spineGOPWJUMP = skeletonAnimationPWJUMP.gameObject;
		skeletonAnimationPWJUMP.state.Event += PWJUMP_HandleEvent;

		skeletonAnimationPWPLANT.state.Event += PWPLANT_HandleEvent;

		//FEEDBACK
		playerFeedbackGO = HelperGO.GetGOByNameRecursivlyFromParent("Feedback", gameObject);
		// Only direct children of Feedback get the UI sorting layer at order 100. Deeper
		// descendants keep their own sorting.
		for (int i = 0; i < playerFeedbackGO.transform.childCount; i++)
		{
			Transform child = playerFeedbackGO.transform.GetChild(i);
			Renderer renderLine = child.GetComponent<Renderer>();
			if (renderLine != null)
			{
				renderLine.sortingLayerName = "UI";
				renderLine.sortingOrder = 100;
			}
		}
		playerFeedbackGO.SetActive(false);

		//REBIRTH
		rebirthInteractGo = HelperGO.GetGOByNameRecursivlyFromParent("RebirthInteractGo", gameObject);
		textCounterRebirth = rebirthInteractGo.GetComponentInChildren<Text>(true);
		rebirthInteractGo.SetActive(false);

		// The player's parent serves as the world root that detached and spawned effects are
		// placed under.
		parentWorldRootPlayer = transform.parent;
		originPWJUMPPosition = skeletonAnimationPWJUMP.transform.localPosition;

		//RANDANIMATION
		listRandAnimation = skeletonAnimationBODY.skeletonDataAsset.GetSkeletonData(true).animations.FindAll(anim => anim.name.Contains("rand-")).ToArray();
		ResetRandUpdate(true);

		bomberPackGo = HelperGO.GetGOByNameRecursivlyFromParent("BomberPack", gameObject);
		skeletonBomberPack = bomberPackGo.GetComponent<SkeletonAnimation>().skeleton;
	}

	public void SetSkinPlayer(string skin)
	{
		skeletonBODY.SetSkin(skin);
	}

	/// <summary>
	/// Negates the x scale of the root, the feedback object and the counter text, whatever
	/// facingRightToSet is. Calling it twice therefore mirrors back, while facingRightGlobal just
	/// takes the argument.
	/// </summary>
	public void FlipPlayeView(bool facingRightToSet)
	{
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;

		theScale = playerFeedbackGO.transform.localScale;
		theScale.x *= -1;
		playerFeedbackGO.transform.localScale = theScale;

		theScale = textCounterRebirth.transform.localScale;
		theScale.x *= -1;
		textCounterRebirth.transform.localScale = theScale;

		facingRightGlobal = facingRightToSet;
		// To go to JumpPoly, we need to reset the actual flip...
		if (spineGOPWJUMP.transform.parent == spineContainerGO.transform)
		{
			PWJUMP_ResetFlip();
		}
	}

	/// <summary>
	/// Passes the target facing to HelperGO.SetFacingGo instead of negating scales as FlipPlayeView
	/// does.
	/// </summary>
	public void SetFlipPlayeView(bool facingRightToSet)
	{
		facingRightGlobal = facingRightToSet;
		HelperGO.SetFacingGo(gameObject, facingRightToSet);
		HelperGO.SetFacingGo(playerFeedbackGO, facingRightToSet);
		HelperGO.SetFacingGo(textCounterRebirth.gameObject, facingRightToSet);

		// To go to JumpPoly, we need to reset the actual flip...
		if (spineGOPWJUMP.transform.parent == spineContainerGO.transform)
		{
			PWJUMP_ResetFlip();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Runs in fixed order: wait callback, random idle timer, rebirth countdown.
		if (OnUpdateStateWait != null)
			OnUpdateStateWait();
		if (OnUpdateRand != null)
			OnUpdateRand();
		if (OnUpdateTimeRebirth != null)
			OnUpdateTimeRebirth();
	}

	// BODY
	private void UpdateStateWait()
	{
		// Unsubscribes before notifying, so the callback fires only once per scheduling.
		OnUpdateStateWait -= UpdateStateWait;

		playerEvent(CmdPlayer.EndAttackEventAnimation, animationName);
	}

	/// <summary>
	/// Plays "&lt;state&gt;-start" once and queues "&lt;state&gt;" after it on the same track. For
	/// JUMP that is "jump-start" followed by "jump". This is skipped when track 0 already plays
	/// "&lt;state&gt;". UpdateMoveEffect runs in both cases.
	/// </summary>
	public void BODY_SetAnimationStateWithStart(BodyState playstate, bool isLoop, float timeScale = 1, bool forceSetUpPose = false, int track = 0)
	{
		if ((skeletonAnimationBODY.state.GetCurrent(0) == null
			|| skeletonAnimationBODY.state.GetCurrent(0).animation.name != playstate.ToString().ToLower())
		)
		{
			SetAnimationState(ref skeletonAnimationBODY, playstate.ToString().ToLower() + "-start", false, timeScale, forceSetUpPose, track);
			AddAnimationState(ref skeletonAnimationBODY, playstate.ToString().ToLower(), isLoop, track, 0, forceSetUpPose);
		}

		UpdateMoveEffect(playstate);
	}

	/// <summary>
	/// The lowercased enum name is the animation name, so BodyState.IDLE becomes "idle".
	/// </summary>
	public void BODY_SetAnimationState(BodyState playstate, bool isLoop, float timeScale = 1, bool forceSetUpPose = false, int track = 0)
	{
		SetAnimationState(ref skeletonAnimationBODY, playstate.ToString().ToLower(), isLoop, timeScale, forceSetUpPose, track);
		UpdateMoveEffect(playstate);
	}

	/// <summary>
	/// Unlike the BodyState overloads, the string overloads leave the ghost effect alone.
	/// </summary>
	public void BODY_SetAnimationState(string animationName, bool isLoop, float timeScale = 1, bool forceSetUpPose = false, int track = 0)
	{
		SetAnimationState(ref skeletonAnimationBODY, animationName, isLoop, timeScale, forceSetUpPose, track);
	}

	public void BODY_AddAnimationState(BodyState playstate, bool isLoop, int track = 0, float timeDelay = 0, bool forceSetUpPose = false)
	{
		AddAnimationState(ref skeletonAnimationBODY, playstate.ToString().ToLower(), isLoop, track, timeDelay, forceSetUpPose);
		UpdateMoveEffect(playstate);
	}

	public void BODY_AddAnimationState(string animationName, bool isLoop, int track = 0, float timeDelay = 0, bool forceSetUpPose = false)
	{
		AddAnimationState(ref skeletonAnimationBODY, animationName, isLoop, track, timeDelay, forceSetUpPose);
	}


	void UpdateForRand()
	{
		// -1 marks the timer as disabled, so nothing accumulates.
		if (currentTimeBeforeNextRand != -1)
		{
			if (TimeBeforeNextRand <= currentTimeBeforeNextRand)
			{
				TimeBeforeNextRand = RandomToolUtil.GenBetweenTwoValue(1, 4);
				currentTimeBeforeNextRand = 0;
				// Counting restarts from 0 with a new delay before trying the animation. CanRand
				// may still refuse it.
				BODY_PlayRandAnimation();
			}
			else
			{
				currentTimeBeforeNextRand += Time.deltaTime;
			}
		}
	}

	public void BODY_PlayRandAnimation()
	{
		if (CanRand() && listRandAnimation != null && listRandAnimation.Length > 0)
		{
			// Only the first "rand-" animation found is ever played.
			string animName = listRandAnimation[0].name;
			// Uses track 4, so it plays over the base track 0. ClearRand clears that track.
			BODY_SetAnimationState(animName, false, 1, false, 4);
		}
	}

	public void ClearRand()
	{
		skeletonAnimationBODY.state.ClearTrack(4);
		ResetRandUpdate(false);
	}

	public void ResetRandUpdate(bool enable)
	{
		if (enable)
		{
			currentTimeBeforeNextRand = 0;
			OnUpdateRand = UpdateForRand;
		}
		else
		{
			currentTimeBeforeNextRand = -1;
			OnUpdateRand = null;
		}
	}

	/// <summary>
	/// Returns false when canRand is off, when track 0 is empty, or when track 0 plays "dead" or
	/// "dying".
	/// </summary>
	public bool CanRand()
	{

		if (canRand && skeletonAnimationBODY.state != null && skeletonAnimationBODY.state.GetCurrent(0) != null)
		{
			string actualAnimation = skeletonAnimationBODY.state.GetCurrent(0).animation.name;
			return actualAnimation != BodyState.DEAD.ToString().ToLower() && actualAnimation != BodyState.DYING.ToString().ToLower();
		}
		return false;
	}

	/// <summary>
	/// Moves every Spine skeleton under the container, including inactive ones, and the body's
	/// parts renderers to newLayer. The feedback object always goes to "UIPlayer2".
	/// </summary>
	public void SetLayer(String newLayer)
	{
		SkeletonAnimation[] arrayAnim = spineContainerGO.GetComponentsInChildren<SkeletonAnimation>(true);
		foreach (SkeletonAnimation anim in arrayAnim)
		{
			HelperGO.SetLayer(newLayer, anim.gameObject);
		}

		SkeletonPartsRenderer[] arrayParts = skeletonAnimationBODY.GetComponentsInChildren<SkeletonPartsRenderer>(true);
		foreach (SkeletonPartsRenderer part in arrayParts)
		{
			HelperGO.SetLayer(newLayer, part.gameObject);
		}

		// FEEDBACK
		HelperGO.SetLayerRecursivly("UIPlayer2", playerFeedbackGO);
	}

	public void BODY_SetStartGameState()
	{
		ResetColorAndAlpha();
		BODY_SetAnimationState(BodyState.IDLE, true);
	}

	/// <summary>
	/// Picks idle or balance when there is no input or speed is at most 0.0001. Picks walk while
	/// walking or at speed up to MAX_SPEED_HORI + 2. Otherwise it picks run.
	/// </summary>
	public void BODY_SetGroundAnimation(PlayerManager player, PlayerPhysics physics, bool isWalking, bool forceSetUpPose = false)
	{
		xMove = Math.Abs(physics.GetVelocity().x);

		if (player.xaxisval == 0 || xMove <= 0.0001f)
		{
			// Idle needs both ground probes. With only one or none it shows balance.
			if (player.grounded1 && player.grounded2)
				BODY_SetAnimationState(BodyState.IDLE, true, 0.75f, forceSetUpPose);
			else
				BODY_SetAnimationState(BodyState.BALANCE, true, 0.75f, forceSetUpPose);
		}
		else if (isWalking || xMove <= physics.MAX_SPEED_HORI + 2)
		{
			// Walk speed follows velocity with a floor of 0.5. For example, xMove 2 and maxSpeed 8
			// give 0.25, which is raised to 0.5.
			float timeScale = xMove / physics.maxSpeed;
			if (timeScale < 0.5f)
			{
				timeScale = 0.5f;
			}
			BODY_SetAnimationState(BodyState.WALK, true, timeScale, forceSetUpPose);
		}
		else
		{
			xMove = Math.Abs(physics.GetVelocityFixedUpdate().x);
			// Run uses the fixed-update velocity. For example, speed 1, xMove 10 and maxSpeed 8
			// give 10 / 10 = 1.0.
			currentSpeed = speed * (xMove / (physics.maxSpeed * 1.25f));
			BODY_SetAnimationState(BodyState.RUN, true, currentSpeed, forceSetUpPose);
		}
	}

	/// <summary>
	/// EndAttack and EndPowerPlant forward the name of the animation on the firing track.
	/// SoundEvent forwards its string payload. Any other event name is ignored.
	/// </summary>
	void BODY_HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{

		switch (e.Data.name)
		{
			case "EndAttack":
				playerEvent(CmdPlayer.EndAttackEventAnimation, state.GetCurrent(trackIndex).animation.name);
				break;
			case "EndPowerPlant":
				playerEvent(CmdPlayer.EndPowerPlantEventAnimation, state.GetCurrent(trackIndex).animation.name);
				break;
			case "SoundEvent":
				string soundName = e.String;

				if (soundName == "jump")
				{
					// A "jump" sound is randomly swapped for "touch_ground", giving two variants.
					soundName = RandomToolUtil.GenRandBool() ? "jump" : "touch_ground";
				}
				playerEvent(CmdPlayer.PlayBodySound, soundName);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Removes itself from End, records the ended track's animation and schedules UpdateStateWait.
	/// The end-of-attack notice therefore reaches playerEvent on the next Update, not inside the
	/// Spine callback.
	/// </summary>
	void BODY_HandleEndEvent(Spine.AnimationState state, int trackIndex)
	{
		skeletonAnimationBODY.state.End -= BODY_HandleEndEvent;
		OnUpdateStateWait += UpdateStateWait;
		animationName = state.GetCurrent(trackIndex).animation.name;
	}

	//POWERJUMP TECHNO
	public void PWJUMP_TECHNO_SetAnimationState(PowerKeyState powerJumpState, bool isLoop, int lvl, float timeScale = 1, bool forceSetUpPose = false)
	{
		// Only CONCENTRATION and DIE with lvl above 0 play, as "<state>_lvl<lvl>"; CONCENTRATION
		// at lvl 2 gives "concentration_lvl2". Set-up pose is always forced, whatever
		// forceSetUpPose says. Other states do nothing.
		string nameAnim = powerJumpState.ToString().ToLower();
		if (powerJumpState == PowerKeyState.CONCENTRATION || powerJumpState == PowerKeyState.DIE)
		{
			if (lvl > 0)
			{
				nameAnim = nameAnim + "_lvl" + lvl;
				SetAnimationState(ref skeletonAnimationPWJUMP, nameAnim, isLoop, timeScale, true, 0);
			}
		}
	}

	void PWJUMP_HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		playerEvent(CmdPlayer.PowerJumpEvent, e.Data.name);
	}

	/// <summary>
	/// Clearing every track and returning to set-up pose leaves the effect showing no animation.
	/// </summary>
	public void PWJUMP_TECHNO_SetEndContration()
	{
		skeletonAnimationPWJUMP.state.ClearTracks();
		skeletonAnimationPWJUMP.skeleton.SetToSetupPose();
	}

	//POWERPLANT TECHNO
	public void PWPLANT_TECHNO_SetAnimationState(PowerPlantState powerPlantState, bool isLoop, int lvl, float timeScale = 1, bool forceSetUpPose = false)
	{
		string nameAnim = powerPlantState.ToString().ToLower();
		if (powerPlantState == PowerPlantState.CONCENTRATION || powerPlantState == PowerPlantState.DIE)
		{
			if (lvl > 0)
			{
				// Level is capped at 5, so DIE at lvl 7 plays "die_lvl5". The jump version has no
				// cap.
				lvl = (lvl <= 5) ? lvl : 5;
				nameAnim = nameAnim + "_lvl" + lvl;
				SetAnimationState(ref skeletonAnimationPWPLANT, nameAnim, isLoop, timeScale, true, 0);
			}
		}
	}

	void PWPLANT_HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		playerEvent(CmdPlayer.PowerPlantEvent, e.Data.name);
	}

	public void PWPLANT_TECHNO_SetEndContration()
	{
		skeletonAnimationPWPLANT.state.ClearTracks();
		skeletonAnimationPWPLANT.skeleton.SetToSetupPose();
	}

	//POWERATTACK TECHNO
	public void PWA_TECHNO_SetAnimationState(PowerAttackState powerAttackState, int lvl)
	{
		string nameAnim = powerAttackState.ToString().ToLower();
		if (powerAttackState == PowerAttackState.DIE)
		{
			if (lvl > 0)
			{
				nameAnim = nameAnim + "_lvl" + lvl;
				SetAnimationState(ref skeletonAnimationPWA, nameAnim, false, 2, true, 0);
			}
		}
		else if (powerAttackState == PowerAttackState.CONCENTRATION)
		{
			if (lvl > 0)
			{
				nameAnim = nameAnim + "_lvl" + lvl;
				SetAnimationState(ref skeletonAnimationPWA, nameAnim, false, speedPowerAttack, true, 0);
			}
		}
	}

	public void PWA_TECHNO_SetEndContration()
	{
		skeletonAnimationPWA.state.ClearTracks();
		skeletonAnimationPWA.skeleton.SetToSetupPose();
	}

	void PWA_HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		playerEvent(CmdPlayer.EventPowerAttack, e.Data.name);
	}

	/// <summary>
	/// For POWER_ATTACK, args must be level (int), isInFull (bool), bullet position (Vector3) and
	/// isHighBullet (bool), in that order; other types make the casts throw. POWER_JUMP ignores
	/// args.
	/// </summary>
	public void PARTSPINE_SwitchParent(bool isInWorld, PartSpine partSpine, params System.Object[] args)
	{
		switch (partSpine)
		{
			case PartSpine.POWER_JUMP:
				if (isInWorld)
				{
					// The effect is detached into the world root and its BoneFollower disabled, so
					// it no longer tracks the body bone.
					spineGOPWJUMP.transform.parent = parentWorldRootPlayer;
					spineGOPWJUMP.GetComponent<BoneFollower>().enabled = false;
				}
				else
				{
					// On reattach the stored local position is restored, bone following resumes
					// and the flip is reapplied for the current facing.
					spineGOPWJUMP.transform.parent = spineContainerGO.transform;
					spineGOPWJUMP.transform.localPosition = originPWJUMPPosition;
					spineGOPWJUMP.GetComponent<BoneFollower>().enabled = true;
					PWJUMP_ResetFlip();
				}
				break;
			case PartSpine.POWER_ATTACK:
				int level = (int)args[0];
				bool isInFull = (bool)args[1];
				Vector3 posBullet = (Vector3)args[2];
				bool isHighBullet = (bool)args[3];

				GameObject pwaDieGO = CreateCopyPWAAtPosition(posBullet);

				if (isHighBullet)
				{
					// A high bullet is turned -90 degrees on z when facing right and +90 when
					// facing left.
					pwaDieGO.transform.Rotate(0, 0, (facingRightGlobal) ? -90 : 90);
				}
				else if (isInFull)
				{
					// In full mode a second, x-mirrored copy sits one unit behind the bullet,
					// against the facing direction.
					GameObject pwaDieGO2 = CreateCopyPWAAtPosition(posBullet);
					Vector3 posPWA2 = pwaDieGO2.transform.position;
					posPWA2.x += (facingRightGlobal) ? -1 : 1;
					pwaDieGO2.transform.position = posPWA2;
					Vector3 theScale = pwaDieGO2.transform.localScale;
					theScale.x *= -1;
					pwaDieGO2.transform.localScale = theScale;

					InitPWAToDie(pwaDieGO2, level);
				}

				InitPWAToDie(pwaDieGO, level);
				break;
		}
	}

	/// <summary>
	/// Parenting the copy to the original first makes its local scale and rotation match the
	/// original. Reparenting with worldPositionStays true then keeps that world orientation under
	/// the world root before it is moved to the bullet.
	/// </summary>
	GameObject CreateCopyPWAAtPosition(Vector3 posBullet)
	{
		GameObject go = UnityEngine.GameObject.Instantiate(skeletonAnimationPWA.gameObject);
		go.transform.SetParent(skeletonAnimationPWA.transform);
		// Evite d h rit de l'echelle du player
		go.transform.localScale = skeletonAnimationPWA.transform.localScale;
		go.transform.localRotation = skeletonAnimationPWA.transform.localRotation;

		go.transform.SetParent(parentWorldRootPlayer, true);
		go.transform.position = posBullet;
		return go;
	}

	public void CreateSmokeJump()
	{
		if (skeletonSmokeJump != null)
		{
			GameObject smokeJumpGO = GameObject.Instantiate(skeletonSmokeJump.gameObject);
			smokeJumpGO.transform.SetParent(skeletonSmokeJump.transform);
			smokeJumpGO.transform.localRotation = skeletonSmokeJump.transform.localRotation;
			smokeJumpGO.transform.SetParent(parentWorldRootPlayer, true);
			smokeJumpGO.transform.position = skeletonSmokeJump.transform.position;
			Vector3 theScale = skeletonSmokeJump.transform.localScale;
			// Same parent-then-detach pattern as the power attack copies. The x scale sign follows
			// facing while keeping its magnitude.
			theScale.x = Math.Abs(theScale.x) * ((facingRightGlobal) ? 1 : -1);
			smokeJumpGO.transform.localScale = theScale; ;
			SpineManager.AddDestroyComponent(smokeJumpGO, "idle");
		}
	}

	public void CreateLootEffect(TypeReward typeReward)
	{
		if (skeletonEffectLoot != null)
		{
			GameObject lootEffectGO = GameObject.Instantiate(skeletonEffectLoot.gameObject);
			lootEffectGO.SetActive(true);
			lootEffectGO.transform.SetParent(skeletonEffectLoot.transform);
			lootEffectGO.transform.localRotation = skeletonEffectLoot.transform.localRotation;
			lootEffectGO.transform.SetParent(skeletonEffectLoot.transform.parent, true);
			lootEffectGO.transform.position = skeletonEffectLoot.transform.position;
			Vector3 theScale = skeletonSmokeJump.transform.localScale;
			theScale.x = Math.Abs(theScale.x) * ((facingRightGlobal) ? 1 : -1);
			lootEffectGO.transform.localScale = theScale; ;
			// Each reward type picks a skin on the copy. Energy and life also request a sound, and
			// unlisted types keep the default skin.
			switch (typeReward)
			{
				case TypeReward.LootEnergy:
					playerEvent(CmdPlayer.PlayEffectSound, "obtained");
					SpineManager.SetSkin(lootEffectGO, "heart");
					break;
				case TypeReward.LootPowerAttack:
					SpineManager.SetSkin(lootEffectGO, "powerattack");
					break;
				case TypeReward.LootPowerJump:
					SpineManager.SetSkin(lootEffectGO, "powerjump");
					break;
				case TypeReward.LootPowerPlant:
					SpineManager.SetSkin(lootEffectGO, "powerplant");
					break;
				case TypeReward.LootLife:
					playerEvent(CmdPlayer.PlayEffectSound, "life_obtained");
					SpineManager.SetSkin(lootEffectGO, "life");
					break;
			}
			SpineManager.AddDestroyComponent(lootEffectGO, "idle");
		}
	}

	/// <summary>
	/// Level 0 plays "die_lvl1" at half scale. Removing the BoneFollower keeps the copy where it
	/// spawned. The copy is queued for DestroyPowerAttackDie, which is registered on its End event.
	/// </summary>
	void InitPWAToDie(GameObject pwaDie, int concentration)
	{
		int lvlConcentr = concentration;
		SkeletonAnimation skeletonAnim = pwaDie.GetComponent<SkeletonAnimation>();
		if (concentration == 0)
		{
			lvlConcentr = 1;
			skeletonAnim.transform.localScale = skeletonAnim.transform.localScale / 2;
		}
		Destroy(pwaDie.GetComponent<BoneFollower>());
		string nameAnim = PowerAttackState.DIE.ToString().ToLower();
		nameAnim = nameAnim + "_lvl" + lvlConcentr;
		SetAnimationState(ref skeletonAnim, nameAnim, false, 2, true, 0);
		skeletonAnim.state.End += DestroyPowerAttackDie;
		PWA_listDieToDestroy.Add(pwaDie);
	}

	/// <summary>
	/// Each End destroys the oldest queued copy, whichever state fired, and does nothing on an
	/// empty list.
	/// </summary>
	void DestroyPowerAttackDie(Spine.AnimationState state, int trackIndex)
	{
		if (PWA_listDieToDestroy != null && PWA_listDieToDestroy.Count > 0)
		{
			GameObject pwaDieGO = PWA_listDieToDestroy[0];
			PWA_listDieToDestroy.RemoveAt(0);
			Destroy(pwaDieGO);
		}
	}

	/// <summary>
	/// Keeps the x magnitude but makes it negative when facing right and positive when facing left.
	/// </summary>
	void PWJUMP_ResetFlip()
	{
		Vector3 scale = spineGOPWJUMP.transform.localScale;
		scale.x = Math.Abs(spineGOPWJUMP.transform.localScale.x) * ((facingRightGlobal) ? -1 : 1);
		spineGOPWJUMP.transform.localScale = scale;
	}

	// FLOW
	public void EndDyingEvent()
	{
		BODY_SetAnimationState(BodyState.DEAD, false, 1, false);
	}

	public void InitInvincibleFeedback()
	{
		BODY_SetAnimationState(BodyState.HURT, false, 1, false);
	}

	/// <summary>
	/// When enabled, the feedback moves to the world root and, if given, to interactGo's position.
	/// When disabled it returns under the player.
	/// </summary>
	public void EnableExitFeedBack(bool enable, GameObject interactGo = null)
	{
		playerFeedbackGO.SetActive(enable);
		if (enable)
		{
			playerFeedbackGO.transform.SetParent(parentWorldRootPlayer);
			if (interactGo != null)
			{
				playerFeedbackGO.transform.position = interactGo.transform.position;
			}
		}
		else
		{
			playerFeedbackGO.transform.SetParent(transform);
		}
	}

	//HELPER FUNCTION FOR ANIMATION
	public void SetAnimationState(ref SkeletonAnimation skeletonAnimation, String nameAnimation, bool isLoop, float timeScale = 1, bool forceSetUpPose = false, int track = 0)
	{
		if (nameAnimation != skeletonAnimation.AnimationName)
		{
			skeletonAnimation.state.SetAnimation(track, nameAnimation, isLoop);
			if (forceSetUpPose)
			{
				skeletonAnimation.skeleton.SetToSetupPose();
			}
		}

		if(skeletonAnimation.state.GetCurrent(track) != null)
		{
			skeletonAnimation.state.GetCurrent(track).TimeScale = timeScale;
		}		
	}

	/// <summary>
	/// Queues after the track's current entry with the given delay. The set-up pose reset happens
	/// now, not when the queued animation starts.
	/// </summary>
	public void AddAnimationState(ref SkeletonAnimation skeletonAnimation, String nameAnimation, bool isLoop, int indexTrack = 0, float timeDelay = 0 , bool forceSetUpPose = false)
	{
		skeletonAnimation.state.AddAnimation(indexTrack, nameAnimation, isLoop, timeDelay);
		if (forceSetUpPose)
		{
			skeletonAnimation.skeleton.SetToSetupPose();
		}
	}

	/// <summary>
	/// Resets the body pose, starts a new empty destroy queue and turns off the rebirth interact.
	/// </summary>
	public void Reset()
	{
		skeletonAnimationBODY.skeleton.SetToSetupPose();
		PWA_listDieToDestroy = new List<GameObject>();
		EnableRebirthInteract(false);
	}

	/// <summary>
	/// Each call restarts elapsed time at 0 and always clears the SquareExit if one was connected.
	/// </summary>
	public void EnableRebirthInteract(bool enable)
	{
		currentTimeRebirth = 0;
		rebirthInteractGo.SetActive(enable);
		if (enable)
		{
			textCounterRebirth.text = TIME_PLAY_CAN_BE_REBIRTH.ToString();
			OnUpdateTimeRebirth = UpdateTimeRebirth;
		}
		else
		{
			OnUpdateTimeRebirth = null;
		}
		ClearRebirthInteract();
	}

	public void ClearRebirthInteract()
	{
		if (interactComponent != null)
		{
			interactComponent.ClearSquareExit();
		}
	}

	void UpdateTimeRebirth()
	{
		
		if (currentTimeRebirth < PlayerView.TIME_PLAY_CAN_BE_REBIRTH)
		{
			currentTimeRebirth += Time.deltaTime;
			// Shows floor(9 - elapsed) + 1. After 0.3 s that is floor(8.7) + 1 = 9, and after 8.5
			// s it is 1.
			textCounterRebirth.text = ((int)Mathf.FloorToInt(TIME_PLAY_CAN_BE_REBIRTH - currentTimeRebirth) + 1) + string.Empty;
		}
		else
		{
			playerEvent(CmdPlayer.EndRebirth);
			// Disabling clears the delegate, so EndRebirth is sent once per countdown.
			EnableRebirthInteract(false);
		}
	}

	// HELPER FUNCTION
	public void EnableMoveffect(bool enable, int level = 1)
	{
		if (enable)
		{
			if (sGhost == null)
			{
				sGhost = new List<SkeletonGhost>();
				sGhost.Add(skeletonAnimationBODY.gameObject.AddComponent<SkeletonGhost>());
			}

			if (level > 1)
			{
				foreach (SkeletonGhost ghost in sGhost)
				{
					ghost.fadeSpeed = 15f - ((level - 1) * 2.5f);
				}
			}
			else
			{
				foreach (SkeletonGhost ghost in sGhost)
				{
					ghost.fadeSpeed = 15f;
				}
			}
			SetEnableGhost(true);
		}
		else
		{
			if (sGhost != null)
			{
				while (sGhost.Count > 0)
				{
					SkeletonGhost ghost = sGhost[0];
					sGhost.RemoveAt(0);
					Destroy(ghost);
				}
			}
			sGhost = null;
		}
	}

	/// <summary>
	/// Ghosts show only for movement states and are hidden for all others. Nothing happens while
	/// the effect is off.
	/// </summary>
	public void UpdateMoveEffect(BodyState state)
	{
		if (sGhost != null)
		{
			switch (state)
			{
				case BodyState.WALK:
				case BodyState.RUN:
				case BodyState.JUMP:
				case BodyState.FALL:
				case BodyState.GLIDE:
				case BodyState.POWERJUMP:
					SetEnableGhost(true);
					break;
				default:
					SetEnableGhost(false);
					break;
			}
		}
	}

	private void SetEnableGhost(bool enable)
	{
		if (sGhost != null)
		{
			foreach (SkeletonGhost ghost in sGhost)
			{
				ghost.enabled = enable;
			}
		}
	}

	/// <summary>
	/// Clamps the factor to [0, 1] and writes it to r, g and b: 0 gives black and 1 a white tint.
	/// Alpha is untouched.
	/// </summary>
	public void SetBlackFactor(float factor)
	{
		factor = (factor > 1) ? 1 : factor;
		factor = (factor < 0) ? 0 : factor;
		skeletonBODY.r = factor;
		skeletonBODY.g = factor;
		skeletonBODY.b = factor;
	}

	public void SetAlphaView(float alpha)
	{
		skeletonBODY.a = alpha;
		if (skeletonBomberPack != null)
		{
			skeletonBomberPack.a = alpha;
		}
	}

	/// <summary>
	/// Restores full alpha on body and bomber pack and a white tint on the body.
	/// </summary>
	public void ResetColorAndAlpha()
	{
		SetAlphaView(1);
		skeletonBODY.r = Color.white.r;
		skeletonBODY.g = Color.white.g;
		skeletonBODY.b = Color.white.b;
	}

	/// <summary>
	/// Sets the body's alpha as well as its tint, unlike SetBlackFactor. The bomber pack keeps its
	/// alpha.
	/// </summary>
	public void SetColor(Color color)
	{
		skeletonBODY.a = color.a;
		skeletonBODY.r = color.r;
		skeletonBODY.g = color.g;
		skeletonBODY.b = color.b;
	}

	public void SetRandColor()
	{
		skeletonBODY.SetColor(RandomToolUtil.GetRandomColor(1f));
	}

	/// <summary>
	/// Alpha ping-pongs by 0.1 per call: from 1 it goes 0.9, 0.8 and so on toward 0, then rises
	/// again. Direction is checked before the step, so alpha can land one step past a bound before
	/// turning. Returns the alpha just set.
	/// </summary>
	public float DisplayInvicibleFeedback()
	{
		if (skeletonBODY.a <= 0)
		{
			alphaDir = 1;
		}
		else if (skeletonBODY.a >= 1)
		{
			alphaDir = -1;
		}
		float newAlpha = skeletonBODY.a + (ALPHA_INVINCIBLE * alphaDir);
		SetAlphaView(newAlpha);
		return newAlpha;
	}
}
