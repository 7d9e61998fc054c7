/*
 * Card configuration: card rows with base parameters and resource paths, upgrade rows with
 * per-level increments, level costs, berry timings and UI rows, all kept as inspector tables on
 * GameCardDefinition. Initialize must run once before any lookup. It indexes upgrades first,
 * because each card then builds its per-level attribute arrays from the upgrade with its own ID.
 * It then indexes berries by card prefab name, UI rows by Id, and costs by (type, level) as
 * fragment, coin and gem amounts. LoadNewSetting can later overwrite cost entries from JSON.
 */
using System;
using System.Collections.Generic;
using Monsu.JSON;
using UnityEngine;
using ObtaRa;
using PelvoNia;


[Serializable]
public class CardDefinition
{
	public String ID;
    public string Name;
    public CardSide Side;
    public CardType Type;
    public CardSlot Slot;
    public int 抽卡权重;
	public int Index;
	public String Desc;
    public bool 主动技能;
	public string TutorialText;
	[ResType(typeof(Booster))] public ResPath Prefab;
	[ResType(typeof(Sprite))] public ResPath 卡面;
	[ResType(typeof(Sprite))] public ResPath 卡面NoBg;
	public float 参数1;
	public float 参数2;
	public float 参数3;
	public float Damage;

	public String DescBoss;
	[ResType(typeof(Booster))] public ResPath PrefabBoss;
	[ResType(typeof(Sprite))] public ResPath Boss卡面;
	[ResType(typeof(Sprite))] public ResPath Boss卡面NoBg;
	public float Boss参数1;
	public float Boss参数2;
	public float Boss参数3;

	#region Custom

	/// <summary>
	/// Cache for the last path segment of Prefab, filled on first read of PrefabName.
	/// </summary>
	private string _prefabName;
	public string PrefabName {
		get {
			if (string.IsNullOrEmpty(_prefabName)) {
				string path = Prefab.rpath;
				// "Boosters/Magnet" gives "Magnet"; a path without '/' is used whole.
				int index = path.LastIndexOf ('/');
				_prefabName = index < 0 ? path : path.Substring (index + 1);
			}
			return _prefabName;
		}
	}

	/// <summary>
	/// Slot per attribute index holding six level values; only the index named by the card's
	/// upgrade row is filled, and the others stay null.
	/// </summary>
	private float[][] attributes = new float[7][];
	private float[][] attributesBoss = new float[3][];

	/// <summary>
	/// With no upgrade row both arrays stay all null, so GetAttribute returns base values for every
	/// level.
	/// </summary>
	public void SetupAttributes(CardUpgrade upgrade) {
		if (upgrade != null) {
			CalcAttributeArray(upgrade, attributes, upgrade.AttrIndex, false);
			CalcAttributeArray(upgrade, attributesBoss, upgrade.AttrIndexBoss, true);
		}
	}

	/// <summary>
	/// 通过升级的数据表结合基础属性，生成属性数组
	/// </summary>
	/// <param name="upgrade"></param>
	/// <param name="attributes"></param>
	/// <param name="index"></param>
	/// <param name="forBoss"></param>
	private void CalcAttributeArray(CardUpgrade upgrade, float[][] attributes, int index, bool forBoss) {
		// Level 1 is the base value and each later level adds one increment: base 10 with
		// increments 2, 2, 3, 3, 5 gives 10, 12, 14, 17, 20, 25.
		float[] attrArr = attributes[index] = new float[6]; // 6 levels only for now
		attrArr[0] = GetBaseAttribute(index, forBoss);
		for (int i = 0; i < 5; i++) {
			attrArr[i+1] = attrArr[i] + upgrade.GetIncrement(i, forBoss);
		}
	}

	public float GetAttribute(int index, int level, bool forBoss) {
		float[][] allAttrs = forBoss ? attributesBoss : attributes;
		// Valid indices are 0–3 for player attributes (参数1–参数3, then Damage) and 0–2 for boss
		// attributes.
		int limit = forBoss ? 2 : 3;
		if (index < 0 || index > limit)  {
			DebugUtil.Error("Invalid attribute index :" + index);
			return 0.0f;
		}

		if (allAttrs[index] == null) {
			return GetBaseAttribute(index, forBoss); // levels has no attribute upgrade
		}

		// Level is clamped into the array: level 0 reads the base, and level 9 reads the sixth
		// value.
		level = Mathf.Clamp(level, 1, allAttrs[index].Length);
		return allAttrs[index][level - 1];
	}

	/// <summary>
	/// For boss, any index of 2 or more gives Boss参数3; for player, any index of 3 or more gives
	/// Damage.
	/// </summary>
	private float GetBaseAttribute(int index, bool forBoss) {
		if (forBoss) {
			switch (index) {
			case 0:
				return Boss参数1;
			case 1:
				return Boss参数2;
			default:
				return Boss参数3;
			}
		}
		else {
			switch (index) {
			case 0:
				return 参数1;
			case 1:
				return 参数2;
			case 2:
				return 参数3;
			default:
				return Damage;
			}
		}
	}

	public Booster GetPrefab() {
		return UnityEngine.Resources.Load<Booster>(Prefab.rpath);
	}

	public Sprite GetCardFace() {
		return UnityEngine.Resources.Load<Sprite>(卡面.rpath);
	}

	public Sprite GetCardFaceNoBg() {
		return UnityEngine.Resources.Load<Sprite> (卡面NoBg.rpath);
	}

	public Booster GetBossPrefab() {
		return UnityEngine.Resources.Load<Booster>(PrefabBoss.rpath);
	}

	public Sprite GetBossCardFace() {
		return UnityEngine.Resources.Load<Sprite>(Boss卡面.rpath);
	}

	public Sprite GetBossCardFaceNoBg() {
		return UnityEngine.Resources.Load<Sprite> (Boss卡面NoBg.rpath);
	}


	/// <summary>
	/// Returns a localized string through Translatable for the three known types, otherwise null.
	/// </summary>
	public static string CardTypeText(CardType type)
	{
		switch (type) {
		case CardType.Common:
			return Translatable.GetTranslation("Card.Type.Common");
		case CardType.Rare:
			return Translatable.GetTranslation("Card.Type.Rare");
		case CardType.Epic:
			return Translatable.GetTranslation("Card.Type.Epic");
		default:
			return null;
		}
	}
	#endregion


	public enum CardSlot {
		Mount,
		Pet,
		Item,
		Exp,
		Equip
	}

	public enum CardType {
		Common,
		Rare,
		Epic,
	}
    public enum CardSide
	{
        All,
        Player,
        Boss,
    }
}

[Serializable]
public class CardTable : DataTable<CardDefinition>{
}

[Serializable]
public class CardUpgrade  {
	public String ID;
	public String Desc;
	public byte AttrIndex;
	public float 增量2级;
	public float 增量3级;
	public float 增量4级;
	public float 增量5级;
	public float 增量6级;
	public String BossDesc;
	public byte AttrIndexBoss;
	public float Boss增量2级;
	public float Boss增量3级;
	public float Boss增量4级;
	public float Boss增量5级;
	public float Boss增量6级;

	/// <summary>
	/// Index 0 is the increment to level 2, up to index 4 for level 6; any other index adds 0.
	/// </summary>
	public float GetIncrement(int index, bool forBoss) {
		if (forBoss) {
			switch (index) {
				case 0: return Boss增量2级;
				case 1: return Boss增量3级;
				case 2: return Boss增量4级;
				case 3: return Boss增量5级;
				case 4: return Boss增量6级;
				default: return 0.0f;
			}
		}
		else {
			switch (index) {
				case 0: return 增量2级;
				case 1: return 增量3级;
				case 2: return 增量4级;
				case 3: return 增量5级;
				case 4: return 增量6级;
				default: return 0.0f;
			}
		}
	}
}

[Serializable]
public class CardUpgradeTable : DataTable<CardUpgrade>{
}

/// <summary>
/// One cost row; 类型 and 等级 together form the key in GameCardDefinition's cost lookup.
/// </summary>
[Serializable]
public class CardUpCosts
{
	public CardDefinition.CardType 类型;
	public int 等级;
    public int 碎片;
    public int 金币;
    public int 钻石;
}

[Serializable]
public class CardUpCostsTable : DataTable<CardUpCosts>
{
    public CardDefinition.CardType Type;
}




/// <summary>
/// Berry timing row; its ID is matched against card IDs during Initialize.
/// </summary>
[Serializable]
public class MagicBerryTime  {
	public String ID;
	public float 初始间隔;
	public float 最小间隔;
	public float 最大间隔;
}

[Serializable]
public class MagicBerryTable : DataTable<MagicBerryTime>{
}

[Serializable]
public class CardUIDefinition{
	public String Id;
	[ResType(typeof(GameObject))] public ResPath UIPrefab;
	public Vector2 uiOffset;
	public Vector2 uiScale = Vector2.one;
	public Vector2 bossUiOffset;
	/// <summary>
	/// Initial values: scale 1 for the normal UI and 0.35 for the boss UI.
	/// </summary>
	public Vector2 bossUiScale = Vector2.one * 0.35f;
	public bool flying;
	public bool haveAvatar;
	public string idleAnimation;
	public string bossIdleAnimation;
	public bool haveSkin;

	public GameObject GetPrefab() {
		return UnityEngine.Resources.Load<GameObject> (UIPrefab.rpath);
	}
}

[Serializable]
public class CardUIDefinitionTable : DataTable<CardUIDefinition>{

}

[CreateAssetMenuAttribute (fileName = "cards", menuName = "Monsu2/CardDefinition", order = 0)]
public class GameCardDefinition : ScriptableObject {
	/// <summary>
	/// Runtime lookups filled by Initialize; Unity does not serialize Dictionary, so they start
	/// empty on every load.
	/// </summary>
	public readonly Dictionary <String ,CardDefinition> CardDefinitionDict = new Dictionary<string, CardDefinition>();
	public readonly Dictionary <String ,CardUpgrade> CardUpgDict = new Dictionary<string, CardUpgrade>();
	public readonly Dictionary <String ,MagicBerryTime> BerryTimeDict = new Dictionary<string, MagicBerryTime>();
	public readonly Dictionary <String ,CardUIDefinition> CardUIDefinitionDict = new Dictionary<string, CardUIDefinition>();

    /// <summary>
    /// Value order is always fragments, coins, gems; both Initialize and the JSON loader keep it.
    /// </summary>
    private Dictionary<Pair<CardDefinition.CardType, int>, List<int>> CardUpCostDict = new Dictionary<Pair<CardDefinition.CardType, int>, List<int>>();

    [Table(typeof(CardDefinition))] public CardTable cards;

    [Table(typeof(CardUpgrade))] public CardUpgradeTable upgrades;

    [Table(typeof(MagicBerryTime))] public MagicBerryTable berries;

	[Table(typeof(CardUpCosts))] public CardUpCostsTable card升级消耗;

    [Table(typeof(CardUIDefinition))] public CardUIDefinitionTable cardsUIDef; //卡牌对应UI创建数据

	//常量,适用于所有卡: the tables hold levels 1-6 (base value plus 增量2级-增量6级, CalcAttributeArray)
	public int MaxCardLevel {get {return 6;} }

    /// <summary>
    /// Call only once per instance: the Add calls throw on keys already present.
    /// </summary>
    public void Initialize()
    {
		// Must come before the card loop, which looks up each card's upgrade row by ID.
		foreach (var upgrade in upgrades)
		{
			CardUpgDict.Add(upgrade.ID, upgrade);
		}

        foreach (var carddef in cards)
		{
			carddef.SetupAttributes(GetCardUpgrade(carddef.ID));
			CardDefinitionDict.Add(carddef.ID, carddef);
		}

		foreach (var berry in berries)
		{
			CardDefinition carddef;
			// Berry rows whose ID matches no card are dropped, and the key is the card's
			// PrefabName, not its ID.
			if (CardDefinitionDict.TryGetValue(berry.ID, out carddef))
			{
				BerryTimeDict.Add(carddef.PrefabName, berry);
			}
		}

		foreach (var def in cardsUIDef) {
			// Indexer assignment lets a later row with the same Id replace an earlier one instead
			// of throwing.
			CardUIDefinitionDict [def.Id] = def;
		}

        foreach (var costs in card升级消耗)
        {
            var typeAndLevel = Pair.Of<CardDefinition.CardType, int>(costs.类型, costs.等级);
            CardUpCostDict[typeAndLevel] = new List<int> {
                costs.碎片, costs.金币, costs.钻石
            };
        }
    }

	public CardDefinition GetCardDefinition(String id){
		return CardDefinitionDict.ContainsKey (id) ? CardDefinitionDict [id] : null;
	}

	public CardUIDefinition GetCardUIDefinition(String id){
		return CardUIDefinitionDict.ContainsKey (id) ? CardUIDefinitionDict [id] : null;
	}
	public CardUpgrade GetCardUpgrade(String id){
		return CardUpgDict.ContainsKey (id) ? CardUpgDict [id] : null;
	}

    public List<int> GetCardUpgradeCost(CardDefinition.CardType Type, int level)
    {
        var c = Pair.Of<CardDefinition.CardType, int>(Type, level);
        // Returns the stored list itself, so changing it changes later lookups.
        return CardUpCostDict.ContainsKey(c) ? CardUpCostDict[c] : null;
    }

    #region 同步新配置
    public void LoadNewSetting(JSONObject settingJson){
        // Only the "cardUpCosts" key is read; other keys are ignored.
        if(settingJson.ContainsKey("cardUpCosts")){
            LoadNewCardUpCostsSetting (settingJson.GetArray ("cardUpCosts"));
        }
    }

    void LoadNewCardUpCostsSetting (JSONArray cardUpCosts) {
        // Expected shape: an array of {type, lvCosts: [{frags, other: {type, amount}}]}.
        for (int i = 0; i < cardUpCosts.Length; i++) {     
            var cardCostOb = cardUpCosts [i].Obj;
            string type = cardCostOb.GetString ("type");

            CardDefinition.CardType cardType;
            // Matching is exact and case-sensitive; an unknown type logs a warning and skips its
            // whole level list.
            if (type.Equals ("common")) {
                cardType = CardDefinition.CardType.Common;
            } else if (type.Equals ("rare")) {
                cardType = CardDefinition.CardType.Rare;
            } else if (type.Equals ("epic")) {
                cardType = CardDefinition.CardType.Epic;
            } else {
                Logger.Warning ("Can not string to enum :" + type);
                continue;
            }

            var lvCostArray = cardCostOb.GetArray ("lvCosts");
            for (int j = 0; j < lvCostArray.Length; j++) {
                var lvCostOb = lvCostArray [j].Obj;
                var fragCost = (int)lvCostOb.GetNumber ("frags");
                var otherCostOb = lvCostOb.GetObject ("other");
                var resTypeStr = otherCostOb.GetString ("type");
                var resCount = (int)otherCostOb.GetNumber ("amount");
                // Level comes from array position (j = 0 is level 1), so the lvCosts list must
                // start at level 1 with no gaps.
                var type2Lv = Pair.Of<CardDefinition.CardType, int>(cardType,j+1);
                // COINS gives [frags, amount, 0] and GEMS gives [frags, 0, amount]; any other type
                // leaves that level's existing entry unchanged.
                if (resTypeStr.Equals ("COINS")) {
                    CardUpCostDict [type2Lv] = new List<int> {
                        fragCost, resCount, 0
                    };
                } else if (resTypeStr.Equals ("GEMS")) {
                    CardUpCostDict [type2Lv] = new List<int> {
                        fragCost, 0, resCount
                    };
                }
            }
        }
    }
    #endregion

}
public static class CardDefinitions {
	/// <summary>
	/// Looks up the card through GameDatas.cards; returns null for an unknown id.
	/// </summary>
	public static CardDefinition GetDefinitionForCardId(String id){
		return GameDatas.cards.GetCardDefinition (id);
	}
}
