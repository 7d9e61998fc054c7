using UnityEngine;

/// <summary>
/// The main menu. Its red points mark what waits for the player: unclaimed mails, and unclaimed
/// tasks or achievements.
/// </summary>
public class UI_MainMenu : MonoBehaviour
{
    public GameObject mailRedPoint;

    public GameObject taskRedPoint;

    public void SetRedPoint()
    {
        GameState state = Singleton<GameState>.Instance;
        SetVisible(mailRedPoint, state.ShowUnclaimMail);
        SetVisible(taskRedPoint, state.ShowUnclaimMainTask || state.ShowUnclaimDailyTask || state.ShowUnclaimAchievement);
    }

    private static void SetVisible(GameObject redPoint, bool visible)
    {
        if (redPoint != null)
        {
            redPoint.SetActive(visible);
        }
    }
}
