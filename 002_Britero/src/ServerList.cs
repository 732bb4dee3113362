/*
 * Builds a scrollable two-column list of game servers. If AppCenter.LoginedServers has any entries
 * they get their own titled section first, followed by a section for all GameServers. Pressing an
 * item stores that server as the current one in AppCenter and goes back. The list is rebuilt from
 * scratch on every Enter, and at the end the content height is set from the running y offset so
 * the scroll range matches what was placed.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using UnityEngine.UI;
using DraroMex;
using LitJson;

public class ServerList : Scene {

	private ScrollRect m_scrollRect;

	public ServerList()
	{
		CacheGroupName = "login";
	}

	public override GameObject Create()
	{
		CreateFromPrefab( Game.Instance.CanvasObject , "UI/Login/server_list" );

		m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>() ;
		AddButtonAction("btn_back", delegate(){
			SceneManager.Instance.GoBack();
		}, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("StartBg", null, null);
		FillList();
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
    }

	/// <summary>
	/// Places a section title centred horizontally at x, with its top y units below the top of the
	/// content, then moves y down by 1.2 times its height. For example, a 40-unit title at y 0 is
	/// centred at -20, and y becomes 48.
	/// </summary>
	private void AddTitle(GameObject parent, string title, float x, ref float y)
	{
		GameObject titleObj = InstantiatePrefab(parent, "UI/Login/server_group_title", true);
		Text txtTitle = FindChildObject(titleObj, "txt_server_group_title").GetComponent<Text>();
		txtTitle.text = title;
		RectTransform rt = titleObj.GetComponent<RectTransform>();
		float height = rt.rect.height;
		rt.anchoredPosition = new Vector2(x, -(y + height / 2));
		y += (height * 1.2F);
	}

	/// <summary>
	/// Unlike AddTitle, this returns the item height and leaves moving y to the caller, because two
	/// items share one row.
	/// </summary>
	private float AddServer(GameObject parent, JsonData serverData, float x, float y)
	{
		GameObject serverObj = InstantiatePrefab(parent, "UI/Login/server_item", true);
		Text txtId = FindChildObject(serverObj, "txt_server_id").GetComponent<Text>();
        txtId.text = string.Format(TextData.Instance["server_id_fmt"], (int)serverData["subServerId"]);
		Text txtName = FindChildObject(serverObj, "txt_server_name").GetComponent<Text>();
		txtName.text = (string)serverData["name"];
		RectTransform rt = serverObj.GetComponent<RectTransform>();
		float height = rt.rect.height;
		rt.anchoredPosition = new Vector2(x, -(y + height / 2));

		Button btn = serverObj.GetComponent<Button>();
		if (btn != null)
		{
			// Listeners are cleared before adding one, so a click runs only this server's handler.
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(delegate(){
				OnServerItemButton(serverData);
			});
		}

		return height;
	}

	private void FillList()
	{
		GameObject content = m_scrollRect.content.gameObject;
		Rect rc = m_scrollRect.content.rect;
		float contentWidth = rc.width;
		RemoveAllChildren(content);
		m_scrollRect.verticalNormalizedPosition = 1;
		float lastY = 0;
		int numLoginedServers = AppCenter.Instance.LoginedServers.Count;
		if (numLoginedServers > 0)
		{
			AddTitle(content, TextData.Instance["current_login"], 0, ref lastY);
			// Items are placed from the last index down. Even steps go to the left column at minus
			// a quarter of the width, odd steps to the right. For 3 items: index 2 goes left and y
			// is unchanged, index 1 goes right and y grows by 1.2h, and index 0 goes left and,
			// being last, y grows by h.
			for (int i = numLoginedServers - 1; i >= 0; i--)
			{
				bool b = (numLoginedServers - 1 - i) % 2 == 0;
				float x = contentWidth / 4;
				if (b)
					x = -x;

				JsonData serverData = AppCenter.Instance.LoginedServers[i];
				float h = AddServer(content, serverData, x, lastY);
				if (!b)
					lastY += h * 1.2F;
				else
				if (i == 0)
					lastY += h;
			}
		}

		AddTitle(content, TextData.Instance["all_servers"], 0, ref lastY);
		int numServers = AppCenter.Instance.GameServers.Count;
		for (int i = numServers - 1; i >= 0; i--)
		{
			bool b = (numServers - 1 - i) % 2 == 0;
			float x = contentWidth / 4;
			if (b)
				x = -x;
				
			JsonData serverData = AppCenter.Instance.GameServers[i];
			float h = AddServer(content, serverData, x, lastY);
			if (!b)
				lastY += h * 1.2F;
			else
				if (i == 0)
					lastY += h;
		}

		// Only the height is changed; the width set in the prefab is kept.
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, lastY);
	}

	private void OnServerItemButton(JsonData serverData)
	{
		AppCenter.Instance.SetCurrentServer(serverData);
		SceneManager.Instance.GoBack();
	}
}
