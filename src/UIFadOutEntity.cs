using UnityEngine;

/// <summary>
/// A UI element that fades out where it leaves the area of the UIFadOutRect above it (the cards of
/// a scrolling list). SetFadOut turns the fading on or off; the rect hands it the material that
/// draws the fade.
/// </summary>
public class UIFadOutEntity : MonoBehaviour
{
    public bool IsFadOut { get; private set; }

    public Material FadOutMaterial { get; set; }

    public void SetFadOut(bool fadOut)
    {
        IsFadOut = fadOut;
    }
}
