/*
 * Holds the player's bosses keyed by id, plus the id of the equipped one. Each boss is added once
 * and then updated in place by BossUpgrade. Equipping stores only an id, and lookups return null
 * when that id has no boss.
 */
using System.Collections.Generic;

public class BossManage
{
    private Dictionary<string, BossManage.Boss> AllBoss;

    public string equipBossId
    {
        get;
        private set;
    }

    public BossManage()
    {
        this.AllBoss = new Dictionary<string, BossManage.Boss>();
    }

    public void AddBoss(string id, int lv, int frags)
    {
        // A repeated id is ignored, so the first level and fragment values stay.
        if (!this.AllBoss.ContainsKey(id))
        {
            this.AllBoss.Add(id, new BossManage.Boss(id, lv, frags));
        }
    }

    /// <summary>
    /// The id must already exist, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void BossUpgrade(string id, int lv, int frags)
    {
        this.AllBoss[id].bossLv = lv;
        this.AllBoss[id].frags = frags;
    }

    public void EquipBoss(string id)
    {
        // The id is not checked; GetCurrentBoss returns null for an id that has no boss.
        this.equipBossId = id;
    }

    public List<BossManage.Boss> GetAllBoss()
    {
        // The list is new, but the Boss objects in it are the stored ones, so edits to them change
        // this manager's state.
        return new List<BossManage.Boss>(this.AllBoss.Values);
    }

    public BossManage.Boss GetBossFromId(string id)
    {
        // A null id, as before any boss is equipped, finds no boss.
        return (id == null || !this.AllBoss.ContainsKey(id) ? null : this.AllBoss[id]);
    }

    public BossManage.Boss GetCurrentBoss()
    {
        return this.GetBossFromId(this.equipBossId);
    }

    public void InitBoss()
    {
        // The equipped id is kept.
        this.AllBoss.Clear();
    }

    public class Boss
    {
        public string bossId;

        public int bossLv;

        public int frags;

        public Boss(string id, int lv, int frags)
        {
            this.bossId = id;
            this.bossLv = lv;
            this.frags = frags;
        }
    }
}
