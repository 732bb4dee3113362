using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Raises one equipment's level for cash (opened from EquipmentInformationScene). Enhance adds one
/// level; auto enhance (a VIP feature) goes on while the cash lasts, up to the cap of twice the
/// player's level.
/// </summary>
public class EquipmentEnhanceScene : Scene
{
	private EquipmentInformationPan m_equipmentInformationPan;
	private Text m_txtEnhanceCash;
	private Equipment m_equipment;

	public EquipmentEnhanceScene()
	{
		CacheGroupName = "equipment";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Equipment/equipment_enhance");
		m_txtEnhanceCash = FindChildObject("txt_enhance_cash").GetComponent<Text>();

		m_equipmentInformationPan = new EquipmentInformationPan();
		GameObject panObject = m_equipmentInformationPan.Create(this);
		GameObject holder = FindChildObject("holder_equipment_information");
		panObject.transform.position = holder.transform.position;
		panObject.transform.localScale = holder.transform.localScale;

		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		});
		AddButtonAction("btn_enhance", delegate {
			OnEnhance(0);
		});
		AddButtonAction("btn_auto_enhance", delegate {
			if (UIUtils.CheckVipUnlocked(this, DataMgr.VipUnlockType.AutoEnhance)) {
				OnEnhance(1);
			}
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		if (data != null && data.ContainsKey("equipment")) {
			m_equipment = (Equipment)data["equipment"];
		}
		RefreshData();
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	/// <summary>
	/// Cash for one level: the enhance money of the equipment's rating (rows from rating 2 up) and
	/// type.
	/// </summary>
	public static int GetEnhanceCash(Equipment equipment)
	{
		JsonData ratingData = DataMgr.Instance.EquipmentRatingData[(int)equipment.StaticData["rating"] - 2];
		return (int)ratingData["enhance_type_base_money"][(int)equipment.StaticData["type"]];
	}

	private void RefreshData()
	{
		m_equipmentInformationPan.RefreshData(m_equipment);
		m_txtEnhanceCash.text = GetEnhanceCash(m_equipment).ToString();
	}

	/// <summary>
	/// enhanceType 0 enhances once, 1 repeats.
	/// </summary>
	private void OnEnhance(int enhanceType)
	{
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		if (m_equipment.Level >= playerInfo.level * 2) {
			UIUtils.ShowPrompt(this, "enhance_to_max_level");
			return;
		}
		if (GetEnhanceCash(m_equipment) > playerInfo.cash) {
			UIUtils.ShowPrompt(this, "not_enough_cash");
			return;
		}

		string equipmentId = m_equipment.Id;
		HttpClient.EnhanceEquipment(equipmentId, enhanceType, delegate(JsonData jsonData) {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			m_equipment = GameData.Instance.CurrentPlayerData.mPlayerEquipments.GetEquipmentByObjectId(equipmentId);
			RefreshData();
			UIUtils.ShowPrompt(this, "level_up_success");
		});
	}
}
