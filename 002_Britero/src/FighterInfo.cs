/*
 * A pop-up on the popup canvas that shows one fighter's stats, battle traits, abilities and lineup
 * equipment. Enter reads "fighter", an optional "material" and an optional "op", picks the visible
 * buttons from op, and then RefreshData fills every text and slider. The upgrade buttons pop this
 * pop-up and change the scene below it to the chosen screen. Combine checks the material count
 * locally, asks the server, and pops with a refresh. How-to-get gathers the drop lists of the
 * fighter and its material types into a pushed scene. The two public static helpers build the
 * ability and trait text from the fighter's static data alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// Pop-up with one fighter's attributes, battle traits, abilities and equipment. The "op" in the
/// Enter data chooses the buttons: the player's own fighter opens level-up, fuse, refit and
/// advance; a material (with "material") combines into its fighter; a gallery entry tells where
/// it comes from.
/// </summary>
public class FighterInfo : Scene
{
	Image m_imgFighter;
	Text m_txtName;
	Text m_txtLevel;
	Text m_txtAdvance;
	Text m_txtHp;
	Text m_txtEnergy;
	Text m_txtAttack;
	Text m_txtDefence;
	Slider m_sliderHp;
	Slider m_sliderEnergy;
	Slider m_sliderAttack;
	Slider m_sliderDefence;
	Text m_txtTraits;
	Text m_txtAbilities;
	Text m_txtEquipment;

	Button m_btnLevelUp;
	Button m_btnFuse;
	Button m_btnRefit;
	Button m_btnAdvance;
	Button m_btnCombine;
	Button m_btnHowToGet;

	Fighter m_fighter;
	FighterMaterial m_material;

	public FighterInfo()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fighter_info");

		m_imgFighter = FindChildObject("img_fighter").GetComponent<Image>();
		m_txtName = FindChildObject("txt_name").GetComponent<Text>();
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
		m_txtAdvance = FindChildObject("txt_advance").GetComponent<Text>();
		m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
		m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
		m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
		m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();
		m_sliderHp = FindChildObject("slider_hp").GetComponent<Slider>();
		m_sliderEnergy = FindChildObject("slider_energy").GetComponent<Slider>();
		m_sliderAttack = FindChildObject("slider_attack").GetComponent<Slider>();
		m_sliderDefence = FindChildObject("slider_defence").GetComponent<Slider>();
		m_txtTraits = FindChildObject("txt_traits").GetComponent<Text>();
		m_txtAbilities = FindChildObject("txt_abilities").GetComponent<Text>();
		m_txtEquipment = FindChildObject("txt_equipment").GetComponent<Text>();

		m_btnLevelUp = FindChildObject("btn_level_up").GetComponent<Button>();
		m_btnFuse = FindChildObject("btn_fuse").GetComponent<Button>();
		m_btnRefit = FindChildObject("btn_refit").GetComponent<Button>();
		m_btnAdvance = FindChildObject("btn_advance").GetComponent<Button>();
		m_btnCombine = FindChildObject("btn_combine").GetComponent<Button>();
		m_btnHowToGet = FindChildObject("btn_how_to_get").GetComponent<Button>();

		AddButtonAction(m_btnLevelUp, () => OpenUpgrade("FighterLevelUp"));
		AddButtonAction(m_btnFuse, () => OpenUpgrade("FighterFuse"));
		AddButtonAction(m_btnRefit, () => OpenUpgrade("FighterRefit"));
		AddButtonAction(m_btnAdvance, () => OpenUpgrade("FighterAdvance"));
		AddButtonAction(m_btnCombine, OnCombine);
		AddButtonAction(m_btnHowToGet, OnHowToGet);
		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.PopScene();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		m_fighter = (Fighter)data["fighter"];
		// FighterListScene stores null under "material" for its fighters, so a present key can
		// still give a null material.
		m_material = data.ContainsKey("material") ? (FighterMaterial)data["material"] : null;
		// Without an "op", the show-detail-only value is used, and under it none of the six action
		// buttons is shown.
		GameOpType op = data.ContainsKey("op") ? (GameOpType)data["op"] : GameOpType.Op_ShowDetail_Only;

		// Op_Fighter_Refit_Advance_Fuse shows level-up, advance, refit and fuse. Op_Fighter_Refit
		// shows only refit, and Op_Fighter_Fuse shows only fuse.
		bool isOwnFighter = (op == GameOpType.Op_Fighter_Refit_Advance_Fuse);
		m_btnLevelUp.gameObject.SetActive(isOwnFighter);
		m_btnAdvance.gameObject.SetActive(isOwnFighter);
		m_btnRefit.gameObject.SetActive(isOwnFighter || op == GameOpType.Op_Fighter_Refit);
		m_btnFuse.gameObject.SetActive(isOwnFighter || op == GameOpType.Op_Fighter_Fuse);
		// Combine also needs a material, because OnCombine reads its counts.
		m_btnCombine.gameObject.SetActive(op == GameOpType.Op_Material_Combine && m_material != null);
		m_btnHowToGet.gameObject.SetActive(op == GameOpType.Op_Gallery);

		RefreshData();
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void OnLostTop(bool isHide)
	{
		// The pop-up is hidden only when asked, and OnBecomeTop shows it again.
		if (isHide)
		{
			RootObject.SetActive(false);
		}
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}

	void RefreshData()
	{
		Fighter fighter = m_fighter;
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_txtName.text = fighter.GetName();
		m_txtName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
		m_txtLevel.text = TextData.Instance["level_sign"] + fighter.Level;
		m_txtAdvance.text = "+" + fighter.AdvanceTime;
		m_txtHp.text = "" + fighter.Hp;
		m_txtEnergy.text = "" + fighter.Energy;
		m_txtAttack.text = "" + fighter.Attack;
		m_txtDefence.text = "" + fighter.Defence;
		m_sliderHp.value = fighter.GetHpPercent();
		m_sliderEnergy.value = fighter.GetEnergyPercent();
		m_sliderAttack.value = fighter.GetAttackPercent();
		m_sliderDefence.value = fighter.GetDefencePercent();

		// Trait lines come from GetFighterBattleTraitDesptions, one line each.
		m_txtTraits.text = string.Join("\n", GetFighterBattleTraitDesptions(fighter).ToArray());

		// Ability i comes with advance i + 2 (as Fighter.ComputeFighterBaseAttributes counts them);
		// those not reached yet are greyed.
		List<string> abilityLines = new List<string>();
		JsonData abilities = fighter.StaticData["_ability_list"];
		// A list that isn't an array gives no ability lines.
		int count = abilities.IsArray ? abilities.Count : 0;
		for (int i = 0; i < count; ++i)
		{
			// For a fighter at advance 2, ability 0 (advance 2) shows normally, since 2 < 2 is
			// false. Ability 1 (advance 3) is greyed, since 2 < 3.
			string line = string.Format(TextData.Instance["ability_at_advance"], i + 2, GetAbilityDesp(fighter, abilities[i]));
			if (fighter.AdvanceTime < i + 2)
			{
				// Unity UI Text reads this as a rich-text colour tag.
				line = "<color=#808080>" + line + "</color>";
			}
			abilityLines.Add(line);
		}
		m_txtAbilities.text = string.Join("\n", abilityLines.ToArray());

		// The equipment of the lineup slot the fighter stands in.
		List<string> equipmentNames = new List<string>();
		PlayerData playerData = GameData.Instance.CurrentPlayerData;
		// A fighter not in a lineup, or whose slot id finds no slot, shows an empty equipment
		// text.
		LineupSlot slot = fighter.IsLineuped() ? playerData.mPlayerLineupSlots.GetLineupSlotByObjectId(fighter.LineupSlotId) : null;
		if (slot != null)
		{
			foreach (string equipmentId in slot.EquipmentIdList)
			{
				Equipment equipment = playerData.mPlayerEquipments.GetEquipmentByObjectId(equipmentId);
				// Ids that match no equipment are skipped.
				if (equipment != null)
				{
					equipmentNames.Add(equipment.GetName());
				}
			}
		}
		m_txtEquipment.text = string.Join("\n", equipmentNames.ToArray());
	}

	/// <summary>
	/// The upgrade screens replace the one below this pop-up, and going back from them returns
	/// there.
	/// </summary>
	void OpenUpgrade(string sceneName)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		SceneManager.Instance.PopScene(false);
		SceneManager.Instance.ChangeToScene(sceneName, null, data);
	}

	void OnCombine()
	{
		// The check runs before any request; holding 30 of 50 needed only prompts.
		if (m_material.Count < m_material.CombineNeedCount)
		{
			UIUtils.ShowPrompt(this, "material_not_enough");
			return;
		}

		HttpClient.combineFighter(m_material.Id, (JsonData data) =>
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			// Passing true makes the screen below refresh, as FighterListScene.OnBecomeTop does
			// with needRefresh.
			SceneManager.Instance.PopScene(true);
			// The prompt gets null rather than this, because the pop-up has just been popped.
			UIUtils.ShowPrompt(null, "combine_success");
		});
	}

	/// <summary>
	/// The levels that drop the fighter or its material.
	/// </summary>
	void OnHowToGet()
	{
		List<string> dropList = new List<string>();
		List<string> fighterDrops = UIUtils.GetDropList(m_fighter.FighterKey);
		// A fighter with no drop list still goes on to its material types.
		if (fighterDrops != null)
		{
			dropList.AddRange(fighterDrops);
		}
		JsonData materialTypes = DataMgr.Instance.FighterMaterialType;
		for (int i = 0; i < materialTypes.Count; ++i)
		{
			List<string> materialDrops = UIUtils.GetDropList((string)materialTypes[i]["id"]);
			// Drops are added for every material type whose id_fighter is this fighter's key.
			if ((string)materialTypes[i]["id_fighter"] == m_fighter.FighterKey && materialDrops != null)
			{
				dropList.AddRange(materialDrops);
			}
		}

		// With no drops at all, a prompt is shown and no scene is pushed.
		if (dropList.Count == 0)
		{
			UIUtils.ShowPrompt(this, "can_not_drop_this_in_level");
			return;
		}
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["dropList"] = dropList;
		SceneManager.Instance.PushScene("GalleryHowToGetScene", null, data, true, true);
	}

	/// <summary>
	/// One ability's effects, e.g. "HP +100, Gun attack +20". Each text gets the value as {0} and
	/// the fighter's series as {1} (for the effects that name a series).
	/// </summary>
	public static string GetAbilityDesp(Fighter fighter, JsonData ability)
	{
		// The series name is passed to every effect text. string.Format ignores arguments a format
		// string doesn't use, so texts without {1} are unaffected.
		string seriesName = UIUtils.GetSeriesName((int)fighter.StaticData["series"]);
		JsonData effects = ability["_effects"];
		List<string> parts = new List<string>();
		for (int i = 0; i < effects.Count; ++i)
		{
			// Each effect is a pair of kind and value. The kind picks the text key, so [3, 20]
			// formats "ability_effect_3" with 20 and the series name.
			parts.Add(string.Format(TextData.Instance["ability_effect_" + (int)effects[i][0]], (int)effects[i][1], seriesName));
		}
		return string.Join(", ", parts.ToArray());
	}

	/// <summary>
	/// What the fighter's type does in battle (BattleComputer reads the same columns): whom its gun
	/// hits, and the stun, damage reflection and burning it deals when it has them.
	/// </summary>
	public static List<string> GetFighterBattleTraitDesptions(Fighter fighter)
	{
		JsonData data = fighter.StaticData;
		List<string> list = new List<string>();
		// The attack-range line is always added. The other traits appear only when their round
		// count is above 0, so a dizzy_round of 0 hides stun whatever its odds.
		list.Add(TextData.Instance["trait_attack_range_" + (int)data["attack_range"]]);
		if ((int)data["dizzy_round"] > 0)
		{
			// Stun and burning texts get the odds as {0} and the rounds as {1}, while reflection
			// gets its effect as {0}.
			list.Add(string.Format(TextData.Instance["trait_dizzy"], (int)data["dizzy_odds"], (int)data["dizzy_round"]));
		}
		if ((int)data["antihurt_round"] > 0)
		{
			list.Add(string.Format(TextData.Instance["trait_antihurt"], (int)data["antihurt_effect"], (int)data["antihurt_round"]));
		}
		if ((int)data["fire_round"] > 0)
		{
			list.Add(string.Format(TextData.Instance["trait_fire"], (int)data["fire_odds"], (int)data["fire_round"]));
		}
		return list;
	}
}
