/*
 * Binds a MonoBehaviour to a Spine SkeletonAnimation found under the SpineContainer and SpineGo
 * children and can attach physics colliders that follow skeleton bones. InitView must run before
 * SetAnimationState, which uses the cached SkeletonAnimation. Depending on its flags, InitView
 * also adds body and attack colliders on the Enemy and EnemyAttack layers.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine;
using Spine.Unity;
using UnityEngine.Rendering;

public abstract class AbstractSpineController : MonoBehaviour
{
    public delegate void OnProcessAnimationStateEvent();

    private GameObject spineContainer;
    private GameObject spineGo;

    private SkeletonAnimation skeletonAnimation;
    private Skeleton skeletonSpine;

    public bool isSpineBodyCollider;
    public bool isSpineAttackCollider;
    public bool isSpineProtectCollider;

    private Spine.AnimationState currentRandState;
    private OnProcessAnimationStateEvent OnUpdateRandState;
    public void Start()
    {
    }
	
	public void Update()
	{
        
    }

    public void InitView()
    {
        // set container
        spineContainer = HelperGO.GetGOByNameRecursivlyFromParent("SpineContainer", gameObject);
        // Each lookup is nested, so a missing container, SpineGo or SkeletonAnimation leaves the
        // later fields null and adds no colliders.
        if (spineContainer != null)
        {
            //set spine
            spineGo = HelperGO.GetGOByNameRecursivlyFromParent("SpineGo", spineContainer);
            if (spineGo != null)
            {
                skeletonAnimation = spineGo.GetComponent<SkeletonAnimation>();
                if (skeletonAnimation != null)
                {
                    this.skeletonSpine = skeletonAnimation.skeleton;
                    if (isSpineBodyCollider)
                    {
                        AttachColliderFromBoneName("BodyCollider", "Enemy");
                    }

                    if (isSpineAttackCollider)
                    {
                        AttachColliderFromBoneName("AttackCollider", "EnemyAttack");
                    }
                }
            }
        }
    }

    public void RandAnimation()
    {
       
    }
   

    public void SetAnimationState(string nameAnimation, bool isLoop, float timeScale = 1f, bool forceSetUpPose = false)
    {
        // Skips the call when the same animation is already set. Loop and timeScale only change
        // together with the name, and a playing animation is not restarted.
        if (nameAnimation != skeletonAnimation.AnimationName)
        {
            skeletonAnimation.loop = isLoop;
            skeletonAnimation.AnimationName = nameAnimation;
            skeletonAnimation.timeScale = timeScale;
            if (forceSetUpPose)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }
        }
    }


    private void AttachColliderFromBoneName(string boneName, string physicsLayerName, string skinName = "default")
    {
        // The bone name is also used as the slot and attachment name of the bounding box in the
        // given skin.
        PolygonCollider2D poly = SkeletonUtility.AddBoundingBox(skeletonSpine, skinName, boneName, boneName, spineGo.transform, true);
        GameObject slotColliderGameObject = poly.gameObject;

        slotColliderGameObject.layer = LayerMask.NameToLayer(physicsLayerName);
        BoundingBoxFollower boundingBoxFollower = slotColliderGameObject.AddComponent<BoundingBoxFollower>();
        boundingBoxFollower.slotName = boneName;

        // BoneFollower moves the collider with the bone. Calling LateUpdate once places it now
        // instead of at the end of the frame.
        BoneFollower boneFollower = slotColliderGameObject.AddComponent<BoneFollower>();
        boneFollower.boneName = boneName;
        boneFollower.SkeletonRenderer = boundingBoxFollower.skeletonRenderer;
        boneFollower.valid = true;
        boneFollower.LateUpdate();
    }
}
