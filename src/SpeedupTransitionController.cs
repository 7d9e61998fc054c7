using System.Collections;
using UnityEngine;

/// <summary>
/// Swaps the theme shown in the run. A change that comes with a speed-up first plays the speed-up
/// transition for transitionTime seconds, then shows the new theme and calls back; a plain change
/// shows the new theme at once.
/// </summary>
public class SpeedupTransitionController : SceneSingleton<SpeedupTransitionController>
{
    public float transitionTime = 1.0f;

    /// <summary>
    /// Counts theme requests, so a transition that ends after a newer request leaves that
    /// request's theme in place.
    /// </summary>
    private int requestCount;

    public Theme CurrentTheme { get; private set; }

    /// <summary>
    /// onTransitionDone may be null (a change without speed-up).
    /// </summary>
    public void StartTransition(System.Action onTransitionDone, Theme theme)
    {
        ++requestCount;
        if (onTransitionDone == null)
        {
            ShowTheme(theme);
            return;
        }

        StartCoroutine(Transition(onTransitionDone, theme, requestCount));
    }

    private IEnumerator Transition(System.Action onTransitionDone, Theme theme, int request)
    {
        yield return new WaitForSeconds(transitionTime);

        if (request == requestCount)
        {
            ShowTheme(theme);
        }

        onTransitionDone();
    }

    private void ShowTheme(Theme theme)
    {
        if (theme == CurrentTheme)
        {
            if (theme != null && !theme.gameObject.activeSelf)
            {
                theme.Activate();
            }
            return;
        }

        if (CurrentTheme != null)
        {
            CurrentTheme.Deactivate(false);
        }

        CurrentTheme = theme;
        if (theme != null)
        {
            theme.Activate();
        }
    }
}
