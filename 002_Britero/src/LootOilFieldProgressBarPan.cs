/*
 * Shows one oil field battle report as a progress bar row. Create instantiates the prefab and
 * caches its three texts. RefreshData reads the report's type, field id, occupier, oil amount and
 * time, and looks up the field's static data in BattleDataMgr. It then fills a title, an
 * elapsed-time text and a description chosen by report type.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class LootOilFieldProgressBarPan {

	private Text m_txtProgressTitle;
	private Text m_txtProgressTime;
	private Text m_txtProgressInformation;

	public GameObject ObjectInstance {
		get;
		private set;
	}

	public GameObject Create(Britero.Scene scene, GameObject parent) {
		//基本プロパティを作成する
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/LootOilField/loot_oil_field_progress_bar");
		m_txtProgressTitle = Britero.Scene.FindChildObject (ObjectInstance, "txt_progress_title").GetComponent<Text>();
		m_txtProgressTime = Britero.Scene.FindChildObject (ObjectInstance, "txt_progress_time").GetComponent<Text>();
		m_txtProgressInformation = Britero.Scene.FindChildObject (ObjectInstance, "txt_progress_information").GetComponent<Text>();
		//作成したオブジェクトを返す
		return ObjectInstance;
	}

	//指定された戦報データ順序
	//public type： int/rtype（// 石油区域戦況1、战斗 2、占领 3）
	//public oilFieldId： string // 石油区域id
	//public occupyName： string// 	占领者玩家名
	//public oilNum： long// 石油占领量
	//public reportTime： string// 	战报时间
	public void RefreshData(JsonData oilFieldReport) {
		//そのプロパティのstaticデータを取得
		int type = (int)oilFieldReport ["rtype"];
		string oilFileId = (string)oilFieldReport ["oilFieldId"];
		string occupyName = (string)oilFieldReport ["occupyName"];
		long oilNum = (long)oilFieldReport ["oilNum"];
		DateTime reportTime = Britero.Core.Watch.LongToDateTime ((long)oilFieldReport ["reportTime"]);
		TimeSpan ts = Britero.Core.Watch.Instance.Now - reportTime;
		JsonData oilFieldData = BattleDataMgr.Instance.OilFieldData [oilFileId];
		string oilFieldTypeName = TextData.Instance ["oil_filed_name_no_num" + (int)oilFieldData ["type"]];
		//報告タイプ
		m_txtProgressTitle.text = string.Format (TextData.Instance ["oil_report" + type]);
		//時間
		if (ts.Days >= 1) {
			m_txtProgressTime.text = string.Format (TextData.Instance ["progress_time_day"], ts.Days);
		} else {
			m_txtProgressTime.text = string.Format (TextData.Instance ["progress_time_hour"], ts.Hours);
		}
		//詳細
		int zone = (int)oilFieldData ["zone"];
		// Turns the field number into a group index, five fields per group, with zone 2 numbers
		// offset by 100. Number 7 in zone 1 gives (7-1)/5+1 = 2, and number 103 in zone 2 gives
		// (103-1-100)/5+1 = 1.
		int occupyIndex = ((int)oilFieldData ["number"] - 1 - ((zone == 2) ? 100 : 0)) / 5 + 1;
		// Battle reports pick one of two texts by occupier name. The keys are built by string
		// concatenation, so type 2 gives oil_report_desc22 when the name is -1 and
		// oil_report_desc21 otherwise.
		if (type == 2) {
			if(occupyName == "-1") {
				m_txtProgressInformation.text = string.Format (TextData.Instance ["oil_report_desc" + type + 2],
					oilFieldTypeName, occupyName, oilNum, occupyIndex, TextData.Instance["oil_field" + zone]);
			} else {
				m_txtProgressInformation.text = string.Format (TextData.Instance ["oil_report_desc" + type + 1],
					oilFieldTypeName, occupyName, oilNum, occupyIndex, TextData.Instance["oil_field" + zone]);
			}
		} else {
			// Every variant gets the same five arguments: field type name, occupier, oil amount,
			// group index and zone name.
			m_txtProgressInformation.text = string.Format (TextData.Instance ["oil_report_desc" + type], 
				oilFieldTypeName, occupyName, oilNum, occupyIndex, TextData.Instance["oil_field" + zone]);
		}
	}
}
