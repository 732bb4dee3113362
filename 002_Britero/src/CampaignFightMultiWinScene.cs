/*
 * Fills a scrolling list with one cell per entry in the result array passed to Enter. Each cell
 * shows that fight's exp, cash and drop cells, and the scroll content is then sized to fit them
 * all. The levelUp flag from the same data decides whether closing the popup pushes MessageUnlock
 * after the popup pops itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// The sweep's results over CampaignBaseScene: a row for each fight with the exp, cash and drops
/// it gave.
/// </summary>
public class CampaignFightMultiWinScene : Scene
{
	private ScrollRect m_scrollRect;
	private bool m_levelUp;

	public CampaignFightMultiWinScene()
	{
		CacheGroupName = "campaign";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Campaign/campaign_fight_multi_win");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		AddButtonAction("btn_continue", () => {
			SceneManager.Instance.PopScene();
			// The popup is popped first so that the unlock message is pushed in its place rather
			// than on top of it.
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
		JsonData results = (JsonData)data["result"];
		m_levelUp = (bool)data["levelUp"];
		GameObject content = m_scrollRect.content.gameObject;
		RemoveAllChildren(content);
		// This running total of row heights places each row below the one before it and ends as
		// the content height, so two rows of 100 give 200.
		float contentHeight = 0f;
		for (int i = 0; i < results.Count; i++)
		{
			JsonData result = results[i];
			GameObject cell = InstantiatePrefab(content, "UI/Campaign/campaign_fight_multi_win_cell");
			cell.name = "fight_" + (i + 1);
			cell.transform.localPosition = new Vector3(0f, -contentHeight, 0f);
			contentHeight += ((RectTransform)cell.transform).rect.height;
			// Fight numbers are one-based and are passed into the campaign_fight_index format.
			FindChildObject(cell, "txt_fight_index").GetComponent<Text>().text = String.Format(TextData.Instance["campaign_fight_index"], i + 1);
			FindChildObject(cell, "txt_player_exp").GetComponent<Text>().text = ((int)result["playerExp"]).ToString();
			FindChildObject(cell, "txt_cash").GetComponent<Text>().text = ((int)result["cash"]).ToString();
			GameObject panDrops = FindChildObject(cell, "pan_drops");
			JsonData drops = result["lstDropResult"];
			for (int j = 0; j < drops.Count; j++)
			{
				UIUtils.CreateCellByType(this, panDrops, (string)drops[j]["key"], (int)drops[j]["value"]);
			}
		}
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
