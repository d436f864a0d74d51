/*
 * Walks an entity along a dictionary of grid positions keyed by string. Each frame Update runs
 * OnUpdateMove, which lerps from previousPosToReach to posToReach. At each segment end it picks
 * the key one step along dir, and reverses dir when that key is absent. The trajectory must exist,
 * through CreateTrajectory or InitDefaultMovement, before the state becomes current. Turnarounds
 * set the scale sign and can end the state after a set number of flips. A target key from
 * SetPosTargeted or SetMoveToReturnOrigin ends the state when reached and can launch the secondary
 * state, which can also fire on a random parallel timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Move_Behavior1 : Abstract_Behavior {

    [Range(0, 1)]
    public float percentTimeSpeedIncrease;

    [Header("Flip Change Behavior")]
    public bool isStateChangeOnFlip;
    [Range(0, 10)]
    public int nbrFlipBeforeChange;

    /// <summary>
    /// Reset to nbrFlipBeforeChange on each activation. Example with 2: the first two turnarounds
    /// count down to 0, and the third calls EndWaitToChange.
    /// </summary>
    int currentRemainFlipBeforeChange;

    /// <summary>
    /// Waypoints keyed by IntPosition.keyPosition; AddPos keeps the first entry for a repeated key.
    /// </summary>
    protected Dictionary<string, IntPosition> dicoTrajectory;

    /// <summary>
    /// Progress along the current segment, reset to 0 at each waypoint and advanced by deltaTime
    /// times GetCurrentSpeed.
    /// </summary>
    protected float currentLerp;

    protected bool waitToChangeState;
    /// <summary>
    /// Set by AskToFlip while current, and applied at the next waypoint so the running segment is
    /// not reversed midway.
    /// </summary>
    bool waitToFlip;

    /// <summary>
    /// Non-null while walking; clearing it halts movement and also pauses the parallel-secondary
    /// timer in Update.
    /// </summary>
    protected OnUpdateStateEvent OnUpdateMove;

    protected OnUpdateStateEvent OnEndMovement;
    protected Spine.Animation endAnimation;

    [Header("Targeted Behavior")]
    public bool isChangeWhenReach;
    /// <summary>
    /// Decides whether reaching keyToReachBeforeChange launches secondaryState or only asks to
    /// change state.
    /// </summary>
    bool playSecondaryState;

    [Header("Apply Secondary Parrallel")]
    public bool secondaryStateIsPlayParallel;
    public float minTimebeforeNextSecondary;
    public float maxTimebeforeNextSecondary;
    public bool applyParallelSecondaryWhenDetect;

    float currentMaxTimeBeforeNextSecondary;
    float currentTimeBeforeNextSecondary;
    OnUpdateStateEvent OnUpdateTimeBeforeNextSecondary;

    [Header("Move Behavior")]
    [Range(-100, 100)]
    public float speed = 10;
    [Range(0, 10)]
    public float multSpeedInIncrease = 1;

    [Range(-1, 20)]
    public int nbrMinMove = -1;
    [Range(-1, 20)]
    public int nbrMaxMove = -1;

    protected string originPosKey = string.Empty;
    /// <summary>
    /// Key of the waypoint the current segment heads toward; SetNext advances it as each segment
    /// starts.
    /// </summary>
    protected string currentPosKey = string.Empty;

    protected Vector3 previousPosToReach = Vector3.zero;
    protected Vector3 posToReach = Vector3.zero;

    protected Vector3 origin = Vector3.zero;

    /// <summary>
    /// Multiplied into key offsets and into the scale sign; components should be -1, 0 or 1,
    /// because FlipFromDir also multiplies the scale magnitude by them.
    /// </summary>
    protected Vector2 dir = Vector2.right;

    protected float lerpValueToLaunchEndAnim = 1f;

    protected float multOverride = 1f;

    /// <summary>
    /// Empty means no target is locked.
    /// </summary>
    protected string keyToReachBeforeChange = string.Empty;

    /// <summary>
    /// FlipFromDir stores facingLeft as scale.x &gt; 0, so the public answer is its negation.
    /// </summary>
    public override bool GetIsFacingLeft() {
        return !facingLeft;
    }

    public void SetInitialDir(Vector3 initialDir) {
        dir = initialDir;
    }


    /// <summary>
    /// Sets both segment ends to the waypoint, giving a zero-length segment that settles there on
    /// the next update; throws if the key is absent.
    /// </summary>
    public void SetCurrentPos(string key) {
        currentPosKey = key;

        previousPosToReach = dicoTrajectory[key].GetPositionAsVector3();
        posToReach = previousPosToReach;
    }

    /// <summary>
    /// Does nothing for a null or empty list. posToReach is seeded with the transform, so the first
    /// SetNext starts from where the entity stands. If start's key is missing, GetKeyWithAdd(1) and
    /// then GetKeyWithAdd(-1) are tried before falling back to list[0] with an error log.
    /// </summary>
    public void CreateTrajectory(List<IntPosition> list, IntPosition start = null, bool isRandomFacing = true) {
        if (list != null && list.Count > 0) {
            dicoTrajectory = new Dictionary<string, IntPosition>();

            IntPosition startPos = start == null ? list[0] : start;

            if (isRandomFacing) {
                dir = RandomToolUtil.GenRandBool() ? Vector3.right : Vector3.left;
            }

            originPosKey = currentPosKey = startPos.keyPosition;

            posToReach = transform.position;

            foreach (IntPosition item in list) {
                AddPos(item);
            }

            if (!dicoTrajectory.ContainsKey(startPos.keyPosition)) {
                if (dicoTrajectory.ContainsKey(startPos.GetKeyWithAdd(1))) {
                    originPosKey = currentPosKey = startPos.GetKeyWithAdd(1);
                } else if (dicoTrajectory.ContainsKey(startPos.GetKeyWithAdd(-1))) {
                    originPosKey = currentPosKey = startPos.GetKeyWithAdd(-1);
                } else {
                    Debug.LogError("Restore Start Pos " + startPos.keyPosition);
                    Debug.LogError("Choosen Start Pos " + currentPosKey);
                    originPosKey = currentPosKey = list[0].keyPosition;
                }
            }

            InitMovement();

            LaunchOnFlippedEntity();

            if (isCurrentState) {
                SetCurrentMoveState();
            }
        }


    }

    protected virtual void InitMovement() {
        GetNextPositionToReach();
    }

    public void SetEndAnimation(Spine.Animation animation) {
        endAnimation = animation;
        CalculateValueToLaunchEndAnim();
    }

    /// <summary>
    /// Example: a 0.3-second end animation gives 0.7.
    /// </summary>
    void CalculateValueToLaunchEndAnim() {
        if (endAnimation != null) {
            lerpValueToLaunchEndAnim = 1f - endAnimation.duration;
        }
    }

    public override void SetIsCurrentState(bool isCurrent) {
        base.SetIsCurrentState(isCurrent);

        if (dicoTrajectory != null) {
            SetCurrentMoveState();
        }

        if (secondaryStateIsPlayParallel) {
            ProcessParallelSecondary();
        }
    }

    /// <summary>
    /// Clearing the delegates stops all per-frame work. Disabling the parallel flag keeps
    /// SetIsCurrentState from rearming the timer.
    /// </summary>
    public override void SetToDie() {
        base.SetToDie();
        OnUpdateMove = null;
        OnEndMovement = null;

        OnUpdateTimeBeforeNextSecondary = null;
        secondaryStateIsPlayParallel = false;
    }

    /// <summary>
    /// Runs on every activation, so the flip countdown restarts each time.
    /// </summary>
    void SetCurrentMoveState() {
        if (isCurrentState) {
            if (isStateChangeOnFlip) {
                currentRemainFlipBeforeChange = nbrFlipBeforeChange;
            }

            SetMovementAsCurrent();
        } else {
            OnUpdateMove = null;
        }
    }

    /// <summary>
    /// Installs the move delegate only if CanProcessMoveAtStart allows it; otherwise that call has
    /// already requested the state change.
    /// </summary>
    public virtual void SetMovementAsCurrent() {
        if (dicoTrajectory != null) {
            if (CanProcessMoveAtStart()) {
                OnUpdateMove = new OnUpdateStateEvent(UpdateCurrentMove);
            }
        }
    }

    /// <summary>
    /// Only components with a non-zero dir value change. Example: dir (-1, 0) on scale (2, 1) gives
    /// (-2, 1) and facingLeft false. The flipped event fires only when the x scale changed.
    /// </summary>
    void FlipFromDir() {
        float previousValue = transform.localScale.x;

        Vector3 newScale = transform.localScale;
        if (dir.x != 0) {
            newScale.x = System.Math.Abs(newScale.x) * dir.x;
        }
        if (dir.y != 0) {
            newScale.y = System.Math.Abs(newScale.y) * dir.y;
        }

        transform.localScale = newScale;

        facingLeft = transform.localScale.x > 0;

        if (previousValue != transform.localScale.x) {
            LaunchOnFlippedEntity();
        }
    }

    /// <summary>
    /// Runs after every waypoint choice. previousValue is read before FlipFromDir, so the countdown
    /// and the detection exit react only to a real sign change.
    /// </summary>
    public override void CmdFlip() {
        float previousValue = transform.localScale.x;

        FlipFromDir();

        if (isStateChangeOnFlip) {
            if (previousValue != transform.localScale.x) {
                if (currentRemainFlipBeforeChange <= 0) {
                    if (isCurrentState) {
                        EndWaitToChange();
                    }
                } else {
                    currentRemainFlipBeforeChange--;
                }
            }
        }

        // A turnaround drops detection unless the parallel secondary is meant to apply on
        // detection.
        if (previousValue != transform.localScale.x && isInDetectePlayerState && !applyParallelSecondaryWhenDetect) {
            SetAsDetectedPlayerState(false);
        }
    }

    /// <summary>
    /// A detection event cancels waiting and applies its speed multiplier. Leaving detection resets
    /// the speed to 1 and re-enables waiting for a looping state that was waiting to change.
    /// </summary>
    public override void SetAsDetectedPlayerState(bool enable, EnemyEventPlayerDetect eventDetect = null, OnUpdateStateEvent endDetect = null) {
        base.SetAsDetectedPlayerState(enable, eventDetect, endDetect);

        if (enable) {
            if (eventDetect != null) {
                DisableWaitingToChange();
                SetMultOverride(eventDetect.speedMult);
            }
        } else {
            SetMultOverride(1f);

            if (isCurrentState && isLoopAnimationState && isWaitingToChangeBehavior) {
                EnableWaitingToChange();
            }
        }
    }

    protected void LaunchOnFlippedEntity() {
        if (OnFlippedEntity != null) {
            OnFlippedEntity(facingLeft);
        }
    }

    public override void EndWaitToChange() {
        base.EndWaitToChange();
    }

    protected void AddPos(IntPosition newPos) {
        if (!dicoTrajectory.ContainsKey(newPos.keyPosition)) {
            dicoTrajectory.Add(newPos.keyPosition, newPos);
        }
    }

    /// <summary>
    /// Returns null for an unknown key, which CalculateNextPos treats as the end of the path.
    /// </summary>
    protected IntPosition GetPos(string keyPos) {
        if (dicoTrajectory.ContainsKey(keyPos)) {
            return dicoTrajectory[keyPos];
        }

        return null;
    }

    /// <summary>
    /// Any deferred flip is applied first. Unless the target was just reached, the forward
    /// neighbour is chosen; if it is missing, dir reverses and the other side is tried. If both are
    /// missing, SetNext keeps the old target and the entity stays put. CmdFlip then syncs the scale
    /// with the possibly reversed dir.
    /// </summary>
    protected virtual void GetNextPositionToReach(float mult = 1) {
        if (waitToFlip) {
            dir = -dir;
            FlipFromDir();
            waitToFlip = false;
        }

        currentLerp = 0;

        string posReached = currentPosKey;

        if (CanProcessMove(posReached)) {
            IntPosition nextPos = CalculateNextPos(mult);

            if (nextPos == null) {
                dir = -dir;
                nextPos = CalculateNextPos(mult);
            }

            SetNext(nextPos);
        }

        CmdFlip();
    }

    /// <summary>
    /// The start x is taken from the transform, so the segment begins where the entity actually is.
    /// A null nextPos leaves the key and target unchanged.
    /// </summary>
    void SetNext(IntPosition nextPos) {
        previousPosToReach = posToReach;

        if (previousPosToReach.x != transform.position.x) {
            previousPosToReach.x = transform.position.x;
        }

        if (nextPos != null) {
            currentPosKey = nextPos.keyPosition;
            posToReach = nextPos.GetPositionAsVector3();
        }
    }

    /// <summary>
    /// When targeting, rebuilds the current key from the truncated transform x and the current
    /// waypoint's y; (int) truncates toward zero, so 2.9 gives 2 and -0.5 gives 0. If that key is
    /// the target, walking does not start. Otherwise the entity resumes from it, and the key must
    /// exist because CalculateNextPos looks it up.
    /// </summary>
    bool CanProcessMoveAtStart() {
        if (isChangeWhenReach) {
            int x = (int)transform.position.x;
            int y = dicoTrajectory[currentPosKey].yPosition;

            string posKey = IntPosition.GetKeyFromPosition(x, y);

            bool canProcess = !ProcessIsChangeWhenReach(posKey);

            if (canProcess) {
                posToReach = new Vector2(x, y);
                currentPosKey = posKey;
                GetNextPositionToReach();
            }

            return canProcess;
        }

        return true;
    }

    bool CanProcessMove(string posReached) {
        if (isChangeWhenReach) {
            return !ProcessIsChangeWhenReach(posReached);
        }

        return true;
    }

    /// <summary>
    /// On a match the target is cleared. Then either the secondary launches, taking over the
    /// end-of-detection callback detached from this state, or a state change is requested. Every
    /// match returns true, so walking stops.
    /// </summary>
    bool ProcessIsChangeWhenReach(string posReached) {
        if (posReached == keyToReachBeforeChange) {
            keyToReachBeforeChange = string.Empty;

            if (playSecondaryState) {
                if (secondaryState != null) {
                    OnUpdateStateEvent savedUpdate = OnUpdateEndDetect;
                    OnUpdateEndDetect = null;

                    OnAskToPlaySecondary(secondaryState);
                    secondaryState.SetAsDetectedPlayerState(true, null, savedUpdate);
                    return true;
                } else {
                    Debug.LogError("No Secondary State to launch at reach target", gameObject);
                    OnAskToChange(this, true);
                }
            } else {
                OnAskToChange(this, true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes effect here only when isChangeWhenReach is true, since CanProcessMove ignores the
    /// target otherwise.
    /// </summary>
    public void SetMoveToReturnOrigin() {
        keyToReachBeforeChange = originPosKey;
        playSecondaryState = false;
    }

    /// <summary>
    /// Uses the detected position's key if it is a waypoint. Otherwise it scans the current row
    /// from the current x toward the detected x, excluded, keeping the last waypoint met. Example:
    /// current x 2, detected x 6 and row waypoints at x 0 to 4 give x 4. If nothing is found, the
    /// current key is used, so a target is always set.
    /// </summary>
    public void SetPosTargeted(GameObject detectedGo, bool playSecondarystate = true) {
        Vector3 detectedPos = detectedGo.transform.position;
        int detectedX = (int)detectedPos.x;
        int detectedY = (int)detectedPos.y;

        string keyDetectedPos = IntPosition.GetKeyFromPosition(detectedX, detectedY);

        if (dicoTrajectory.ContainsKey(keyDetectedPos)) {
            keyToReachBeforeChange = keyDetectedPos;
        } else {
            int currentX = (int)transform.position.x;
            int currentY = dicoTrajectory[currentPosKey].yPosition;

            string keyCurrentPos = IntPosition.GetKeyFromPosition(currentX, currentY);

            if (dicoTrajectory.ContainsKey(keyCurrentPos)) {
                bool isLeft = dicoTrajectory[keyCurrentPos].xPosition < detectedX;

                int sens = isLeft ? 1 : -1;
                int newPos = dicoTrajectory[keyCurrentPos].xPosition + sens;

                if (isLeft ? newPos <= detectedX : newPos >= detectedX) {
                    int outPos = detectedX;
                    int i = dicoTrajectory[keyCurrentPos].xPosition;
                    while (i != outPos) {
                        string newKeyPos = IntPosition.GetKeyFromPosition(i, dicoTrajectory[keyCurrentPos].yPosition);

                        if (dicoTrajectory.ContainsKey(newKeyPos)) {
                            keyToReachBeforeChange = newKeyPos;
                        }
                        i += sens;
                    }
                }
            } else {
                Debug.LogError("SetPosTargeted - Set Pos To Reach : " + keyDetectedPos);
            }
        }

        if (string.IsNullOrEmpty(keyToReachBeforeChange)) {
            keyToReachBeforeChange = currentPosKey;
        }

        // Without a secondary state, playSecondaryState keeps its previous value.
        if (secondaryState != null) {
            playSecondaryState = playSecondarystate;

            if (secondaryState is Attack_Projectile) {
                Attack_Projectile pSC = (Attack_Projectile)secondaryState;
                pSC.SetTarget(detectedGo);
            }
        }
    }

    public bool IsLockOnTarget() {
        return !string.IsNullOrEmpty(keyToReachBeforeChange);
    }

    /// <summary>
    /// Tries the full jump of mult steps first. If that key is absent, it tries steps 1, 2 and so
    /// on up to mult - 1, keeping the last key before the first gap. Example: mult 4 with steps 1
    /// and 2 present and step 3 missing returns step 2. Returns null when step 1 is missing.
    /// </summary>
    protected IntPosition CalculateNextPos(float mult = 1) {
        IntPosition nextPos = GetCurrentPosWithAdd(mult);

        if (nextPos == null && mult > 1) {
            nextPos = GetCurrentPosWithAdd(1);

            if (nextPos != null) {
                for (int i = 2; i < mult; i++) {
                    IntPosition newPos = GetCurrentPosWithAdd(i);

                    if (newPos != null) {
                        nextPos = newPos;
                    } else {
                        break;
                    }
                }
            }
        }

        return nextPos;
    }

    /// <summary>
    /// Throws if currentPosKey is not a waypoint, because GetPos then returns null.
    /// </summary>
    protected IntPosition GetCurrentPosWithAdd(float mult = 1) {
        string key = GetPos(currentPosKey).GetKeyWithAdd(dir * mult);
        return GetPos(key);
    }

    /// <summary>
    /// Picks the smallest or largest xPosition, keeping the first one met on ties, and makes it
    /// current through SetCurrentPos as a side effect. Returns Vector3.zero for an empty
    /// trajectory.
    /// </summary>
    public Vector3 GetLimitPosAt(bool isMin) {
        if (dicoTrajectory != null && dicoTrajectory.Count > 0) {

            string finalKey = string.Empty;

            if (isMin) {
                foreach (string keyPos in dicoTrajectory.Keys) {
                    if (string.IsNullOrEmpty(finalKey) || dicoTrajectory[keyPos].xPosition < dicoTrajectory[finalKey].xPosition) {
                        finalKey = keyPos;
                    }
                }

            } else {
                foreach (string keyPos in dicoTrajectory.Keys) {
                    if (string.IsNullOrEmpty(finalKey) || dicoTrajectory[keyPos].xPosition > dicoTrajectory[finalKey].xPosition) {
                        finalKey = keyPos;
                    }
                }
            }

            SetCurrentPos(finalKey);
            return dicoTrajectory[finalKey].GetPositionAsVector3();
        }

        return Vector3.zero;
    }

    public List<IntPosition> GetTrajectory() {
        return dicoTrajectory != null ? dicoTrajectory.Values.ToList<IntPosition>() : null;
    }

    protected void LaunchAndAnimMove() {
        OnAskToReset(endAnim);
        OnEndMovement = null;
    }

    /// <summary>
    /// The secondary timer advances only on frames where a move delegate is installed.
    /// </summary>
    protected override void Update() {
        base.Update();

        if (OnUpdateMove != null) {
            OnUpdateMove();

            if (OnUpdateTimeBeforeNextSecondary != null) {
                OnUpdateTimeBeforeNextSecondary();
            }
        }
    }

    /// <summary>
    /// Vector3.Lerp clamps t; once currentLerp passes 1, the position snaps to the target and the
    /// next segment is chosen. Example: speed 10, stateSpeed 1 and 0.02 s frames add 0.2 per frame,
    /// so a segment takes about six frames. With a product of zero or below, the segment never
    /// ends.
    /// </summary>
    protected virtual void UpdateCurrentMove() {
        if (currentLerp <= 1f) {
            transform.position = Vector3.Lerp(previousPosToReach, posToReach, currentLerp);

            currentLerp += Time.deltaTime * GetCurrentSpeed();
        } else {
            Vector3 correctionALaFlie = transform.position;
            if (transform.position.x != posToReach.x) {
                correctionALaFlie.x = posToReach.x;
            }
            if (transform.position.y != posToReach.y) {
                correctionALaFlie.y = posToReach.y;
            }

            transform.position = correctionALaFlie;

            GetNextPositionToReach();
        }
    }

    public void SetMultOverride(float mult = 1) {
        multOverride = mult;
    }

    protected virtual float GetCurrentSpeed() {
        return stateSpeed * speed * multOverride;
    }

    /// <summary>
    /// Draws a fresh random wait each time and restarts the count; runs on activation and after
    /// each secondary ends.
    /// </summary>
    void ProcessParallelSecondary() {
        if (isCurrentState) {
            if (secondaryStateIsPlayParallel) {
                if (secondaryState != null) {
                    currentMaxTimeBeforeNextSecondary = RandomToolUtil.GenBetweenTwoValue(minTimebeforeNextSecondary, maxTimebeforeNextSecondary);
                    currentTimeBeforeNextSecondary = 0;

                    OnUpdateTimeBeforeNextSecondary = new OnUpdateStateEvent(UpdateParallelSecondary);
                } else {
                    Debug.LogError("No Secondary State : ", gameObject);
                }
            }
        } else {
            OnUpdateTimeBeforeNextSecondary = null;
        }
    }

    /// <summary>
    /// Time is scaled by stateSpeed, and the secondary fires on the first frame after the wait is
    /// met.
    /// </summary>
    void UpdateParallelSecondary() {
        if (currentTimeBeforeNextSecondary < currentMaxTimeBeforeNextSecondary) {
            currentTimeBeforeNextSecondary += Time.deltaTime * stateSpeed;
        } else {
            ApplySecondaryState();
        }
    }

    /// <summary>
    /// Clears the timer first so it fires only once, and SecondaryStateEnded rearms it. Nothing
    /// launches if the secondary is already current.
    /// </summary>
    public void ApplySecondaryState() {
        OnUpdateTimeBeforeNextSecondary = null;

        if (secondaryState != null && !secondaryState.isCurrentState) {
            OnAskToPlaySecondary(secondaryState, true, new SpineManager.OnProcessAnimationStateEvent(SecondaryStateEnded));
        }
    }

    /// <summary>
    /// Rearming only holds while this state is current, because ProcessParallelSecondary clears the
    /// timer otherwise.
    /// </summary>
    void SecondaryStateEnded() {
        secondaryState.SetIsCurrentState(false);
        ProcessParallelSecondary();

        SetAsDetectedPlayerState(false);
    }

    /// <summary>
    /// Quadratic Bézier by repeated lerp. Example: t 0.5 with a (0,0), b (1,2) and c (2,0) gives
    /// (1,1).
    /// </summary>
    public static Vector2 Bezier(float t, Vector2 a, Vector2 b, Vector2 c) {
        Vector2 ab = Vector2.Lerp(a, b, t);
        Vector2 bc = Vector2.Lerp(b, c, t);

        return Vector2.Lerp(ab, bc, t);
    }

    /// <summary>
    /// Red marks the current segment's target, yellow every waypoint, blue the origin and magenta
    /// the locked target.
    /// </summary>
    protected virtual void OnDrawGizmos() {
        if (dicoTrajectory != null && dicoTrajectory.Count > 0) {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(dicoTrajectory[currentPosKey].GetPositionAsVector3(), .15f);

            foreach (string key in dicoTrajectory.Keys) {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(dicoTrajectory[key].GetPositionAsVector3(), .1f);
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(dicoTrajectory[originPosKey].GetPositionAsVector3(), .05f);

            if (!string.IsNullOrEmpty(keyToReachBeforeChange)) {
                Gizmos.color = Color.magenta;
                Gizmos.DrawSphere(IntPosition.GetVectorFromKey(keyToReachBeforeChange), .1f);
            }
        }
    }

    public void InitDefaultMovement() {
        CreateDefaultMove();
    }

    /// <summary>
    /// Builds six waypoints: the IntPosition of the spawn point, four copies to the right at steps
    /// 1 to 4, and one copy to the left at step 1. The transform snaps to the origin before
    /// CreateTrajectory, which also picks a random facing.
    /// </summary>
    protected virtual void CreateDefaultMove() {
        List<IntPosition> sequencePosition = new List<IntPosition>();

        IntPosition origin = IntPosition.GetIntPositionFromVector2(transform.position);
        sequencePosition.Add(origin);

        for (int i = 1; i < 5; i++) {
            sequencePosition.Add(origin.GetCopyFromDirection(Direction.Right, i));
        }

        sequencePosition.Add(origin.GetCopyFromDirection(Direction.Left, 1));

        transform.position = origin.GetPositionAsVector3();
        CreateTrajectory(sequencePosition);
    }

    /// <summary>
    /// Outside the current state, the flip is immediate and can start a new segment; while current,
    /// it is deferred to the next waypoint through waitToFlip.
    /// </summary>
    public virtual void AskToFlip(bool getNext = true) {
        if (!isCurrentState) {
            dir = -dir;
            FlipFromDir();

            if (getNext) {
                GetNextPositionToReach();
            }
        } else {
            waitToFlip = true;
        }
    }
}
