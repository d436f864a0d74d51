// Stand-in for spine-csharp's pre-3.5 AnimationState and TrackEntry: tracks, queued entries, and the End/Event/Complete delegates, advanced by the owner's Update.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly ExposedList<Spine.Event> firedEvents = new ExposedList<Spine.Event>();

        public float TimeScale { get; set; } = 1;

        /// <summary>
        /// There is no mixing here: spine-csharp's AnimationState takes an AnimationStateData that
        /// holds mix durations between animations.
        /// </summary>
        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, data.FindAnimation(animationName), loop);
        }

        // Replaces the track's entry and its queue: End for the replaced entry.
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null) current.next = null;
            TrackEntry entry = new TrackEntry(animation, loop);
            SetCurrent(trackIndex, entry, true);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, data.FindAnimation(animationName), loop, delay);
        }

        // Queues after the last entry of the track; a delay <= 0 counts from the end of that entry, else from its start.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last != null)
            {
                while (last.next != null) last = last.next;
                last.next = entry;
            }
            else
            {
                SetCurrent(trackIndex, entry, true);
            }
            // A delay of 0 on a 0.5 s last entry gives 0.5. Unlike spine-csharp, which subtracts
            // the mix duration between the two animations, nothing is subtracted here.
            if (delay <= 0) delay = last != null ? delay + last.endTime : 0;
            entry.delay = delay;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            RaiseEnd(current, trackIndex);
            if (GetCurrent(trackIndex) == current) tracks[trackIndex] = null;
        }

        // Advances every track; moves to the queued entry once its delay has passed, ends a finished non-looping entry.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                current.time += delta * current.timeScale;
                TrackEntry next = current.next;
                if (next != null)
                {
                    next.time = current.lastTime - next.delay;
                    if (next.time >= 0) SetCurrent(i, next, false);
                }
                else if (!current.loop && current.lastTime >= current.endTime)
                {
                    ClearTrack(i);
                }
            }
        }

        // Raises the events keyed since the last Apply, then Complete when an entry reached its end (each loop).
        public void Apply(Skeleton skeleton)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                float time = current.time;
                float lastTime = current.lastTime;
                float endTime = current.endTime;
                firedEvents.Clear();
                current.animation.Apply(skeleton, lastTime, time, current.loop, firedEvents);
                Spine.Event[] fired = firedEvents.ToArray();
                bool completed = current.loop
                    ? endTime > 0 && (int)(System.Math.Max(lastTime, 0) / endTime) < (int)(time / endTime)
                    : lastTime < endTime && time >= endTime;
                current.lastTime = time; // before the handlers, which may Apply again
                foreach (Spine.Event e in fired)
                {
                    if (Event != null) Event(this, i, e);
                }
                if (completed && Complete != null) Complete(this, i, endTime > 0 ? (int)(time / endTime) : 1);
            }
        }

        // force: the caller's entry replaces whatever an End handler put on the track; otherwise the handler's choice stays.
        private void SetCurrent(int index, TrackEntry entry, bool force)
        {
            TrackEntry current = GetCurrent(index);
            if (current != null)
            {
                RaiseEnd(current, index);
                if (!force && GetCurrent(index) != current) return;
            }
            while (tracks.Count <= index) tracks.Add(null);
            tracks[index] = entry;
        }

        private void RaiseEnd(TrackEntry entry, int index)
        {
            if (entry.ended) return;
            entry.ended = true;
            if (End != null) End(this, index);
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public TrackEntry next;
        public bool loop;
        public float delay, time, lastTime = -1, endTime, timeScale = 1;
        internal bool ended;

        public Animation Animation { get { return animation; } set { animation = value; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }

        public TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
            endTime = animation.duration;
        }
    }
}
