/*
 * Shows one fight's result popup from the result JSON and the levelUp flag passed to Enter. Enter
 * reads the star count to pick the title and the stars, writes the exp and cash and rebuilds the
 * drop cells. It shows the level-up panel only when levelUp is set. The continue button pops the
 * popup and, after a level-up, pushes MessageUnlock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// A campaign fight's result over CampaignBaseScene: won or lost, the stars, the exp, cash and
/// drops it gave, and the player's new level when it raised it (what that level unlocks follows
/// on continuing).
/// </summary>
public class CampaignFightWinScene : Scene
{
	private Text m_txtTitle;
	private Text m_txtPlayerExp;
	private Text m_txtCash;
	private Text m_txtPlayerLevel;
	private GameObject m_panDrops;
	private GameObject m_panLevelUp;
	private bool m_levelUp;

	public CampaignFightWinScene()
	{
		CacheGroupName = "campaign";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Campaign/campaign_fight_win");
		m_txtTitle = FindChildObject("txt_title").GetComponent<Text>();
		m_txtPlayerExp = FindChildObject("txt_player_exp").GetComponent<Text>();
		m_txtCash = FindChildObject("txt_cash").GetComponent<Text>();
		m_txtPlayerLevel = FindChildObject("txt_player_level").GetComponent<Text>();
		m_panDrops = FindChildObject("pan_drops");
		m_panLevelUp = FindChildObject("pan_level_up");
		AddButtonAction("btn_continue", () => {
			SceneManager.Instance.PopScene();
			if (m_levelUp)
			{
				SceneManager.Instance.PushScene("MessageUnlock", null, null, true, false);
			}
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		JsonData result = (JsonData)data["result"];
		m_levelUp = (bool)data["levelUp"];
		// The result field is the star count. A value of 0 picks the failed title and hides all
		// stars, while 2 shows a win with the first two stars lit.
		int star = (int)result["result"];
		m_txtTitle.text = TextData.Instance[star > 0 ? "fight_win_title" : "battle_failed"];
		for (int i = 0; i < 3; i++)
		{
			FindChildObject("img_star_" + (i + 1)).SetActive(i < star);
		}
		m_txtPlayerExp.text = ((int)result["playerExp"]).ToString();
		m_txtCash.text = ((int)result["cash"]).ToString();
		// This clears the old cells on each Enter so that drops from an earlier result don't stay
		// beside the new ones.
		RemoveAllChildren(m_panDrops);
		JsonData drops = result["lstDropResult"];
		for (int i = 0; i < drops.Count; i++)
		{
			UIUtils.CreateCellByType(this, m_panDrops, (string)drops[i]["key"], (int)drops[i]["value"]);
		}
		m_panLevelUp.SetActive(m_levelUp);
		// The level text is filled even when its panel is hidden, and it reads the level currently
		// held in the player data.
		m_txtPlayerLevel.text = TextData.Instance["level_sign"] + GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
