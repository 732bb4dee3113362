/*
 * Runs the missile experience boss screen and, unlike the fighter version, lets the player buy
 * extra attempts with gold once they run out. RefreshData computes remaining attempts as the
 * server limit plus bought attempts minus used ones, and keeps the bought count in m_buyTimes. At
 * zero attempts, OnChallenge looks up the price of the next purchase in the VIP table and asks for
 * confirmation. A successful purchase calls RefreshData again. Otherwise it requests a server
 * battle result, which EnterChallenge replays the same way the fighter scene does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissileExpInstance : Britero.Scene {
    private Text m_txtLeftChallengeTimes;
    private Button m_btnBack;
    private Button m_btnChallenge;
    private Button m_btnHelp;
    private int m_leftChallengeTimes;
    /// <summary>
    /// Attempts bought so far; it is also the index of the next price in the VIP price list.
    /// </summary>
    private int m_buyTimes;
    public MissileExpInstance() : base() {
        CacheGroupName = "challenge";
    }
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/MissileFighterInstance/missile_exp_instance_home_page");
        m_txtLeftChallengeTimes = FindChildObject("txt_left_challenge_times").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnChallenge = FindChildObject("btn_challenge").GetComponent<Button>();
        m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();
        AddButtonAction(m_btnBack, () => {
            Britero.SceneManager.Instance.GoBack();
        });
        AddButtonAction(m_btnChallenge, OnChallenge);
        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        Britero.SceneManager.Instance.AddSharedScene("MissileExpInstanceBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);
        RefreshData();
    }
    public override void Exit() {
        act.SetTrigger("out");
    }
    public void RefreshData() {
        m_txtLeftChallengeTimes.text = string.Empty;
        m_leftChallengeTimes = 0;
        m_buyTimes = 0;
        HttpClient.GetExpBossInfo((jsonData) => {
            var challengeTimes = (int)jsonData["missileExpLimit"];
            PlayerActivity playerAct = GameData.Instance.MyPlayerData.mPlayerActivity;
            m_buyTimes = playerAct.GetMissileExpInstanceBuyTimes();
            // Example: missileExpLimit 5, 1 bought and 6 used leaves 0, which sends the next click
            // to the purchase prompt.
            m_leftChallengeTimes = challengeTimes + m_buyTimes - playerAct.GetMissileExpInstanceChallengedTimes();
            m_txtLeftChallengeTimes.text = string.Empty + m_leftChallengeTimes;
        }, null);
    }
    public void OnChallenge() {
        if (m_leftChallengeTimes == 0) {
            var playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
            var vipData = DataMgr.Instance.VipData[playerInfo.vip];
            // The VIP entry is a comma-separated list of gold prices, one per purchasable attempt,
            // so its length is the purchase cap. With "10,20,50" and 1 already bought, the next
            // attempt costs 20 and the cap is 3.
            string[] splitArray = ((string)vipData["missile_exp_boss"]).Split(new char[] {','});
            var maxBuyTimes = splitArray.Length;
            // 当前已经买的次数  <  最大可购买次数
            if(m_buyTimes < maxBuyTimes){
                int buy_gold_num = int.Parse(splitArray[m_buyTimes]);
                string buyTimesText = string.Format(TextData.Instance["instance_buy_times"], TextData.Instance["missile_exp_instance"], buy_gold_num);
                string vipTipText = string.Format(TextData.Instance["vip_daily_can_buy_times"], playerInfo.vip, maxBuyTimes);
                // On confirm, the top scene is popped first. If coins fall short, the player is
                // sent to the coin shortage scene with the needed amount; otherwise the purchase
                // request runs.
                UIUtils.ShowConfirmBoxWithTitleTip(TextData.Instance["times_used_up"], buyTimesText, vipTipText, () => {
                    Britero.SceneManager.Instance.PopScene(false);
                    if(playerInfo.coins < buy_gold_num){
                        var data = new Dictionary<string, object>();
                        data["coinsNeeded"] = buy_gold_num;
                        Britero.SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
                        return;
                    }
                    HttpClient.BuyMissileExpBossAtkTime(buy_gold_num, (data) => {
                        // Player data is updated from the response first, so RefreshData
                        // recomputes the counters from the new buy and challenge counts.
                        GameData.Instance.CurrentPlayerData.UpdateAll(data);
                        RefreshData();
                    }, null);
                });
            }else{
                UIUtils.ShowPromptMessage(this, TextData.Instance["challenge_times_used_up"]);
            }
            return;
        }
        // Unlike the fighter scene, no error handler is passed for this request.
        HttpClient.GetMissileExpBossBattleResult((jsonData)=> {
            EnterChallenge(jsonData);
        }, null);
    }
    public void EnterChallenge(LitJson.JsonData jsonData){
        // 攻方小队
        var attackFighterGroup = new BattleFighterGroup();
        attackFighterGroup.Init(0);
        attackFighterGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
        // 受攻击方小队
        var targetFighterGroup = new BattleFighterGroup();
        targetFighterGroup.Init(1);
        targetFighterGroup.SetFromMissileExpBossData();
        // 设置参战列表
        BattleManager.Instance.SetFighterGroup(0, attackFighterGroup);
        BattleManager.Instance.SetFighterGroup(1, targetFighterGroup);
        BattleManager.Instance.PlayEndCallback = new BattlePlayEndDelegate (delegate{
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            Britero.SceneManager.Instance.GoBack();
            if ((int)jsonData["result"]["result"] > 0) {
                var data = new Dictionary<string, object>();
                data["data"] = jsonData;
                Britero.SceneManager.Instance.PushScene("InstanceResultScene", null, data);
            }
        });
        // 服务器战斗数据覆盖客户端
        BattleManager.Instance.SetServerComputeResult((int)jsonData["result"]["result"] == 0 ? 1 : 0, (int)jsonData["result"]["battleDamage"]);
        // 进入战场
        BattleManager.Instance.EnterBattle((long)jsonData["result"]["battleSeed"], BattleManager.BattleType.InstanceBoss, false);
        BattleManager.Instance.Star = (int)jsonData["result"]["result"];
    }
}
