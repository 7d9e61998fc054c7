/*
 * Builds lookup tables of boss definitions and per-level upgrade costs from the "bosses"
 * configuration asset, and lets a JSON settings array overwrite those costs in place. The
 * constructor fills both dictionaries keyed by boss ID and sorts each cost list by level, so
 * GetBossUpgradeCosts can index a list by level minus one. LoadNewSettings changes costs only for
 * bosses already loaded and adds no entries. For an unknown ID, the per-boss getters return null
 * or 0 instead of throwing.
 */
using System.Collections.Generic;
using Monsu.JSON;
using UnityEngine;
using System;

public class GameDataBoss
{
    public class BossUpCost 
    {
		public int level;
		public int fragAmount;
		public Wallet.Currency otherType;
		public int otherAmount;
	}
    Dictionary<string, GameBossDefinitions.GameBossData> defs = new Dictionary<string, GameBossDefinitions.GameBossData>();
	Dictionary<string, List<BossUpCost>> upCosts = new Dictionary<string, List<BossUpCost>>();

    public GameDataBoss()
    {
		var def = ConfigurationLoader.Load<GameBossDefinitions>("bosses");

		for ( int i=0; i<def.BOSS属性.Count; ++i)
		{
			var data = def.BOSS属性[i];
			// Dictionary.Add throws on a duplicate key, so each bossID may appear only once in the
			// asset's boss rows.
			defs.Add(data.bossID, data);
		}

		for ( int i=0; i<def.BOSS升级消耗.Count; ++i)
		{
			var data = def.BOSS升级消耗[i];
			List<BossUpCost> costs;

			// Cost rows for one boss may be scattered through the table; the first row seen for an
			// ID creates its list.
			if ( !upCosts.TryGetValue(data.bossID, out costs) )
			{
				costs = new List<BossUpCost>();
				upCosts.Add(data.bossID, costs);
			}

			costs.Add( new BossUpCost()
                {
					level = data.boss等级,
					fragAmount = data.Boss碎片,
					otherType = data.消耗货币类型,
					otherAmount = data.消耗货币数量,
				});
		}

		// Sorting makes list position follow level: with levels 1 to 4 present, index 0 holds
		// level 1, which GetBossUpgradeCosts relies on.
		foreach ( var d in upCosts.Values )
		{
            d.Sort((BossUpCost x, BossUpCost y) =>
            {
                return x.level.CompareTo(y.level);
            });
		}
    }

    /// <summary>
    /// Overwrites costs by position: the n-th entry of a boss's "lvCosts" replaces fields of the
    /// n-th entry in its sorted list, and the level field is left as it was. A null array is
    /// ignored.
    /// </summary>
    public void LoadNewSettings(Monsu.JSON.JSONArray upCostArray)
    {
		if ( upCostArray == null )
		{
			return;
		}

		for ( int idx=0; idx<upCostArray.Length; ++idx )
		{
			var bossUpCost = upCostArray[idx].Obj;

			string bossId = bossUpCost.GetString("id");
			
			var levelArr = bossUpCost.GetArray("lvCosts");
			for ( int lvIdx = 0; lvIdx < levelArr.Length; ++lvIdx )
			{
				var lvCost = levelArr[lvIdx].Obj;
				int fragAmount = (int)lvCost.GetNumber("frags");

				var otherCost = lvCost.GetObject("other");
				// A currency name that does not parse falls back to the enum's default value.
				Wallet.Currency otherType = UtilityFunctions.StringToEnum<Wallet.Currency>(otherCost.GetString("type"), default(Wallet.Currency));
				int otherAmount = (int)otherCost.GetNumber("amount");

				List<BossUpCost> price;
				// lvCosts may hold no more entries than the boss has cost rows, since price[lvIdx]
				// is indexed directly. An unknown boss ID is logged once per level entry and
				// skipped.
				if ( upCosts.TryGetValue(bossId, out price) )
				{
					price[lvIdx].fragAmount = fragAmount;
					price[lvIdx].otherType = otherType;
					price[lvIdx].otherAmount = otherAmount;
				}
				else
				{
					Logger.Error("Not Contains Boss of ID:" + bossId); 
				}


            } // end of level loop
		} // end of boss loop

    }

    /// <summary>
    /// Order of IDs follows dictionary enumeration, not the asset's row order.
    /// </summary>
    public string[] GetAllBossID()
    {
        string[] allId = new string[defs.Count];
        int i = 0;
        foreach ( var def in defs )
        {
                allId[i] = def.Key;
                i++;                        
        }
        return allId;
    }

    public GameBossDefinitions.GameBossData GetBossData(string id)
    {
        return defs.ContainsKey(id) ? defs[id] : null;
    }

    public int GetBossStartHealth(string id, int level)
    {
        return defs.ContainsKey(id) ? defs[id].GetBossHealth(level) : 0;
    }

    public BossEntity GetBossEntity(string id)
    {
        return defs.ContainsKey(id) ? defs[id].GetBossEntity() : null;
    }

    public GameObject GetBossUIPrefab(string id)
    {
        return defs.ContainsKey(id) ? defs[id].GetBossUIPrefab() : null;
    }

	/// <summary>
	/// Only levels 1 to 4 are served; level 2 reads data[1]. If that row's level differs, an error
	/// is logged but the row is still returned. Other levels or an unknown ID give null.
	/// </summary>
	public BossUpCost GetBossUpgradeCosts(string id, int level)
    {
		if ( upCosts.ContainsKey(id) )
		{
			var data = upCosts[id];

			if ( level > 0 && level < 5)
			{
				var cost = data[level-1];
				if ( cost.level != level )
				{
					DebugUtil.Error("Invalid UpgradeCost for BOSS "+id);
				}

				return cost;
			}
		}

		return null;
	}



}
