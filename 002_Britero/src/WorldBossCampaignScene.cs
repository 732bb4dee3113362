/*
 * Shows the world boss fight during its hours and runs the attack that both world boss screens
 * use. On each entry it adds the shared background and top bar, asks the server for fresh boss
 * info, merges the answer into the player data and fills the four labels. Attack asks the server
 * to attack, plays the fight the server has already settled, and then applies the answer. After
 * that it swaps the current world boss screen for this one and pushes the award screen on top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;
using Britero.Core;

/// <summary>
/// The world boss during its hours once the player has attacked it (UIUtils.EnterWorldBoss): the
/// player's damage and attacks this time, the boss's hp and the time left; the player attacks
/// again from here.
/// </summary>
public class WorldBossCampaignScene : Scene
{
    private Text m_txtMyDamage;
    private Text m_txtTimes;
    private Text m_txtBossHp;
    private Text m_txtTimeLeft;

    public WorldBossCampaignScene()
    {
        CacheGroupName = "worldBoss";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/WorldBoss/world_boss_campaign");

        m_txtMyDamage = FindChildObject("txt_my_damage").GetComponent<Text>();
        m_txtTimes = FindChildObject("txt_times").GetComponent<Text>();
        m_txtBossHp = FindChildObject("txt_boss_hp").GetComponent<Text>();
        m_txtTimeLeft = FindChildObject("txt_time_left").GetComponent<Text>();

        AddButtonAction("btn_attack", () => { Attack(this); });
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("WorldBossBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        HttpClient.RefreshWorldBossInfo((JsonData jsonData) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            PlayerWorldBoss playerWorldBoss = GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
            m_txtMyDamage.text = playerWorldBoss.Damage.ToString();
            m_txtTimes.text = playerWorldBoss.Times.ToString();
            // Current and maximum hp from the answer, for example "1500 / 10000".
            m_txtBossHp.text = string.Format("{0} / {1}", (long)jsonData["bossHp"], (long)jsonData["bossMaxHp"]);
            // The time left until the answer's endTime, formatted by Watch.
            m_txtTimeLeft.text = Watch.Instance.GetFormattedTime(Watch.Instance.GetRemainingTime((long)jsonData["endTime"]));
        });
    }

    public override void Exit()
    {
        // Only starts the "out" animation; the exit finishes when that clip's event reaches
        // Scene.DidOut.
        act.SetTrigger("out");
    }

    /// <summary>
    /// The server deals the attack; the fight then plays against the boss, and this screen shows
    /// with the award for it. Outside the boss's hours, or once it is down, the server refuses.
    /// </summary>
    public static void Attack(Scene scene)
    {
        // Both this scene's button and WorldBossHomeScene's call this. The scene is used only for
        // the error prompt.
        HttpClient.AtkWorldBoss(0, (JsonData jsonData) =>
        {
            BattleFighterGroup attackGroup = new BattleFighterGroup();
            attackGroup.Init(0);
            attackGroup.SetFromPlayerData(GameData.Instance.MyPlayerData);
            BattleFighterGroup bossGroup = new BattleFighterGroup();
            bossGroup.Init(1);
            bossGroup.SetFromWorldBossData();
            BattleManager.Instance.SetFighterGroup(0, attackGroup);
            BattleManager.Instance.SetFighterGroup(1, bossGroup);

            // The server's answer is merged into the player data only here, after the fight has
            // played, not when the answer arrives.
            BattleManager.Instance.PlayEndCallback = () =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                // Goes back to ChallengeHomeScene and opens this scene, so a first attack made
                // from WorldBossHomeScene ends here.
                SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", "WorldBossCampaignScene");

                var awardData = new Dictionary<string, object>();
                // Read after UpdateAll, so it is the damage total that includes this attack.
                awardData["damage"] = GameData.Instance.CurrentPlayerData.mPlayerWorldBoss.Damage;
                awardData["pvpAdded"] = (int)jsonData["pvpAdded"];
                SceneManager.Instance.PushScene("WorldBossAwardScene", null, awardData);
            };

            JsonData result = jsonData["result"];
            // A server result of 0 is passed as 1, and any other result as 0.
            BattleManager.Instance.SetServerComputeResult((int)result["result"] == 0 ? 1 : 0, (int)result["battleDamage"]);
            // The round limit comes from the first row of the world boss enemy data.
            BattleManager.Instance.SpecialLimitRound = (int)BattleDataMgr.Instance.WorldBossEnemyData[0]["limit_round"];
            BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.WorldBoss, true);
            BattleManager.Instance.Star = (int)result["result"];
        }, (int errorCode) =>
        {
            // Only this error shows a prompt; any other error code does nothing here.
            if (errorCode == (int)HttpError.ErrorInstanceNotOpen)
            {
                UIUtils.ShowPrompt(scene, "world_boss_not_open");
            }
        });
    }
}
