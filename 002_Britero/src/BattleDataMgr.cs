/*
 * A lazily created singleton that loads the static battle tables through DataMgr in Preload.
 * Preload also builds derived indexes: id lookups, PvP store order, parsed blood-war enemy lists
 * and oil-field rows grouped by zone. Preload must run before any getter, because every property
 * stays null until then. The id getters treat a lookup value as a 1-based row number into its
 * table. The range and bonus getters scan the tables linearly.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BattleDataMgr
{
    // Static ----------------------------------------------------------------
    private static BattleDataMgr _instance = null;
    public static BattleDataMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BattleDataMgr();
            }
            return _instance;
        }
    }

    private BattleDataMgr() 
    {
        
    }

    /// <summary>
    /// Every table property below is null until Preload assigns it.
    /// </summary>
    public JsonData ChapterData { get; set; }
    public JsonData ChapterDataLookup { get; set; }
    public JsonData LevelData { get; set; }
    public JsonData LevelDataLookup { get; set; }
    public JsonData PvpPointAwardData { get; set; }
    public JsonData StorePvpData { get; set; }
    public Dictionary<int, int> StorePvpDataOrder { get; set; }
    public JsonData BloodWarEnemyData { get; set; }
    public JsonData BloodWarLevelBonus { get; set; }
    public JsonData BloodWarRankBonus { get; set; }
    public JsonData BloodWarEnemyLevelData { get; set; }
    public JsonData LootFragmentEnemyData { get; set; }
    public JsonData LootFragmentEnemyLevelData { get; set; }
    public JsonData OilFieldData { get; set; }
    public Dictionary<int, List<JsonData>> OilFieldZoneMap { get; set; }
    public JsonData WorldBossLevelData { get; set; }
    public JsonData WorldBossEnemyData { get; set; }
    public JsonData FirstBattleData { get; set; }
    public JsonData FirstBattleAction { get; set; }

    public void Preload()
    {
        ChapterData = DataMgr.LoadDataTable("chapter_data");
        // The getters subtract one from each value in this lookup, so the value is treated as a
        // 1-based row number keyed by the row's "id".
        ChapterDataLookup = DataMgr.MakeLookupTable(ChapterData, "id");

        LevelData = DataMgr.LoadDataTable("level_data");
        LevelDataLookup = DataMgr.MakeLookupTable(LevelData, "id");

        PvpPointAwardData = DataMgr.LoadDataTable("pvp_point_award_data");

        StorePvpData = DataMgr.LoadDataTable("store_pvp_data");
        // Maps each row's "order" column to its row index. If an order value repeats, the later
        // row wins. An order of 3 on row 0 gives [3] = 0.
        StorePvpDataOrder = new Dictionary<int, int>();
        for (int i = 0; i < StorePvpData.Count; ++i)
        {
            StorePvpDataOrder[(int)StorePvpData[i]["order"]] = i;
        }

        BloodWarEnemyData = DataMgr.LoadDataTable("blood_war_enemy_data", true);
        for (int i = 0; i < BloodWarEnemyData.Count; ++i)
        {
            JsonData item = BloodWarEnemyData[i];
            // Each row gets an in-memory "_enemy_list" holding the parsed form of its "enemy_list"
            // field, so readers do not have to parse it again.
            item["_enemy_list"] = GameUtils.GetArrayJsonData<string>(item["enemy_list"]);
        }
        BloodWarLevelBonus = DataMgr.LoadDataTable("blood_war_level_bonus");
        BloodWarRankBonus = DataMgr.LoadDataTable("blood_war_rank_bonus");
        BloodWarEnemyLevelData = DataMgr.LoadDataTable("blood_war_enemy_level_data");

        LootFragmentEnemyData = DataMgr.LoadDataTable("loot_fragment_enemy_data");
        LootFragmentEnemyLevelData = DataMgr.LoadDataTable("loot_fragment_enemy_level_data");

        OilFieldData = DataMgr.LoadDataTable("oil_field_data", true);
        // Groups oil-field rows by their "zone" value. Each zone's list keeps the rows in table
        // order.
        OilFieldZoneMap = new Dictionary<int, List<JsonData>>();
        for (int i = 0; i < OilFieldData.Count; ++i)
        {
            JsonData item = OilFieldData[i];
            int zone = (int)item["zone"];
            List<JsonData> list;
            if (OilFieldZoneMap.ContainsKey(zone))
            {
                list = OilFieldZoneMap[zone];
            }
            else
            {
                list = new List<JsonData>();
                OilFieldZoneMap.Add(zone, list);
            }
            list.Add(item);
        }

        WorldBossLevelData = DataMgr.LoadDataTable("world_boss_level_data");
        WorldBossEnemyData = DataMgr.LoadDataTable("world_boss_enemy_data");

        FirstBattleData = DataMgr.LoadDataTable("first_battle_data");
        FirstBattleAction = DataMgr.LoadDataTable("first_battle_action");
    }

    // Level data ----------------------------------------------------------
    public JsonData GetLevelDataById(string levelId)
    {
        // A lookup value of 3 returns LevelData[2]. An id missing from the lookup fails here
        // instead of returning null.
        return LevelData[(int)LevelDataLookup[levelId] - 1];
    }

    // Chapter data ----------------------------------------------------------
    public JsonData GetChapterDataById(string chapterId)
    {
        return ChapterData[(int)ChapterDataLookup[chapterId] - 1];
    }

	/// <summary>
	/// Builds the display string from the chapter id alone, without reading any table.
	/// </summary>
	public string GetChapterName(string chapterId)
	{
        return "CH." + chapterId;
	}

	public string GetChapterDesp(string chapterId)
	{
		// Returns fixed description text with the chapter id prefixed.
		return chapterId + "- 某军用机场，战机轰鸣。随着数架战机振翅起飞，航空兵某旅超低空飞行、大机群对抗空战等高难战术课目训练拉开序幕。";
	}
	
	public string GetLevelName(string levelId)
	{
		// Returns a label made of a fixed prefix and the level id.
		return "关卡" + levelId;
	}

	public string GetLevelDesp(string levelId)
	{
		// Returns fixed description text with the level id prefixed.
		return levelId + "- 数架战机振翅起飞，航空兵某旅超低空飞行、大机群对抗空战等高难战术课目训练拉开序幕。";
	}

    //从表里读行号
	public int GetLastUnlockedChapterIndex()
	{
        // Finds the row of the player's most recent level, then reads its chapter. The lookup
        // value is returned as is, without the minus one that GetChapterDataById applies.
        JsonData recentLevel = GetLevelDataById(GameData.Instance.CurrentPlayerData.mPlayerInfo.lastLevelDataKey);
        // The chapter lookup is indexed with the level's id_chapter as a string key, as
        // GetChapterDataById does.
        return (int)ChapterDataLookup[recentLevel["id_chapter"].ToString()];
	}

    /// <summary>
    /// chapterIndex is a zero-based row of ChapterData. The method collects, in LevelData order,
    /// every level whose id_chapter equals that chapter's id. If nothing matches, the returned
    /// JsonData has had nothing added to it.
    /// </summary>
    public JsonData LoadChapterLevels(int chapterIndex)
    {
        JsonData data = new JsonData();
        int chapterId = (int)ChapterData[chapterIndex]["id"]; // 1, 2, 3, 4
        for (int i = 0; i < LevelData.Count; ++i)
        {
            if ((int)LevelData[i]["id_chapter"] == chapterId)
            {
                data.Add(LevelData[i]);
            }
        }
        //关卡
        return data;
    }

    /// <summary>
    /// Reads the two characters at positions 2 and 3 as a number. With "AB0307" the chapter is 3,
    /// and GetLevelIndex reads characters 4 and 5, giving 7. An id shorter than six characters or
    /// with non-digits there throws.
    /// </summary>
    public static int GetChapterIndex(string levelId)
    {
        return int.Parse(levelId.Substring(2, 2));
    }

    public static int GetLevelIndex(string levelId)
    {
        return int.Parse(levelId.Substring(4, 2));
    }

    /// <summary>
    /// Returns the award of the first row whose start_rank..end_rank range contains rank, with both
    /// ends inclusive. With rows 1–10 and 11–50, rank 10 matches the first row. A rank outside
    /// every row gives 0.
    /// </summary>
    public int GetPvpPointAward(int rank)
    {
        for (int i = 0; i < PvpPointAwardData.Count; ++i)
        {
            if (rank >= (int)PvpPointAwardData[i]["start_rank"]
                && rank <= (int)PvpPointAwardData[i]["end_rank"])
            {
                return (int)PvpPointAwardData[i]["point_award"];
            }
        }
        return 0;
    }

    /// <summary>
    /// Looks for an exact match on "level" and returns null when no row has it.
    /// </summary>
    public JsonData GetBloodWarLevelBonusByLevel(int level)
    {
        for (int i = 0; i < BloodWarLevelBonus.Count; ++i)
        {
            if (level == (int)BloodWarLevelBonus[i]["level"])
            {
                return BloodWarLevelBonus[i];
            }
        }
        return null;
    }
}
