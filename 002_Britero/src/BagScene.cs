/*
 * Full-screen bag scene that shows the player's items as a one-column scrolling list. The list is
 * built by a DynamicList, which asks CreateListCell for a BagListCell row whenever a row needs an
 * object. Enter adds the shared background and info-bar scenes and builds the list. Cell callbacks
 * and OnBecomeTop call RefreshList to rebuild it, and DidOut hides the scene and unloads the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System.Collections.Generic;

public class BagScene : Scene
{
	ScrollRect m_scrollRect;
	Text m_strBag;

	// Scroll mark
	GameObject m_pan_down_icon_top;
	/// <summary>
	/// Scroll marks shown only when there is more content above or below the visible area.
	/// </summary>
	GameObject m_pan_down_icon_down;

	public BagScene()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Other/bag_list");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_strBag = FindChildObject("str_bag").GetComponent<Text>();

		m_pan_down_icon_top = FindChildObject("_pan_icon_top");
		m_pan_down_icon_down = FindChildObject("_pan_icon_down");

		var scroolTrans = m_scrollRect.transform as RectTransform;

		m_contentList.SetScrollRect(m_scrollRect);
		// Both marks hide when the content fits the view. Otherwise the top mark shows unless y is
		// at least 0.999, and the bottom mark shows unless y is at most 0.001, which leaves a
		// small margin at each end of the scroll range.
		m_contentList.ValueChangedFunc = delegate(Vector2 data)
		{
			if (m_scrollRect.content.rect.height <= scroolTrans.rect.height) {
				m_pan_down_icon_top.SetActive(false);
				m_pan_down_icon_down.SetActive(false);
			} else {
				m_pan_down_icon_top.SetActive(data.y < 0.999f);
				m_pan_down_icon_down.SetActive(data.y > 0.001f);
			}
		};

		m_strBag.color = Color.black;

		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		}, true);

		return this.RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// false means the list starts from the default scroll position on each entry.
		RefreshList(false);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidIn()
	{
	}

	public override void DidOut()
	{
		Hide();

		UnloadList();
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		if (needRefresh) {
			RefreshList(true);
		}
	}

#region list stuff
	/// <summary>
	/// Created with the scene, so it already exists when Create hooks it to the scroll view.
	/// </summary>
	DynamicList m_contentList = new DynamicList();
	void UnloadList()
	{
		m_contentList.UnloadList();
	}

	/// <summary>
	/// Called by the DynamicList for each cell it needs. cellData is the Item added for that cell
	/// in RefreshList.
	/// </summary>
	GameObject CreateListCell(GameObject parent, DynamicListCell cell)
	{
		Item t = cell.cellData as Item;
		float x = cell.x;
		float y = cell.y;
		var cellObj = new BagListCell();
		var obj = cellObj.Create(this, parent);
		cellObj.Refresh(t);
		
		RectTransform rtf = obj.GetComponent<RectTransform>();
		rtf.localPosition = new Vector3(x, y, 0);

		return obj;
	}

	public void RefreshList(bool keepScrollPos = false)
	{
		// Stays at -1 unless the caller asked to keep the current vertical position.
		float normalizedPos = -1.0f;
		if (keepScrollPos) {
			normalizedPos = m_scrollRect.verticalNormalizedPosition;
		}

		var items = GameData.Instance.MyPlayerData.mPlayerItems.Items;
		
		// The old rows are unloaded before the new ones are added, so the list never mixes stale
		// cells with new ones.
		m_contentList.UnloadList();
		m_contentList.CreateCellUIFunc = CreateListCell;
		
		Rect rt = m_scrollRect.content.rect;
		float width = rt.width;
		float height = 0.0f;
		
		var rect = BagListCell.GetCellRect();
		float cellWidth = rect.width;
		float cellHeight = rect.height;
		
		int icount = items.Count;
		
		int rows = icount;
		
		
		float spaceY = 15.0f;
		// Example: 4 items, cell height 100 and spacing 15 give a content height of 460. The first
		// row's top-left y is 360, and each later row is 115 lower.
		height = rows * (cellHeight + spaceY);
		
		float x = (width - cellWidth) / 2.0f;
		float y = height - cellHeight;
		int k = 0;
		// Positions are turned into offsets from the content's centre on x and from its full
		// height on y. With the numbers above, the first row's y becomes 360 + 50 - 460 = -50.
		while (k < icount)
		{
			// 1 columns
			m_contentList.AddCell(items[k], x + cellWidth / 2.0f - width / 2.0f, y + cellHeight / 2.0f - height, cellWidth, cellHeight, 0, 0.5f);

			y -= cellHeight;
			k++;
			y -= spaceY;

		}
		// Only the height is replaced, so the content keeps its current width.
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, height), normalizedPos);
	}
#endregion
}
