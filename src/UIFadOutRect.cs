using UnityEngine;

/// <summary>
/// The area outside which the UIFadOutEntity elements under it fade out. SetfadOutMaterial hands its
/// fade material to every element under it that fades, inactive ones included (cards waiting in a
/// depot for reuse).
/// </summary>
public class UIFadOutRect : MonoBehaviour
{
    public Material fadOutMaterial;

    public void SetfadOutMaterial()
    {
        foreach (UIFadOutEntity entity in GetComponentsInChildren<UIFadOutEntity>(true))
        {
            if (entity.IsFadOut)
            {
                entity.FadOutMaterial = fadOutMaterial;
            }
        }
    }
}
