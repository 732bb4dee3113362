/*
 * Shows the new-server sign-in reward page: a banner for the fighter offered among the rewards,
 * and a scrolling list of the unclaimed daily rewards. Enter rebuilds the list through
 * FillAwardList and Exit unloads it. The DynamicList calls CreateAwardCell to build each
 * ActivityNewServerAwardCell at its stored position. Create must run first to bind the scroll
 * view, the banner images and the arrow indicators.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
 
public class ActivityNewServerAward : IGameActivityPage
{
	private Scene m_scene;
	private ScrollRect m_scrollRect;
	private DynamicList m_contentList = new DynamicList ();
	private Text m_txtNewServerAwardFighter;
	private Image m_imgFighterShadow;
	private Image m_imgFighter;

	#region Public properties
	public GameObject RootObj
	{
		get;
		private set;
	}
	#endregion

	#region IGameActivityPage implementation
	public void Create (GameObject rootObj, Scene scene)
	{
		RootObj = rootObj;
		m_scene = scene;
		m_scrollRect = Scene.FindChildObject (rootObj, "scroll_view").GetComponent<ScrollRect> ();

		m_txtNewServerAwardFighter = Scene.FindChildObject (rootObj, "txt_new_server_award_fighter").GetComponent<Text> ();
		m_imgFighterShadow = Scene.FindChildObject (rootObj, "img_fighter_shadow").GetComponent<Image> ();
		m_imgFighter = Scene.FindChildObject (rootObj, "img_fighter").GetComponent<Image> ();

		GameObject _pan_down_icon_top = Scene.FindChildObject (rootObj, "_pan_down_icon_top");
		GameObject _pan_down_icon_down = Scene.FindChildObject (rootObj, "_pan_down_icon_down");

		m_contentList.SetScrollRect (m_scrollRect);
		// Hides both arrows when the content fits inside the scroll view. Otherwise the top arrow
		// shows once scrolled away from the top (y below 0.999), and the bottom arrow shows while
		// y is above 0.001.
		m_contentList.ValueChangedFunc = (Vector2 data) => 
		{
			RectTransform rectContent = m_scrollRect.content;
			RectTransform rectViewport = m_scrollRect.transform as RectTransform;
			if (rectContent.rect.height <= rectViewport.rect.height)
			{
				_pan_down_icon_top.SetActive (false);
				_pan_down_icon_down.SetActive (false);
			}
			else
			{
				_pan_down_icon_top.SetActive (data.y < 0.999);
				_pan_down_icon_down.SetActive (data.y > 0.001);
			}
		};
	}

	public void RefreshData ()
	{
		FillAwardList ();
	}

	public void Enter ()
	{
		RefreshData ();
	}

	public void Exit ()
	{
		m_contentList.UnloadList ();
	}

	public void Show ()
	{
		RootObj.SetActive (true);
	}

	public void Hide ()
	{
		RootObj.SetActive (false);
	}
	#endregion

	#region Private methods

	private GameObject CreateAwardCell (GameObject parent, DynamicListCell cell)
	{
		// Called by the DynamicList for each cell it builds; the returned object is placed at the
		// coordinates computed in FillAwardList.
		ActUserRegisterBonusData bonus = cell.cellData as ActUserRegisterBonusData;

		float x = cell.x;
		float y = cell.y;
		ActivityNewServerAwardCell activityCell = new ActivityNewServerAwardCell ();
		GameObject rootObj = activityCell.Create (m_scene, parent);
		activityCell.Refresh (bonus);

		RectTransform rectTransform = rootObj.GetComponent<RectTransform> ();
		rectTransform.localPosition = new Vector3 (x, y, 0f);

		return rootObj;
	}

	private void FillAwardList ()
	{
		List<ActUserRegisterBonusData> dataArray = GameData.Instance.MyPlayerData.mPlayerActivity.userRegisterBonusDataList;
		string promptText = TextData.Instance ["newserver_award_fighter"];
		// The banner uses the first bonus id of the seventh entry as a fighter type id, so the
		// list needs at least seven entries or the index throws.
		string fighterId = dataArray [6].bonusIds [0];
		m_txtNewServerAwardFighter.text = string.Format (promptText, GameUtils.GetNameByTypeId (fighterId));
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite (fighterId);
		m_imgFighterShadow.sprite = UIUtils.GetFighterIconSprite (fighterId);

		m_contentList.UnloadList ();
		m_contentList.CreateCellUIFunc = CreateAwardCell;

		PlayerActivity dummyPlayerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
		// userRegisterAwardStatus is the number of entries skipped from the front; for example,
		// with 7 entries and status 2, entries 2 through 6 are listed.
		int status = dummyPlayerActivity.userRegisterAwardStatus;

		//content pos & size
		Rect rtContent = m_scrollRect.content.rect;
		float contentWidth = rtContent.width;
		float contentHeight = 0f;

		//cell pos & size
		Rect rtCell = ActivityNewServerAwardCell.GetCellRect ();
		float cellWidth = rtCell.width;
		float cellHeigth = rtCell.height;

		// Each row takes its height plus a 15-unit gap; rows are centred at x = 0 and stacked
		// downward from the top. A status equal to the list size gives zero rows and zero content
		// height.
		int totalCount = dataArray.Count - status;
		contentHeight = totalCount * (cellHeigth + 15f);

		float startX = (contentWidth - cellWidth) / 2;
		float startY = contentHeight - cellHeigth;

		for (int i = 0; i < totalCount; i++)
		{
			// The bonus object stored here is what CreateAwardCell casts back to
			// ActUserRegisterBonusData.
			m_contentList.AddCell (dataArray [status + i], 
			                       startX + cellWidth / 2 - contentWidth / 2,
			                       startY + cellHeigth / 2 - contentHeight, 
			                       cellWidth, 
			                       cellHeigth);

			startY -= cellHeigth;
			startY -= 15f;
		}

		//刷新奖励列表
		m_contentList.EndFillList (new Vector2 (m_scrollRect.content.sizeDelta.x, contentHeight));
	}
	#endregion Private methods
}
