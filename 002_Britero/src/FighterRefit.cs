/*
 * Lets the player reroll a fighter's stats with items of type "210012", optionally adding coins,
 * through a server preview that is then confirmed or given up. Four toggles set m_refitType and
 * m_refitCountType. CheckMetalGold tests these settings against owned items and coins before
 * OnRefitPreview or OnAutoRefit proceed. SetState switches the screen between choosing and
 * confirming, and RefreshData redraws counts and stats, ending with FillPreviewData, which fills
 * the stat-change labels only in the confirm state. m_lastPreviewFighterId outlives leaving the
 * screen, so re-entering with the same fighter resumes the confirm state, while confirm or give up
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class FighterRefit : Scene
{
    /// <summary>
    /// Only SetState assigns m_state; SetState's visibility rules and FillPreviewData read it.
    /// </summary>
    enum RefitState
    {
        State_choose_refit,     // 初始状态，可以选择洗炼
        State_confirm_or_giveup,// 洗炼后的状态，可以确认洗炼或放弃
    };

    GameObject m_panButtonFighter;
    FighterButton m_fighterButtonObj;

    GameObject m_panMetalNotEnough;     // 没有洗炼石的面板
    GameObject m_panRefitMetal;         // 有洗炼石的面板
    Image m_imgReiftMetal;              // 洗炼石图标
    Text m_txtRefitMetal;               // 洗炼石名称
    Text m_txtRefitMetalNum;            // 洗炼石数量
    
    Text m_txtPotential;                // 潜力
    Text m_txtPotentialChange;          // 潜力改变
    Text m_txtHp;                       // 生命
    Text m_txtHpChange;                 // 生命改变
    Text m_txtEnergy;                   // 能量
    Text m_txtEnergyChange;             // 能量改变
    Text m_txtAttack;                   // 攻击
    Text m_txtAttackChange;             // 攻击改变
    Text m_txtDefence;                  // 防御
    Text m_txtDefenceChange;            // 防御改变

    CanvasGroup m_toggleCanvasGroup;
    Toggle m_toggleOnce;                // 消耗x洗炼石洗炼1次
    Toggle m_toggle10Times;             // 消耗x洗炼石洗炼10次
    Toggle m_toggleAdvanceOnce;         // 消耗y金币加成洗炼一次
    Text m_txtAdvanceRefitOnceGold;     // 加成洗炼一次需消耗金币数量
    Toggle m_toggleAdvance10Times;      // 消耗y金币加成洗炼10次
    Text m_txtAdvanceRefit10TimesGold;  // 加成洗炼10次需消耗金币数量

    Button m_btnRefit;                  // 点击洗练
    Button m_btnConfirm;                // 点击确认洗练
    Button m_btnGiveup;                 // 点击放弃洗炼
    Button m_btnAutoRefit;              // 点击配洗炼
    Button m_btnBack;                   // 返回

    /// <summary>
    /// Id of the fighter whose preview awaits confirmation. It is set after a preview succeeds,
    /// cleared by confirm or give up, and compared by Enter with the incoming fighter.
    /// </summary>
    private string m_lastPreviewFighterId;
    private Fighter m_fighter;
    private RefitState m_state;
    /// <summary>
    /// Set by the toggles and reset only in Create, so the chosen mode carries over between visits;
    /// OnAutoRefit passes both values on to FighterAutoRefit.
    /// </summary>
    private int m_refitType;            // 0：正常洗炼，1：二倍洗炼
    private int m_refitCountType;       // 0：洗炼1次，1：洗炼10次
    /// <summary>
    /// Cached by RefreshData; the toggle handlers show this cached count, while CheckMetalGold
    /// reads the live one.
    /// </summary>
    private int m_refitMetalNum;        // 拥有的洗炼石数量


    public FighterRefit()
    {
        CacheGroupName = "fighter";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_refit");

        m_panButtonFighter = FindChildObject("pan_button_fighter");
        GameObject goFighterButton = InstantiatePrefab(m_panButtonFighter, "UI/Fighter/pan_btn_fighter");
        m_fighterButtonObj = new FighterButton();
        m_fighterButtonObj.Create(goFighterButton);
       
        m_panMetalNotEnough = FindChildObject("pan_metal_not_enough");
        m_panRefitMetal = FindChildObject("pan_refit_metal");
        m_imgReiftMetal = FindChildObject("img_reift_metal").GetComponent<Image>();
        m_txtRefitMetal = FindChildObject("txt_refit_metal").GetComponent<Text>();
        m_txtRefitMetalNum = FindChildObject("txt_refit_metal_num").GetComponent<Text>();

        m_txtPotential = FindChildObject("txt_potential").GetComponent<Text>();
        m_txtPotentialChange = FindChildObject("txt_potential_change").GetComponent<Text>();
        m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
        m_txtHpChange = FindChildObject("txt_hp_change").GetComponent<Text>();
        m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
        m_txtEnergyChange = FindChildObject("txt_energy_change").GetComponent<Text>();
        m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
        m_txtAttackChange = FindChildObject("txt_attack_change").GetComponent<Text>();
        m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();
        m_txtDefenceChange = FindChildObject("txt_defence_change").GetComponent<Text>();

        m_toggleCanvasGroup = FindChildObject("toggle_group").GetComponent<CanvasGroup>();
        m_toggleOnce = FindChildObject("toggle_once").GetComponent<Toggle>();
        AddToggleAction(m_toggleOnce, OnToggleOnce);
        m_toggle10Times = FindChildObject("toggle_10_times").GetComponent<Toggle>();
        AddToggleAction(m_toggle10Times, OnToggle10Times);

        m_toggleAdvanceOnce = FindChildObject("toggle_advance_once").GetComponent<Toggle>();
        AddToggleAction(m_toggleAdvanceOnce, OnToggleAdvanceOnce);
        m_txtAdvanceRefitOnceGold = FindChildObject("txt_advance_refit_once_gold").GetComponent<Text>();
        m_toggleAdvance10Times = FindChildObject("toggle_advance_10_times").GetComponent<Toggle>();
        AddToggleAction(m_toggleAdvance10Times, OnToggleAdvance10Times);
        m_txtAdvanceRefit10TimesGold = FindChildObject("txt_advance_refit_10_times_gold").GetComponent<Text>();

        m_btnRefit = FindChildObject("btn_refit").GetComponent<Button>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        m_btnGiveup = FindChildObject("btn_giveup").GetComponent<Button>();
        m_btnAutoRefit = FindChildObject("btn_auto_refit").GetComponent<Button>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();

        // The item name and icon never change, so they are set once at creation.
        m_txtRefitMetal.text = GameUtils.GetNameByTypeId("210012");
        m_imgReiftMetal.sprite = UIUtils.GetItemIconSprite("210012");
        m_imgReiftMetal.SetNativeSize();

        // Must come after every lookup above, since SetState touches the buttons, the change
        // labels and the toggle group.
        SetState(RefitState.State_choose_refit);

        AddButtonAction(m_btnRefit, OnRefitPreview);
        AddButtonAction(m_btnConfirm, OnRefitConfirm);
        AddButtonAction(m_btnGiveup, OnRefitGiveup);
        AddButtonAction(m_btnAutoRefit, OnAutoRefit);
        AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });
        AddButtonAction("btn_help", () =>
        {
            UIUtils.ShowHelp("help_refit");
        });

        m_refitType = 0;
        m_refitCountType = 0;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        RootObject.transform.SetAsLastSibling();

        // 顶部资源栏和背景
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Without a "fighter" entry, m_fighter keeps the value from the previous visit; nothing
        // here clears it.
        if (data != null)
        {
            if (data.ContainsKey("fighter"))
            {
                m_fighter = (Fighter)data["fighter"];
            }
        }

        // Returning to the fighter that was previewed but neither confirmed nor given up restores
        // the confirm and give-up buttons and the change labels.
        if (m_fighter.Id == m_lastPreviewFighterId)
        {
            SetState(RefitState.State_confirm_or_giveup);
        }
        else
        {
            SetState(RefitState.State_choose_refit);
        }

        // 刷新界面数据
        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// The confirm state swaps the refit and auto buttons for confirm and give up, shows the change
    /// labels, and dims and locks the toggles so the mode can't change before confirming.
    /// RefreshData should follow, because SetDiffData then hides any change label whose difference
    /// is zero.
    /// </summary>
    void SetState(RefitState state)
    {
        m_state = state;

        if (m_state == RefitState.State_choose_refit)
        {
            m_btnRefit.gameObject.SetActive(true);
            m_btnAutoRefit.gameObject.SetActive(true);
            m_btnConfirm.gameObject.SetActive(false);
            m_btnGiveup.gameObject.SetActive(false);

            m_txtPotentialChange.gameObject.SetActive(false);
            m_txtHpChange.gameObject.SetActive(false);
            m_txtEnergyChange.gameObject.SetActive(false);
            m_txtAttackChange.gameObject.SetActive(false);
            m_txtDefenceChange.gameObject.SetActive(false);

            m_toggleCanvasGroup.interactable = true;
            m_toggleCanvasGroup.alpha = 1.0f;
        }
        else
        {
            m_btnRefit.gameObject.SetActive(false);
            m_btnAutoRefit.gameObject.SetActive(false);
            m_btnConfirm.gameObject.SetActive(true);
            m_btnGiveup.gameObject.SetActive(true);

            m_txtPotentialChange.gameObject.SetActive(true);
            m_txtHpChange.gameObject.SetActive(true);
            m_txtEnergyChange.gameObject.SetActive(true);
            m_txtAttackChange.gameObject.SetActive(true);
            m_txtDefenceChange.gameObject.SetActive(true);

            m_toggleCanvasGroup.interactable = false;
            m_toggleCanvasGroup.alpha = 0.3f;
        }
    }

    /// <summary>
    /// The toggle handlers show 5 stones (Item.kRefitMetalNeedNum) per reroll and 50 for ten. They
    /// must match CheckMetalGold and RefreshData.
    /// </summary>
    void OnToggleOnce(bool isOn)
    {
        // Each handler acts only when its toggle is switched on; switching a toggle off changes
        // nothing.
        if (isOn)
        {
            m_refitType = 0;
            m_refitCountType = 0;
            m_txtRefitMetalNum.text = Item.kRefitMetalNeedNum + "/" + m_refitMetalNum;
        }
    }

    void OnToggle10Times(bool isOn)
    {
        if (isOn)
        {
            m_refitType = 0;
            m_refitCountType = 1;
            // Ten rerolls are shown as needing 50 items, the same figure CheckMetalGold demands.
            m_txtRefitMetalNum.text = 50 + "/" + m_refitMetalNum;
        }
    }

    void OnToggleAdvanceOnce(bool isOn)
    {
        if (isOn)
        {
            // The advanced modes show the same item cost as the plain ones; only CheckMetalGold's
            // coin check differs.
            m_refitType = 1;
            m_refitCountType = 0;
            m_txtRefitMetalNum.text = Item.kRefitMetalNeedNum + "/" + m_refitMetalNum;
        }
    }

    void OnToggleAdvance10Times(bool isOn)
    {
        if (isOn)
        {
            m_refitType = 1;
            m_refitCountType = 1;
            m_txtRefitMetalNum.text = 50 + "/" + m_refitMetalNum;
        }
    }

    void RefreshData()
    {
        if (m_fighter == null)
        {
            return;
        }

        m_refitMetalNum = GameData.Instance.CurrentPlayerData.mPlayerItems.RefitMetalNum;
        // With no items at all, the not-enough panel replaces the count display.
        if (m_refitMetalNum <= 0)
        {
            m_panMetalNotEnough.SetActive(true);
            m_panRefitMetal.SetActive(false);
        }
        else
        {
            m_panMetalNotEnough.SetActive(false);
            m_panRefitMetal.SetActive(true);

            int metalUse = Item.kRefitMetalNeedNum;
            // Ten rerolls cost ten times the single-reroll amount.
            if (m_refitCountType == 1)
            {
                metalUse = metalUse * 10;
            }
            m_txtRefitMetalNum.text = metalUse + "/" + m_refitMetalNum;
        }

        m_fighterButtonObj.RefreshData(m_fighter);

        // Coin costs are written as fixed values of 1 and 10, the same amounts CheckMetalGold
        // requires.
        m_txtAdvanceRefitOnceGold.text = string.Format(TextData.Instance["refit_use_xx_gold"], 1);
        m_txtAdvanceRefit10TimesGold.text = string.Format(TextData.Instance["refit_use_xx_gold"], 10);

        // These are the current stats; FillPreviewData draws the previewed changes beside them.
        m_txtPotential.text = "" + m_fighter.PotentialCount;
        m_txtHp.text = "" + m_fighter.Hp;
        m_txtEnergy.text = "" + m_fighter.Energy;
        m_txtAttack.text = "" + m_fighter.Attack;
        m_txtDefence.text = "" + m_fighter.Defence;

        FillPreviewData();
    }

    /// <summary>
    /// Only gains get a "+", since losses already carry a minus sign. Zero and gains share one
    /// colour and losses use another, and a zero difference hides the label: +4 shows, -2 shows in
    /// the other colour, and 0 is hidden.
    /// </summary>
    void SetDiffData(Text text, int diffValue)
    {
        text.text = (diffValue > 0 ? "+" : string.Empty) + diffValue;
        if (diffValue >= 0)
        {
            text.color = new Color(0.6666667f, 0.9803922f, 0.6470588f);
        }
        else
        {
            text.color = new Color(0.9882353f, 0.3568628f, 0.4980392f);
        }
        text.gameObject.SetActive(diffValue != 0);
    }

    void FillPreviewData()
    {
        if (m_state == RefitState.State_confirm_or_giveup)
        {
            // Each change is the previewed value minus the basic value, not minus the displayed
            // total.
            int hpDiff = m_fighter.PreviewHp - m_fighter.BasicHp;
            SetDiffData(m_txtHpChange, hpDiff);

            int energyDiff = m_fighter.PreviewEnergy - m_fighter.BasicEnergy;
            SetDiffData(m_txtEnergyChange, energyDiff);

            int attackDiff = m_fighter.PreviewAttack - m_fighter.BasicAttack;
            SetDiffData(m_txtAttackChange, attackDiff);

            int defenceDiff = m_fighter.PreviewDefence - m_fighter.BasicDefence;
            SetDiffData(m_txtDefenceChange, defenceDiff);

            // Potential moves by the opposite of the summed stat changes: hp +3, energy -1, attack
            // +2 and defence 0 sum to +4, so potential shows -4.
            int potentialDiff = -(hpDiff + energyDiff + attackDiff + defenceDiff);
            SetDiffData(m_txtPotentialChange, potentialDiff);
        }
    }

    bool CheckMetalGold()
    {
        PlayerItems playerItem = GameData.Instance.CurrentPlayerData.mPlayerItems;

        // Reads the live item count rather than m_refitMetalNum. Items are checked before coins,
        // so a player short of both sees the item message.
        int metalNum = playerItem.RefitMetalNum;
        if ((m_refitCountType == 0 && metalNum < Item.kRefitMetalNeedNum) ||
            (m_refitCountType == 1 && metalNum < 50))
        {
            UIUtils.ShowMessageBox(TextData.Instance["refit_metal_not_enough"]);
            return false;
        }

        if (m_refitType == 1)
        {
            long currGold = GameData.Instance.CurrentPlayerData.mPlayerInfo.coins;
            if ((m_refitCountType == 0 && currGold < 1) ||
                (m_refitCountType == 1 && currGold < 10))
            {
                var data = new Dictionary<string, object>();
                // The pushed scene receives the required amount, 1 or 10 coins; this method then
                // returns false and no request is sent.
                data["coinsNeeded"] = (m_refitCountType == 0 ? 1 :
                                       (m_refitCountType == 1 ? 10 : 0));
                SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
                return false;
            }
        }

        return true;
    }

    void OnRefitPreview()
    {
        if (!CheckMetalGold())
            return;

        HttpManager.SuccessHandler successHandler = (JsonData data) =>
        {
            // refit_type: 0=refit_one, 1=advance_one.
            if (m_refitType == 1)
            {
                // Recorded as a purchase only in the advanced mode, with a quantity of 1 or 10
                // taken from the count type.
                TalkingGameManager.OnPurchase("refit", 1, m_refitCountType == 0 ? 1 : 10);
            }

            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            // SetState runs before RefreshData so that FillPreviewData sees the confirm state and
            // fills the change labels.
            SetState(RefitState.State_confirm_or_giveup);
            RefreshData();
            m_lastPreviewFighterId = m_fighter.Id;
        };
        HttpClient.RefitFighterPreview(m_fighter.Id, m_refitType, m_refitCountType, successHandler);
    }

    void OnRefitConfirm()
    {
        // Confirm sends only the fighter id; the item and coin check ran before the preview and is
        // not repeated here.
        HttpManager.SuccessHandler successHandler = (JsonData data) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            SetState(RefitState.State_choose_refit);
            RefreshData();
            // Cleared so that re-entering the screen with this fighter starts in the choose state.
            m_lastPreviewFighterId = string.Empty;
            UIUtils.AddUIEffect(this, RootObject, "eff_fighter_refit", 0, 0, 2);
        };
        HttpClient.RefitFighterConfirm(m_fighter.Id, successHandler);
    }

    void OnRefitGiveup()
    {
        // Sends no request: it only clears the marker and returns the screen to the choose state.
        m_lastPreviewFighterId = string.Empty;
        SetState(RefitState.State_choose_refit);
        RefreshData();
    }

    void OnAutoRefit()
    {
        if (!CheckMetalGold())
            return;

        // Hands the fighter and the current mode to FighterAutoRefit after the same item and coin
        // check; this scene is popped before the change.
        var data = new Dictionary<string, object>();
        data["fighter"] = m_fighter;
        data["refitType"] = m_refitType;
        data["refitCountType"] = m_refitCountType;

        SceneManager.Instance.PopScene(false);
        SceneManager.Instance.ChangeToScene("FighterAutoRefit", null, data);
    }
}
