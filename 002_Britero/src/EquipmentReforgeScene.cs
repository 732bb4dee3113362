/*
 * A reforge screen for one equipment: its information pan sits on a holder, with one count text
 * and one button for each of the three metals. Metal index i pairs s_metalIds[i] with
 * s_metalNeedColumns[i], txt_metal(i+1) and btn_reforge(i+1). Enter takes the equipment from the
 * "equipment" entry, and RefreshData shows "name count/need" for each metal. A reforge with too
 * little metal is refused locally. Otherwise the server reply updates the player data, and the
 * equipment is looked up again by id so the screen reads the updated entry.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Reforges one equipment (rating 4 and up, opened from EquipmentInformationScene) with one of the
/// three metals: aluminium, magnesium or titanium (reforgeType 0, 1, 2). Each reforge spends the
/// metal its rating and type need and raises that metal's increase percent.
/// </summary>
public class EquipmentReforgeScene : Scene
{
	/// <summary>
	/// Both arrays are indexed by reforge type, so their orders must match.
	/// </summary>
	private static readonly string[] s_metalIds = { Item.kAlMetalId, Item.kMgMetalId, Item.kTiMetalId };
	private static readonly string[] s_metalNeedColumns = { "reforge_type_al_needed", "reforge_type_mg_needed", "reforge_type_ti_needed" };

	private EquipmentInformationPan m_equipmentInformationPan;
	private List<Text> m_txtMetalList = new List<Text>();
	private Equipment m_equipment;

	public EquipmentReforgeScene()
	{
		CacheGroupName = "equipment";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Equipment/equipment_reforge");

		m_equipmentInformationPan = new EquipmentInformationPan();
		GameObject panObject = m_equipmentInformationPan.Create(this);
		GameObject holder = FindChildObject("holder_equipment_information");
		// Copying the holder's position and scale places the pan where the prefab leaves room for
		// it.
		panObject.transform.position = holder.transform.position;
		panObject.transform.localScale = holder.transform.localScale;

		for (int i = 0; i < s_metalIds.Length; i++) {
			// Each delegate captures this copy of i. The for-loop variable is shared by all
			// iterations, so capturing it directly would give every button the value 3.
			int reforgeType = i;
			m_txtMetalList.Add(FindChildObject("txt_metal" + (i + 1)).GetComponent<Text>());
			AddButtonAction("btn_reforge" + (i + 1), delegate {
				OnReforge(reforgeType);
			});
		}

		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// Without an "equipment" entry, the equipment from an earlier visit stays in place.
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
	/// Metal a reforge of this type needs: the equipment's rating row (from rating 2 up), by
	/// equipment type.
	/// </summary>
	private int GetMetalNeed(int reforgeType)
	{
		// This uses the same offset of 2 as the melt table: rating 4 reads row 2. The reforge type
		// picks the column, so type 1 reads "reforge_type_mg_needed", which is then indexed by
		// equipment type.
		JsonData ratingData = DataMgr.Instance.EquipmentRatingData[(int)m_equipment.StaticData["rating"] - 2];
		return (int)ratingData[s_metalNeedColumns[reforgeType]][(int)m_equipment.StaticData["type"]];
	}

	private int GetMetalCount(int reforgeType)
	{
		Item metal = GameData.Instance.CurrentPlayerData.mPlayerItems.GetItemByTypeId(s_metalIds[reforgeType]);
		// A metal the player has never held counts as 0, so the text shows 0/need and a reforge is
		// refused.
		return metal == null ? 0 : metal.Count;
	}

	private void RefreshData()
	{
		m_equipmentInformationPan.RefreshData(m_equipment);
		for (int i = 0; i < m_txtMetalList.Count; i++) {
			m_txtMetalList[i].text = GameUtils.GetNameByTypeId(s_metalIds[i]) + " " + GetMetalCount(i) + "/" + GetMetalNeed(i);
		}
	}

	private void OnReforge(int reforgeType)
	{
		if (GetMetalCount(reforgeType) < GetMetalNeed(reforgeType)) {
			UIUtils.ShowPrompt(this, "material_not_enough");
			return;
		}

		// The id is kept because the callback replaces m_equipment.
		string equipmentId = m_equipment.Id;
		HttpClient.ReforgeEquipment(equipmentId, reforgeType, delegate(JsonData jsonData) {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			// After UpdateAll the equipment is found again by id, so the screen reads the entry
			// held in the refreshed player data.
			m_equipment = GameData.Instance.CurrentPlayerData.mPlayerEquipments.GetEquipmentByObjectId(equipmentId);
			RefreshData();
			UIUtils.ShowPrompt(this, "reforge_success");
		});
	}
}
