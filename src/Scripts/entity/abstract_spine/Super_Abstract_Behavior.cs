/*
 * Per-state behavior component that holds a state's animation names and runs two timers from
 * Update: one for random animations and one that waits and then changes state. The owning entity
 * fills the animation lists through InitAnimationsState and InitRandAnimationState and assigns the
 * OnAsk callbacks. When a timer expires, the behavior passes itself to the matching callback as
 * args[0]. SetIsCurrentState marks whether the behavior is current and resets the timers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Super_Abstract_Behavior<TEnum> : MonoBehaviour where TEnum: IConvertible{
	//Abstract State
	[Header("Abstarct Behavior")]
	public TEnum behaviorState;

    public OnStateEvent OnAskToChange;
    public OnStateEvent OnAskToReset;
	public OnStateEvent OnAskToSwitchSkin;
	public OnStateEvent OnAskToRand;

	public bool isStartState = false;
	public bool isCurrentState = false;

    public bool isLoopAnimationState = true;

	// Random behavior
	public bool isRandBehavior = false;
	/// <summary>
	/// A value of -1 pauses the random timer until OnRestartRand sets it back to 0.
	/// </summary>
	float currentTimeBeforeNextRand = 0;
    float TimeBeforeNextRand = 1f;

	// track animation state
	public bool isTrackAnimationState = false;
	protected string endAnim = string.Empty;

	//Wait for next State
	public bool isWaitingToChangeBehavior = false;
	float currentTimeBeforeToChange = 0;

    OnUpdateStateEvent onUpdateWaitToChange;

	public float minTimeWaitingToChange = 2; 
	public float maxTimeWaitingToChange = 4; 
	/// <summary>
	/// Drawn between the min and max wait each time the state starts.
	/// </summary>
	float TimeWaitingToChange = 1f;

	[SerializeField, EnumFlag("Go To State When Is a WaitToChangeState")]
	public TEnum GoToWhenIsWaitField;
	private List<TEnum> listStatesGotToWhenIsWaitField;

	// Random
	public List<string> listAnimeRand = null;
	public List<string> listAnimationState = null;

	// On animation End
	protected OnUpdateStateEvent OnUpdateState;

	protected bool facingLeft = true;

    //State
    public virtual void SetIsCurrentState(bool isCurrent){
		isCurrentState = isCurrent;
		OnRestartRand ();

		// init wait timer when State started
		if (isCurrentState && isWaitingToChangeBehavior && isLoopAnimationState) {
			TimeWaitingToChange = RandomToolUtil.GenBetweenTwoValue (minTimeWaitingToChange, maxTimeWaitingToChange);
			onUpdateWaitToChange = UpdateWaitToChange;
			currentTimeBeforeToChange = 0;

			// wait before switch state
			if (minTimeWaitingToChange < 0 || maxTimeWaitingToChange < 0) {
				currentTimeBeforeToChange = -1;
			}
		}
	}
	
	public virtual void SetBehaviorState(TEnum state){
		behaviorState = state;
	}

	public string GetRandNameAnimation(){
        string toReturn = string.Empty;
        // Returns an empty string when no random animation was found.
        if (listAnimeRand != null && listAnimeRand.Count > 0) {
            toReturn = listAnimeRand [RandomToolUtil.GenBetweenTwoValueIntExclude (0, listAnimeRand.Count)];
        }

        return toReturn;
    }

	public TEnum GetRandGoToNextState (){
		// Falls back to the enum's zero value when no next state was registered.
		TEnum toReturn = default(TEnum);
		if (listStatesGotToWhenIsWaitField != null && listStatesGotToWhenIsWaitField.Count > 0) {
			toReturn = listStatesGotToWhenIsWaitField [RandomToolUtil.GenBetweenTwoValueIntExclude(0, listStatesGotToWhenIsWaitField.Count)];
		}

		return toReturn;
	}

	public virtual void SetIsWaitingState(TEnum state=default(TEnum)){
		// Replaces any earlier list with just this state. AddStateToListGoToNextState appends
		// instead, so adding A and then B gives [A, B].
		isWaitingToChangeBehavior = true;
		listStatesGotToWhenIsWaitField = new List<TEnum> ();
		listStatesGotToWhenIsWaitField.Add (state);
	}

	public void AddStateToListGoToNextState(TEnum state){
		if (listStatesGotToWhenIsWaitField != null && isWaitingToChangeBehavior) {
			listStatesGotToWhenIsWaitField.Add (state);
		} else {
			this.SetIsWaitingState (state);
		}
	}

	public List<string> GetListAnimationState(){
		return listAnimationState;
	}

	public string GetEndAnimationName(){
		return endAnim;
	}

	// Override methode

    //======STATE========
    // Init 
    public virtual void Start(){
	}

	public virtual void InitAnimationsState(List<string> listAnimation, string currentSkin){
		// if just one animation for one state
		if (!isTrackAnimationState) {
			listAnimationState = new List<string> ();
			string animStateName = behaviorState.ToString ().ToLower ();
			
			string isAnimation = listAnimation.Find((string anim) => {
				return anim == animStateName;
			});

			if (isAnimation == null) {
				animStateName += "-"+currentSkin;
				isAnimation = listAnimation.Find((string anim) => {
					return anim == animStateName;
				});
			}

			if(!string.IsNullOrEmpty(isAnimation)){
				listAnimationState.Add (isAnimation);
			}
		} else {
			// for example : idle single have default-open-start, default-open-loop and default-open-end
			string behaviorAnimation = behaviorState.ToString().ToLower();
			listAnimationState = new List<string> ();
			string animStateNameStart = listAnimation.Find ((string anim) => {
				return anim.Contains(behaviorAnimation+"-start");
			});
			listAnimationState.Add (animStateNameStart);

			string animStateNameLoop = listAnimation.Find ((string anim) => {
				return anim.Contains(behaviorAnimation+"-loop");
			});
			listAnimationState.Add (animStateNameLoop);

			endAnim = listAnimation.Find ((string anim) => {
				return anim.Contains(behaviorAnimation+"-end");
			});

			if (string.IsNullOrEmpty (endAnim))
            {
				endAnim = animStateNameStart;
			}
		}
	}

	// Flip
	public virtual void InitFlip(bool isFacingLeft){
		facingLeft = isFacingLeft;
	}

	// waiting
	public virtual bool InitIsWaitingState()
    {
		return isWaitingToChangeBehavior;
	}

	public void InitRandAnimationState(List<string> listAnimation, string currentSkin, List<string> listSkin, OnStateEvent stateAskRandAnimation)
	{
		listAnimeRand = new List<string>();
		string animNameSearch = AbstractSpineEntity<TEnum>.GetStateNameAnimation(behaviorState);

		// Removes the current skin from the passed list itself, leaving only the other skins.
		listSkin.Remove(currentSkin);
		listAnimation = listAnimation.FindAll((string anim) => {
			return anim.Contains("rand-");
		});


		foreach (string animationClip in listAnimation)
		{
			// check if it's a rand animation and contain the same skin as the current skin or all
			if (animationClip.Contains(animNameSearch) || animationClip.Contains("-all-"))
			{
				// Keeps a rand- clip for this state, or an -all- clip, if it names the current
				// skin or names no other skin. With skins red and blue and red current,
				// rand-idle-red and rand-idle stay, and rand-idle-blue is dropped.
				if(listSkin.Find((string skin) => {
					return animationClip.Contains("-" + currentSkin);
				}) != null ||
				listSkin.Find((string skin) => {
					return animationClip.Contains("-" + skin);
				}) == null)
				{
					listAnimeRand.Add(animationClip);
				}
			}
		}

		// OnAskToRand is assigned only when at least one clip matched.
		this.isRandBehavior = listAnimeRand.Count > 0;
		if (isRandBehavior) {
			OnAskToRand = stateAskRandAnimation;
		}
	}

	protected virtual void Update(){
		// Order each frame: the random timer, the OnUpdateState hook, the wait timer, then the
		// debug hook.
		if(isCurrentState && isRandBehavior)
		{
			UpdateStateForRand();
		}

		if(OnUpdateState != null)
		{
			OnUpdateState();
		}

		if (onUpdateWaitToChange != null) {
			onUpdateWaitToChange ();
		}

		OnUpdateInputDebug ();
	}
    
	void UpdateStateForRand()
    {
        // Counts deltaTime up to TimeBeforeNextRand, which starts at 1 s. It then draws the next
        // interval between 1 and 3, pauses at -1 and asks the entity for a random animation.
        if(currentTimeBeforeNextRand != -1) {
            if (TimeBeforeNextRand <= currentTimeBeforeNextRand)
            {
                TimeBeforeNextRand = RandomToolUtil.GenBetweenTwoValue(1, 3);
				currentTimeBeforeNextRand = -1;
                if (OnAskToRand != null)
                {	
					OnAskToRand (this);
				}
			} else {
				currentTimeBeforeNextRand += Time.deltaTime;
			}
		}
	}

	void UpdateWaitToChange(){
		// Fires once: when the counter reaches the drawn wait, such as 2.5 s, it pauses, clears
		// itself and asks the entity to change state.
		if (currentTimeBeforeToChange != -1) {
			if (TimeWaitingToChange <= currentTimeBeforeToChange) {
				currentTimeBeforeToChange = -1;
				onUpdateWaitToChange = null;
				if (OnAskToChange != null) {
					OnAskToChange (this);
				}
			} else {
                currentTimeBeforeToChange += Time.deltaTime;
			}
		}
	}

	public virtual void OnUpdateInputDebug(){
	}

	//Animation Call back
	public void OnEndAnimationState(){
	}

	// OnAskEvent
	public virtual void OnAskSuccess(){
	}
    
	public virtual void OnAskReject(){
	}

	// rand
	public virtual void OnRestartRand(){
		currentTimeBeforeNextRand = 0;
	}

	public virtual void OnAskRandSuccess(){
	}

	public virtual void OnAskRandReject(){
	}

	// external call back
	public virtual void OnAskEventBehavior(params object[] args){
	}

	protected virtual void UpdateFlip(){
		CmdFlip ();
	}

	protected virtual void CmdFlip(){
		// Keeps facingLeft in step with the mirrored x scale.
		facingLeft = !facingLeft;
		FlipX ();
	}

	public void FlipX(){
		Vector3 scale = transform.localScale;
		scale.x *= -1;
		transform.localScale = scale;
	}

	public void FlipY(){
		Vector3 scale = transform.localScale;
		scale.y *= -1;
		transform.localScale = scale;
	}

}
