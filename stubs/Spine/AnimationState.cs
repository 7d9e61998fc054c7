// Stands in for the Spine animation runtime (namespace Spine), not rebuilt: tracks of playing
// animations whose time advances with Update, sending Complete and Event callbacks.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// One animation playing on a track. time counts the seconds played (it is not wrapped for a
    /// looping animation); a non-looping entry completes when time reaches endTime.
    /// </summary>
    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float time;
        public float endTime;

        internal bool fresh = true;
        internal bool completed;

        public override string ToString()
        {
            return animation == null ? "<none>" : animation.Name;
        }
    }

    public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    public class AnimationState
    {
        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>Multiplies the time every track advances by.</summary>
        public float TimeScale { get; set; }

        public event CompleteDelegate Complete;
        public event EventDelegate Event;

        /// <summary>
        /// Spine's AnimationState is built from an AnimationStateData, which holds the mix
        /// durations between animations. This stub takes the SkeletonData itself, so it has no
        /// mixing, and a new animation replaces the old one at once.
        /// </summary>
        public AnimationState(SkeletonData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            this.data = data;
            TimeScale = 1f;
        }

        private Animation FindOrThrow(string animationName)
        {
            Animation animation = data.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            }
            return animation;
        }

        private static TrackEntry NewEntry(Animation animation, bool loop)
        {
            TrackEntry entry = new TrackEntry();
            entry.animation = animation;
            entry.loop = loop;
            entry.endTime = animation.Duration;
            return entry;
        }

        /// <summary>Replaces whatever plays on the track.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, NewEntry(FindOrThrow(animationName), loop));
        }

        /// <summary>
        /// Plays a ready-made entry on the track from the entry's own time; events before that time
        /// are not sent.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, TrackEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }
            if (trackIndex < 0)
            {
                throw new ArgumentOutOfRangeException("trackIndex");
            }
            // Clearing or replacing the entry sends no callback here, because this stub has no End
            // event. Spine notifies its listeners when the entry on a track is cleared or
            // replaced.
            ClearTrack(trackIndex);
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            entry.fresh = true;
            entry.completed = false;
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Null when nothing plays on the track.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            if (trackIndex < 0 || trackIndex >= tracks.Count)
            {
                return null;
            }
            return tracks[trackIndex];
        }

        internal bool HasTrack(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            tracks[trackIndex] = null;
        }

        /// <summary>
        /// Advances every track by delta * TimeScale seconds, sending the events passed, then
        /// Complete.
        /// </summary>
        public void Update(float delta)
        {
            float scaled = delta * TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float from = entry.time;
                bool includeFrom = entry.fresh;
                entry.fresh = false;
                entry.time += scaled;
                if (!SendEvents(i, entry, from, entry.time, includeFrom))
                {
                    continue;
                }
                SendComplete(i, entry, from, entry.time);
            }
        }

        private float LoopLength(TrackEntry entry)
        {
            return entry.animation != null ? entry.animation.Duration : entry.endTime;
        }

        // Returns false when a handler replaced or cleared the entry.
        private bool SendEvents(int trackIndex, TrackEntry entry, float from, float to, bool includeFrom)
        {
            if (entry.animation == null || to < from)
            {
                return true;
            }
            IList<Event> events = entry.animation.Events;
            if (events.Count == 0)
            {
                return true;
            }
            float length = LoopLength(entry);
            if (!entry.loop || length <= 0f)
            {
                foreach (Event e in events)
                {
                    if ((e.Time > from || (includeFrom && e.Time == from)) && e.Time <= to)
                    {
                        if (!Send(trackIndex, entry, e))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            int firstCycle = (int)Math.Floor(from / length);
            int lastCycle = (int)Math.Floor(to / length);
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (Event e in events)
                {
                    float at = cycle * length + e.Time;
                    if ((at > from || (includeFrom && at == from)) && at <= to)
                    {
                        if (!Send(trackIndex, entry, e))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private bool Send(int trackIndex, TrackEntry entry, Event e)
        {
            if (Event != null)
            {
                Event(this, trackIndex, e);
            }
            return GetCurrent(trackIndex) == entry;
        }

        // Stops early when a handler replaced or cleared the entry.
        private void SendComplete(int trackIndex, TrackEntry entry, float from, float to)
        {
            if (entry.loop)
            {
                float length = LoopLength(entry);
                if (length <= 0f)
                {
                    return;
                }
                int before = (int)Math.Floor(from / length);
                int after = (int)Math.Floor(to / length);
                for (int loopCount = before + 1; loopCount <= after; loopCount++)
                {
                    if (Complete != null)
                    {
                        Complete(this, trackIndex, loopCount);
                    }
                    if (GetCurrent(trackIndex) != entry)
                    {
                        return;
                    }
                }
                return;
            }
            if (!entry.completed && to >= entry.endTime)
            {
                entry.completed = true;
                if (Complete != null)
                {
                    Complete(this, trackIndex, 1);
                }
            }
        }
    }
}
