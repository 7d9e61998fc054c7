/*
 * Boss data asset with two tables. One holds per-boss attributes: UI and entity prefab paths, a UI
 * offset, a description, two skill strings and five health values. The other holds upgrade cost
 * rows per boss and level. Rows load their prefabs on demand from Resources using the stored path.
 */
using System;
using ObtaRa;
using UnityEngine;
using PelvoNia;

[CreateAssetMenuAttribute (fileName = "bosses", menuName = "Monsu2/bossData", order = 4)]
public class GameBossDefinitions : ScriptableObject {

	[Table (typeof (GameBossData))]
	public GameBossTable BOSS属性;

	[Table (typeof (GameBossUpgradeData))]
	public GameBossUpgradeTable BOSS升级消耗;


	[Serializable]
	public class GameBossData {
		 public string bossID;

		[ResType(typeof(GameObject))] public ResPath BOSSUI预设;

		public Vector2 UIOffSet;
		[PelvoNia.ResType(typeof(BossEntity))] public ResPath BOSS预设;

		public string Desc;
		public string 技能一;
		public string 技能二;
		public int 一级血量;
		public int 二级血量;
		public int 三级血量;
		public int 四级血量;
		public int 五级血量;

		public GameObject GetBossUIPrefab() {
			// Resources.Load returns null when no asset of that type exists at the path, and
			// nothing here caches the result.
			return UnityEngine.Resources.Load<GameObject> (BOSSUI预设.rpath);
		}

		public BossEntity GetBossEntity() {
			return UnityEngine.Resources.Load<BossEntity> (BOSS预设.rpath);
		}

		/// <summary>
		/// Level is clamped into 1–5 before the switch, so 0 or below gives 一级血量 and 8 gives 五级血量;
		/// the default branch cannot be reached.
		/// </summary>
		public int GetBossHealth(int level) {
			switch (Mathf.Clamp(level, 1, 5)) {
			case 1:
				return 一级血量;
			case 2:
				return 二级血量;
			case 3:
				return 三级血量;
			case 4:
				return 四级血量;
			case 5:
				return 五级血量;
			default:
				return 0;
			}
		}
	}

	[Serializable]
	public class GameBossTable : DataTable <GameBossData>{}



	/// <summary>
	/// An upgrade row is identified by bossID together with boss等级 and costs a Wallet currency
	/// amount plus Boss碎片.
	/// </summary>
	[Serializable]
	public class GameBossUpgradeData {
		public string bossID;
		public int boss等级;
		public Wallet.Currency 消耗货币类型;
		public int 消耗货币数量;
		public int Boss碎片;
	}

	[Serializable]
	public class GameBossUpgradeTable : DataTable<GameBossUpgradeData>{}
}
