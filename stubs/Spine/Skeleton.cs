// Stand-in for Spine (spine-csharp runtime): Skeleton, SkeletonData, Animation, Skin, Event/EventData; fields internal in Spine (Skeleton.data, Skin.name, EventData.name) are public here.
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public string name;
        public string Name { get { return name; } }

        public EventData(string name) { this.name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();

        public string Name { get; }
        public float Duration { get; set; }

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class Skin
    {
        public string name;
        public string Name { get { return name; } }

        public Skin(string name) { this.name = name; }
    }

    // Any animation or skin asked for exists: unknown names get a blank placeholder (animations with the default length).
    public class SkeletonData
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();
        readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();
        internal float defaultDuration = 1f;

        public Animation FindAnimation(string animationName)
        {
            if (!animations.TryGetValue(animationName, out Animation animation))
                animations[animationName] = animation = new Animation(animationName, defaultDuration);
            return animation;
        }

        internal Skin FindSkin(string skinName)
        {
            if (!skins.TryGetValue(skinName, out Skin skin)) skins[skinName] = skin = new Skin(skinName);
            return skin;
        }

        internal void SetAnimation(string animationName, float duration, IEnumerable<(string name, float time)> animationEvents)
        {
            Animation animation = FindAnimation(animationName);
            animation.Duration = duration;
            animation.events.Clear();
            foreach (var (eventName, time) in animationEvents)
            {
                if (!events.TryGetValue(eventName, out EventData data)) events[eventName] = data = new EventData(eventName);
                animation.events.Add(new Event(time, data));
            }
            animation.events.Sort((a, b) => a.Time.CompareTo(b.Time));
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public readonly Dictionary<string, string> attachments = new Dictionary<string, string>();
        internal float time;

        public Skin Skin { get; set; }
        public bool FlipX { get; set; }

        public Skeleton(SkeletonData data) { this.data = data; }

        /// <summary>
        /// An unknown name gets a new blank skin here, whereas Spine throws when the skin is not
        /// found.
        /// </summary>
        public void SetSkin(string skinName) { Skin = data.FindSkin(skinName); }

        /// <summary>
        /// Any slot and attachment name is stored as given, whereas Spine throws when either is not
        /// found.
        /// </summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            if (attachmentName == null) attachments.Remove(slotName);
            else attachments[slotName] = attachmentName;
        }

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        /// <summary>
        /// Empty, unlike Spine, which resets every bone to its setup transform.
        /// </summary>
        public void SetBonesToSetupPose() { }

        public void SetSlotsToSetupPose() { attachments.Clear(); }

        public void Update(float delta) { time += delta; }

        /// <summary>
        /// Empty, unlike Spine, which computes each bone's world transform here.
        /// </summary>
        public void UpdateWorldTransform() { }
    }
}
