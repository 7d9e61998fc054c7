using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen between scenes. IsReadyToLoadScene tells it the next scene may load (for
/// example once the server has answered the end of a run).
/// </summary>
public class Loading : SceneSingletonRequireExisting<Loading>
{
    public bool IsReadyToLoadScene { get; set; }

    /// <summary>
    /// The splash shown while a run's scene is built, and the loading screen's background.
    /// </summary>
    public GameObject splash;
    public GameObject loadingBackground;

    /// <summary>
    /// Opacity of the loading background, 1 while shown.
    /// </summary>
    public float BackgroundAlpha { get; private set; }

    public bool IsLoadingActive
    {
        get { return loadingBackground != null && loadingBackground.activeSelf; }
    }

    void Start()
    {
        BackgroundAlpha = IsLoadingActive ? 1.0f : 0.0f;
    }

    public bool IsSomethingVisible()
    {
        return IsLoadingActive || (splash != null && splash.activeSelf);
    }

    public void HideSplash()
    {
        if (splash != null)
        {
            splash.SetActive(false);
        }
        HideLoading();
    }

    public void HideLoading()
    {
        BackgroundAlpha = 0.0f;
        if (loadingBackground != null)
        {
            loadingBackground.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the loading background out, by step of opacity each frame, then hides the splash and
    /// the background.
    /// </summary>
    public IEnumerator LoadingBKanimatorreduce(float step)
    {
        BackgroundAlpha = IsLoadingActive ? 1.0f : 0.0f;
        while (BackgroundAlpha > 0.0f && step > 0.0f)
        {
            yield return null;
            BackgroundAlpha = Mathf.Max(0.0f, BackgroundAlpha - step);
        }
        HideSplash();
    }
}
