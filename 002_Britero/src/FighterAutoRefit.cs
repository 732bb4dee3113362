/*
 * Lets the player set up an automatic refit run for one fighter and hands the settings to the
 * FighterAutoRefiting scene. Enter resets the twelve stat-transfer toggles to off and the
 * potential toggle to on, then reads the fighter, refit type and count type from the data.
 * RefreshData computes how many runs the player can afford from refit metal and, for refitType 1,
 * coins. The plus and minus buttons step m_refitActionTime by 1 or 10, clamped to that limit above
 * and to 1 below; max jumps to the limit, and each redraws through OnRefitActionTimeUpdate.
 * OnStartAutoRefit validates the toggles, packs everything into a dictionary, pops this scene and
 * switches to the running scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class FighterAutoRefit : Scene
{
	Text m_txtTitle;
	
	Toggle m_toggleAttackDefence;
	Toggle m_toggleAttackHp;
	Toggle m_toggleAttackEnergy;
	Toggle m_toggleDefenceAttack;
	Toggle m_toggleDefenceHp;
	Toggle m_toggleDefenceEnergy;
	Toggle m_toggleHpAttack;
	Toggle m_toggleHpDefence;
	Toggle m_toggleHpEnergy;
	Toggle m_toggleEnergyHp;
	Toggle m_toggleEnergyDefence;
	Toggle m_toggleEnergyAttack;
	Toggle m_togglePotential;
	
	Button m_btnMinus;
	Image m_imgMinus;
	Button m_btnMinusDouble;
	Image m_imgMinus1;
	Image m_imgMinus2;
	Text m_txtRefitNum;
	Button m_btnPlus;
	Button m_btnPlusDouble;
	Button m_btnMax;
	Image m_imgMax;
	Text m_txtRefitMetalCount;
	Button m_btnStart;
	Button m_btnBack;
	Button m_btnHelp;
	
	GameObject m_strGoldNeeded;
	Text m_txtGoldCount;
	
	Fighter m_fighter;
	/// <summary>
	/// 0 selects normal refit; any other value selects advance refit, which also costs coins.
	/// </summary>
	int m_refitType;
	/// <summary>
	/// 0 is a single refit per run; 1 is the ten-refit variant, which multiplies metal and coin
	/// costs by 10.
	/// </summary>
	int m_refitCountType;
	int m_refitMetalNum;
	long m_goldNum;
	int m_refitActionTime = 1;
	/// <summary>
	/// Upper bound for m_refitActionTime, recomputed by RefreshData from the player's current metal
	/// and coins.
	/// </summary>
	int m_maxRefitActionTime;
	
	public FighterAutoRefit()
	{
		CacheGroupName = "fighter";
	}
	
	public override GameObject Create()
	{
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_auto_refit");
		
		m_txtTitle = FindChildObject("txt_title").GetComponent<Text>();
		m_toggleAttackDefence = FindChildObject("toggle_attack_defence").GetComponent<Toggle>();
		// Toggles get no callback; their state is only read when Start is pressed.
		AddToggleAction(m_toggleAttackDefence, null);
		m_toggleAttackHp = FindChildObject("toggle_attack_hp").GetComponent<Toggle>();
		AddToggleAction(m_toggleAttackHp, null);
		m_toggleAttackEnergy = FindChildObject("toggle_attack_energy").GetComponent<Toggle>();
		AddToggleAction(m_toggleAttackEnergy, null);
		
		m_toggleDefenceAttack = FindChildObject("toggle_defence_attack").GetComponent<Toggle>();
		AddToggleAction(m_toggleDefenceAttack, null);
		m_toggleDefenceHp = FindChildObject("toggle_defence_hp").GetComponent<Toggle>();
		AddToggleAction(m_toggleDefenceHp, null);
		m_toggleDefenceEnergy = FindChildObject("toggle_defence_energy").GetComponent<Toggle>();
		AddToggleAction(m_toggleDefenceEnergy, null);
		
		m_toggleHpAttack = FindChildObject("toggle_hp_attack").GetComponent<Toggle>();
		AddToggleAction(m_toggleHpAttack, null);
		m_toggleHpDefence = FindChildObject("toggle_hp_defence").GetComponent<Toggle>();
		AddToggleAction(m_toggleHpDefence, null);
		m_toggleHpEnergy = FindChildObject("toggle_hp_energy").GetComponent<Toggle>();
		AddToggleAction(m_toggleHpEnergy, null);
		
		m_toggleEnergyHp = FindChildObject("toggle_energy_hp").GetComponent<Toggle>();
		AddToggleAction(m_toggleEnergyHp, null);
		m_toggleEnergyDefence = FindChildObject("toggle_energy_defence").GetComponent<Toggle>();
		AddToggleAction(m_toggleEnergyDefence, null);
		m_toggleEnergyAttack = FindChildObject("toggle_energy_attack").GetComponent<Toggle>();
		AddToggleAction(m_toggleEnergyAttack, null);
		
		m_togglePotential = FindChildObject("toggle_potential").GetComponent<Toggle>();
		AddToggleAction(m_togglePotential, null);
		
		m_btnMinus = FindChildObject("btn_minus").GetComponent<Button>();
		m_imgMinus = FindChildObject("img_minus").GetComponent<Image>();
		m_btnMinusDouble = FindChildObject("btn_minus_double").GetComponent<Button>();
		m_imgMinus1 = FindChildObject("img_minus1").GetComponent<Image>();
		m_imgMinus2 = FindChildObject("img_minus2").GetComponent<Image>();
		m_txtRefitNum = FindChildObject("txt_refit_num").GetComponent<Text>();
		m_btnPlus = FindChildObject("btn_plus").GetComponent<Button>();
		m_btnPlusDouble = FindChildObject("btn_plus_double").GetComponent<Button>();
		m_btnMax = FindChildObject("btn_max").GetComponent<Button>();
		m_imgMax = FindChildObject("img_max").GetComponent<Image>();
		m_txtRefitMetalCount = FindChildObject("txt_refit_metal_count").GetComponent<Text>();
		
		m_strGoldNeeded = FindChildObject("str_gold_needed");
		m_txtGoldCount = FindChildObject("txt_gold_count").GetComponent<Text>();
		
		m_btnStart = FindChildObject("btn_start").GetComponent<Button>();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();
		
		AddButtonAction(m_btnPlus, OnBtnPlus);
		AddButtonAction(m_btnPlusDouble, OnBtnPlusDouble);
		AddButtonAction(m_btnMinus, OnBtnMinus);
		AddButtonAction(m_btnMinusDouble, OnBtnMinusDouble);
		AddButtonAction(m_btnMax, OnBtnMax);
		AddButtonAction(m_btnStart, OnStartAutoRefit);
		AddButtonAction(m_btnBack, () => {
			SceneManager.Instance.GoBack();
		});
		
		// Defaults used when Enter's data omits the refit keys.
		m_refitType = 0;
		m_refitCountType = 0;
		
        return RootObject;
    }
	
    public override void Enter(string option, Dictionary<string, object> data)
    {
    	base.Enter(option, data);
		RootObject.transform.SetAsLastSibling();
    	
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
		
		m_toggleAttackDefence.isOn = false;
		m_toggleAttackHp.isOn = false;
		m_toggleAttackEnergy.isOn = false;
		
		m_toggleDefenceAttack.isOn = false;
		m_toggleDefenceHp.isOn = false;
		m_toggleDefenceEnergy.isOn = false;
		
		m_toggleHpAttack.isOn = false;
		m_toggleHpDefence.isOn = false;
		m_toggleHpEnergy.isOn = false;
		
		m_toggleEnergyHp.isOn = false;
		m_toggleEnergyDefence.isOn = false;
		m_toggleEnergyAttack.isOn = false;
		
		// Potential is required by default; the rule toggles all start off, so the player must
		// pick at least one.
		m_togglePotential.isOn = true;
        
		// Missing keys leave earlier values in place, so the fighter and refit types carry over
		// from a previous entry or from Create.
		if(data != null)
		{
			if(data.ContainsKey("fighter")){
				m_fighter = (Fighter)data["fighter"];
			}
			
			if(data.ContainsKey("refitType")){
				m_refitType = (int)data["refitType"];
			}
			
			if(data.ContainsKey("refitCountType")){
				m_refitCountType = (int)data["refitCountType"];
			}
		}
		
		RefreshData();
    }

    public override void Exit()
    {
    	act.SetTrigger("out");
    }
	
	void RefreshData()
	{
		if(m_fighter == null){
			return;
		}
		m_refitMetalNum = GameData.Instance.CurrentPlayerData.mPlayerItems.RefitMetalNum;
		m_goldNum = GameData.Instance.CurrentPlayerData.mPlayerInfo.coins;
		
		// The coin row is only visible for advance refit.
		m_strGoldNeeded.SetActive(m_refitType != 0);
		m_txtGoldCount.gameObject.SetActive(m_refitType != 0);
		
		string refitTypeString = string.Empty;
		if(m_refitType == 0){
			if(m_refitCountType == 0){
				refitTypeString = TextData.Instance["normal_refit"];
			}else{
				refitTypeString = TextData.Instance["normal_refit_10"];
			}
		}else{
			if(m_refitCountType == 0){
				refitTypeString = TextData.Instance["advance_refit"];
			}else{
				refitTypeString = TextData.Instance["advance_refit_10"];
			}
		}
		
		m_txtTitle.text = string.Format(TextData.Instance["pls_choose_refit_rule"], refitTypeString);
		
		m_txtRefitNum.text = "1";
		int refitMetalNeed = Item.kRefitMetalNeedNum;
		if(m_refitCountType == 1){
			refitMetalNeed *= 10;
		}
		
		m_txtRefitMetalCount.text = refitMetalNeed + "/" + m_refitMetalNum;
		
		// The run limit from metal uses integer division; for example, 23 metal with a need of 5
		// per run allows 4. For refitType 1 it is then lowered to the coin limit and raised to at
		// least 1.
		m_maxRefitActionTime = m_refitMetalNum / refitMetalNeed;
		if(m_refitType == 1){
			int goldNeed = 1;
			if(m_refitCountType == 1){
				goldNeed = 10;
			}
			
			// Coins allow one run per coin, or one per 10 coins for the ten-refit; for example, 25
			// coins at 10 per run gives 2, which replaces a metal limit of 4.
			int maxRefitTimeBecauseGold = (int)(m_goldNum/goldNeed);
			if(maxRefitTimeBecauseGold < m_maxRefitActionTime){
				m_maxRefitActionTime = maxRefitTimeBecauseGold;
			}
			
			if(m_maxRefitActionTime < 1){
				m_maxRefitActionTime = 1;
			}
		}
		
		// Each refresh resets the chosen count to 1 and redraws through OnRefitActionTimeUpdate,
		// which overwrites the texts set above.
		m_refitActionTime = 1;
		OnRefitActionTimeUpdate();
	}
	
	void OnBtnPlus()
	{
		m_refitActionTime++;
		if(m_refitActionTime > m_maxRefitActionTime){
			m_refitActionTime = m_maxRefitActionTime;
		}
		
		OnRefitActionTimeUpdate();
	}
	
	void OnBtnPlusDouble()
	{
		// Adds 10 and clamps to the limit; for example, 1 with a limit of 7 becomes 7.
		m_refitActionTime += 10;
		if(m_refitActionTime > m_maxRefitActionTime){
			m_refitActionTime = m_maxRefitActionTime;
		}
		
		OnRefitActionTimeUpdate();
	}
	
	void OnBtnMinus()
	{
		m_refitActionTime--;
		if(m_refitActionTime < 1){
			m_refitActionTime = 1;
		}
		
		OnRefitActionTimeUpdate();
	}
	
	void OnBtnMinusDouble()
	{
		// Subtracts 10 and clamps to 1; for example, 7 becomes 1 rather than -3.
		m_refitActionTime -= 10;
		if(m_refitActionTime < 1){
			m_refitActionTime = 1;
		}
		
		OnRefitActionTimeUpdate();
	}
	
	void OnBtnMax()
	{
		m_refitActionTime = m_maxRefitActionTime;
		
		OnRefitActionTimeUpdate();
	}
	
	void OnRefitActionTimeUpdate()
	{
		m_txtRefitNum.text = "" + m_refitActionTime;
		
		// Metal shown is the count times 5, or times 50 for the ten-refit; for example, 3 runs of
		// the ten-refit show 150 / current metal.
		int oneTimeMaterialCost = 5;
		if(m_refitCountType == 1){
			oneTimeMaterialCost *= 10;
		}
		
		m_txtRefitMetalCount.text = (m_refitActionTime*oneTimeMaterialCost) + " / " + m_refitMetalNum;
		
		if(m_refitType == 1){
			// Coins shown follow the same pattern, with 1 or 10 per run, and only for advance
			// refit.
			int oneTimeGoldCost = 1;
			if(m_refitCountType == 1){
				oneTimeGoldCost = 10;
			}
			
			m_txtGoldCount.text = (m_refitActionTime*oneTimeGoldCost) + " / " + m_goldNum;
		}
	}
	
	void OnStartAutoRefit()
	{
		// At least one of the twelve transfer toggles must be on; the potential toggle does not
		// count toward this.
		if(!(m_toggleAttackDefence.isOn || m_toggleAttackHp.isOn || m_toggleAttackEnergy.isOn
		  || m_toggleDefenceHp.isOn || m_toggleDefenceAttack.isOn || m_toggleDefenceEnergy.isOn
		  || m_toggleHpAttack.isOn || m_toggleHpDefence.isOn || m_toggleHpEnergy.isOn
		  || m_toggleEnergyHp.isOn  || m_toggleEnergyDefence.isOn || m_toggleEnergyAttack.isOn)){
			UIUtils.ShowMessageBox(TextData.Instance["error_choose_refit_rule"], "OK");
			return;
		}
		
		// Requiring potential is rejected outright when the fighter has no potential points left.
		if(m_togglePotential.isOn && m_fighter.PotentialCount == 0){
			UIUtils.ShowMessageBox(TextData.Instance["error_fighter_no_refit_point"], "OK");
			return;
		}
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		data["refitType"] = m_refitType;
		data["refitCountType"] = m_refitCountType;
		data["refitTime"] = m_refitActionTime;
		// The index order is what the running scene receives. Indices 9 to 11 are energy to
		// attack, defence and hp, an order different from the field declarations, so reordering
		// changes which rule each slot means.
		bool[] refitRule = new bool[12];
		
		refitRule[0] = m_toggleAttackDefence.isOn;
		refitRule[1] = m_toggleAttackHp.isOn;
		refitRule[2] = m_toggleAttackEnergy.isOn;
		refitRule[3] = m_toggleDefenceAttack.isOn;
		refitRule[4] = m_toggleDefenceHp.isOn;
		refitRule[5] = m_toggleDefenceEnergy.isOn;
		refitRule[6] = m_toggleHpAttack.isOn;
		refitRule[7] = m_toggleHpDefence.isOn;
		refitRule[8] = m_toggleHpEnergy.isOn;
		refitRule[9] = m_toggleEnergyAttack.isOn;
		refitRule[10] = m_toggleEnergyDefence.isOn;
		refitRule[11] = m_toggleEnergyHp.isOn;
		
		data["refitRule"] = refitRule;
		data["needPotential"] = m_togglePotential.isOn;
		
		// This scene is popped before the switch, and the dictionary is the only channel for these
		// settings into FighterAutoRefiting.
		SceneManager.Instance.PopScene(false);
		
		SceneManager.Instance.ChangeToScene("FighterAutoRefiting", null, data);
	}
}
