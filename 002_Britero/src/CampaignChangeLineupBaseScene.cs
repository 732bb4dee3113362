using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// The lineup before a campaign level's first fight (CampaignBaseScene opens it with the level and
/// its fight): the lineup slots, whose fighters are dragged to swap slots (LineupFighterSwapPan),
/// and the fight button, which starts the fight through the callback.
/// </summary>
public class CampaignChangeLineupBaseScene : Scene
{
	private Text m_txtLevelName;
	private LineupFighterSwapPan m_lineupFighterSwapPan;
	private UnityAction m_fightCallback;

	public CampaignChangeLineupBaseScene()
	{
		CacheGroupName = "campaign";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_change_lineup_base");
		m_txtLevelName = FindChildObject("txt_level_name").GetComponent<Text>();
		m_lineupFighterSwapPan = new LineupFighterSwapPan();
		m_lineupFighterSwapPan.Create(this, FindChildObject("pan_content"));
		AddButtonAction("btn_back", () => {
			SceneManager.Instance.GoBack();
		});
		AddButtonAction("btn_fight", () => {
			m_fightCallback();
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
		m_fightCallback = (UnityAction)data["callback"];
		string levelKey = (string)((JsonData)data["levelJsonData"])["id"];
		m_txtLevelName.text = String.Format("{0}-{1}", BattleDataMgr.GetChapterIndex(levelKey), BattleDataMgr.GetLevelIndex(levelKey));
		m_lineupFighterSwapPan.RefreshData();
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
