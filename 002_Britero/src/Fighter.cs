/*
 * Holds one player-owned fighter: identity, formation placement, level and advancement progress,
 * and several stat sets. Parse fills it from a server JSON record, and InitForTypeID fills it from
 * type data alone. Both look up the type row in DataMgr.Instance.FighterType and keep it in
 * StaticData, which nearly every other method reads, so one of them must run first. Static
 * comparers build an integer score, put higher scores first and break ties by type id. Stat
 * helpers derive values for a given level and advance count, and partnership counters read the
 * current player's lineup and wings through GameData.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Fighter
{
	public bool IsNeedRemove;
	
	/// <summary>
	/// An empty LineupSlotId and a WingPositionIndex of -1 are exactly what IsLineuped, IsWing and
	/// the sort functions treat as not placed in the formation.
	/// </summary>
	public Fighter()
	{
		Id = null;
		FighterKey = null;
		Level = 1;
		LineupSlotId = string.Empty;
		WingPositionIndex = -1;
		IsNeedRemove = false;
		DiffPartnershipCount = 0;
	}
	
	public string Id { get; set; }							// 玩家战机的ID，玩家战机的主键
	public string FighterKey { get; set; }					// 战机的种类ID，在数据库中的外键ID
	public string LineupSlotId { get; set; }				// 阵容战机ID，在阵容战机列表中ID，没有加入编队时为空
	public int WingPositionIndex { get; set; }				// 阵容战机中所在的僚机位置, -1 表示不在僚机位置
	public string InnateMissileId { get; set; }				// 先天导弹战机ID
	
	public int Level { get; set; }							// 玩家战机的等级
	public long Exp { get; set; }							// 玩家战机的全部经验
	public long ExpInCurrentLevel { get; set; }				// 玩家战机在当前等级的经验
	public int PotentialCount { get; set; }					// 获得过的，潜能属性带来的等级
	public int AdvanceTime { get; set; }					// 进阶次数
	public int RefitTime { get; set; }						// 改装次数

	public int Attack { get; set; }							// 玩家战机的攻击力
	public int Defence { get; set; }						// 防御力
	public int Hp { get; set; }								// 生命值
	public int Energy { get; set; }							// 能量值
	
	public int PreviewAttack { get; set; }					// 玩家战机的潜能属性带来的攻击力
	public int PreviewDefence { get; set; }					// 防御力
	public int PreviewHp { get; set; }						// 生命值
	public int PreviewEnergy { get; set; }					// 能量值
	
	public int RefitAttack { get; set; }					// 玩家战机的改造攻击力
	public int RefitDefence { get; set; }					// 防御力
	public int RefitHp { get; set; }						// 生命值
	public int RefitEnergy { get; set; }					// 能量值
	
	public JsonData PartnershipList { get; set; }			// 玩家战机的羁绊数据
	public JsonData StaticData { get; set; }				// 玩家战机的静态数据
	                                          				// 不序列化的属性
	public int BasicHp { get; set; }						// 基础生命值（不包含强化石等附加）
	public int BasicAttack { get; set; }					// 基础攻击力
	public int BasicDefence { get; set; }					// 基础防御力
	public int BasicEnergy { get; set; }					// 基础能量值
	public int MaterialCount { get; set; }					// 材料数量
	public int NextAdvanceMaterialNeed { get; set; }		// 下次进阶的材料需求数量
	public int NextAdvanceMoneyNeed { get; set; }			// 下次进阶的金钱需求数量
	public int NextAdvanceLevelNeed { get; set; }			// 下次进阶的等级需求数量

	public int DiffPartnershipCount { get; set; }			// 差几个羁绊激活

	/// <summary>
	/// MemberwiseClone copies fields shallowly, so the clone shares the same StaticData and
	/// PartnershipList JsonData objects with the original, and changes to those objects show
	/// through both.
	/// </summary>
	public Fighter Clone() {
		return MemberwiseClone() as Fighter;
	}
	
	/// <summary>
	/// Produces a fighter with no Id, level 1 and the type's base stats, which the sort, name and
	/// stat helpers can still read.
	/// </summary>
	public static Fighter MakeDummyFighter(string fighterTypeId)
	{
		Fighter fighter = new Fighter();
		fighter.InitForTypeID(fighterTypeId);
		return fighter;
	}

	/// <summary>
	/// Sets both the current and Basic stats to the type's base values only; Level, AdvanceTime and
	/// the refit fields play no part here.
	/// </summary>
	public void InitForTypeID(string typeId)
	{
		FighterKey = typeId;
		StaticData = DataMgr.Instance.FighterType[FighterKey];
		
		if (StaticData == null)
		{
			GameUtils.LogError("Error! Can not get fighter type data for id:" + FighterKey);
		}
	
		Hp = (int)StaticData["base_hp"];
		Attack = (int)StaticData["base_attack"];
		Defence = (int)StaticData["base_defence"];
		Energy = (int)StaticData["base_energy"];
		
		BasicHp = Hp;
		BasicAttack = Attack;
		BasicDefence = Defence;
		BasicEnergy = Energy;
	}

	/// <summary>
	/// Every key is cast directly, so each listed field must be present in the record with a
	/// matching JSON type. After the plain fields, the type row and the rating row fill StaticData
	/// and the next-advance requirements.
	/// </summary>
	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		FighterKey = (string)data["fighterKey"];
		LineupSlotId = (string)data["lineupSlotId"];
		WingPositionIndex = (int)data["wingPositionIndex"];
		InnateMissileId = (string)data["innateMissileId"];
		
		Level = (int)data["level"];
		Exp = (long)data["exp"];
		ExpInCurrentLevel = (long)data["expInCurrentLevel"];
		PotentialCount = (int)data["potentialCount"];
		AdvanceTime = (int)data["advanceTime"];
		RefitTime = (int)data["refitTime"];
		
		Attack = (int)data["attack"];
		Defence = (int)data["defence"];
		Hp = (int)data["hp"];
		Energy = (int)data["energy"];
		
		PreviewAttack = (int)data["previewAttack"];
		PreviewDefence = (int)data["previewDefence"];
		PreviewHp = (int)data["previewHp"];
		PreviewEnergy = (int)data["previewEnergy"];
		
		RefitAttack = (int)data["refitAttack"];
		RefitDefence = (int)data["refitDefence"];
		RefitHp = (int)data["refitHp"];
		RefitEnergy = (int)data["refitEnergy"];
		
		PartnershipList = data["partnershipList"];
		
		// Basic stats are copied from the parsed totals, so after Parse they equal the server's
		// current values rather than a recomputed base.
		BasicHp = Hp;
		BasicAttack = Attack;
		BasicDefence = Defence;
		BasicEnergy = Energy;
		
		StaticData = DataMgr.Instance.FighterType[FighterKey];
		
		if (StaticData == null)
		{
			GameUtils.LogError("Error! Can not get fighter type data for id:" + FighterKey);
		}
		
		JsonData ratingData = DataMgr.Instance.FighterRatingData;
		int rating = (int)StaticData["rating"];
		// Rating rows are keyed by the rating number as a string, e.g. rating 4 looks up "4".
		JsonData ratingRow = ratingData[rating + ""];
		
		if (ratingRow != null)
		{
			int nextAdvanceTime = AdvanceTime + 1;	
			int maxAdvanceTime = (int)DataMgr.Instance.GameServerConfig["max_advance_level"];
			
			if (nextAdvanceTime <= maxAdvanceTime)
			{
				// The requirement arrays are zero-based by advance number: with AdvanceTime 2 the
				// next advance is 3, and index 2, the third entry, is read.
				NextAdvanceMaterialNeed = (int)ratingRow["_meterials_advance_need"][nextAdvanceTime - 1];
				NextAdvanceMoneyNeed = (int)ratingRow["_money_advance_need"][nextAdvanceTime - 1];
				NextAdvanceLevelNeed = (int)ratingRow["_level_advance_need"][nextAdvanceTime - 1];
			}
			else
			{
				// A material need of -1 marks that no further advance is possible; the money and
				// level needs keep whatever values they held before.
				NextAdvanceMaterialNeed = -1;
			}
		}
		
		// Not serialized properties
		MaterialCount = 0;
	}
	
	/// <summary>
	/// Negating SortFunc reverses its order: lower scores first and ties by ascending type id.
	/// </summary>
	public static int SortFuncAscending(Fighter a, Fighter b)
    {
        return -1 * SortFunc(a, b);
    }
	
    /// <summary>
    /// Higher scores come first. The score is 100000 for a lineup slot, plus 50000 for a wing
    /// position, plus quality*1000 + level; e.g. a lineup fighter of quality 3 at level 20 scores
    /// 103020 and outranks an unplaced quality 5 fighter at level 40 with 5040. Equal scores fall
    /// back to type id in descending string order.
    /// </summary>
    public static int SortFunc(Fighter a, Fighter b)
    {       
		int aBonus = (a.LineupSlotId == string.Empty) ? 0 : 100000;
        int bBonus = (b.LineupSlotId == string.Empty) ? 0 : 100000;
		
		aBonus += (a.WingPositionIndex == -1) ? 0 : 50000;
		bBonus += (b.WingPositionIndex == -1) ? 0 : 50000;
		
		aBonus += (int)a.StaticData["quality"] * 1000 + a.Level;
		bBonus += (int)b.StaticData["quality"] * 1000 + b.Level;
		
        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }
		
		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }
	
	/// <summary>
	/// Ignores level and placement: higher quality first, then type id descending.
	/// </summary>
	public static int GallerySortFunc(Fighter a, Fighter b)
	{
		int aBonus = (int)a.StaticData["quality"];
        int bBonus = (int)b.StaticData["quality"];

        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }
		
		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
	}
    
	/// <summary>
	/// Swapping the arguments inverts SortByRatingFunc, so here lower scores come first.
	/// </summary>
	public static int SortByRatingDescFunc(Fighter a, Fighter b)
    {
        return SortByRatingFunc(b, a);
    }

    /// <summary>
    /// Quality weighs 10000 per step, level 10 per level, then 2 for a lineup slot and 1 for a wing
    /// position; e.g. quality 4, level 30, in the lineup with no wing gives 40000 + 300 + 2 =
    /// 40302. Higher scores first.
    /// </summary>
    public static int SortByRatingFunc(Fighter a, Fighter b)
    {
        int aBonus = (int)a.StaticData["quality"] * 10000 + a.Level * 10;
        int bBonus = (int)b.StaticData["quality"] * 10000 + b.Level * 10;

        aBonus += (a.LineupSlotId == string.Empty) ? 0 : 2;
        bBonus += (b.LineupSlotId == string.Empty) ? 0 : 2;

        aBonus += (a.WingPositionIndex == -1) ? 0 : 1;
        bBonus += (b.WingPositionIndex == -1) ? 0 : 1;

        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }
    
	
	/// <summary>
	/// DiffPartnershipCount weighs 1000000 per unit, so a larger count comes first over any quality
	/// and level; among equal counts, quality*1000 + level decides, higher first.
	/// </summary>
	public static int SortByPartnershipFunc(Fighter a, Fighter b)
    {
        int aBonus = a.DiffPartnershipCount * 1000000 + (int)a.StaticData["quality"] * 1000 + a.Level;
        int bBonus = b.DiffPartnershipCount * 1000000 + (int)b.StaticData["quality"] * 1000 + b.Level;

		if (aBonus < bBonus)
        {
			return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }


	/// <summary>
	/// Mirrors SortByRatingFunc with level weighted 10000 and quality 10, so level decides first;
	/// e.g. level 12, quality 3, in lineup and on a wing scores 120000 + 30 + 2 + 1 = 120033.
	/// </summary>
	public static int SortByLevelFunc(Fighter a, Fighter b)
    {
        int aBonus = (int)a.StaticData["quality"] * 10 + a.Level * 10000;
        int bBonus = (int)b.StaticData["quality"] * 10 + b.Level * 10000;
		
        aBonus += (a.LineupSlotId == string.Empty) ? 0 : 2;
        bBonus += (b.LineupSlotId == string.Empty) ? 0 : 2;

        aBonus += (a.WingPositionIndex == -1) ? 0 : 1;
        bBonus += (b.WingPositionIndex == -1) ? 0 : 1;

        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }

	/// <summary>
	/// Higher total Exp first; equal Exp defers to SortByRatingFunc.
	/// </summary>
	public static int SortByExpDescendingFunc(Fighter a, Fighter b)
    {
        long aBonus = a.Exp;
        long bBonus = b.Exp;

        if (aBonus < bBonus)
        {
            return 1;
        }
        else if (aBonus > bBonus)
        {
            return -1;
        }

        return SortByRatingFunc(a, b);
    }
	
	/// <summary>
	/// Negating reverses both the Exp order and the rating tie-break.
	/// </summary>
	public static int SortByExpAscendingFunc(Fighter a, Fighter b)
    {
        return -1 * SortByExpDescendingFunc(a, b);
    }
	
	/// <summary>
	/// The result is the type's base_exp times exp_mul from the multiplier row at position level,
	/// truncated to a whole number; e.g. base_exp 100 and exp_mul 1.5 give 150.
	/// </summary>
	public long GetLevelUpNeedExp(int level)
	{
		JsonData expMulData = DataMgr.Instance.FighterLevelExpMulData;
		JsonData expMulRow = expMulData[level];
		float mul = (float)expMulRow["exp_mul"];
		return (long)((long)StaticData["base_exp"] * mul);
	}
	
	public long GetNextLevelNeedExp()
	{
		return GetLevelUpNeedExp(Level);
	}

    /// <summary>
    /// Fraction of the current level's requirement already earned, e.g. 75 of 150 gives 0.5; it is
    /// not clamped, so it exceeds 1 if ExpInCurrentLevel is larger.
    /// </summary>
    public float GetExpPercent()
    {
        float percent = (float)ExpInCurrentLevel / (float)GetNextLevelNeedExp();
        return percent;
    }
	
	public bool IsLineuped()
	{
		return (LineupSlotId != string.Empty);
	}

	public bool IsWing()
	{
		return (WingPositionIndex >= 0);
	}
	
	/// <summary>
	/// Each gain is the growth stat times the (level - 1) difference, divided by 10 once after
	/// subtracting, with integer truncation; e.g. growth_hp 25 from Level 3 to newLevel 5 gives
	/// (100 - 50) / 10 = 5. A newLevel below Level gives a negative gain.
	/// </summary>
	public void GetNewLevelAttributesAdd(int newLevel, out int hpAdd, out int energyAdd, out int attackAdd, out int defenceAdd)
	{
		hpAdd = ((int)StaticData["growth_hp"] * (newLevel - 1) - (int)StaticData["growth_hp"] * (Level - 1)) / 10;
		energyAdd = ((int)StaticData["growth_energy"] * (newLevel - 1) - (int)StaticData["growth_energy"] * (Level - 1)) / 10;
		attackAdd = ((int)StaticData["growth_attack"] * (newLevel - 1) - (int)StaticData["growth_attack"] * (Level - 1)) / 10;
		defenceAdd = ((int)StaticData["growth_defence"] * (newLevel - 1) - (int)StaticData["growth_defence"] * (Level - 1)) / 10;
	}
	
	public string GetName()
	{
		return GameUtils.GetNameByTypeId((string)StaticData["id"]);
	}
	
	public string GetMaterialName()
	{
		// Appends the localized text under key "material" to the fighter's name.
		return GetName() + TextData.Instance["material"];	
	}
    public string GetNickName()
    {
        // Nicknames are looked up in TextData under "nickname_" plus the type id.
        string id = "nickname_"+(string)StaticData["id"];
        return TextData.Instance[id];
    }
	public string GetDescription()
	{
		return GameUtils.GetDescriptionByTypeId((string)StaticData["id"]);
	}
	
	/// <summary>
	/// Walks thresholds level_1 to level_20 of progress row 0 and keeps the last one Attack meets,
	/// stopping at the first miss; the count over 20 is returned, e.g. meeting level_1 to level_7
	/// but not level_8 gives 0.35. levelNum starts at 1, so an Attack below level_1 still reports
	/// 0.05.
	/// </summary>
	public float GetAttackPercent()
	{
        JsonData data = DataMgr.Instance.FighterProgressData;
        JsonData row = data[0];
        string levelColumn;
        int levelNum = 1;

        for (int level = 1; level <= 20; level++)
        {
            levelColumn = "level_" + level;
            int value = (int)row[levelColumn];

            if (Attack >= value)
            {
                levelNum = level;
            }
            else
            {
                break;
            }
        }

        float percent = (float)levelNum / 20.0f;

        percent = Mathf.Clamp(percent, 0.0f, 1.0f);

        return percent;
	}
	
	/// <summary>
	/// Same threshold walk as GetAttackPercent, on progress row 1 against Defence.
	/// </summary>
	public float GetDefencePercent()
	{
        JsonData data = DataMgr.Instance.FighterProgressData;
		JsonData row = data[1];
        string levelColumn;
        int levelNum = 1;

        for (int level = 1; level <= 20; level++)
        {
            levelColumn = "level_" + level;
            int value = (int)row[levelColumn];

            if (Defence >= value)
            {
                levelNum = level;
            }
            else
            {
                break;
            }
        }

        float percent = (float)levelNum / 20.0f;

        percent = Mathf.Clamp(percent, 0.0f, 1.0f);

        return percent;
	}
	
	/// <summary>
	/// Same threshold walk as GetAttackPercent, on progress row 2 against Hp.
	/// </summary>
	public float GetHpPercent()
	{
        JsonData data = DataMgr.Instance.FighterProgressData;
		JsonData row = data[2];
        string levelColumn;
        int levelNum = 1;

        for (int level = 1; level <= 20; level++)
        {
            levelColumn = "level_" + level;
            int value = (int)row[levelColumn];

            if (Hp >= value)
            {
                levelNum = level;
            }
            else
            {
                break;
            }
        }

        float percent = (float)levelNum / 20.0f;

        percent = Mathf.Clamp(percent, 0.0f, 1.0f);

        return percent;
	}

	/// <summary>
	/// Same threshold walk as GetAttackPercent, on progress row 3 against Energy.
	/// </summary>
	public float GetEnergyPercent()
	{
        JsonData data = DataMgr.Instance.FighterProgressData;
		JsonData row = data[3];
        string levelColumn;
        int levelNum = 1;

        for (int level = 1; level <= 20; level++)
        {
            levelColumn = "level_" + level;
            int value = (int)row[levelColumn];

            if (Energy >= value)
            {
                levelNum = level;
            }
            else
            {
                break;
            }
        }

        float percent = (float)levelNum / 20.0f;

        percent = Mathf.Clamp(percent, 0.0f, 1.0f);

        return percent;
	}
	
	/// <summary>
	/// Rebuilds stats for the given level and advance count from type data instead of reading
	/// current stats. Each stat is base + growth * (level - 1) / 10 + the fighter's refit bonus +
	/// growth * 12 * advanceTime / 10, plus flat effects from unlocked abilities. E.g. base_attack
	/// 100, growth_attack 15, level 11, refit 8 and advanceTime 2 give 100 + 15 + 8 + 36 = 159
	/// before abilities.
	/// </summary>
	public static void ComputeFighterBaseAttributes(Fighter fighter, int level, int advanceTime, 
													out int newAttack, out int newDefence, out int newHp,
													out int newEnergy)
	{
		int baseAttack = (int)fighter.StaticData["base_attack"];
		int baseDefence = (int)fighter.StaticData["base_defence"];
        int baseHp = (int)fighter.StaticData["base_hp"];		
		int baseEnergy = (int)fighter.StaticData["base_energy"];
		
		int growthAttack = (int)fighter.StaticData["growth_attack"];
		int growthDefence = (int)fighter.StaticData["growth_defence"];
        int growthHp = (int)fighter.StaticData["growth_hp"];		
		int growthEnergy = (int)fighter.StaticData["growth_energy"];

        int attackLevel = growthAttack * (level - 1) / 10;
        newAttack = baseAttack + attackLevel;

        int defenceLevel = growthDefence * (level - 1) / 10;
        newDefence = baseDefence + defenceLevel;

        int hpLevel = growthHp * (level - 1) / 10;
        newHp = baseHp + hpLevel;

        int energyLevel = growthEnergy * (level - 1) / 10;
        newEnergy = baseEnergy + energyLevel;

        newAttack = newAttack + fighter.RefitAttack;
        newDefence = newDefence + fighter.RefitDefence;
        newHp = newHp + fighter.RefitHp;
        newEnergy = newEnergy + fighter.RefitEnergy;

        int attackAdvance = growthAttack * 12 * advanceTime / 10;
        newAttack = newAttack + attackAdvance;

        int defenceAdvance = growthDefence * 12 * advanceTime / 10;
        newDefence = newDefence + defenceAdvance;

        int hpAdvance = growthHp * 12 * advanceTime / 10;
        newHp = newHp + hpAdvance;

        int energyAdvance = growthEnergy * 12 * advanceTime / 10;
        newEnergy = newEnergy + energyAdvance;

        JsonData abilityList = fighter.StaticData["_ability_list"];
        // A non-array _ability_list counts as having no abilities.
        int abilityCount = abilityList.IsArray ? abilityList.Count : 0;

        for (int i = 0; i < abilityCount; ++i)
        {
            // Only abilities with index up to advanceTime - 2 apply: advanceTime 3 unlocks
            // abilities 0 and 1, and advanceTime 0 or 1 unlocks none.
            if (i > advanceTime - 2)
            {
                break;
            }

            JsonData ability = abilityList[i];
            JsonData effects = ability["_effects"];

            for (int j = 0; j < effects.Count; ++j)
            {
                JsonData effect = effects[j];
                // Each effect is a [type, value] pair; types other than HP, Attack, Defence and
                // Energy add nothing here.
                int type = (int)effect[0];
                int value = (int)effect[1];

                if (type == (int)EnumEffectType.HP)
                {
                    newHp = newHp + value;
                }
                else if (type == (int)EnumEffectType.Attack)
                {
                    newAttack = newAttack + value;
                }
                else if (type == (int)EnumEffectType.Defence)
                {
                    newDefence = newDefence + value;
                }
                else if (type == (int)EnumEffectType.Energy)
                {
                    newEnergy = newEnergy + value;
                }
            }
        }
	}
	
	/// <summary>
	/// Sums how many partnerships are satisfied for each fighter in the first eight lineup slots,
	/// optionally previewing newFighter in place of oldFighter or as an addition. The slot list
	/// must hold at least eight entries, and null or empty slots are skipped.
	/// </summary>
	public static int GetAllFighterPartnershipCount(Fighter newFighter, Fighter oldFighter)
	{
		int allCount = 0;
		List<LineupSlot> slotList = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
        for (int i = 0; i < 8; ++i)
        {
            LineupSlot slot = slotList[i];
            if (slot == null || slot.FighterId == null || slot.FighterId.Equals(string.Empty))
            {
                continue;
            }
            Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(slot.FighterId);
			allCount += GetFighterPartnershipCount(fighter, newFighter, oldFighter);
		}
		return allCount;
	}

	//检测某机体的羁绊需求数量
	private static int GetFighterPartnershipCount(Fighter targetfighter, Fighter newFighter, Fighter oldFighter)
	{
		// Counts the target's partnerships whose every listed fighter type is present; a null list
		// or "-1" gives 0. E.g. a type-0 partnership listing "101,102" counts once when 101 is in
		// a lineup slot and 102 on a wing.
		int allCount = 0;

		//获得羁绊列表
		string partnershipIdList = (string)targetfighter.StaticData["id_partnership_list"];
		//字符-1 代表没有
		if (partnershipIdList == null || partnershipIdList.Equals("-1"))
			return allCount;
		//获得list
		string[] partnershipArray = partnershipIdList.Split(',');
		//遍历每一个羁绊
		foreach (string partnershipId in partnershipArray)
		{
			//获得此羁绊的数据
			JsonData data = DataMgr.Instance.PartnershipData[partnershipId];
			//转化为列表
			string listString = (string)data["list"];
			string[] indexList = listString.Split(',');
			//条件类型
			int coditionType = (int)data["type"];
			// A partnership holds only if every listed type is found, and the first miss ends its
			// check.
			bool satisfy = true;
			foreach (string str in indexList)
			{
				bool found = false;
				// Only condition type 0 searches anything; for any other type, found stays false,
				// so that partnership is never counted.
				switch (coditionType)
				{
				case 0:					//--是己方主上阵战机中的序号成员
					List<LineupSlot> slotList = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
					//遍历主编队的每个战机
					for (int i = 0; i < slotList.Count; ++i)
					{
						string id = slotList[i].FighterId;
						if (id != null && !id.Equals(string.Empty))
						{
							Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(id);
							//如果类型一样
							if (fighter.FighterKey.Equals(str)) 
							{
								found = true;
								break;
							}
						}
					}
					
					// Types not found in the lineup slots are then searched among the wing
					// positions.
					if (!found)
					{
						//获得僚机列表
						List<string> wingIdList = GameData.Instance.CurrentPlayerData.mPlayerWingPositions.FighterIdList;
						//遍历每个id
						for (int i = 0; i < wingIdList.Count; ++i)
						{
							string id = wingIdList[i];
							if (id != null && !id.Equals(string.Empty))
							{
								Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(id);
								//如果新旧id相等
								if (newFighter != null && oldFighter != null && fighter.FighterKey == oldFighter.FighterKey)
								{
									// When both fighters are given, a wing fighter of oldFighter's
									// type is checked as newFighter, previewing a swap; the lineup
									// search above makes no such substitution.
									fighter = newFighter;
								}
								if (fighter.FighterKey.Equals(str))
								{
									found = true;
									break;
								}
							}
						}
						// With only newFighter given, its type counts as present, previewing its
						// addition.
						if (!found && newFighter != null && oldFighter == null)
						{
							if (newFighter.FighterKey.Equals(str))
							{
								found = true;
							}
						}
					}
					break;
				default:
					break;
				}

				if (!found)
				{
					satisfy = false;
					break;
				}
			}
			//判断是否符合条件了
			allCount += satisfy ? 1 : 0;
		}
		return allCount;
	}
}
