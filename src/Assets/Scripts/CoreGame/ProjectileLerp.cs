/*
 * Moves a projectile toward a target in one of two modes chosen by Initialize. The first follows a
 * curved path, built with Move_Behavior1.Bezier, from the spawn point to the target's position at
 * launch, through a control point raised by addUp. The second homes on a followed GameObject every
 * frame. Reaching the end of the path, losing the target, or a trigger contact that
 * Projectile.ProcessDetect accepts calls LaunchDestroy, which plays the Spine "die" animation
 * before destroying the object.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class ProjectileLerp : MonoBehaviour
{
    public float speed = 1.0f;
    public float addUp = 0.5f;
    public float minSpeed = 0.01f;
    public float maxSpeed = 5.0f;

    private OnUpdateStateEvent OnUpdate;

    private bool isDestroy = false;

    private float globalSpeed = 1.0f;
    private Vector2 startPoint;
    private Vector2 intermediaryPoint;
    private Vector2 endPoint;
    protected float currentLerp = 0.0f;

    public bool isOrientedViewPro = false;

    private GameObject targetedGo;

    public bool isLoopIdle = true;

    public void SetGlobalSpeed(float stateSpeed)
    {
        globalSpeed = stateSpeed;
    }

    public void Initialize(GameObject targetPos, bool isFollow = false)
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 0.0f;

        Collider2D coll = GetComponent<Collider2D>();

        if (coll)
        {
            coll.isTrigger = true;
        }

        if (isFollow)
        {
            SetFollowPosTrajectory(targetPos);
            OnUpdate = UpdateTargetedTrajectory;
        }
        else
        {
            SetPosTrajectory(targetPos.transform.position);
            OnUpdate = UpdateTrajectory;
        }
        Projectile.SetSpineInitState(gameObject, false, isLoopIdle);
		SetGlobalSpeed(globalSpeed);
		// Must run after the path points are set, because it divides speed by their distance.
		CalculateSpeed();
        currentLerp = 0.0f;
    }

    /// <summary>
    /// Turns speed into a rate for the curve parameter. Speed 1 over a distance of 4 gives 0.25 per
    /// second, so the path takes 4 seconds at globalSpeed 1. In follow mode both points are still
    /// zero here, so speed is left unchanged.
    /// </summary>
    private void CalculateSpeed()
	{
		float sum = Vector2.Distance(startPoint, endPoint);

		if (sum != 0.0f)
		{
			speed = speed / sum;
		}
	}

	private void SetFollowPosTrajectory(GameObject targetPos)
    {
        targetedGo = targetPos;
    }

    /// <summary>
    /// The control point is the midpoint raised by addUp: start (0, 0), end (4, 2) and addUp 0.5
    /// give (2, 1.5).
    /// </summary>
    private void SetPosTrajectory(Vector3 targetPos)
    {
        startPoint = (Vector2)transform.position;
        endPoint = (Vector2)targetPos;
        intermediaryPoint.x = startPoint.x;
        intermediaryPoint.y = startPoint.y;
        intermediaryPoint.x += (endPoint.x - startPoint.x) / 2;
        intermediaryPoint.y += (endPoint.y - startPoint.y) / 2;
        intermediaryPoint.y += addUp;
    }

    /// <summary>
    /// Flips the sign of the x scale so the projectile faces the target, then takes fresh start and
    /// end points each frame.
    /// </summary>
    private void UpdatePosTrajectory()
	{
		int directionX = transform.position.x > targetedGo.transform.position.x ? -1 : 1;

		Vector3 oldScale = transform.localScale;
		oldScale.x = Mathf.Abs(oldScale.x) * directionX;
		transform.localScale = oldScale;

		startPoint = (Vector2)transform.position;
		endPoint = (Vector2)targetedGo.transform.position;
	}

    void Update()
    {
        if (isDestroy) 
        {
            LaunchDestroy();
        }

        if (OnUpdate != null)
        {
            OnUpdate();
        }
    }

    float GetCurrentSpeed()
    {
        return globalSpeed * speed;
    }

    /// <summary>
    /// The homing step is per frame and not scaled by deltaTime, so it is forced to zero while the
    /// game is paused.
    /// </summary>
    float GetCurrentSpeedTarget()
    {
        float target = GetCurrentSpeed();

        if (Time.deltaTime == 0)
        {
            target = 0;
        }

        return target;
    }

    void UpdateTargetedTrajectory()
    {
        // currentLerp never grows in this mode, so homing ends only when the target is gone or a
        // contact destroys the projectile.
        if (currentLerp <= 1 && targetedGo != null)
        {
            UpdatePosTrajectory();

            Vector2 direction = (endPoint - startPoint);
            direction.Normalize();
            direction = direction * GetCurrentSpeedTarget();
            
            Vector3 newPos = transform.position;
            newPos.x += direction.x;
            newPos.y += direction.y;

            transform.position = newPos;
        }
        else
		{
            LaunchDestroy();
        }
    }

	void UpdateTrajectory()
    {
        // The last step can push currentLerp slightly past 1, and destruction follows on the next
        // frame.
        if (currentLerp <= 1)
        {
            float target = GetCurrentSpeed();
            currentLerp += Time.deltaTime * target;
            transform.position = Move_Behavior1.Bezier(currentLerp, startPoint, intermediaryPoint, endPoint);
        }
        else
		{
            LaunchDestroy();
        }
    }

    public void LaunchDestroy()
    {
        OnUpdate = null;
        Projectile.DisablePhysics(this.gameObject);

        var skeletonAnim = this.gameObject.GetComponentInChildren<SkeletonAnimation>(true);
        if (skeletonAnim != null)
        {
            skeletonAnim.state.SetAnimation(0, "die", false);
            skeletonAnim.state.End += EndDestroy;
        }
        else DestroyObject();
    }

    void EndDestroy(Spine.AnimationState state, int trackIndex)
    {
        if (state.GetCurrent(trackIndex).animation.name == "die")
            DestroyObject();
    }

    void DestroyObject()
	{
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (Projectile.ProcessDetect(collision))
        {
            LaunchDestroy();
        }
    }

    /// <summary>
    /// Editor-only markers for the start, control and end points of the path.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(startPoint, 0.1f);

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(intermediaryPoint, 0.1f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(endPoint, 0.1f);
    }
}
