/*
 * Plays a one-shot power-up blast. InitBlast picks the Spine skin and arms the per-frame delegate.
 * The first Update plays the sound for the blast type, and the second starts the closing
 * animation, whose end destroys the object. Until then, each enemy collider it touches is reported
 * once through OnUpdateState, as either a kill request or a status effect depending on the type.
 */
using Spine;
using System.Collections.Generic;
using UnityEngine;

public class Blast : MonoBehaviour
{
    public const int NBR_BLAST_HURT = 2;

    private TypeBlast typeBlast = TypeBlast.Normal;

    /// <summary>
    /// Set by the first UpdateBlast call, so the sound plays on one frame and DestroyBlast runs on
    /// the next.
    /// </summary>
    private bool waitOneUpdate = false;

    public Blast(){ }

    public OnUpdatePlayerStateEvent OnUpdateState;

    /// <summary>
    /// Stays null until InitBlast, so Update does nothing on a blast that was never initialised;
    /// DestroyBlast clears it so the closing sequence starts once.
    /// </summary>
    private OnUpdateStateEvent OnUpdate;

    public GameObject chicken;

    private AudioSourceContainer audioSourceContainer;

    private int nbrHurt = NBR_BLAST_HURT;

    /// <summary>
    /// Tracks colliders rather than enemies, so an enemy with several colliders can be reported
    /// once per collider.
    /// </summary>
    private List<GameObject> alreadyProcessed = new List<GameObject>();

    public void InitBlast(TypeBlast typeBlast, int nbrHurt = NBR_BLAST_HURT)
    {
        this.typeBlast = typeBlast;
        OnUpdate = UpdateBlast;

        this.nbrHurt = nbrHurt;

        //Forcing blast skin animation
        Spine.Unity.SkeletonAnimation skeleton = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);
        // The skin name is the enum name, so each TypeBlast value needs a skin of that exact name
        // in the skeleton.
        skeleton.skeleton.SetSkin(typeBlast.ToString());
        audioSourceContainer = GetComponent<AudioSourceContainer>();
    }

    private void Update()
    {
        // UPDATE REAL
        if (OnUpdate != null)
            OnUpdate();
    }

    private void UpdateBlast()
    {
        if (!waitOneUpdate)
        {
            string sound = "PwUP_blast_normal";
            switch (typeBlast)
            {
                case TypeBlast.Chicken:
                    sound = "PwUP_blast_chicken";
                    break;
                case TypeBlast.Poison:
                    sound = "PwUP_blast_poison";
                    break;
                case TypeBlast.SlowDown:
                    sound = "PwUP_blast_freeze";
                    break;
                case TypeBlast.Stun:
                    sound = "PwUP_blast_stun";
                    break;
            }
            // Types with no case here, Normal and NONE included, keep the normal sound.
            audioSourceContainer.PlayAudioSource(sound, true, 1f, false);
            waitOneUpdate = true;
        }
        else
            DestroyBlast();
    }

    private void DestroyBlast()
    {
        OnUpdate = null;

        Spine.Unity.SkeletonAnimation skeleton = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        skeleton.state.SetAnimation(0, "start", false);

        // The End handler destroys the object once the non-looping start animation finishes.
        skeleton.state.End += EndDieAnimation; ;
    }

    private void EndDieAnimation(Spine.AnimationState state, int trackIndex)
    {
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            Enemy enemy = collision.GetComponentInParent<Enemy>();

            if (enemy != null && !alreadyProcessed.Contains(collision.gameObject))
            {
                alreadyProcessed.Add(collision.gameObject);

                if (OnUpdateState != null)
                {
                    switch (typeBlast)
                    {
                        case TypeBlast.Normal:
                            OnUpdateState(CmdPlayer.KillEnnemy, new object[] { collision.gameObject, nbrHurt, false });
                            break;
                        case TypeBlast.NONE:
                            break;
                        default:
                            // Effect blasts act only on colliders whose object name contains
                            // BodyCollider; other enemy colliders were already added to
                            // alreadyProcessed above, so they stay ignored for this blast.
                            if (collision.gameObject.name.Contains("BodyCollider"))
                                OnUpdateState(CmdPlayer.ApplyEffectOnEnemy, new object[] { typeBlast, enemy });
                            break;
                    }
                }
            }
        }
    }
}
