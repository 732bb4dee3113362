/*
 * Drives an oil field's remaining-time text each frame, comparing OilFieldInfo.EndTime with the
 * game watch and including BuyTimes in the text. Once the end time passes, it refreshes the
 * LootOilFieldInformationScene with the stored field data. SetParam expects text, info, scene and
 * data in that order; an empty array clears them all and stops both actions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OilFieldInformationUpdate : MonoBehaviour {

	private Text m_txtRemainingTime;
	private OilFieldInfo m_oilFieldInfo;
	private LootOilFieldInformationScene m_lootOilFieldInformationScene;
	private LitJson.JsonData m_oilFieldData;

	// Update is called once per frame
	void Update () {

		//プロパティがまだ期限内であればあれば
		if (m_oilFieldInfo != null && m_oilFieldInfo.EndTime > Britero.Core.Watch.Instance.Now) {
			TimeSpan ts = m_oilFieldInfo.EndTime - Britero.Core.Watch.Instance.Now;
			m_txtRemainingTime.text = string.Format (TextData.Instance["oil_field_remaining_time_with_buy_times"], 
				ts.Hours, ts.Minutes, ts.Seconds, m_oilFieldInfo.BuyTimes);
		} else if (m_lootOilFieldInformationScene != null) {
			//updateプロパティを削除する前にシーンを更新する
			m_lootOilFieldInformationScene.RefreshData (m_oilFieldData);
			// Clearing the scene reference makes the refresh run only once.
			m_lootOilFieldInformationScene = null;
		}
	}

	public void SetParam(object[] paramList) {
		if (paramList.Length > 0) {
			m_txtRemainingTime = (Text)paramList [0];
			m_oilFieldInfo = (OilFieldInfo)paramList [1];
			m_lootOilFieldInformationScene = (LootOilFieldInformationScene)paramList [2];
			m_oilFieldData = (LitJson.JsonData)paramList [3];
		} else {
			m_txtRemainingTime = null;
			m_oilFieldInfo = null;
			m_lootOilFieldInformationScene = null;
			m_oilFieldData = null;
		}
	}
}
