// Stand-in for Spine (spine-unity runtime): SkeletonDataAsset (a blank placeholder whose animations have a default length unless set), SkeletonRenderer/SkeletonAnimation/SkeletonGraphic advancing their AnimationState each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public interface ISkeletonComponent
    {
        Skeleton Skeleton { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAttachment : Attribute
    {
        public string slotField = "";
        public string skinField = "";
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class EventSetup
        {
            public string name;
            public float time;
        }

        [Serializable]
        public class AnimationSetup
        {
            public string name;
            public float duration;
            public List<EventSetup> events = new List<EventSetup>();
        }

        // Length of every animation not listed in `animations`.
        public float defaultDuration = 1f;
        public List<AnimationSetup> animations = new List<AnimationSetup>();

        SkeletonData skeletonData;

        public void SetAnimation(string animationName, float duration, params (string name, float time)[] events)
        {
            animations.RemoveAll(a => a.name == animationName);
            var setup = new AnimationSetup { name = animationName, duration = duration };
            foreach (var (eventName, time) in events) setup.events.Add(new EventSetup { name = eventName, time = time });
            animations.Add(setup);
            skeletonData?.SetAnimation(animationName, duration, events);
        }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            skeletonData = new SkeletonData { defaultDuration = defaultDuration };
            foreach (AnimationSetup a in animations)
            {
                var events = new List<(string, float)>();
                if (a.events != null) foreach (EventSetup e in a.events) events.Add((e.name, e.time));
                skeletonData.SetAnimation(a.name, a.duration, events);
            }
            return skeletonData;
        }

        public void Clear() { skeletonData = null; }
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool initialFlipX;
        [NonSerialized] public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        public virtual void Awake() { Initialize(false); }

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            // A missing asset gets a blank one here, so the skeleton is always built. spine-unity
            // instead reports an error and leaves the skeleton null.
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton = SpineSetup.NewSkeleton(skeletonDataAsset, initialSkinName);
            skeleton.FlipX = initialFlipX;
        }

        /// <summary>
        /// Empty in this stub, so nothing is rendered. spine-unity builds the skeleton mesh in
        /// LateUpdate.
        /// </summary>
        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value && AnimationState.GetCurrent(0)?.Loop == loop) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (state != null && skeleton != null && !overwrite) return;
            base.Initialize(true);
            state = new AnimationState(skeleton.data);
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        public void ClearState()
        {
            if (skeleton != null) skeleton.SetToSetupPose();
            if (state != null) state.ClearTracks();
        }

        void Update() { Update(Time.deltaTime); }

        public void Update(float deltaTime)
        {
            Initialize(false);
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
        }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic, ISkeletonComponent, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState state;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public AnimationState AnimationState { get { Initialize(false); return state; } }

        void Awake() { Initialize(false); }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            // A missing asset gets a blank one here. spine-unity's SkeletonGraphic leaves the
            // skeleton null instead.
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton = SpineSetup.NewSkeleton(skeletonDataAsset, initialSkinName);
            state = new AnimationState(skeleton.data);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
                Update(0);
            }
        }

        public virtual void Update()
        {
            if (freeze) return;
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            Initialize(false);
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
        }
    }

    static class SpineSetup
    {
        internal static Skeleton NewSkeleton(SkeletonDataAsset asset, string skinName)
        {
            var skeleton = new Skeleton(asset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(skinName) && skinName != "default") skeleton.SetSkin(skinName);
            return skeleton;
        }
    }
}

