/*
 * Generic Spine entity that maps each value of a state enum to a behavior component and plays that
 * state's animations through a SpineManager. Init first builds the state-to-behavior dictionary
 * and wires each behavior's change, skin and reset requests back to the entity. InitEntity then
 * hands every behavior the skeleton's animation and skin names. SetCurrentState swaps the current
 * behavior and plays its animations; a non-looping one ends in EndCurrentState, which queues
 * OnChangeState for the next Update. Behaviors report timer requests through the StateAsk
 * callbacks, which switch state, skin or random animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using System.Linq;
using System;

public class AbstractSpineEntity<TEnum> : MonoBehaviour where TEnum: IConvertible{

	public bool noStateAtStart = false;
    
    [Header("SpineEntity Properties")]
    public bool initStartByStart = true;
    protected SpineManager spineManager;

	protected List<TEnum> listStates;
	protected Dictionary<TEnum, Super_Abstract_Behavior<TEnum>> dicoBehaviorComponent;
	protected Super_Abstract_Behavior<TEnum> currentStateBehavior;

    protected OnUpdateStateEvent OnChangeStateEvent;
	
	public float size = 1;

	// flip
	public bool isAutoFlip = true;

	/*
	 *  Spir Type Abstract Entity
	 */
	public bool IsTypeOneOfBehaviors(TEnum[] stateBehavior){
        // Returns true as soon as one given state is in listStates; an empty array gives false.
        foreach (TEnum state in stateBehavior)
        {
            if (listStates.Contains(state))
            {
                return true;
            }
        }
		return false;
	}

	public static string GetStateNameComponent(TEnum state){
		// Builds a component type name from a state. IDLE_CLOSED splits into IDLE and CLOSED; each
		// keeps its first letter and lower-cases the rest, and underscores join them into
		// Idle_Closed. Every segment must be non-empty, since [0] is read from each one.
		string state_name = state.ToString();
		string[] tabState_name = state_name.Split ("_".ToCharArray());
		string toReturn =  string.Empty;
		int index = 1;
		foreach (string splitStateName in tabState_name) {
			toReturn += splitStateName [0] + splitStateName.Substring (1).ToLower ();
			if(index < tabState_name.Length){
				toReturn += "_";
			}
			index++;
		}
		return toReturn;
	}

	public static void SetToDie(GameObject goToDie){
		// Turns the object on, stops its Animator and disables the colliders
		// GetComponentsInChildren returns, then sets any SpineEntity to DIE.
		goToDie.SetActive (true);
		Animator animator = goToDie.GetComponent<Animator> ();
		if (animator != null) {
			animator.enabled = false;
		}

		Collider2D[] listCollider = goToDie.GetComponentsInChildren<Collider2D> ();
		foreach (Collider2D col in listCollider) {
			col.enabled = false;
		}
		
		SpineEntity SpineEntity = goToDie.GetComponent<SpineEntity> ();
		if (SpineEntity != null) {
			SpineEntity.SetCurrentState (SpineEntity.STATE.DIE, null);
		}
	}

	public static string GetStateNameAnimation(TEnum state){
		// Animation names are lower-case enum names, for example IDLE_CLOSED gives idle_closed.
		return state.ToString().ToLower();
	}

	public void SetPosition(IntPosition objectPosition){
		Vector3 setNewLocalPosition = transform.localPosition;
		setNewLocalPosition.x = objectPosition.xPosition;
		setNewLocalPosition.y = objectPosition.yPosition;

        // For a size other than 1, y moves by 0.5 * (size - 1). Size 2 at y 3 gives 3 - 0.5 + 1 =
        // 3.5.
        if(size != 1)
        {
            setNewLocalPosition.y -= 0.5f;

            setNewLocalPosition.y += 0.5f * size;
        }

		transform.localPosition = setNewLocalPosition;
	}
    
    public virtual int SetSortingLayer(int layer, int orderLayerIndex)
    {
        spineManager.SetIDSortingLayer(layer);           
        spineManager.SetOrderLayer(orderLayerIndex);
        // Returns the index unchanged, unlike SetOrderLayer, which increments first. Passing 4
        // there sets and returns 5, so callers can chain the returned value.
        return orderLayerIndex;
    }

    public virtual int SetOrderLayer(int orderLayerIndex)
    {
        orderLayerIndex++;
        spineManager.SetOrderLayer(orderLayerIndex);
        return orderLayerIndex;
    }

    // OVERRIDE PART
    public virtual void Start()
    {
        if (initStartByStart)
        {
            Init();
        }
    }

    public virtual void Init()
    {
        InitStateEntity();
        InitEntity();
    }

	void CreateListMask(){
        listStates = new List<TEnum>();
    }

    void SetListMask(){
        listStates = new List<TEnum>();
    }

	public virtual void InitStateEntity(){
		listStates = new List<TEnum>();
		dicoBehaviorComponent = new Dictionary<TEnum, Super_Abstract_Behavior<TEnum>> ();

		CreateListMask ();
		foreach (TEnum state in listStates) {
			Super_Abstract_Behavior<TEnum> behavior = null;
			// A state named IDLE_CLOSED looks for a type and component called Idle_Closed. If the
			// type exists but the component is absent, the error is logged and the state is left
			// out of the dictionary. If no such type exists, a plain behavior component is added
			// instead.
			string goChildName = GetStateNameComponent(state);
			
            System.Type scriptTsype = System.Type.GetType (goChildName);
			if (scriptTsype != null) {
                Component scriptType = gameObject.GetComponent(goChildName);
                if (scriptType != null)
                {
                    behavior = (Super_Abstract_Behavior<TEnum>)scriptType;
                }
                else
                {
                    Debug.LogError("[SPINE ENTITY] " + goChildName + " in Entity : " + gameObject.name);
                }
			}else{
				behavior = gameObject.AddComponent<Super_Abstract_Behavior<TEnum>>();
			}

			// set call back
			if (behavior != null) {
				// Behaviors call back with themselves as args[0], which the StateAsk methods cast
				// back.
				behavior.OnAskToChange = StateAskToChange;
				behavior.OnAskToSwitchSkin = StateAskToSwitch;
				behavior.OnAskToReset = StateAskToReset;

				// dico init
				behavior.SetBehaviorState(state);
				dicoBehaviorComponent.Add(state, behavior);
			}
		}

		// default(TEnum) is the enum's zero value; it must have a behavior, or
		// currentStateBehavior stays unset.
		if (dicoBehaviorComponent.ContainsKey (default(TEnum))) {
			currentStateBehavior = dicoBehaviorComponent [default(TEnum)];
		} else {
			Debug.LogError ("No Abstract Behavior Component de type : " + default(TEnum) + " in Entity : " + gameObject.name );
		}
	}

	/*
	 * ABSTRACT METHOD
	 */
    public virtual void SetSpineManagerComponent()
    {
        // Reuses an existing SpineManager or adds one.
        spineManager = GetComponent<SpineManager>();
        if (spineManager == null)
        {
            spineManager = gameObject.AddComponent<SpineManager>();
        }
    }
    public void InitEntity(){
		// get the needed component of SpirController and his child 
		SetSpineManagerComponent();
		// Needs InitStateEntity first, since it walks dicoBehaviorComponent.
		spineManager.InitView();
        spineManager.SetOnEndAnimationRandEvent(OnEndRandAnimation);

		// The base InitFlip returns false, so behaviors are told they face left unless an override
		// says otherwise.
		bool isFacingLeft = !InitFlip ();

		foreach (TEnum state in dicoBehaviorComponent.Keys) {
			Super_Abstract_Behavior<TEnum> behavior = dicoBehaviorComponent [state]; 
			if (isAutoFlip) {
				behavior.InitFlip (isFacingLeft);
			}
			behavior.InitAnimationsState (spineManager.GetListAnimations (), spineManager.GetCurrentSkin ());
			behavior.InitRandAnimationState (spineManager.GetListAnimations(), spineManager.GetCurrentSkin(), spineManager.GetListSkins (), StateAskRandAnimation);
		}

		// Scale is multiplied, not assigned, so each call applies size again.
		transform.localScale = new Vector3 (transform.localScale.x * size, transform.localScale.y * size, 1);
	}

	public void FlipX(){
		Vector3 scale = transform.localScale;
		scale.x *= -1;
		transform.localScale = scale;
	}

	public virtual bool InitFlip(){
		bool isFacingLeft = false;

		return isFacingLeft;
	}

	public void Update(){
		// The queued state change runs before UpdateState, so the new state is in place this
		// frame.
		if (OnChangeStateEvent != null) {
			OnChangeStateEvent();
		}

		UpdateState (currentStateBehavior);
	}

	public virtual void UpdateState(Super_Abstract_Behavior<TEnum> currentStateBehavior){
    }

	// SPIN AND STATE MANAGMENT PART
	public virtual void SetReverseCurrentState(TEnum state, SpineManager.OnProcessAnimationStateEvent OnEndAnimationState = null){
        // Initializes lazily when called before Start, then plays the lower-cased state animation
        // backwards and calls OnEndAnimationState when it finishes.
        if (spineManager == null)
        {
            Init();
        }

        if (spineManager != null) {
            spineManager.SetReverseAnimation (state.ToString().ToLower (), OnEndAnimationState, null);
        }
    }

	public virtual void SetCurrentState(TEnum state, SpineManager.OnProcessAnimationStateEvent OnEndAnimationState = null, float timeScale = 1f){
		// Unknown states, or a call before InitStateEntity, reset the SpineManager instead of
		// switching.
		if (this.dicoBehaviorComponent != null && dicoBehaviorComponent.ContainsKey (state)) {

			// A missing end callback defaults to EndCurrentState, which queues OnChangeState.
			if (OnEndAnimationState == null) {
				OnEndAnimationState = EndCurrentState;
			}

			// set current
			currentStateBehavior.SetIsCurrentState (false);
			currentStateBehavior = dicoBehaviorComponent [state];
			currentStateBehavior.SetIsCurrentState (true);

			List<string> listAnimationState = currentStateBehavior.GetListAnimationState ();
			// Looping animations get no end callback; only one-shot states end in
			// OnEndAnimationState.
			if (currentStateBehavior.isLoopAnimationState) {
				spineManager.SetAnimationState (listAnimationState, true, null, currentStateBehavior.OnAskEventBehavior, timeScale);
			} else {
				spineManager.SetAnimationState (listAnimationState, false, OnEndAnimationState, currentStateBehavior.OnAskEventBehavior, timeScale);
			}
		} else {
			if (spineManager != null) {
				spineManager.Reset();
			}
		}
	}

	public IEnumerable<SpineEntity> GetAnimatedEntityChild(){
		List<SpineEntity> toReturn = new List<SpineEntity> ();
		// Each child GameObject adds its SpineEntity, which is null where the object has none.
		foreach (GameObject go in spineManager.GetAnimatedEntityChild()) {
			toReturn.Add(go.GetComponent<SpineEntity>());
		}
		return toReturn;
	}

	protected virtual void OnChangeState(){
        OnChangeStateEvent = null;
	}

	protected virtual void StateAskRandAnimation(params object[] args){
		if(args != null && args.Length > 0){
            bool askSuccess = true;
			Super_Abstract_Behavior<TEnum> state = (Super_Abstract_Behavior<TEnum>)args [0];

            if (state.isRandBehavior)
            {
                // Plays one of the behavior's rand- animations, picked by GetRandNameAnimation.
                spineManager.SetRandAnimation(state.GetRandNameAnimation ());
            }

            if (askSuccess) {
				state.OnAskRandSuccess ();
			} else {
				state.OnAskSuccess ();
			}
		}
	}

	protected virtual void StateAskToChange(params object[] args){
		if(args != null && args.Length > 0){
			bool askSuccess = true;
			Super_Abstract_Behavior<TEnum> state = (Super_Abstract_Behavior<TEnum>)args [0]; 

			// Only behaviors set to wait switch, to a random state from their go-to list at time
			// scale 1.
			if (state.isWaitingToChangeBehavior) {
				SetCurrentState (state.GetRandGoToNextState (), null, 1f);
			}

			if (askSuccess) {
				state.OnAskSuccess ();
			} else {
				state.OnAskReject ();
			}
		}
	}

	protected virtual void StateAskToSwitch(params object[] args){
		if(args != null && args.Length > 0){
            // args[0] is the skin as an int; an optional args[1] is the state to enter afterwards.
            SpineManager.SkinType skinType = (SpineManager.SkinType)(int)args[0];
            spineManager.SetNewSkin(skinType);

			if (args != null && args.Length > 1){
				TEnum newState = (TEnum)args[1];
				SetCurrentState(newState);
			}
		}
	}
    
    
	void StateAskToReset(params object[] args){
    }

	void OnEndRandAnimation(){
    }

	protected void EndCurrentState(){
        // The change is deferred to the next Update, where OnChangeState runs and, in the base
        // version, clears this field.
        OnChangeStateEvent = OnChangeState;
    }
}
