/*
 * Slides a loot entity from one point to another over successive state updates and can switch it
 * into a dead, non-colliding state; the slide runs as a delegate that UpdateState calls after the
 * base update and that clears itself at the end.
 */
using UnityEngine;

public class Loot : SpineEntity
{
    OnUpdateStateEvent OnUpdateLerp;

    Vector3 originPosition;

    Vector3 targetPosition;

    float currentLerp = 0f;

    float speed = 1f;

    public override void UpdateState(Abstract_Behavior currentStateBehavior)
    {
        base.UpdateState(currentStateBehavior);
        if (OnUpdateLerp != null)
        {
            OnUpdateLerp();
        }
    }

    /// <summary>
    /// The step per update is 0.02 times the distance, so a distance of 5 advances 0.1 per update
    /// and ends after about ten. A zero distance starts nothing.
    /// </summary>
    public void SetOnUpdateLerp(Vector3 origin, Vector3 target)
    {
        originPosition = origin;
        targetPosition = target;

        float magn = (Vector3.Distance(origin, targetPosition));
        if (magn != 0)
        {
            currentLerp = 0f;
            speed = 0.02f * magn;
            OnUpdateLerp = UpdateLerp;
        }
    }

    /// <summary>
    /// Vector3.Lerp clamps its factor to 1, so the last step lands on the target before the
    /// delegate clears.
    /// </summary>
    private void UpdateLerp()
    {
        if (currentLerp <= 1f)
        {
            currentLerp += speed;
            transform.position = Vector3.Lerp(originPosition, targetPosition, currentLerp);
        }
        else
        {
            OnUpdateLerp = null;
        }
    }

    public void SetLootDie()
    {
        gameObject.SetActive(true);
        Animator anim = gameObject.GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = false;
        }
        Collider2D[] colliders2D;
        colliders2D = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (var item in colliders2D)
        {
            item.enabled = false;
        }
        SpineEntity spineEntity = gameObject.GetComponent<SpineEntity>();
        if (spineEntity != null)
        {
            spineEntity.SetCurrentState(SpineEntity.STATE.DIE, null, 1f);
        }
    }
}
