using UnityEngine;

/// <summary>
/// The level map of one scene (map) at one difficulty. Shown, it puts one level button per level of
/// the scene under levelList; choosing a level makes it the selected level (pveHandler.SelectLevel)
/// and opens the ready screen on it in place of the map.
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

    /// <summary>
    /// A holder with a SelectLevelBtn inside, copied once per level; the level button's art: the
    /// background by difficulty, the number by level.
    /// </summary>
    public GameObject levelBtnPrefab;
    public Transform levelList;
    public Sprite[] levelBgs;
    public Sprite[] levelNumbers;

    /// <summary>
    /// A level is open when it is the first or the one before it has a star; the last open one is
    /// the tallest. A locked level shows its hint when tapped.
    /// </summary>
    void OnEnable()
    {
        foreach (Transform old in levelList)
        {
            Destroy(old.gameObject);
        }
        var levels = Singleton<GameState>.Instance.pveHandler.GetSceneLevels(map, difficulty);
        int count = GameDatas.levels.GetRegionLevelCount(map);
        int starsBefore = 0;
        for (int i = 0; i < count; i++)
        {
            int stars = levels != null && i < levels.Count ? levels[i].stars : 0;
            bool open = i == 0 || starsBefore > 0;
            LevelBossData boss = GameDatas.levels.GetBossData(difficulty, map, i);
            GameObject holder = Instantiate(levelBtnPrefab);
            holder.transform.SetParent(levelList);
            holder.transform.ResetLocalTransform();
            holder.SetActive(true);
            SelectLevelBtn button = holder.GetComponentInChildren<SelectLevelBtn>(true);
            button.chooseScript = this;
            button.SetView(map, difficulty, i, levelBgs[difficulty], levelNumbers[i], stars, open, open && (stars == 0 || i == count - 1), !open, boss == null ? null : boss.BossId);
            button.Show();
            button.SetAnimation();
            starsBefore = stars;
        }
    }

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
