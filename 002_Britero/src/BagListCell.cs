/*
 * Builds one row of the bag list from a prefab, fills it from an Item, and turns taps on its use
 * buttons into a server request or a scene change chosen by the item's key or, failing a fixed
 * key, its type. Create must run before Refresh, and Refresh stores the item that OnUse and
 * OnUseTen read later. Every request handler works the same way on success: it updates player data
 * from the response, rebuilds the owning list with its scroll position kept, then shows the
 * result. On failure it shows a message box. The callbacks cast the scene given to Create to
 * BagScene, so a cell must be created by a BagScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System;
using System.Collections.Generic;
using LitJson;

public class BagListCell
{
	/// <summary>
	/// Owning scene: used to instantiate child prefabs and show prompts, and cast to BagScene in
	/// request callbacks to rebuild the list.
	/// </summary>
	Scene m_scene;
	Text m_txtItemName;
	Text m_txtDescription;
	Text m_txtAmount;
	/// <summary>
	/// Icon holder that Refresh empties and refills with a fresh icon each time.
	/// </summary>
	GameObject m_panItemIcon;
	/// <summary>
	/// Exactly one of the single-button panel and the two-button panel is active, chosen by
	/// Refresh.
	/// </summary>
	GameObject m_pan1Btn;
	Button m_btnUse;
	GameObject m_pan2Btns;
	Button m_btnUseTen;
	Button m_btnUseOne;

	/// <summary>
	/// Item shown by the last Refresh. OnUse and OnUseTen read it, so Refresh must run before any
	/// button can be tapped.
	/// </summary>
	Item m_item;
	
	//----------------------------------------------------------------------------------
	public GameObject Create(Scene scene, GameObject parent)
	{
		m_scene = scene;
		GameObject obj = scene.InstantiatePrefab(parent, "UI/Other/bag_item_infor_cell");
		m_txtItemName = Scene.FindChildObject(obj, "txt_item_name").GetComponent<Text>();
		m_txtDescription = Scene.FindChildObject(obj, "txt_description").GetComponent<Text>();
		m_txtAmount = Scene.FindChildObject(obj, "txt_amount").GetComponent<Text>();
		m_panItemIcon = Scene.FindChildObject(obj, "pan_item_icon");
		m_pan1Btn = Scene.FindChildObject(obj, "pan_1_btn");
		m_btnUse = Scene.FindChildObject(obj, "btn_use").GetComponent<Button>();
		m_pan2Btns = Scene.FindChildObject(obj, "pan_2_btns");
		m_btnUseTen = Scene.FindChildObject(obj, "btn_use_ten").GetComponent<Button>();
		m_btnUseOne = Scene.FindChildObject(obj, "btn_use_one").GetComponent<Button>();
		
		// The lone use button and the "use one" button share OnUse, so using a single item follows
		// the same path whichever panel is shown.
		Scene.AddButtonAction(m_btnUse, OnUse, true);
		Scene.AddButtonAction(m_btnUseOne, OnUse, true);
		Scene.AddButtonAction(m_btnUseTen, OnUseTen, true);
		return obj;
	}

	/// <summary>
	/// Reads the row size from the prefab asset without instantiating it, so BagScene can lay out
	/// every row before any cell exists.
	/// </summary>
	public static Rect GetCellRect()
	{
		var prefab = PrefabManager.Instance.GetPrefab("UI/Other/bag_item_infor_cell") as GameObject;
		return prefab.GetComponent<RectTransform>().rect;
	}


	//----------------------------------------------------------------------------------
	// Below use to refresh data
	//========================================================================
	public void Refresh(Item item)
	{
		m_item = item;
		// Clearing first keeps a reused cell from stacking a second icon on top of the old one.
		Scene.RemoveAllChildren(m_panItemIcon);
		var activityItem = new ActivityItem();
		activityItem.Create(m_scene, m_panItemIcon);
		activityItem.Refresh(item.ItemKey, item.Count, true);
		
		m_txtItemName.text = GameUtils.GetNameByTypeId(item.ItemKey);
		m_txtDescription.text = GameUtils.GetDescriptionByTypeId(item.ItemKey);
		// The item count is argument 0 of the localised format string.
		m_txtAmount.text = string.Format(TextData.Instance["owned_amount"], item.Count);
		// Example: a key-or-box item with Count 10 shows the two-button panel. With Count 9, or
		// any other kind of item, only the single use button shows.
		bool hasTen = Item.IsKeyOrBox(m_item.ItemKey) && m_item.Count >= 10;
		m_pan1Btn.SetActive(!hasTen);
		m_pan2Btns.SetActive(hasTen);
	}
	// use chest or key
	private void OnUseChest(Item chestOrKeyItem, int type)
	{
		// The local IsChestOrKeyEnough check runs first and supplies the message text when it
		// fails, so no request is sent then. type is the int value of UseItemType.UseOne or
		// UseTen.
		string content;
		if (!GameData.Instance.MyPlayerData.mPlayerItems.IsChestOrKeyEnough(chestOrKeyItem, type, out content))
		{
			UIUtils.ShowMessageBox(content, "OK");
			return;
		}

		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			// The reward is reported from the raw response before player data is updated from it.
			TalkingGameManager.OnReward(data, "useChest");

			// The list is rebuilt with keepScrollPos true so the player stays at the same place in
			// the bag after the count changes.
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);

			var args = new Dictionary<string, object>();
			// Chest results come from the server's "content" field, unlike gift packages, whose
			// content is read from the item's static data.
			args["content"] = (string)data["content"];
			args["title"] = TextData.Instance["congratulate_get"];
			SceneManager.Instance.PushScene("ItemPackScene", null, args);
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		HttpClient.UseChest(chestOrKeyItem.Id, type, OnComplete, OnFail);

	}

	/// <summary>
	/// Opens a gift package by its instance Id. OnUse sends only gift bags whose static content is
	/// not "-1".
	/// </summary>
	private void OnUseGiftPackage(Item giftPackItem)
	{
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);

			var args = new Dictionary<string, object>();
			// The reward list shown is the package's static content, not anything taken from the
			// response.
			args["content"] = (string)giftPackItem.StaticData["content"];
			args["title"] = TextData.Instance["congratulate_get"];
			SceneManager.Instance.PushScene("ItemPackScene", null, args);
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		HttpClient.useGiftPackage(giftPackItem.Id, OnComplete, OnFail);
	}

	/// <summary>
	/// Takes no item argument: the request names no item, and the amount shown on success is looked
	/// up under the same fixed key that OnUse routes here.
	/// </summary>
	private void OnUsePvpBadge()
	{
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);

			int add = (int)DataMgr.Instance.ItemType["210028"]["param"];

			UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pvp_badge_use_success"] + add);	// Use success
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			string str = TextData.Instance["use_fail"];
			// Error code 2050 swaps the generic failure text for the "pvp_badge_has_enough" text.
			// Every other code shows the generic text.
			if(errorCode == 2050) {
				str = TextData.Instance["pvp_badge_has_enough"];
			}
			UIUtils.ShowMessageBox(str, "OK");	// use fail
		};
		
		HttpClient.UsePvpBadge(OnComplete, OnFail);
	}
	
	/// <summary>
	/// Sends the item type key rather than an instance Id, unlike the chest, gift and random
	/// package requests.
	/// </summary>
	private void OnUsePveEnergyItem(string itemTypeId)
	{
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);

			// The "param" of the item type is appended to the success text. With a param of 20,
			// the prompt is the localised text followed by "20".
			int add = (int)DataMgr.Instance.ItemType[itemTypeId]["param"];

			UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pve_item_use_success"] + add);	// Use success
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		// On success the list is rebuilt and the prompt is shown. On failure only the generic
		// message appears.
		HttpClient.UsePveEnergyItem(itemTypeId, OnComplete, OnFail);
	}

	/// <summary>
	/// Same flow as OnUsePveEnergyItem, with the pvp request and pvp success text.
	/// </summary>
	private void OnUsePvpEnergyItem(string itemTypeId)
	{
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);

			int add = (int)DataMgr.Instance.ItemType[itemTypeId]["param"];

			UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pvp_item_use_success"] + add);	// Use success
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		HttpClient.UsePvpEnergyItem(itemTypeId, OnComplete, OnFail);
	}

	private void OnUseRandomPackage(Item item)
	{
		// Only random-bag items pass. Any other type returns silently without a request.
		if (item.Type != (int)ItemType.TypeRandomBag) {
			return;
		}
		
		HttpManager.SuccessHandler OnComplete = delegate(JsonData data)
		{
			TalkingGameManager.OnReward(data, "useRandomPackage");

			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((BagScene)m_scene).RefreshList(true);
			
			var args = new Dictionary<string, object>();
			args["content"] = (string)data["content"];
			args["title"] = TextData.Instance["congratulate_get"];
			SceneManager.Instance.PushScene("ItemPackScene", null, args);
		};
		
		HttpManager.FailHandler OnFail = delegate(int errorCode)
		{
			UIUtils.ShowMessageBox(TextData.Instance["use_fail"], "OK");	// use fail
		};
		
		HttpClient.UseRandomPackage(item.Id, OnComplete, OnFail);
	}
	
	/// <summary>
	/// Fixed keys go straight to their handler or scene. Any other key falls to the default branch,
	/// which chooses by the type recorded for that key in the item type table.
	/// </summary>
	private void OnUse()
	{
		var key = m_item.ItemKey;
		switch (key) {
			case "210012":
			case "210013":
			case "210014":
			case "210032":
			{
				// These keys use nothing here: they leave the bag and change to the fighter list
				// scene.
				SceneManager.Instance.GoBackAndChangeToScene("FighterListScene");
			}
				break;
			case "210015":
			case "210016":
			{
				OnUsePveEnergyItem(key);
			}
				break;
			case "210017":
			case "210018": {
				OnUsePvpEnergyItem(key);
			}
				break;
			case "210019":
			case "210020":
			case "210021":
			case "210022":
			case "210023":
			case "210024":
			case "210025":	
			case "210026":	
			{
				// These are the same keys that OnUseTen accepts. This path opens a single one.
				OnUseChest(m_item, (int)UseItemType.UseOne);
			}
				break;
			case "210027":
			{
				// Rename is pushed over the bag. The fixed flags are passed as they stand.
				SceneManager.Instance.PushScene("RenameScene", null, null, true, false);
			}
				break;
			case "210028": {
				OnUsePvpBadge();
			}
				break;
			case "210029":
			case "210030":
			case "210031":
			{
				SceneManager.Instance.GoBackAndChangeToScene("EquipmentListScene");
			}
				break;
			default:
			{
				// The key must exist in the item type table with a "type" field, or this lookup
				// fails before any branch is chosen.
				var itemType = DataMgr.Instance.ItemType[key];
				var type = (int)itemType["type"];

				var t = (ItemType)type;
				if (t == ItemType.TypeGiftBag) {
					var content = (string)m_item.StaticData["content"];
					// A gift bag whose static content is "-1" is only logged, and no request is
					// sent.
					if (content != "-1") {
						OnUseGiftPackage(m_item);
					} else {
						GameUtils.Log("can not use item type:" + key);
					}
				} else if (t == ItemType.TypeChooseBag) {
					var content = (string)m_item.StaticData["content"];
					var args = new Dictionary<string, object>();
					args["content"] = content;
					args["item"] = m_item;
					// Nothing is sent yet: ChooseBagScene receives the reward list and this item
					// and sends the request once the player confirms a pick.
					SceneManager.Instance.PushScene("ChooseBagScene", null, args);
				} else if (t == ItemType.TypeRandomBag) {
					OnUseRandomPackage(m_item);
				} else if (t == ItemType.TypeFeastItem) {
					var args = new Dictionary<string, object>();
					// reinit = 1 goes to the mission list scene, reached by going back to
					// HomeScene.
					args["reinit"] = 1;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "ActivityMissionListScene", null, args);
				} else {
					GameUtils.Log("can not use item type:" + key);
				}
			}
				break;
		}
	}

	/// <summary>
	/// Reached only from the "use ten" button, which Refresh shows only for key-or-box items with
	/// at least 10 owned.
	/// </summary>
	private void OnUseTen()
	{
		var key = m_item.ItemKey;
		switch (key) {
			case "210019":
			case "210020":
			case "210021":
			case "210022":
			case "210023":
			case "210024":
			case "210025":	
			case "210026":	
			{
				OnUseChest(m_item, (int)UseItemType.UseTen);
			}
				break;
			default:
			{
				// Any key outside the chest list is logged and nothing is sent.
				GameUtils.Log("can not use 10 item type:" + key);
			}
				break;
		}
	}
}
