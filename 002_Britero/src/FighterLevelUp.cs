/*
 * Shows a fighter's level, experience and stats, and levels it up by spending items of type
 * "210032" through a server request. Enter stores the passed fighter in both m_fighter and
 * m_oldFighter. After a successful request, m_oldFighter becomes a snapshot of the fighter before
 * the request and m_fighter the reloaded one, so RefreshData can show old values beside new ones
 * with the gain between them. A level-up click runs LevelUp, which asks CheckOnLevelUp for the
 * item count and any experience past the cap, may ask the player to accept that overflow, then
 * calls DoLevelUp. DidOut clears both fighter fields, after which RefreshData returns without
 * drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class FighterLevelUp : Scene
{
    FighterButton m_fighterButtonObj;
    GameObject m_panFighter;
    Text m_txtLevel;
    Text m_txtLevelNew;
    Image m_imgArow;
    Slider m_sliderExp;
    Text m_txtExp;
    Text m_txtExpNew;
    Image m_imgArrow;
    Text m_txtAttack;
    Text m_txtAttackAdd;
    Text m_txtEnergy;
    Text m_txtEnergyAdd;
    Text m_txtHp;
    Text m_txtHpAdd;
    Text m_txtDefence;
    Text m_txtDefenceAdd;
    Text m_txtHaveItem;
    Text m_txtNextLevelNeedItem;
    Text m_txtNowExpItem;
    Text m_txtExpItemNeed;
    Button m_btnLevelUp;
    Button m_btnLevelUp10;
    Button m_btnBack;
    Button m_btnHelp;

    /// <summary>
    /// The fighter as it stands now; it drives the experience slider, the new-value labels and the
    /// item-count calculations.
    /// </summary>
    Fighter m_fighter;
    /// <summary>
    /// Snapshot paired with m_fighter: the same object right after Enter, and a clone taken in
    /// DoLevelUp's success handler afterwards.
    /// </summary>
    Fighter m_oldFighter;

    public FighterLevelUp()
    {
        CacheGroupName = "fighter";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_level_up");

        m_panFighter = FindChildObject("pan_fighter");
        m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
        m_txtLevelNew = FindChildObject("txt_level_new").GetComponent<Text>();
        m_imgArow = FindChildObject("img_Arow").GetComponent<Image>();
        m_sliderExp = FindChildObject("slider_exp").GetComponent<Slider>();
        m_txtExp = FindChildObject("txt_exp").GetComponent<Text>();
        m_txtExpNew = FindChildObject("txt_exp_new").GetComponent<Text>();
        m_imgArrow = FindChildObject("img_arrow").GetComponent<Image>();
        m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
        m_txtAttackAdd = FindChildObject("txt_attack_add").GetComponent<Text>();
        m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
        m_txtEnergyAdd = FindChildObject("txt_energy_add").GetComponent<Text>();
        m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
        m_txtHpAdd = FindChildObject("txt_hp_add").GetComponent<Text>();
        m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();
        m_txtDefenceAdd = FindChildObject("txt_defence_add").GetComponent<Text>();
        m_txtHaveItem = FindChildObject("txt_have_item").GetComponent<Text>();
        m_txtNextLevelNeedItem = FindChildObject("txt_next_level_need_item").GetComponent<Text>();
        m_txtNowExpItem = FindChildObject("txt_now_exp_item").GetComponent<Text>();
        m_txtExpItemNeed = FindChildObject("txt_exp_item_need").GetComponent<Text>();
        m_btnLevelUp = FindChildObject("btn_level_up").GetComponent<Button>();
        m_btnLevelUp10 = FindChildObject("btn_level_up_10").GetComponent<Button>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();

        m_fighterButtonObj = new FighterButton();
        // The embedded fighter button is redrawn from m_fighter on each RefreshData.
        m_fighterButtonObj.Create(InstantiatePrefab(m_panFighter, "UI/Fighter/pan_btn_fighter", true));

        AddButtonAction(m_btnLevelUp, OnLevelUp);
        AddButtonAction(m_btnLevelUp10, OnLevelUp10);
        AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });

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

        // Reset first so that a missing "fighter" key leaves it null and RefreshData draws
        // nothing, instead of showing the fighter from an earlier visit.
        m_fighter = null;
        if (data.ContainsKey("fighter"))
        {
            m_fighter = (Fighter)data["fighter"];
        }
        // Both fields start on the same object, so isChanged is false and only current values show
        // until a level-up succeeds.
        m_oldFighter = m_fighter;

        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    public override void DidIn()
    {
    }

    public override void DidOut()
    {
        Hide();
        m_fighter = null;
        m_oldFighter = null;
    }

    void RefreshData()
    {
        if (m_fighter == null || m_oldFighter == null)
        {
            return;
        }
        // The new-value labels and stat gains appear only once the two fields hold different
        // objects, which happens in DoLevelUp's success handler.
        bool isChanged = (m_fighter != m_oldFighter);

        int maxAdvanceLevel = (int)DataMgr.Instance.GameServerConfig["max_advance_level"];
        int maxFighterNum = m_fighter.AdvanceTime + 1;

        m_fighterButtonObj.RefreshData(m_fighter);
        m_fighterButtonObj.SetMaterialCount(m_fighter.MaterialCount);

        m_txtLevel.text = "" + m_oldFighter.Level;
        m_txtLevelNew.gameObject.SetActive(isChanged);
        m_txtLevelNew.text = "" + m_fighter.Level;

        // The bar follows the current fighter, while the text beside it keeps the snapshot's
        // figures and m_txtExpNew shows the new ones.
        m_sliderExp.value = (float)m_fighter.ExpInCurrentLevel / m_fighter.GetNextLevelNeedExp();
        m_txtExp.text = m_oldFighter.ExpInCurrentLevel + " / " + m_oldFighter.GetNextLevelNeedExp();
        m_txtExpNew.gameObject.SetActive(isChanged);
        m_txtExpNew.text = m_fighter.ExpInCurrentLevel + " / " + m_fighter.GetNextLevelNeedExp();

        m_txtHp.text = "" + m_oldFighter.Hp;
        m_txtDefence.text = "" + m_oldFighter.Defence;
        m_txtAttack.text = "" + m_oldFighter.Attack;
        m_txtEnergy.text = "" + m_oldFighter.Energy;

        m_txtHpAdd.gameObject.SetActive(isChanged);
        m_txtDefenceAdd.gameObject.SetActive(isChanged);
        m_txtAttackAdd.gameObject.SetActive(isChanged);
        m_txtEnergyAdd.gameObject.SetActive(isChanged);

        // Each gain is the current stat minus the snapshot's, e.g. Hp 120 before and 135 after
        // shows +15.
        m_txtHpAdd.text = "+" + (m_fighter.Hp - m_oldFighter.Hp);
        m_txtDefenceAdd.text = "+" + (m_fighter.Defence - m_oldFighter.Defence);
        m_txtAttackAdd.text = "+" + (m_fighter.Attack - m_oldFighter.Attack);
        m_txtEnergyAdd.text = "+" + (m_fighter.Energy - m_oldFighter.Energy);

        m_txtHaveItem.text = string.Format(TextData.Instance["current_have"],
                                           GameUtils.GetNameByTypeId("210032"));
        m_txtNextLevelNeedItem.text = string.Format(TextData.Instance["next_level_up_need"],
                                                    GameUtils.GetNameByTypeId("210032"));

        Item itemLevelUp = GameData.Instance.CurrentPlayerData.mPlayerItems.GetItemByTypeId("210032");
        if (itemLevelUp == null)
        {
            itemLevelUp = new Item();
            itemLevelUp.Count = 0;
        }
        // The experience one item grants is read from the item type's "param" field.
        JsonData levelupItemType = DataMgr.Instance.ItemType["210032"];
        int expPerItem = (int)levelupItemType["param"];
        // Items needed to finish only the current level, rounded up: 250 experience missing at 100
        // per item gives 2 remainder 50, so 3 items.
        long expNeeded = m_fighter.GetNextLevelNeedExp() - m_fighter.ExpInCurrentLevel;
        long itemNeeded = expNeeded / expPerItem;
        if ((expNeeded % expPerItem) > 0)
        {
            itemNeeded++;
        }

        m_txtNowExpItem.text = "" + itemLevelUp.Count;
        m_txtExpItemNeed.text = "" + itemNeeded;
    }

    // 升级相关
    bool CheckOnLevelUp(int levelUpNum, ref int itemNeed, ref long overflowExp)
    {
        // Validates gaining levelUpNum levels and reports, through the ref parameters, the items
        // to spend and the experience that would go past the cap; it returns false after showing a
        // prompt or a purchase offer. At level 95 with a cap of 100, the single level-up passes
        // but the ten-level one is refused, since 105 exceeds 100.
        int maxLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.GetPlayerMaxFighterLevel();
        if (m_fighter.Level + levelUpNum > maxLevel)
        {
            UIUtils.ShowPromptMessage(this, TextData.Instance["error_fighter_level_exceed_limit"]);
            return false;
        }

        // 剩余exp
        long expMax = 0;
        // Sums the experience for each level from the current one upward, then subtracts what is
        // already earned; levels needing 100 and 150 with 40 earned make two levels cost 210.
        for (int i = 0; i < levelUpNum; ++i)
        {
            long expOneLevel = m_fighter.GetLevelUpNeedExp(m_fighter.Level + i);
            expMax += expOneLevel;
        }
        long expNeeded = expMax - m_fighter.ExpInCurrentLevel;

        JsonData levelupItemType = DataMgr.Instance.ItemType["210032"];
        int expPerItem = (int)levelupItemType["param"];
        // Rounded up as in RefreshData: 210 at 100 per item gives 2 remainder 10, so 3 items.
        itemNeed = (int)(expNeeded / expPerItem);
        if ((expNeeded % expPerItem) > 0)
        {
            itemNeed += 1;
        }

        Item itemLevelUp = GameData.Instance.CurrentPlayerData.mPlayerItems.GetItemByTypeId("210032");
        if (itemLevelUp == null)
        {
            itemLevelUp = new Item();
            itemLevelUp.Count = 0;
        }
        // When the player has too few items, a two-button box offers the black market for this
        // item type; its callback pops the top scene, then returns to HomeScene and changes to
        // BlackmarketBaseScene with reinit and the item type key. Whatever the answer, this call
        // returns false and no request is sent.
        if (itemLevelUp.Count < itemNeed)
        {
            string confirmText = string.Format(TextData.Instance["want_item_buy_confirm"],
                                               itemNeed, GameUtils.GetNameByTypeId("210032"));
            UIUtils.ShowMessageBoxTwoButton(confirmText, () =>
            {
                SceneManager.Instance.PopScene(false);

                var data = new Dictionary<string, object>();
                data["reinit"] = 1;
                data["itemTypeKey"] = "210032";
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
            });

            return false;
        }

        long expToMax = 0;
        // Experience up to the level cap sums every level from the current one through maxLevel
        // inclusive, hence the + 1; level 8 with a cap of 10 sums levels 8, 9 and 10, then one is
        // taken off.
        int levelsToMax = maxLevel - m_fighter.Level + 1;
        for (int i = 0; i < levelsToMax; ++i)
        {
            long expOneLevel = m_fighter.GetLevelUpNeedExp(m_fighter.Level + i);
            expToMax += expOneLevel;
        }
        expToMax -= 1;      // 无法恰好满级
        long expLeftToMax = expToMax - m_fighter.ExpInCurrentLevel;
        // Items come only in whole units, so rounding up can pass the cap: 3 items at 100 give 300
        // while 260 remain below the cap, leaving 40 of overflow for LevelUp to confirm.
        long expAdded = expPerItem * itemNeed;
        if (expAdded > expLeftToMax)
        {
            overflowExp = expAdded - expLeftToMax;
        }
        else
        {
            overflowExp = 0;
        }

        return true;
    }

    void LevelUp(int levelUpNum)
    {
        // Out values filled by CheckOnLevelUp; itemNeed is captured by the confirm callback below.
        int itemNeed = 0;
        long overflowExp = 0;

        if (!CheckOnLevelUp(levelUpNum, ref itemNeed, ref overflowExp))
        {
            return;
        }

        // Overflowing experience needs the player's consent in a two-button box, whose callback
        // pops the top scene before sending the request; without overflow the request goes out at
        // once.
        if (overflowExp > 0)
        {
            string confirmText = string.Format(TextData.Instance["fighter_exp_overflow_confirm"], overflowExp);
            UIUtils.ShowMessageBoxTwoButton(confirmText, () =>
            {
                SceneManager.Instance.PopScene(false);

                DoLevelUp(itemNeed);
            }, true);
        }
        else
        {
            DoLevelUp(itemNeed);
        }
    }

    /// <summary>
    /// Sends the item-use request. The fighter is reloaded from the refreshed player data, keyed by
    /// its id, so the server's result is shown.
    /// </summary>
    void DoLevelUp(int itemNeed)
    {
        // Fetched again here; its Id identifies the item stack the request spends.
        Item itemLevelUp = GameData.Instance.CurrentPlayerData.mPlayerItems.GetItemByTypeId("210032");

        HttpManager.SuccessHandler successHandler = (JsonData data) =>
        {
            // The clone is taken before UpdateAll, so m_oldFighter keeps the pre-request values
            // for RefreshData's before and after columns.
            m_oldFighter = m_fighter.Clone();
            UIUtils.ShowPromptMessage(this, TextData.Instance["level_up_success"]);

            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            m_fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(m_oldFighter.Id);

            RefreshData();
        };
        HttpClient.UseFighterExp(itemLevelUp.Id, itemNeed, m_fighter.Id, successHandler);
    }

    void OnLevelUp()
    {
        LevelUp(1);
    }

    /// <summary>
    /// Ten levels in one request; CheckOnLevelUp refuses it when the fighter is fewer than ten
    /// levels below the cap.
    /// </summary>
    void OnLevelUp10()
    {
        LevelUp(10);
    }
}
