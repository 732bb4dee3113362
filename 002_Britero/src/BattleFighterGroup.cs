/*
 * Builds and holds one side's lineup of BattleFighter objects and keeps that side's battle totals.
 * Each SetFrom method appends to m_battleFighters, so Init must run first to clear the list, set
 * the side and create a GroupPlayer. Most setters keep list index equal to lineup slot by adding
 * null for empty slots. Slots 0–3 and 4–7 form the two rows that IsLastFighterOfRow checks. Before
 * a battle is computed, ResetForCompute sets the totals and same-series bonuses.
 * GetNextActionFighterIndex and SetActionFighterIndex then walk the living fighters in index order
 * within each round stage.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BattleFighterGroup
{
	/// <summary>
	/// Side number handed to every BattleFighter created here.
	/// </summary>
	private int m_side;
	
	private List<BattleFighter> m_battleFighters = new List<BattleFighter> ();

	/// <summary>
	/// Index of the fighter that acted last in the current stage; -1 means none has acted yet.
	/// </summary>
	private int m_lastActionFighterIndex;

	public BattleFighterGroup ()
	{

	}

	public string Nickname {
		get;
		set;
	}

	public int MomentumValue {
		get;
		set;
	}

	public int TotalDamage {
		get;
		set;
	}

	/// <summary>
	/// 损失战斗机总数，损失该项属性越低越好
	/// </summary>
	public int LostFighterNum {
		get;
		set;
	}

	public int TotalMaxHp {
		get;
		set;
	}
	
	public FighterGroupPlayer GroupPlayer {
		get;
		private set;
	}

	/// <summary>
	/// Must be called before any SetFrom method; it also replaces GroupPlayer with a new one bound
	/// to this group.
	/// </summary>
	public void Init (int side)
	{
		m_side = side;
		
		m_battleFighters.Clear ();
		
		GroupPlayer = new FighterGroupPlayer (this);
	}

	/// <summary>
	/// Blood-war enemies are read from the comma list in BloodWarEnemyData[enemyId] and packed one
	/// after another with no null gaps. Fighter and missile levels come from
	/// BloodWarEnemyLevelData[battleLevel].
	/// </summary>
	public void SetFromBloodEnemyData (int currentLevel, string enemyId, int countMax, int playerLineupSlotCount, int battleLevel)
	{
		Nickname = string.Format (TextData.Instance ["bloodwar_enemy_name"], currentLevel);
		
		this.MomentumValue = 0;
		
		JsonData dungeonData = BattleDataMgr.Instance.BloodWarEnemyData [enemyId];
		
		string hiro_enemy_list = (string)dungeonData ["enemy_list"];
		
		string[] serial_enemy_id_array = hiro_enemy_list.Split (new char[]{','});
		
		JsonData enemyData = BattleDataMgr.Instance.BloodWarEnemyLevelData [battleLevel];
		
		string[] enemy_level_array = ((string)enemyData ["enemy_level"]).Split (new char[]{','});
		
		string[] missile_level_array = ((string)enemyData ["missile_level"]).Split (new char[]{','});
		
		// Both level lists are indexed from a lineup size of 5, so 6 slots read element 1.
		// Subtracting one means level 1 adds no growth.
		int fighterLevel = int.Parse (enemy_level_array [playerLineupSlotCount - 5]) - 1;
		
		int missileLevel = int.Parse (missile_level_array [playerLineupSlotCount - 5]) - 1;
		
		JsonData fighterTypeData = DataMgr.Instance.FighterType;
		
		int currentCount = 0;
		
		for (int i = 0; i < serial_enemy_id_array.Length; i++) {
			
			string enemyFighterId = serial_enemy_id_array [i];
			
			// currentCount is compared before it is incremented, so with countMax 3 the fourth id
			// breaks the loop. A countMax of 0 or below means no limit.
			if (currentCount++ == countMax && countMax > 0)
				break;
			
			BattleFighter enemyFighter = new BattleFighter (m_side, this, m_battleFighters.Count);

			m_battleFighters.Add (enemyFighter);
			
			JsonData fighterData = fighterTypeData [enemyFighterId];
			
			BattleFighterData fighterDataCache = new BattleFighterData ((string)fighterData ["id"]);
			
			// Each stat is base + growth × level / 10, then scaled by the dungeon buff in tenths,
			// with integer division at each step. For example, base 100, growth 20 and
			// fighterLevel 4 give 100 + 8 = 108, and buff 15 gives 108 × 15 / 10 = 162.
			fighterDataCache.Attack = ((int)fighterData ["base_attack"] + (int)fighterData ["growth_attack"] * fighterLevel / 10) * (int)dungeonData ["buff_attack"] / 10;
			
			fighterDataCache.Defence = ((int)fighterData ["base_defence"] + (int)fighterData ["growth_defence"] * fighterLevel / 10) * (int)dungeonData ["buff_defence"] / 10;
			
			fighterDataCache.Hp = ((int)fighterData ["base_hp"] + (int)fighterData ["growth_hp"] * fighterLevel / 10) * (int)dungeonData ["buff_hp"] / 10;
			
			fighterDataCache.Energy = ((int)fighterData ["base_energy"] + (int)fighterData ["growth_energy"] * fighterLevel / 10) * (int)dungeonData ["buff_energy"] / 10;
			
			enemyFighter.FighterData = fighterDataCache;
			
			// The missile type comes from a dummy Fighter's static id_innate_missile, and every
			// enemy here shares the same missileLevel.
			Fighter staticFighter = Fighter.MakeDummyFighter ((string)fighterData ["id"]);

			string missileTypeId = (string)staticFighter.StaticData ["id_innate_missile"];
			
			BattleMissileData missileData = new BattleMissileData (missileTypeId, missileLevel);
			
			enemyFighter.AddMissileData (missileData);
		}
	}

	/// <summary>
	/// Loot-fragment enemies are packed with no gaps. The buff row is
	/// LootFragmentEnemyLevelData[level - 1], so level is 1-based. Every fighter gets the single
	/// missile_list id at level 1.
	/// </summary>
	public void SetFromLoofFragmentEnemyData (string name, int enemyIndex, int countMax, int level)
	{
		Nickname = name;
		
		this.MomentumValue = 0;
		
		JsonData dungeonData = BattleDataMgr.Instance.LootFragmentEnemyData [enemyIndex];
		
		string hiro_enemy_list = (string)dungeonData ["enemy_list"];
		
		string[] serial_enemy_id_array = hiro_enemy_list.Split (new char[]{','});

		// missile_list is stored as a number and turned into the string id that BattleMissileData
		// looks up.
		string missile = ((int)dungeonData["missile_list"]).ToString();

		JsonData enemyData = BattleDataMgr.Instance.LootFragmentEnemyLevelData [level - 1];

		int buff = (int)enemyData["buff"];

		JsonData fighterTypeData = DataMgr.Instance.FighterType;
		
		int currentCount = 0;
		
		for (int i = 0; i < serial_enemy_id_array.Length; i++) {
			
			string enemyFighterId = serial_enemy_id_array [i];
			
			if (currentCount++ == countMax && countMax > 0)
				break;
			
			BattleFighter enemyFighter = new BattleFighter (m_side, this, m_battleFighters.Count);
			
			m_battleFighters.Add (enemyFighter);
			
			JsonData fighterData = fighterTypeData [enemyFighterId];
			
			BattleFighterData fighterDataCache = new BattleFighterData ((string)fighterData ["id"]);
			
			// Only base stats are used, scaled by the buff in tenths: base 200 with buff 12 gives
			// 240.
			fighterDataCache.Attack = (int)fighterData ["base_attack"] * buff / 10;
			
			fighterDataCache.Defence = (int)fighterData ["base_defence"] * buff / 10;
			
			fighterDataCache.Hp = (int)fighterData ["base_hp"] * buff / 10;
			
			fighterDataCache.Energy = (int)fighterData ["base_energy"] * buff / 10;
			
			enemyFighter.FighterData = fighterDataCache;
			
			enemyFighter.AddMissileData(new BattleMissileData(missile, 1));
		}
	}
	
	/// <summary>
	/// Reads the fields enemy1 to enemy8. "-1" adds null, so list index i - 1 matches the slot. A
	/// filled field is a comma list of type, hp, attack, defence, energy, missile type and missile
	/// level, optionally followed by a second missile type and level.
	/// </summary>
	public void SetFromLevelData (JsonData levelData, string name)
	{
		Nickname = name;
		
		MomentumValue = 0;
		
		string enemy_special_skill = (string)levelData ["enemy_special_skill"];
		
		string[] enemy_special_skill_array = enemy_special_skill.Split (new char[]{','});
		
		enemy_special_skill = (string)levelData ["boss_lock"];
		
		string[] boss_lock_array = enemy_special_skill.Split (new char[]{','});
		
		int bossLockFlag = 0;
		
		for (int i=0; i<boss_lock_array.Length; i++) {
			
			int bossLockItem = int.Parse (boss_lock_array [i]);
			
			// boss_lock holds 1-based slot numbers. Each positive number sets its bit, with the
			// shift masked to 0–31. For example, "2,5" sets bits 2 and 5, so the fighters from
			// enemy2 and enemy5 get IsBossLock.
			if (bossLockItem > 0)
				bossLockFlag = bossLockFlag | (1 << (bossLockItem & 0x1F));
		}
		
		for (int i=1; i<9; i++) {
			
			string enemy_field = "enemy" + i;
			
			string enemy_field_data = (string)levelData [enemy_field];
			
			if (enemy_field_data != "-1") {
				
				string[] field_data_array = enemy_field_data.Split (new char[]{','});
				
				int fieldDataCount = field_data_array.Length;
				
				if (fieldDataCount < 7)
					GameUtils.LogError ("level enemy data is wrong:" + enemy_field);

				string fighterType = field_data_array [0];
				
				int hp = int.Parse (field_data_array [1]);
				
				int attack = int.Parse (field_data_array [2]);
				
				int defence = int.Parse (field_data_array [3]);
				
				int energy = int.Parse (field_data_array [4]);
				
				string missileType = field_data_array [5];
				
				int missileLevel = int.Parse (field_data_array [6]);

				string missile2Type = null;

				int missile2Level = 1;

				// A second missile is read only when there are 9 or more parts; with exactly 8
				// parts, part 7 is ignored.
				if (fieldDataCount >= 9)
				{
					missile2Type = field_data_array [7];

					missile2Level = int.Parse (field_data_array [8]);
				}

				// Bit i is tested because boss_lock numbers match the 1-based enemyN field
				// numbers.
				bool isBossLock = (bossLockFlag & (1 << i)) != 0;
				
				BattleFighter fighter = new BattleFighter (m_side, this, i - 1);
				
				m_battleFighters.Add (fighter);
				
				BattleFighterData fighterDataCache = new BattleFighterData (fighterType);
				
				fighterDataCache.Attack = attack;
				
				fighterDataCache.Defence = defence;
				
				fighterDataCache.Hp = hp;
				
				fighterDataCache.Energy = energy;

				fighterDataCache.IsBossLock = isBossLock;

				// enemy_special_skill needs an entry at position i - 1 for each filled slot. A 0
				// there clears the dizzy, antihurt and burn values taken from static data; any
				// other value keeps them.
				if (int.Parse (enemy_special_skill_array [i - 1]) == 0)
				{
					fighterDataCache.DizzyRound = 0;
					fighterDataCache.DizzyOdds = 0;
					fighterDataCache.AntihurtRound = 0;
					fighterDataCache.AntihurtEffect = 0;
					fighterDataCache.BurnRound = 0;
					fighterDataCache.BurnOdds = 0;
				}
				
				fighter.FighterData = fighterDataCache;

				BattleMissileData missileData = new BattleMissileData (missileType, missileLevel);
				
				fighter.AddMissileData (missileData);

				if (missile2Type != null)
				{
					BattleMissileData missile2Data = new BattleMissileData (missile2Type, missile2Level);
					
					fighter.AddMissileData (missile2Data);
				}
			} else {
				
				m_battleFighters.Add (null);
			}
		}
	}

	/// <summary>
	/// These four wrappers pick rows 0 to 3 of WorldBossEnemyData and a display name from TextData.
	/// </summary>
	public void SetFromWorldBossData ()
	{
		SetFromBossData (0, TextData.Instance ["world_boss_name"]);
	}

	public void SetFromCashBossData ()
	{
		SetFromBossData (1, TextData.Instance ["cash_boss_name"]);
	}
	
	public void SetFromFighterExpBossData ()
	{
		SetFromBossData (2, TextData.Instance ["fighter_exp_boss_name"]);
	}
	
	public void SetFromMissileExpBossData ()
	{
		SetFromBossData (3, TextData.Instance ["missile_exp_boss_name"]);
	}

	/// <summary>
	/// Uses the same enemyN field format as SetFromLevelData but reads only the first seven parts.
	/// It applies no boss lock and no special-skill flag, and "-1" slots add null.
	/// </summary>
	public void SetFromBossData (int index, string bossName)
	{
		Nickname = bossName;
		
		MomentumValue = 0;
		
		for (int i=1; i<9; i++) {
			
			string enemy_field = "enemy" + i;
			
			string enemy_field_data = (string)BattleDataMgr.Instance.WorldBossEnemyData [index] [enemy_field];
			
			if (enemy_field_data != "-1") {
				
				string[] field_data_array = enemy_field_data.Split (new char[]{','});
				
				int fieldDataCount = field_data_array.Length;
				
				if (fieldDataCount < 7)
					GameUtils.LogError ("level enemy data is wrong:" + enemy_field);

				string fighterType = field_data_array [0];
				
				int hp = int.Parse (field_data_array [1]);
				
				int attack = int.Parse (field_data_array [2]);
				
				int defence = int.Parse (field_data_array [3]);
				
				int energy = int.Parse (field_data_array [4]);
				
				string missileType = field_data_array [5];
				
				int missileLevel = int.Parse (field_data_array [6]);

				BattleFighter fighter = new BattleFighter (m_side, this, m_battleFighters.Count);
				
				m_battleFighters.Add (fighter);
				
				BattleFighterData fighterDataCache = new BattleFighterData (fighterType);

				fighterDataCache.Attack = attack;

				fighterDataCache.Defence = defence;

				fighterDataCache.Hp = hp;

				fighterDataCache.Energy = energy;

				fighter.FighterData = fighterDataCache;

				BattleMissileData missileData = new BattleMissileData (missileType, missileLevel);

				fighter.AddMissileData (missileData);

			} else {
				
				m_battleFighters.Add (null);
			}
		}
	}

	/// <summary>
	/// Here "-1" slots add nothing, not null. Later fighters therefore move down, and their index
	/// is the list count, not the slot number. Momentum comes from the data instead of being
	/// zeroed.
	/// </summary>
	public void SetFromFirstBattleData (JsonData firstBattleData)
	{
		Nickname = TextData.Instance ["name_" + (string)firstBattleData ["id"]];

		MomentumValue = (int)firstBattleData ["momentum"];

		for (int i=1; i<9; i++) {
			
			string enemy_field = "enemy" + i;
			
			string enemy_field_data = (string)firstBattleData [enemy_field];
			
			if (enemy_field_data != "-1") {
				
				string[] field_data_array = enemy_field_data.Split (new char[]{','});
				
				int fieldDataCount = field_data_array.Length;
				
				if (fieldDataCount < 7)
					GameUtils.LogError ("level enemy data is wrong:" + enemy_field);
				
				string fighterType = field_data_array [0];
				
				int hp = int.Parse (field_data_array [1]);
				
				int attack = int.Parse (field_data_array [2]);
				
				int defence = int.Parse (field_data_array [3]);
				
				int energy = int.Parse (field_data_array [4]);
				
				string missileType = field_data_array [5];
				
				int missileLevel = int.Parse (field_data_array [6]);
				
				BattleFighter fighter = new BattleFighter (m_side, this, m_battleFighters.Count);
				
				m_battleFighters.Add (fighter);
				
				BattleFighterData fighterDataCache = new BattleFighterData (fighterType);
				
				fighterDataCache.Attack = attack;
				
				fighterDataCache.Defence = defence;
				
				fighterDataCache.Hp = hp;
				
				fighterDataCache.Energy = energy;
				
				fighter.FighterData = fighterDataCache;
				
				BattleMissileData missileData = new BattleMissileData (missileType, missileLevel);
				
				fighter.AddMissileData (missileData);
				
			}
		}
	}

	/// <summary>
	/// Builds the player's side from the lineup slots. Buffs are percentages: Attack 1000 with
	/// attackBuff 15 gives 1000 × 115 / 100 = 1150. An empty FighterId adds null. A slot whose
	/// fighter object isn't found adds neither a fighter nor null.
	/// </summary>
	public void SetFromPlayerData (PlayerData playerData, int count = 0,
	                               int attackBuff = 0, int defenceBuff = 0, int hpBuff = 0, int energyBuff = 0)
	{
		PlayerInfo playerInfo = playerData.mPlayerInfo;
		
		PlayerFighters playerFighters = playerData.mPlayerFighters;
		
		PlayerMissiles playerMissiles = playerData.mPlayerMissiles;
		
		Nickname = playerInfo.nickName;
		
		MomentumValue = playerInfo.momentum;
		
		PlayerLineupSlots playerLineupSlots = playerData.mPlayerLineupSlots;

		int currentCount = 0;

		for (int i = 0; i < playerLineupSlots.LineupSlots.Count; i++) {
			
			LineupSlot playerLineupSlot = playerLineupSlots.LineupSlots [i];
			
			if (playerLineupSlot.FighterId != string.Empty) {
				
				// Only filled slots are counted against count. Once the limit is reached, the
				// break also stops nulls being added for the slots after it.
				if (currentCount++ == count && count > 0)
					break;
				
				string fighterId = playerLineupSlot.FighterId;

				Fighter playerFighter = playerFighters.GetFighterByObjId (fighterId);

				if (playerFighter != null) {
					
					BattleFighter fighter = new BattleFighter (m_side, this, i);
					
					m_battleFighters.Add (fighter);
					
					BattleFighterData fighterDataCache = new BattleFighterData (playerFighter.FighterKey);
					
					fighterDataCache.Attack = playerFighter.Attack * (100 + attackBuff) / 100;
					
					fighterDataCache.Defence = playerFighter.Defence * (100 + defenceBuff) / 100;
					
					fighterDataCache.Hp = playerFighter.Hp * (100 + hpBuff) / 100;
					
					fighterDataCache.Energy = playerFighter.Energy * (100 + energyBuff) / 100;

					// AdvanceTime is used as the advance level. The enemy setters above never call
					// this, so their fighters keep an empty effect map.
					fighterDataCache.SetupAbilityEffects (playerFighter.AdvanceTime);
					
					fighter.FighterData = fighterDataCache;
					
					Missile playerMissile = playerMissiles.GetMissileByObjectId (playerLineupSlot.Missile1Id);
					
					BattleMissileData missileData = new BattleMissileData (playerMissile.MissileKey, playerMissile.Level);
					
					fighter.AddMissileData (missileData);

					// Missile1Id is looked up without a check. The second missile is added only
					// when its id is not empty.
					if (playerLineupSlot.Missile2Id != string.Empty) {
						
						playerMissile = playerMissiles.GetMissileByObjectId (playerLineupSlot.Missile2Id);
						
						missileData = new BattleMissileData (playerMissile.MissileKey, playerMissile.Level);
						
						fighter.AddMissileData (missileData);
					}
				}
			} else {

				m_battleFighters.Add (null);
			}
		}
	}

	/// <summary>
	/// Returns null both for an out-of-range index and for an empty slot.
	/// </summary>
	public BattleFighter GetBattleFighter (int index)
	{
		if(index < 0 || index >= m_battleFighters.Count)
			return null;

		return m_battleFighters [index];
	}

	public int GetFighterCount ()
	{
		return m_battleFighters.Count;
	}

	/// <summary>
	/// Destroys every fighter, then empties the list and drops GroupPlayer. Init must run again
	/// before the group is reused.
	/// </summary>
	public void Destroy ()
	{
		for (int i = 0; i < m_battleFighters.Count; i++) {

			BattleFighter fighter = m_battleFighters [i];

			if(fighter != null)
			{
				fighter.Destroy ();
				
				m_battleFighters [i] = null;
			}
		}

		m_battleFighters.Clear ();
		
		GroupPlayer = null;
	}

	/// <summary>
	/// Destroys only each fighter's FighterPlayer; the fighters and the list are kept.
	/// </summary>
	public void DestroyFighterPlayers ()
	{
		for (int i = 0; i < m_battleFighters.Count; i++) {
			
			BattleFighter fighter = m_battleFighters [i];
			
			if(fighter != null)
			{
				fighter.FighterPlayer.Destroy ();
			}
		}
	}

	/// <summary>
	/// Resets the totals. TotalMaxHp is summed from each fighter's Hp after that fighter's own
	/// ResetForCompute.
	/// </summary>
	public void ResetForCompute ()
	{
		TotalDamage = 0;
		
		LostFighterNum = 0;
		
		TotalMaxHp = 0;
		
		for (int i = 0; i < m_battleFighters.Count; i++) {
			
			BattleFighter fighter = m_battleFighters [i];
			
			if(fighter != null)
			{
				fighter.ResetForCompute ();
				
				TotalMaxHp += fighter.Hp;
			}
		}

		// -1 makes the first GetNextActionFighterIndex start scanning at index 0.
		m_lastActionFighterIndex = -1;

		// Same-series bonus: every fighter with a positive OurSideSameSeriesFightersDamageAdd
		// raises DamageAddBySameSeries on each fighter of its series, itself included. Bonuses do
		// not stack and the highest wins; if two series-1 fighters carry 10 and 15, every series-1
		// fighter gets 15.
		for (int i = 0; i < m_battleFighters.Count; i++) {
			
			BattleFighter fighter = m_battleFighters [i];
			
			if(fighter != null)
			{
				int damageAdd = fighter.FighterData.GetAbilityEffectParam(DataMgr.AbilityEffectType.OurSideSameSeriesFightersDamageAdd);

				if(damageAdd > 0)
				{
					for (int j = 0; j < m_battleFighters.Count; j++) {

						BattleFighter currentFighter = m_battleFighters [j];
						
						if(currentFighter != null 
						   && fighter.FighterData.Series == currentFighter.FighterData.Series
						   && currentFighter.DamageAddBySameSeries < damageAdd)
						{
							currentFighter.DamageAddBySameSeries = damageAdd;
						}
					}
				}
			}
		}
	}

	public void ResetForRoundStage ()
	{
		m_lastActionFighterIndex = -1;
	}

	/// <summary>
	/// Rows are indexes 0–3 and 4–7. Returns true when no non-null entry comes later in the same
	/// row; dead fighters still count, because only null is checked. Any other index returns false.
	/// </summary>
	public bool IsLastFighterOfRow (int fighterIndex)
	{
		if (fighterIndex >= 0 && fighterIndex <= 3) {

			for (int i = fighterIndex + 1; i <= 3; i++) {

				if(i >= m_battleFighters.Count)
					break;

				BattleFighter fighter = m_battleFighters[i];

				if(fighter != null)
					return false;
			}

			return true;

		} else if (fighterIndex >= 4 && fighterIndex <= 7) {
			
			for (int i = fighterIndex + 1; i <= 7; i++) {

				if(i >= m_battleFighters.Count)
					break;

				BattleFighter fighter = m_battleFighters[i];
				
				if(fighter != null)
					return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Scans forward from the last actor for a non-null fighter with Hp above 0, and returns -1
	/// when none is left. It does not move the cursor itself; the caller must call
	/// SetActionFighterIndex. For example, with last = 2, slot 3 null, slot 4 dead and slot 5
	/// alive, it returns 5.
	/// </summary>
	public int GetNextActionFighterIndex ()
	{
		// Also covers an empty list: Count 0 makes the bound -1, and -1 >= -1 returns -1.
		if (m_lastActionFighterIndex >= m_battleFighters.Count - 1)
			return -1;

		int nextIndex = m_lastActionFighterIndex + 1;

		BattleFighter nextFighter = m_battleFighters [nextIndex];

		while(nextFighter == null || nextFighter.Hp <= 0)
		{
			nextIndex ++;

			if(nextIndex >= m_battleFighters.Count)
				return -1;

			nextFighter = m_battleFighters [nextIndex];
		}

		return nextIndex;
	}

	public void SetActionFighterIndex (int actionFighterIndex)
	{
		m_lastActionFighterIndex = actionFighterIndex;
	}

	/// <summary>
	/// Returns true for an empty list or one holding only nulls.
	/// </summary>
	public bool IsAllDied ()
	{
		for (int i = 0; i < m_battleFighters.Count; i++) {
			
			BattleFighter fighter = m_battleFighters [i];
			
			if(fighter != null && fighter.Hp > 0)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Only positive Hp is summed, so overkill never lowers the total.
	/// </summary>
	public int GetTotalRemainingHp ()
	{
		int totalHp = 0;

		for (int i = 0; i < m_battleFighters.Count; i++) {
			
			BattleFighter fighter = m_battleFighters [i];
			
			if(fighter != null
			   && fighter.Hp > 0)
				totalHp += fighter.Hp;
		}

		return totalHp;
	}

	/// <summary>
	/// Null slots are left out of the fighters array. SetFromDebugData restores the gaps from each
	/// entry's LineupIndex.
	/// </summary>
	public string GetFighterDataJson ()
	{
		JsonData groupData = new JsonData ();

		groupData ["nickname"] = Nickname;

		groupData ["momentum"] = MomentumValue;

		JsonData fighterDataArray = new JsonData ();

		for (int i = 0, imax = m_battleFighters.Count; i < imax; i++) {

			BattleFighter fighter = m_battleFighters[i];

			if(fighter != null)
				fighterDataArray.Add(fighter.ToJsonData());
		}

		groupData ["fighters"] = fighterDataArray;

		return groupData.ToJson ();
	}

	/// <summary>
	/// Appends each debug fighter in list order, first padding with nulls up to its LineupIndex.
	/// With one entry already present and LineupIndex 4, nulls go into indexes 1 to 3 and the
	/// fighter into 4.
	/// </summary>
	public void SetFromDebugData (JsonData debugGroupData)
	{
		Nickname = (string)debugGroupData ["nickname"];

		MomentumValue = (int)debugGroupData ["momentum"];

		JsonData debugFighterList = debugGroupData ["fighters"];
		
		for (int i = 0; i < debugFighterList.Count; i++) {
			
			JsonData debugFighter = debugFighterList [i];

			for(int index = (int)debugFighter ["LineupIndex"], j = m_battleFighters.Count; j < index; j ++)
			{
				m_battleFighters.Add(null);
			}

			BattleFighter fighter = new BattleFighter (this, debugFighter);
			
			m_battleFighters.Add (fighter);
		}
	}
}
