using System;

/// <summary>
/// One attachment of a customization item: the source skeleton's attachment of that name, put on
/// the slot path configured for part.
/// </summary>
[Serializable]
public class AttachmentInfo
{
    public CustomizationPart part;
    public String attachmentName;
}
