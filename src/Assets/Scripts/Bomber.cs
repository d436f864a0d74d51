/*
 * Drives a dropped bomb from placement to blast. InitBomber picks the behaviour from the
 * TypeBomber value. Timed types count down in UpdateDestroy, the contact type reacts to
 * collisions, and any trigger contact blasts at once. LaunchBlast runs at most once: it freezes
 * the body, asks PlayerPowerUp.CreateBlast to spawn the blast with the stored type, size and
 * player callback, then plays "die", whose end destroys the object. InitBomber has to run before
 * the first sound plays, since Update and UpdateDestroy use the audio container it fetches.
 */
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Comportement de la bombe, en fonction du type de bombe.
/// </summary>
public class Bomber : MonoBehaviour {

    /// <summary>
    /// Handed to PlayerPowerUp.CreateBlast together with OnUpdateState, so the spawned blast uses
    /// the same player callback.
    /// </summary>
    public GameObject prefabBlast;
    public OnUpdatePlayerStateEvent OnUpdateState;

    /// <summary>
    /// Seconds counted by UpdateDestroy before the blast; currentTimeBeforeDisappear adds
    /// Time.deltaTime from zero up to this value.
    /// </summary>
    private float TimeBeforeDisappear = 2f;
    private float currentTimeBeforeDisappear;

    /// <summary>
    /// Per-frame handler, set to UpdateDestroy only for the timed types and cleared by LaunchBlast;
    /// null means nothing is counting down.
    /// </summary>
    private OnUpdateStateEvent OnUpdate;
    private TypeBomber typeBomber;
    private TypeBlast typeBlast = TypeBlast.Normal;
    private AudioSourceContainer audioSourceContainer;

    /// <summary>
    /// Set for the non-timed types so the bomber sound plays once on the next Update rather than
    /// inside InitBomber.
    /// </summary>
    private bool haveToLaunchSound;
    /// <summary>
    /// Keeps a single blast when the timer, a collision and a trigger arrive together.
    /// </summary>
    private bool blastCreated = false;

    private float sizeBlast = 2f;

    public void InitBomber(TypeBomber typeBomber, TypeBlast typeBlast, float sizeBlast)
    {
        this.typeBomber = typeBomber;
        this.typeBlast = typeBlast;
        audioSourceContainer = GetComponent<AudioSourceContainer>();
        var stateName = "idle";
        // Timed types loop "dying" after "appear"; the others loop "idle".
        if (typeBomber == TypeBomber.OnPlace || typeBomber == TypeBomber.FallAndBlastWhenTimeUp)
        {
            OnUpdate = UpdateDestroy;
            stateName = "dying";

            // Zero gravity keeps an OnPlace bomb where it was dropped, while
            // FallAndBlastWhenTimeUp keeps falling until its timer ends.
            if (typeBomber == TypeBomber.OnPlace)
            {
                var rb = GetComponent<Rigidbody2D>();
                rb.gravityScale = 0;
            }
        }
        else
        {
            haveToLaunchSound = true;
        }

        var animation = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // The skin name is the TypeBlast enum name, so the skeleton needs a skin named after each
        // value used.
        animation.skeleton.SetSkin(typeBlast.ToString());
        animation.state.SetAnimation(0, "appear", false);
        animation.state.AddAnimation(0, stateName, true, 0f);

        SetSizeBlast(sizeBlast);
    }

    public void SetSizeBlast(float sizeBlast)
    {
        this.sizeBlast = sizeBlast;
    }

    void Update()
    {
        if (OnUpdate != null)
        {
            OnUpdate();
        }
        if (haveToLaunchSound)
        {
            audioSourceContainer.PlayAudioSource("PwUP_bomber", true);
            haveToLaunchSound = false;
        }
    }

    void UpdateDestroy()
    {
        if (currentTimeBeforeDisappear < TimeBeforeDisappear)
        {
            // The counter is exactly zero only on the first call, so the timer sound starts once.
            if(currentTimeBeforeDisappear == 0)
            {
                audioSourceContainer.PlayAudioSource("PwUP_bomb_timer", true);
            }
            currentTimeBeforeDisappear += Time.deltaTime;
        }
        else
        {
            LaunchBlast();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the contact type blasts on collisions; the others wait for their timer or a
        // trigger.
        if (typeBomber == TypeBomber.FallAndBlastWhenContact)
        {
            LaunchBlast();
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        LaunchBlast();
    }

    /// <summary>
    /// Lance la bombe
    /// </summary>
    void LaunchBlast()
    {
        if (!blastCreated)
        {
            blastCreated = true;

            // Colliders are disabled and the body stopped so the bomb neither moves nor triggers
            // again while "die" plays.
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                c.enabled = false;
            }
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            rb.gravityScale = 0f;
            rb.velocity = Vector2.zero;
            SkeletonAnimation animation;
            Transform finalParent = transform.parent;
            // The bomb's own parent is passed, not the bomb, together with its position, the
            // stored type and size, and the player callback.
            PlayerPowerUp.CreateBlast(typeBlast, prefabBlast, transform.position, sizeBlast, OnUpdateState,2,finalParent);
            OnUpdate = null;
            animation = gameObject.GetComponentInChildren<SkeletonAnimation>();
            animation.state.SetAnimation(0, "die", false);
            animation.state.End += EndDieAnimation;
        }
    }

    void EndDieAnimation(Spine.AnimationState state, int trackIndex)
    {
        // The End handler fires for finished entries on the track; only the end of "die" destroys
        // the object.
        if (state.GetCurrent(trackIndex).animation.name == "die")
        {
            Destroy(gameObject);
        }
    }

    public void ApplyForce(bool facingRight)
    {

    }
}
