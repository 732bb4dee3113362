/*
 * Lists each chapter in the player's chapter data as a stacked cell and shows the PVE ranking.
 * Create builds the prefab and caches the two panels and the player's rank texts. Each Enter
 * rebuilds the chapter cells from scratch and draws the ranking from stored player data. If the
 * stored next refresh time has passed, Enter also asks the server, merges the reply into the
 * player data and redraws the ranking.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;

/// <summary>
/// The campaign's first screen (from the home screen): the chapters the player has opened, each
/// with its stars, opening CampaignBaseScene on that chapter; and the campaign ranking (the
/// player's rank and score and the top players), asked of the server again once its refresh time
/// has come.
/// </summary>
public class CampaignChooseChapterScene : Scene
{
	private GameObject m_panChapters;
	private GameObject m_panRanking;
	private Text m_txtMyRank;
	private Text m_txtMyScore;

	public CampaignChooseChapterScene()
	{
		CacheGroupName = "campaign";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_choose_chapter");
		m_panChapters = FindChildObject("pan_chapters");
		m_panRanking = FindChildObject("pan_ranking");
		m_txtMyRank = FindChildObject("txt_my_rank").GetComponent<Text>();
		m_txtMyScore = FindChildObject("txt_my_score").GetComponent<Text>();
		AddButtonAction("btn_back", () => {
			SceneManager.Instance.GoBack();
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// This clears the old cells first because Enter runs on every visit and would otherwise
		// add a second set of chapter cells.
		RemoveAllChildren(m_panChapters);
		List<ChapterData> chapterDatas = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas;
		for (int i = 0; i < chapterDatas.Count; i++)
		{
			ChapterData chapterData = chapterDatas[i];
			GameObject cell = InstantiatePrefab(m_panChapters, "UI/Campaign/campaign_chapter_cell");
			cell.name = "chapter_" + chapterData.ChapterKey;
			// Cells stack downward by their own height, so with 120-unit cells the cell at index 2
			// sits at y = -240.
			cell.transform.localPosition = new Vector3(0f, -i * ((RectTransform)cell.transform).rect.height, 0f);
			FindChildObject(cell, "txt_chapter_name").GetComponent<Text>().text = BattleDataMgr.Instance.GetChapterName(chapterData.ChapterKey);
			FindChildObject(cell, "txt_star_count").GetComponent<Text>().text = chapterData.CurrentChapterStarCount + "/" + chapterData.ChapterStarCountMax;
			// The loop index is copied into a local so that each button's lambda captures its own
			// chapter index rather than the shared loop variable.
			int chapterIndex = i;
			AddButtonAction(cell, "btn_chapter", () => {
				Dictionary<string, object> dicData = new Dictionary<string, object>();
				dicData["chapterIndex"] = chapterIndex;
				SceneManager.Instance.ChangeToScene("CampaignBaseScene", null, dicData);
			});
		}

		RefreshRanking();
		// The ranking is drawn at once from stored data and is fetched again only when the refresh
		// time has passed; the callback then redraws it from the merged data.
		if (Watch.Instance.Now >= GameData.Instance.CurrentPlayerData.mPlayerPveRanking.NextRefreshTime)
		{
			HttpClient.GetPveRanking((jsonData) => {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				RefreshRanking();
			});
		}
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	private void RefreshRanking()
	{
		PlayerPveRanking myRanking = GameData.Instance.CurrentPlayerData.mPlayerPveRanking;
		// A rank of 0 counts as unranked and shows the pve_not_ranked text instead of a number.
		m_txtMyRank.text = myRanking.Ranking == 0 ? TextData.Instance["pve_not_ranked"] : myRanking.Ranking.ToString();
		m_txtMyScore.text = myRanking.Score.ToString();

		RemoveAllChildren(m_panRanking);
		List<PveRanking> rankingList = GameData.Instance.CurrentPlayerData.mPveRankingList.RankingList;
		for (int i = 0; i < rankingList.Count; i++)
		{
			PveRanking ranking = rankingList[i];
			GameObject cell = InstantiatePrefab(m_panRanking, "UI/Campaign/campaign_ranking_cell");
			cell.name = "ranking_" + (i + 1);
			cell.transform.localPosition = new Vector3(0f, -i * ((RectTransform)cell.transform).rect.height, 0f);
			FindChildObject(cell, "txt_rank").GetComponent<Text>().text = (i + 1).ToString();
			FindChildObject(cell, "txt_name").GetComponent<Text>().text = ranking.Name;
			FindChildObject(cell, "txt_level").GetComponent<Text>().text = TextData.Instance["level_sign"] + ranking.Level;
			FindChildObject(cell, "txt_score").GetComponent<Text>().text = ranking.Score.ToString();
			// Icons are set only for as many fighter keys as the entry has, from img_fighter1
			// upward; any later icon slots are not touched here.
			for (int j = 0; j < ranking.FighterKeys.Count; j++)
			{
				FindChildObject(cell, "img_fighter" + (j + 1)).GetComponent<Image>().sprite = UIUtils.GetFighterIconSprite(ranking.FighterKeys[j]);
			}
		}
	}
}
