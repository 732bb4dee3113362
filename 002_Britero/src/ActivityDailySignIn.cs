/*
 * Shows the daily sign-in page: a month sign-in count and a five-column grid of bonus cells held
 * in a DynamicList. Enter and RefreshData update the count text and refill the grid, and Exit
 * unloads the cells. FillSignInList only computes each cell's position and size. The list calls
 * CreateSignInUICell to build a cell's objects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ActivityDailySignIn : IGameActivityPage
{
	Britero.Scene m_scene;
	Text m_txtCheckDay;
	ScrollRect m_scrollRect;
	DynamicList m_contentList = new DynamicList();
	public GameObject RootObj { get; private set; }

	public void Create(GameObject rootObj, Britero.Scene scene)
	{
		RootObj = rootObj;
		m_scene = scene;
		
		m_txtCheckDay = Britero.Scene.FindChildObject(rootObj, "txt_check_day").GetComponent<Text>();
		m_scrollRect = Britero.Scene.FindChildObject(rootObj, "scroll_view").GetComponent<ScrollRect>();
		m_contentList.SetScrollRect(m_scrollRect);
	}

	public void RefreshData()
	{
		m_txtCheckDay.text = string.Format(TextData.Instance["month_sign_in_days"], GameData.Instance.MyPlayerData.mPlayerActivity.signCount);
		FillSignInList();
	}
	
	public void Enter()
	{
		RefreshData();
	}

	public void Exit()
	{
		m_contentList.UnloadList();
	}

	public void Show()
	{
		RootObj.SetActive(true);
	}

	public void Hide()
	{
		RootObj.SetActive(false);
	}

	/// <summary>
	/// Builds one cell at its precomputed position. Tapping it pushes the detail scene with its
	/// bonus, and an overlay shows whether it is claimed and its VIP level. A first-column cell
	/// also adds a separator half a cell below its centre, one per row.
	/// </summary>
	GameObject CreateSignInUICell(GameObject parent, DynamicListCell cell)
	{
		ActSignInBonusData signInBonus = cell.cellData as ActSignInBonusData;
		float x = cell.x;
		float y = cell.y;
		
		ActivityItem item = new ActivityItem();
		GameObject itemObj = item.Create(m_scene, parent);
		item.Refresh(signInBonus, false);
        item.SetButtonAction(() => {
            System.Collections.Generic.Dictionary<string,object> param1 = new System.Collections.Generic.Dictionary<string,object>();
            param1["bonus"] = signInBonus;
            Britero.SceneManager.Instance.PushScene("ActivitySignInDetail", null, param1);
        });

		ActivitySignInCell obj = new ActivitySignInCell();
		obj.Create(m_scene, itemObj);
		obj.Refresh(signInBonus.hasGet, signInBonus.bonusVipLevel);
		
		RectTransform rt = itemObj.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(x, y, 0);
		
		if (cell.col == 0) {
			GameObject splitterObj = m_scene.InstantiatePrefab(parent, "UI/activity/activity_everday_check_separate");
			RectTransform rt1 = splitterObj.GetComponent<RectTransform>();
			rt1.localPosition = new Vector3(0, y-cell.height/2, 0);
		}
		
		return itemObj;
	}

	/// <summary>
	/// Row count is count divided by 5 and rounded up, so 12 bonuses give 3 rows and a height of 3
	/// × (cellHeight + 15). The 15 gap shrinks when five cells and four gaps are wider than the
	/// content, but never below 0. initX then centres the row: with content 500 and cells 100, 560
	/// &gt; 500 gives a gap of 0 and initX 0.
	/// </summary>
	void FillSignInList(){
		m_contentList.UnloadList();
		
		m_contentList.CreateCellUIFunc = CreateSignInUICell;
		
		Rect mr = m_scrollRect.content.rect;
		float contentWidth = mr.width;
		float totalHeight = 0;
		
		Rect r = ActivityItem.GetItemCellRect();
		float aniWidth = r.width;
		float aniHeight = r.height;
		List<ActSignInBonusData> signInBonusDataList = GameData.Instance.MyPlayerData.mPlayerActivity.signInBonusDataList;
		int count = signInBonusDataList.Count;
		
		float distanceX = 15f;
		int oneRowCount = count/5;
		if ((count%5)>0){
			oneRowCount +=1;
		}
		totalHeight = oneRowCount*(aniHeight + 15);
		
		if (aniWidth * 5 + distanceX * 4 > contentWidth) {
			distanceX = (contentWidth - aniWidth * 5) / 4;
			if (distanceX < 0) {
				distanceX = 0;
			}
		}
		
		float initX = (contentWidth - aniWidth * 5 - distanceX * 4) / 2;
		if (initX < 0) {
			initX = 0;
		}
		
		float x = initX;
		float y = totalHeight - aniHeight;
		for (int i = 0; i < count; ++i) {
			int col = i % 5;
			if (col == 0) {
				x = initX;
			}
			// Positions are converted from a left and top origin to offsets from the content
			// centre.
			DynamicListCell cell = m_contentList.AddCell(signInBonusDataList[i], x + aniWidth/2 - contentWidth/2, y + aniHeight/2 - totalHeight, aniWidth, aniHeight, 0, 0.5f);
			cell.col = col;
			// After the fifth column, the next row starts one cell height plus 15 lower.
			if (col == 4) {
				y -= aniHeight;
				y -= 15;
			}
			x += aniWidth;
			x += distanceX;
		}
		
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight), -1);
	}
}
