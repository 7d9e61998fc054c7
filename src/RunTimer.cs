using UnityEngine;

/// <summary>
/// Time the run has been played, in game seconds; it does not count while paused.
/// </summary>
public class RunTimer : MonoBehaviour
{
    private bool paused;

    public float RunTime { get; private set; }

    public void TogglePause(bool pause)
    {
        paused = pause;
    }

    public void ResetTime()
    {
        RunTime = 0.0f;
    }

    void Update()
    {
        if (!paused)
        {
            RunTime += Time.deltaTime;
        }
    }
}
