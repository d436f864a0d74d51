/*
 * Represents one SpineEntity state as a component: it resolves the state's animation names, runs
 * its timers and raises requests through public delegate fields rather than switching states
 * itself. SetBehaviorState must come before InitAnimationsState and InitRandAnimationState,
 * because both build names from behaviorState. InitIsWaitingState turns the inspector flag mask
 * into the list of candidate next states. SetIsCurrentState switches the state on or off, restarts
 * the random-animation timer, arms or stops the wait-to-change timer and fires start or end side
 * effects. Update then advances those timers, scaled by stateSpeed, and runs the OnUpdateState
 * hook that subclasses fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Abstract_Behavior : MonoBehaviour {

	// Event
	public OnStateEvent OnAskToChange,OnAskToReset,OnAskToSwitchSkin,OnAskToRand,OnAskToPlaySecondary,OnFlippedEntity;

    public OnStateEvent OnPlaySound;

    /// <summary>
    /// Stored when detection is enabled and invoked when detection is disabled; SetToDie clears it.
    /// </summary>
    public OnUpdateStateEvent OnUpdateEndDetect;

	[Header("Abstarct Behavior")]

	// Behavior config
	public SpineEntity.STATE behaviorState = SpineEntity.STATE.NONE;
	/// <summary>
	/// Only isLoopAnimationState defaults to true. The wait-to-change timer is armed on entering
	/// the state only when it is set.
	/// </summary>
	public bool isSecondaryState,isLoopAnimationState = true,isStartState,isCurrentState;

	[Header("State Accept Rand Anim")]
	public bool isRandBehavior;
	/// <summary>
	/// Random-animation timer: the target is 1 second at first, then redrawn between 1 and 3
	/// seconds. The counter holds -1 while paused.
	/// </summary>
	float TimeBeforeNextRand = 1f, currentTimeBeforeNextRand;

	[Header("Track Animation - Start - Loop - End")]
	public bool isTrackAnimationState;
    /// <summary>
    /// Set only for track states by InitAnimationsState, and stays null otherwise.
    /// </summary>
    protected string endAnim;

	[Header("State Waiting Randomly Before Change")]
	public bool isWaitingToChangeBehavior;
	/// <summary>
	/// A negative value in either bound leaves the wait timer parked, so no change is ever
	/// requested (see EnableWaitingToChange).
	/// </summary>
	[Range(0f,50f)]public float minTimeWaitingToChange = 2f;
	public float maxTimeWaitingToChange = 4f;
	public bool isAutoDetectNextFromIdle = true;
	/// <summary>
	/// TimeWaitingToChange is the drawn target. currentTimeBeforeToChange counts scaled seconds
	/// toward it, and -1 means stopped.
	/// </summary>
	float TimeWaitingToChange = 1f,currentTimeBeforeToChange;
	/// <summary>
	/// Holds UpdateWaitToChange while the wait timer is armed and null otherwise; Update calls it
	/// every frame.
	/// </summary>
	OnUpdateStateEvent OnUpdateWaitToChange;

	[Header("Next State When Change")]
	[SerializeField][EnumFlag("Go To State When Is a WaitToChangeState")]
	public SpineEntity.STATE GoToWhenIsWaitField;
	/// <summary>
	/// Candidate next states, null until RestoreNextState or SetIsWaitingState builds it; every
	/// method here that reads or edits it tolerates null.
	/// </summary>
	List<SpineEntity.STATE> listStatesGotToWhenIsWaitField;


	[Header("Animation Played")]
	public string overrideNameAnimation = string.Empty;
	/// <summary>
	/// listAnimeRand is rebuilt by InitRandAnimationState only when it starts empty;
	/// listAnimationState is replaced on every InitAnimationsState call.
	/// </summary>
	public List<string> listAnimeRand, listAnimationState;

    public string nameSoundToPlayAtStart = string.Empty;
	public bool playAtStart = true;

	[Header("Secondary State")]
	public bool applySecondaryState;
	public Abstract_Behavior secondaryState;
    public string nameSoundToPlayAtSecondary = string.Empty;

	public bool playAtEnd;


	// Update to apply during behavior in Update called
	protected OnUpdateStateEvent OnUpdateState;

    protected bool facingLeft = true;
    /// <summary>
    /// Multiplier on elapsed time for every timer here and for movement in the subclasses shown;
    /// set through SetSpeedBehaviorState.
    /// </summary>
    protected float stateSpeed = 1f;

	[Header("Detector Properties")]
	public bool detectForceFlipEntity;
	protected bool isInDetectePlayerState;
	public virtual bool GetIsFacingLeft() {
		return facingLeft;
	}

	/// <summary>
	/// The rand timer restarts on every call, whether the state is entered or left. Non-looping
	/// states never arm the wait timer here.
	/// </summary>
	public virtual void SetIsCurrentState(bool isCurrent) {
		
		isCurrentState = isCurrent;

		OnRestartRand ();

		if (isWaitingToChangeBehavior) {
			if (isCurrentState) {
				if (isLoopAnimationState) {
					EnableWaitingToChange ();
				}
			} else {
				DisableWaitingToChange ();
			}
		}

		if (isCurrentState) {
			LauncSound ();
			if (applySecondaryState && playAtStart) {
				ProcessSecondaryState ();
			}
		} else {
			if (applySecondaryState && playAtEnd) {
				ProcessSecondaryState ();
			}

			// Leaving the state also ends detection, which runs any stored end-of-detect callback.
			if (isInDetectePlayerState) {
				SetAsDetectedPlayerState (false);
			}
		}
	}

    public void LauncSound() {
        if (!string.IsNullOrEmpty(nameSoundToPlayAtStart) && OnPlaySound != null) {
            OnPlaySound(nameSoundToPlayAtStart);
        }

    }

	/// <summary>
	/// Only an Attack_Projectile secondary is triggered, through its OnAskEventBehavior, and only
	/// then is the secondary sound played; any other type or a missing secondary just logs an
	/// error.
	/// </summary>
	void ProcessSecondaryState() {
		if (secondaryState != null) {
			if (secondaryState is Attack_Projectile) {
				((Attack_Projectile)secondaryState).OnAskEventBehavior ();
                if (!string.IsNullOrEmpty(nameSoundToPlayAtSecondary) && OnPlaySound != null) {
                    OnPlaySound(nameSoundToPlayAtSecondary);
                }
			} else {
				Debug.LogError ("Secondary State NotProcessed : " + secondaryState.behaviorState,this.gameObject);
			}
		} else {
			Debug.LogError ("No Secondary State : " + this.gameObject,this.gameObject);
		}
	}

	// Called by manager for init behaviot state
	public virtual void SetBehaviorState(SpineEntity.STATE state) {
		this.behaviorState = state;
	}

    // Get Rand Animation to Played
	public string GetRandNameAnimation() {
		
		// Returns an empty string when the list is null or empty; otherwise it uses an index drawn
		// by RandomToolUtil between 0 and Count.
		string nameAnim = string.Empty;
		if (listAnimeRand != null && listAnimeRand.Count > 0) {
			nameAnim = listAnimeRand [RandomToolUtil.GenBetweenTwoValueIntExclude (0, listAnimeRand.Count)];
		}

		return nameAnim;
	}

	public SpineEntity.STATE GetRandGoToNextState() {
		
		// Returns NONE when there are no candidates.
		SpineEntity.STATE nameAnim = SpineEntity.STATE.NONE;
		if (listStatesGotToWhenIsWaitField != null && listStatesGotToWhenIsWaitField.Count > 0) {
			nameAnim = listStatesGotToWhenIsWaitField [RandomToolUtil.GenBetweenTwoValueIntExclude (0, listStatesGotToWhenIsWaitField.Count)];
		}

		return nameAnim;
	}

	public void RemoveRandNextState(SpineEntity.STATE state) {
		if (listStatesGotToWhenIsWaitField != null && listStatesGotToWhenIsWaitField.Contains (state)) {
			listStatesGotToWhenIsWaitField.Remove (state);
		}
	}

    public void AddInNextRandState(SpineEntity.STATE state) {
		
		// Adds without duplicates and leaves GoToWhenIsWaitField unchanged, unlike
		// AddStateToListGoToNextState.
		if (listStatesGotToWhenIsWaitField != null && !listStatesGotToWhenIsWaitField.Contains (state)) {
			listStatesGotToWhenIsWaitField.Add (state);
        }
    }

	public virtual void SetIsWaitingState(SpineEntity.STATE state = SpineEntity.STATE.NONE) {

		// A NONE argument changes nothing. Any other state turns waiting on and replaces all
		// earlier candidates with that single state.
		if (state != SpineEntity.STATE.NONE) {
			isWaitingToChangeBehavior = true;
			listStatesGotToWhenIsWaitField = new List<SpineEntity.STATE> ();
			listStatesGotToWhenIsWaitField.Add (state);
		}
	}

	public void AddStateToListGoToNextState(SpineEntity.STATE state) {
		// Appends without a duplicate check, then rewrites GoToWhenIsWaitField from the list so
		// the mask follows it. With no list yet, it falls back to SetIsWaitingState.
		if (listStatesGotToWhenIsWaitField != null) {
			listStatesGotToWhenIsWaitField.Add (state);
			GoToWhenIsWaitField = (SpineEntity.STATE)EnumFlagAttribute.RestoreMaskIndex<SpineEntity.STATE> (listStatesGotToWhenIsWaitField);
		} else {
			SetIsWaitingState (state);
		}
	}

	// List anim's for states to played
	public List<string> GetListAnimationState() {
		return listAnimationState;
	}

    public string GetEndAnimationName() {
        return this.endAnim;
    }

	// request to update speed based on update of 
    public void SetSpeedBehaviorState(float stateSpeed) {

		// Stay above of 0- if speed is 0 -> no effect
		if (stateSpeed >= 0f) {
			this.stateSpeed = stateSpeed;
		} else {
			this.stateSpeed = 1;
		}
    }


	public virtual void Start() {

	}

    public virtual void InitAnimationsState(List<string> listAnimation, string currentSkin) {

        // Init anim
		string animStateName = string.IsNullOrEmpty (overrideNameAnimation) ? behaviorState.ToString ().ToLower() : overrideNameAnimation.ToLower();
		listAnimationState = new List<string> ();

		if (!isTrackAnimationState) {

			string nameAnim = listAnimation.Find (delegate(string anim) {
				return anim == animStateName;
			});

			if (nameAnim == null) {
				animStateName += "-" + currentSkin;
				nameAnim = listAnimation.Find (delegate(string anim) {
					return anim == animStateName;
				});
			}

			if (!string.IsNullOrEmpty (nameAnim)) {
				listAnimationState.Add (nameAnim);
			}
		
		} else {
			// Track states take the first names containing name-start, name-loop and name-end as
			// substrings. A missing start or loop leaves a null entry in listAnimationState.
			string nameAnimStart = listAnimation.Find (delegate(string anim) {
				return anim.Contains (animStateName + "-start");
			});
			listAnimationState.Add (nameAnimStart);
			string nameAnimLoop = listAnimation.Find (delegate(string anim) {
				return anim.Contains (animStateName + "-loop");
			});
			listAnimationState.Add (nameAnimLoop);

			endAnim = listAnimation.Find (delegate(string anim) {
				return anim.Contains (animStateName + "-end");
			});

			// Force Disable End if dont exist
			if (string.IsNullOrEmpty (endAnim)) {
				endAnim = nameAnimStart;
			}
		}

	}

	/// <summary>
	/// Any non-empty argument yields the state name plus -end, such as attack-end; with no argument
	/// it returns the bare lowercased name.
	/// </summary>
	public string GetAnimationName(string namePrefixToAdd = "") {
		string animStateName = string.IsNullOrEmpty (overrideNameAnimation) ? behaviorState.ToString ().ToLower () : overrideNameAnimation.ToLower ();
		if (!string.IsNullOrEmpty (namePrefixToAdd)) {
			animStateName += "-end";
		}

		return animStateName;
	}

	public virtual void SetFacingLeft(bool isFacingLeft) {
		this.facingLeft = isFacingLeft;
	}

	/// <summary>
	/// The rand timer runs only while current and rand is on; the OnUpdateState and wait hooks run
	/// whenever they are set.
	/// </summary>
	protected virtual void Update() {
		if (isCurrentState && isRandBehavior) {
			UpdateStateForRand ();
		}
		if (OnUpdateState != null) {
			OnUpdateState ();
		}
		if (OnUpdateWaitToChange != null) {
			OnUpdateWaitToChange ();
		}

		OnUpdateInputDebug ();
	}

	private void UpdateStateForRand() {
		// After firing, the counter is parked at -1, so no further request goes out until
		// OnRestartRand sets it back to 0. Example: at stateSpeed 2 a 1-second target is reached
		// after 0.5 real seconds.
		if (currentTimeBeforeNextRand != -1) {
			if (TimeBeforeNextRand <= currentTimeBeforeNextRand) {
				TimeBeforeNextRand = RandomToolUtil.GenBetweenTwoValue (1f, 3f);
				currentTimeBeforeNextRand = -1f;
				if (OnAskToRand != null) {
					OnAskToRand (this);
				}
			} else {
				currentTimeBeforeNextRand += Time.deltaTime * stateSpeed;
			}

		}

	}

	private void UpdateWaitToChange() {
		if (currentTimeBeforeToChange != -1) {
			if (TimeWaitingToChange <= currentTimeBeforeToChange) {
				// The timer is stopped before the request is raised, so anything the change
				// handler re-arms is not cleared afterwards.
				DisableWaitingToChange ();
				EndWaitToChange ();
			} else {
				currentTimeBeforeToChange += Time.deltaTime * stateSpeed;
			}

		}

	}

	public void EnableWaitingToChange() {
		// Example: min 2 and max 4 draw a target such as 3, reached after 3 seconds at stateSpeed
		// 1. A negative bound still installs the hook but parks the counter at -1.
		TimeWaitingToChange = RandomToolUtil.GenBetweenTwoValue (minTimeWaitingToChange, maxTimeWaitingToChange);

		OnUpdateWaitToChange = UpdateWaitToChange;
		currentTimeBeforeToChange = 0f;

		if (minTimeWaitingToChange < 0f || maxTimeWaitingToChange < 0f) {
			currentTimeBeforeToChange = -1f;
		}
	}

    public void DisableWaitingToChange() {
		currentTimeBeforeToChange = -1f;
		OnUpdateWaitToChange = null;
    }

    public virtual void EndWaitToChange() {
		if (OnAskToChange != null) {
			OnAskToChange (this);
		}
	}

	public virtual void OnUpdateInputDebug() {
	}

	public virtual bool InitIsWaitingState() {
		// Rebuilds the candidates from the mask only when waiting is enabled, then reports whether
		// it is.
		if (isWaitingToChangeBehavior) {
			RestoreNextState ();
		}
		return isWaitingToChangeBehavior;
	}

	public void RestoreNextState() {
		// Replaces any candidates added at runtime with those in the mask.
		listStatesGotToWhenIsWaitField = EnumFlagAttribute.CreateListFromMask<SpineEntity.STATE> ((int)GoToWhenIsWaitField);
	}

    public void OnEndAnimationState() {
    }

    public virtual void OnAskSuccess() {}
	public virtual void OnAskReject() {}

	public virtual void OnRestartRand() {
		currentTimeBeforeNextRand = 0f;
	}
	public virtual void OnAskRandSuccess(){}
	public virtual void OnAskRandReject(){}

	public virtual void OnAskEventBehavior(params object[] args) {
	}

	public void InitRandAnimationState(List<string> listAnimation, string currentSkin, List<string> listSkin, OnStateEvent stateAskRandAnimation) {
		// Searches only when listAnimeRand exists and is empty, so a null list or a list filled in
		// the inspector is kept as is. Note that it removes currentSkin from the caller's
		// listSkin.
		if (listAnimeRand != null && listAnimeRand.Count == 0) {
            listAnimeRand = new List<string>();
			string nameState = SpineEntity.GetStateNameAnimation (this.behaviorState);
			listSkin.Remove (currentSkin);
			listAnimation = listAnimation.FindAll (delegate(string anim) {
				return anim.Contains ("rand-");
			});
			foreach (string animationClip in listAnimation) {
                // Keeps rand- clips that name this state or contain -all-, then drops clips tagged
                // with another skin. Example: skins red and blue with current red, for a state
                // named idle, keep rand-idle-red and rand-idle but drop rand-idle-blue.
                if (animationClip.Contains(nameState) || animationClip.Contains("-all-")) {
					if ((listSkin.Find (delegate(string skin) {
						return animationClip.Contains ("-" + currentSkin);
					}) != null) || (
						   listSkin.Find (delegate(string skin) {
							return animationClip.Contains("-" + skin);
					}) == null)) {
						 listAnimeRand.Add (animationClip);
					}
				}
			}

			isRandBehavior = (listAnimeRand.Count > 0);
		}

		// OnAskToRand is wired only when rand is on, whether that comes from this search or from
		// the inspector flag.
		if (isRandBehavior) {
			this.OnAskToRand = stateAskRandAnimation;
		}
	}

	protected virtual void UpdateFlip() {
        this.CmdFlip();
	}

    /// <summary>
    /// Toggles facing and mirrors the x scale together; FlipX called alone mirrors without changing
    /// facingLeft.
    /// </summary>
    public virtual void CmdFlip() {
        facingLeft = !facingLeft;
		FlipX ();
    }

	public void FlipX() {
		Vector3 scaler = transform.localScale;
		scaler.x *= -1;
		transform.localScale = scaler;
	}

    public void FlipY() {
        Vector3 scaler = transform.localScale;
        scaler.y *= -1;
        transform.localScale = scaler;
    }

	public bool IsInDetectState() {
		return isInDetectePlayerState;
	}

    public virtual void SetAsDetectedPlayerState(bool enable, EnemyEventPlayerDetect eventDetect = null, OnUpdateStateEvent endDetect = null) {
        isInDetectePlayerState = enable;
        // Shows or hides a GameObject named DetectSpine found through HelperGO, when one is found.
        GameObject detect = HelperGO.GetGOByNameRecursivlyFromParent("DetectSpine", this.gameObject, false);
        if (detect != null) { detect.SetActive(enable); }

        // Enabling stores endDetect; disabling runs the callback stored earlier, not the argument
        // passed now.
        if (enable) {
			
            this.OnUpdateEndDetect = endDetect;
        }
        else {
            if (OnUpdateEndDetect != null) {
                OnUpdateEndDetect();
            }
        }
    }

    public virtual void SetToDie() {

        // Disabling the component stops Update and with it every timer and hook. Clearing the
        // delegates means calls made after death raise no events.
        this.enabled = false;

        this.OnAskToChange = null;
        this.OnAskToSwitchSkin = null;
        this.OnAskToReset = null;
        this.OnFlippedEntity = null;
        this.OnAskToPlaySecondary = null;
        this.OnAskToRand = null;
        this.OnPlaySound = null;
        this.OnUpdateEndDetect = null;

    }

}
