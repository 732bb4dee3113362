/*
 * Feeds timed oil price history to a LootOilFieldOilInformationScene. SetParam stores the scene
 * and the price list, then schedules the first entry whose priceTime is later than the game
 * watch's current time. Update waits for that moment, passes the list and index to the scene's
 * RefreshData, and schedules the next entry. When no later entry remains, it asks the server for
 * fresh history and restarts the cycle through SetParam.
 */
using UnityEngine;
using LitJson;
using System;

public class LootOilFieldOilInformationUpdate : MonoBehaviour {

	private LootOilFieldOilInformationScene m_lootOilFieldOilInformationScene;
	private JsonData m_oilHistoryPriceList;
	private DateTime m_nextUpdateTime;
	private int m_nextUpdateIndex;

	// Use this for initialization
	void Start () {
		m_lootOilFieldOilInformationScene = null;
		m_oilHistoryPriceList = null;
		m_nextUpdateTime = System.DateTime.Now;
		m_nextUpdateIndex = -1;
	}
	
	// Update is called once per frame
	void Update () {
		//シーンが設定済みか
		if (m_lootOilFieldOilInformationScene != null && m_nextUpdateIndex != -1) {
			if (Britero.Core.Watch.Instance.Now >= m_nextUpdateTime) {
				//次のデータ時間だったら
				m_lootOilFieldOilInformationScene.RefreshData (m_oilHistoryPriceList, m_nextUpdateIndex);
				//範囲外の場合はサーバのデータを更に取得
				UpdateNextUpdateTime ();
				// An index of -1 means no entry is later than now, so new history is requested and
				// its oilHistoryPrice array replaces the list.
				if (m_nextUpdateIndex == -1) {
					HttpClient.OilPriceHistory (delegate(JsonData jsonData) {
						SetParam (new object[]{ m_lootOilFieldOilInformationScene, jsonData ["oilHistoryPrice"] });
					}, null);
				}
			}
		}
	}

	//プロパティを設定する
	public void SetParam(object[] paramList) {
		//所持しているプロパティを設定
		m_lootOilFieldOilInformationScene = (LootOilFieldOilInformationScene)paramList [0];
		m_oilHistoryPriceList = (JsonData)paramList [1];
		//タイマープロパティを設定する
		UpdateNextUpdateTime();
	}

	//タイマープロパティを設定する
	private void UpdateNextUpdateTime() {
		m_nextUpdateTime = System.DateTime.Now;
		m_nextUpdateIndex = -1;
		//次の価格時間を探す。見つからない場合はindexは-1のまま
		for (int index = 0; index < m_oilHistoryPriceList.Count; index++) {
			JsonData oilHistoryItem = m_oilHistoryPriceList[index];
			DateTime priceTime = Britero.Core.Watch.LongToDateTime ((long)oilHistoryItem["priceTime"]);
			if (priceTime > Britero.Core.Watch.Instance.Now) {
				//時間をより指定数秒後に上げる
				m_nextUpdateTime = priceTime.AddSeconds (3);
				m_nextUpdateIndex = index;
				break;
			}
		}
	}
}
