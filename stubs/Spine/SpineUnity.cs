// Stands in for the Spine renderer for Unity (namespace Spine.Unity), not rebuilt: components that
// hold a skeleton and advance its animation state every frame; nothing is drawn. The callers name
// SkeletonAnimation and SkeletonRenderer with and without `using Spine.Unity;`, so global aliases make
// the plain names mean these classes in every file.
global using SkeletonAnimation = Spine.Unity.SkeletonAnimation;
global using SkeletonRenderer = Spine.Unity.SkeletonRenderer;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// A skeleton's data as an asset (Resources JSON), e.g.
    /// {"slots": ["body", "hat"], "animations": [{"name": "attack", "duration": 0.8,
    /// "events": [{"name": "throw", "time": 0.4}]}]}.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class EventKey
        {
            public string name;
            public float time;
        }

        [Serializable]
        public class AnimationDefinition
        {
            public string name;
            public float duration;
            public EventKey[] events;
        }

        public string[] slots;
        public AnimationDefinition[] animations;

        private SkeletonData data;

        /// <summary>Built on first use from the fields above.</summary>
        public SkeletonData GetSkeletonData()
        {
            if (data != null)
            {
                return data;
            }
            SkeletonData built = new SkeletonData(false);
            if (slots != null)
            {
                foreach (string slot in slots)
                {
                    built.AddSlot(slot);
                }
            }
            if (animations != null)
            {
                Dictionary<string, EventData> eventData = new Dictionary<string, EventData>();
                foreach (AnimationDefinition definition in animations)
                {
                    List<Event> events = new List<Event>();
                    if (definition.events != null)
                    {
                        foreach (EventKey key in definition.events)
                        {
                            EventData ed;
                            if (!eventData.TryGetValue(key.name, out ed))
                            {
                                ed = new EventData(key.name);
                                eventData.Add(key.name, ed);
                            }
                            events.Add(new Event(key.time, ed));
                        }
                    }
                    built.AddAnimation(new Animation(definition.name, definition.duration, events));
                }
            }
            data = built;
            return data;
        }
    }

    /// <summary>
    /// Holds a skeleton built from skeletonDataAsset. With no asset the skeleton is open: any slot
    /// or animation name asked for exists (animations then last SkeletonData.DefaultDuration
    /// seconds and have no events).
    /// </summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        private Skeleton skeletonValue;
        private SkeletonData skeletonData;
        private SkeletonDataAsset builtFrom;

        /// <summary>
        /// Built on first use, and built again when skeletonDataAsset has been changed since.
        /// </summary>
        public Skeleton skeleton
        {
            get
            {
                Initialize(false);
                return skeletonValue;
            }
        }

        protected SkeletonData SkeletonData
        {
            get
            {
                Initialize(false);
                return skeletonData;
            }
        }

        /// <summary>
        /// Builds the skeleton (and, for SkeletonAnimation, the animation state) if it is not built
        /// yet, if the data asset changed, or always when overwrite is true.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (!overwrite && skeletonValue != null && ReferenceEquals(builtFrom, skeletonDataAsset))
            {
                return;
            }
            builtFrom = skeletonDataAsset;
            skeletonData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : new SkeletonData(true);
            skeletonValue = new Skeleton(skeletonData);
            OnBuilt(skeletonData);
        }

        protected virtual void OnBuilt(SkeletonData data)
        {
        }

        private void Awake()
        {
            Initialize(false);
        }
    }

    /// <summary>
    /// A skeleton with an animation state that advances by Time.deltaTime in each frame's Update.
    /// </summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        private AnimationState stateValue;

        public AnimationState state
        {
            get
            {
                Initialize(false);
                return stateValue;
            }
        }

        protected override void OnBuilt(SkeletonData data)
        {
            stateValue = new AnimationState(data);
        }

        /// <summary>The name of the animation on track 0, or null when it is empty.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null || entry.animation == null ? null : entry.animation.Name;
            }
        }

        /// <summary>
        /// True while a track plays the named animation and it has not ended: it loops, or its time
        /// is short of its endTime.
        /// </summary>
        public bool IsPlaying(string animationName)
        {
            AnimationState current = state;
            for (int i = 0; ; i++)
            {
                TrackEntry entry = current.GetCurrent(i);
                if (entry == null)
                {
                    if (!current.HasTrack(i))
                    {
                        return false;
                    }
                    continue;
                }
                if (entry.animation != null && entry.animation.Name == animationName && (entry.loop || entry.time < entry.endTime))
                {
                    return true;
                }
            }
        }

        /// <summary>The skeleton's animation of that name, or null.</summary>
        public Animation GetClip(string animationName)
        {
            return SkeletonData.FindAnimation(animationName);
        }

        private void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
