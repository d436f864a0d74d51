/*
 * Drives a door entity that opens and closes through one reversible APPEAR_DISAPPEAR animation and
 * signals challenge events with sounds. When initStartByStart is set, Start builds the states and
 * finds the DoorEnter and DoorFalling children. It then builds the Spine view, and InitFall adds
 * physics and opens the door. ActivateDoor switches the DoorEnter collider and plays the animation
 * forward to open or in reverse to close. When that animation ends, OnChangeState or
 * OnEndDisableDoor leaves the door in IDLE_OPENED or IDLE_CLOSED. Challenge callbacks reopen the
 * door and pick the sound.
 */
using UnityEngine;
using DG.Tweening;

public class SecretDoor : SpineEntity {
    private GameObject challengeDoor;

    [Header("SquareSecretDoor Properties")]
    public bool isInChallengeRoom = false;
    public bool isInProcess = false;

    public int indexFloor;
    public Challenge challengeRoom;
    public OnUpdateStateEvent OnUpdatePhysics;
    public int nbrPowerJump = 6;

    GameObject doorEnterColliderGo;
    GameObject colliderFalling;
    Collider2D colliderDoorEnter;
    SpineEntity spineEntity;

    // Use this for initialization
    public override void Start () {
        // The order matters: InitSpecificState must run before InitFall, which uses the two child
        // objects it finds.
        if (initStartByStart)
        {
            InitStateEntity();
            InitSpecificState();
            InitEntity();
            SetCurrentState(SpineEntity.STATE.IDLE_CLOSED);
            InitFall();
            InitSound(false);
        }
    }

	public void InitSpecificState()
    {
        // Runs its lookups only once: after the first call colliderDoorEnter is set and they are
        // skipped. DoorEnter starts inactive until InitFall turns it on.
        if (colliderDoorEnter == null) { 
			doorEnterColliderGo = HelperGO.GetGOByNameRecursivlyFromParent ("DoorEnter", this.gameObject, false);
			colliderDoorEnter = doorEnterColliderGo.GetComponent<Collider2D> ();
			doorEnterColliderGo.SetActive (false);

			colliderFalling = HelperGO.GetGOByNameRecursivlyFromParent ("DoorFalling", this.gameObject, false);
		}
	}
	
    public void SetChallengeDoor(GameObject challengeDoor)
    {
        // A null door is logged but still stored.
        if(challengeDoor == null)
        {
            Debug.LogError("Error No challenge door !", base.gameObject);
        }

        this.challengeDoor = challengeDoor;
    }

    public GameObject GetChallengeDoor()
    {
        return challengeDoor;
    }

    public void ActivateDoor(bool enableParam, bool skipAnimChange=false)
    {
        // colliderDoorEnter is set by InitSpecificState, so that must have run first.
        colliderDoorEnter.enabled = enableParam;

        // clear squarexit
        SquareExit squareExit = GetComponentInChildren<SquareExit>();
        if (squareExit != null)
        {
            squareExit.ClearSquareExit();
        }

        if (!skipAnimChange)
        {
            // GetComponent<SpineEntity> returns the first SpineEntity on the object, which can be
            // this door since SecretDoor derives from SpineEntity. Clearing initStartByStart
            // before Init makes its Start skip initialization.
            if (spineEntity == null)
            {
                spineEntity = base.gameObject.GetComponent<SpineEntity>();
                spineEntity.initStartByStart = false;
                spineEntity.Init();
            }

            if (spineEntity != null)
            {
                if (enableParam)
                {
                    // Opening does not restart the animation when it is already in that state;
                    // closing plays it in reverse, and OnEndDisableDoor then sets IDLE_CLOSED.
                    if (spineEntity.GetCurrentState() != SpineEntity.STATE.APPEAR_DISAPPEAR)
                    {
                        spineEntity.SetCurrentState(SpineEntity.STATE.APPEAR_DISAPPEAR);
                    }
                }
                else
                {
                    spineEntity.SetReverseCurrentState(SpineEntity.STATE.APPEAR_DISAPPEAR, OnEndDisableDoor);

                }
            }
        }
    }

    public void PlayAppearSound()
    {
        // Unity's object-to-bool test is false for a missing or destroyed container, so audio is
        // set up on first use.
        if (!audioSourceContainer)
        {
            InitSound(false);
        }
        PlayerSound("appear");
    }

    public void PlayStartChallengeSound()
    {
        PlayerSound("start");
    }

    protected override void OnChangeState()
    {
        // Runs after a non-looping animation ends. The end of APPEAR_DISAPPEAR moves the door to
        // IDLE_OPENED, and any other state is only logged. Clearing OnChangeStateEvent keeps this
        // from running again next frame.
        SpineEntity.STATE stateState = (SpineEntity.STATE)currentStateBehavior.behaviorState;
        switch (stateState)
        {
            case SpineEntity.STATE.APPEAR_DISAPPEAR:
                spineEntity.SetCurrentState(SpineEntity.STATE.IDLE_OPENED);
                break;
            default:
                Debug.LogError("coucou error state : " + currentStateBehavior.behaviorState);
                break;
        }
        OnChangeStateEvent = null;
    }

    public void OnEndDisableDoor()
    {
        spineEntity.SetCurrentState(SpineEntity.STATE.IDLE_CLOSED);
    }

    public void OnFiveSecondRemainEvent()
    {
        PlayerSound("end_timer");
    }

    public void OnEndTimerChallenge()
    {
        // The timer ran out: reopen the door and play the fail sound.
        ActivateDoor(true);
        PlayerSound("fail");
    }

    public void InitFall()
    {
        Rigidbody2D rigidBody = base.gameObject.AddComponent<Rigidbody2D>();
        // No angular drag and frozen rotation keep the body from turning.
        rigidBody.angularDrag = 0f;
        rigidBody.freezeRotation = true;

        spineEntity = base.gameObject.GetComponent<SpineEntity>();

        // Swaps from the falling collider to the enter collider and starts the appear animation.
        // It then drops any physics callback and enables the door; ActivateDoor finds
        // APPEAR_DISAPPEAR already set and does not restart it.
        colliderFalling.SetActive(false);
        doorEnterColliderGo.SetActive(true);

        if (spineEntity != null)
        {
            spineEntity.SetCurrentState(SpineEntity.STATE.APPEAR_DISAPPEAR);
        }

        OnUpdatePhysics = null;
        ActivateDoor(true);
    }

    void FixedUpdate()
    {
        // Runs once per physics step while assigned; InitFall clears it.
        if(OnUpdatePhysics != null)
        {
            OnUpdatePhysics();
        }
    }

    public override void UpdateState(Abstract_Behavior currentStateBehavior)
    {
        base.UpdateState(currentStateBehavior);
    }

    public void EndChallengeWin()
    {
        ActivateDoor(true);
        PlayerSound("");
    }
}
