/*
 * Holds one fighter's battle stats together with the passive ability effects unlocked by its
 * advance level. One constructor restores a fighter from the JSON that ToJsonData writes and
 * rebuilds its effects. The other reads the static entry in DataMgr.Instance.FighterType and
 * leaves Attack, Defence, Hp and Energy for the caller to assign. SetupAbilityEffects reads the
 * type's ability list, sums the params of each effect type into m_abilityEffectMap, and
 * GetAbilityEffectParam reads that map during battle.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BattleFighterData
{
	public const int kSeriesChina = 0;//中国系
	public const int kSeriesUSA = 1;//美国系
	public const int kSeriesRussia = 2;//俄罗斯系
	public const int kSeriesUN = 3;//多国系

	/// <summary>
	/// Advance level that was last passed to SetupAbilityEffects or read from JSON. ToJsonData
	/// writes it out so that the effects can be rebuilt on load.
	/// </summary>
	private int m_advanceLevel;
	
	//特性类型，参数
	private Dictionary<int, int> m_abilityEffectMap = new Dictionary<int, int> ();

	/// <summary>
	/// Restores a fighter from an object with the keys ToJsonData writes. IsBossLock and the four
	/// main stats come only from this JSON. Ability effects are not stored; they are rebuilt from
	/// the static table, so FighterTypeId must name an entry in DataMgr.Instance.FighterType.
	/// </summary>
	public BattleFighterData (JsonData jsonData)
	{

		FighterTypeId = (string)jsonData ["FighterTypeId"];

		IsBossLock = (bool)jsonData ["IsBossLock"];

		Attack = (int)jsonData ["Attack"];
		
		Defence = (int)jsonData ["Defence"];
		
		Hp = (int)jsonData ["Hp"];
		
		Energy = (int)jsonData ["Energy"];

		Hit = (int)jsonData ["Hit"];
		
		Evade = (int)jsonData ["Evade"];
		
		Cri = (int)jsonData ["Cri"];
		
		AntiCri = (int)jsonData ["AntiCri"];
		
		Block = (int)jsonData ["Block"];
		
		AntiBlock = (int)jsonData ["AntiBlock"];

		Rating = (int)jsonData ["Rating"];

		Series = (int)jsonData ["Series"];
		
		InnateMissileType = (string)jsonData ["InnateMissileType"];
		
		AttackRange = (int)jsonData ["AttackRange"];
		
		DizzyRound = (int)jsonData ["DizzyRound"];
		
		DizzyOdds = (int)jsonData ["DizzyOdds"];
		
		AntihurtRound = (int)jsonData ["AntihurtRound"];
		
		AntihurtEffect = (int)jsonData ["AntihurtEffect"];
		
		BurnRound = (int)jsonData ["BurnRound"];
		
		BurnOdds = (int)jsonData ["BurnOdds"];

		m_advanceLevel = (int)jsonData ["AdvanceLevel"];
		
		// Runs last because SetupAbilityEffects looks up the static entry by FighterTypeId, which
		// is assigned at the top.
		SetupAbilityEffects (m_advanceLevel);
	}

	/// <summary>
	/// 初始化后可以设置四个属性值
	/// </summary>
	public BattleFighterData (string fighterTypeId)
	{

		FighterTypeId = fighterTypeId;

		JsonData staticData = DataMgr.Instance.FighterType [FighterTypeId];
		
		// Static table keys are lower-case snake_case; fire_round and fire_odds feed the Burn
		// properties.
		Rating = (int)staticData ["rating"];
		
		Series = (int)staticData ["series"];
		
		InnateMissileType = (string)staticData ["id_innate_missile"];
		
		AttackRange = (int)staticData ["attack_range"];
		
		DizzyRound = (int)staticData ["dizzy_round"];
		
		DizzyOdds = (int)staticData ["dizzy_odds"];
		
		AntihurtRound = (int)staticData ["antihurt_round"];
		
		AntihurtEffect = (int)staticData ["antihurt_effect"];
		
		BurnRound = (int)staticData ["fire_round"];
		
		BurnOdds = (int)staticData ["fire_odds"];

		Hit = (int)staticData ["hit"];
		
		Evade = (int)staticData ["evade"];
		
		Cri = (int)staticData ["cri"];
		 
		AntiCri = (int)staticData ["anticri"];
		
		Block = (int)staticData ["block"];
		
		AntiBlock = (int)staticData ["antiblock"];

		// No ability effects are built here, so the map stays empty until SetupAbilityEffects is
		// called, as BattleFighterGroup.SetFromPlayerData does.
		m_advanceLevel = 0;
	}

	public string FighterTypeId {
		get;
		private set;
	}

	public bool IsBossLock {
		get;
		set;
	}

	public int Attack {
		get;
		set;
	}

	public int Defence {
		get;
		set;
	}
	
	public int Hp {
		get;
		set;
	}

	public int Energy {
		get;
		set;
	}

	public int Hit {
		get;
		private set;
	}

	public int Evade {
		get;
		private set;
	}

	public int Cri {
		get;
		private set;
	}

	public int AntiCri {
		get;
		private set;
	}

	public int Block {
		get;
		private set;
	}

	public int AntiBlock {
		get;
		private set;
	}

	public int Rating {
		get;
		private set;
	}

	public int Series {
		get;
		private set;
	}

	public string InnateMissileType {
		get;
		private set;
	}

	public int AttackRange {
		get;
		set;
	}

	public int DizzyRound {
		get;
		set;
	}

	public int DizzyOdds {
		get;
		set;
	}

	public int AntihurtRound {
		get;
		set;
	}

	public int AntihurtEffect {
		get;
		set;
	}

	public int BurnRound {
		get;
		set;
	}

	public int BurnOdds {
		get;
		set;
	}

	/// <summary>
	/// Writes every stat plus AdvanceLevel under the exact keys the JSON constructor reads. The
	/// effect map is left out because it is rebuilt from AdvanceLevel.
	/// </summary>
	public JsonData ToJsonData ()
	{

		JsonData jsonData = new JsonData ();
		
		jsonData ["FighterTypeId"] = FighterTypeId;
		
		jsonData ["IsBossLock"] = IsBossLock;
		
		jsonData ["Attack"] = Attack;
		
		jsonData ["Defence"] = Defence;
		
		jsonData ["Hp"] = Hp;
		
		jsonData ["Energy"] = Energy;

		jsonData ["Hit"] = Hit;
		
		jsonData ["Evade"] = Evade;
		
		jsonData ["Cri"] = Cri;
		
		jsonData ["AntiCri"] = AntiCri;
		
		jsonData ["Block"] = Block;
		
		jsonData ["AntiBlock"] = AntiBlock;

		jsonData ["Rating"] = Rating;

		jsonData ["Series"] = Series;
		
		jsonData ["InnateMissileType"] = InnateMissileType;
		
		jsonData ["AttackRange"] = AttackRange;
		
		jsonData ["DizzyRound"] = DizzyRound;
		
		jsonData ["DizzyOdds"] = DizzyOdds;
		
		jsonData ["AntihurtRound"] = AntihurtRound;
		
		jsonData ["AntihurtEffect"] = AntihurtEffect;
		
		jsonData ["BurnRound"] = BurnRound;
		
		jsonData ["BurnOdds"] = BurnOdds;
		
		jsonData ["AdvanceLevel"] = m_advanceLevel;

		return jsonData;
	}

	/// <summary>
	/// Rebuilds the effect map from the first advanceLevel - 1 entries of this type's
	/// _ability_list. Each entry's _effects is a list of [type, param] pairs. Params of the same
	/// type are summed, and only positive totals are kept.
	/// </summary>
	public void SetupAbilityEffects (int advanceLevel)
	{
		m_advanceLevel = advanceLevel;

		List<BFAbilityEffect> abilityEffects = new List<BFAbilityEffect> ();

		JsonData stypeData = DataMgr.Instance.FighterType [FighterTypeId];

		JsonData ability_list = stypeData ["_ability_list"];

		for (int i = 0, l = ability_list.IsArray ? ability_list.Count : 0; i < l; i++) {

			// With advanceLevel 3, entries i = 0 and 1 are used and the loop breaks at i = 2,
			// since 2 > 1. With advanceLevel 0 or 1, no entry is used and the map ends empty.
			if (i > advanceLevel - 2)
				break;

			JsonData staticData = ability_list [i];

			JsonData effectArray = staticData ["_effects"];
			
			for (int j = 0; j < effectArray.Count; j++) {

				JsonData effectData = effectArray [j];

				int effectType = (int)effectData [0];

				int param = (int)effectData [1];

				// The four main-stat effects are left out of the map, so GetAbilityEffectParam
				// returns 0 for them.
				if (effectType == (int)DataMgr.AbilityEffectType.Attack || effectType == (int)DataMgr.AbilityEffectType.Defence
					 || effectType == (int)DataMgr.AbilityEffectType.HP || effectType == (int)DataMgr.AbilityEffectType.Energy)
					continue;

				abilityEffects.Add (new BFAbilityEffect (effectType, param));
			}
		}
		
		m_abilityEffectMap.Clear ();
		
		// Each type index below NUM is merged once. A total of zero or below gets no entry; for
		// example, +5 and -5 of one type leave nothing.
		for (int i = 0, l = (int)DataMgr.AbilityEffectType.NUM; i < l; i++) {
			
			int effectParam = MergeAbilityEffectParams (i, abilityEffects);
			
			if (effectParam > 0) {

				m_abilityEffectMap.Add (i, effectParam);

				GameUtils.Log ("ability effect: " + i + "," + effectParam);
			}
		}

		abilityEffects.Clear ();
	}

	/// <summary>
	/// Returns the sum of Param over effects whose Type matches, or 0 when none match.
	/// </summary>
	private int MergeAbilityEffectParams (int effectType, List<BFAbilityEffect> abilityEffects)
	{
		int param = 0;
		
		for (int i = 0, l = abilityEffects.Count; i < l; i++) {
			BFAbilityEffect abilityEffect = abilityEffects [i];
			if (abilityEffect.Type == effectType) {
				param += abilityEffect.Param;
			}
		}
		
		return param;
	}

	/// <summary>
	/// Returns the merged param for the type, or 0 when the map is empty or has no entry for it.
	/// </summary>
	public int GetAbilityEffectParam (DataMgr.AbilityEffectType effectType)
	{
		if (m_abilityEffectMap.Count == 0)
			return 0;

		int effect = (int)effectType;

		if (m_abilityEffectMap.ContainsKey (effect))
			return m_abilityEffectMap [effect];

		return 0;
	}
}
