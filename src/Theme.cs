using System.Collections;
using UnityEngine;

/// <summary>
/// The look of a section (backdrop and scenery). The generators keep one inactive copy per theme;
/// SpeedupTransitionController shows one at a time.
/// </summary>
public class Theme : MonoBehaviour
{
    /// <summary>
    /// Seconds the old backdrop stays after another theme took over, unless it is hidden at once.
    /// </summary>
    public float deactivationDelay = 0.5f;

    public void Activate()
    {
        // A pending delayed hide must not switch off a theme that is shown again.
        StopAllCoroutines();
        gameObject.SetActive(true);
    }

    public void Deactivate(bool immediately)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        if (immediately || deactivationDelay <= 0.0f)
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(DeactivateAfterDelay());
    }

    private IEnumerator DeactivateAfterDelay()
    {
        yield return new WaitForSeconds(deactivationDelay);
        gameObject.SetActive(false);
    }
}
