// Stand-in for Spine (spine-csharp runtime): AnimationState with tracks of TrackEntry, advanced by Update; Start/Interrupt/End/Complete/Event are queued and raised as in Spine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    internal enum EventKind { Start, Interrupt, End, Complete, Event }

    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }

        internal void EnsureCount(int count)
        {
            if (count > Items.Length) Array.Resize(ref Items, Math.Max(count, Items.Length * 2));
            if (count > Count) Count = count;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public event TrackEntryDelegate Start, Interrupt, End, Complete;
        public event TrackEntryEventDelegate Event;

        static readonly Animation EmptyAnimation = new Animation("<empty>", 0);

        readonly SkeletonData data;
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        readonly List<TrackEntry> mixing = new List<TrackEntry>(), mixedOut = new List<TrackEntry>();
        readonly List<(EventKind kind, TrackEntry entry, Spine.Event e)> queue = new List<(EventKind, TrackEntry, Spine.Event)>();
        bool draining;

        public float TimeScale { get; set; } = 1f;
        public ExposedList<TrackEntry> Tracks { get { return tracks; } }

        internal AnimationState(SkeletonData data) { this.data = data; }

        public void Update(float delta)
        {
            delta *= TimeScale;
            foreach (TrackEntry from in mixedOut) Enqueue(EventKind.End, from);
            mixedOut.Clear();
            mixedOut.AddRange(mixing);
            mixing.Clear();
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null) continue;
                float d = delta * current.timeScale;
                if (current.Delay > 0)
                {
                    current.Delay -= d;
                    if (current.Delay > 0) continue;
                    d = -current.Delay;
                    current.Delay = 0;
                }
                if (current.next == null && current.lastTime >= 0 && current.TrackTime >= current.trackEnd)
                {
                    tracks.Items[i] = null;
                    Enqueue(EventKind.End, current);
                    continue;
                }
                Advance(current, current.TrackTime + d);
                // Move on to queued entries whose delay (in the previous entry's track time) has passed.
                while (current.next != null && current.TrackTime >= current.next.Delay)
                {
                    TrackEntry next = current.next;
                    float over = current.TrackTime - next.Delay;
                    next.Delay = 0;
                    current.next = null;
                    SetCurrent(i, next, true);
                    Advance(next, current.timeScale == 0 ? 0 : over / current.timeScale * next.timeScale);
                    current = next;
                }
            }
            Drain();
        }

        // Raises Event for each animation event crossed and Complete at each end of the animation (each loop).
        void Advance(TrackEntry entry, float time)
        {
            float last = entry.lastTime, lastAnimation = entry.lastAnimationTime;
            entry.TrackTime = entry.lastTime = time;
            float duration = entry.Animation.Duration;
            if (duration <= 0)
            {
                if (entry.Loop || last < 0) Enqueue(EventKind.Complete, entry);
                entry.lastAnimationTime = 0;
                return;
            }
            if (!entry.Loop)
            {
                float animationTime = Math.Min(time, duration);
                foreach (Spine.Event ev in entry.Animation.events)
                    if (ev.Time > lastAnimation && ev.Time <= animationTime) Enqueue(EventKind.Event, entry, ev);
                if (animationTime >= duration && lastAnimation < duration) Enqueue(EventKind.Complete, entry);
                entry.lastAnimationTime = animationTime;
                return;
            }
            for (int n = last < 0 ? 0 : (int)(last / duration), end = (int)(time / duration); n <= end; n++)
            {
                float start = n * duration;
                foreach (Spine.Event ev in entry.Animation.events)
                    if (start + ev.Time > last && start + ev.Time <= time) Enqueue(EventKind.Event, entry, ev);
                if (start + duration > last && start + duration <= time) Enqueue(EventKind.Complete, entry);
            }
            entry.lastAnimationTime = time % duration;
        }

        /// <summary>
        /// The skeleton is ignored and no pose is set, unlike Spine's Apply. This only reports
        /// whether some track has an entry whose delay has run out.
        /// </summary>
        public bool Apply(Skeleton skeleton)
        {
            for (int i = 0; i < tracks.Count; i++)
                if (tracks.Items[i] != null && tracks.Items[i].Delay <= 0) return true;
            return false;
        }

        public void ClearTracks()
        {
            bool old = draining;
            draining = true;
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
            draining = old;
            Drain();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return;
            TrackEntry current = tracks.Items[trackIndex];
            if (current == null) return;
            current.next = null;
            tracks.Items[trackIndex] = null;
            Enqueue(EventKind.End, current);
            Drain();
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // An unknown name never makes this throw, because FindAnimation in this stub creates
            // the animation; Spine throws when the animation is not found.
            return SetAnimation(trackIndex, data.FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
            SetCurrent(trackIndex, entry, true);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Animation animation = data.FindAnimation(animationName);
            tracks.EnsureCount(trackIndex + 1);
            TrackEntry last = tracks.Items[trackIndex];
            if (last != null) while (last.next != null) last = last.next;
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
            if (last == null)
            {
                SetCurrent(trackIndex, entry, true);
                Drain();
            }
            else
            {
                last.next = entry;
                if (delay <= 0)
                {
                    float duration = last.Animation.Duration;
                    if (duration != 0)
                        delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
                    else
                        delay = last.TrackTime;
                }
            }
            entry.Delay = delay;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.trackEnd = mixDuration;
            return entry;
        }

        public void SetEmptyAnimations(float mixDuration)
        {
            bool old = draining;
            draining = true;
            for (int i = 0; i < tracks.Count; i++)
                if (tracks.Items[i] != null) SetEmptyAnimation(i, mixDuration);
            draining = old;
            Drain();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
        }

        void SetCurrent(int index, TrackEntry entry, bool interrupt)
        {
            tracks.EnsureCount(index + 1);
            TrackEntry from = tracks.Items[index];
            tracks.Items[index] = entry;
            if (from != null)
            {
                from.next = null;
                if (interrupt) Enqueue(EventKind.Interrupt, from);
                // As Spine: a replaced entry ends once its (here zero-length) mix is done, on the second Update after.
                mixing.Add(from);
            }
            Enqueue(EventKind.Start, entry);
        }

        void Enqueue(EventKind kind, TrackEntry entry, Spine.Event e = null)
        {
            queue.Add((kind, entry, e));
        }

        void Drain()
        {
            if (draining) return;
            draining = true;
            for (int i = 0; i < queue.Count; i++)
            {
                var (kind, entry, e) = queue[i];
                entry.Raise(kind, e);
                switch (kind)
                {
                    case EventKind.Start: Start?.Invoke(entry); break;
                    case EventKind.Interrupt: Interrupt?.Invoke(entry); break;
                    case EventKind.End: End?.Invoke(entry); break;
                    case EventKind.Complete: Complete?.Invoke(entry); break;
                    case EventKind.Event: Event?.Invoke(entry, e); break;
                }
            }
            queue.Clear();
            draining = false;
        }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal float lastTime = -1, lastAnimationTime = -1, trackEnd = float.MaxValue;

        public float timeScale = 1f;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        /// <summary>
        /// Read-only here and always the full duration, whereas Spine's AnimationEnd can be set to
        /// end an animation before its last frame.
        /// </summary>
        public float AnimationEnd { get { return Animation.Duration; } }
        public TrackEntry Next { get { return next; } }
        public bool IsComplete { get { return TrackTime >= Animation.Duration; } }

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void Raise(EventKind kind, Spine.Event e)
        {
            switch (kind)
            {
                case EventKind.Start: Start?.Invoke(this); break;
                case EventKind.Interrupt: Interrupt?.Invoke(this); break;
                case EventKind.End: End?.Invoke(this); break;
                case EventKind.Complete: Complete?.Invoke(this); break;
                case EventKind.Event: Event?.Invoke(this, e); break;
            }
        }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }
}
