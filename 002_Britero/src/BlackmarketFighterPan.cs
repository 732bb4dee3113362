using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

/// <summary>
/// The fighter tab of the black market: the junior, middle and senior searches (draftType 0, 1,
/// 2; rows 0-2 of the store fighter table). The chosen tier is searched once, free when its free
/// search is due, or ten times at ten times its price; BlackmarketFighterUpdate keeps the free
/// counts, countdowns and prices current.
/// </summary>
public class BlackmarketFighterPan
{
	private static readonly string[] TierNames = { "junior", "middle", "senior" };

	private Button m_btnSearchTen;
	private Text m_txtSearchTenCoins;
	private GameObject[] m_imgSelects = new GameObject[3];
	private BlackmarketFighterUpdate m_fighterUpdate;
	private int m_draftType;

	private GameObject ObjectInstance { get; set; }

	/// <summary>
	/// The ten-search button belongs to the scene; this panel writes the chosen tier's ten-search
	/// price on it.
	/// </summary>
	public void Create (Scene scene, Button btnSearchTen)
	{
		m_btnSearchTen = btnSearchTen;
		ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Blackmarket/blackmarket_fighter");
		m_txtSearchTenCoins = Scene.FindChildObject (m_btnSearchTen.gameObject, "txt_coin_used_ten").GetComponent<Text> ();

		for (int i = 0; i < TierNames.Length; i++) {
			int draftType = i;
			m_imgSelects [i] = Scene.FindChildObject (ObjectInstance, "img_select_" + TierNames [i]);
			Scene.AddButtonAction (ObjectInstance, "btn_" + TierNames [i], delegate {
				SelectDraftType (draftType);
			});
		}

		// In the order BlackmarketFighterUpdate.SetCallback reads them.
		string[] textNames = {
			"txt_last_free_search_time_junior", "txt_today_free_search_time_junior",
			"txt_last_free_search_time_middle", "txt_today_free_search_time_middle",
			"txt_last_free_search_time_senior", "txt_today_free_search_time_senior",
			"str_last_free_search_time_junior", "str_last_free_search_time_middle", "str_last_free_search_time_senior",
			"str_coin_used_junior", "str_coin_used_middle", "str_coin_used_senior",
			"txt_coin_used_junior", "txt_coin_used_middle", "txt_coin_used_senior"
		};
		Text[] texts = new Text[textNames.Length];
		for (int i = 0; i < textNames.Length; i++) {
			texts [i] = Scene.FindChildObject (ObjectInstance, textNames [i]).GetComponent<Text> ();
		}
		m_fighterUpdate = ObjectInstance.AddComponent<BlackmarketFighterUpdate> ();
		m_fighterUpdate.SetCallback (texts);
	}

	public void RefreshData ()
	{
		SelectDraftType (m_draftType);
	}

	public void SetActive (bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}

	public bool GetActive ()
	{
		return ObjectInstance.activeInHierarchy;
	}

	/// <summary>
	/// The countdowns stop while a popup (a search result, the need-more-coins box) covers the tab.
	/// </summary>
	public void OnLostTop ()
	{
		m_fighterUpdate.enabled = false;
	}

	public void OnBecomeTop ()
	{
		m_fighterUpdate.enabled = true;
		RefreshData ();
	}

	public void OnSearchOnce ()
	{
		int coins = IsFreeSearch (m_draftType) ? 0 : (int)DataMgr.Instance.StoreFighterData [m_draftType] ["gold"];
		Search (1, coins);
	}

	public void OnSearchTen ()
	{
		Search (10, (int)DataMgr.Instance.StoreFighterData [m_draftType] ["gold"] * 10);
	}

	private void SelectDraftType (int draftType)
	{
		m_draftType = draftType;
		for (int i = 0; i < m_imgSelects.Length; i++) {
			m_imgSelects [i].SetActive (i == draftType);
		}
		m_txtSearchTenCoins.text = ((int)DataMgr.Instance.StoreFighterData [draftType] ["gold"] * 10).ToString ();
	}

	/// <summary>
	/// The same rule BlackmarketFighterUpdate shows: junior searches are free while today's free
	/// count lasts (refilled once its reset time has passed) and their countdown has ended; middle
	/// and senior ones once their countdown has ended.
	/// </summary>
	private bool IsFreeSearch (int draftType)
	{
		PlayerStoreFighter storeFighter = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter;
		DateTime now = Britero.Core.Watch.Instance.Now;
		if (draftType == 0) {
			int freeCount = storeFighter.DailyCount0;
			if (storeFighter.NextDailyCountResetTime0 < now) {
				freeCount = (int)DataMgr.Instance.StoreFighterData [0] ["daily_free_num_limit"];
			}
			return storeFighter.NextStartTime0 < now && freeCount > 0;
		}
		return (draftType == 1 ? storeFighter.NextStartTime1 : storeFighter.NextStartTime2) < now;
	}

	/// <summary>
	/// A paid search the player cannot afford opens the need-more-coins box instead.
	/// </summary>
	private void Search (int draftTimes, int coins)
	{
		if (coins > GameData.Instance.CurrentPlayerData.mPlayerInfo.coins) {
			Dictionary<string, object> bundle = new Dictionary<string, object> ();
			bundle ["coinsNeeded"] = coins;
			SceneManager.Instance.PushScene ("BlackmarketNeedMoreCoinsScene", null, bundle);
			return;
		}

		int draftType = m_draftType;
		HttpClient.DraftFighter (draftType, draftTimes, delegate(JsonData jsonData) {
			if (coins > 0) {
				TalkingGameManager.OnPurchase ("draftFighter", draftTimes, (int)DataMgr.Instance.StoreFighterData [draftType] ["gold"]);
			}
			GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);

			Dictionary<string, object> bundle = new Dictionary<string, object> ();
			bundle ["draftResultList"] = jsonData ["lstDraftResult"];
			SceneManager.Instance.PushScene ("BlackmarketFighterResultScene", null, bundle);
		});
	}
}
