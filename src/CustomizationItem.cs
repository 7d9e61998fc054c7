/*
 * Holds one customization entry: its category and the Spine attachments it places on skeleton
 * slots, keyed by slot path; AddPart throws if a slot path repeats.
 */
using Spine;
using System.Collections.Generic;

public class CustomizationItem
{
    public customizationCategory category;
    public Dictionary<string, Attachment> parts;// Slotpath, Attachment

    public CustomizationItem()
    {
        parts = new Dictionary<string, Attachment>();
    }

    public void AddPart(string targetSlotPath, Attachment attachment)
    {
        parts.Add(targetSlotPath, attachment);
    }

    public bool isEmpty()
    {
        return parts.Count <= 0;
    }
}
