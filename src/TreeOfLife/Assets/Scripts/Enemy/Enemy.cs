/*
 * Runs an enemy's states, damage, timed status effects and player detection on top of SpineEntity.
 * Detector objects call back into ProcessDetectPlayer, which picks a behavior, may flip or aim it,
 * and switches state, while a cooldown stops repeat detections. UpdateState runs two optional
 * delegates each tick: the effect timer set by EnableEffect and the detection cooldown set by
 * OnEndDetectState, each cleared when it ends. Death goes through SetCurrentState(DIE);
 * OnChangeState then destroys the object, and CleanEntityForDie ends effects, turns off detectors
 * and reports the kill once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using Spine;
using Spine.Unity;
using com.ootii.Messages;

public class Enemy : SpineEntity
{
	/// Constantes
	public const float TIME_EFFECT_ON_ENEMY = 7;
	/// <summary>
	/// Seconds between poison ticks. With a duration of 7 seconds, ticks land near 2, 4 and 6
	/// seconds, so about three hits.
	/// </summary>
	public const float TIME_APPLY_EFFECT_ON_ENEMY = 2;
	public const int POISON_HURT_EFFECT = 1;


	/// Entity Data
	[Header("Difficulty")]
	[RangeCustom(1,100)]
	public float difficulty;

	/// <summary>
	/// Extra margins passed to HelperGO.AddCameraDetectView by InitCameraDetect.
	/// </summary>
	[Header("CameraViewDetect")]
	public float distanceToAddX = 0;
	public float distanceToAddY = 0;

	/// <summary>
	/// Picks which axes ForcePowerJumpPos pins on the PowerJump child.
	/// </summary>
	public bool isFlyEntity;

	[Header("Enemy Properties")]
	public int life = 1;

	public int playerDamage = 1;

	[Header("Platform Gen Properties")]
	bool havePowerJumpEnemy = false;

	public RuleObject needRuleObject = RuleObject.Empty;

	[Header("Detector Properties")]
	public List<GameObject> detectors;

	[Range(0,10)]
	public float waitTimeBeforeNextDetect;
	/// <summary>
	/// -1 means no detection cooldown is pending; 0 and up counts toward waitTimeBeforeNextDetect.
	/// </summary>
	float currentTimeBeforeNextDetect = -1;
	/// <summary>
	/// When not NONE, detections only act while the current behavior is in this state.
	/// </summary>
	public SpineEntity.STATE allowStateDetector = SpineEntity.STATE.NONE;

	/// <summary>
	/// Runs each UpdateState while a detection cooldown is counting.
	/// </summary>
	protected OnUpdateStateEvent OnUpdateTimeBeforeNextDetect = null;

	public bool returnToOriginWhenEndDetect = false;

	/// <summary>
	/// Last object a detector reported, cleared when a detector reports null;
	/// ProcessEnableNextDetect only returns to origin when this is null.
	/// </summary>
	GameObject currentDetectedGo = null;

	[Header("Effect Properties")]
	public bool canBeAffectedByEffect = true;
	/// <summary>
	/// Only one effect is active at a time; NONE means none.
	/// </summary>
	TypeBlast currentEffect = TypeBlast.NONE;
	float currentTimeEffect = 0;
	float currentTimeApplyEffect = 0;
	/// <summary>
	/// Effect duration timer, set while an effect is active.
	/// </summary>
	protected OnUpdateStateEvent OnUpdateTimeEffect = null;
	/// <summary>
	/// Per-tick effect action (poison only), driven from UpdateTimeEffect.
	/// </summary>
	protected OnUpdateStateEvent OnUpdateApplyEffect = null;
	/// <summary>
	/// The effect's visual object; EnableEffectView destroys the old one before making another.
	/// </summary>
	GameObject effectGo = null;
	public float soundIntensity = 1;

	ChildManager childManager;

	/// Change GO Data
	GameObject prefabTransformation;

	/// -> Enemy Pos on floor

	[HideInInspector]
	public int indexFloor;


	/// Events
	public OnGameEvent onGameEvent;

	public override int SetOrderLayer(int orderLayerIndex)
	{
		// The base returns the last index it used, and the power jump takes the next one. If the
		// base returns 5, the power jump gets 6 and 6 is returned to the caller.
		orderLayerIndex = base.SetOrderLayer(orderLayerIndex);
		if(havePowerJumpEnemy){
			orderLayerIndex++;
			spineManager.SetPowerJumpOrderLayer(orderLayerIndex);
		}
		return orderLayerIndex;
	}

	public bool IsPowerJumpEnemy()
	{
		return this.havePowerJumpEnemy;
	}

	protected override void CleanEntityForDie()
	{
		base.CleanEntityForDie();

		// Passing false resets speed and timers without going through EnableEffectView.
		if(currentEffect != TypeBlast.NONE){
			DisableEffect(false);
		}

		// Dropping the cooldown delegate stops a pending return-to-origin after death.
		OnUpdateTimeBeforeNextDetect = null;
		this.EnableDetector(false);

		if(onGameEvent != null){
			onGameEvent(GameEvent.ChallengeUpdated,TypeReward.KillEnemy,indexFloor,gameObject);
			// Cleared after firing, so the kill is reported at most once.
			onGameEvent = null;
		}
	}

	//INIT FUNCTIONS.
	public override void InitStateEntity ()
	{
		base.InitStateEntity();

		// Each detector gets ProcessDetectPlayer as its callback; a detector without
		// EnemyEventPlayerDetect only logs an error.
		if(detectors != null && detectors.Count > 0){
			foreach(GameObject detector in detectors){
				EnemyEventPlayerDetect script = detector.GetComponent<EnemyEventPlayerDetect>();
				if(script != null){
					script.InitDetector( new OnDetectEvent(ProcessDetectPlayer));
				}
				else{
					Debug.LogError("Event Detector - Missing Component" , gameObject);
				}
			}
		}

		childManager = GetComponent<ChildManager>();
		if(childManager != null){
			childManager.InitChildManager( HelperGO.GetGOByNameRecursivlyFromParent("ShieldContainer",gameObject) );
		}
	}
		

	void EnableDetector(bool enable)
	{
		if(detectors != null && detectors.Count > 0){
			foreach(GameObject detector in detectors){
				EnemyEventPlayerDetect script = detector.GetComponent<EnemyEventPlayerDetect>();
				if(script != null){
					script.enabled = enable;
				}
			}
		}
	}

	public void InitEnemyData(bool isPowerJumpEnemy, GameObject powerJumpPrefab)
	{
		// A null prefab keeps the spine manager's current power jump prefab.
		if(powerJumpPrefab != null){
			this.spineManager.powerJumpPrefab = powerJumpPrefab;
		}
		this.havePowerJumpEnemy = isPowerJumpEnemy;
		if(havePowerJumpEnemy){
			this.spineManager.AddChildSkeletonFromBoneName("PowerJump");
			ForcePowerJumpPos();
		}
	}

	public void ForcePowerJumpPos()
	{
		// Flying circular movers and flying enemies with Attack_Movement pin both X and Y of the
		// PowerJump child, ground MoveJump_Behavior1 enemies pin only Y, and other movers pin
		// nothing. A PowerJump child is expected in the cases that pin.
		Move_Behavior1 script = this.GetComponent<Move_Behavior1>();
		if(script != null){
			if(this.isFlyEntity){
				if(script is MoveFlyCircular_Behavior){
					PowerJump powerJumpScript = this.GetComponentInChildren<PowerJump>(true);
					powerJumpScript.SetForceXPosition(this.transform.position.x);

					powerJumpScript.SetForceYPosition(this.transform.position.y);
				}else if(GetComponent<Attack_Movement>() != null){
					PowerJump powerJumpScript = this.GetComponentInChildren<PowerJump>(true);
					powerJumpScript.SetForceXPosition(this.transform.position.x);
					powerJumpScript.SetForceYPosition(this.transform.position.y);
				}
			}
			else{
				if(script is MoveJump_Behavior1){
					PowerJump powerJumpScript = this.GetComponentInChildren<PowerJump>(true);
					powerJumpScript.SetForceYPosition(this.transform.position.y);
				}
			}
		}
	}

	public void InitCameraDetect(bool viewIsEnableAtStart)
	{
		HelperGO.AddCameraDetectView(this.gameObject, viewIsEnableAtStart,distanceToAddX,distanceToAddY);
	}

	public override bool InitFlip()
	{
		// Flips half the time when auto flip is on; the return value tells whether a flip
		// happened.
		if(isAutoFlip && RandomToolUtil.GenRandBool())
		{
			FlipX();
			return true;
		}
		return false;
	}

	/// Update and Event
	public override void UpdateState(Abstract_Behavior currentStateBehavior)
	{
		base.UpdateState(currentStateBehavior);

		// The effect timer runs before the detection cooldown, so poison damage in a tick comes
		// before any detection change.
		if(OnUpdateTimeEffect != null){
			OnUpdateTimeEffect();
		}
		if(OnUpdateTimeBeforeNextDetect != null){
			OnUpdateTimeBeforeNextDetect();
		}
	}

	protected override void OnChangeState()
	{
		// DIE skips the end-of-animation hook and destroys the object. Other states draw a random
		// next state; NONE means the choices are used up, so they are restored and drawn again.
		if( currentStateBehavior.behaviorState != SpineEntity.STATE.DIE){
			currentStateBehavior.OnEndAnimationState();
		}

		switch(currentStateBehavior.behaviorState){

		case SpineEntity.STATE.DIE:
			Destroy(this.gameObject);
			break;


		default:
			SpineEntity.STATE txtStateToSwitch = currentStateBehavior.GetRandGoToNextState();

			if(txtStateToSwitch == SpineEntity.STATE.NONE){
				currentStateBehavior.RestoreNextState();
				txtStateToSwitch = currentStateBehavior.GetRandGoToNextState();
			}
			SetCurrentState(txtStateToSwitch);

			break;

		}
		// Cleared so this handler runs once per state change.
		OnChangeStateEvent = null;
	}

	protected override void StateAskRandAnimation(params object[] args)
	{
		if( currentStateBehavior.behaviorState != SpineEntity.STATE.DIE ){
			if(args != null && args.Length > 0){
				bool success = true;
				Abstract_Behavior ask = (Abstract_Behavior)args[0];
				// APPEAR_DESAPPEAR_ON_PLACE gets no random animation, yet OnAskRandSuccess is
				// still called below.
				switch(ask.behaviorState){

				case SpineEntity.STATE.APPEAR_DESAPPEAR_ON_PLACE :
					Debug.LogError("Not rand in this state");
					break;
				default:
					if(ask.isRandBehavior){
						spineManager.SetRandAnimation(ask.GetRandNameAnimation());
					}
					break;
				}
				if(success){
					ask.OnAskRandSuccess();
				}else{
					ask.OnAskSuccess();
				}
			}
		}else{
			Debug.LogError("Error : " + currentStateBehavior.behaviorState);
		}
	}

	/// NO AskAnimCurrentAnimation in the Enemy State

	protected override void StateAskToChange(params object[] args)
	{
		if(args != null && args.Length > 0){
			bool success = true;
			Abstract_Behavior ask = (Abstract_Behavior)args[0];
			switch(ask.behaviorState){

			default:

				// A behavior waiting to change switches at once. Otherwise it switches only when
				// args[1] is true, using the same restore-and-redraw fallback as OnChangeState.
				// The ask is acknowledged even when no switch happens.
				if(ask.isWaitingToChangeBehavior){
					SetCurrentState(ask.GetRandGoToNextState());
				}else if(args.Length > 1 && args[1] is bool && ((bool)args[1])){ 
					SpineEntity.STATE txtStateToSwitch = ask.GetRandGoToNextState();

					if(txtStateToSwitch == SpineEntity.STATE.NONE){
						ask.RestoreNextState();
						txtStateToSwitch = ask.GetRandGoToNextState();
					}
					SetCurrentState(txtStateToSwitch);
				}
				break;

			}
			if(success){
				ask.OnAskSuccess();
			}else{
				ask.OnAskReject();
			}
		}
	}

	protected override void StateAskToSwitch(params object[] args)
	{
		if(	currentStateBehavior.behaviorState != SpineEntity.STATE.DIE  ){
			if(args != null && args.Length > 0){
				// args[0] is the skin and args[1] an optional target state. With the ATTACK skin,
				// a behavior already in the target state is not set again; any other skin always
				// sets it.
				SpineManager.SkinType skinTarget = (SpineManager.SkinType)args[0] ;
				spineManager.SetNewSkin(skinTarget);

				if(args != null && args.Length > 1){

					SpineEntity.STATE stateTarget = (SpineEntity.STATE)args[1];
					switch(skinTarget){
					case SpineManager.SkinType.ATTACK :
						if(currentStateBehavior.behaviorState != stateTarget){
							SetCurrentState(stateTarget);
						}
						break;
					default:
						SetCurrentState(stateTarget);
						break;
					}
				}
			}	
		} else {
			Debug.LogError("Error");
		}

	}

	//PUBLIC FUNCTIONS.
	public virtual bool OnEnemyIsHurt(int hit = 1,bool launchAnimHurt = true, GameObject hurted = null)
	{
		// Hits on a ProtectCollider skip life and go to the child manager. For example, life 3 and
		// hit 1 gives 2 and plays HURT on track layer 6 if that behavior exists; life 1 and hit 1
		// gives 0, disables children, resets the pose and enters DIE. Returns true only on the
		// killing hit.
		if(IsBodyHurted(hurted)){
			life -= hit;
			if(life <= 0) {
				if(childManager != null){
					childManager.DisableAllChild();
				}

				if(spineManager != null){
					spineManager.SetUpPose();
					SetCurrentState(SpineEntity.STATE.DIE);
				}

				return true;
			}else{
				if(launchAnimHurt && dicoBehaviorComponent.ContainsKey(SpineEntity.STATE.HURT)){
					spineManager.SetParalleleAnimation((int)SpineManager.TRACK_LAYER.TRACK_LAYER_6,SpineEntity.STATE.HURT.ToString().ToLower(),false);
				}
			}

		}else if(childManager != null){
			childManager.ProcessChildHurt(hurted, hit);
		}

		return false;
	}

	protected bool IsBodyHurted(GameObject hurted = null)
	{
		bool res = true;
		if(hurted != null){
			// A null object counts as a body hit; any name containing "ProtectCollider" does not.
			if(hurted.name.Contains("ProtectCollider")){
				res = false;
			}
		}

		return res;
	}

	public void SetToDieEnemy()
	{
		SetCurrentState(SpineEntity.STATE.DIE);
	}

	public void SetCurrentEffect(TypeBlast typeEffect)
	{
		currentEffect = typeEffect;
	}

	public void EnableEffect(TypeBlast typeEffect)
	{
		if(!IsDying()){
			// A new effect starts only when none is active. Repeating the active effect restarts
			// its duration, and a different effect is ignored until this one ends. SlowDown halves
			// speed and Stun sets it to zero.
			if(currentEffect == TypeBlast.NONE && typeEffect != TypeBlast.NONE){
				currentEffect = typeEffect;
				OnUpdateTimeEffect = UpdateTimeEffect;

				switch(typeEffect){
				case TypeBlast.Poison:
					OnUpdateApplyEffect = ApplyPoisonEffect;
					break;
				case TypeBlast.Chicken:
					ApplyChickenEffect();
					break;
				case TypeBlast.SlowDown:
					SetSpeed(0.5f);
					break;
				case TypeBlast.Stun:
					SetSpeed(0.0f);
					break;
				}

				EnableEffectView(true, typeEffect); 

			}else if(currentEffect == typeEffect){
				currentTimeEffect = 0;
			}
		}
	}

	void EnableEffectView(bool enable, TypeBlast typeEffect)
	{
		// Removing the old view first keeps at most one effect view alive.
		if(effectGo != null){
			Destroy(effectGo);
		}

		if(enable){
			effectGo = GetSpineManagerComponent().AddChildSkeletonAnddFollow("PowerJump", prefabTransformation);
			// NONE and Chicken get no skin setup; other effects use a skin named after the
			// lowercased effect name, play "idle", draw one order above the enemy and sit one unit
			// higher.
			if(effectGo != null && typeEffect != TypeBlast.NONE && typeEffect != TypeBlast.Chicken)
			{
				SkeletonAnimation skeleton = effectGo.GetComponentInChildren<SkeletonAnimation>();
				skeleton.skeleton.SetSkin(typeEffect.ToString().ToLower());
				skeleton.state.SetAnimation(0, "idle", true);

				//Depth
				MeshRenderer meshRenderer = skeleton.GetComponentInChildren<MeshRenderer>();
				meshRenderer.sortingLayerID = GetSortingLayer();
				meshRenderer.sortingOrder = GetOrderLayer()+1;

				Vector3 pos = skeleton.transform.localPosition;
				pos.y++;
				skeleton.transform.localPosition = pos;
			}
		}
	}

	void UpdateTimeEffect()
	{
		// Duration counts in unscaled deltaTime; after TIME_EFFECT_ON_ENEMY the effect ends.
		if(currentTimeEffect < TIME_EFFECT_ON_ENEMY)
		{
			currentTimeEffect += Time.deltaTime;
			if(OnUpdateApplyEffect != null)
			{
				OnUpdateApplyEffect();
			}
		}
		else
		{
			DisableEffect();
		}
	}

	void ApplyPoisonEffect()
	{
		if(currentTimeApplyEffect < TIME_APPLY_EFFECT_ON_ENEMY)
		{
			currentTimeApplyEffect += Time.deltaTime;
		}
		else
		{
			currentTimeApplyEffect = 0;
			// No collider object is passed, so the poison always counts as a body hit and can
			// kill.
			OnEnemyIsHurt(POISON_HURT_EFFECT);
		}
	}

	public void SetPrefabTransformation(GameObject go)
	{
		prefabTransformation = go;
	}

	void ApplyChickenEffect()
	{
		if(prefabTransformation != null)
		{
			int nextOrder = GetOrderLayer();

			// The chicken is generated on the same floor and grid position, under the same parent,
			// with the same power jump setup.
			GameObject chicken = RuleEnemy.GenerateEnemyStatic(indexFloor,prefabTransformation, (this.transform.parent != null ? this.transform.parent.gameObject : null),
											havePowerJumpEnemy, spineManager.powerJumpPrefab, IntPosition.GetIntPositionFromVector2((Vector2)this.transform.position), ref nextOrder, true,true);

			Vector3 scale = chicken.transform.localScale;
			// Keeps the chicken's X size but sets the sign opposite to the enemy's. Enemy scale.x
			// -1 and chicken 2 gives 2 * -1 * -1 = 2.
			scale.x = System.Math.Abs(chicken.transform.localScale.x) * System.Math.Sign(this.transform.localScale.x) * -1f;
			chicken.transform.localScale = scale;

			Chicken chickenScript = chicken.GetComponent<Chicken>();

			if(chickenScript != null)
			{
				chickenScript.SetCurrentEffect(TypeBlast.Chicken);
				// The chicken gets this enemy and the effect duration. This enemy is then
				// deactivated, not destroyed, along with its camera-view components.
				chickenScript.InitChicken(gameObject, TIME_EFFECT_ON_ENEMY);

				chickenScript.transform.position = this.transform.position;

			}

			CameraViewDetect vue = this.gameObject.GetComponentInChildren<CameraViewDetect>(true);
			if(vue != null)
			{
				vue.EnableComponents(false);
			}
			this.gameObject.SetActive(false);
		}
		else
		{
			Debug.LogError("ApplyChicken no prefab Chicken");
		}
	}

	public void DisableEffect(bool updateView = true)
	{
		// Only SlowDown and Stun changed speed, so only they need ResetSpeed.
		switch(currentEffect){
		case TypeBlast.Poison :
			break;
		case TypeBlast.Chicken :
			break;
		case TypeBlast.SlowDown :
		case TypeBlast.Stun :
			ResetSpeed();
			break;
		}
		currentEffect = TypeBlast.NONE;
		OnUpdateTimeEffect = null;
		OnUpdateApplyEffect = null;
		currentTimeEffect = 0;
		currentTimeApplyEffect = 0;

		if(updateView){
			EnableEffectView(false, TypeBlast.NONE);
		}
	}


	/// DETECTOR MANAGER
	void ProcessDetectPlayer(GameObject detector,GameObject detected = null )
	{
		// Only the detector named "DetectCollider" acts. A null detection, or one in a state that
		// isn't allowed, clears the tracked target.
		if(detected != null && IsAvailableDetectorState()){
			if(detector.name == "DetectCollider"){
				currentDetectedGo = detected;

				EnemyEventPlayerDetect script = detector.GetComponent<EnemyEventPlayerDetect>();

				if(script != null){
					SpineEntity.STATE stateToUp = script.stateToUp;

					bool isAvailable = true;
					// With a wait time, the first detection sets the timer to 0. Later detections
					// are refused while it is not -1, which holds through the whole detect state
					// and the countdown that OnEndDetectState starts.
					if(waitTimeBeforeNextDetect > 0){
						if(currentTimeBeforeNextDetect == -1){
							currentTimeBeforeNextDetect = 0;
						}else{
							isAvailable = false;
						}
					}
					if(isAvailable){
						if(dicoBehaviorComponent.ContainsKey(stateToUp)){
							Abstract_Behavior desiredState = dicoBehaviorComponent[stateToUp];
							if(desiredState.detectForceFlipEntity){
								ProcessNeedFlip(desiredState,detected);
							}
							ProcessSpecificDetectBehavior(desiredState,detected);

							// Sound and detect marking happen only when the behavior is not
							// already in its detect state; OnEndDetectState is handed over to
							// start the cooldown later.
							if(!desiredState.IsInDetectState()){
								audioSourceContainer.PlayAudioSource("detect_player");
								desiredState.SetAsDetectedPlayerState(true, script,OnEndDetectState);

								//If not current set it
								if(!desiredState.isCurrentState){
									SetCurrentState(stateToUp);
								}
							}
						}else{
							Debug.LogError("ProcessDetectPlayer - State doesn't exist in this enemy : " + stateToUp ,gameObject);
						}
					}

				}else{
					Debug.LogError("ProcessDetectPlayer - Missing Component" ,gameObject);
				}
			}
		}else{
			currentDetectedGo = null;
		}
	}

	bool IsAvailableDetectorState()
	{
		// Without a current behavior, or with NONE, every state accepts detections.
		if(allowStateDetector != SpineEntity.STATE.NONE && currentStateBehavior != null){
			return currentStateBehavior.behaviorState == allowStateDetector;
		}

		return true;
	}

	void OnEndDetectState()
	{
		if(waitTimeBeforeNextDetect > 0){
			OnUpdateTimeBeforeNextDetect = UpdateTimeBeforeNextDetect;
		}
	}

	void UpdateTimeBeforeNextDetect()
	{
		if(currentTimeBeforeNextDetect < waitTimeBeforeNextDetect){
			// Scaled by globalSpeed. A wait of 2 at speed 0.5 lasts about 4 seconds.
			currentTimeBeforeNextDetect += Time.deltaTime * globalSpeed;
		}
		else{
			// Reset to -1 before re-enabling, so the next detection is accepted.
			currentTimeBeforeNextDetect = -1;
			OnUpdateTimeBeforeNextDetect = null;

			ProcessEnableNextDetect();
		}
	}

	void ProcessEnableNextDetect()
	{
		// Returns to origin only when nothing is detected now and a MOVE behavior of type
		// Move_Behavior1 exists and is not already current.
		if(currentDetectedGo == null && returnToOriginWhenEndDetect ){
			if(dicoBehaviorComponent.ContainsKey(SpineEntity.STATE.MOVE)){
				if(dicoBehaviorComponent[SpineEntity.STATE.MOVE] is Move_Behavior1){
					Move_Behavior1 moveScript = ((Move_Behavior1)dicoBehaviorComponent[SpineEntity.STATE.MOVE]);
					if(!moveScript.isCurrentState){
						moveScript.SetMoveToReturnOrigin();
						SetCurrentState(SpineEntity.STATE.MOVE);
					}else{
						Debug.LogError("UpdateTimeBeforeNextDetect - Set Current is already current ! " , gameObject);
					}
				}
			}else{
				Debug.LogError("UpdateTimeBeforeNextDetect - Missing Move Behavior returnToOriginWhenEndDetect : " + returnToOriginWhenEndDetect, gameObject);
			}
		}
	}

	void ProcessSpecificDetectBehavior(Abstract_Behavior state, GameObject detectedGo)
	{
		// Teleport behaviors aim at the detected object. DYING takes the player's event handler,
		// so CleanEntityForDie later reports the kill to it.
		switch(state.behaviorState){
		case SpineEntity.STATE.APPEAR_DESAPPEAR_ON_PLACE :
			MoveTeleport_Behavior script = this.GetBehaviorByType<MoveTeleport_Behavior>();
			if(script != null){
				script.SetPosTargeted(detectedGo, true);
			}
			break;
		case SpineEntity.STATE.DYING :
			PlayerManager player  = detectedGo.GetComponent<PlayerManager>();
			if(player != null){
				onGameEvent = player.OnGameEvent;
			}else{
				Debug.LogError("Errorrrrrrrrr : " + detectedGo.name);
			}
			break;
		}
	}

	void ProcessNeedFlip(Abstract_Behavior state, GameObject detectedGo)
	{
		// Flips when the target is on the side opposite the behavior's facing: a mover is asked to
		// flip, and other behaviors set facing directly.
		if((state.GetIsFacingLeft() && detectedGo.transform.position.x > gameObject.transform.position.x)
			|| (!state.GetIsFacingLeft() && detectedGo.transform.position.x < gameObject.transform.position.x)){

			if(state is Move_Behavior1){
				((Move_Behavior1)state).AskToFlip(true);
			}else{
				SetFacing(state.GetIsFacingLeft());
			}
		}

		if( state is Attack_Projectile){
			Attack_Projectile attackScript = (Attack_Projectile)state;
			attackScript.SetTarget(detectedGo);
		}else if(state is Move_Behavior1){
			Move_Behavior1 moveScript = (Move_Behavior1)state;

			// A mover that changes on reaching its target heads for the detected object. Otherwise
			// it may start its secondary state, aiming it first if it is a projectile attack.
			if(moveScript.isChangeWhenReach && !moveScript.IsInDetectState()){
				moveScript.SetPosTargeted(detectedGo);
			}else if(moveScript.applyParallelSecondaryWhenDetect && !moveScript.IsInDetectState()){
				if(moveScript.secondaryState is Attack_Projectile){
					Attack_Projectile attackScript = (Attack_Projectile)moveScript.secondaryState;
					attackScript.SetTarget(detectedGo);
				}
				moveScript.ApplySecondaryState();
			}
		}

		// DYING aims any Attack_Projectile on this object at the detected object.
		if(state.behaviorState == SpineEntity.STATE.DYING){
			Attack_Projectile attackScript = GetComponent<Attack_Projectile>();
			if(attackScript != null){
				attackScript.SetTarget(detectedGo);
			}
		}
	}

}
