/*
 * Popup that previews a pack's contents. Enter reads the "content" string of comma-separated
 * "typeKey:count" entries, and RefreshData lays out one item icon per entry in a three-column grid
 * inside the scroll view. The close button pops the popup. The grid's children are removed in
 * DidOut and before each rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System;
using System.Collections.Generic;

public class ChooseBagPreviewScene : Scene
{
	ScrollRect m_scrollRect;
	Button m_btnClose;

	GameObject m_panDownIconDown;

	public ChooseBagPreviewScene()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Item/item_choose_bag_preview");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_btnClose = FindChildObject("btn_close").GetComponent<Button>();

		m_panDownIconDown = FindChildObject("pan_down_icon");

		// Hides the down mark once the view reaches the bottom, where the vertical position is 0.
		m_scrollRect.onValueChanged.AddListener(delegate(Vector2 data)
		{
			if (data.y <= 0) {
				m_panDownIconDown.SetActive(false);
			} else {
				m_panDownIconDown.SetActive(true);
			}
		});

		Scene.AddButtonAction(m_btnClose, delegate {
			SceneManager.Instance.PopScene(false);
		}, true);

		return this.RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// data must hold a "content" string. With null data or no such key, Enter throws.
		var content = (string)data["content"];
		RefreshData(content);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidOut()
	{
		Hide();
		// Removing the cells here means a cached popup reopens with no leftover icons.
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
	}


	/// <summary>
	/// Hides the root only when the covering scene asks for that. OnBecomeTop always shows it
	/// again.
	/// </summary>
	public override void OnLostTop(bool isHide)
	{
		if (isHide) {
			RootObject.SetActive(false);
		}
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}

	private void RefreshData(string packContent)
	{
		// Resets to the top-left before the rebuild, so a reopened preview never starts part-way
		// down.
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
		m_scrollRect.horizontalNormalizedPosition = 0;
		m_scrollRect.verticalNormalizedPosition = 1;

		// Cell size
		var contentSizeRect = m_scrollRect.content.rect;
		float width = contentSizeRect.width;
		float height = 0.0f;

		var rt = ActivityItem.GetItemCellRect();
		float cellWidth = rt.width;
		float cellHeight = rt.height;

		const int cols = 3;
		float spaceX = 15.0f;

		var contentStr = packContent.Split(',');
		int strCount = contentStr.Length;
		// Rounds up. For example, 7 entries give 7 / 3 = 2 full rows, plus 1 for the remainder, so
		// 3 rows.
		int row = strCount / cols;
		if (strCount % cols > 0) {
			row ++;
		}

		height = row * cellHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, height);

		// Spacing shrinks to fit three cells in the width. Example: width 310 and cell width 100
		// give a spacing of 5. Any width under 300 clamps the spacing to 0.
		if (cellWidth * cols + spaceX * (cols - 1) > width) {
			spaceX = (width - cellWidth * cols) / (cols - 1);
			if (spaceX < 0) {
				spaceX = 0;
			}
		}

		// Centres the grid horizontally. It is clamped to 0 when the cells alone are wider than
		// the content.
		float x = (width - cellWidth * cols - spaceX * (cols-1)) / 2.0f;
		if (x < 0) {
			x = 0;
		}

		var beginX = x;
		var y = height - cellHeight;
		for (int j = 0; j < strCount; j++)
		{
			var temp = contentStr[j].Split(':');
			string typeKey = temp[0];
			// Each entry must contain a ':' followed by an integer. Otherwise the indexing or
			// int.Parse throws, and the rest of the grid is not built.
			int num = int.Parse(temp[1]);

			int index = (j % 3);
			if (index == 0) {
				beginX = x;
			}

			ActivityItem pan = new ActivityItem();
			GameObject obj = pan.Create(this, m_scrollRect.content.gameObject);
			pan.Refresh(typeKey, num, true);

			RectTransform rtf = obj.GetComponent<RectTransform>();
			var posX = beginX + cellWidth / 2.0f - width / 2;
			var posY = y + cellHeight / 2.0f - height;
			rtf.localPosition = new Vector3(posX, posY, 0);

			// Steps down one cell height after the third column. Rows have no vertical gap.
			if (index == (cols-1)) {
				y -= cellHeight;
			}

			beginX += cellWidth;

			beginX += spaceX;
		}
	}
}
