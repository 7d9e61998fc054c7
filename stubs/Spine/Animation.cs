// Stands in for the Spine animation runtime (namespace Spine), not rebuilt: animations as a name, a
// duration and timed events; nothing is posed or drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        private readonly List<Event> events;

        public string Name { get; private set; }

        /// <summary>Length in seconds.</summary>
        public float Duration { get; private set; }

        internal Animation(string name, float duration, List<Event> events)
        {
            Name = name;
            Duration = duration;
            this.events = events;
            this.events.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        /// <summary>The animation's events, earliest first.</summary>
        internal IList<Event> Events
        {
            get { return events; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class EventData
    {
        public readonly string name;

        public string Name
        {
            get { return name; }
        }

        internal EventData(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// A named key at a time inside an animation, sent through AnimationState.Event when the
    /// animation's time passes it.
    /// </summary>
    public class Event
    {
        public EventData Data { get; private set; }

        /// <summary>Seconds from the start of the animation.</summary>
        public float Time { get; private set; }

        internal Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public override string ToString()
        {
            return Data.Name;
        }
    }
}
