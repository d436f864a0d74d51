/*
 * Runs a Spine-animated entity as a state machine in which each STATE enabled in the inspector
 * mask is bound to an Abstract_Behavior component on the same GameObject. Init must run
 * InitStateEntity before InitEntity: the first builds the state-to-behavior dictionary and wires
 * the behaviors' request delegates, and the second creates the SpineManager, gives each behavior
 * its animations and picks the start state. SetCurrentState plays the chosen behavior's
 * animations. When a non-looping animation ends, EndCurrentState arms OnChangeStateEvent, so the
 * next Update runs OnChangeState, which returns to IDLE or destroys the object after DIE. Update
 * also runs an optional timed facing flip while in IDLE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpineEntity : MonoBehaviour {

	/// <summary>
	/// Values are combined as a mask in currentEntityState. GetStateNameComponent maps each name to
	/// a component class name, and its lowercase form is used as the Spine animation name.
	/// </summary>
	public enum STATE
	{
		IDLE,
		MOVE,
		CREATE_FOO,
		JUMP_ON_PLACE,
		JUMP_ON_SIDE,
		APPEAR_DESAPPEAR_ON_PLACE,
		APPEAR_DESAPPEAR_ON_SIDE,
		ATTACK_BODY,
		ATTACK_CAC,
		ATTACK_PROJECTILE,
		PROTECT,
		HURT,
		DIE,
		NONE,
		ACTIVATED,
		LOOSE_TOP,
		FULL,
		LOOSE_UNDER,
		APPEAR_DISAPPEAR,
		IDLE_CLOSED,
		IDLE_OPENED,
		DISAPPEAR,
		APPEAR,
		DYING,
		REMOVE,
		IDLE_LOW,
		ONEWAYOPEN,
		ONEWAYCLOSE
	    
	}

	[Header("SpineEntity Properties")]
	public bool initStartByStart = true;
	/// <summary>
	/// When true, the behaviors' isStartState flags are ignored and InitEntity falls back to IDLE.
	/// </summary>
	public bool noStateAtStart = false;

	protected SpineManager spineManager;
	/// <summary>
	/// Multiplies the transform scale in InitEntity and shifts the height in SetPosition.
	/// </summary>
	public float size = 1.0f;

	[EnumFlag("Entity States")] [SerializeField]
	public STATE currentEntityState = (STATE)EnumFlagAttribute.RestoreMaskIndex(new List<STATE>{STATE.IDLE, STATE.DIE});
	/// <summary>
	/// Filled by InitStateEntity. IsTypeOneOfBehaviors reads it, so it needs InitStateEntity to
	/// have run first.
	/// </summary>
	private List<STATE> listStates;

	protected Dictionary<STATE, Abstract_Behavior> dicoBehaviorComponent;

	protected Abstract_Behavior currentStateBehavior;
	/// <summary>
	/// Set by EndCurrentState from an animation-end callback and cleared by OnChangeState, so a
	/// state change requested at the end of an animation runs in the next Update.
	/// </summary>
	protected OnUpdateStateEvent OnChangeStateEvent;

	private bool launchAppearSound = true;
	protected AudioSourceContainer audioSourceContainer;

	public bool isAutoFlip = true;
	public bool isForceFlip = false;
	/// <summary>
	/// The flip wait is drawn between waitTimeBeforeFlip and waitTimeBeforeFlipMax each time a
	/// countdown starts.
	/// </summary>
	[Range(0,10)] public float waitTimeBeforeFlip = 0;
	[Range(0,10)] public float waitTimeBeforeFlipMax = 0;
	private float currentWaitTimeBeforeFlip = 0;
	/// <summary>
	/// Elapsed countdown time. It is -1 while no flip countdown runs.
	/// </summary>
	private float currentTimeBeforeFlip = -1;
	public bool flipLoop = true;
	/// <summary>
	/// Non-null only while a flip countdown is running. Update calls it each frame.
	/// </summary>
	protected OnUpdateStateEvent OnUpdateTimeBeforeFlip;

	/// <summary>
	/// Stored by SetSpeed. It scales the flip countdown.
	/// </summary>
	protected float globalSpeed = 1.0f;

	/// <summary>
	/// Set to true by InitEntity when any behavior is a Move_Behavior1.
	/// </summary>
	private bool isMoveEntity = false;

	// Use this for initialization
	public virtual void Start () {
		if (initStartByStart) {
			Init ();
		}
	}

	//Entity Behavior
	public virtual void Init(){
		// InitEntity iterates dicoBehaviorComponent, so InitStateEntity must build it first.
		InitStateEntity ();
		InitEntity ();
	}

	public STATE GetCurrentState(){
		// Returns NONE until a behavior has been made current.
		return currentStateBehavior != null ? currentStateBehavior.behaviorState : STATE.NONE;
	}

	public virtual void InitStateEntity(){
		//Create Dico
		listStates = new List<STATE> ();
		dicoBehaviorComponent = new Dictionary<STATE, Abstract_Behavior> ();
		// The list from the mask replaces the empty one created just above.
		listStates = EnumFlagAttribute.CreateListFromMask<STATE>((int)currentEntityState);
		foreach (STATE state in listStates) {
			Abstract_Behavior newComponent = null;
			// For example, JUMP_ON_PLACE gives "Jump_On_Place" and IDLE gives "Idle".
			string nameComponent = GetStateNameComponent (state);
		
			// Looks up the component by its string name only when a class of that name resolves.
			System.Type type = System.Type.GetType(nameComponent);
			if (type != null) {
				Component comp = GetComponent (nameComponent);
				if (comp != null) {
					newComponent = (Abstract_Behavior)comp;
				}
			}

			// Falls back to the first Abstract_Behavior already on the object whose behaviorState
			// matches this state.
			if (newComponent == null) {
				//Init From None
				Abstract_Behavior[] behaviors = gameObject.GetComponents<Abstract_Behavior> ();
				foreach (Abstract_Behavior container in behaviors) {
					if (container.behaviorState == state) {
						newComponent = container;
						break;
					}
				}

				if (newComponent == null) {
					// As a last resort, adds a new component so the listed state still gets an
					// entry.
					newComponent = gameObject.AddComponent<Abstract_Behavior> ();
				}
			}

	        

			if (newComponent != null) {
				newComponent.OnAskToChange = StateAskToChange;
                newComponent.OnAskToSwitchSkin = StateAskToSwitch;

				// For move and Attack_Movement behaviors, a reset request plays raw animation
				// names through StateAskToLaunchAnim instead of restarting the state. Only the
				// move behavior reports flips back to the entity.
				if (newComponent is Move_Behavior1) {
					newComponent.OnAskToReset = StateAskToLaunchAnim;
					newComponent.OnFlippedEntity = StateFlippedEntity;
				} else if (newComponent is Attack_Movement) {
					newComponent.OnAskToReset = StateAskToLaunchAnim;
				} else {
					newComponent.OnAskToReset = StateAskToReset;
				}

				newComponent.SetBehaviorState (state);
				dicoBehaviorComponent.Add (state, newComponent);
			}
		}

		// IDLE is made current directly, without SetCurrentState, so no animation starts here.
		// InitEntity picks the real start state later.
		if (dicoBehaviorComponent.ContainsKey (STATE.IDLE)) {
			currentStateBehavior = dicoBehaviorComponent [STATE.IDLE];
		}
	}

	public virtual void SetSpineManagerComponent(){
		spineManager = GetComponent<SpineManager>();
		if (spineManager == null) {
			spineManager = gameObject.AddComponent<SpineManager> ();
		}
	}

	public virtual SpineManager GetSpineManagerComponent(){
		if (spineManager == null) {
			SetSpineManagerComponent ();
		}
		return spineManager;
	}

	public void InitEntity(){
		//SPINE MANAGER
		SetSpineManagerComponent();

		// The view must be initialised before its animation and skin lists are handed to the
		// behaviors below.
		spineManager.InitView ();
		spineManager.SetOnEndAnimationRandEvent (OnEndRandAnimation);
		// InitFlip returns false in this class, so with isAutoFlip every behavior starts facing
		// left unless a subclass overrides InitFlip.
		bool randFlip = !InitFlip ();
		bool hasStartBehavior = false;
		foreach (STATE state in dicoBehaviorComponent.Keys) {
			Abstract_Behavior bh = dicoBehaviorComponent [state];

			//BEHAVIOR
			if (isAutoFlip) {
				bh.SetFacingLeft (randFlip);
			}
			bh.InitAnimationsState (spineManager.GetListAnimations (), spineManager.GetCurrentSkin());
			bh.InitRandAnimationState (spineManager.GetListAnimations (), spineManager.GetCurrentSkin(), spineManager.GetListSkins(), StateAskRandAnimation );
           

			if (bh is Move_Behavior1) {
				isMoveEntity = true;
				Move_Behavior1 bhMove = (Move_Behavior1)bh;
				if (initStartByStart) {
					bhMove.InitDefaultMovement ();
				}
				// The move behavior's "end" animation name is resolved into a Spine animation up
				// front.
				bhMove.SetEndAnimation (spineManager.GetAnimation (bhMove.GetAnimationName ("end")));
			} else if (bh is Attack_Projectile) {
				Attack_Projectile bhAttackProj = (Attack_Projectile)bh;
				// The projectile's origin is a follower attached to the bone named by
				// nameBoneProjectile.
				bhAttackProj.SetOriginAttack (spineManager.AddChildFollowerFromBoneName (bhAttackProj.nameBoneProjectile, "Attack"));
				if (bhAttackProj.nbrTimeLaunch > 0) {
					bhAttackProj.UpdateListAnim ();
				}
			}

			// Waiting states other than IDLE are registered as next-state candidates of IDLE when
			// IDLE auto-detects them. A mask without IDLE is logged as an error.
			if (bh.InitIsWaitingState () && state != STATE.IDLE) {
				if (dicoBehaviorComponent.ContainsKey (STATE.IDLE)) {
					if (dicoBehaviorComponent [STATE.IDLE].isAutoDetectNextFromIdle) {
						dicoBehaviorComponent [STATE.IDLE].AddStateToListGoToNextState (bh.behaviorState);
					}
				} else {
					Logger.DebugLogGeneration (PhaseGeneration.Ennemy, "Erreur pas de STATE IDLE", TypeLog.ERROR, this.gameObject);
				}
			}

			if (!bh.isLoopAnimationState && !bh.isWaitingToChangeBehavior) {
				bh.RestoreNextState ();
			}

			// SetCurrentState runs for each start behavior in dictionary order, so the last one
			// wins, unless an earlier one was DIE, which can't be left.
			if (!noStateAtStart) {
				if (bh.isStartState) {
					hasStartBehavior = true;
					SetCurrentState (bh.behaviorState);
				}
			}

			// Only behaviors that have a secondary state can ask to play it, possibly in parallel.
			if (bh.secondaryState != null) {
				bh.OnAskToPlaySecondary = StateAskToPlaySecondary;
			}

			bh.OnPlaySound = PlayerSound;
		}

		//Flip Size
		float flipX = this.transform.localScale.x * size;
		float flipY = this.transform.localScale.y * size;
		this.transform.localScale = new Vector3(flipX, flipY, 1.0f);

		//IDLE IF NOT DEFINE
		if (!hasStartBehavior) {
			SetCurrentState (STATE.IDLE);
		}

		if (spineManager.IsSoundEntity ()) {
			InitSound ();
		}
	}

	/// <summary>
	/// Looks through children, including inactive ones, then through the object itself. Passing
	/// false initialises the container without routing Spine sound events to ProcessSoundEvent.
	/// </summary>
	protected void InitSound(bool setProcessEvent=true){
		audioSourceContainer = GetComponentInChildren<AudioSourceContainer> (true);
		if (audioSourceContainer == null) {
			audioSourceContainer = GetComponent<AudioSourceContainer> ();
		}
		if (audioSourceContainer != null) {
			audioSourceContainer.Init ();
			if(setProcessEvent){
				spineManager.SetProcessSoundEvent (ProcessSoundEvent);
			}
		}
	}

	/// <summary>
	/// This is the form used as each behavior's OnPlaySound delegate. A first argument that is not
	/// a string is ignored.
	/// </summary>
	protected void PlayerSound(params object[] args){
		if ((args != null) && (args.Length > 0)) {
			if (args [0] is string) {
				PlayerSound ((string)args [0]);
			}
		}
	}

	/// <summary>
	/// "appear" plays only while launchAppearSound is true. "die" is the only name passed with
	/// cutLastSound set.
	/// </summary>
	protected void PlayerSound(string nameSound, bool loop=false){
		if (audioSourceContainer != null) {
			if (nameSound == "appear") {
				if (launchAppearSound) {
					audioSourceContainer.PlayAudioSource (nameSound, false, 1, loop);
				}
			} else {
				bool cutLastSound = false;
				if (nameSound == "die") {
					cutLastSound = true;
				}
				audioSourceContainer.PlayAudioSource (nameSound, cutLastSound, 1, loop);
			}
		}
	}

	public void SetLaunchSoundAppear(bool value){
		launchAppearSound = value;
	}

	/// <summary>
	/// Only Spine events named "SoundEvent" are handled, and their string payload names the sound
	/// to play.
	/// </summary>
	protected virtual void ProcessSoundEvent (Spine.AnimationState state, int trackIndex, Spine.Event e){
		if (e.Data.Name == "SoundEvent") {
			PlayerSound (e.String);
		}
	}

	//FLIP

	public void FlipX(){
		// Negates the x scale, so two calls restore the original facing.
		Vector3 currentFlip = this.transform.localScale;
		currentFlip.x = currentFlip.x * -1;
		this.transform.localScale = currentFlip;
	}

	/// <summary>
	/// Subclass hook: returning true makes InitEntity set auto-flipped behaviors to not face left.
	/// </summary>
	public virtual bool InitFlip(){
		return false;
	}

	/// <summary>
	/// Returns true as soon as any of the given states is in the enabled list, and false for an
	/// empty array.
	/// </summary>
	public bool IsTypeOneOfBehaviors(STATE[] stateBehavior){
		foreach (STATE state in stateBehavior) {
			if (listStates.Contains (state)) {
				return true;
			}
		}
		return false;
	}

	//STATIC
	public static string GetStateNameComponent(STATE state){ 
		// Splits on underscores and keeps each part's first letter, lowercasing the rest. For
		// example, ATTACK_CAC becomes "Attack" and "Cac" joined by "_".
		string name = state.ToString ();
		string[] splitName = name.Split ("_".ToCharArray ());
		string result = string.Empty;
		int counter = 1;
		foreach (string splitStr in splitName) {
			result += splitStr [0] + splitStr.Substring (1).ToLower ();
			if (counter < splitName.Length) {
				result += "_";
			}
			counter++;
		}
		return result;
	}

	/// <summary>
	/// Activates the object, disables its Animator and every child Collider2D, then asks any
	/// SpineEntity on it to enter DIE, whose end event destroys the object.
	/// </summary>
	public static void SetToDie(GameObject goToDie){
		goToDie.SetActive (true);
		Animator anim = goToDie.GetComponent<Animator> ();
		if (anim != null) {
			//Disable animator for "Dying" state
			anim.enabled = false;
		}
		foreach (Collider2D coll2d in goToDie.GetComponentsInChildren<Collider2D>()) {
			coll2d.enabled = false;
		}
		SpineEntity se = goToDie.GetComponent<SpineEntity> ();
		if (se != null) {
			se.SetCurrentState (STATE.DIE);
		}


	}

	/// <summary>
	/// Clearing this delegate stops any running flip countdown. SetCurrentState calls this method
	/// for HURT as well as DIE and REMOVE.
	/// </summary>
	protected virtual void CleanEntityForDie(){
		OnUpdateTimeBeforeFlip = null;
	}

	public static string GetStateNameAnimation(STATE state){
		// For example, DIE becomes "die".
		return state.ToString().ToLower();
	}

	public void SetPosition(IntPosition objectPosition){
		IntPosition pos = objectPosition;
		Vector3 posVec = transform.localPosition;
		posVec.x = pos.xPosition;
		posVec.y = pos.yPosition;
		// Raises the position by half the extra size: with size 2, y gains 0.5, and with size 0.5,
		// y loses 0.25.
		if (size != 1.0f) {
			posVec.y -=0.5f;
			posVec.y +=(0.5f*size);
		}

		this.transform.localPosition = posVec;
	}

	/// <summary>
	/// This and the two order-layer methods below read spineManager, which InitEntity sets up.
	/// </summary>
	public virtual int GetSortingLayer(){
		return spineManager.GetIDSortingLayer ();
	}

	public virtual int SetOrderLayer(int orderLayerIndex){
		//Change ID
		orderLayerIndex = spineManager.SetOrderLayer (orderLayerIndex);
		return orderLayerIndex;
	}

	public virtual int GetOrderLayer(){
		return spineManager.GetOrderLayer ();
	}

	public void SetSpeed(float speed){
		// A negative speed becomes 1, and 0 is kept.
		if (speed < 0) {
			speed = 1;
		}
		globalSpeed = speed;

		//SET SPEED OF BEHAVIORS
		foreach (STATE state in dicoBehaviorComponent.Keys) {
			// DIE, REMOVE, HURT and DYING behaviors keep their own speed.
			if (state != STATE.DIE && state != STATE.REMOVE && state != STATE.HURT && state != STATE.DYING) {
				dicoBehaviorComponent [state].SetSpeedBehaviorState (speed);
			}
		}

		//SET SPEED OF SPINE MANAGER
		GetSpineManagerComponent ().SetSpeed(speed);
	}

	public void ResetSpeed(){
		SetSpeed (1.0f);
	}

	public bool IsMovingEntity(){
		return isMoveEntity;
	}

	protected bool IsDying(){
		//STATE HURT IS NO MORE USE
		switch (currentStateBehavior.behaviorState) {
		case STATE.DYING:
		case STATE.REMOVE:
		case STATE.DIE:
			return true;
		default:
			return false;
		}
	}

	public List<T> GetBehaviorsByType<T>() where T : Abstract_Behavior{
		List<T> result = new List<T> ();
		foreach (STATE key in dicoBehaviorComponent.Keys) {
			Abstract_Behavior diBehavior = dicoBehaviorComponent [key];
			if (diBehavior is T) {
				result.Add (((T)diBehavior));
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, or null if there is none.
	/// </summary>
	public T GetBehaviorByType<T>() where T : Abstract_Behavior{
		foreach (STATE key in dicoBehaviorComponent.Keys) {
			Abstract_Behavior diBehavior = dicoBehaviorComponent [key];
			if (diBehavior is T) {
				return ((T)diBehavior);
			}
		}
		return null;
	}

	public T GetBehaviorByState<T>(STATE state) where T : Abstract_Behavior{
		if (dicoBehaviorComponent.ContainsKey (state)) {
			if (dicoBehaviorComponent [state] is T) {
				return ((T)dicoBehaviorComponent [state]);
			}
		}

		// Returns null when the state is missing or its behavior is not a T.
		return null;
	}

	//LAUNCH
	public void Update(){
		// A deferred state change runs before the flip timer and the view update, so the view
		// shows the new state in the same frame.
		if (OnChangeStateEvent != null) {
			OnChangeStateEvent ();
		}

		if (OnUpdateTimeBeforeFlip != null) {
			OnUpdateTimeBeforeFlip ();
		}

		UpdateState (currentStateBehavior);
	}
		
	void UpdateTimeBeforeFlip(){
		if (currentTimeBeforeFlip < currentWaitTimeBeforeFlip) {
			// The countdown advances faster with speed: a wait of 3 at globalSpeed 2 ends after
			// about 1.5 seconds.
			currentTimeBeforeFlip += Time.deltaTime * globalSpeed;
		} else {
			currentTimeBeforeFlip = -1;
			OnUpdateTimeBeforeFlip = null;
			// The IDLE behavior's facing-left flag is passed as isFacingRight, which turns the
			// entity to the other side. forceFlipMove makes the move behaviors flip too, and
			// flipLoop starts a new random wait.
			if (currentStateBehavior.behaviorState == STATE.IDLE) {
				SetFacing (currentStateBehavior.GetIsFacingLeft (), true);
				if (flipLoop) {
					InitCounterFlip ();
				}
			} else {
				Debug.LogError ("Error Launch Flip in state : " + currentStateBehavior.behaviorState, gameObject);
			}
		}
	}

	private void InitCounterFlip(){
		currentTimeBeforeFlip = 0;
		currentWaitTimeBeforeFlip = RandomToolUtil.GenBetweenTwoValue(waitTimeBeforeFlip,waitTimeBeforeFlipMax);
		OnUpdateTimeBeforeFlip = UpdateTimeBeforeFlip;
	}

	public virtual void UpdateState(Abstract_Behavior currentStateBehavior){
		// spineManager is null until InitEntity has run, and audio is paused while Time.timeScale
		// is 0.
		if (spineManager != null) {
			spineManager.UpdateSpineView (currentStateBehavior);
		}

		if (audioSourceContainer != null) {
			if (Time.timeScale == 0) {
				audioSourceContainer.SetPause (true);
			} else {
				audioSourceContainer.SetPause (false);	
			}
		}
	}

	/// <summary>
	/// Plays the state's lowercase animation in reverse without changing currentStateBehavior.
	/// </summary>
	public virtual void SetReverseCurrentState(STATE state, SpineManager.OnProcessAnimationStateEvent OnEndAnimationState=null){
		if (spineManager == null) {
			Init ();
		}

		if (spineManager != null) {
			spineManager.SetReverseAnimation(state.ToString().ToLower(),OnEndAnimationState);
		}
	}

	/// <summary>
	/// Does nothing if the state is not in the dictionary, is already marked current, or the entity
	/// is in DIE. EndCurrentState is the default end callback, and disableEndStateEvent drops any
	/// callback. With isInParallel, the previous behavior stays marked current and the animation
	/// goes to track 5 instead of track 0.
	/// </summary>
	public virtual void SetCurrentState(STATE state, SpineManager.OnProcessAnimationStateEvent OnEndAnimationState=null, float timeScale = 1f, bool disableEndStateEvent = false, bool isInParallel=false){
		if ((dicoBehaviorComponent != null) && (dicoBehaviorComponent.ContainsKey (state))) {
			if (!dicoBehaviorComponent [state].isCurrentState) {
				if ((currentStateBehavior == null) || (currentStateBehavior.behaviorState != STATE.DIE)) {
					if (OnEndAnimationState == null) {
						OnEndAnimationState = EndCurrentState;
					}
					if (disableEndStateEvent) {
						OnEndAnimationState = null;
					}
					int trackAnim = 0;
					STATE oldCurrentStateBehaviorState = STATE.NONE;
					if ((currentStateBehavior != null) && (!isInParallel)) {
						oldCurrentStateBehaviorState = currentStateBehavior.behaviorState;
						currentStateBehavior.SetIsCurrentState (false);
					}
					if (isInParallel) {
						trackAnim = 5;
					}
					currentStateBehavior = dicoBehaviorComponent [state];
					currentStateBehavior.SetIsCurrentState (true);
					List<string> nameAnims = currentStateBehavior.GetListAnimationState ();
					// Leaving IDLE clears any random idle animation.
					if (state != STATE.IDLE) {
						spineManager.ClearRand ();
					}

					switch (currentStateBehavior.behaviorState) {
					// HURT, DIE and REMOVE play once with the end callback and no behavior event
					// callback. DIE and REMOVE also push DIE to child entities and to all
					// behaviors and prepare the SpineManager for dying.
					case STATE.HURT:	
					case STATE.DIE:
					case STATE.REMOVE:
						if ((currentStateBehavior.behaviorState == STATE.DIE)||(currentStateBehavior.behaviorState == STATE.REMOVE)) {							
							foreach (SpineEntity entityAnchorChild in GetAnimatedEntityChild()) {
								entityAnchorChild.SetCurrentState (STATE.DIE);
							}
							foreach (STATE tmpState in dicoBehaviorComponent.Keys) {
								dicoBehaviorComponent [tmpState].SetToDie ();
							}
							spineManager.SetForDie ();
						}
						spineManager.SetAnimationState (nameAnims, false, OnEndAnimationState, null, timeScale,false, false, trackAnim);
						CleanEntityForDie ();
						break;
					default:
						// Looping states get no end callback, so they never reach OnChangeState
						// and leave only when a behavior asks.
						if (currentStateBehavior.isLoopAnimationState) {							
							spineManager.SetAnimationState (nameAnims, true, null, currentStateBehavior.OnAskEventBehavior, timeScale,false, false, trackAnim);
						} else {
							spineManager.SetAnimationState (nameAnims, false, OnEndAnimationState, currentStateBehavior.OnAskEventBehavior, timeScale,false, false, trackAnim);
						}
						break;
					}

					// With isForceFlip, entering IDLE starts a flip countdown and leaving IDLE
					// cancels it.
					if (isForceFlip) {
						if (state == STATE.IDLE) {
							InitCounterFlip ();
						} else if (oldCurrentStateBehaviorState == STATE.IDLE) {
							OnUpdateTimeBeforeFlip = null;
						}
					}
				} else {
					//Cant get out of Die State
				}
			} else {
				//STATE is not different from current state
			}
		} else {
			//Error State not define
		}
	}

	public IEnumerable<SpineEntity> GetAnimatedEntityChild(){
		List<SpineEntity> spawn = new List<SpineEntity> ();
		// One entry per animated child GameObject, holding that child's SpineEntity component.
		foreach (GameObject go in spineManager.GetAnimatedEntityChild ()) {
			spawn.Add (go.GetComponent<SpineEntity> ());
		}

		return spawn;
	}

	protected virtual void OnChangeState(){
		//Clean Set Followers and Skins
		if (currentStateBehavior.behaviorState != STATE.DIE) {
			currentStateBehavior.OnEndAnimationState ();
		}

		switch (currentStateBehavior.behaviorState) {
		case STATE.DIE:
			GameObject.Destroy (gameObject);
			break;
		default :
			SetCurrentState (STATE.IDLE);
			break;
		}

		OnChangeStateEvent = null;
	} 

	/// <summary>
	/// Accepted only in IDLE. args[0] is the asking behavior: if it is a random behavior, its
	/// random animation is played, and it is then answered with OnAskRandSuccess.
	/// </summary>
	protected virtual void StateAskRandAnimation(params object[] args){
		if (currentStateBehavior.behaviorState == STATE.IDLE) {
			if ((args != null) && (args.Length > 0)) {
				bool isRand = true;
				Abstract_Behavior bh = (Abstract_Behavior)args [0];
				STATE stateBeh = bh.behaviorState;
				if (bh.isRandBehavior) {					
					spineManager.SetRandAnimation (bh.GetRandNameAnimation());
				}
				if (isRand) {
					bh.OnAskRandSuccess ();
				} else {
					bh.OnAskSuccess ();
				}
			}
		} else {
			Debug.LogError("Error : "+currentStateBehavior.behaviorState);

		}
	}

	/// <summary>
	/// args[0] is the asking behavior. A waiting behavior moves the entity to one of its random
	/// next states, and the behavior is then answered with OnAskSuccess.
	/// </summary>
	protected virtual void StateAskToChange(params object[] args){
		if ((args != null) && (args.Length > 0)) {
			bool isSuccess = true;
			Abstract_Behavior bh = (Abstract_Behavior)args [0];
			STATE stateBeh = bh.behaviorState;
			if (bh.isWaitingToChangeBehavior) {					
				SetCurrentState (bh.GetRandGoToNextState());
			}
			if (isSuccess) {
				bh.OnAskSuccess();
			} else {
				bh.OnAskReject ();
			}
		}
	}

	/// <summary>
	/// args[0] is a SkinType passed as an int, and an optional args[1] is the next STATE as an int.
	/// Refused while in DIE.
	/// </summary>
	protected virtual void StateAskToSwitch(params object[] args){
		if (currentStateBehavior.behaviorState != STATE.DIE) {
			if ((args != null) && (args.Length > 0)) {
				SpineManager.SkinType skinType = (SpineManager.SkinType)(int)args[0];
				spineManager.SetNewSkin(skinType);

				if((args != null) && (args.Length>1)){
					STATE nextState = (STATE)(int)args[1];
					SetCurrentState(nextState);
				}
			}
		} else {
			Debug.LogError ("Error");
		}
	}

	/// <summary>
	/// Requests the current state again, which SetCurrentState only replays once that behavior is
	/// no longer marked current.
	/// </summary>
	private void StateAskToReset(params object[] args){
		if (currentStateBehavior.behaviorState != STATE.DIE) {
			SetCurrentState (currentStateBehavior.behaviorState);
		} else {
			Debug.LogError ("Error");
		}
	}

	/// <summary>
	/// args holds the behavior, then an optional bool for parallel play on track 5, then an
	/// optional end callback.
	/// </summary>
	private void StateAskToPlaySecondary(params object[] args){
		if ((args != null) && (args.Length>0)) {
			bool isParallel = false;
			SpineManager.OnProcessAnimationStateEvent onAnimStateEvent = null;
			if (args.Length > 1) {
				if (args [1] is bool) {
					isParallel = (bool)args [1];
				}
				if ((args.Length > 2) && (args [2] is SpineManager.OnProcessAnimationStateEvent)) {
					onAnimStateEvent = (SpineManager.OnProcessAnimationStateEvent)args [2];
				}
			}
			Abstract_Behavior bh = (Abstract_Behavior)args [0];
			if(currentEntityState == STATE.DIE){
				Debug.LogError ("StateAskToPlaySecondary - Erreur ");
			}

			SetCurrentState (bh.behaviorState, onAnimStateEvent, 1f ,false,isParallel);
		}
	}

	/// <summary>
	/// A single name is played once, while a list of names is played looping.
	/// </summary>
	private void StateAskToLaunchAnim(params object[] args){
		if ((args != null) && (args.Length > 0)) {
			if (args [0] is string) {
				string animName = (string)args [0];
				spineManager.SetAnimationState (animName, false);
			}else if (args [0] is List<string>) {
				List<string> animsNames = (List<string>)args [0];
				spineManager.SetAnimationState (animsNames, true);
			}
		} else {
			Debug.LogError ("StateAskToLaunchAnim - No Argument !");
		}
	}

	/// <summary>
	/// args[0] is the move behavior's flag, and every other behavior gets the opposite value as its
	/// facing-left flag.
	/// </summary>
	private void StateFlippedEntity(params object[] args){
		if ((args != null) && (args.Length > 0)) {
			foreach (STATE state in dicoBehaviorComponent.Keys) {
				if (!(dicoBehaviorComponent [state] is Move_Behavior1)) {
					dicoBehaviorComponent [state].SetFacingLeft (!(bool)args [0]);
				}
			}
		}
	}

	public void SetFacing(bool isFacingRight, bool forceFlipMove=false){
		Vector3 theScale = this.transform.localScale;
		// Facing right makes x negative whatever its sign was: an x scale of 2 or -2 becomes -2.
		theScale.x =System.Math.Abs(theScale.x) * (isFacingRight?-1:1);
		this.transform.localScale = theScale;
		ForceAllStateFacing (isFacingRight, forceFlipMove);
	}

	public void ForceAllStateFacing(bool isFacingRight, bool forceFlipMove=false){
		foreach (STATE state in dicoBehaviorComponent.Keys) {
			// Move_Behavior1 takes isFacingRight as its facing-left value, the opposite of the
			// other behaviors.
			if (!(dicoBehaviorComponent [state] is Move_Behavior1)) {
				dicoBehaviorComponent [state].SetFacingLeft (!isFacingRight);
			} else {
				Move_Behavior1 move = (Move_Behavior1)dicoBehaviorComponent [state];
				move.SetFacingLeft (isFacingRight);
				if (forceFlipMove) {
					move.AskToFlip (true);
				}
			}
		}
	}

	//Used for example a BLINK, or something coming,  on rand STATE and not on actual Entity State, only on IDLE
	private void OnEndRandAnimation(){
		// Registered with the SpineManager in InitEntity. It is skipped once in DIE.
		if (currentStateBehavior.behaviorState != STATE.DIE) {
			currentStateBehavior.OnRestartRand ();
		}
	}

	//Use when an animation has ended
	protected void EndCurrentState(){
		// Only arms the change, and Update performs it on the next frame.
		OnChangeStateEvent = OnChangeState;
	}
}
