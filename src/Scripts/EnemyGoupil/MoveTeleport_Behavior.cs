/*
 * Replaces walking with one jump per activation: becoming current cancels the lerp delegate,
 * teleports once and immediately asks to change state. The destination is the pending target key
 * if one is set, or else a random trajectory key other than the current one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MoveTeleport_Behavior : Move_Behavior1 {

    public override void SetIsCurrentState(bool isCurrent) {
        base.SetIsCurrentState(isCurrent);

        if (isCurrent) {
            OnUpdateMove = null;
            TeleportToNextPosition();
            OnAskToChange(this, true);
        }
    }

    /// <summary>
    /// keyToReachBeforeChange is used and cleared here, so a target affects only the next jump.
    /// With a single key the candidate list is empty and an error is logged.
    /// </summary>
    protected virtual void TeleportToNextPosition() {
        if (dicoTrajectory != null) {
            if (string.IsNullOrEmpty(keyToReachBeforeChange)) {
                List<string> nextPosKeyPossible = dicoTrajectory.Keys.ToList();
                nextPosKeyPossible.Remove(currentPosKey);

                if (nextPosKeyPossible.Count > 0) {
                    int newIndexPos = RandomToolUtil.GenBetweenTwoValueIntExclude(0, nextPosKeyPossible.Count);

                    TeleportEntity(nextPosKeyPossible[newIndexPos]);
                } else {
                    Debug.LogError("Next pos is empty", gameObject);
                }
            } else {
                TeleportEntity(keyToReachBeforeChange);
                keyToReachBeforeChange = string.Empty;
            }
        } else {
            Debug.LogError("Trajectory pos is empty", gameObject);
        }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for a key missing from dicoTrajectory.
    /// </summary>
    void TeleportEntity(string teleportPos) {
        transform.position = dicoTrajectory[teleportPos].GetPositionAsVector3();
        currentPosKey = teleportPos;
    }

    /// <summary>
    /// Forces getNext to false, so a flip never starts a walk segment.
    /// </summary>
    public override void AskToFlip(bool getNext = false) {
        base.AskToFlip(false);
    }
}
