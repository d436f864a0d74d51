/*
 * Moves the entity along a three-leg attack path once the state is entered: down and halfway
 * forward, then on to the full forward reach at the starting height, then back to the origin. Each
 * leg goes through Move_Behavior1.Bezier over a start, an intermediary and an end point, using a 0
 * to 1 lerp advanced by scaled time. Halfway through the return leg it asks for the end animation
 * through OnAskToReset, and on arrival it asks for a state change.
 */
using UnityEngine;

public class Attack_Movement : Abstract_Behavior {

    /// <summary>
    /// distanceXAttack is the total forward reach, split into halves over the first two legs.
    /// distanceYAttack offsets the first leg vertically, and a negative value goes down. Forward
    /// means -x when facing left.
    /// </summary>
    public float distanceXAttack = 2f, distanceYAttack = -3f;
    public float speed = 2f, speedReturnStart = 2f;

    // TRAJ
    private Vector2 originPos, startPoint, intermediaryPoint, endPoint;
    private float currentSpeedReturnStart = 2f;
    private float currentLerp = 0f;
    OnUpdateStateEvent OnUpdateMove;

    private bool isEndTrajectory = false;
    private bool endAnimLaunched = false;

    public Attack_Movement() {
    }

    private float GetCurrentSpeed() {

        return this.stateSpeed * speed;
    }

    /// <summary>
    /// Entering records the origin for the return leg and starts the first leg; leaving does not
    /// clear OnUpdateMove.
    /// </summary>
    public override void SetIsCurrentState(bool isCurrent) {
        base.SetIsCurrentState(isCurrent);

        if (isCurrent) {
            originPos = transform.position;
            InitTrajectory();

        }
    }

    private void InitTrajectory() {
        currentLerp = 0f;
        startPoint = transform.position;
        endPoint = transform.position;
        // Example: facing right at (0, 0), with 2 and -3, the first leg ends at (1, -3) and its
        // control point is (0, -3), straight below the start.
        endPoint.x += (facingLeft ? -distanceXAttack : distanceXAttack) / 2;
        endPoint.y += distanceYAttack;
        intermediaryPoint.x = startPoint.x;
        intermediaryPoint.y = endPoint.y;
        isEndTrajectory = false;
        OnUpdateMove = UpdateMovement;
    }

    private void InitFinalTrajectory() {
        currentLerp = 0f;
        // This reads startPoint before overwriting it, so the leg ends at the full reach on the
        // original height: (2, 0) in the example, with control point (2, -3).
        endPoint.x = startPoint.x + (facingLeft ? -distanceXAttack : distanceXAttack);
        endPoint.y = startPoint.y;
        startPoint = transform.position;
        intermediaryPoint.x = endPoint.x;
        intermediaryPoint.y = startPoint.y;
        isEndTrajectory = true;
    }

    private void SetTrajectoryToReachStartPos() {

        startPoint = transform.position;

        endPoint.x = originPos.x;
        endPoint.y = originPos.y;
        intermediaryPoint.x = endPoint.x;
        // The control point sits one unit above the origin.
        intermediaryPoint.y = endPoint.y + 1f;

        // When the old value is nonzero, these steps reduce to distance times speedReturnStart. A
        // distance of 4 and speedReturnStart 2 give 8, so at stateSpeed 1 the return lerp covers 0
        // to 1 in 1/8 second.
        float percenDecreaseSpeed = currentSpeedReturnStart / Vector2.Distance(startPoint, endPoint);
        currentSpeedReturnStart = percenDecreaseSpeed != 0 ? (currentSpeedReturnStart / percenDecreaseSpeed) : currentSpeedReturnStart;
        currentSpeedReturnStart *= speedReturnStart;

        currentLerp = 0f;
        OnUpdateMove = UpdateReturnOriginMovement;
        endAnimLaunched = false;
    }

    private void OnReachStartPos() {
        currentLerp = 0f;
        OnUpdateMove = null;
        // Raises the change request with an extra true argument.
        OnAskToChange(this, true);
    }

    protected override void Update() {
        base.Update();
        if (OnUpdateMove != null) {
            OnUpdateMove();
        }
    }

    private void UpdateMovement() {

        if (currentLerp <= 1f) {
            float speed = GetCurrentSpeed();
            currentLerp += Time.deltaTime * speed;
            transform.position = Move_Behavior1.Bezier(currentLerp, startPoint, intermediaryPoint, endPoint);
        }
        else {
            // isEndTrajectory tells which leg just passed 1: the first leg hands over to the
            // second, and the second hands over to the return.
            if (isEndTrajectory) {
                SetTrajectoryToReachStartPos();
            }
            else {
                InitFinalTrajectory();
            }
        }
    }

    private void UpdateReturnOriginMovement() {

        if (currentLerp <= 1f) {
            currentLerp += Time.deltaTime * GetCurrentSpeedReturnStart();
            transform.position = Move_Behavior1.Bezier(currentLerp, startPoint, intermediaryPoint, endPoint);

            // endAnimLaunched makes the end-animation request fire once per return, at the halfway
            // lerp.
            if (currentLerp >= 0.5f && !endAnimLaunched) {
                LaunchAndAnimMove();
            }

        }
        else {
            OnReachStartPos();
        }
    }

    private float GetCurrentSpeedReturnStart() {

        return this.stateSpeed * currentSpeedReturnStart;
    }

    protected void LaunchAndAnimMove() {
        endAnimLaunched = true;
        // endAnim comes from InitAnimationsState: the -end clip, or the start clip when no -end
        // clip exists.
        this.OnAskToReset(endAnim);
    } 

}
