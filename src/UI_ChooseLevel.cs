using UnityEngine;

/// <summary>
/// The level map of one scene (map) at one difficulty. Choosing a level makes it the selected level
/// (pveHandler.SelectLevel) and opens the ready screen on it in place of the map.
/// </summary>
public class UI_ChooseLevel : MonoBehaviour
{
    /// <summary>
    /// The difficulty (0 normal, 1 hard), the scene and the level in view, each from 0.
    /// </summary>
    public int difficulty;
    public int map;
    public int level;

    public UI_CheckpointsReady checkpointsReady;

    public void LevelBtnOnClick(int levelId)
    {
        level = levelId;
        int[] selected = Singleton<GameState>.Instance.pveHandler.SelectLevel;
        selected[0] = difficulty;
        selected[1] = map;
        selected[2] = levelId;
        gameObject.SetActive(false);
        // SetLevelInfo sets the screen up, then shows it.
        checkpointsReady.SetLevelInfo();
    }
}
