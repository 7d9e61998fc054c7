using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The showcase of the ready screen: the player's hero wearing the run cards (mount, pet, weapon,
/// through BagShowModelManage), or the equipped boss with the faces of the boss cards.
/// </summary>
public class UI_CheckpointsReady_ShowHero : MonoBehaviour
{
    public BagShowModelManage heroShow;
    public GameObject heroRoot;
    public GameObject bossRoot;
    public Transform bossModelHolder;
    public GameObject bossCardsRoot;
    public Image[] bossCardImages;

    /// <summary>
    /// Shows the hero with the run cards; beside it the equipped boss when showBoss, and the boss
    /// cards when showBossCards.
    /// </summary>
    public void SetAll(bool showBoss, bool showBossCards)
    {
        heroRoot.SetActive(true);
        RefreshCards(true);
        bossRoot.SetActive(showBoss);
        if (showBoss)
        {
            SetBossModel();
        }
        bossCardsRoot.SetActive(showBossCards);
        if (showBossCards)
        {
            RefreshCards(false);
        }
    }

    /// <summary>
    /// Shows the equipped boss and the boss cards in place of the hero.
    /// </summary>
    public void SetBossAll()
    {
        heroRoot.SetActive(false);
        bossRoot.SetActive(true);
        SetBossModel();
        bossCardsRoot.SetActive(true);
        RefreshCards(false);
    }

    /// <summary>
    /// Builds the equipped boss's model again (after the boss was changed); nothing is shown while
    /// no boss is equipped.
    /// </summary>
    public void SetBossModel()
    {
        Transform[] old = bossModelHolder.GetComponentsInChildren<Transform>(true);
        // Index 0 is the holder itself.
        for (int i = 1; i < old.Length; i++)
        {
            Destroy(old[i].gameObject);
        }
        BossManage bossManage = Singleton<GameState>.Instance.bossManage;
        BossManage.Boss boss = string.IsNullOrEmpty(bossManage.equipBossId) ? null : bossManage.GetCurrentBoss();
        if (boss == null)
        {
            return;
        }
        GameBossDefinitions.GameBossData data = GameDatas.bosses.GetBossData(boss.bossId);
        GameObject prefab = data == null ? null : data.GetBossUIPrefab();
        if (prefab == null)
        {
            return;
        }
        GameObject model = Instantiate(prefab);
        model.transform.SetParent(bossModelHolder);
        model.transform.ResetLocalTransform();
        model.transform.localPosition = data.UIOffSet;
        model.SetActive(true);
    }

    /// <summary>
    /// Shows the cards as they are now equipped: the hero's models for the run cards
    /// (playerCards), else the faces of the boss cards, one per image.
    /// </summary>
    public void RefreshCards(bool playerCards)
    {
        if (playerCards)
        {
            heroShow.CreateAllModels();
            return;
        }
        var bossCards = Singleton<GameController>.Instance.SelectedBossCards;
        for (int i = 0; i < bossCardImages.Length; i++)
        {
            bool shown = i < bossCards.Count;
            bossCardImages[i].gameObject.SetActive(shown);
            if (shown)
            {
                bossCardImages[i].sprite = bossCards[i].GetBossCardFace();
            }
        }
    }
}
