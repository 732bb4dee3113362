/*
 * Home screen for the cash boss challenge. Enter adds the shared background and top-bar scenes,
 * then RefreshData clears the fields and asynchronously fetches the boss state, filling the texts
 * and computing the remaining challenge count. OnChallenge reads that count and m_buyTimes: at
 * zero it offers to buy another attempt priced from the player's VIP table, otherwise it requests
 * a battle result from the server and EnterChallenge replays it in BattleManager. When playback
 * ends, LootCashResultScene is pushed with the same server data.
 */
using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class LootCashScene : Scene
{
    public LootCashScene()
    {
        CacheGroupName = "challenge";
    }

    private Text m_txtLeftChallengeTimes;
    private Text m_txtBossHp;
    private Text m_txtBossLevel;
    private Slider m_sliderExp;
    private Text m_txtExp;
    private Button m_btnBack;
    private Button m_btnChallenge;
    private Button m_btnAwardRule;
    private Button m_btnHelp;
    //挑战机会（没有机会购买）
    private int m_leftChallengeTimes;
    //已购买次数
    private int m_buyTimes;


    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootCash/loot_cash_home_page");

        m_txtLeftChallengeTimes = FindChildObject("txt_left_challenge_times").GetComponent<Text>();
        m_txtBossHp = FindChildObject("txt_boss_hp").GetComponent<Text>();
        m_txtBossLevel = FindChildObject("txt_boss_level").GetComponent<Text>();
        m_sliderExp = FindChildObject("slider_exp").GetComponent<Slider>();
        m_txtExp = FindChildObject("txt_exp").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnChallenge = FindChildObject("btn_challenge").GetComponent<Button>();
        m_btnAwardRule = FindChildObject("btn_award_rule").GetComponent<Button>();
        m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();

        //buttonAction
        AddButtonAction(m_btnBack, () => { SceneManager.Instance.GoBack(); });
        AddButtonAction(m_btnAwardRule, OnAwardRule);
        AddButtonAction(m_btnChallenge, OnChallenge);
        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("CashBossBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        RefreshData();
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    public void RefreshData()
    {
        // Cleared first so stale values are not shown while the request is pending.
        m_txtBossLevel.text = string.Empty;
        m_txtBossHp.text = string.Empty;
        m_txtExp.text = string.Empty;
        m_sliderExp.value = 0;
        //待挑战次数
        m_txtLeftChallengeTimes.text = string.Empty;
        //挑战机会（没有机会购买）
        m_leftChallengeTimes = 0;
        //已购买次数
        m_buyTimes = 0;



        HttpClient.GetPlayerCashBossInfo((JsonData jsonData) =>
        {
            JsonData cashBoss = jsonData["playerCashBoss"];

            int bossLevel = (int)cashBoss["bossLevel"];
            int bossExp = (int)cashBoss["bossExp"];
            int bossLimit = (int)cashBoss["limit"];

            // Levels start at 1 while CashBossLevel is indexed from zero.
            JsonData cashLevelData = DataMgr.Instance.CashBossLevel[bossLevel - 1];

            PlayerActivity activity = GameData.Instance.MyPlayerData.mPlayerActivity;
            m_buyTimes = activity.GetCashBossBuyTimes();
            // Remaining = daily limit + bought - already used; limit 3, bought 1, used 2 gives 2.
            m_leftChallengeTimes = bossLimit + m_buyTimes - activity.GetCashBossChallengedTimes();

            m_txtLeftChallengeTimes.text = string.Empty + m_leftChallengeTimes;
            m_txtBossLevel.text = string.Empty + bossLevel;
            m_txtBossHp.text = string.Empty + (long)cashLevelData["hp"];
            m_txtExp.text = bossExp + " / " + (int)cashLevelData["exp"];
            // Float cast so the ratio is fractional, not integer-divided.
            m_sliderExp.value = (float)bossExp / (int)cashLevelData["exp"];
        });


    }
    public void OnAwardRule()
    {
        SceneManager.Instance.PushScene("LootCashAwardRuleScene");
    }
    public void OnChallenge()
    {
        if (m_leftChallengeTimes == 0)
        {
            var info = GameData.Instance.CurrentPlayerData.mPlayerInfo;
            JsonData vipData = DataMgr.Instance.VipData[info.vip];
            // The VIP entry is a comma-separated price list with one price per purchase, and
            // m_buyTimes indexes the next one: with "10,20,40" and one bought the price is 20, and
            // with three bought none are left.
            string buyTimes = (string)vipData["cash_boss"];
            string[] buyArray = buyTimes.Split(',');
            int length = buyArray.Length;

            if (m_buyTimes >= length)
            {
                UIUtils.ShowPromptMessage(this, TextData.Instance["challenge_times_used_up"]);
                return;
            }
            int buy_gold_num = int.Parse(buyArray[m_buyTimes]);
            string title = string.Format(TextData.Instance["instance_buy_times"], TextData.Instance["cash_level"], buy_gold_num);
            string tip = string.Format(TextData.Instance["vip_daily_can_buy_times"], info.vip, length);
            UIUtils.ShowConfirmBoxWithTitleTip(TextData.Instance["times_used_up"], title, tip, () =>
            {

                // The confirm box is popped before either the coin prompt or the purchase request.
                SceneManager.Instance.PopScene();
                if (info.coins < buy_gold_num)
                {
                    var data = new Dictionary<string, object>();
                    data["coinsNeeded"] = buy_gold_num;
                    SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
                }
                else
                {

                    HttpClient.BuyCashBossAtkTime(buy_gold_num, (JsonData data) =>
                    {
                        // Player data is updated before RefreshData so the recomputed counts
                        // include the purchase.
                        GameData.Instance.CurrentPlayerData.UpdateAll(data);
                        RefreshData();
                    });
                }
            }
            );
            return;

        }

        HttpClient.GetCashBossBattleResult((JsonData jsonData) =>
        {
            EnterChallenge(jsonData);
        }
        );
    }

    public void EnterChallenge(JsonData jsonData)
    {
        // Group 0 is the player's side built from their data; group 1 is the cash boss.
        BattleFighterGroup BFG1 = new BattleFighterGroup();
        BFG1.Init(0);
        BFG1.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);

        BattleFighterGroup BFG2 = new BattleFighterGroup();
        BFG2.Init(1);

        BFG2.SetFromCashBossData();

        BattleManager.Instance.SetFighterGroup(0, BFG1);
        BattleManager.Instance.SetFighterGroup(1, BFG2);

        // Runs after playback: applies the server data, leaves this scene and pushes the result
        // popup, whose Enter reads the same JsonData as data["data"].
        BattleManager.Instance.PlayEndCallback = () =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            SceneManager.Instance.GoBack();

            var data = new Dictionary<string, object>();
            data["data"] = jsonData;
            SceneManager.Instance.PushScene("LootCashResultScene", null, data);
        };

        // Server result 0 is passed as 1 and any other value as 0, together with the server's
        // damage, so playback follows the outcome the server computed.
        BattleManager.Instance.SetServerComputeResult((int)jsonData["result"]["result"] == 0 ? 1 : 0, (int)jsonData["result"]["battleDamage"]);
        BattleManager.Instance.SpecialLimitRound = (int)BattleDataMgr.Instance.WorldBossEnemyData[1]["limit_round"];
        BattleManager.Instance.EnterBattle((long)jsonData["result"]["battleSeed"], BattleManager.BattleType.CashBoss);
        // Star is set after EnterBattle, to the raw server result value.
        BattleManager.Instance.Star = (int)jsonData["result"]["result"];
    }
}
