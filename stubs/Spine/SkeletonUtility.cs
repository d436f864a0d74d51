// Stand-in for spine-unity's BoneFollower, BoundingBoxFollower, SkeletonUtility and SkeletonUtilityBone: placeholder bones sit at the skeleton's origin.
using UnityEngine;

namespace Spine.Unity
{
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation = true;
        [System.NonSerialized] public bool valid;

        public SkeletonRenderer SkeletonRenderer
        {
            get { return skeletonRenderer; }
            set
            {
                skeletonRenderer = value;
                valid = skeletonRenderer != null && skeletonRenderer.valid;
            }
        }

        // Places the follower on its bone, i.e. on the skeleton's origin; until valid, retries to take its renderer.
        public void LateUpdate()
        {
            if (!valid)
            {
                SkeletonRenderer = skeletonRenderer;
                return;
            }
            if (skeletonRenderer == null) return;
            Transform skeletonTransform = skeletonRenderer.transform;
            if (transform.parent == skeletonTransform)
            {
                transform.localPosition = Vector3.zero;
                if (followBoneRotation) transform.localRotation = Quaternion.identity;
            }
            else
            {
                transform.position = skeletonTransform.position;
                if (followBoneRotation) transform.rotation = skeletonTransform.rotation;
            }
        }
    }

    public class BoundingBoxFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string slotName;

        void OnEnable()
        {
            if (skeletonRenderer == null) skeletonRenderer = GetComponentInParent<SkeletonRenderer>();
        }
    }

    public class SkeletonUtility : MonoBehaviour
    {
        public Transform boneRoot;

        // Placeholder: every slot carries a bounding box, so a collider is always made, under parent.
        public static PolygonCollider2D AddBoundingBox(Skeleton skeleton, string skinName, string slotName, string attachmentName, Transform parent, bool isTrigger = true)
        {
            GameObject go = new GameObject("[BoundingBox]" + attachmentName);
            go.transform.SetParent(parent, false);
            PolygonCollider2D collider = go.AddComponent<PolygonCollider2D>();
            collider.isTrigger = isTrigger;
            return collider;
        }

        /// <summary>
        /// mode, pos, rot and sca are ignored, and no bone objects are made under this root, while
        /// spine-unity's SpawnRoot builds the root bone's object here.
        /// </summary>
        public GameObject SpawnRoot(SkeletonUtilityBone.Mode mode, bool pos, bool rot, bool sca)
        {
            GameObject root = new GameObject("SkeletonUtility-Root");
            root.transform.SetParent(transform, false);
            boneRoot = root.transform;
            return root;
        }

        public GameObject SpawnBone(Bone bone, Transform parent, SkeletonUtilityBone.Mode mode, bool pos, bool rot, bool sca)
        {
            GameObject go = new GameObject(bone.Data.Name);
            go.transform.SetParent(parent, false);
            // The added SkeletonUtilityBone gets no bone name, mode or flags, unlike spine-unity,
            // which sets them and places the object at the bone.
            go.AddComponent<SkeletonUtilityBone>();
            return go;
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        /// <summary>
        /// Only Follow; spine-unity's enum also has Override.
        /// </summary>
        public enum Mode { Follow }
    }
}
