/*
 * Drives a three-phase boss enemy on top of the Enemy state machine: it plays the intro, picks
 * each next state when a behavior ends, and moves through phases as damage crosses life
 * thresholds. When a behavior finishes, control goes OnChangeState or StateAskToChange, then
 * ProcessEndStateToNextState, then ChooseNextState, which then calls GetNextAfterIdle or the
 * final-boss teleport counter. Power keys dropped by foo creation and by power plants are counted
 * together, and reaching nbrPowerKeyBeforeFLy can request the fly part. The flight itself is a
 * lerp driven by a callback that UpdateState invokes each frame. InitStateEntity must run before
 * InitStateAtStart and the intro calls, because it builds lifePhase, the idle list and the jump
 * hook that the later steps read.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using System;

public class Boss : Enemy {

    /// <summary>
    /// Phase count; every per-phase list indexed by currentPhase - 1 is expected to hold
    /// NBR_BOSS_PHASE - 1 entries, since phase 0 uses the inspector defaults.
    /// </summary>
    public const int NBR_BOSS_PHASE = 3;

    public OnGameEvent OnGameEvent;
    private GameObject introSpine, powerClean;
    public GameObject powerKeyPrefab;

    [Header("Intro Properties")]
    bool thereIsShake = true;

    [Header("Boss Properties")]
    [Range(0, 5)]
    public int nbrPowerKey = 3;
    /// <summary>
    /// Last state chosen after IDLE; GetNextAfterIdle reads it to alternate foo creation with
    /// movement.
    /// </summary>
    SpineEntity.STATE previousIdleState = SpineEntity.STATE.NONE;
    /// <summary>
    /// Jump power keys still allowed in this phase; each CREATE_FOO that carries a key consumes
    /// one.
    /// </summary>
    private int currentPowerJumpKeyGenerated;
    /// <summary>
    /// Keys dropped so far by both jump and plant sources; compared with nbrPowerKeyBeforeFLy to
    /// request flight.
    /// </summary>
    private int currentTotalPowerKeyGenerated;

   [SerializeField]
    public List<ListFoosData> toInstantiatePhases;

    public List<int> nbrCreatedFoosPhases;

    public List<int> nbrMaxCreatedFoosPhases;

    public List<float> speedMovePhases;

    public List<int> nbrFlipToChangePhases;

    /// <summary>
    /// List walked by GetNextAfterIdle: nextIdleStateMove at start, and for the final boss it is
    /// swapped with nextIdleStateMoveFly when flight changes.
    /// </summary>
    private List<SpineEntity.STATE> currentNextStateMove;
    /// <summary>
    /// Cursor into currentNextStateMove; wraps to 0 at the end and resets to 0 whenever CREATE_FOO
    /// is chosen.
    /// </summary>
    private int indexNextState;

    [Header("Auto - (Debug display)")]
    public int currentPhase;
    public List<int> lifePhase;

    public SpineEntity.STATE currentStateMove;
    public List<SpineEntity.STATE> nextIdleStateMove;


    [Header("Phase When Fly")]
    public bool thereIsFlyPart;
    public SpineEntity.STATE stateMoveInFly;
    public SpineEntity.STATE stateIdle;
    public int nbrIdleBeforeGoToFly;
    public int nbrPowerKeyBeforeFLy = 3;

    public int nbrPowerKeyJumpInFly;
    public int nbrPowerKeyPlantInFly;

    /// <summary>
    /// Set when a fly request is pending but the boss has not left IDLE enough times yet.
    /// </summary>
    bool haveToChangeToFly;
    /// <summary>
    /// True while flying; a LOOSE_TOP end in this state starts the move back down.
    /// </summary>
    bool isInFlyState;    

    public List<int> nbrFlipToChangeInFlyPhases;

    public List<float> speedMoveInFlyPhases;

    public SpineEntity.STATE stateEndToFly;

    public List<SpineEntity.STATE> nextIdleStateMoveFly;

    public List<PhaseFlyData> phaseflyData;

    [Header("New Specific Event")]
    public bool thereIsSpecificEventOnJump;
    public bool isChangeMoveBehavior = false;


    [Header("Power Plant")]
    public GameObject prefabPlant;
    public GameObject powerPlantKeyPrefab;
    public int nbrPowerKeyPlant = 3;
    private int currentPowerPlantKeyGenerated;
    /// <summary>
    /// Starts false, so no plant is produced until ResetSpecificEvent or SetKeyPropertiesFinalBoss
    /// sets it.
    /// </summary>
    private bool canGeneratePowerPlant = false;

    List<GameObject> powerPlantList = new List<GameObject>();

    /// <summary>
    /// Lerp parameter of the fly/down move, advanced by Time.deltaTime * speedToMove until it
    /// passes 1.
    /// </summary>
    protected float currentLerp;

    [Header("Movement Go To Fly/Go To Down")]
    public float speedToMove = 1f;
    /// <summary>
    /// Start and end points of the fly/down lerp, captured in InitMoveToChangeToFly.
    /// </summary>
    protected Vector3 previousPosToReach = Vector3.zero;
    protected Vector3 posToReach = Vector3.zero;

    /// <summary>
    /// Per-frame callback installed only while the fly/down move runs; UpdateState calls it when
    /// non-null.
    /// </summary>
    OnUpdateStateEvent OnUpdateMoveToChanteToFly;
    
    [Header("Final Boss")]
    public bool isFinalBoss = false;
    public int nbrPowerJumpSol, nbrPowerPlantSol, nbrPowerJumpFly, nbrPowerPlantFly;
    public int nbrTeleportBeforeReturnToOrigin = 1;
    /// <summary>
    /// Teleports done since the last return to origin; ProcessNextTeleportFinalBoss compares it
    /// with nbrTeleportBeforeReturnToOrigin.
    /// </summary>
    private int currentNbrTeleportBeforeReturnToOrigin;

    /// <summary>
    /// Exclusive x bounds for plant spawning, set from the floor in InitStateAtStart.
    /// </summary>
    private int minXGenPos, maxXGenPos;


    /// <summary>
    /// Sets up phases, keys and the idle list after the base init; it must finish before the next
    /// state is chosen, since GetNextAfterIdle reads currentNextStateMove.
    /// </summary>
    public override void InitStateEntity()
    {
        base.InitStateEntity();

        introSpine = HelperGO.GetGOByNameRecursivlyFromParent("SpineIntro", this.gameObject, false);
        powerClean = HelperGO.GetGOByNameRecursivlyFromParent("PowerClean", this.gameObject, false);

        
        // At a normal start the intro overlay and clean effect stay hidden until SetWaitIntroState
        // or ChooseNextState shows them.
        if (initStartByStart)
        {

            if (introSpine != null)
            {
                introSpine.SetActive(false);
            }

            powerClean.SetActive(false);
        }

        // Life is raised to at least one point per phase so that lifePerPhase below is never 0,
        // which would make the loop endless.
        if (life < NBR_BOSS_PHASE)
        {
            life = NBR_BOSS_PHASE;
        }
        
        lifePhase = new List<int>();
        // Builds descending thresholds that mark phase changes. Example: life 9 gives lifePerPhase
        // 3, and the loop adds 6 then 3 and stops at 0, so lifePhase is [6, 3]. Life 10 gives [7,
        // 4].
        int lifePerPhase = life / NBR_BOSS_PHASE;
        for (int i = life - lifePerPhase; i >= lifePerPhase; i -= lifePerPhase)
        {
            lifePhase.Add(i);
        }

        currentPhase = 0;

        currentPowerJumpKeyGenerated = nbrPowerKey;
        // Only logs mismatched list sizes; initialization goes on either way.
        ValidatePhaseProperties();
        // Hooks the jump-end event before any state runs, so the first landing can already spawn a
        // plant.
        ProcessSpecificEvent();

        currentNextStateMove = nextIdleStateMove;

        if (isFinalBoss)
        {
            InitStateFinalBoss();
        }

    }

    /// <summary>
    /// Builds the ground trajectory from the spawn cell: 14 positions from
    /// GetCopyFromDirection(Direction.Left, i, 1) for i = 0 to 13. The same list feeds either the
    /// teleport behavior (final boss) or the MOVE behavior, and then foo creation.
    /// </summary>
    public void InitStateAtStart(IntPosition pos, int minXFloor, int maxXFloor)
    {
        List<IntPosition> posList = new List<IntPosition>();
        int currentMaxMove = 14;
        for (int i = 0; i < currentMaxMove; i++)
        {
            IntPosition iPos = pos.GetCopyFromDirection(Direction.Left, i,1);
            posList.Add(iPos);
        }

        if (isFinalBoss)
        {
            InitMovementFinalBoss(pos, posList);
        }
        else
        {
            Move_Behavior1 moveBehavior = GetBehaviorByState<Move_Behavior1>(STATE.MOVE);
            if (moveBehavior != null)
            {
                moveBehavior.CreateTrajectory(posList, null, false);
                moveBehavior.CmdFlip();
            }
        }
        // Foo creation gets the movement list plus one cell further left (step 14) and one to the
        // right of the spawn cell.
        Create_Foo createFooBehavior = GetBehaviorByType<Create_Foo>();
        if (createFooBehavior != null)
        {
            IntPosition currentPos = pos.GetCopyFromDirection(Direction.Left, currentMaxMove,1);
            posList.Add(currentPos);
            currentPos = pos.GetCopyFromDirection(Direction.Right, 1,1);
            posList.Add(currentPos);
            createFooBehavior.SetDefaultTrajectory(posList);
            createFooBehavior.indexFloor = indexFloor;
        }

        // Stored for IsValidatePosition, which rejects plant positions not strictly inside these
        // bounds.
        minXGenPos = minXFloor;
        maxXGenPos = maxXFloor;
    }

    protected override void ProcessSoundEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        base.ProcessSoundEvent(state, trackIndex, e);
    }

    /// <summary>
    /// Gives the fly move behavior the raised trajectory; the final boss skips this because
    /// InitMovementFinalBoss already gave its teleport behavior the fly list.
    /// </summary>
    public void InitFlyComponent(IntPosition pos)
    {
        if (!isFinalBoss)
        {
            List<IntPosition> posList = CreatePosFlyList(pos);
            Move_Behavior1 moveBehavior = GetBehaviorByState<Move_Behavior1>(stateMoveInFly);
            if (moveBehavior != null)
            {
                moveBehavior.CreateTrajectory(posList, null, false);
            }
        }

    }

    /// <summary>
    /// Same 14 leftward cells as the ground path, taken from the spawn cell moved with
    /// GetCopyFromDirection(Direction.Top, 0, 3).
    /// </summary>
    private List<IntPosition> CreatePosFlyList(IntPosition pos)
    {
        List<IntPosition> posList = new List<IntPosition>();
        pos = pos.GetCopyFromDirection(Direction.Top, 0, 3);
        int currentMaxMove = 14;
        for (int i = 0; i < currentMaxMove; i++)
        {
            IntPosition iPos = pos.GetCopyFromDirection(Direction.Left, i, 1);
            posList.Add(iPos);
        }

        return posList;
    }

    /// <summary>
    /// Checks that each per-phase list has exactly NBR_BOSS_PHASE - 1 entries (2), one per phase
    /// after the first; null is reported as count 0.
    /// </summary>
    private void ValidatePhaseProperties()
    {
        if (toInstantiatePhases == null || (toInstantiatePhases != null && toInstantiatePhases.Count != (NBR_BOSS_PHASE - 1)))
        {
            Debug.LogError("ValidatePhaseProperties - toInstantiatePhases count : " + (toInstantiatePhases != null ? "" + toInstantiatePhases.Count : "0"));
        }
        if (nbrCreatedFoosPhases == null || (nbrCreatedFoosPhases != null && nbrCreatedFoosPhases.Count != (NBR_BOSS_PHASE - 1)))
        {
            Debug.LogError("ValidatePhaseProperties - nbrCreatedFoosPhases count : " + (nbrCreatedFoosPhases != null ? "" + nbrCreatedFoosPhases.Count : "0"));
        }
        if (nbrMaxCreatedFoosPhases == null || (nbrMaxCreatedFoosPhases != null && nbrMaxCreatedFoosPhases.Count != (NBR_BOSS_PHASE - 1)))
        {
            Debug.LogError("ValidatePhaseProperties - nbrMaxCreatedFoosPhases count : " + (nbrMaxCreatedFoosPhases != null ? "" + nbrMaxCreatedFoosPhases.Count : "0"));
        }
        if (speedMovePhases == null || (speedMovePhases != null && speedMovePhases.Count != (NBR_BOSS_PHASE - 1)))
        {
            Debug.LogError("ValidatePhaseProperties - speedMovePhases count : " + (speedMovePhases != null ? "" + speedMovePhases.Count : "0"));
        }
        if (nbrFlipToChangePhases == null || (nbrFlipToChangePhases != null && nbrFlipToChangePhases.Count != (NBR_BOSS_PHASE - 1)))
        {
            Debug.LogError("ValidatePhaseProperties - nbrFlipToChangePhases count : " + (nbrFlipToChangePhases != null ? "" + nbrFlipToChangePhases.Count : "0"));
        }

    }


    /// <summary>
    /// Runs the base update, then advances the fly/down lerp if one is in progress.
    /// </summary>
    public override void UpdateState(Abstract_Behavior currentStateBehavior)
    {
        base.UpdateState(currentStateBehavior);
        if(OnUpdateMoveToChanteToFly != null)
        {
            OnUpdateMoveToChanteToFly();
        }
    }

    /// <summary>
    /// Disables every behavior so that no state logic runs while the waiting animation plays on the
    /// body and on the intro overlay.
    /// </summary>
    public void SetWaitIntroState()
    {
        EnableBehaviors(false);
        GetSpineManagerComponent().SetAnimationState("waiting_intro", false);
        if (introSpine != null)
        {
            SpineManager.SetAnimation(introSpine, "waiting_intro", false);
        }
    }


    /// <summary>
    /// Plays the intro once and queues a looping idle. EndIntroAnimation gives control back, and
    /// the overlay's end callback stops the camera shake started here.
    /// </summary>
    public void InitIntroAnimation()
    {
        GetSpineManagerComponent().SetAnimationState("intro", false, EndIntroAnimation);
        GetSpineManagerComponent().AddAnimationState("idle", true);
        if (introSpine != null)
        {
            SpineManager.SetAnimation(introSpine, "intro", false, null, EndShake);
            if (thereIsShake) {
                OnGameEvent(GameEvent.ShakeCamera, true, -1f);
            }
        }
    }

    void EndShake(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        if (thereIsShake) {
            OnGameEvent(GameEvent.ShakeCamera, false, -1f);
        }
    }

    /// <summary>
    /// Reverses SetWaitIntroState: behaviors are re-enabled before forcing IDLE, and the game is
    /// told that the intro is over.
    /// </summary>
    void EndIntroAnimation()
    {
        EnableBehaviors(true);
        SetCurrentState(STATE.IDLE);
        if(introSpine != null)
        {
            introSpine.SetActive(false);
        }
        OnGameEvent(GameEvent.BossIntroEnded);
        
    }

    /// <summary>
    /// When disabling, also clears each behavior's current flag so that none still counts as
    /// active.
    /// </summary>
    void EnableBehaviors(bool enable)
    {
        foreach (STATE state in this.dicoBehaviorComponent.Keys)
        {
            this.dicoBehaviorComponent[state].enabled = enable;
            if (!enable && this.dicoBehaviorComponent[state].isCurrentState)
            {
                this.dicoBehaviorComponent[state].SetIsCurrentState(false);
            }
        }
    }

    /// <summary>
    /// DIE reports the kill and destroys the boss. Every other ending state advances through
    /// ProcessEndStateToNextState, unless the behavior waits or loops, which is logged as an
    /// invalid setup. The change callback is cleared afterwards in both cases.
    /// </summary>
    protected override void OnChangeState()
    {
        Debug.Log("BOSS - OnChangeState - currentStateBehavior.behaviorState : " + currentStateBehavior.behaviorState);

        switch (currentStateBehavior.behaviorState)
        {
            case STATE.DIE:
                if (OnGameEvent != null)
                {
                    OnGameEvent(GameEvent.BossKilled);
                    Debug.Log("Launch : " + GameEvent.BossKilled);
                }
                Destroy(this.gameObject);
                break;
            default:
                if (!currentStateBehavior.isWaitingToChangeBehavior && !currentStateBehavior.isLoopAnimationState)
                {
                    ProcessEndStateToNextState();
                }
                else
                {
                    Debug.LogError("Invalid properties - Waiting or looping but not change ! ")   ;
                }
             
                break;
        }


        OnChangeStateEvent = null;
    }

    /// <summary>
    /// Lets a behavior request an early transition; it uses the same selection path as a normal
    /// state end.
    /// </summary>
    protected override void StateAskToChange(params object[] args)
    {
        Debug.Log("BOSS - StateAskToChange - currentStateBehavior.behaviorState : " + currentStateBehavior.behaviorState);
        ProcessEndStateToNextState();
    }

    /// <summary>
    /// The next state is chosen before the fly check, so ChooseNextState's side effects (idle
    /// index, teleport counter) happen even when the fly check blocks the switch.
    /// </summary>
    private void ProcessEndStateToNextState()
    {
        Debug.Log("BOSS - ProcessEndStateToNextState - currentStateBehavior.behaviorState : " + currentStateBehavior.behaviorState);
        STATE nextState = ChooseNextState();
        
        bool canChange = true;
        if (thereIsFlyPart)
        {
            canChange = ProcessIfNeedChangeToFly();
        }

        if (canChange) {
            // Generate powerJump if it's asked
            if (nextState == Enemy.STATE.CREATE_FOO && currentPowerJumpKeyGenerated > 0)
            {
                Create_Foo createBehaviror = GetBehaviorByState<Create_Foo>(Enemy.STATE.CREATE_FOO);
                if (createBehaviror != null)
                {
                    createBehaviror.SetPowerKeyProperties(powerKeyPrefab, 1);
                    currentPowerJumpKeyGenerated--;
                    AddPowerKeyGeneratedToTotal();

                }
            }
            
            SetCurrentState(nextState);
         }
        
    }

    /// <summary>
    /// Picks the next state by the current one: IDLE uses the idle sequence, ACTIVATED (a phase
    /// change) resets floor power jumps, plays the clean effect and forces LOOSE_TOP, and the final
    /// boss's side teleport uses the teleport counter. Any other state takes the behavior's random
    /// next state.
    /// </summary>
    private STATE ChooseNextState()
    {
        STATE nextState = currentStateBehavior.GetRandGoToNextState();

        if (currentStateBehavior.behaviorState == SpineEntity.STATE.IDLE)
        {
            nextState = GetNextAfterIdle();
        }
        else if (currentStateBehavior.behaviorState == SpineEntity.STATE.ACTIVATED)
        {
            if (OnGameEvent != null)
            {
                OnGameEvent(GameEvent.ResetFloorPowerJump);
            }
            if(powerClean != null) {
                SpineManager.SetAnimation(powerClean, "pwClean", false);
            }
            nextState = SpineEntity.STATE.LOOSE_TOP;
        }
        else if(isFinalBoss && currentStateBehavior.behaviorState == SpineEntity.STATE.APPEAR_DESAPPEAR_ON_SIDE)
        {
            nextState = ProcessNextTeleportFinalBoss();
        }
        else
        {
            nextState = currentStateBehavior.GetRandGoToNextState();
        }
        // When the behavior's random pool is exhausted, it is refilled once and drawn again; a
        // second NONE is only logged and returned.
        if (nextState == SpineEntity.STATE.NONE)
        {
            currentStateBehavior.RestoreNextState();
            nextState = currentStateBehavior.GetRandGoToNextState();
            Debug.Log("BOSS - ProcessEndStateToNextState - Restore next state : " + nextState);
            if (nextState == SpineEntity.STATE.NONE)
            {
                Debug.Log("BOSS - ProcessEndStateToNextState - No state to next in state : " + currentStateBehavior.behaviorState);
            }
        }

        return nextState;
    }


    /// <summary>
    /// With an empty idle list, foo creation and currentStateMove alternate whenever foos can be
    /// created. With a list, CREATE_FOO comes first and then the list is walked. Example with list
    /// [A, B] and foos available: CREATE_FOO, A, B; then the index wraps, A is returned and
    /// previousIdleState is cleared, so the next idle is CREATE_FOO again.
    /// </summary>
    private STATE GetNextAfterIdle()
    {
        STATE nextState = STATE.NONE;
        if (currentNextStateMove.Count == 0)
        {
            if (CanCreateFoos())
            {
                if (previousIdleState == Enemy.STATE.CREATE_FOO)
                {
                    nextState = currentStateMove;
                    // Moving after a foo creation re-enables one power plant for the next jump
                    // landing.
                    if (thereIsSpecificEventOnJump)
                    {
                        ResetSpecificEvent();
                    }
                }
                else
                {
                    nextState = Enemy.STATE.CREATE_FOO;
                }
            }
            else
            {
                nextState = currentStateMove;
            }
            previousIdleState = nextState;
        }
        else
        {
            bool canCreateFoo = CanCreateFoos();
            if (previousIdleState != STATE.CREATE_FOO && canCreateFoo) {
                indexNextState = 0;
                previousIdleState = STATE.CREATE_FOO;
                return STATE.CREATE_FOO;
            }
            if (indexNextState >= currentNextStateMove.Count)
            {
                indexNextState = 0;
                if (canCreateFoo)
                {
                    previousIdleState = SpineEntity.STATE.NONE;
                }
            }
            
            nextState = currentNextStateMove[indexNextState];
            // Choosing the on-place teleport from the list restarts the teleport count and path.
            if (nextState == STATE.APPEAR_DESAPPEAR_ON_PLACE)
            {
                ResetTeleportMove();
            }
            indexNextState++;
        }

        
        return nextState;

    }

    /// <summary>
    /// True only if CREATE_FOO is mapped to a Create_Foo behavior that reports it can generate.
    /// </summary>
    bool CanCreateFoos()
    {
        if (dicoBehaviorComponent.ContainsKey(SpineEntity.STATE.CREATE_FOO) && dicoBehaviorComponent[SpineEntity.STATE.CREATE_FOO] is Create_Foo)
        {
            return ((Create_Foo)dicoBehaviorComponent[SpineEntity.STATE.CREATE_FOO]).IsAvailableToGenerateFoo(true);
        }

        return false;
    }

    void ResetSpecificEvent()
    {
        canGeneratePowerPlant = true;
    }

    /// <summary>
    /// Only with thereIsSpecificEventOnJump and a MoveJump_Behavior1 on the object: it loads the
    /// plant key count, routes each jump landing to ProcessEnJumpMove and starts the jump toward
    /// the left.
    /// </summary>
    void ProcessSpecificEvent()
    {
        if (thereIsSpecificEventOnJump)
        {
            MoveJump_Behavior1 jumpBehavior = GetComponent<MoveJump_Behavior1>();
            if (jumpBehavior != null)
            {
                currentPowerPlantKeyGenerated = nbrPowerKeyPlant;
                jumpBehavior.OnEndJumpEvent = ProcessEnJumpMove;
                jumpBehavior.SetInitialDir(Vector2.left);
            }
        }
    }

    /// <summary>
    /// On each jump landing: plays the floor-hit sound, shakes the camera for 0.5 and tries to
    /// spawn a plant at the boss's own position.
    /// </summary>
    void ProcessEnJumpMove()
    {
        audioSourceContainer.PlayAudioSource("Boss_Middle_jump_hurt_floor", true);

        if(OnGameEvent != null)
        {
            OnGameEvent(GameEvent.ShakeCamera, true, 0.5f);
        }

        CreatePowerPlant(this.transform.position);
        
    }

    /// <summary>
    /// Spawns a plant only when plants are enabled, plant keys remain and x lies strictly inside
    /// the floor bounds. A spawn uses one key, counts toward flight and, with the jump event,
    /// disables plants until ResetSpecificEvent runs.
    /// </summary>
    private void CreatePowerPlant(Vector3 position)
    {
        if (canGeneratePowerPlant && currentPowerPlantKeyGenerated > 0 && IsValidatePosition(position))
        {
            currentPowerPlantKeyGenerated--;
            AddPowerKeyGeneratedToTotal();
            GameObject parent = (this.gameObject.transform.parent != null) ? this.gameObject.transform.parent.gameObject : null;
            IntPosition tIPos = IntPosition.GetIntPositionFromVector2(position);
            int life = 1;
            GameObject plant = RuleEnemy.GenerateEnemyStatic(indexFloor, prefabPlant, parent, true, powerPlantKeyPrefab, tIPos, ref life
            , true);
            // Generation works from the grid position; the exact world position is restored
            // afterwards.
            plant.transform.position = position;
            if (thereIsSpecificEventOnJump)
            {
                canGeneratePowerPlant = false;
            }

            // Tracked so that CleanEntityForDie can remove the plant with the boss.
            powerPlantList.Add(plant);
        }
    }

    /// <summary>
    /// Strict bounds: with min 2 and max 10, x = 2 or 10 is rejected and x = 2.5 is accepted.
    /// </summary>
    private bool IsValidatePosition(Vector3 pos)
    {
        if(minXGenPos < pos.x && pos.x < maxXGenPos)
        {
            return true;
        }

        return false;
    }

    private void AddPowerKeyGeneratedToTotal()
    {
        this.currentTotalPowerKeyGenerated++;

        // The request is made only once per cycle, because it requires that the boss is neither
        // flying nor already waiting to fly.
        if(thereIsFlyPart && currentTotalPowerKeyGenerated >= nbrPowerKeyBeforeFLy && !isInFlyState && !haveToChangeToFly)
        {
            LaunchFlyingPart();
        }
    }

    private void LaunchFlyingPart()
    {
        // Whether flight is allowed comes from the PhaseFlyData of the current phase; when the
        // phase has no fly phase the request is dropped.
        if (phaseflyData[currentPhase].thereIsFlyPhase)
        {
            Debug.Log("Ask To Start Change To Fly");
            haveToChangeToFly = true;
        }
    }

    /// <summary>
    /// Returns false when a fly/down move starts, which suppresses the normal state switch. A
    /// pending request waits nbrIdleBeforeGoToFly idle ends (decremented each time) before it
    /// fires. A LOOSE_TOP end while flying starts the descent.
    /// </summary>
    private bool ProcessIfNeedChangeToFly()
    {
        bool canChange = true;
        if (currentStateBehavior.behaviorState == STATE.IDLE)
        {
            if (haveToChangeToFly)
            {
                if (nbrIdleBeforeGoToFly <= 0)
                {
                    canChange = false;
                    InitMoveToChangeToFly();
                }
                else
                {
                    nbrIdleBeforeGoToFly--;
                }
            }
        }
        else if(currentStateBehavior.behaviorState == STATE.LOOSE_TOP && isInFlyState)
        {
            canChange = false;
            InitMoveToChangeToFly(false);
        }

        return canChange;
    }

    private void ResetCurrentPowerKey()
    {
        currentTotalPowerKeyGenerated = 0;
    }

    /// <summary>
    /// Sets up the move between ground and air. The isInFlyState flag is set at once, the start
    /// point is captured, the target and trajectories are set, and the flight gets the per-phase
    /// speeds and foos. The actual move starts once "move-start" ends.
    /// </summary>
    private void InitMoveToChangeToFly(bool isToFly = true)
    {
        isInFlyState = isToFly;
        Debug.Log("Launch Change To Fly : "+ isToFly);
        this.haveToChangeToFly = false;
        previousPosToReach = this.transform.position;
        Move_Behavior1 moveBehavior = GetBehaviorByState<Move_Behavior1>(isToFly ? stateMoveInFly : STATE.MOVE);
        Create_Foo createBehavior = GetBehaviorByState<Create_Foo>(STATE.CREATE_FOO);

        if (isFinalBoss)
        {
            InitMoveToChangeToFlyFinalBoss(isToFly);
        }
        else
        {
            // The non-final target is the trajectory end opposite the facing direction. The
            // on-place teleport is re-pointed from the ground move to the fly move, or back, so
            // that teleports lead to the right layer.
            bool isFacingLeft = dicoBehaviorComponent[STATE.IDLE].GetIsFacingLeft();
            posToReach = moveBehavior.GetLimitPosAt(!isFacingLeft);
            createBehavior.SetDefaultTrajectory(moveBehavior.GetTrajectory());
            currentPowerJumpKeyGenerated = nbrPowerKeyJumpInFly;
            dicoBehaviorComponent[STATE.APPEAR_DESAPPEAR_ON_PLACE].RemoveRandNextState(isToFly ? STATE.MOVE : stateMoveInFly);
            dicoBehaviorComponent[STATE.APPEAR_DESAPPEAR_ON_PLACE].AddInNextRandState(isToFly ? stateMoveInFly : STATE.MOVE);
        }




        if(isToFly)
        {
     
            createBehavior.SetListFoos(phaseflyData[currentPhase].listFoos);
            moveBehavior.SetMultOverride(speedMoveInFlyPhases[currentPhase]);
            moveBehavior.nbrFlipBeforeChange = nbrFlipToChangeInFlyPhases[currentPhase];
        }
            
        // OnEndedPrepareToMove installs the lerp callback only after this animation finishes, so
        // the boss does not move during the wind-up.
        GetSpineManagerComponent().SetAnimationState("move-start", false, OnEndedPrepareToMove);
    }

    private void OnEndedPrepareToMove()
    {
        GetSpineManagerComponent().SetAnimationState("move", true);
        currentLerp = 0f;
        OnUpdateMoveToChanteToFly = UpdateMoveToChanteToFly;
    }

    /// <summary>
    /// Stops the per-frame callback and hands control to stateEndToFly, which is used for both
    /// directions.
    /// </summary>
    private void EndMoveToChangeFly()
    {
        currentLerp = 0f;
        OnUpdateMoveToChanteToFly = null;
        SetCurrentState(stateEndToFly);
    }

    /// <summary>
    /// Moves linearly from the start point to the target: with speedToMove 1 the trip takes about
    /// one second of frames, and the first frame with currentLerp past 1 ends the move.
    /// </summary>
    void UpdateMoveToChanteToFly()
    {

         if(currentLerp <= 1f)
         {
             this.transform.position = Vector3.Lerp(previousPosToReach, posToReach, currentLerp);
             currentLerp += Time.deltaTime * speedToMove;
         }
         else
         {
            EndMoveToChangeFly();
         }
   

    }

    /// <summary>
    /// Damage is ignored while dying, during the phase change (ACTIVATED) and during LOOSE_TOP.
    /// When a body hit would carry life to or below the current phase threshold, hit becomes life
    /// minus that threshold and the hurt animation is skipped. Example: life 9, thresholds [6, 3],
    /// hit 4: 9 - 4 = 5 &lt;= 6, so hit becomes 3 and the next phase starts before the base handles
    /// the hit.
    /// </summary>
    public override bool OnEnemyIsHurt(int hit = 1, bool launchAnimHurt = true, GameObject hurted = null)
    {
        if (currentStateBehavior.behaviorState != STATE.DIE && currentStateBehavior.behaviorState != STATE.ACTIVATED && currentStateBehavior.behaviorState != STATE.LOOSE_TOP)
        {
            if (IsBodyHurted(hurted))
            {
                if (currentPhase < NBR_BOSS_PHASE-1) {
                    int nextLife = life - hit;
                    if (lifePhase.Count > currentPhase)
                    {
                        if (lifePhase[currentPhase] >= nextLife)
                        {
                            hit = life - lifePhase[currentPhase];
                            launchAnimHurt = false;
                            InitNextPhase();

                        }
                    }
                }
            }
            return base.OnEnemyIsHurt(hit, launchAnimHurt, hurted);
        }
        return false;
    }

    /// <summary>
    /// Moves to the next phase: it refills key counts, cancels a pending fly request and applies
    /// the per-phase foo, movement and secondary settings from list entry currentPhase - 1. It then
    /// switches the skin and enters ACTIVATED.
    /// </summary>
    void InitNextPhase()
    {
        currentPhase++;
        currentPowerJumpKeyGenerated = nbrPowerKey;
        currentPowerPlantKeyGenerated = nbrPowerKeyPlant;
        currentTotalPowerKeyGenerated = 0;
        this.haveToChangeToFly = false;




        Debug.Log("Next Phase - currentStep : " + currentPhase + " current life "+this.life);

        Create_Foo foo = GetBehaviorByState<Create_Foo>(Enemy.STATE.CREATE_FOO);
        if (foo != null)
        {
            if (toInstantiatePhases != null)
            {
                // The Count >= currentPhase guard keeps index currentPhase - 1 inside the list;
                // for example phase 2 needs at least 2 entries.
                if (toInstantiatePhases.Count >= currentPhase && currentPhase > 0)
                {
                    foo.SetListFoos(toInstantiatePhases[currentPhase-1].listFoos);
                }

            }
            if (nbrCreatedFoosPhases != null)
            {
                if (nbrCreatedFoosPhases.Count >= currentPhase && currentPhase > 0)
                {
                    foo.nbrFooCreated = nbrCreatedFoosPhases[(currentPhase-1)];
                }
            }
            if (nbrMaxCreatedFoosPhases != null)
            {
                if (nbrMaxCreatedFoosPhases.Count >= currentPhase && currentPhase > 0)
                {
                    foo.maxFooInSameTime = nbrMaxCreatedFoosPhases[(currentPhase-1)];
                }
            }
        }

        Move_Behavior1 moveBehavior = GetBehaviorByState<Move_Behavior1>(Enemy.STATE.MOVE);
        if (moveBehavior != null && currentPhase > 0)
        {

            if (speedMovePhases != null)
            {
                if (speedMovePhases.Count >= currentPhase)
                {
                    moveBehavior.SetMultOverride(speedMovePhases[(currentPhase-1)]);
                }
            }
            if (nbrFlipToChangePhases != null)
            {
                if (nbrFlipToChangePhases.Count >= currentPhase)
                {
                    moveBehavior.nbrFlipBeforeChange = nbrFlipToChangePhases[(currentPhase-1)];
                }
            }
        }

        if (toInstantiatePhases != null)
        {
            if (toInstantiatePhases.Count >= currentPhase && currentPhase > 0)
            {
                foreach (Abstract_Behavior behavior in toInstantiatePhases[currentPhase-1].secondaryActivated)
                {
                    behavior.applySecondaryState = true;
                }
            }

        }
        // Each phase shortens the idle wait bounds by 1.
        Abstract_Behavior idleBehavior = GetBehaviorByState<Abstract_Behavior>(Enemy.STATE.IDLE);
        if (idleBehavior != null && currentPhase > 0) {
            idleBehavior.minTimeWaitingToChange--;
            idleBehavior.maxTimeWaitingToChange--;
        }
        // Skins are numbered from 1, so phase index 1 uses "phase2".
        GetSpineManagerComponent().SetSkin("phase" + (currentPhase + 1));
        SetCurrentState(STATE.ACTIVATED);
        
        if (isFinalBoss)
        {
            SetKeyPropertiesFinalBoss();
        }
    }

    /// <summary>
    /// Plants outlive the boss unless they are removed here: plants with an Enemy component are
    /// sent to DIE, others are destroyed, and null entries are skipped.
    /// </summary>
    protected override void CleanEntityForDie()
    {
        base.CleanEntityForDie();

        foreach (GameObject plant in powerPlantList)
        {
            if (plant != null)
            {
                Enemy enemy = plant.GetComponent<Enemy>();
                if (enemy != null)
                {
                    enemy.SetCurrentState(STATE.DIE);
                }
                else
                {
                    Destroy(plant);
                }
            }
        }
    }

    /// <summary>
    /// Gives the teleport behavior the ground path and the raised fly path. It shifts the boss 2
    /// units left and sets the matching grid cell two steps left as the teleport position.
    /// </summary>
    private void InitMovementFinalBoss(IntPosition pos, List<IntPosition> posList)
    {
        MoveTeleportBoss_Behavior moveBehavior = GetComponent<MoveTeleportBoss_Behavior>();
        moveBehavior.SetPosListEnemySol(posList);
        moveBehavior.SetPosListEnemyFly(CreatePosFlyList(pos));
        if (moveBehavior != null)
        {
            IntPosition nextPos = pos.GetCopyFromDirection(Direction.Left, 2,1);
            Vector3 newPos = transform.position;
            newPos.x -= 2;
            transform.position = newPos;
            moveBehavior.SetPosTeleport(nextPos);
        }

        
    }

    /// <summary>
    /// Routes projectile impact events to plant spawning and loads the ground key counts.
    /// </summary>
    private void InitStateFinalBoss()
    {
        Attack_Projectile attackBehavior = GetComponent<Attack_Projectile>();
        if(attackBehavior != null)
        {
            attackBehavior.SetEventAndIndexProj(OnEventFromProjectile);
        }

        SetKeyPropertiesFinalBoss();

    }

    /// <summary>
    /// For the final boss, the flight target comes from the teleport behavior, and movement and foo
    /// creation are told to switch layer. The projectile origin moves by 3 on Y, down when going up
    /// and back up when landing, so a round trip cancels out. The idle list is swapped as well.
    /// </summary>
    private void InitMoveToChangeToFlyFinalBoss(bool isToFly)
    {
        MoveTeleportBoss_Behavior moveBehavior = GetComponent<MoveTeleportBoss_Behavior>();
        posToReach = moveBehavior.GetPositionToGoWhenChangeToFly();
        moveBehavior.SetIsFlying(isToFly);
        Create_Foo createBehavior = GetBehaviorByState<Create_Foo>(Enemy.STATE.CREATE_FOO);
        createBehavior.SetIsFlying(isToFly);
        Attack_Projectile attackBehavior = GetBehaviorByState<Attack_Projectile>(Enemy.STATE.ATTACK_PROJECTILE);


        if (isToFly)
        {
            createBehavior.SetDefaultTrajectory(moveBehavior.GetPosListEnemyFly());
           SetKeyPropertiesToFlyFinalBoss();
            attackBehavior.addYOriginPos -= 3;

        }
        else
        {
            createBehavior.SetDefaultTrajectory(moveBehavior.GetPosListEnemySol());
            SetKeyPropertiesFinalBoss();
            attackBehavior.addYOriginPos += 3;
        }

        if (nextIdleStateMove.Count > 0)
        {
            currentNextStateMove = isToFly ? nextIdleStateMoveFly : nextIdleStateMove;
            indexNextState = 0;
        }
    }

    /// <summary>
    /// Sets the ground counts. nbrPowerKeyBeforeFLy becomes their sum, so flight is requested once
    /// every ground key has dropped; for example 2 jump keys plus 1 plant key gives 3.
    /// </summary>
    private void SetKeyPropertiesFinalBoss()
    {
        indexNextState = 0;

        canGeneratePowerPlant = true;
        currentPowerJumpKeyGenerated = nbrPowerJumpSol;
        currentPowerPlantKeyGenerated = nbrPowerPlantSol;
        nbrPowerKeyBeforeFLy = nbrPowerJumpSol + nbrPowerPlantSol;
        currentNbrTeleportBeforeReturnToOrigin = 0;
    }

    private void SetKeyPropertiesToFlyFinalBoss()
    {
        currentPowerJumpKeyGenerated = nbrPowerJumpFly;
        currentPowerPlantKeyGenerated = nbrPowerPlantFly;
    }

    /// <summary>
    /// Spawns a plant where a projectile reports a Vector3 as its first argument, unless the boss
    /// is dying.
    /// </summary>
    void OnEventFromProjectile(params object[] args)
    {
        if(currentStateBehavior != null && currentStateBehavior.behaviorState != STATE.DIE && args != null && args.Length > 0 && args[0] is Vector3)
        {
            CreatePowerPlant((Vector3)args[0]);
        }
    }

    /// <summary>
    /// Chains on-place teleports after a side appearance until the counter reaches
    /// nbrTeleportBeforeReturnToOrigin, then uses the behavior's random next state. With the limit
    /// at 1, the first side appearance leads to one on-place teleport and the next one goes random.
    /// </summary>
    private STATE ProcessNextTeleportFinalBoss()
    {
        STATE nextState = Enemy.STATE.NONE;
        if(currentNbrTeleportBeforeReturnToOrigin >= nbrTeleportBeforeReturnToOrigin)
        {
            nextState = currentStateBehavior.GetRandGoToNextState();
        }
        else
        {
            nextState = Enemy.STATE.APPEAR_DESAPPEAR_ON_PLACE;
            currentNbrTeleportBeforeReturnToOrigin++;
        }

        return nextState;
    }

    /// <summary>
    /// Restarts the teleport cycle: zeroes the counter and re-initializes the teleport path with
    /// the same limit.
    /// </summary>
    void ResetTeleportMove()
    {
        MoveTeleportBoss_Behavior moveBehavior = GetComponent<MoveTeleportBoss_Behavior>();
        currentNbrTeleportBeforeReturnToOrigin = 0;
        moveBehavior.InitTeleportMovement(nbrTeleportBeforeReturnToOrigin);
    }
}
