using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen cover that fades the run out. Alpha 0 is clear, 1 fully covered. The fade runs on
/// unscaled time, so it also runs while the game is paused.
/// </summary>
public class FadingCanvas : SceneSingletonRequireExisting<FadingCanvas>
{
    /// <summary>
    /// How the cover's alpha moves over the fade time t (0..1).
    /// </summary>
    public enum FadeStyle
    {
        Linear,
        EaseIn,
        EaseOut,
    }

    public float Alpha { get; private set; }

    public bool IsFading { get; private set; }

    /// <summary>
    /// Starts the fade again from a clear screen and covers it within time seconds.
    /// </summary>
    public void ReFade(float time, FadeStyle style)
    {
        StopAllCoroutines();
        StartCoroutine(FadeSequence(time, style));
    }

    private IEnumerator FadeSequence(float time, FadeStyle style)
    {
        IsFading = true;
        Alpha = 0.0f;

        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return null;
            t = time > 0.0f ? Mathf.Min(1.0f, t + Time.unscaledDeltaTime / time) : 1.0f;
            Alpha = Ease(t, style);
        }

        IsFading = false;
    }

    private static float Ease(float t, FadeStyle style)
    {
        switch (style)
        {
            case FadeStyle.EaseIn:
                return t * t;
            case FadeStyle.EaseOut:
                return 1.0f - (1.0f - t) * (1.0f - t);
            default:
                return t;
        }
    }
}
