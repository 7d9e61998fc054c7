// Stands in for the Spine animation runtime (namespace Spine), not rebuilt: skeletons with slots,
// skins and attachments kept as plain data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// What a skeleton is built from: its slot names, animations and event names. An open data set
    /// (made when no skeleton data asset is given) takes any slot or animation name it is asked for,
    /// creating it on first use; animations made that way last DefaultDuration seconds and hold no
    /// events.
    /// </summary>
    public class SkeletonData
    {
        public const float DefaultDuration = 1f;

        private readonly List<string> slotNames = new List<string>();
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        internal bool IsOpen { get; private set; }

        internal SkeletonData(bool open)
        {
            IsOpen = open;
        }

        internal IList<string> SlotNames
        {
            get { return slotNames; }
        }

        internal void AddSlot(string name)
        {
            if (!slotNames.Contains(name))
            {
                slotNames.Add(name);
            }
        }

        internal void AddAnimation(Animation animation)
        {
            animations[animation.Name] = animation;
        }

        /// <summary>Null when the (closed) data has no animation of that name.</summary>
        public Animation FindAnimation(string name)
        {
            if (name == null)
            {
                return null;
            }
            Animation animation;
            if (animations.TryGetValue(name, out animation))
            {
                return animation;
            }
            if (!IsOpen)
            {
                return null;
            }
            animation = new Animation(name, DefaultDuration, new List<Event>());
            animations.Add(name, animation);
            return animation;
        }
    }

    /// <summary>
    /// A named piece of art that a slot can show.
    /// </summary>
    public class Attachment
    {
        public string Name { get; private set; }

        public Attachment(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Slot
    {
        public string Name { get; private set; }

        /// <summary>What the slot shows; null shows nothing.</summary>
        public Attachment Attachment { get; set; }

        internal Slot(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A set of attachments, each filed under a slot index and an attachment name.
    /// </summary>
    public class Skin
    {
        private readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();
        private readonly Dictionary<int, Attachment> latestForSlot = new Dictionary<int, Attachment>();

        public string Name { get; private set; }

        public Skin(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
        }

        /// <summary>
        /// A later attachment under the same slot index and name replaces the earlier one.
        /// </summary>
        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (slotIndex < 0)
            {
                throw new ArgumentOutOfRangeException("slotIndex", "slotIndex must be >= 0.");
            }
            if (attachment == null)
            {
                throw new ArgumentNullException("attachment");
            }
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
            latestForSlot[slotIndex] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment;
            attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
            return attachment;
        }

        internal Attachment LatestForSlot(int slotIndex)
        {
            Attachment attachment;
            latestForSlot.TryGetValue(slotIndex, out attachment);
            return attachment;
        }
    }

    public class Skeleton
    {
        private readonly SkeletonData data;
        private readonly List<Slot> slots = new List<Slot>();

        public Skin Skin { get; private set; }

        public Skeleton(SkeletonData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            this.data = data;
            foreach (string slotName in data.SlotNames)
            {
                slots.Add(new Slot(slotName));
            }
        }

        /// <summary>-1 when there is no such slot (an open skeleton adds it instead).</summary>
        public int FindSlotIndex(string slotName)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Name == slotName)
                {
                    return i;
                }
            }
            if (data.IsOpen && slotName != null)
            {
                data.AddSlot(slotName);
                slots.Add(new Slot(slotName));
                return slots.Count - 1;
            }
            return -1;
        }

        /// <summary>Null when there is no such slot (an open skeleton adds it instead).</summary>
        public Slot FindSlot(string slotName)
        {
            int index = FindSlotIndex(slotName);
            return index < 0 ? null : slots[index];
        }

        /// <summary>
        /// Slots that already show an attachment keep it; each empty slot takes the attachment the
        /// new skin last filed for it, if any.
        /// </summary>
        public void SetSkin(Skin newSkin)
        {
            // Only a skeleton that had no skin yet takes the new skin's attachments into its empty
            // slots; a skin change leaves empty slots empty.
            bool first = Skin == null;
            Skin = newSkin;
            if (newSkin == null || !first)
            {
                return;
            }
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Attachment == null)
                {
                    Attachment attachment = newSkin.LatestForSlot(i);
                    if (attachment != null)
                    {
                        slots[i].Attachment = attachment;
                    }
                }
            }
        }
    }
}
