using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One boss of the boss picker: its name, its level as lit stars, its fragments, a lock while the
/// player does not own it and a sign while it is the equipped boss. A tap on an owned boss chooses it
/// (the equipped boss, marked in the picker and shown on the ready screen) and opens the picker's
/// upgrade panel on it.
/// </summary>
public class BossCard : MonoBehaviour
{
    public Text bossName;
    public Image[] stars;
    public Sprite[] starSprites;
    public Text fragsText;
    public GameObject lockObject;
    public GameObject equipSign;
    public Button button;

    private string bossId;

    private void Awake()
    {
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    /// <summary>
    /// boss is null for a boss the player does not own.
    /// </summary>
    public void SetView(string id, BossManage.Boss boss)
    {
        bossId = id;
        bossName.text = Translatable.GetTranslation("Boss.Name." + id);
        ShowBoss(boss);
        Equip(boss != null && id == Singleton<GameState>.Instance.bossManage.equipBossId);
    }

    public void Equip(bool equipped)
    {
        equipSign.SetActive(equipped);
    }

    /// <summary>
    /// Shows the boss's level and fragments again, after an upgrade.
    /// </summary>
    public void LevelUp()
    {
        ShowBoss(Singleton<GameState>.Instance.bossManage.GetBossFromId(bossId));
    }

    public void OnClick()
    {
        BossManage.Boss boss = Singleton<GameState>.Instance.bossManage.GetBossFromId(bossId);
        SelectBoss picker = GetComponentInParent<SelectBoss>();
        if (boss != null && picker != null)
        {
            Singleton<GameState>.Instance.bossManage.EquipBoss(bossId);
            picker.Equip(bossId);
            SceneSingletonRequireExisting<UI_CheckpointsReady>.Instance.ResetBossModel();
            picker.SetUpLvView(bossId, boss.bossLv);
        }
    }

    /// <summary>
    /// The first level-many stars get the lit sprite (index 1), the others the unlit one.
    /// </summary>
    private void ShowBoss(BossManage.Boss boss)
    {
        int level = boss == null ? 0 : boss.bossLv;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].sprite = starSprites[i < level ? 1 : 0];
        }
        fragsText.text = boss == null ? "0" : boss.frags.ToString();
        lockObject.SetActive(boss == null);
    }
}
