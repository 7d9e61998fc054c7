/*
 * Pins an indicator to the right edge of the screen, at the target's height, while the target is
 * off screen and has not yet been seen. Once the target enters the viewport, the indicator stops
 * tracking. If dontShowAfterHidden is set, it is also hidden. Reset clears that state.
 */
using UnityEngine;

public class ScreenBorderIndicator : MonoBehaviour
{
    public Camera cam;
    public Transform target;
    public GameObject visuals;

    protected bool hasPassed;

    public bool dontShowAfterHidden = true;
    
    private void Start()
    {
        Reset();
    }

    public void Reset()
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        if (visuals == null)
        {
            visuals = gameObject;
        }

        hasPassed = false;

        visuals.SetActive(true);
    }

    private void LateUpdate()
    {
        Vector3 screenPosition = cam.WorldToViewportPoint(target.position);

        // Viewport coordinates run from 0 to 1, so the target is strictly on screen when both axes
        // are within 0.5 of the centre.
        if (Mathf.Abs(screenPosition.x - 0.5f) < 0.5f && Mathf.Abs(screenPosition.y - 0.5f) < 0.5f)
        {
            hasPassed = true;

            if (dontShowAfterHidden)
            {
                visuals.SetActive(false);
            }

            return;
        }

        if (hasPassed)
        {
            return;
        }

        // Keeping the viewport z maps the indicator back to the target's depth from the camera. y
        // is clamped to the screen and x is fixed at the right edge.
        Vector3 indicatorPosition = screenPosition;
        indicatorPosition.y = Mathf.Clamp(indicatorPosition.y, 0f, 1f);
        indicatorPosition.x = 1f;

        if (visuals.activeSelf == false && dontShowAfterHidden == false)
        {
            visuals.SetActive(true);
        }

        Vector3 worldPosition = cam.ViewportToWorldPoint(indicatorPosition);
        transform.position = worldPosition;
    }
}
