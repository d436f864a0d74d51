// Stand-in for spine-unity's SkeletonDataAsset, SkeletonRenderer and SkeletonAnimation: a placeholder skeleton whose state advances in Update.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] private SkeletonData skeletonData;

        // The placeholder data, made on first use; a test declares animations, events, skins and slots on it.
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null) skeletonData = new SkeletonData();
            return skeletonData;
        }
    }

    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        [NonSerialized] public bool valid;
        [NonSerialized] private Skeleton _skeleton;

        // Never null: made on Awake, or on first use while the object has not woken yet.
        public Skeleton skeleton { get { if (!valid) Initialize(false); return _skeleton; } }

        public virtual void Awake()
        {
            Initialize(false);
        }

        // Without an asset (no art here) a blank placeholder asset is made.
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            _skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") _skeleton.SetSkin(initialSkinName);
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1;
        [SerializeField] protected string _animationName;
        [NonSerialized] private AnimationState _state;

        public AnimationState state { get { if (!valid) Initialize(false); return _state; } }
        public AnimationState AnimationState { get { return state; } }

        // The animation on track 0; setting it starts it there (null or empty clears the track).
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            _state = new AnimationState(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        public virtual void Update()
        {
            if (!valid) return;
            state.Update(Time.deltaTime * timeScale);
            state.Apply(skeleton);
        }
    }
}
