/*
 * Every server answer about the run, whether from entering, starting, upgrading or claiming, goes
 * through OnStateAnswer. It stores the answer in the player data and m_state, then sets which
 * panels and texts show. A fight works differently: OnFight builds both fighter groups from the
 * answer, hands the server's outcome to BattleManager and opens the battle. It applies the answer
 * to the player data only in PlayEndCallback, after playback, and then returns to this screen with
 * the win scene pushed on top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

/// <summary>
/// The blood war's screen (BloodWarHelper): where the day's run stands at the end of its last
/// battle. Before the run: its start. During it: the three enemies of the next level, the third the
/// strongest and worth three times the stars, and the attribute upgrade when one is offered (at the
/// start and after every fifth level). After the battle it lost (BloodWarWinScene pushes this screen
/// then, with that battle's result): the run's end and its reward. The ranking and the award rules
/// open from here.
/// </summary>
public class BloodWarBattleEnd : Scene
{
    private Text m_txtTeamSize;
    private Text m_txtLevel;
    private Text m_txtScore;
    private Text m_txtTodayRank;
    private Text m_txtBuffs;
    private Text m_txtRunEnd;
    private GameObject m_panStart;
    private GameObject m_panEnemies;
    private GameObject m_panAttribute;
    private GameObject m_panEnd;
    private GameObject m_btnReward;

    // The server's state of the run: PlayerBloodWarState's and the run's score, buffs (attack,
    // defence, hp, energy in percent), upgrade (1: the first offered, 2: another), ended, rewarded.
    private JsonData m_state;

    public BloodWarBattleEnd()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_battle_end");

        m_txtTeamSize = FindChildObject("txt_team_size").GetComponent<Text>();
        m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
        m_txtScore = FindChildObject("txt_score").GetComponent<Text>();
        m_txtTodayRank = FindChildObject("txt_today_rank").GetComponent<Text>();
        m_txtBuffs = FindChildObject("txt_buffs").GetComponent<Text>();
        m_panStart = FindChildObject("pan_start");
        m_panEnemies = FindChildObject("pan_enemies");
        m_panAttribute = FindChildObject("pan_attribute");
        m_panEnd = FindChildObject("pan_end");
        m_txtRunEnd = FindChildObject(m_panEnd, "txt_run_end").GetComponent<Text>();
        m_btnReward = FindChildObject(m_panEnd, "btn_reward");

        AddButtonAction(m_panStart, "btn_start", () =>
        {
            HttpClient.StartBloodWar(OnStateAnswer);
        });
        for (int i = 0; i < 3; i++)
        {
            // The copy is needed because a for loop shares one variable across iterations; without
            // it, every button would read i after the loop ends and fight enemy 3.
            int enemyIndex = i;
            FindChildObject(m_panEnemies, "txt_enemy" + (i + 1)).GetComponent<Text>().text = string.Format(TextData.Instance["bloodwar_enemy_stars"], i + 1);
            AddButtonAction(m_panEnemies, "btn_enemy" + (i + 1), () => { OnFight(enemyIndex); });
        }
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            AddButtonAction(m_panAttribute, "btn_attribute" + (i + 1), () =>
            {
                // upgrade is read from the latest m_state at click time, so the same buttons ask
                // for either the first upgrade or a later one.
                if ((int)m_state["upgrade"] == 1)
                    HttpClient.GetBloodWarFirstAttributeUpgrade(index, OnStateAnswer);
                else
                    HttpClient.GetBloodWarAttributeUpgrade(index, OnStateAnswer);
            });
        }
        AddButtonAction(m_panEnd, "btn_reward", () =>
        {
            HttpClient.GetBloodWarReward((JsonData jsonData) =>
            {
                // The state is refreshed before the prompt, so the panels follow the answer's
                // rewarded flag while the cash message shows.
                OnStateAnswer(jsonData);
                UIUtils.ShowPromptMessage(this, string.Format(TextData.Instance["bloodwar_reward_cash"], (int)jsonData["cash"]));
            });
        });
        AddButtonAction("btn_ranking", () =>
        {
            HttpClient.GetBloodWarRanking((JsonData jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                var data = new Dictionary<string, object>();
                data["rankingData"] = jsonData;
                // The whole ranking answer goes to the ranking scene under rankingData, after the
                // player data is updated from it.
                SceneManager.Instance.ChangeToScene("BloodWarRankingScene", null, data);
            });
        });
        AddButtonAction("btn_award_rule", () =>
        {
            SceneManager.Instance.ChangeToScene("BloodWarAwardRuleScene");
        });
        AddButtonAction("btn_back", () =>
        {
            SceneManager.Instance.GoBack();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("BloodwarBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // The panels keep whatever they showed until this answer arrives; OnStateAnswer then sets
        // all of them.
        HttpClient.GetPlayerBloodWarState(OnStateAnswer);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    private void OnStateAnswer(JsonData jsonData)
    {
        GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
        m_state = jsonData["playerBloodWarState"];

        PlayerBloodWarState state = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
        // Panel rules. Type 0 shows only the start. A started run that has not ended shows the
        // enemies. Any upgrade value other than 0 shows the attribute panel, even after the run
        // ends. The reward button shows only for an ended run that has not been rewarded. Example:
        // Type 2, ended 1, rewarded 0 shows the end panel with its button and hides the enemies.
        bool isEnded = (int)m_state["ended"] != 0;
        m_panStart.SetActive(state.Type == 0);
        m_panEnemies.SetActive(state.Type != 0 && !isEnded);
        m_panAttribute.SetActive((int)m_state["upgrade"] != 0);
        m_panEnd.SetActive(isEnded);
        m_btnReward.SetActive(isEnded && (int)m_state["rewarded"] == 0);

        m_txtTeamSize.text = state.Type == 0 ? TextData.Instance["bloodwar_not_started"]
            : string.Format(TextData.Instance["bloodwar_team_size"], state.Type);
        m_txtLevel.text = string.Format(TextData.Instance["bloodwar_level"], state.BattleLevelCurrent);
        m_txtScore.text = string.Format(TextData.Instance["bloodwar_score"], (int)m_state["score"]);
        // A ranking of 0 shows the out-of-ranking text instead of a number.
        m_txtTodayRank.text = string.Format(TextData.Instance["today_rank"],
            state.RankingCurrent == 0 ? TextData.Instance["out_of_ranking"] : state.RankingCurrent.ToString());
        JsonData buffs = m_state["buffs"];
        m_txtBuffs.text = string.Format(TextData.Instance["bloodwar_buffs"], (int)buffs[0], (int)buffs[1], (int)buffs[2], (int)buffs[3]);
        m_txtRunEnd.text = string.Format(TextData.Instance["bloodwar_run_end"], state.BattleLevelCurrent);
    }

    /// <summary>
    /// The server fights the battle; it then plays between the player's lineup (the run's team size,
    /// with its buffs) and the enemy, and the win screen shows on this one.
    /// </summary>
    private void OnFight(int enemyIndex)
    {
        HttpClient.GetBloodWarBattleResult(enemyIndex, (JsonData jsonData) =>
        {
            // This state is not applied to the player data yet; the callback applies it after
            // playback.
            JsonData state = jsonData["playerBloodWarState"];
            int type = (int)state["type"];
            int level = (int)jsonData["battleCurrentLevel"];
            JsonData buffs = state["buffs"];

            BattleFighterGroup attackGroup = new BattleFighterGroup();
            attackGroup.Init(0);
            attackGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, type, (int)buffs[0], (int)buffs[1], (int)buffs[2], (int)buffs[3]);
            BattleFighterGroup enemyGroup = new BattleFighterGroup();
            enemyGroup.Init(1);
            // The enemy id is "1" to "3". The enemy level row is level - 1, clamped to the last
            // row: with 20 rows, level 1 uses row 0 and level 25 uses row 19.
            enemyGroup.SetFromBloodEnemyData(level, (enemyIndex + 1).ToString(), type, type,
                Mathf.Min(level - 1, BattleDataMgr.Instance.BloodWarEnemyLevelData.Count - 1));
            // Setting a side destroys the group that side held before.
            BattleManager.Instance.SetFighterGroup(0, attackGroup);
            BattleManager.Instance.SetFighterGroup(1, enemyGroup);

            // OnPlayEnd clears this callback before calling it. The callback rebuilds the stack
            // with ChallengeHomeScene below the scene BloodWarHelper picks for the new state, then
            // pushes the win scene over it.
            BattleManager.Instance.PlayEndCallback = () =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                var sceneData = new Dictionary<string, object>();
                sceneData["playerBloodWarState"] = playerBloodWarState;
                SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", BloodWarHelper.GetBloodWarSceneName(playerBloodWarState), null, sceneData);

                var winData = new Dictionary<string, object>();
                winData["result"] = jsonData["result"];
                winData["battleIndex"] = enemyIndex;
                winData["battleCurrentLevel"] = level;
                winData["scoreCurrent"] = (int)state["score"];
                SceneManager.Instance.PushScene("BloodWarWinScene", null, winData);
            };

            JsonData result = jsonData["result"];
            // A server result of 0 is a loss, so the win side becomes 1; any other value makes my
            // side the winner. It must be set before EnterBattle, because ClearBattle resets it
            // after playback.
            BattleManager.Instance.SetServerComputeResult((int)result["result"] == 0 ? 1 : 0, (int)result["battleDamage"]);
            BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.BloodWar);
            // The result value also gives the stars. They are set after EnterBattle, which works
            // because the fight is computed a frame later and the stars are read only when the
            // result shows.
            BattleManager.Instance.Star = (int)result["result"];
        });
    }
}
