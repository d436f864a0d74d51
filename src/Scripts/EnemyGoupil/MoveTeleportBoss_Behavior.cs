/*
 * Teleports a boss between eight fixed anchors instead of walking: a ground row and a row raised
 * above it, each with four anchors stepping left from the spawn point. InitTeleportMovement arms a
 * run of random jumps, drawn without repeat from a pool. After the run, every call lands on the
 * end anchor on the side the boss faces. Facing flips so that on a right-hand anchor the boss
 * faces left, and on a left-hand one it faces right. SetIsFlying must come before
 * InitTeleportMovement, because both the pool and the end anchor depend on it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MoveTeleportBoss_Behavior : MoveTeleport_Behavior {

    /// <summary>
    /// Anchors not yet used in the current run; picks are removed, and the pool is refilled when it
    /// empties.
    /// </summary>
    List<IntPosition> currentListAvailable =  new List<IntPosition>();
    List<IntPosition> posListEnemySol;
    List<IntPosition> posListEnemyFly;

    int nbrTeleportBeforeReturnToOrigin = 1;

    bool isFlying;

    IntPosition leftSolPosOrigin;
    IntPosition rightSolPosOrigin;
    IntPosition leftFlyPosOrigin;
    IntPosition rightFlyPosOrigin;

    IntPosition leftSolPos;
    IntPosition rightSolPos;
    IntPosition leftFlyPos;
    IntPosition rightFlyPos;

    /// <summary>
    /// Stays null until InitTeleportMovement runs, so that call must come before the counter
    /// reaches its limit.
    /// </summary>
    IntPosition toGoAtEndTeleport;

    /// <summary>
    /// Stops growing once it reaches nbrTeleportBeforeReturnToOrigin, so from then on each teleport
    /// goes to toGoAtEndTeleport.
    /// </summary>
    int currentNbrTeleportBeforeReturnToOrigin;

    protected override void CreateDefaultMove() {
        IntPosition originPos = IntPosition.GetIntPositionFromVector2(transform.position);

        SetPosTeleport(originPos);
    }

    /// <summary>
    /// Forces a left-facing start: if scale.x is not negative, ForceFlip(false) makes it negative
    /// without raising OnFlippedEntity. Each anchor is a Direction.Left copy of the previous one.
    /// The ground row starts at originPos and the fly row at its Direction.Top copy. Dictionary.Add
    /// throws on a repeated key, so all eight must stay distinct.
    /// </summary>
    public void SetPosTeleport(IntPosition originPos) {
        facingLeft = transform.localScale.x < 0;

        if (!facingLeft) {
            ForceFlip(false);
        }

        dicoTrajectory = new Dictionary<string, IntPosition>();

        rightSolPosOrigin = originPos.GetCopy();
        dicoTrajectory.Add(rightSolPosOrigin.keyPosition, rightSolPosOrigin);

        rightFlyPosOrigin = originPos.GetCopyFromDirection(Direction.Top, 1, 3);
        dicoTrajectory.Add(rightFlyPosOrigin.keyPosition, rightFlyPosOrigin);

        rightSolPos = rightSolPosOrigin.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(rightSolPos.keyPosition, rightSolPos);

        rightFlyPos = rightFlyPosOrigin.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(rightFlyPos.keyPosition, rightFlyPos);

        leftSolPos = rightSolPos.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(leftSolPos.keyPosition, leftSolPos);

        leftFlyPos = rightFlyPos.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(leftFlyPos.keyPosition, leftFlyPos);

        leftSolPosOrigin = leftSolPos.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(leftSolPosOrigin.keyPosition, leftSolPosOrigin);

        leftFlyPosOrigin = leftFlyPos.GetCopyFromDirection(Direction.Left, 3, 1);
        dicoTrajectory.Add(leftFlyPosOrigin.keyPosition, leftFlyPosOrigin);

        originPosKey = currentPosKey = originPos.keyPosition;
    }

    public void SetPosListEnemySol(List<IntPosition> listPos) {
        posListEnemySol = listPos;
    }
    public void SetPosListEnemyFly(List<IntPosition> listPos) {
        posListEnemyFly = listPos;
    }

    public List<IntPosition> GetPosListEnemySol() {
        return posListEnemySol;
    }

    public List<IntPosition> GetPosListEnemyFly() {
        return posListEnemyFly;
    }

    public void SetIsFlying(bool isInFlyState) {
        isFlying = isInFlyState;
    }

    public void InitTeleportMovement(int nbrTeleportBeforeReturnToOrigin) {
        this.nbrTeleportBeforeReturnToOrigin = nbrTeleportBeforeReturnToOrigin;
        currentNbrTeleportBeforeReturnToOrigin = 0;

        ResetListAvailable();

        if (facingLeft) {
            toGoAtEndTeleport = isFlying ? leftFlyPosOrigin : leftSolPosOrigin;
        } else {
            toGoAtEndTeleport = isFlying ? rightFlyPosOrigin : rightSolPosOrigin;
        }
    }

    /// <summary>
    /// Example with nbrTeleportBeforeReturnToOrigin = 2: the first two calls pick random pool
    /// anchors and raise the counter to 2, and every later call goes to toGoAtEndTeleport. The
    /// random value indexes the pool directly, so it must fall in [0, Count).
    /// </summary>
    protected override void TeleportToNextPosition() {
        IntPosition nextPos = null;
        if (currentNbrTeleportBeforeReturnToOrigin >= nbrTeleportBeforeReturnToOrigin) {
            nextPos = toGoAtEndTeleport;
            if (IsNeedToFlipOrigin(nextPos.keyPosition)) {
                ForceFlip(true);
            }
        } else {
            if (currentListAvailable.Count == 0) {
                ResetListAvailable();
            }

            int indexNewPos = RandomToolUtil.GenBetweenTwoValueIntExclude(0, currentListAvailable.Count);

            nextPos = currentListAvailable[indexNewPos];
            currentListAvailable.RemoveAt(indexNewPos);

            if (IsNeedToFlip(nextPos.keyPosition) || IsNeedToFlipOrigin(nextPos.keyPosition)) {
                ForceFlip(true);
            }

            currentNbrTeleportBeforeReturnToOrigin++;
        }

        TeleportEntity(nextPos);
    }

    /// <summary>
    /// A right-side inner anchor needs a flip when facing right, and a left-side one when facing
    /// left; any other key returns false.
    /// </summary>
    private bool IsNeedToFlip(string keyPosition) {
        return keyPosition == rightSolPos.keyPosition || keyPosition == rightFlyPos.keyPosition
            ? !facingLeft
            : keyPosition == leftSolPos.keyPosition || keyPosition == leftFlyPos.keyPosition
            ? facingLeft
            : false;
    }

    /// <summary>
    /// Same test, applied to the four outer origin anchors.
    /// </summary>
    private bool IsNeedToFlipOrigin(string keyPosition) {
        return keyPosition == rightSolPosOrigin.keyPosition || keyPosition == rightFlyPosOrigin.keyPosition
            ? !facingLeft
            : keyPosition == leftSolPosOrigin.keyPosition || keyPosition == leftFlyPosOrigin.keyPosition
            ? facingLeft
            : false;
    }

    /// <summary>
    /// Toggles facingLeft and sets a negative scale.x when facing left. The event receives
    /// !facingLeft, which is true when scale.x ends positive, the same convention FlipFromDir uses
    /// in Move_Behavior1.
    /// </summary>
    void ForceFlip(bool launchFlip) {
        facingLeft = !facingLeft;

        Vector3 newScale = transform.localScale;
        newScale.x = System.Math.Abs(newScale.x) * (facingLeft ? -1 : 1);
        transform.localScale = newScale;

        if (launchFlip) {
            OnFlippedEntity(!facingLeft);
        }
    }

    /// <summary>
    /// Moves without a dictionary lookup but still updates currentPosKey, so the base class's
    /// key-based code sees the new anchor.
    /// </summary>
    void TeleportEntity(IntPosition teleportPos) {
        transform.position = teleportPos.GetPositionAsVector3();
        currentPosKey = teleportPos.keyPosition;
    }

    /// <summary>
    /// Ground anchors are always in the pool; fly anchors join only while isFlying is true, giving
    /// four or eight choices.
    /// </summary>
    void ResetListAvailable() {
        currentListAvailable.Clear();
        currentListAvailable.Add(rightSolPos);
        currentListAvailable.Add(rightSolPosOrigin);

        currentListAvailable.Add(leftSolPos);
        currentListAvailable.Add(leftSolPosOrigin);

        if (isFlying) {
            currentListAvailable.Add(rightFlyPos);
            currentListAvailable.Add(rightFlyPosOrigin);

            currentListAvailable.Add(leftFlyPos);
            currentListAvailable.Add(leftFlyPosOrigin);
        }
    }

    /// <summary>
    /// Returns the origin anchor of the row other than the current one: right side when facingLeft,
    /// left side otherwise. Example: isFlying false and facingLeft true yields rightFlyPosOrigin.
    /// </summary>
    public Vector3 GetPositionToGoWhenChangeToFly() {
        return isFlying
            ? facingLeft
            ? rightSolPosOrigin.GetPositionAsVector3()
            : leftSolPosOrigin.GetPositionAsVector3()
            : facingLeft
            ? rightFlyPosOrigin.GetPositionAsVector3()
            : leftFlyPosOrigin.GetPositionAsVector3();
    }

}
