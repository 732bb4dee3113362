/*
 * Shows the level-up reward page as a scrolling list that is rebuilt on each Enter and unloaded on
 * Exit. FillAwardList skips rewards already claimed and lays the rest out top to bottom in a
 * DynamicList. The list builds each cell through CreateAwardCell, which creates an
 * ActivityLevelUpAwardCell and places it. Create must run first, since it binds the scroll view
 * and the arrow toggling that reacts to scroll changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
 
public class ActivityLevelUpAward : IGameActivityPage
{
	private Scene m_scene;
	private ScrollRect m_scrollRect;
	private DynamicList m_contentList = new DynamicList ();
	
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
		
		GameObject _pan_down_icon_top = Scene.FindChildObject (rootObj, "_pan_down_icon_top");
		GameObject _pan_down_icon_down = Scene.FindChildObject (rootObj, "_pan_down_icon_down");
		
		m_contentList.SetScrollRect (m_scrollRect);
		// Normalized y is 1 at the top and 0 at the bottom. So the top arrow shows once the view
		// leaves the top, and the bottom arrow shows while more content lies below.
		m_contentList.ValueChangedFunc = (Vector2 data) => 
		{
			_pan_down_icon_top.SetActive (data.y < 0.999);
			_pan_down_icon_down.SetActive (data.y > 0.001);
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
		// Called by the DynamicList for each cell it builds; the cell data is the bonus object
		// added in FillAwardList.
		ActLevelUpBonusData bonus = cell.cellData as ActLevelUpBonusData;
		
		float x = cell.x;
		float y = cell.y;
		ActivityLevelUpAwardCell activityCell = new ActivityLevelUpAwardCell ();
		GameObject rootObj = activityCell.Create (m_scene, parent);
		activityCell.Refresh (bonus);
		
		RectTransform rectTransform = rootObj.GetComponent<RectTransform> ();
		rectTransform.localPosition = new Vector3 (x, y, 0f);
		
		return rootObj;
	}
	
	private void FillAwardList ()
	{
		m_contentList.UnloadList ();
		m_contentList.CreateCellUIFunc = CreateAwardCell;
		
		PlayerActivity dummyPlayerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
		int levelUpAwardStatus = dummyPlayerActivity.levelUpAwardStatus;
		
		List<ActLevelUpBonusData> dateArray = dummyPlayerActivity.levelUpBonusDataList;
		//查找已领取数量
		int beginIndex = 0;
		// Counts rewards whose level does not exceed levelUpAwardStatus and skips that many from
		// the front, so the list is read as ordered by needLevel.
		for (int i = 0; i < dateArray.Count; i++)
		{
			ActLevelUpBonusData bonus = dateArray [i];
			if (bonus.needLevel <= levelUpAwardStatus)
			{
				beginIndex++;
			}
		}
		
		//content pos & size
		Rect rtContent = m_scrollRect.content.rect;
		float contentWidth = rtContent.width;
		float contentHeight = 0f;
		
		//cell pos & size
		Rect rtCell = ActivityNewServerAwardCell.GetCellRect ();
		float cellWidth = rtCell.width;
		float cellHeigth = rtCell.height;
		
		int totalCount = dateArray.Count - beginIndex;
		// Each cell takes its height plus a 15-unit gap. With 3 cells of height 100 the content is
		// 345 tall, and the cell centres land at y = -50, -165 and -280 from the top. x is always
		// 0 because startX and the half widths cancel.
		contentHeight = totalCount * (cellHeigth + 15f);
		
		float startX = (contentWidth - cellWidth) / 2;
		float startY = contentHeight - cellHeigth;
		
		for (int i = 0; i < totalCount; i++)
		{
			m_contentList.AddCell (dateArray [beginIndex + i], 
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
