// Stand-in for spine-unity's SkeletonGraphic (a UI skeleton): the same placeholder skeleton and state as SkeletonAnimation, advanced in Update.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1;
        [NonSerialized] private Skeleton skeleton;
        [NonSerialized] private AnimationState state;

        // Never null: made on Awake, or on first use while the object has not woken yet.
        public Skeleton Skeleton { get { if (skeleton == null) Initialize(false); return skeleton; } }
        public AnimationState AnimationState { get { if (skeleton == null) Initialize(false); return state; } }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            skeleton = new Skeleton(data);
            state = new AnimationState(data);
        }

        public virtual void Update()
        {
            if (skeleton == null) return;
            state.Update(Time.deltaTime * timeScale);
            state.Apply(skeleton);
        }
    }
}
