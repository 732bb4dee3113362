/*
 * Shows the world boss before its hours, or before the player's first attack. The screen lists its
 * name, hp, hours and state from the PreWorldBossInfo answer passed in on entry. The answer is
 * kept in a field, so re-entering without it redraws from the last one. The attack button hands
 * over to WorldBossCampaignScene.Attack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;
using Britero.Core;

/// <summary>
/// The world boss before its hours, and during them until the player's first attack
/// (UIUtils.EnterWorldBoss): the boss, its hp, its hours and whether it is here. The attack opens
/// when the hours begin.
/// </summary>
public class WorldBossHomeScene : Scene
{
    private Text m_txtBossName;
    private Text m_txtBossHp;
    private Text m_txtTime;
    private Text m_txtState;

    // PreWorldBossInfo's answer: beginTime, endTime, bossHp, bossMaxHp.
    private JsonData m_preWorldBossData;

    public WorldBossHomeScene()
    {
        CacheGroupName = "worldBoss";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/WorldBoss/world_boss_home");

        m_txtBossName = FindChildObject("txt_boss_name").GetComponent<Text>();
        m_txtBossHp = FindChildObject("txt_boss_hp").GetComponent<Text>();
        m_txtTime = FindChildObject("txt_time").GetComponent<Text>();
        m_txtState = FindChildObject("txt_state").GetComponent<Text>();

        AddButtonAction("btn_attack", () => { WorldBossCampaignScene.Attack(this); });
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("WorldBossBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Without the key the previous answer is reused, so the first Enter must bring it.
        if (data != null && data.ContainsKey("preWorldBossData"))
        {
            m_preWorldBossData = (JsonData)data["preWorldBossData"];
        }

        long beginTime = (long)m_preWorldBossData["beginTime"];
        long bossHp = (long)m_preWorldBossData["bossHp"];
        m_txtBossName.text = TextData.Instance["world_boss_name"];
        m_txtBossHp.text = string.Format("{0} / {1}", bossHp, (long)m_preWorldBossData["bossMaxHp"]);
        // Begin and end times shown as local hours and minutes, for example "12:00" and "14:00".
        m_txtTime.text = string.Format(TextData.Instance["world_boss_time"],
            Watch.LongToDateTime(beginTime).ToString("HH:mm"), Watch.LongToDateTime((long)m_preWorldBossData["endTime"]).ToString("HH:mm"));
        // Before beginTime, the state shows a countdown to it.
        if (Watch.Instance.TimeStamp < beginTime)
        {
            m_txtState.text = string.Format(TextData.Instance["world_boss_comes_in"], Watch.Instance.GetFormattedTime(Watch.Instance.GetRemainingTime(beginTime)));
        }
        else
        {
            // From beginTime on, an hp of 0 shows the killed text; any other hp shows that the
            // boss is here.
            m_txtState.text = TextData.Instance[bossHp == 0 ? "world_boss_killed" : "world_boss_is_here"];
        }
    }

    public override void Exit()
    {
        // Ends through the "out" animation's event, as the campaign screen does.
        act.SetTrigger("out");
    }
}
