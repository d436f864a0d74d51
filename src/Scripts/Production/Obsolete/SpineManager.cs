/*
 * Wraps a Spine SkeletonAnimation found under a child named "SpineGo" for one animated entity.
 * InitView locates the component, builds PolygonCollider2D objects that follow the body, attack
 * and protect bounding-box slots, and caches the skeleton's skin and animation names. Playback
 * goes through the SetAnimationState overloads on track 0, SetRandAnimation on track 1 and
 * parallel tracks above 1. Caller callbacks are kept in delegate fields and raised from
 * AnimationState End, Complete and Event handlers, filtered by the track being waited on. The
 * owner must call UpdateSpineView every frame, since that is what advances the manual reverse
 * playback.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using Spine.Unity.Modules;
using System;
using Event = Spine.Event;
using AnimationState = Spine.AnimationState;


/// <summary>
/// Most instance methods dereference skeletonAnimation or skeletonSpine without a check, so
/// InitView must have found the SpineGo child and its SkeletonAnimation before they are called. The
/// static helpers at the end need no instance and work on any GameObject.
/// </summary>
public class SpineManager : MonoBehaviour {

    /// <summary>
    /// SetParalleleAnimation refuses this track and track 1, so only SetAnimationState,
    /// AddParallelAnimation and AddAnimationState can place animations here.
    /// </summary>
    public const int GLOBAL_STATE_TRACK = 0; //0/1 sera l'animation de base. S'il y a des animations qui doivent etre lu par la suite, c'est forc?ment sur 1
    /// <summary>
    /// Only SetRandAnimation and ClearRand put animations on this track, and OnStateAnimationEnd
    /// reacts only to ends on it.
    /// </summary>
    public const int RAND_STATE_TRACK = 1; //1 sera l'animation unique li?e au d?lais rand
    public const int SECONDARY_PARALLEL_STATE_TRACK = 5;


    /// <summary>
    /// These names are matched as substrings of slot names, so a slot called "BodyCollider2" also
    /// gets a collider. Only the slot whose name matches exactly is stored in the collider fields.
    /// </summary>
    public const string BODY_COLLIDER_NAME = "BodyCollider";
    public const string ATTACK_COLLIDER_NAME = "AttackCollider";
    public const string PROTECT_COLLIDER_NAME = "ProtectCollider";
    public const string DETECT_COLLIDER_NAME = "DetectCollider";
    public const string POWERJUMP_BONE_NAME = "PowerJump";
    public const string PROJECTILE_BONE_NAME = "Projectile";

    //nom des event existant dans la liste event spine //IMPORTANT ne pas toucher
    public const string POWERJUMP_EVENT_DISABLE_NAME = "DisablePowerJump";
    public const string POWERJUMP_EVENT_ENABLE_NAME = "EnablePowerJump";
    /// <summary>
    /// StartBehavior, Attack and CreateFoo are the only event names ProcessEventData dispatches.
    /// Any other event is ignored there.
    /// </summary>
    public const string START_BEHAVIOR_EVENT = "StartBehavior";
    public const string ATTACK_EVENT = "Attack";
    public const string END_SHAKE_EVENT = "EndShake";
    public const string CREATE_FOO_EVENT = "CreateFoo";

    /// <summary>
    /// Instantiated by AddChildSkeletonFromBoneName. While this is null, that method creates
    /// nothing.
    /// </summary>
    public GameObject powerJumpPrefab;

    protected GameObject spineContainer;
    protected GameObject spineGo;
    protected SkeletonAnimation skeletonAnimation;
    protected Skeleton skeletonSpine;

    /// <summary>
    /// Each follower/follower/GameObject triplet is filled by AttachColliderFromBoneName through
    /// ref parameters. A triplet stays null when the skeleton has no slot with exactly that name.
    /// </summary>
    private BoundingBoxFollower boudingBoxFollowBodyCollider;
    private BoneFollower boneFollowerBodyCollider;
    private GameObject goBodyCollider;

    private BoundingBoxFollower boudingBoxFollowAttackCollider;
    private BoneFollower boneFollowerAttackCollider;
    private GameObject goAttackCollider;

    private BoundingBoxFollower boudingBoxFollowProtectCollider;
    private BoneFollower boneFollowerProtectCollider;
    private GameObject goProtectCollider;

    private BoneFollower boneFollowerPowerJumpCollider;

    /// <summary>
    /// When set, SetAnimationState subscribes OnEnablePowerJumpEvent, and
    /// UpdateGlobalReverseAnimation checks whether this holder is active.
    /// </summary>
    private GameObject goPowerJumpParent;
    private GameObject goPowerJump;

    /// <summary>
    /// Per-frame hooks run by UpdateSpineView. Assigning null to one stops it.
    /// </summary>
    private OnProcessAnimationStateEvent OnUpdateStateGlobalAnimation;
    private OnProcessAnimationStateEvent OnEndCurrentAnimationState;
    /// <summary>
    /// Records the track the pending End callback belongs to, so ends on other tracks do not raise
    /// it. currentTrackWaitCompleted plays the same role for Complete.
    /// </summary>
    private int currentTrackWaitEnded;
    private OnProcessAnimationStateEvent OnCompleteCurrentAnimationState;
    private int currentTrackWaitCompleted;
    private OnProcessAnimationStateEvent OnUpdateSkin;
    private OnEndRandAnimationEvent OnEndRandAnimation;
    /// <summary>
    /// Raised by ProcessEventData with the event, with a position and rotation, or with no
    /// arguments, depending on the event name.
    /// </summary>
    private OnStateEvent OnProcessCurrentAnimationState;

    /// <summary>
    /// Counts down from the reverse animation's duration. UpdateGlobalReverseAnimation applies the
    /// animation at each value until it drops below zero.
    /// </summary>
    private float animationReverseTime;
    private Spine.Animation animationReverse;
    private OnProcessAnimationStateEvent OnUpdateStateReverseAnimation;
    private OnProcessAnimationStateEvent OnEndReverseAnimation;
    /// <summary>
    /// Buffer that Animation.Apply fills during reverse playback. It is created in InitView.
    /// </summary>
    private ExposedList<Event> eventsReverseAnim;
    /// <summary>
    /// Filled once in InitView from the skeleton data. TestIfAttackAnimExist and the SetNewSkin
    /// overloads search listAnims, and GetListSkins feeds SetNewSkin(SkinType), so these need
    /// InitView to have run.
    /// </summary>
    protected List<string> listSkin;
    protected List<string> listAnims;

    /// <summary>
    /// Starts as NONE and is set only by SetNewSkin(SkinType). While it is ATTACK, the list
    /// overload of SetAnimationState swaps each name for its attack variant.
    /// </summary>
    private SkinType currentSkinType;//Skin actif

    /// <summary>
    /// Maps an event name to the follower object created for it by AddChildFollowerFromBoneName.
    /// ProcessEventData reads the entry for "Attack" to get a spawn position and rotation.
    /// </summary>
    private Dictionary<string, GameObject> dicoFollowerByEvent;

    public delegate void OnProcessAnimationStateEvent();

    public delegate void OnEndRandAnimationEvent();

    public enum SkinType { NONE, ATTACK }

    public enum TRACK_LAYER { TRACK_LAYER_6 = 6 }

    /// <summary>
    /// Read once in InitView. True builds a polygon collider for each attack slot; false spawns
    /// SkeletonUtility bones for them instead.
    /// </summary>
    public bool isAutoCollider_Attack = true;
    /// <summary>
    /// Applied to the skeleton once in InitView. Changing it later has no effect unless InitView
    /// runs again on a fresh instance.
    /// </summary>
    public Color colorSkeleton = Color.white;

    public GameObject GetBodyColliderGo()
    {
        return goBodyCollider;
    }

    public void SetIDSortingLayer(int id)
    {
        // Only the first MeshRenderer found on or under the skeleton object is changed.
        MeshRenderer meshRenderer = skeletonAnimation.GetComponentInChildren<MeshRenderer>();
        meshRenderer.sortingLayerID= id;
    }

    public int GetIDSortingLayer()
    {
        MeshRenderer meshRenderer = skeletonAnimation.GetComponentInChildren<MeshRenderer>();
        return meshRenderer.sortingLayerID;
    }

    public void SetAlpha(float alpha)
    {
        if (skeletonSpine != null)
        {
            skeletonSpine.A = alpha;
        }
    }

    /// <summary>
    /// Adds the offset to every MeshRenderer under this object, inactive ones included, rather than
    /// setting the order. Returns the highest resulting order, never less than the offset. Example:
    /// offset 5 with orders 0 and 2 gives 5 and 7 and returns 7. Calling it twice adds the offset
    /// twice.
    /// </summary>
    public int SetOrderLayer(int orderLayerIndex)
    {
        int value = orderLayerIndex;
        MeshRenderer[] meshRendererChilds = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer meshRenderer in meshRendererChilds)
        {
            meshRenderer.sortingOrder += orderLayerIndex;
            if (value < meshRenderer.sortingOrder)
            {
                value = meshRenderer.sortingOrder;
            }
        }
        return value;
    }

    public int GetOrderLayer()
    {
        MeshRenderer meshRenderer = skeletonAnimation.GetComponentInChildren<MeshRenderer>();
        return meshRenderer.sortingOrder;
    }

    public void SetPowerJumpOrderLayer(int orderLayerIndex)
    {
        if (goPowerJump != null)
        {
            MeshRenderer meshRenderer = goPowerJump.GetComponentInChildren<MeshRenderer>();
            meshRenderer.sortingOrder = orderLayerIndex;
        }
    }


    public void SetUpPose()
    {
        skeletonAnimation.skeleton.SetToSetupPose();
    }

    public void Start()
    {
    }
    /// <summary>
    /// Runs only while spineGo is still unset, so a second call does nothing. If no SpineGo child
    /// or no SkeletonAnimation is found, the skeleton, the collider fields and the cached lists
    /// stay null.
    /// </summary>
    public virtual void InitView()
    {
        if (spineGo == null)
        {
            spineGo = HelperGO.GetGOByNameRecursivlyFromParent("SpineGo", gameObject, false);
            if (spineGo != null)
            {
                skeletonAnimation = spineGo.GetComponent<SkeletonAnimation>();
                if (skeletonAnimation != null)
                {

                    skeletonSpine = skeletonAnimation.skeleton;
                    // The body and protect colliders go on the "Enemy" physics layer and the
                    // attack colliders on "EnemyAttack". Each slot is first looked up in the
                    // "default" skin.
                    AttachColliderFromBoneName(BODY_COLLIDER_NAME, "Enemy", ref boudingBoxFollowBodyCollider, ref boneFollowerBodyCollider, ref goBodyCollider, "default");
                    if (isAutoCollider_Attack)
                    {
                        AttachColliderFromBoneName(ATTACK_COLLIDER_NAME, "EnemyAttack", ref boudingBoxFollowAttackCollider, ref boneFollowerAttackCollider, ref goAttackCollider, "default");
                    }
                    else
                    {
                        AddSkeletonUtilityBone(ATTACK_COLLIDER_NAME, "EnemyAttack");
                    }
                    AttachColliderFromBoneName(PROTECT_COLLIDER_NAME, "Enemy", ref boudingBoxFollowProtectCollider, ref boneFollowerProtectCollider, ref goProtectCollider, "default");
                    // Tints the whole skeleton with the inspector colour before any animation
                    // runs.
                    skeletonSpine.SetColor(colorSkeleton);
                    //Base on animation of skeleton
                    listSkin = new List<string>();
                    // GetSkeletonData(true) is read separately for skins and for animations. The
                    // resulting name lists keep the order of the skeleton data.
                    foreach (Skin skin in skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Skins)
                    {
                        listSkin.Add(skin.Name);
                    }
                    //Base on animation of skeleton
                    listAnims = new List<string>();
                    foreach (Spine.Animation anim in skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations)
                    {
                        listAnims.Add(anim.Name);
                    }
                    // Clears every track so that nothing plays until SetAnimationState or another
                    // play method is called.
                    skeletonAnimation.state.ClearTracks();
                    eventsReverseAnim = new ExposedList<Event>();
                }
            }
        }
    }

    /// <summary>
    /// Multiplies the current timeScale rather than replacing it. The exceptions are 1, which
    /// resets it to exactly 1, and 0, which sets 0.01 instead of stopping. Example: from timeScale
    /// 1, SetSpeed(2) twice gives 4, and SetSpeed(1) then returns it to 1.
    /// </summary>
    public void SetSpeed(float speed)
    {
        if (skeletonAnimation != null)
        {
            if (speed != 1)
            {
                if (speed != 0)
                {
                    skeletonAnimation.timeScale *= speed;
                }
                else
                {
                    skeletonAnimation.timeScale = 0.01f;
                }
            }
            else
            {
                skeletonAnimation.timeScale =  1;
            }
        }
        else
        {
            Debug.LogError("[SetSpeed] skeletonAnimation empty");
        }
    }

    //get animation
    public List<string> GetListAnimations()
    {
        return listAnims;
    }

    public Spine.Animation GetAnimation(string name)
    {
        // Searches the skeleton data by exact name and returns null when nothing matches.
        return skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations.Find(anim => anim.Name == name);
    }

    //get skin
    public List<string> GetListSkins()
    {
        return listSkin;
    }

    public Spine.Skin GetSkin(string nameSkin)
    {
        // Exact name match. Returns null when the data has no skin list or no skin with that name.
        if(skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Skins!=null)
            return skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Skins.Find(skin => skin.Name == nameSkin);
        return null;
    }

    /// <summary>
    /// Enable mesh rendere de la flame du powerJump pour pouvoir le monter
    /// </summary>
    /// <param name="enable"></param>
    internal void EnablePowerJump(bool enable)
    {
        // Toggles the whole holder object created by AddChildSkeletonFromBoneName. Does nothing
        // before that method has run.
        if (goPowerJumpParent != null)
        {
            goPowerJumpParent.SetActive(enable);
        }
    }



    /// <summary>
    /// Retourne le nom du skin actif
    /// </summary>
    /// <returns></returns>
    public string GetCurrentSkin()
    {
        // Returns the component's initialSkinName. The skeleton.SetSkin calls and skin assignments
        // in this class never change it, so it is the configured skin and not necessarily the one
        // shown.
        if (GetSkeletonAnimation() != null)
        {
            return GetSkeletonAnimation().initialSkinName;
        }
        return string.Empty;

    }

    /// <summary>
    /// Pour activer ou non le spine mais pas le collider demarche a suivre mettre le script sur le parent du sryp
    /// </summary>
    /// <param name="enable"></param>
    public void EnableSpineGo(bool enable)
    {
        // Disabling spineGo hides the skeleton. The colliders built by AttachColliderFromBoneName
        // are also parented under spineGo.
        if (spineGo != null)
        {
            spineGo.SetActive(enable);
        }
        else
        {
            Debug.LogError("SpineGo Empty ", gameObject);
        }
    }

    /// <summary>
    /// Attache un GameObject pour chaque Bounf a un bone de collider de type Attack par exemple
    /// </summary>
    /// <param name="boneName"></param>
    /// <param name="physicsLayerName"></param>
    private void AddSkeletonUtilityBone(string boneName, string physicsLayerName)
    {
       // Takes every slot whose name contains boneName, not only exact matches.
       ExposedList<Slot> allSlotList = skeletonSpine.slots.FindAll(slot => slot.Data.name.Contains(boneName));

        // Reuses an existing SkeletonUtility and its bone root when present, and otherwise adds
        // them, so repeated calls share one root.
        SkeletonUtility skeletonUt = skeletonAnimation.gameObject.GetComponent<SkeletonUtility>();
        GameObject skeletonRoot = null;
        if (skeletonUt == null)
        {
            skeletonUt = skeletonAnimation.gameObject.AddComponent<SkeletonUtility>();
        }
        if (skeletonUt.boneRoot == null)
        {
            skeletonRoot = skeletonUt.SpawnRoot(SkeletonUtilityBone.Mode.Follow,true,true,true);
        }
        else
        {
            skeletonRoot = skeletonUt.boneRoot.gameObject;
        }
        foreach (Slot slot in allSlotList)
        {
            // Spawns one following bone per matching slot. Each gets the given physics layer and a
            // BoundingBoxFollower bound to that slot on skeletonAnimation.
            GameObject newBone = skeletonUt.SpawnBone(slot.Bone, skeletonRoot.transform, SkeletonUtilityBone.Mode.Follow, true, true,true);
            string nameSkin = GetCurrentSkin();
            newBone.layer = LayerMask.NameToLayer(physicsLayerName);
            BoundingBoxFollower boudingBoxFollow;
            boudingBoxFollow = newBone.AddComponent<BoundingBoxFollower>();
            boudingBoxFollow.skeletonRenderer = skeletonAnimation;
            boudingBoxFollow.slotName = slot.Data.name;
        }
    }


    /// <summary>
    /// Static form of the method above. It reads the skeleton from the component passed in, so it
    /// does not depend on InitView.
    /// </summary>
    public static void AddSkeletonUtilityBone(SkeletonAnimation skeletonAnimation, string boneName, string physicsLayerName)
    {
        ExposedList<Slot> allSlotList = skeletonAnimation.skeleton.slots.FindAll(slot => slot.Data.name.Contains(boneName));

        SkeletonUtility skeletonUt = skeletonAnimation.gameObject.GetComponent<SkeletonUtility>();
        GameObject skeletonRoot = null;
        if (skeletonUt == null)
        {
            skeletonUt = skeletonAnimation.gameObject.AddComponent<SkeletonUtility>();
        }

        if (skeletonUt.boneRoot == null)
        {
            skeletonRoot = skeletonUt.SpawnRoot(SkeletonUtilityBone.Mode.Follow, true, true, true);
        }
        else
        {
            skeletonRoot = skeletonUt.boneRoot.gameObject;
        }
        foreach (Slot slot in allSlotList)
        {
            GameObject newBone = skeletonUt.SpawnBone(slot.Bone, skeletonRoot.transform, SkeletonUtilityBone.Mode.Follow, true, true, true);
            newBone.layer = LayerMask.NameToLayer(physicsLayerName);
            BoundingBoxFollower boudingBoxFollow;
            boudingBoxFollow = newBone.AddComponent<BoundingBoxFollower>();
            boudingBoxFollow.skeletonRenderer = skeletonAnimation;
            boudingBoxFollow.slotName = slot.Data.name;
        }

    }


    /// <summary>
    /// Attache un GameObject pour chaque Bounf a un bone de collider de type Attack par exemple
    /// </summary>
    /// <param name="boneName"></param>
    /// <param name="physicsLayerName"></param>
    private void AttachColliderFromBoneName(string boneName, string physicsLayerName, ref BoundingBoxFollower boudingBoxFollowCollider, ref BoneFollower boneFollowerCollider, ref GameObject goCollider, string skinName = "default")
    {
        // Falls back to GetSkeletonAnimation when InitView has not cached the skeleton. The
        // colliders themselves are parented under spineGo, so spineGo must be set.
        if(skeletonSpine==null)
          skeletonSpine = GetSkeletonAnimation().skeleton;


        ExposedList<Slot> allSlotList = skeletonSpine.slots.FindAll(slot => slot.Data.name.Contains(boneName));
        int childCounter = 1;
        foreach (Slot slot in allSlotList)
        {
            skinName = "default";
            // The skinName argument is overwritten with "default" for every slot. When that skin
            // has no bounding box for the slot, the initial skin is tried next. Slots with neither
            // produce nothing.
            PolygonCollider2D polygonCollider = SkeletonUtility.AddBoundingBox(skeletonSpine, skinName, slot.Data.name, slot.Data.name, spineGo.transform, true);
            if (polygonCollider == null)
            {
                skinName = GetCurrentSkin();
                polygonCollider = SkeletonUtility.AddBoundingBox(skeletonSpine, skinName, slot.Data.name, slot.Data.name, spineGo.transform, true);
            }
            if (polygonCollider != null)
            {
                //Si le skin s'appelle default il faut aller chercher son vrai nom pour le polygone

                GameObject _goCollider = polygonCollider.gameObject;
                _goCollider.layer = LayerMask.NameToLayer(physicsLayerName);

                BoundingBoxFollower boudingBoxFollow;
                // Each collider gets a BoundingBoxFollower for the slot and a BoneFollower for the
                // slot's bone, both driven by skeletonAnimation.
                boudingBoxFollow = _goCollider.AddComponent<BoundingBoxFollower>();
                if (boudingBoxFollow.skeletonRenderer == null)
                {
                    boudingBoxFollow.skeletonRenderer = skeletonAnimation;
                    
                }

                boudingBoxFollow.slotName = slot.Data.name;

                BoneFollower boneFollower = _goCollider.AddComponent<BoneFollower>();
                boneFollower.boneName = slot.Bone.Data.name;
                boneFollower.SkeletonRenderer = boudingBoxFollow.skeletonRenderer;
                if (boneFollower.skeletonRenderer == null)
                {
                    boneFollower.skeletonRenderer = skeletonAnimation;
                }
                if (boneFollower.SkeletonRenderer != null)
                {
                    boneFollower.valid = true;

                    // LateUpdate is called once by hand so the collider snaps to its bone now
                    // instead of on the next frame.
                    boneFollower.LateUpdate();
                    // Colliders from every matching slot are kept, but only the slot whose name
                    // equals boneName exactly is written to the ref outputs and made a trigger.
                    if (slot.Data.name == boneName)
                    {
                        goCollider = _goCollider;
                        boudingBoxFollowCollider = boudingBoxFollow;
                        boneFollowerCollider = boneFollower;
                        childCounter++;
                        polygonCollider.isTrigger = true;
                    }
                }
            }
            else
            {
            }
        }
    }

    /// <summary>
    /// Creates a holder under spineGo that follows bone childName without rotation and puts an
    /// instance of powerJumpPrefab inside it. Does nothing when spineGo or powerJumpPrefab is
    /// missing. Calling it again creates another holder and overwrites the stored references.
    /// </summary>
    public void AddChildSkeletonFromBoneName(string childName)
    {
       
        //Create un powerJumpParent pour pouvoir melanger les power jump
        if (spineGo != null)
        {
            if (powerJumpPrefab != null)
            {
                goPowerJumpParent = new GameObject("[SubmeshRenderer]" + childName);
                goPowerJumpParent.AddComponent<MeshFilter>();
                goPowerJumpParent.AddComponent<MeshRenderer>();
                goPowerJumpParent.transform.SetParent(spineGo.transform, false);
                BoneFollower f = goPowerJumpParent.AddComponent<BoneFollower>();
                f.boneName = childName;
                f.followBoneRotation = false;
                f.SkeletonRenderer = skeletonAnimation;
                f.valid = true;
                // Called once by hand so the holder is placed on the bone before the prefab is
                // attached.
                f.LateUpdate();


                goPowerJump = (GameObject)Instantiate(powerJumpPrefab);
                goPowerJump.transform.SetParent(goPowerJumpParent.transform, false);
                PowerJump powerJump = goPowerJump.GetComponent<PowerJump>();
                // Receives this object's parent transform and world position.
                powerJump.SetContainer(transform.parent, transform.position);
                // Position and scale are reset after parenting. The instance keeps the prefab's y
                // scale, while x and z are forced to 1.
                goPowerJumpParent.transform.localPosition = Vector3.zero;
                goPowerJumpParent.transform.localScale = Vector3.one;
                goPowerJump.transform.localPosition = Vector3.zero;
                goPowerJump.transform.localScale = new Vector3(1, powerJumpPrefab.transform.localScale.y, 1);
            }
        }
    }

    /// <summary>
    /// Creates a holder under spineGo that follows bone childName without rotation and places an
    /// instance of the prefab in it, then returns the holder. Returns null when spineGo is unset.
    /// </summary>
    public GameObject AddChildSkeletonAnddFollow(string childName, GameObject prefabToIntantiate,bool addMeshRenderer=true)
    {
        if (spineGo != null)
        {
            GameObject childSubmesh = new GameObject("[SubmeshRenderer]" + childName);
            childSubmesh.AddComponent<MeshFilter>();
            childSubmesh.AddComponent<MeshRenderer>();
            SkeletonUtilitySubmeshRenderer submeshRenderer = null;
            if (addMeshRenderer)
            {
                // When addMeshRenderer is true, the holder also gets a
                // SkeletonUtilitySubmeshRenderer, which is pointed at spineGo's renderer, mesh and
                // material only after the prefab is placed.
                submeshRenderer = childSubmesh.AddComponent<SkeletonUtilitySubmeshRenderer>();
            }
            childSubmesh.transform.SetParent(spineGo.transform, false);
            BoneFollower boneFollowerCollider = childSubmesh.AddComponent<BoneFollower>();
            boneFollowerCollider.boneName = childName;
            boneFollowerCollider.followBoneRotation = false;
            // Uses the SkeletonRenderer on spineGo, which is the SkeletonAnimation itself since
            // SkeletonAnimation derives from SkeletonRenderer.
            boneFollowerCollider.SkeletonRenderer = spineGo.GetComponent<SkeletonRenderer>();
            boneFollowerCollider.valid = true;
            boneFollowerCollider.LateUpdate();


            GameObject go = (GameObject)Instantiate(prefabToIntantiate);
            go.transform.SetParent(childSubmesh.transform, false);

            childSubmesh.transform.localPosition = Vector3.zero;
            childSubmesh.transform.localScale = Vector3.one;

            go.transform.localPosition = Vector3.zero;
            // Same transform rule as for the power jump: x and z scale 1, y taken from the prefab.
            go.transform.localScale = new Vector3(1, prefabToIntantiate.transform.localScale.y, 1);

            if (addMeshRenderer)
            {
                submeshRenderer.SetMesh(spineGo.GetComponent<MeshRenderer>(), spineGo.GetComponent<MeshFilter>().mesh, spineGo.GetComponent<MeshRenderer>().material);
            }
            return childSubmesh;
        }
        return null;
    }

    public void SetProcessSoundEvent(AnimationState.EventDelegate soundPro)
    {
        // Each call adds another subscription, so passing the same delegate twice makes it run
        // twice per event.
        skeletonAnimation.state.Event += soundPro;
    }

    public bool IsSoundEntity()
    {
        if (skeletonAnimation != null)
        {
            // True when the skeleton data declares an event named "SoundEvent", whether or not any
            // animation fires it.
            EventData findSoundEvent = skeletonAnimation.skeleton.data.events.Find(e => e.name == "SoundEvent");
            return findSoundEvent != null;
        }
        return false;
    }

    public bool SetSoundEvent()
    {
        // Same check as IsSoundEntity but without the null guard, so it needs InitView to have
        // found the component.
        EventData findSoundEvent = skeletonAnimation.skeleton.data.events.Find(e => e.name == "SoundEvent");

        return findSoundEvent != null;
    }

    /// <summary>
    /// Creates a follower under spineGo and registers it under nameEvent. Bone following is added
    /// only when the skeleton has a bone named childName; otherwise the object stays at spineGo's
    /// origin.
    /// </summary>
    public GameObject AddChildFollowerFromBoneName(string childName, string nameEvent, bool addMeshRenderer = true)
    {
        if (dicoFollowerByEvent == null)
        {
            dicoFollowerByEvent = new Dictionary<string, GameObject>();
        }
        GameObject childSubmesh = new GameObject("[BoneFollower]" + childName);
        if (addMeshRenderer)
        {
            childSubmesh.AddComponent<MeshFilter>();
            childSubmesh.AddComponent<MeshRenderer>();
            SkeletonUtilitySubmeshRenderer submeshRenderer = childSubmesh.AddComponent<SkeletonUtilitySubmeshRenderer>();
            submeshRenderer.SetMesh(spineGo.GetComponent<MeshRenderer>(), spineGo.GetComponent<MeshFilter>().mesh, spineGo.GetComponent<MeshRenderer>().material);
        }
        childSubmesh.transform.SetParent(spineGo.transform, false);
        
        Bone findBone = skeletonSpine.FindBone(childName);
        if (findBone != null)
        {
            BoneFollower boneFollowerCollider = childSubmesh.AddComponent<BoneFollower>();
            boneFollowerCollider.boneName = childName;
            boneFollowerCollider.followBoneRotation = false;
            boneFollowerCollider.SkeletonRenderer = spineGo.GetComponent<SkeletonRenderer>();
            boneFollowerCollider.valid = true;
            boneFollowerCollider.LateUpdate();
        }
        else
        {
        }
        // A second registration for the same event keeps the first object in the map and logs a
        // warning, but the new object is still created and returned.
        if (!dicoFollowerByEvent.ContainsKey(nameEvent))
        {
            dicoFollowerByEvent.Add(nameEvent, childSubmesh);
        }
        else
        {
            Debug.LogWarning("Il y a déjà un follower pour cette event " + nameEvent);
        }

        return childSubmesh;
    }

    /// <summary>
    /// Returns the cached component, or searches "SpineContainer" and then "SpineGo" beneath this
    /// object. The search result is not cached, and null is returned when no container exists.
    /// </summary>
    public SkeletonAnimation GetSkeletonAnimation()
    {
        SkeletonAnimation al = skeletonAnimation;
        if (al == null)
        {
            GameObject spineContainer = HelperGO.GetGOByNameRecursivlyFromParent("SpineContainer", gameObject, false);

            if (spineContainer != null)
            {
                GameObject spineChild = HelperGO.GetGOByNameRecursivlyFromParent("SpineGo", spineContainer, false);

                al = spineChild.GetComponent<SkeletonAnimation>();
            }
        }
        return al;
    }

    /// <summary>
    /// Runs the skin hook, the global hook and the reverse hook, in that order, only once the
    /// skeleton is cached. Reverse playback advances only through these calls.
    /// </summary>
    public void UpdateSpineView(Abstract_Behavior currentAbstractBehavior)
    {
        if (skeletonAnimation != null)
        {
            if (OnUpdateSkin != null)
            {
                OnUpdateSkin();
            }
            if (OnUpdateStateGlobalAnimation != null)
            {
                OnUpdateStateGlobalAnimation();
            }
            if (OnUpdateStateReverseAnimation != null)
            {
                OnUpdateStateReverseAnimation();
            }
        }
    }

    private void UpdateGlobalStateAnimation()
    {
    }

    /// <summary>
    /// Plays animationReverse backwards by applying it from the previous time down to that time
    /// minus deltaTime and then recomputing world transforms. Example: duration 1.0 at 60 fps steps
    /// 1.0, about 0.983, about 0.967 and so on. The frame on which the time drops below zero
    /// applies nothing and ends playback.
    /// </summary>
    private void UpdateGlobalReverseAnimation()
    {
        float delta = Time.deltaTime;
        float lastTime = animationReverseTime;
        animationReverseTime -= delta;
        if (animationReverseTime >= 0)
        {
            animationReverse.Apply(skeletonSpine, lastTime, animationReverseTime, false, eventsReverseAnim);

            //Si les powerJump ne sont pas actif faut les desafficher
            if (goPowerJumpParent != null && !goPowerJumpParent.activeSelf)
            {
                // Collected events are cleared here only while the power-jump holder exists and is
                // inactive.
                if (eventsReverseAnim.Count > 0)
                {
                    eventsReverseAnim.Clear();
                }
            }
            skeletonSpine.UpdateWorldTransform();
        }
        else if (OnEndReverseAnimation != null)
        {
            // The hook is cleared before the callback runs. This removes any OnUpdateReverse
            // chained onto it, and a callback that starts another reverse animation can install a
            // fresh hook.
            OnUpdateStateReverseAnimation = null;
            OnEndReverseAnimation();
        }
        else
        {
            // Reached when the countdown ends with no end callback. The hook is then left in
            // place, so this logs on every later frame.
            Debug.LogError("error pas d'event OnEndReverseAnimation");
        }
    }

    public void SetOnEndAnimationRandEvent(OnEndRandAnimationEvent onEndRandAnimation)
    {
        // Replaces any earlier callback rather than adding to it.
        OnEndRandAnimation = onEndRandAnimation;
    }

    public IEnumerable<GameObject> GetAnimatedEntityChild()
    {
        // Holds the power-jump instance when one was created; otherwise the list is empty.
        List<GameObject> allGo = new List<GameObject>();
        if (goPowerJump != null)
        {
            allGo.Add(goPowerJump);
        }
        return allGo;
    }

    /// <summary>
    /// Subscribed by SetRandAnimation. When track 1 ends, it unsubscribes itself, clears the track
    /// so SetRandAnimation can start another animation, and raises OnEndRandAnimation. Ends on
    /// other tracks are ignored and the subscription stays.
    /// </summary>
    private void OnStateAnimationEnd(AnimationState state, int trackIndex)
    {
        if (trackIndex == RAND_STATE_TRACK)
        {
            skeletonAnimation.state.End -= OnStateAnimationEnd;
            skeletonAnimation.state.ClearTrack(RAND_STATE_TRACK);
            if (OnEndRandAnimation != null)
            {
                OnEndRandAnimation();
            }
        }
    }

    /// <summary>
    /// Raises the stored callback only for the track recorded in currentTrackWaitEnded. The handler
    /// stays subscribed, so the callback can fire again until SetAnimationState replaces or clears
    /// it.
    /// </summary>
    public void OnEndCurrentAnimation(AnimationState state, int trackIndex)
    {
        if (OnEndCurrentAnimationState != null/*Pour ne pas avoir deux appel des callbacks*/&& trackIndex == currentTrackWaitEnded)
        {
            OnEndCurrentAnimationState();
        }
    }

    /// <summary>
    /// Revient a l'etat careation setpose
    /// </summary>
    public void Reset()
    {
        // Resets bones and slots to the setup pose but leaves the tracks playing, so the next
        // update poses the skeleton again.
        if (skeletonAnimation != null)
        {
            skeletonAnimation.skeleton.SetToSetupPose();
        }
    }

    /// <summary>
    /// SetAnimation Global
    /// </summary>
    /// <param name="nameAnimation"></param>
    /// <param name="isLoop"></param>
    /// <param name="OnEndAnimationState"></param>
    /// <param name="OnProcessEventAnimation"></param>
    /// <param name="timeScale"></param>
    /// <param name="forceSetUpPose"></param>
    /// <param name="isReverseMode"></param>
    /// <param name="track">0 sera l'animation principale. Si on veut une mini animation qui sera traitee par la suite ex Attack on pourrat la mettre sur 1 </param>
    public void SetAnimationState(string nameAnimation, bool isLoop, OnProcessAnimationStateEvent OnEndAnimationState = null, OnStateEvent OnProcessEventAnimation = null,float timeScale =1, bool forceSetUpPose=false,bool isReverseMode=false, int track=GLOBAL_STATE_TRACK)
    {

        // Does nothing when the name equals skeletonAnimation.AnimationName, the track 0 animation
        // in Spine-Unity. Re-requesting the current animation therefore neither restarts it nor
        // replaces its callbacks, whatever track is passed.
        if (nameAnimation != skeletonAnimation.AnimationName)
        {
            // Cleared before SetAnimation, because replacing an entry raises End for it, which
            // would otherwise fire the previous caller's callback. With no new callback, the field
            // stays null.
            OnEndCurrentAnimationState = null;
            skeletonAnimation.state.SetAnimation(track, nameAnimation, isLoop);
            skeletonAnimation.state.TimeScale = timeScale;
            if (forceSetUpPose)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }
            //Pour pallier de ne pas rappeler l'event meme si fini on le passe a null si on ne recois pas de OnEndAnimationState
            if (OnEndAnimationState != null)
            {
                // Removing before adding keeps exactly one subscription of the handler however
                // many times this runs.
                skeletonAnimation.state.End -= OnEndCurrentAnimation;
                skeletonAnimation.state.End += OnEndCurrentAnimation;
                OnEndCurrentAnimationState += OnEndAnimationState;
                currentTrackWaitEnded = track;
            }
            if (OnProcessEventAnimation != null)
            {
                // The same remove-then-add keeps one ProcessEventData subscription, and nulling
                // first means only the new event callback is stored.
                skeletonAnimation.state.Event -= ProcessEventData; ;
                OnProcessCurrentAnimationState = null;
                skeletonAnimation.state.Event += ProcessEventData;
                OnProcessCurrentAnimationState += OnProcessEventAnimation;
            }
            if (goPowerJumpParent != null)
            {
                // Added without a prior removal, so every call made while the power-jump holder
                // exists adds another subscription.
                skeletonAnimation.state.Event += OnEnablePowerJumpEvent;
            }
            // Poses the skeleton for the new animation immediately rather than waiting for the
            // next component update.
            skeletonAnimation.state.Apply(skeletonSpine);
            OnUpdateStateGlobalAnimation = UpdateGlobalStateAnimation;
        }
    }

    /// <summary>
    /// Queues after the current entry on the track with delay 0. Skipped when the name equals the
    /// current track 0 animation.
    /// </summary>
    public void AddParallelAnimation(string nameAnimation, bool isLoop, float timeScale = 1, bool forceSetUpPose = false, int track = GLOBAL_STATE_TRACK)
    {
        if (nameAnimation != skeletonAnimation.AnimationName)
        {
            skeletonAnimation.state.AddAnimation(track, nameAnimation, isLoop, 0);
        }
    }

    public void SetParalleleAnimation(int track, string nameAnimation, bool loop=false)
    {
        // Only tracks above 1 are accepted, so this cannot replace the main or rand animation.
        // Other tracks are silently ignored.
        if (track > RAND_STATE_TRACK)
        {
            skeletonAnimation.state.SetAnimation(track, nameAnimation, loop);
        }
    }

    /// <summary>
    /// Set plusieurs animation a la suite
    /// </summary>
    /// <param name="nameAnimations"></param>
    /// <param name="isLoop"></param>
    /// <param name="OnEndAnimationState"></param>
    /// <param name="OnProcessEventAnimation"></param>
    /// <param name="timeScale"></param>
    /// <param name="forceSetUpPose"></param>
    /// <param name="isReverseMode"></param>
    /// <param name="track"></param>
    public void SetAnimationState(List<string> nameAnimations, bool isLoop, OnProcessAnimationStateEvent OnEndAnimationState = null, OnStateEvent OnProcessEventAnimation = null, float timeScale = 1, bool forceSetUpPose = false, bool isReverseMode = false, int track = GLOBAL_STATE_TRACK)
    {
        // A single name goes through the string overload, with its same-name skip and End-based
        // callback. Two or more names are chained on one track with no skip check; an empty list
        // does nothing.
        if (nameAnimations.Count == 1)
        {
            string nameAnim = nameAnimations[0];
            if (currentSkinType == SkinType.ATTACK)
            {
                nameAnim = TestIfAttackAnimExist(nameAnim);
            }
            SetAnimationState(nameAnim, isLoop, OnEndAnimationState, OnProcessEventAnimation, timeScale, forceSetUpPose, isReverseMode, track);
        }
        else if (nameAnimations.Count > 1)
        {
            string current = nameAnimations[0];
            if (currentSkinType == SkinType.ATTACK)
            {
                current = TestIfAttackAnimExist(current);
            }
            // Example: ["a","b","c"] with isLoop true sets a, queues b, then queues c looping.
            // Only the last entry uses isLoop; the others always play once.
            skeletonAnimation.state.SetAnimation(track, current, false);//Force le premier 
            for (int i = 1; i < nameAnimations.Count - 1; i++)
            {
                current = nameAnimations[i];
                if (currentSkinType == SkinType.ATTACK)
                {
                    current = TestIfAttackAnimExist(current);
                }
                skeletonAnimation.state.AddAnimation(track, current, false, 0);
            }
            current = nameAnimations[nameAnimations.Count - 1];
            if (currentSkinType == SkinType.ATTACK)
            {
                current = TestIfAttackAnimExist(current);
            }
            skeletonAnimation.state.AddAnimation(track, current, isLoop, 0);
            OnUpdateStateGlobalAnimation = UpdateGlobalStateAnimation;
            if (OnProcessEventAnimation != null)
            {
                skeletonAnimation.state.Event -= ProcessEventData; 
                OnProcessCurrentAnimationState = null;
                skeletonAnimation.state.Event += ProcessEventData; 
                OnProcessCurrentAnimationState += OnProcessEventAnimation;
            }

            // Chained lists wait on Complete instead of End, and the End handler is removed so a
            // callback left by an earlier single-animation call stops firing. A looping chain
            // registers no end callback.
            if (OnEndAnimationState != null && !isLoop)
            {
                skeletonAnimation.state.End -= OnEndCurrentAnimation;
                skeletonAnimation.state.Complete -= ProcessEvenComplete;
                OnCompleteCurrentAnimationState = null;
                skeletonAnimation.state.Complete += ProcessEvenComplete;
                currentTrackWaitCompleted = track;
                OnCompleteCurrentAnimationState += OnEndAnimationState;
            }
            if (goPowerJumpParent != null)
            {
                skeletonAnimation.state.Event += OnEnablePowerJumpEvent;
            }
        }
    }

    //teste si il xiste une anim qui contient le nom original et 
    private string TestIfAttackAnimExist(string nameAnim)
    {
        // Turns "x-y" into "x-attack-y" when listAnims holds such an animation. Names without
        // exactly one hyphen, or with no attack variant, come back unchanged. Example: "run-loop"
        // becomes "run-attack-loop" if it exists, while "idle" and "a-b-c" stay as they are.
        string[] splitted = nameAnim.Split("-".ToCharArray());
        if (splitted != null && splitted.Length == 2)
        {
            string newName = listAnims.Find(anim => anim == splitted[0] + "-"+SkinType.ATTACK.ToString().ToLower() + "-" + splitted[1]);
            if (!string.IsNullOrEmpty(newName))
            {
                nameAnim = newName;
            }
        }
        return nameAnim;
    }

    public void SetReverseAnimation(string animationName, OnProcessAnimationStateEvent OnEndAnimationState = null, OnProcessAnimationStateEvent OnUpdateReverse = null)
    {
        // Stops normal playback by removing the global hook and clearing all tracks, then starts
        // manual backwards playback from the end of the animation. The name must exist in the
        // skeleton data.
        OnUpdateStateGlobalAnimation = null;
        animationReverse = skeletonSpine.data.FindAnimation(animationName);
        animationReverseTime = animationReverse.duration;
        skeletonAnimation.state.ClearTracks();
        OnUpdateStateReverseAnimation = UpdateGlobalReverseAnimation;
        if (OnUpdateReverse != null)
        {
            // OnUpdateReverse is chained after the internal stepper, so it also runs every frame
            // until the countdown ends.
            OnUpdateStateReverseAnimation += OnUpdateReverse;
        }
        OnEndReverseAnimation = OnEndAnimationState;
    }



    public void SetRandAnimation(string nameAnimation)
    {

        // Starts a one-shot on track 1 only when that track is empty and a name is given.
        // Overlapping requests are dropped until OnStateAnimationEnd or ClearRand frees the track.
        if (skeletonAnimation.state.GetCurrent(RAND_STATE_TRACK) == null && !string.IsNullOrEmpty(nameAnimation))
        {
            skeletonAnimation.state.SetAnimation(RAND_STATE_TRACK, nameAnimation, false);
            skeletonAnimation.state.End += OnStateAnimationEnd;
        }
    }

    public void ClearRand()
    {
        // The track is cleared before the end handler is removed.
        skeletonAnimation.state.ClearTrack(RAND_STATE_TRACK);
        skeletonAnimation.state.End -= OnStateAnimationEnd;
    }

    public void AddAnimationState(string nameAnimation, bool isLoop, int indexTrack = 0, float timeDelay = 1, bool forceSetUpPose = false)
    {
        // timeDelay goes straight to AddAnimation. The setup pose is forced right after queuing,
        // before the queued entry starts.
        skeletonAnimation.state.AddAnimation(indexTrack, nameAnimation, isLoop, timeDelay);
        if (forceSetUpPose)
        {
            skeletonAnimation.skeleton.SetToSetupPose();
        }
    }

    private void OnEnablePowerJumpEvent(AnimationState state, int trackIndex, Event e)
    {
        // Forwards the event data to AnimationPowerJumpEventProcess.
        AnimationPowerJumpEventProcess(e.Data);
    }

    private void AnimationPowerJumpEventProcess(EventData data)
    {
    }

    /// <summary>
    /// Condition qui process des event.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="e"></param>
    private void ProcessEventData(AnimationState state, int trackIndex, Event e)
    {
        // Dispatches by event name. StartBehavior passes the event and then unsubscribes this
        // handler, so later events of the same animation are not dispatched until a
        // SetAnimationState call subscribes it again. Attack passes the world position and
        // rotation of the follower registered for "Attack" and is skipped when there is none.
        // CreateFoo passes no arguments.
        if (OnProcessCurrentAnimationState != null)
        {
            if (e.Data.name == START_BEHAVIOR_EVENT)
            {
                OnProcessCurrentAnimationState(e);
                state.Event -= ProcessEventData;
            }
            else if (e.Data.name == ATTACK_EVENT)
            {
                if (dicoFollowerByEvent != null && dicoFollowerByEvent.ContainsKey(ATTACK_EVENT))
                {
                    Vector3 pos = dicoFollowerByEvent[ATTACK_EVENT].transform.position;
                    Quaternion rotAttack = dicoFollowerByEvent[ATTACK_EVENT].transform.rotation;
                    OnProcessCurrentAnimationState(pos, rotAttack);
                }
            }
            else if (e.Data.name == CREATE_FOO_EVENT)
            {
                OnProcessCurrentAnimationState();
            }
        }
    }


    /// <summary>
    /// complete sert pour savoir quand une animation s'arrete
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="loopCount"></param>
    private void ProcessEvenComplete(AnimationState state, int trackIndex, int loopCount)
    {
        // Fires only for the waited track and then unsubscribes, so it runs at most once per
        // registration. The delegate field stays set until the next registration resets it.
        if (OnCompleteCurrentAnimationState != null/*Pour ne pas avoir deux appel des callbacks*/&& currentTrackWaitCompleted == trackIndex)
        {
            OnCompleteCurrentAnimationState();
            skeletonAnimation.state.Complete -= ProcessEvenComplete;
        }
    }





    public void SetRandomSkin(string prefix = "")
    {
        SkeletonAnimation al = GetSkeletonAnimation();

        ExposedList<Skin> listSkin = al.skeleton.Data.Skins;
        // Picks a random skin only when the data has more than one. An empty prefix matches every
        // skin. Example: skins "default", "red-a" and "red-b" with prefix "red" give a choice
        // between the two red ones.
        if (listSkin.Count > 1)
        {
            listSkin = listSkin.FindAll(s => s.name.Contains(prefix));
            if (listSkin != null && listSkin.Count > 0)
            {
                // Passes 0 and the filtered count as bounds, and the result indexes the filtered
                // list directly.
                int rand = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listSkin.Count);
                Skin skin = listSkin.Items[rand];
                al.skeleton.SetSkin(skin);
                // The setup pose is applied after the skin change so slots show the new skin's
                // attachments.
                al.skeleton.SetToSetupPose();
            }

        }
    }

    public void SetSkin(string nameSkin)
    {
        // Uses the cached skeleton or falls back to GetSkeletonAnimation, so it can be called
        // before InitView.
        Skeleton skSpine = skeletonSpine;
        if (skSpine == null)
        {
            SkeletonAnimation al = GetSkeletonAnimation();
            if (al != null)
            {
                skSpine = al.skeleton;
            }
        }

        // Exact name match. When nothing matches, an error is logged and the skin is left
        // unchanged.
        Skin toSet = skSpine.Data.Skins.Find(s => s.Name == nameSkin);

        if (toSet != null)
        {
            skSpine.SetSkin(toSet);
            skSpine.SetToSetupPose();
        }
        else
        {
            Debug.LogError("Skin non valide " + nameSkin, gameObject);
        }
    }

    /// <summary>
    /// Records the type first, so later list-based SetAnimationState calls also use attack
    /// variants. For ATTACK, it applies the first cached skin whose name contains "-attack". For
    /// NONE, it restores the component's initial skin.
    /// </summary>
    public void SetNewSkin(SkinType skinType)
    {
        currentSkinType = skinType;
        switch (skinType)
        {
            case SkinType.ATTACK:
                //le skin.Name s'appelle attack.
                string attackSkin = GetListSkins().Find(skinTest => skinTest.Contains("-"+skinType.ToString().ToLower()));
                if (!string.IsNullOrEmpty(attackSkin))
                {
                    // Assigns the skin field directly, and this branch applies no setup pose.
                    skeletonAnimation.skeleton.skin = GetSkin(attackSkin);

                }
                // Only the entry queued after the current one on track 0 is renamed to its attack
                // variant, using the same rule as TestIfAttackAnimExist. The entry already playing
                // keeps its animation.
                TrackEntry trackEntry = skeletonAnimation.state.GetCurrent(GLOBAL_STATE_TRACK);
                if(trackEntry!=null)
                {
                    if(trackEntry.next!=null)
                    {
                        string[] splitted = trackEntry.next.Animation.name.Split("-".ToCharArray());
                        
                        if(splitted!=null && splitted.Length==2)
                        {
                            string newName = listAnims.Find(anim => anim == splitted[0] + "-" + SkinType.ATTACK.ToString().ToLower() + "-" + splitted[1]);
                            if (!string.IsNullOrEmpty(newName))
                            {
                                Spine.Animation findAnim = skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations.Find(animTest => animTest.Name == newName);
                                if (findAnim != null)
                                {
                                    trackEntry.next.animation = findAnim;
                                }
                            }
                        }
                    }
                }
               
                break;
            case SkinType.NONE:
                // Restores the skin named by initialSkinName and resets to the setup pose.
                skeletonAnimation.skeleton.skin = GetSkin(skeletonAnimation.initialSkinName);
                skeletonSpine.SetToSetupPose();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets the given skin directly and applies the same rename of the next queued track 0 entry as
    /// the ATTACK branch, whichever skin is passed. currentSkinType is not changed.
    /// </summary>
    public void SetNewSkin(Spine.Skin skin)
    {
        skeletonAnimation.skeleton.skin = skin;

        TrackEntry trackEntry = skeletonAnimation.state.GetCurrent(GLOBAL_STATE_TRACK);
        if (trackEntry != null)
        {
            if (trackEntry.next != null)
            {
                string[] splitted = trackEntry.next.Animation.name.Split("-".ToCharArray());

                if (splitted != null && splitted.Length == 2)
                {
                    string newName = listAnims.Find(anim => anim == splitted[0] + "-" + SkinType.ATTACK.ToString().ToLower() + "-" + splitted[1]);
                    if (!string.IsNullOrEmpty(newName))
                    {
                        Spine.Animation findAnim = skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations.Find(animTest => animTest.Name == newName);
                        if (findAnim != null)
                        {
                            trackEntry.next.animation = findAnim;
                        }
                    }
                }

            }

        }
    }

    public void SetNewSkin(string skinName)
    {
    }

    /// <summary>
    /// Clears tracks 1 to 8 but leaves track 0, so the current main animation keeps playing.
    /// Removes the skin, rand-end and reverse hooks, though the global hook stays.
    /// </summary>
    public void SetForDie()
    {
        OnUpdateSkin = null;
        OnEndRandAnimation = null;
        OnUpdateStateReverseAnimation = null;
        for (int i = 1; i <= 8; i++)
        {
            skeletonAnimation.state.ClearTrack(i);
        }

        // Without the includeInactive flag, only colliders and rigidbodies on active objects are
        // found. Zeroing gravity leaves any current velocity as it is.
        Collider2D[] childrenColliderList = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in childrenColliderList)
        {
            col.enabled = false;
        }
        Rigidbody2D[] childrenRigidBased = gameObject.GetComponentsInChildren<Rigidbody2D>();
        foreach (Rigidbody2D rig in childrenRigidBased)
        {
            rig.gravityScale = 0;
        }
    }

    /// <summary>
    /// exemple use GetSkeletonAnimation().skeleton.SetAttachment("Mask", "TrapDoor_bg11");
    /// </summary>
    /// <param name="slotNames"></param>
    /// <param name="attachmentName"></param>
    public void EnbaleSlotAttachment(string slotNames, string attachmentName)
    {
       // Looked up through GetSkeletonAnimation, so this works before InitView has cached the
       // component.
       SkeletonAnimation skeletonAnimation= GetSkeletonAnimation();
        if (skeletonAnimation != null)
        {
            skeletonAnimation.skeleton.SetAttachment(slotNames, attachmentName);
        }
    }

    public static DestroySpine AddDestroyComponent(GameObject goToAnimate, string nameAnimation = "die")
    {
        // Adds a DestroySpine component, starts it with the given animation name and returns it.
        // Returns null for a null object.
        if (goToAnimate != null)
        {
            DestroySpine destroy = goToAnimate.AddComponent<DestroySpine>();
            destroy.InitDestroy(nameAnimation);
            return destroy;
        }
        return null;
    }

    public static bool SetAnimation(GameObject goToAnimate,string nameAnimation, bool isLoop, AnimationState.StartEndDelegate eventEndDelegate = null, AnimationState.EventDelegate eventDelegate = null, float timeScale = 1, int track =0)
    {
        // Uses the first SkeletonAnimation on or under the object. It sets the component's
        // timeScale, not the AnimationState's TimeScale.
        SkeletonAnimation skeletonAnim = goToAnimate.GetComponentInChildren<SkeletonAnimation>();
        if (skeletonAnim != null)
        {
            // Exceptions from the Spine calls, such as an unknown animation name, are logged and
            // reported as false. Each successful call adds the delegates again.
            try
            {
                skeletonAnim.state.SetAnimation(track, nameAnimation, isLoop);
                skeletonAnim.timeScale = timeScale;
                if (eventEndDelegate != null)
                {
                    skeletonAnim.state.End += eventEndDelegate;
                }
                if (eventDelegate != null)
                {
                    skeletonAnim.state.Event += eventDelegate;
                }
                return true;

            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }

        }
        return false;
    }


    public static bool AddAnimation(GameObject goToAnimate, string nameAnimation, bool isLoop, AnimationState.StartEndDelegate eventDelegate = null, float timeScale = 1, int track = 0)
    {
        SkeletonAnimation skeletonAnim = goToAnimate.GetComponentInChildren<SkeletonAnimation>();
        if (skeletonAnim != null)
        {
            try
            {
                skeletonAnim.state.AddAnimation(track, nameAnimation, isLoop, 0);
                skeletonAnim.timeScale = timeScale;
                // Adding a null delegate to an event is a no-op, so no callback is registered when
                // none is given.
                skeletonAnim.state.End += eventDelegate;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }

        }
        return false;
    }

    public static int SetSortingLayer(SkeletonAnimation skeletonAnim, string nameLayer, int orderLayerIndex)
    {

        // Sets both the layer name and the order on the first MeshRenderer found, and returns the
        // order that was passed in.
        MeshRenderer meshRenderer = skeletonAnim.GetComponentInChildren<MeshRenderer>();
        meshRenderer.sortingLayerName = nameLayer;
        meshRenderer.sortingOrder = orderLayerIndex;
        return orderLayerIndex;
    }



    public static Collider2D AttachColliderFromBoneName(SkeletonAnimation skeletonAnim, string boneName, string physicsLayerName,string skinName = "default")
    {

        // Static form that parents colliders under the SkeletonAnimation's own transform instead
        // of spineGo. Returns the collider from the last matching slot, which is null when no slot
        // matches or the last one had no bounding box.
        ExposedList<Slot> allSlotList = skeletonAnim.skeleton.slots.FindAll(slot => slot.Data.name.Contains(boneName));
        PolygonCollider2D polygonCollider = null;
        int childCounter = 1;
        foreach (Slot slot in allSlotList)
        {
            skinName = "default";
            polygonCollider = SkeletonUtility.AddBoundingBox(skeletonAnim.skeleton, skinName, slot.Data.name, slot.Data.name, skeletonAnim.transform, true);
            if (polygonCollider == null)
            {
                skinName = GetCurrentSkin(skeletonAnim);
                polygonCollider = SkeletonUtility.AddBoundingBox(skeletonAnim.skeleton, skinName, slot.Data.name, slot.Data.name, skeletonAnim.transform, true);
            }
            if (polygonCollider != null)
            {
                //Si le skin s'appelle default il faut aller chercher son vrai nom pour le polygone
                GameObject goBoneCollider = polygonCollider.gameObject;
                goBoneCollider.layer = LayerMask.NameToLayer(physicsLayerName);

                BoundingBoxFollower boudingBoxFollow;
                boudingBoxFollow = goBoneCollider.AddComponent<BoundingBoxFollower>();
                boudingBoxFollow.slotName = slot.Data.name;

                BoneFollower boneFollowerCollider = goBoneCollider.AddComponent<BoneFollower>();
                boneFollowerCollider.boneName = slot.Bone.Data.name;
                boneFollowerCollider.SkeletonRenderer = boudingBoxFollow.skeletonRenderer;
                boneFollowerCollider.valid = true;
                boneFollowerCollider.LateUpdate();
               
                if (slot.Data.name == boneName)
                {
                    childCounter++;
                    polygonCollider.isTrigger = true;
                }
            }
            else
            {
            }
        }
        return polygonCollider;
    }

    public static string GetCurrentSkin(SkeletonAnimation skeletonAnim)
    {
        if (skeletonAnim != null)
        {
            return skeletonAnim.initialSkinName;
        }
        return string.Empty;
    }


    public static void SetSkin(GameObject smokeJump, string skin)
    {

        // Unlike the other static helpers, this looks only on the object itself, not on its
        // children. Nothing happens when it has no SkeletonAnimation.
        SkeletonAnimation skeletonAnim = smokeJump.GetComponent<SkeletonAnimation>();
        if (skeletonAnim != null)
        {
            skeletonAnim.skeleton.SetSkin(skin);
            skeletonAnim.skeleton.SetToSetupPose();

        }

    }
}
