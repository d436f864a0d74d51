/*
 * Controls a portal that opens once enough power-jump and power-plant keys have been delivered.
 * InitPortal records both required counts, shows that many closed crystals per kind (up to five)
 * and wires the child SquareExitPortal so that player and portal events reach OnUpdateState. Each
 * delivery adds to a running count. When both counts meet their targets, the door plays its
 * opening state. When that state ends, OnChangeState swaps the blocking wall for a platform and
 * shows the open crystals. FULL and LOOSE events animate those crystals, and ClosePortal reverses
 * the opening.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Spine;

public class Portal : SpineEntity
{

    private int indexFloor;
    /// <summary>
    /// Required counts set by InitPortal. The current* fields accumulate deliveries and IsOpen
    /// compares them against these targets.
    /// </summary>
    private int nbrPowerJumpToReach;
    private int currentNbrPowerJumpToReach;
    private int nbrPowerPlantToReach;
    private int currentNbrPowerPlantToReach;

    private SquareExitPortal squareExitPortal;

    // POrtail
    private SkeletonAnimation skeletonAnimation_Front;
    private SkeletonAnimation skeletonAnimation_Back;

    //Crystal
    private GameObject crystalClosedContainer;

    private GameObject crystalClosedContainerPWJ;
    private GameObject crystalClosedContainerPWP;
    /// <summary>
    /// Closed crystals keyed 1 to 5, so a running count of n lights the crystal whose key is n.
    /// </summary>
    private Dictionary<int, SkeletonAnimation> dicoClosedCrystalPWJ;
    private Dictionary<int, SkeletonAnimation> dicoClosedCrystalPWP;

    private GameObject crystalOpenContainer;
    private SkeletonAnimation openCrystalPWJ;
    private SkeletonAnimation openCrystalPWP;

    private GameObject blockPlayer;
    private GameObject platformCollider;
    private GameObject topCollider;

    private GameObject portalDetector;
    private GameObject lockEnemyCollider;

    /// <summary>
    /// Set by a LOOSE_TOP event. True makes the end of LOOSE_TOP return to the empty look; false
    /// returns to the full look.
    /// </summary>
    private bool haveToDisableFull =true;

    #region override

    public override void Start()
    {
        if (initStartByStart)
        {
            //Init
            InitStateEntity();
            InitSpecificState();
            InitEntity();
            // Default setup when the portal is not initialised from outside: three keys of each
            // kind and no player wiring.
            InitPortal(1, 3, 3, null);

        }
    }


    void OnEnable()
    {
        // Logs when the exit was found but no player handler is attached, as happens after
        // InitPortal ran with a null playerManager.
        if (squareExitPortal != null && squareExitPortal.OnPlayerSate == null)
        {
            Debug.LogError("Error protal");

        }

    }


    public override void UpdateState(Abstract_Behavior currentStateBehavior)
    {
        base.UpdateState(currentStateBehavior);
    }
    #endregion

    #region state
    public void ClosePortal()
    {
        // The door goes onto its closed idle loop before the reversed opening state plays;
        // OnEndClosing runs when that reversal ends.
        skeletonAnimation_Back.state.SetAnimation(0, GetStateNameAnimation(STATE.IDLE_CLOSED), true);
        skeletonAnimation_Front.state.SetAnimation(0, GetStateNameAnimation(STATE.IDLE_CLOSED), true);
        SetReverseCurrentState(STATE.APPEAR_DISAPPEAR, OnEndClosing);
        this.PlayerSound("closing", false);

        crystalOpenContainer.SetActive(false);
    }

    public void OpenPortal()
    {
        // Opens the door without changing the key counts and without the opening sound.
        SetCurrentState(STATE.APPEAR_DISAPPEAR);
        SetAnimationDoor(STATE.APPEAR_DISAPPEAR);
    }

    void OnEndClosing()
    {
        SetCurrentState(STATE.IDLE);
        // The door is shut, so the portal blocks the player again.
        SetStateCollider(true);
    }
    #endregion
    public void InitSpecificState()
    {

        //ANIM
        GameObject go = HelperGO.GetGOByNameRecursivlyFromParent("SpineGoBack", this.gameObject);
        skeletonAnimation_Back = go.GetComponent<SkeletonAnimation>();
        go = HelperGO.GetGOByNameRecursivlyFromParent("SpineGoFront", this.gameObject);
        skeletonAnimation_Front = go.GetComponent<SkeletonAnimation>();


        crystalClosedContainer = HelperGO.GetGOByNameRecursivlyFromParent("Crystal_Closed", this.gameObject);

        crystalClosedContainerPWJ = HelperGO.GetGOByNameRecursivlyFromParent("PWJ_Crystal", crystalClosedContainer);
        dicoClosedCrystalPWJ = new Dictionary<int, SkeletonAnimation>();
        // Keys 1 to 5 match the child names Crystal1 to Crystal5 under each kind's container.
        for (int i = 1;i<=5; i++)
        {
            go = HelperGO.GetGOByNameRecursivlyFromParent("Crystal" + i, crystalClosedContainerPWJ);
            dicoClosedCrystalPWJ.Add(i, go.GetComponent<SkeletonAnimation>());
        }
        crystalClosedContainerPWP = HelperGO.GetGOByNameRecursivlyFromParent("PWP_Crystal", crystalClosedContainer);
        dicoClosedCrystalPWP = new Dictionary<int, SkeletonAnimation>();
        for (int i = 1; i <= 5; i++)
        {

            go = HelperGO.GetGOByNameRecursivlyFromParent("Crystal" + i, crystalClosedContainerPWP);
            dicoClosedCrystalPWP.Add(i, go.GetComponent<SkeletonAnimation>());
        }

        //CRYSTAL
        crystalOpenContainer = HelperGO.GetGOByNameRecursivlyFromParent("Crystal_Open", this.gameObject);
        openCrystalPWJ = HelperGO.GetGOByNameRecursivlyFromParent("PWJ_Crystal", crystalOpenContainer).GetComponent<SkeletonAnimation>();
        openCrystalPWP = HelperGO.GetGOByNameRecursivlyFromParent("PWP_Crystal", crystalOpenContainer).GetComponent<SkeletonAnimation>();
        // Open crystals start hidden; SetAnimationDoor(IDLE) shows them once the door has opened.
        openCrystalPWJ.gameObject.SetActive(false);
        openCrystalPWP.gameObject.SetActive(false);
        crystalOpenContainer.SetActive(false);

        //COLLIDER
        blockPlayer = HelperGO.GetGOByNameRecursivlyFromParent("BlockPlayer", this.gameObject);
        portalDetector = HelperGO.GetGOByNameRecursivlyFromParent("PortalDetector", this.gameObject);
        platformCollider = HelperGO.GetGOByNameRecursivlyFromParent("PlatformCollider", this.gameObject);
        topCollider = HelperGO.GetGOByNameRecursivlyFromParent("TopCollider", this.gameObject);
        lockEnemyCollider = HelperGO.GetGOByNameRecursivlyFromParent("BlockEnemyCollider", this.gameObject);

        if (dicoBehaviorComponent.ContainsKey(STATE.FULL))
        {
            // FULL loops, so OnChangeState's FULL case has nothing to do. LOOSE_TOP and
            // LOOSE_UNDER play once, so that their end can restore the full or empty look.
            dicoBehaviorComponent[STATE.FULL].isTrackAnimationState = true;
            dicoBehaviorComponent[STATE.FULL].isLoopAnimationState = true;
        }


        if (dicoBehaviorComponent.ContainsKey(STATE.LOOSE_TOP))
        {
            dicoBehaviorComponent[STATE.LOOSE_TOP].isTrackAnimationState = false ;
            dicoBehaviorComponent[STATE.LOOSE_TOP].isLoopAnimationState = false;
        }

        if (dicoBehaviorComponent.ContainsKey(STATE.LOOSE_UNDER))
        {
            dicoBehaviorComponent[STATE.LOOSE_UNDER].isTrackAnimationState = false;
            dicoBehaviorComponent[STATE.LOOSE_UNDER].isLoopAnimationState = false;
        }

    }

    void SetStateCollider(bool enableBlockPlayer)
    {
        // True makes the portal a closed wall, with only BlockPlayer active. False is the open
        // layout: the wall goes and the enemy blocker, portal detector, platform and top colliders
        // come on.
        blockPlayer.SetActive(enableBlockPlayer);
        lockEnemyCollider.SetActive(!enableBlockPlayer);
        portalDetector.SetActive(!enableBlockPlayer);
        platformCollider.SetActive(!enableBlockPlayer);
        topCollider.SetActive(!enableBlockPlayer);
    }

    public void InitPortal(int indexFloor, int nbrPowerJumpToReach, int nbrPowerPlantToReach, PlayerManager playerManager, PlayerManager player2Manager = null)
    {
        this.indexFloor = indexFloor;
        this.nbrPowerJumpToReach = nbrPowerJumpToReach;
        this.nbrPowerPlantToReach = nbrPowerPlantToReach;
        // Shows crystals 1 to n for a required count n. For example, nbrPowerJumpToReach 3 keeps
        // Crystal1 to Crystal3 active and hides 4 and 5. Counts above five show all five.
        if (!IsOpen())
        {
            for (int i = 1; i <= 5; i++)
            {
                dicoClosedCrystalPWJ[i].gameObject.SetActive(!(i > nbrPowerJumpToReach));
            }
            for (int i = 1; i <= 5; i++)
            {
                dicoClosedCrystalPWP[i].gameObject.SetActive(!(i > nbrPowerPlantToReach));
            }

        }
        else
        {
            // The portal is already open, for example when both targets are 0 and nothing has been
            // delivered. Adding 0 runs the opening sequence straight away.
            OnUpdatePortalToOpen(0, true);
        }

        squareExitPortal = this.gameObject.GetComponentInChildren<SquareExitPortal>();
        // The player 1 handler and the portal callback are wired only when a player 1 manager is
        // given; player 2 is wired separately below.
        if (playerManager != null && squareExitPortal != null)
        {
            squareExitPortal.indexFloor = this.indexFloor;
            squareExitPortal.OnPlayerSate += new OnUpdatePlayerStateEvent(playerManager.UpdateState);
            squareExitPortal.OnUpdatePortalEntity += new OnStateEvent(OnUpdateState);
        }
        if (player2Manager != null)
        {
            squareExitPortal.OnPlayer2Sate += new OnUpdatePlayerStateEvent(player2Manager.UpdateState);
        }

        SetStateCollider(true);
        InitSound(false);
    }

    public bool IsOpen()
    {
        // Both kinds must reach their targets; a target of 0 is met from the start.
        return (currentNbrPowerJumpToReach >= nbrPowerJumpToReach && currentNbrPowerPlantToReach >= nbrPowerPlantToReach);
    }

    public void OnUpdateState(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            // args[0] is the state. For APPEAR_DISAPPEAR, args[2] is an int count and args[3] a
            // bool that is true for power jump. For LOOSE_TOP, args[2] is a bool. Any other type
            // at those positions makes the unboxing cast throw. args[1] is not read here.
            STATE currentState = (STATE)args[0];

            switch (currentState)
            {
                case STATE.APPEAR_DISAPPEAR:
                    int currentPow = (int)args[2];
                    bool isPowerJump = (bool)args[3];
                    OnUpdatePortalToOpen(currentPow, isPowerJump);
                    break;

                case STATE.FULL:
                    OnFull();
                    break;
                case STATE.LOOSE_TOP:
                    haveToDisableFull  = (bool)args[2];
                    OnLooseTop();
                    break;
                case STATE.LOOSE_UNDER:
                    OnLooseUnder();
                    break;
                case STATE.IDLE:
                    SetCurrentState(STATE.IDLE);
                    break;

            }
            
        }
    }

    public void OnUpdatePortalToOpen(int currentPow, bool isPowerJump)
    {
        if (isPowerJump)
        {
            // Example: with a target of 3 and a current count of 2, a delivery of 1 makes 3 and
            // opens the portal if the plant target is also met.
            currentNbrPowerJumpToReach += currentPow;
        }
        else
        {
            currentNbrPowerPlantToReach += currentPow;
        }


        if (IsOpen())
        {
            // Opening plays the sound, the state and the door animation; OnChangeState handles the
            // end of the state.
            this.PlayerSound("opening", false);
            SetCurrentState(STATE.APPEAR_DISAPPEAR);
            SetAnimationDoor(STATE.APPEAR_DISAPPEAR);
            UpdateCrystal(isPowerJump);
        }
        else
        {
            UpdateCrystal(isPowerJump);
        }
    }

    private void UpdateCrystal(bool isPowerJump)
    {
        if (isPowerJump)
        {
            // Only the crystal whose key equals the new total is animated. For example, a count
            // going from 1 to 2 lights Crystal2. Totals of 0 or above 5 have no crystal.
            if (dicoClosedCrystalPWJ.ContainsKey(currentNbrPowerJumpToReach))
            {
                dicoClosedCrystalPWJ[currentNbrPowerJumpToReach].state.SetAnimation(0, "appear", false);
                dicoClosedCrystalPWJ[currentNbrPowerJumpToReach].state.AddAnimation(0, "idle_activate", true, 0f);
            }

        }
        else
        {
            if (dicoClosedCrystalPWP.ContainsKey(currentNbrPowerPlantToReach))
            {
                dicoClosedCrystalPWP[currentNbrPowerPlantToReach].state.SetAnimation(0, "appear", false);
                dicoClosedCrystalPWP[currentNbrPowerPlantToReach].state.AddAnimation(0, "idle_activate", true, 0f);
            }
        }
    }


    private void SetAnimationDoor(STATE state)
    {
        switch (state)
        {
            case STATE.APPEAR_DISAPPEAR:
                string animName = GetStateNameAnimation(state);
                skeletonAnimation_Back.state.SetAnimation(0, animName, false);
                skeletonAnimation_Front.state.SetAnimation(0, animName, false);

              // The closed crystals are hidden as soon as the door starts opening.
              crystalClosedContainer.SetActive(false);
                break;

            case STATE.IDLE:
                // The door is now open. The colliders switch to the open layout, and only the
                // kinds with a nonzero target get an open crystal.
                SetStateCollider(false);

                    this.crystalOpenContainer.SetActive(true);
                if (this.nbrPowerJumpToReach >0)
                {
                    this.openCrystalPWJ.gameObject.SetActive(true);
                }
                if (this.nbrPowerPlantToReach > 0)
                {
                   this.openCrystalPWP.gameObject.SetActive(true);
                }

                skeletonAnimation_Back.state.SetAnimation(0, GetStateNameAnimation(state), true);
                skeletonAnimation_Front.state.SetAnimation(0, GetStateNameAnimation(state), true);
                break;
        }
    }

    public void OnEmpty()
    {
        // Returns to IDLE and puts the open crystals back on their plain idle loop.
        SetCurrentState(STATE.IDLE);
        if (this.nbrPowerJumpToReach > 0)
        {
            this.openCrystalPWJ.state.SetAnimation(0, "idle", true);
        }
        if (this.nbrPowerPlantToReach > 0)
        {
            this.openCrystalPWP.state.SetAnimation(0, "idle", true);
        }
    }

    public void OnFull()
    {
        // Lights the open crystals: appear plays once, then idle_activate loops.
        SetCurrentState(STATE.FULL);
        if (this.nbrPowerJumpToReach > 0)
        {
            this.openCrystalPWJ.state.SetAnimation(0, "appear", false);
            this.openCrystalPWJ.state.AddAnimation(0, "idle_activate", true, 0f);
        }
        if (this.nbrPowerPlantToReach > 0)
        {
            this.openCrystalPWP.state.SetAnimation(0, "appear", false);
            this.openCrystalPWP.state.AddAnimation(0, "idle_activate", true, 0f);
        }
    }

    public void OnLooseTop()
    {
        SetCurrentState(STATE.LOOSE_TOP);
        this.PlayerSound("clean_power_key", false);
    }

    public void OnLooseUnder()
    {
        SetCurrentState(STATE.LOOSE_UNDER);
        this.PlayerSound("clean_power_key", false);
    }


    protected override void OnChangeState()
    {

        // Runs when the animation of a non-looping state ends; each handled case chooses the
        // crystal look to return to.
        switch (currentStateBehavior.behaviorState)
        {
            case STATE.LOOSE_UNDER:
                // After a loss from below, the crystals go back to full.
                OnFull();
                break;
            case STATE.LOOSE_TOP:
                if (haveToDisableFull){
                    OnEmpty();
                }
                else
                {
                    OnFull();
                }
                break;
            case STATE.APPEAR_DISAPPEAR:
                // Order matters here. OnEmpty sets IDLE and idles the open crystals, then the door
                // switches to its open idle and its colliders.
                OnEmpty();
                SetAnimationDoor(STATE.IDLE);
                break;
            case STATE.FULL:
                break;


            default:
                Debug.LogError("coucou error state : " + currentStateBehavior.behaviorState);
                break;
        }
        this.OnChangeStateEvent = null;
    }
}
