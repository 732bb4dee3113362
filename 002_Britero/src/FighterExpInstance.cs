/*
 * Runs the fighter experience boss screen. Remaining attempts are the server's daily limit minus
 * the attempts the player has already used. RefreshData fills m_leftChallengeTimes, and
 * OnChallenge checks it before asking the server for a battle result. EnterChallenge builds both
 * fighter groups and replays the server-computed battle from its seed. When playback ends, it
 * applies the result, goes back, and pushes InstanceResultScene with the same JSON when the result
 * is above zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterExpInstance : Britero.Scene {
    private Text m_txtLeftChallengeTimes;
    private Button m_btnBack;
    private Button m_btnChallenge;
    private Button m_btnHelp;
    /// <summary>
    /// Attempts still available as last computed by RefreshData; it stays 0 until the server answer
    /// arrives.
    /// </summary>
    private int m_leftChallengeTimes;
    public FighterExpInstance() : base() {
        CacheGroupName = "challenge";
    }
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/MissileFighterInstance/fighter_exp_instance_home_page");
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
        Britero.SceneManager.Instance.AddSharedScene("FighterExpInstanceBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);
        RefreshData();
    }
    public override void Exit() {
        act.SetTrigger("out");
    }
    public void RefreshData() {
        // Clearing the counter first means that, until the callback runs, the label is blank and
        // OnChallenge treats the player as having no attempts left.
        m_txtLeftChallengeTimes.text = string.Empty;
        m_leftChallengeTimes = 0;
        HttpClient.GetExpBossInfo((jsonData) => {
            var challengeTimes = (int)jsonData["fighterExpLimit"];
            PlayerActivity playerAct = GameData.Instance.MyPlayerData.mPlayerActivity;
            // Example: fighterExpLimit 5 and 3 recorded challenges give 2 attempts left.
            m_leftChallengeTimes = challengeTimes - playerAct.GetFighterExpInstanceChallengedTimes();                  
            m_txtLeftChallengeTimes.text = string.Empty + m_leftChallengeTimes;
        }, null);
    }
    public void OnChallenge() {
        if (m_leftChallengeTimes == 0) {
            UIUtils.ShowPromptMessage(this, TextData.Instance["challenge_times_used_up"]);
            return;
        }
        HttpClient.GetFighterExpBossBattleResult((jsonData)=> {
            EnterChallenge(jsonData);
        }, (errorCode)=> {
            // Only error code 2095 produces a prompt, built by inserting the instance's localized
            // name into the instance_not_open template; any other code is ignored here.
            if (errorCode == 2095) {
                string text = string.Format(TextData.Instance["instance_not_open"], TextData.Instance["fighter_exp_instance"]);
                UIUtils.ShowPromptMessage(this, text);
            }
        });
    }
    public void EnterChallenge(LitJson.JsonData jsonData){
        // 攻方小队
        var attackFighterGroup = new BattleFighterGroup();
        attackFighterGroup.Init(0);
        attackFighterGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
        // 受攻击方小队
        var targetFighterGroup = new BattleFighterGroup();
        targetFighterGroup.Init(1);
        targetFighterGroup.SetFromFighterExpBossData();
        // 设置参战列表
        BattleManager.Instance.SetFighterGroup(0, attackFighterGroup);
        BattleManager.Instance.SetFighterGroup(1, targetFighterGroup);
        // Runs when battle playback ends. Player data is updated from the server JSON before going
        // back, so the result scene reads the new level and experience.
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
        // Star is set from the same result value, after EnterBattle has already been called.
        BattleManager.Instance.Star = (int)jsonData["result"]["result"];
    }
}
