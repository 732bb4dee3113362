/*
 * Builds and refreshes an activity page for a time-limited fighter draw. TimeLimitFighterCellPan
 * is one carousel cell that shows a fighter's name in its rating colour and up to six stars.
 * TimeLimitFighterPan finds its widgets in Create. RefreshData then fills the activity times, the
 * looping fighter carousel, the reward list, the search panel, and rank and score, drawing rank
 * and score again after a server refresh. Carousel page changes swap the 3D fighter on show and
 * the fighter used by the info button, while OnSearch checks the free-draw cooldown or the coin
 * balance, sends the draw and pushes the result scene.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

public class TimeLimitFighterCellPan
{
	private Text m_txtFighterName;
	private List<Image> m_imgStarList;
	
	public TimeLimitFighterCellPan ()
	{
	}
	
	public GameObject ObjectInstance { get; set; }
	
	/// <summary>
	/// Caches the six star images in order, so list index i is star i+1; RefreshData depends on
	/// that order.
	/// </summary>
	public GameObject Create (Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/TimeLimitFighter/time_limit_fighter_cell", true);
		m_txtFighterName = Scene.FindChildObject (ObjectInstance, "txt_fighter_name").GetComponent<Text> ();
		m_imgStarList = new List<Image> ();
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_1").GetComponent<Image> ());
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_2").GetComponent<Image> ());
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_3").GetComponent<Image> ());
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_4").GetComponent<Image> ());
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_5").GetComponent<Image> ());
		m_imgStarList.Add (Scene.FindChildObject (ObjectInstance, "img_star_6").GetComponent<Image> ());
		return ObjectInstance;
	}
	
	public void RefreshData (string fighterTypeKey)
	{
		// A dummy fighter is built from the type key only to read its static rating and name.
		Fighter fighter = Fighter.MakeDummyFighter (fighterTypeKey);
		int rating = (int)fighter.StaticData ["rating"];
		
		m_txtFighterName.text = fighter.GetName ();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		
		// Stars below the rating are shown: rating 4 shows indices 0-3 and hides 4 and 5, and a
		// rating of 6 or more shows all six.
		for (int i = 0; i < m_imgStarList.Count; i++) {
			m_imgStarList [i].gameObject.SetActive (i < rating);
		}

	}
}

/// <summary>
///     周年活动设备抽取机甲
/// </summary>
public class TimeLimitFighterPan : IGameActivityPage
{
	private Button m_btnArrow1;
	private Button m_btnArrow2;
	private PageScrollRect m_scrollRectFighter;

	private Text m_txtActivityTimeStart;
	private Text m_txtActivityTimeEnd;

	private Button m_btnHelp;
	private Text m_txtNowRank;
	private Text m_txtNowScore;

	private ScrollRect m_scrollRectAward;
	
	private GameObject m_panLeftIconTop;
	private GameObject m_panLeftIconDown;
	
	private ScrollRect m_scrollRectRank;

	
	private GameObject m_panRightIconDown;
	private GameObject m_panRightIconTop;
	
	private GameObject m_panSearchCondition;
	
	private Text m_txtGold1;
	private Text m_txtGold2;
	
	private Button m_btnFighterInfo;
	
	private Scene m_scene;
	/// <summary>
	/// Fighter on the current carousel page, set by RefreshScrollRectFighterModle and handed to the
	/// FighterInfo scene by the info button.
	/// </summary>
	private Fighter m_currentFighter;

    public TimeLimitFighterPan()
    {
		
	}

    public GameObject RootObj { get; private set; }

	/// <summary>
	/// Only looks up child widgets under rootObj; nothing is filled until RefreshData runs
	/// afterwards.
	/// </summary>
	public void Create (GameObject rootObj, Scene scene)
    {
        RootObj = rootObj;
		
		m_scene = scene;
		
		m_btnArrow1 = Scene.FindChildObject (rootObj, "btn_arrow_1").GetComponent<Button> ();
		m_btnArrow2 = Scene.FindChildObject (rootObj, "btn_arrow_2").GetComponent<Button> ();
		
		m_scrollRectFighter = Scene.FindChildObject (rootObj, "scroll_rect_fighter").GetComponent<PageScrollRect> ();
	    m_txtActivityTimeStart = Scene.FindChildObject (rootObj, "txt_activity_time_start").GetComponent<Text>();
		m_txtActivityTimeEnd = Scene.FindChildObject (rootObj, "txt_activity_time_end").GetComponent<Text>();

        // 活动规则
		m_btnHelp = Scene.FindChildObject(rootObj, "btn_help").GetComponent<Button>();
		m_txtNowRank = Scene.FindChildObject(rootObj, "txt_now_rank").GetComponent<Text>();
		m_txtNowScore = Scene.FindChildObject(rootObj, "txt_now_score").GetComponent<Text>();

		m_scrollRectAward = Scene.FindChildObject(rootObj, "scroll_rect_award").GetComponent<ScrollRect> ();
		
		m_panLeftIconTop = Scene.FindChildObject (rootObj, "pan_left_icon_top");
		m_panLeftIconDown = Scene.FindChildObject (rootObj, "pan_left_icon_down");
	

		m_scrollRectRank = Scene.FindChildObject(rootObj, "scroll_rect_rank").GetComponent<ScrollRect> ();
		
		m_panRightIconDown = Scene.FindChildObject (rootObj, "pan_right_icon_down");
		m_panRightIconTop = Scene.FindChildObject (rootObj, "pan_right_icon_top");
		
		m_panSearchCondition = Scene.FindChildObject (rootObj, "pan_search_condition");
		m_txtGold1 = Scene.FindChildObject (rootObj, "txt_gold1").GetComponent<Text>();
		m_txtGold2 = Scene.FindChildObject (rootObj, "txt_gold2").GetComponent<Text>();
		
		m_btnFighterInfo = Scene.FindChildObject(rootObj, "btn_fighter_info").GetComponent<Button>();
	}
    
    public void RefreshData()
    {
		// 显示开放时间
		ActOverviewData ad = GameData.Instance.CurrentPlayerData.mActOverviewDataList.GetActOverviewDataByType (DataMgr.ActivityType.TimeLimitFighter);
		// The time labels keep their previous text when no overview entry exists for this activity
		// type.
		if (ad != null) {
			DateTime startTime = ad.StartTime;
			DateTime endTime = ad.EndTime;
			m_txtActivityTimeStart.text = string.Format (TextData.Instance ["activity_start_time"], startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute) + TextData.Instance ["activity_end_time"];
			m_txtActivityTimeEnd.text = string.Format (TextData.Instance ["activity_start_time"], endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
		}
		
		RefreshScrollRectFighter ();
		RefreshScrollRectAward ();
		RefreshPanSearchCondition ();
		
        // 规则
		Scene.AddButtonAction (m_btnHelp, delegate {
			UIUtils.ShowHelp("help_limited_fighters");
		}, true);
		
		
		Scene.AddButtonAction (m_btnFighterInfo, delegate {
			Dictionary<string, object> data = new Dictionary<string, object>();
			// m_currentFighter is read when the button is pressed, not when it is bound, so it
			// follows the current carousel page.
			data["fighter"] = m_currentFighter;
			data["op"] = GameOpType.Op_ShowDetail_Only;
			SceneManager.Instance.PushScene("FighterInfo", null, data);
		}, true);
		
		// Rank and score are drawn first from cached player data, then again once
		// RefreshLimitFighterInfo's data has been merged through UpdateAll.
		UnityAction action = delegate {
			RefreshPlayerLimitInfo();
	        RefreshScrollRectRank();
		};
		action();
		
		// 刷新排行榜
		HttpClient.RefreshLimitFighterInfo (delegate(JsonData data) {
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			action();
		}, null);
    }
	
	public void RefreshPlayerLimitInfo ()
	{
		// 积分及排行
		LimitFighterRankInfo lfRankInfo = GameData.Instance.CurrentPlayerData.mLimitFighterRankInfo;
		// A rank of -1 shows the out-of-ranking text instead of a number.
		if (lfRankInfo.PlayerRank == -1) {
			m_txtNowRank.text = TextData.Instance ["limit_time_ranking_out_of_range"];
		} else {
			m_txtNowRank.text = lfRankInfo.PlayerRank.ToString ();
		}
		
		PlayerLimitFighter plf = GameData.Instance.CurrentPlayerData.mPlayerLimitFighter;
		m_txtNowScore.text = plf.Score.ToString();
	}

    
	public void RefreshScrollRectFighter ()
	{
		ActLimitTimeFighter actLimitFighter = GameData.Instance.CurrentPlayerData.mActLimitTimeFighter;

		// AwardFighters is split on commas into fighter type keys; an empty string splits into one
		// empty key.
		string[] fighters = actLimitFighter.AwardFighters.Split (new char[] { ',' });
		
		// 清除其他Pan
		Scene.RemoveAllChildren (m_scrollRectFighter.content.gameObject);
		
		// 拖到最右边
		m_scrollRectFighter.horizontalNormalizedPosition = 1.0f;
		m_scrollRectFighter.verticalNormalizedPosition = 0.0f;
		
		float pageWidth = m_scrollRectFighter.transform.GetComponent<RectTransform> ().rect.width;
		// Content is one page per fighter plus two extra pages for the wrap-around copies, and
		// never narrower than the viewport; e.g. 3 fighters on 400-wide pages give 2000.
		float width = pageWidth * (fighters.Length + 2);
		float width2 = m_scrollRectFighter.transform.GetComponent<RectTransform> ().rect.width;
		width = width > width2 ? width : width2;
		m_scrollRectFighter.content.sizeDelta = new Vector2 (width, m_scrollRectFighter.content.sizeDelta.y);
		
		// 生成Pan
		for (int i = 0; i < fighters.Length + 2; i++) {
			TimeLimitFighterCellPan cell = new TimeLimitFighterCellPan ();
			GameObject pan = cell.Create (m_scene, m_scrollRectFighter.content.gameObject);
			
			// With n = 3, cells 0..4 show fighters 2, 0, 1, 2, 0, so the last fighter is copied
			// before the first and the first after the last.
			cell.RefreshData (fighters [(fighters.Length - 1 + i) % fighters.Length]);
			
			// 插入顺序：fighters.Length - 1, 0 .., fighters.Length - 1, 0
			float panWidth = pan.transform.GetComponent<RectTransform> ().rect.width;
			// Each cell is centred in its page; with 400-wide pages cell 1 sits at x = 600.
			pan.transform.localPosition = new Vector3 (pageWidth * i + pageWidth / 2, 0, 0);
		}
		
		// Scroll range is n+1 pages, so 1/(n+1) scrolls exactly one page to cell 1, the first real
		// fighter; with n = 3 that is 0.25, which matches the initial call with index 0 below.
		m_scrollRectFighter.horizontalNormalizedPosition = 1.0f / (fighters.Length + 1);
		
		m_scrollRectFighter.Loop = true;
		// The page-end callback's index is used directly as a position in the fighter list.
		m_scrollRectFighter.mPageEndCallBack = RefreshScrollRectFighterModle;

		RefreshScrollRectFighterModle (0);
		
		Scene.AddButtonAction (m_btnArrow1, delegate {
			m_scrollRectFighter.AddOnePage (true);
		}, true);
		Scene.AddButtonAction (m_btnArrow2, delegate {
			m_scrollRectFighter.AddOnePage (false);
		}, true);
	}
	
	/// <summary>
	/// Splits AwardFighters again on each call, and index must be within the list. If a cinematic
	/// is already playing, only its fighter is replaced; otherwise the show animation starts with
	/// this fighter.
	/// </summary>
	public void RefreshScrollRectFighterModle (int index)
	{
		ActLimitTimeFighter actLimitFighter = GameData.Instance.CurrentPlayerData.mActLimitTimeFighter;

		string[] fighters = actLimitFighter.AwardFighters.Split (new char[] { ',' });
		
		if (CinematicPlayer.Instance.IsPlaying ()) {
			CinematicPlayer.Instance.ReplaceFighter (m_scene, fighters [index]);
		} else {
			CinematicPlayer.Instance.Play (m_scene, "3d/missile_actions/manushow_2/menushow_2", fighters [index]);
		}
		
		// 刷新数据Fighter
		m_currentFighter = Fighter.MakeDummyFighter(fighters [index]);
	}
	
	public void RefreshScrollRectAward ()
	{
		// 奖励
		ActLimitTimeFighter actLimitFighter = GameData.Instance.CurrentPlayerData.mActLimitTimeFighter;

		List<string> awardLevels = actLimitFighter.AwardLevels;
		List<string> awardItems = actLimitFighter.AwardItems;

		Scene.RemoveAllChildren (m_scrollRectAward.content.gameObject);
		
		m_scrollRectAward.horizontalNormalizedPosition = 0;
		m_scrollRectAward.verticalNormalizedPosition = 1.0f;
		
		float preTextHeight = 0.0f;
		float textHeight = 0.0f;
		float panHeight = 0.0f;
		float curposY = 0.0f;
		// awardItems is read in step with awardLevels, so it needs at least as many entries. Cells
		// stack down from y = 0, each taking its prefab height plus its text growth; e.g. a
		// 100-high cell whose text grew 20 puts the next cell at -120.
		for (int i = 0; i < awardLevels.Count; i++) {
			TimeLimitFighterRankAwardCellPan pan = new TimeLimitFighterRankAwardCellPan ();
			GameObject rootPan = pan.Create (m_scene, m_scrollRectAward.content.gameObject);
			
			preTextHeight = pan.GetAwardDescHeight ();
			pan.RefreshData (awardLevels [i], awardItems [i], 0);
			textHeight = pan.GetAwardDescHeight () - preTextHeight;
			panHeight = rootPan.transform.GetComponent<RectTransform> ().rect.height;
			rootPan.transform.localPosition = new Vector3 (0, curposY, 0);
			curposY -= panHeight + textHeight;
		}
		
		// A last cell is added after the ranked levels, with an empty level, the score reward item
		// and the AwardScore threshold.
		TimeLimitFighterRankAwardCellPan pan1 = new TimeLimitFighterRankAwardCellPan ();
		GameObject rootPan1 = pan1.Create (m_scene, m_scrollRectAward.content.gameObject);
		preTextHeight = pan1.GetAwardDescHeight ();
		pan1.RefreshData (string.Empty, actLimitFighter.AwardScoreItem, actLimitFighter.AwardScore);
		textHeight = pan1.GetAwardDescHeight () - preTextHeight;
		panHeight = rootPan1.transform.GetComponent<RectTransform> ().rect.height;
		rootPan1.transform.localPosition = new Vector3 (0, curposY, 0);
		curposY -= panHeight + textHeight;
		
		// curposY is the negative total height; the content height becomes its magnitude or the
		// viewport height, whichever is larger.
		float width = curposY;
		float width2 = m_scrollRectAward.transform.GetComponent<RectTransform> ().rect.height;
		width = -width > width2 ? -width : width2;
		m_scrollRectAward.content.sizeDelta = new Vector2 (m_scrollRectAward.content.sizeDelta.x, width);
		
		// listener
		UIUtils.SetScrollRrectListener (m_scrollRectAward, m_panLeftIconTop, m_panLeftIconDown, true);
	}
	
	public void RefreshScrollRectRank ()
	{
		// 排行榜
	   
		List<PlayerLimitFighterRank> playerList = GameData.Instance.CurrentPlayerData.mLimitFighterRankInfo.PlayerLimitFighterRankList;

		Scene.RemoveAllChildren (m_scrollRectRank.content.gameObject);
		
		m_scrollRectRank.horizontalNormalizedPosition = 0;
		m_scrollRectRank.verticalNormalizedPosition = 1.0f;
		
		float curposY = 0.0f;

		// Each row is given its list index i as its position and stacked downward by its prefab
		// height; the content height follows the same rule as the award list.
		for (int i = 0; i < playerList.Count; i++) {
			string name = playerList [i].Nickname;
			int score = playerList [i].Score;
			
			TimeLimitFighterRankCellPan pan = new TimeLimitFighterRankCellPan ();
			GameObject rootPan = pan.Create (m_scene, m_scrollRectRank.content.gameObject);
			pan.RefreshData (i, name, score);
			float panHeight = rootPan.transform.GetComponent<RectTransform> ().rect.height;
			rootPan.transform.localPosition = new Vector3 (0, curposY, 0);
			curposY -= panHeight;
		}
		float width = curposY;
		float width2 = m_scrollRectRank.transform.GetComponent<RectTransform> ().rect.height;
		width = -width > width2 ? -width : width2;        
		m_scrollRectRank.content.sizeDelta = new Vector2 (m_scrollRectRank.content.sizeDelta.x, width);
		
		UIUtils.SetScrollRrectListener (m_scrollRectRank, m_panRightIconTop, m_panRightIconDown, true);
	}
	
	public void RefreshPanSearchCondition()
	{
		// The panel is visible only while CheckOpenActivity reports this activity open.
		m_panSearchCondition.SetActive (UIUtils.CheckOpenActivity (DataMgr.ActivityType.TimeLimitFighter));
		
		JsonData data = DataMgr.Instance.StoreFighterData;
		// The first label shows the single-draw price OnSearch charges; the second shows ten times it.
		m_txtGold1.text = ((int)data[2]["gold"]).ToString();
		m_txtGold2.text = ((int)data[2]["gold"] * 10).ToString();
	}

    public void Enter()
    {
    }

    public void Exit()
    {
    }

    public void Show()
    {
		RootObj.SetActive(true);
    }

    public void Hide()
    {
		RootObj.SetActive(false);
    }

    public void OnSearch(int type)
    {
		// gold stays 0 for the free draw (type 0) and is sent as its cost.
		int gold = 0;
		// 第一次免费
		if (type == 0) {
			// The free draw is refused with a cooldown prompt when CheckFreeTimeLimitFighter
			// returns false.
			if (!UIUtils.CheckFreeTimeLimitFighter ()) {
				UIUtils.ShowPrompt (null, "time_limit_free_time_cooldown");
				return;
			}
		} else {
			JsonData brandStores = DataMgr.Instance.StoreFighterData;
			//价格		
			gold = (int)brandStores [2] ["gold"];
			// Type 1 pays the single price from store entry 2; any other non-zero type pays ten
			// times that, e.g. 300 becomes 3000.
			gold = type == 1 ? gold : (gold * 10);
			
			//序列化对话框中用到的参数
			if (gold > GameData.Instance.CurrentPlayerData.mPlayerInfo.coins) { //货币不足
				Dictionary<string, object> mData = new Dictionary<string, object> ();
				mData ["coinsNeeded"] = gold;
				// With too few coins, the needs-more-coins scene opens with the required amount
				// and no draw request is sent.
				SceneManager.Instance.PushScene ("BlackmarketNeedMoreCoinsScene", null, mData);
				return;
			}
		}
		
		HttpClient.DraftLimitFighter (type, gold, delegate(JsonData jsonData) {
			// On success, paid draws report a purchase with a count of 1 or 10 and the unit price.
			// Player data is then merged, the rank and score text is refreshed, and the draft
			// results are handed to the result scene.
			if (type != 0) {
				JsonData brandStores = DataMgr.Instance.StoreFighterData;
				TalkingGameManager.OnPurchase ("draftFighter", type == 1 ? 1 : 10, (int)brandStores [2] ["gold"]);
			}

			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			RefreshPlayerLimitInfo();
			
			Dictionary<string, object> mData = new Dictionary<string, object> ();
			mData ["draftResultList"] = jsonData ["lstDraftResult"];
			SceneManager.Instance.PushScene ("BlackmarketFighterResultScene", null, mData);
		}, null);
    }
}
