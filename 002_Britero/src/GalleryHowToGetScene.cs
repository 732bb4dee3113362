/*
 * Enter finds, for each "chapterId,levelId" entry, the chapter's and level's positions in
 * DataMgr's tables with IndexOfId. It shows them one-based in a cell and wires the cell's go
 * button to OnGo. OnGo checks the level against the player's furthest level key and either prompts
 * or goes through the home screen into CampaignBaseScene with both indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// Pop-up listing where a gallery entry comes from: the campaign levels of "dropList" (entries
/// "chapterId,levelId", UIUtils.GetDropList). A level the player has reached opens in the
/// campaign.
/// </summary>
public class GalleryHowToGetScene : Scene
{
	GameObject m_content;

	public GalleryHowToGetScene()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/gallery_how_to_get");
		m_content = FindChildObject("scroll_view").GetComponent<ScrollRect>().content.gameObject;

		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.PopScene();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		RemoveAllChildren(m_content);
		// The data must hold "dropList". Its cells replace those of an earlier entry.
		List<string> dropList = (List<string>)data["dropList"];
		foreach (string drop in dropList)
		{
			string[] ids = drop.Split(',');
			string levelId = ids[1];
			int chapterIndex = IndexOfId(DataMgr.Instance.ChapterData, ids[0]);
			// LevelData is keyed by chapter id, and that chapter's rows are searched for the level
			// id.
			int levelIndex = IndexOfId(DataMgr.Instance.LevelData[ids[0]], levelId);

			GameObject cell = InstantiatePrefab(m_content, "UI/Fighter/how_to_get_cell");
			FindChildObject(cell, "txt_level_name").GetComponent<Text>().text =
				string.Format(TextData.Instance["how_to_get_level"], chapterIndex + 1, levelIndex + 1);
			// levelId and both indexes are declared inside the loop body, so each button keeps its
			// own values.
			AddButtonAction(cell, "btn_go", () => OnGo(levelId, chapterIndex, levelIndex));
		}
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	/// <summary>
	/// This is a linear search of a JSON array for the row whose "id" equals id. It returns -1 when
	/// no row matches or the array is empty.
	/// </summary>
	static int IndexOfId(JsonData rows, string id)
	{
		for (int i = 0; i < rows.Count; ++i)
		{
			if ((string)rows[i]["id"] == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Levels are reached in key order, as CampaignBaseScene compares them.
	/// </summary>
	void OnGo(string levelId, int chapterIndex, int levelIndex)
	{
		// This is a string comparison: a levelId that sorts after lastLevelDataKey has not been
		// reached yet.
		if (levelId.CompareTo(GameData.Instance.CurrentPlayerData.mPlayerInfo.lastLevelDataKey) > 0)
		{
			UIUtils.ShowPrompt(this, "level_unlocked");
			return;
		}
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["chapterIndex"] = chapterIndex;
		data["levelIndex"] = levelIndex;
		// Returns to HomeScene and opens CampaignBaseScene from there, passing the zero-based
		// indexes.
		SceneManager.Instance.BackToAndChangeToScene("HomeScene", "CampaignBaseScene", null, data);
	}
}
