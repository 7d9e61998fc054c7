using UnityEngine;

/// <summary>
/// The task screen; its daily tab carries a red point while a daily task waits to be claimed.
/// </summary>
public class TaskUI : MonoBehaviour
{
    public GameObject dailyTaskRedPoint;

    public void SetDailyTaskRedPoint()
    {
        if (dailyTaskRedPoint != null)
        {
            dailyTaskRedPoint.SetActive(Singleton<GameState>.Instance.ShowUnclaimDailyTask);
        }
    }
}
