/*
 * Popup that lets the player pick one reward from a choose bag. Enter receives the bag Item and
 * its "content" list of "typeKey:count" entries and lays them out in the same three-column grid as
 * the preview. Each icon becomes a button that makes it the current selection. OnDetail and
 * OnConfirm read that selection. The selection is cleared in Enter and DidOut. Confirm sends the
 * bag's Id with the chosen key. On success it updates player data, pops this popup and pushes
 * ItemPackScene with the server's content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System;
using System.Collections.Generic;
using LitJson;

public class ChooseBagScene : Scene
{
	ScrollRect m_scrollRect;
	GameObject m_panDownIcon;
	Button m_btnCancel;
	Button m_btnConfirm;
	Button m_btnDetail;

	Item m_item;

	// Selected item on the list
	ActivityItem m_selectedActivityItem = null;
	/// <summary>
	/// null means nothing is chosen yet. The tap handler sets this key together with the selected
	/// cell, so the cell is set whenever the key is.
	/// </summary>
	string m_selectedItemTypeKey = null;

	public ChooseBagScene()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Item/item_choose_bag_choose");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_panDownIcon = FindChildObject("pan_down_icon");
		m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnDetail = FindChildObject("btn_detail").GetComponent<Button>();

		m_scrollRect.onValueChanged.AddListener(delegate(Vector2 data)
		                                        {
			if (data.y <= 0) {
				m_panDownIcon.SetActive(false);
			} else {
				m_panDownIcon.SetActive(true);
			}
		});

		Scene.AddButtonAction(m_btnDetail, OnDetail, true);
		Scene.AddButtonAction(m_btnConfirm, OnConfirm, true);
		Scene.AddButtonAction(m_btnCancel, delegate {
			SceneManager.Instance.PopScene(false);
		}, true);

		return this.RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// data must hold the bag under "item" and its reward list under "content". Otherwise Enter
		// throws.
		m_item = (Item)data["item"];
		var content = (string)data["content"];

		// Cleared so a selection from an earlier visit can't be confirmed against this bag.
		m_selectedItemTypeKey = null;
		m_selectedActivityItem = null;
		RefreshData(content);
	}
	
	public override void Exit()
	{
		act.SetTrigger("out");
	}
	
	public override void DidOut()
	{
		Hide();
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);

		// Dropping the item and the selection keeps a cached popup from holding references to
		// cells that have just been destroyed.
		m_item = null;
		m_selectedItemTypeKey = null;
		m_selectedActivityItem = null;
	}
	
	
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
		// The grid maths below follows ChooseBagPreviewScene.RefreshData. For example, 4 entries
		// give 2 rows, with the fourth icon alone at the left of the second row.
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
		int row = strCount / cols;
		if (strCount % cols > 0) {
			row ++;
		}

		height = row * cellHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, height);

		if (cellWidth * cols + spaceX * (cols - 1) > width) {
			spaceX = (width - cellWidth * cols) / (cols - 1);
			if (spaceX < 0) {
				spaceX = 0;
			}
		}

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
			int num = int.Parse(temp[1]);

			int index = (j % 3);
			if (index == 0) {
				beginX = x;
			}

			ActivityItem pan = new ActivityItem();
			GameObject obj = pan.Create(this, m_scrollRect.content.gameObject);
			pan.Refresh(typeKey, num, false);
			// typeKey and pan are declared inside the loop, so each closure captures its own cell.
			// The previous cell is deselected before the new one is selected, so at most one cell
			// is marked at a time.
			pan.SetButtonAction(delegate
			{
				if (m_selectedActivityItem != null) {
					m_selectedActivityItem.Deselect();
				}

				m_selectedItemTypeKey = typeKey;
				m_selectedActivityItem = pan;

				m_selectedActivityItem.Select();
			});

			RectTransform rtf = obj.GetComponent<RectTransform>();
			var posX = beginX + cellWidth / 2.0f - width / 2;
			var posY = y + cellHeight / 2.0f - height;
			rtf.localPosition = new Vector3(posX, posY, 0);

			if (index == (cols-1)) {
				y -= cellHeight;
			}

			beginX += cellWidth;

			beginX += spaceX;
		}
	}





	private void OnDetail()
	{
		// Because the key and the cell are set together, the cell is non-null once this check
		// passes.
		if (m_selectedItemTypeKey == null) {
			UIUtils.ShowPromptMessage(this, TextData.Instance["pls_select_one_award"]);	// Please selected one award
			return;
		}

		m_selectedActivityItem.ShowDetailAction();
	}

	private void OnConfirm()
	{
		if (m_selectedItemTypeKey == null) {
			UIUtils.ShowPromptMessage(this, TextData.Instance["pls_select_one_award"]);		// Please selected one award
			return;
		}

		// The result popup uses the server's content, since the bag's own list holds every choice
		// and not the one picked.
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			TalkingGameManager.OnReward(data, "useSelectPackage");

			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			// This popup is popped before the result is pushed, so ItemPackScene opens on top of
			// the scene beneath it.
			SceneManager.Instance.PopScene(true);
			
			var args = new Dictionary<string, object>();
			args["content"] = (string)data["content"];
			args["title"] = TextData.Instance["congratulate_get"];
			SceneManager.Instance.PushScene("ItemPackScene", null, args);
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		// Sends the instance Id of the bag and the type key from the tapped cell.
		HttpClient.UseSelectPackage(m_item.Id, m_selectedItemTypeKey, OnComplete, OnFail);
	}
}
