/*
 * Screen for fusing one fighter into another: the target fighter arrives in Enter's data, and the
 * fighter to be consumed arrives as "fused_fighter". The spar item is picked from the inventory
 * automatically or set through SetFuseSpar. RefreshData redraws the spar slot, the target's button
 * and its current stats, then calls FillPreviewData. FillPreviewData simulates the experience gain
 * to preview the new level, the stats and the rewards, and records any experience lost at the
 * level cap. OnFuse checks the spar, the consumed fighter and the overflow in that order before
 * DoFuse sends the request and, on success, reloads player data and pushes FuseComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Britero;

/// <summary>
/// Create builds the UI once, while Enter can run on each visit, so the fields below keep their
/// values between visits.
/// </summary>
public class FighterFuse : Scene {

    GameObject m_panFuseSparNotEnough;
    Button m_btnFuseSpar;
    Image m_imgFuseSparBg;
    Image m_imgFuseSpar;
    Text m_txtFuseSpar;
    Text m_txtFuseSparNum;

    GameObject m_panBtnFighter;
    FighterButton m_fighterButtonObj = null;
    GameObject m_panBtnChooseFuse;
    Button m_btnChooseFusedFighter;
    GameObject m_panBtnFusedFighter;
    FighterButton m_fusedFighterButtonObj = null;
    GameObject m_fusedFighterButtonRoot;
    
    GameObject m_panFighterInfo;
    Text m_txtLevelNow, m_txtLevelNew;
    Slider m_sliderExp;
    Text m_txtExp, m_txtExpNew;
    Text m_txtHp, m_txtHpNew;
    Text m_txtEnergy, m_txtEnergyNew;
    Text m_txtAttack, m_txtAttackNew;
    Text m_txtDefence, m_txtDefenceNew;
    
    GameObject m_panFuseInfo;
    GameObject m_panFuseGet;
    Text m_txtGetMaterialName;
    Text m_txtRefitMetalCount;
    Text m_txtGetMoney;

    /// <summary>
    /// Target fighter that receives the experience; Enter only replaces it when the data carries a
    /// "fighter" entry.
    /// </summary>
    Fighter m_fighter = null;
    /// <summary>
    /// Fighter to be consumed; null means none is chosen, which hides the preview and blocks
    /// OnFuse.
    /// </summary>
    Fighter m_fusedFighter = null;
    /// <summary>
    /// Chosen spar; it persists across visits and is only auto-picked again when null or when
    /// SetFuseSpar gets an empty stack.
    /// </summary>
    Item m_fuseSparItem = null;
    /// <summary>
    /// Experience beyond the level cap, written by FillPreviewData on every refresh and read by
    /// OnFuse to ask for confirmation.
    /// </summary>
    long m_overflowExp = 0;
    
    public FighterFuse()
        : base()  {
        this.CacheGroupName = "fighter";
    }

    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_fuse");

        m_panFuseSparNotEnough = FindChildObject("pan_fuse_spar_not_enough");
        m_btnFuseSpar = FindChildObject("btn_fuse_spar").GetComponent<Button>();
        m_imgFuseSparBg = FindChildObject("btn_fuse_spar").GetComponent<Image>();
        m_imgFuseSpar = FindChildObject("img_fuse_spar").GetComponent<Image>();
        m_txtFuseSpar = FindChildObject("txt_fuse_spar").GetComponent<Text>();
        m_txtFuseSparNum = FindChildObject("txt_fuse_spar_num").GetComponent<Text>();


        m_panBtnFighter = FindChildObject("pan_btn_fighter");
        // Both fighter slots use the same button prefab; the consumed fighter's root is kept so
        // FillFusedFighterInfo can show or hide it.
        GameObject fighterButtonRoot = InstantiatePrefab(m_panBtnFighter, "UI/Fighter/pan_btn_fighter");
        m_fighterButtonObj = new FighterButton();
        m_fighterButtonObj.Create(fighterButtonRoot);
        
        m_panBtnChooseFuse = FindChildObject("pan_btn_choose_fuse");
        m_btnChooseFusedFighter = FindChildObject(m_panBtnChooseFuse, "btn_choose_fused_fighter").GetComponent<Button>();

        m_panBtnFusedFighter = FindChildObject("pan_btn_fused_fighter");
        m_fusedFighterButtonRoot = InstantiatePrefab(m_panBtnFusedFighter, "UI/Fighter/pan_btn_fighter");
        m_fusedFighterButtonObj = new FighterButton();
        m_fusedFighterButtonObj.Create(m_fusedFighterButtonRoot);


        m_panFighterInfo = FindChildObject("pan_fighter_info");
        m_txtLevelNow = FindChildObject(m_panFighterInfo, "txt_level").GetComponent<Text>();
        m_txtLevelNew = FindChildObject(m_panFighterInfo, "txt_level_new").GetComponent<Text>();
        m_sliderExp = FindChildObject(m_panFighterInfo, "slider_exp").GetComponent<Slider>();
        m_txtExp = FindChildObject(m_panFighterInfo, "txt_exp").GetComponent<Text>();
        m_txtExpNew = FindChildObject(m_panFighterInfo, "txt_exp_new").GetComponent<Text>();
        m_txtHp= FindChildObject(m_panFighterInfo, "txt_hp").GetComponent<Text>();
        m_txtHpNew = FindChildObject(m_panFighterInfo, "txt_hp_new").GetComponent<Text>();
        m_txtEnergy= FindChildObject(m_panFighterInfo, "txt_energy").GetComponent<Text>();
        m_txtEnergyNew = FindChildObject(m_panFighterInfo, "txt_energy_new").GetComponent<Text>();
        m_txtAttack= FindChildObject(m_panFighterInfo, "txt_attack").GetComponent<Text>();
        m_txtAttackNew = FindChildObject(m_panFighterInfo, "txt_attack_new").GetComponent<Text>();
        m_txtDefence= FindChildObject(m_panFighterInfo, "txt_defence").GetComponent<Text>();
        m_txtDefenceNew = FindChildObject(m_panFighterInfo, "txt_defence_new").GetComponent<Text>();
        
        m_panFuseInfo = FindChildObject("pan_fuse_info");
        m_panFuseGet = FindChildObject(m_panFuseInfo, "pan_fuse_get");
        m_txtGetMaterialName = FindChildObject(m_panFuseInfo, "txt_get_material_name").GetComponent<Text>();
        m_txtRefitMetalCount = FindChildObject(m_panFuseInfo, "txt_refit_metal_count").GetComponent<Text>();
        m_txtGetMoney = FindChildObject(m_panFuseInfo, "txt_get_money").GetComponent<Text>();

        // The spar button and the "not enough" panel both open the spar chooser, so a spar can be
        // picked even when none is held.
        AddButtonAction(m_btnFuseSpar, OnChooseSpar);

        AddButtonAction(m_panFuseSparNotEnough.GetComponent<Button>(), OnChooseSpar);
        AddButtonAction("btn_fuse", OnFuse);
        
        AddButtonAction("btn_back", delegate() {
            SceneManager.Instance.GoBack();
        });
        
        AddButtonAction("btn_help", delegate() {
            UIUtils.ShowHelp("help_fuse");
        });
        
        return RootObject;
    }
    
    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);

        // Moving the root to the last sibling draws this screen above its siblings under the
        // canvas.
        RootObject.transform.SetAsLastSibling();

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        
        
        // Cleared first so a consumed fighter from an earlier visit is not reused unless the data
        // passes one again.
        m_fusedFighter = null;
        
        if(data != null) {
            
            if(data.ContainsKey("fighter")) {
                m_fighter = (Fighter)data["fighter"];
            }
            
            if(data.ContainsKey("fused_fighter")) {
                m_fusedFighter = (Fighter)data["fused_fighter"];
            }
            
        }

        // Only when no spar is chosen yet; a spar set earlier, even one whose count is now zero,
        // is kept here and handled by RefreshData.
        if(m_fuseSparItem == null) {
            AutoChooseFuseType();
        }

        RefreshData();

        
        
    }


    public override void Exit() {
        act.SetTrigger("out");
    }



    /// <summary>
    /// Prefers the item with type id 210013 over 210014, and leaves the choice null if the player
    /// holds neither.
    /// </summary>
    void AutoChooseFuseType() {
        PlayerItems items = GameData.Instance.CurrentPlayerData.mPlayerItems;
        Item fuseSparAdvance = items.GetItemByTypeId("210013");
        Item fuseSparNormal = items.GetItemByTypeId("210014");
        if(fuseSparAdvance != null) {
            m_fuseSparItem = fuseSparAdvance;
        }
        else if(fuseSparNormal != null) {
            m_fuseSparItem = fuseSparNormal;
        }
        else {
            m_fuseSparItem = null;
        }
    }


    /// <summary>
    /// A spar with zero count falls back to the automatic choice, which may still end up null and
    /// show the "not enough" panel.
    /// </summary>
    public void SetFuseSpar(Item spar) {
        m_fuseSparItem = spar;
        if(m_fuseSparItem.Count <= 0) {
            AutoChooseFuseType();
        }
        RefreshData();
    }

    void RefreshData() {
        // Nothing is drawn until a target fighter is known.
        if(m_fighter == null) {
            return;
        }
        
        // Without a usable spar the "not enough" panel replaces the spar button; fusing is still
        // possible to start but OnFuse then offers to buy one.
        if(m_fuseSparItem == null || m_fuseSparItem.Count <= 0) {
            m_panFuseSparNotEnough.SetActive(true);
            m_btnFuseSpar.gameObject.SetActive(false);
        }
        else {
            m_panFuseSparNotEnough.SetActive(false);
            m_btnFuseSpar.gameObject.SetActive(true);
            m_imgFuseSparBg.sprite = UIUtils.GetItemBgSprite(m_fuseSparItem);
            m_imgFuseSparBg.SetNativeSize();
            m_imgFuseSpar.sprite = UIUtils.GetItemIconSprite(m_fuseSparItem);
            m_imgFuseSpar.SetNativeSize();
            m_txtFuseSpar.text = GameUtils.GetNameByTypeId(m_fuseSparItem.ItemKey);
            // Shows one spar against the number held, e.g. "1/4" with four in stock.
            m_txtFuseSparNum.text = "1/" + m_fuseSparItem.Count;
        }
        
        m_fighterButtonObj.RefreshData(m_fighter);

        
        FillFusedFighterInfo();


        // The "Lv ." prefix uses a rich-text size tag so only the prefix is drawn at size 12.
        m_txtLevelNow.text = "<size=\"12\">Lv .</size>" + m_fighter.Level;
        m_sliderExp.value = m_fighter.GetExpPercent();
        m_txtExp.text = m_fighter.ExpInCurrentLevel + " / " + m_fighter.GetNextLevelNeedExp();
        m_txtHp.text = string.Empty + m_fighter.Hp;
        m_txtEnergy.text = string.Empty + m_fighter.Energy;
        m_txtAttack.text = string.Empty + m_fighter.Attack;
        m_txtDefence.text = string.Empty + m_fighter.Defence;
        

        // Runs last because it overwrites the experience slider set above with the previewed value
        // when a fighter will be consumed.
        FillPreviewData();


    }



    //显示吃进的英雄信息
    void FillFusedFighterInfo() {
        
        // Shows the consumed fighter's button when one is chosen, otherwise the empty "choose"
        // button.
        if(m_fusedFighter != null) {
            m_fusedFighterButtonRoot.SetActive(true);
            m_panBtnChooseFuse.SetActive(false);
            m_fusedFighterButtonObj.RefreshData(m_fusedFighter);;
        }
        else {
            m_panBtnChooseFuse.SetActive(true);
            m_fusedFighterButtonRoot.SetActive(false);
        }

        // Both the empty slot and the filled slot open FuseList with the target fighter as
        // "dest_fighter", so tapping a chosen fighter lets it be replaced.
        UnityEngine.Events.UnityAction callback = delegate() {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["dest_fighter"] = m_fighter;
            SceneManager.Instance.ChangeToScene("FuseList", null, data);
        };
        
        AddButtonAction(m_btnChooseFusedFighter, callback);
        m_fusedFighterButtonObj.SetButtonAction(callback);
    }


    void FillPreviewData() {

        // Reset on every refresh so OnFuse never sees overflow left from an earlier preview.
        m_overflowExp = 0;
        if(m_fusedFighter != null) {
            int level = m_fighter.Level;
            int maxLevel = GameData.Instance.MyPlayerData.mPlayerInfo.GetPlayerMaxFighterLevel();
            long levelUpNeedExp = m_fighter.GetLevelUpNeedExp(level);
            // The consumed fighter's total experience is added to the target's experience within
            // its current level, then spent level by level.
            long exp = m_fighter.ExpInCurrentLevel + m_fusedFighter.Exp;
            
            // Example: at level 5 with 30 + 200 = 230 exp, needing 100 for level 6 and 120 for
            // level 7, the loop leaves level 7 with 10 exp toward the next level.
            while(exp >= levelUpNeedExp) {
                if(level < maxLevel) {
                    exp -= levelUpNeedExp;
                    ++level;
                    
                    levelUpNeedExp = m_fighter.GetLevelUpNeedExp(level);
                }
                else {
                    // At the cap the bar stays one short of full and the rest becomes overflow;
                    // with 250 exp and 100 needed, overflow is 151 and the bar shows 99/100.
                    exp = exp - levelUpNeedExp + 1;
                    m_overflowExp = exp;
                    exp = levelUpNeedExp - 1;
                    break;
                }
            }

            m_txtLevelNew.gameObject.SetActive(true);
            m_txtLevelNew.text = "<size=\"12\">Lv .</size>" + level;
            // The cast keeps the division in floating point so the slider gets a fraction between
            // 0 and 1.
            m_sliderExp.value = (float)exp / m_fighter.GetLevelUpNeedExp(level);
            m_txtExpNew.gameObject.SetActive(true);
            m_txtExpNew.text = exp + " / " + m_fighter.GetLevelUpNeedExp(level);
            
            
            int hpAdd = 0, energyAdd = 0, attackAdd = 0, defenceAdd = 0;
            // The attribute gains are asked for the previewed level and added to the current
            // values, not to a copy of the fighter.
            m_fighter.GetNewLevelAttributesAdd(level, out hpAdd, out energyAdd, out attackAdd, out defenceAdd);
            m_txtHpNew.gameObject.SetActive(true);
            m_txtHpNew.text = string.Empty + (m_fighter.Hp + hpAdd);
            m_txtEnergyNew.gameObject.SetActive(true);
            m_txtEnergyNew.text = string.Empty + (m_fighter.Energy + energyAdd);
            m_txtAttackNew.gameObject.SetActive(true);
            m_txtAttackNew.text = string.Empty + (m_fighter.Attack + attackAdd);
            m_txtDefenceNew.gameObject.SetActive(true);
            m_txtDefenceNew.text = string.Empty + (m_fighter.Defence + defenceAdd);
            
            
            m_panFuseGet.SetActive(true);
            
            int rating = (int)m_fusedFighter.StaticData["rating"];
            // Without a usable spar the metal count is left unscaled; with one, the spar's "param"
            // is read as a percentage.
            float refitRatio = 1;
            if(m_fuseSparItem != null && m_fuseSparItem.Count > 0) {
                refitRatio = (int)m_fuseSparItem.StaticData["param"] / 100.0f;
            }
                
            
            // Material count is the base need for the consumed fighter's rating plus what its
            // advances used, also by rating.
            int materialBaseCount = PlayerFighters.GetMaterialCollectNeedByRating(rating);
            materialBaseCount += PlayerFighters.GetAdvanceUsedMaterialCountByRating(rating, m_fusedFighter.AdvanceTime);
            m_txtGetMaterialName.text = m_fusedFighter.GetMaterialName() + "<color=#ffffff> X " + materialBaseCount + "</color>";
            m_txtGetMaterialName.color = UIUtils.GetRatingColor(rating);
            
            
            // Five metal per refit, scaled and rounded, e.g. 3 refits with param 120 gives 15 ×
            // 1.2 = 18.
            int metalCount = m_fusedFighter.RefitTime*5;
            metalCount = Mathf.RoundToInt(metalCount * refitRatio);
            m_txtRefitMetalCount.text = "X " + metalCount;
            
            // Money returned is the cash spent on the consumed fighter's advances at its rating.
            m_txtGetMoney.text = "X " + PlayerFighters.GetAdvanceUsedCashByRating(rating, m_fusedFighter.AdvanceTime);
        
        }
        else {
            // With no consumed fighter all "new" values and the reward panel are hidden, leaving
            // only the current stats.
            m_txtLevelNew.gameObject.SetActive(false);
            m_txtExpNew.gameObject.SetActive(false);
            m_txtHpNew.gameObject.SetActive(false);
            m_txtEnergyNew.gameObject.SetActive(false);
            m_txtAttackNew.gameObject.SetActive(false);
            m_txtDefenceNew.gameObject.SetActive(false);
            
            m_panFuseGet.SetActive(false);
        }

    }


    /// <summary>
    /// Passes the current spar's key, when there is one, to the spar chooser scene pushed on top of
    /// this one.
    /// </summary>
    void OnChooseSpar() {
        Dictionary<string, object> data = new Dictionary<string, object>();
        if(m_fuseSparItem != null) {
            data["fuse_spar_type"] = m_fuseSparItem.ItemKey;
        }
        
        SceneManager.Instance.PushScene("FuseChooseSpar", null, data);
    }


    void OnFuse() {
        
        // With no usable spar, confirming the box jumps back to HomeScene and opens
        // BlackmarketBaseScene with item 210014 as the item to buy.
        if(m_fuseSparItem == null || m_fuseSparItem.Count <= 0) {
            UIUtils.ShowMessageBoxTwoButton(TextData.Instance["fuse_spar_if_buy"], delegate() {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["reinit"] = 1;
                data["itemTypeKey"] = "210014";
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
            });

            return;
        }
        
        // Checked after the spar, so a missing spar is reported first.
        if(m_fusedFighter == null) {
            UIUtils.ShowMessageBox(TextData.Instance["pls_choose_fuse_fighter"], "OK", null);
            return;
        }

        // Fusing that would waste experience at the level cap asks first; the confirm callback
        // pops the top scene and then fuses.
        if(m_overflowExp > 0) {
            string txt = string.Format(TextData.Instance["fighter_exp_overflow_confirm"], m_overflowExp);
            UIUtils.ShowMessageBoxTwoButton(txt, delegate() {
                SceneManager.Instance.PopScene();
                DoFuse();
            });
        }
        else {
            DoFuse();
        }
    }
    
    /// <summary>
    /// Relies on OnFuse having checked that the spar and the consumed fighter are set.
    /// </summary>
    void DoFuse() {
        
        int useAdvanceFuseSpar = 0;
        // The request only carries a flag: 1 for the 210013 spar, 0 for any other.
        if(m_fuseSparItem.ItemKey == "210013") {
            useAdvanceFuseSpar = 1;
        }
        
        // On success the whole player data is updated from the response, the consumed slot is
        // cleared and the screen redrawn before FuseComplete is pushed with the target fighter.
        HttpManager.SuccessHandler successCallback = delegate(JsonData data) {
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            m_fusedFighter = null;
            RefreshData();
            
            Dictionary<string,object> dataNext = new Dictionary<string, object>();
            dataNext["fighter"] = m_fighter;
            SceneManager.Instance.PushScene("FuseComplete", null, dataNext);
        };
        
        
        HttpClient.fuseFighter(m_fighter.Id, m_fusedFighter.Id, useAdvanceFuseSpar, successCallback);
    }
}
