using UnityEngine;

/// <summary>
/// The menu's shared icons, loaded from Resources under UI/Sprites/ (one folder per kind of icon,
/// each sprite named after what it stands for, e.g. UI/Sprites/Resources/HEARTS).
/// </summary>
public class UI_SpritesManager : SceneSingleton<UI_SpritesManager>
{
    private const string Folder = "UI/Sprites/";

    /// <summary>
    /// The icon of a reward or cost type.
    /// </summary>
    public Sprite GetResourceSprite(ResourceType type)
    {
        return Load("Resources/" + type);
    }

    public Sprite GetCurrencySprite(Wallet.Currency currency)
    {
        return Load("Currencies/" + currency);
    }

    /// <summary>
    /// The icon of a boss's fragments, spent to upgrade it.
    /// </summary>
    public Sprite GetBossFragSprite(string bossId)
    {
        return Load("BossFrags/" + bossId);
    }

    /// <summary>
    /// The art of a boss level's button: state 0 normal, 1 hard, 2 unlocked (cleared at least once).
    /// </summary>
    public Sprite GetBossLevelBtnImage(string bossId, int state)
    {
        return Load("BossLevels/" + bossId + "_" + state);
    }

    /// <summary>
    /// The badge of a first-clear reward: a card rarity (COMMON_CARD, RARE_CARD, EPIC_CARD) or another
    /// reward type.
    /// </summary>
    public Sprite GetCardTypeIconSprite(ResourceType type)
    {
        return Load("CardTypes/" + type);
    }

    public Sprite GetMailIconSprite(MailHandle.MailType type)
    {
        return Load("Mail/" + type);
    }

    /// <summary>
    /// The icon of one reward: a card's face for cards (null for an unknown card id), else the icon
    /// of its type.
    /// </summary>
    public Sprite GetSprite(ResourceType type, string id)
    {
        if (type == ResourceType.CARDS)
        {
            CardDefinition def = string.IsNullOrEmpty(id) ? null : GameDatas.cards.GetCardDefinition(id);
            return def == null ? null : def.GetCardFace();
        }
        return GetResourceSprite(type);
    }

    private static Sprite Load(string path)
    {
        return Resources.Load<Sprite>(Folder + path);
    }
}
