/*
 * Result popup shown after a cash boss battle. Enter expects data["data"] to hold the server's
 * JsonData, and RefreshData reads from it the bonus cash, battle damage and exp gained, plus the
 * boss's new level and exp. The exp needed for that level comes from
 * DataMgr.Instance.CashBossLevel and drives both the "exp / needed" text and the slider. The
 * confirm button pops the popup.
 */
using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class LootCashResultScene : Scene
{
    public LootCashResultScene()
    {
        CacheGroupName = "challenge";
    }

    private Text m_txtCash;
    private Text m_txtDamage;
    private Text m_txtBossGetExp;
    private Text m_txtBossLevel;
    private Slider m_sliderExp;
    private Text m_txtBossExp;
    private Button m_btnConfirm;

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootCash/loot_cash_win");

        m_txtCash = FindChildObject("txt_cash").GetComponent<Text>();
        m_txtDamage = FindChildObject("txt_damage").GetComponent<Text>();
        m_txtBossGetExp = FindChildObject("txt_boss_get_exp").GetComponent<Text>();
        m_txtBossLevel = FindChildObject("txt_boss_level").GetComponent<Text>();
        m_sliderExp = FindChildObject("slider_exp").GetComponent<Slider>();
        m_txtBossExp = FindChildObject("txt_boss_exp").GetComponent<Text>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        //buttonAction
        AddButtonAction(m_btnConfirm, () => { SceneManager.Instance.PopScene(); });

        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        JsonData jd = (JsonData)data["data"];
        RefreshData(jd);

    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    public void RefreshData(JsonData jsonData)
    {
        // Bonus cash is read as a long, unlike the int fields below.
        m_txtCash.text = string.Empty + (long)jsonData["bonusCash"];
        m_txtDamage.text = string.Empty + (int)jsonData["result"]["battleDamage"];
        m_txtBossGetExp.text = string.Empty + (int)jsonData["exp"];

        JsonData cashBoss = jsonData["playerCashBoss"];

        int bossLevel = (int)cashBoss["bossLevel"];
        int bossExp = (int)cashBoss["bossExp"];

        // CashBossLevel is indexed from zero while levels start at 1, so level 1 reads entry 0.
        JsonData cashLevelData = DataMgr.Instance.CashBossLevel[bossLevel - 1];

        m_txtBossLevel.text = string.Empty + bossLevel;
        m_txtBossExp.text = bossExp + " / " + (int)cashLevelData["exp"];
        // The float cast avoids integer division: 30 of 120 gives 0.25 rather than 0.
        m_sliderExp.value = (float)bossExp / (int)cashLevelData["exp"];

    }
}
