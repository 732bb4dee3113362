/*
 * Shows a fighter's advance screen and performs one advance through the server. Create builds the
 * UI from a prefab, caches its widgets and wires the buttons. Enter takes the fighter from the
 * data dictionary and calls RefreshData, which fills in current stats and costs and, below the
 * configured cap, the stat gains and any ability unlocked by the next advance. OnAdvance checks
 * materials, cash and level locally, then sends the request; on success it updates player data and
 * calls RefreshData again. Exit starts the out animation and DidOut hides the root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class FighterAdvance : Scene
{
    FighterButton m_fighterButtonObj;
	
	GameObject m_panFighter;
	Text m_txtAdvanceTime;
	Image m_imgArrow;
	Text m_txtAdvanceTimeNext;
	
	Text m_txtAttack;
	Text m_txtAttackAdd;
	Text m_txtEnergy;
	Text m_txtEnergyAdd;
	Text m_txtHp;
	Text m_txtHpAdd;
	Text m_txtDefence;
	Text m_txtDefenceAdd;
	Image m_imgAdvanceAbility;
	Text m_txtAdvanceGain;
	
	Text m_txtNeedMoney;
	Text m_txtMaterialNeed;
	Button m_btnAdvance;
	
	Button m_btnBack;
	Text m_strHasMaxAdvanceLevel;
	Image m_imgNeedMoney;
	Image m_imgNeedMaterial;
	Button m_btnHelp;
	
	/// <summary>
	/// Fighter being advanced; it is null until Enter supplies one, and RefreshData does nothing
	/// while it is null.
	/// </summary>
	Fighter m_fighter;
	
	public FighterAdvance()
	{
		CacheGroupName = "fighter";
	}
	
	public override GameObject Create()
	{
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_advance");
		m_panFighter = FindChildObject("pan_fighter");
		
		m_txtAdvanceTime = FindChildObject("txt_advance_time").GetComponent<Text>();
		m_imgArrow = FindChildObject("img_arrow").GetComponent<Image>();
		m_txtAdvanceTimeNext = FindChildObject("txt_advance_time_next").GetComponent<Text>();
		
		m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
		m_txtAttackAdd = FindChildObject("txt_attack_add").GetComponent<Text>();
		m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
		m_txtEnergyAdd = FindChildObject("txt_energy_add").GetComponent<Text>();
		m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
		m_txtHpAdd = FindChildObject("txt_hp_add").GetComponent<Text>();
		m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();
		m_txtDefenceAdd = FindChildObject("txt_defence_add").GetComponent<Text>();
		m_imgAdvanceAbility = FindChildObject("img_advance_ability").GetComponent<Image>();
		m_txtAdvanceGain = FindChildObject("txt_advance_gain").GetComponent<Text>();
		
		m_txtNeedMoney = FindChildObject("txt_need_money").GetComponent<Text>();
		m_txtMaterialNeed = FindChildObject("txt_material_need").GetComponent<Text>();
		
		m_btnAdvance = FindChildObject("btn_advance").GetComponent<Button>();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();
		
		m_strHasMaxAdvanceLevel = FindChildObject("str_has_max_advance_level").GetComponent<Text>();
		m_imgNeedMoney = FindChildObject("img_need_money").GetComponent<Image>();
		m_imgNeedMaterial = FindChildObject("img_need_material").GetComponent<Image>();
        
		//Fighter default
		m_panFighter = FindChildObject("pan_fighter");		
		m_fighterButtonObj = new FighterButton();
		// The fighter button is instantiated inside pan_fighter, and RefreshData refreshes it with
		// the current fighter.
		m_fighterButtonObj.Create(InstantiatePrefab(m_panFighter, "UI/Fighter/pan_btn_fighter", true));

		AddButtonAction(m_btnAdvance, OnAdvance);
		AddButtonAction(m_btnBack, () => {
			SceneManager.Instance.GoBack();
		});
		AddButtonAction (m_btnHelp, () => {
			UIUtils.ShowHelp("help_advance");
		});
		
        return RootObject;
    }
	
    public override void Enter(string option, Dictionary<string, object> data)
    {
    	base.Enter(option, data);
		// Moving the root to the last sibling makes it draw above the other canvas children.
		RootObject.transform.SetAsLastSibling();
    	
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
		
		// Cleared first so that a fighter from an earlier visit is not shown when the data has no
		// fighter key; data itself is read without a null check.
		m_fighter = null;
        
		if(data.ContainsKey("fighter")){
			m_fighter = (Fighter)data["fighter"];
		}
		
		RefreshData();
    }

    public override void Exit()
    {
    	// Only starts the out animation; hiding the root is left to DidOut.
    	act.SetTrigger("out");
    }
	
	public override void DidIn()
	{
	}
	
	public override void DidOut()
	{
		Hide();
	}
	
	void RefreshData()
	{
		if(m_fighter == null){
			return;
		}
		
		int maxAdvanceTime = (int)DataMgr.Instance.GameServerConfig ["max_advance_level"];
		
		Fighter fighter = m_fighter;
		int nextAdvanceLevel = fighter.AdvanceTime + 1;
		
		//Fighter default
		m_fighterButtonObj.RefreshData(fighter);
		m_fighterButtonObj.SetMaterialCount(m_fighter.MaterialCount);
		
		m_txtAdvanceTime.text = "" + fighter.AdvanceTime;
		m_txtAdvanceTimeNext.text = "" + nextAdvanceLevel;
		m_txtNeedMoney.text = "x" + m_fighter.NextAdvanceMoneyNeed;
		m_txtMaterialNeed.text = "x" + m_fighter.NextAdvanceMaterialNeed;
		
		m_txtHp.text = "" + fighter.Hp;
		m_txtDefence.text = "" + fighter.Defence;
		m_txtAttack.text = "" + fighter.Attack;
		m_txtEnergy.text = "" + fighter.Energy;
		
		// Past the cap, the next-level widgets, costs, advance button, gains and ability icon are
		// hidden and the max-level text is shown; for example, with max_advance_level 5 and
		// AdvanceTime 5, next is 6, which is greater than 5.
		if(nextAdvanceLevel > maxAdvanceTime){
			m_imgArrow.gameObject.SetActive(false);
			m_txtAdvanceTimeNext.gameObject.SetActive(false);
			m_imgNeedMoney.gameObject.SetActive(false);
			m_imgNeedMaterial.gameObject.SetActive(false);
			
			m_btnAdvance.gameObject.SetActive(false);
            m_strHasMaxAdvanceLevel.gameObject.SetActive(true);
			
			m_txtAttackAdd.text = "";
			m_txtDefenceAdd.text = "";
			m_txtHpAdd.text = "";
			m_txtEnergyAdd.text = "";
			
			m_txtMaterialNeed.text = "";
			
			m_imgAdvanceAbility.gameObject.SetActive(false);
		}else{
			m_imgArrow.gameObject.SetActive(true);
			m_txtAdvanceTimeNext.gameObject.SetActive(true);
            m_imgNeedMoney.gameObject.SetActive(true);
            // The material icon only appears when the next advance actually needs materials.
            m_imgNeedMaterial.gameObject.SetActive(m_fighter.NextAdvanceMaterialNeed > 0);
			
			m_btnAdvance.gameObject.SetActive(true);
			m_strHasMaxAdvanceLevel.gameObject.SetActive(false);
			
			int ab;
			int df;
			int hp;
			int en;
			// Each gain is the base attribute recomputed at the current level and the next advance
			// count, minus the fighter's current basic value; for example, attack 130 at the next
			// advance against BasicAttack 120 shows +10.
			Fighter.ComputeFighterBaseAttributes(fighter, fighter.Level, nextAdvanceLevel, out ab, out df, out hp, out en);
			m_txtAttackAdd.text = "+" + (ab - fighter.BasicAttack);
			m_txtDefenceAdd.text = "+" + (df - fighter.BasicDefence);
			m_txtHpAdd.text = "+" + (hp - fighter.BasicHp);
			m_txtEnergyAdd.text = "+" + (en - fighter.BasicEnergy);
			
			JsonData abilities = fighter.StaticData["_ability_list"];
			int count = abilities.IsArray ? abilities.Count : 0;
			
			// Ability list entry i is gained at advance i + 2, so the text shows only for next
			// levels 2 through count + 1; with three abilities, next level 4 uses index 2 and next
			// level 5 hides the text.
			if (nextAdvanceLevel > 1 && nextAdvanceLevel < count + 2){
				m_txtAdvanceGain.gameObject.SetActive(true);
				
				int index = nextAdvanceLevel - 2;
				m_txtAdvanceGain.text = FighterInfo.GetAbilityDesp(m_fighter, abilities[index]);
			}else{
				m_txtAdvanceGain.gameObject.SetActive(false);
			}
		}
		
		return;
	}

	void OnAdvance(){

		// The three checks run in order: materials, cash, level. The first one that fails shows
		// its prompt, and no request is sent.
		if(m_fighter.MaterialCount < m_fighter.NextAdvanceMaterialNeed){
			UIUtils.ShowPromptMessage(this, TextData.Instance["material_not_enough"]);
			return;
		}
		
		if(GameData.Instance.MyPlayerData.mPlayerInfo.cash < m_fighter.NextAdvanceMoneyNeed){
			UIUtils.ShowPromptMessage(this, TextData.Instance["not_enough_cash"]);
			return;
		}

		if (m_fighter.Level < m_fighter.NextAdvanceLevelNeed)
		{
			string strWords = string.Format (TextData.Instance ["advance_need_level_tip"], m_fighter.NextAdvanceLevelNeed);
			UIUtils.ShowPromptMessage(this, strWords);
			return;
		}

		HttpManager.SuccessHandler successHandler = delegate(JsonData data) {
			UIUtils.ShowPrompt(this, "advance_success");
			UIUtils.AddUIEffect(this, RootObject, "eff_equipment_enhance", 0, 0, 2);
			
			// Player data is updated from the response before RefreshData redraws the screen.
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			
			RefreshData();
		};

		HttpClient.advanceFighter(m_fighter.Id, successHandler); 
	}
}
