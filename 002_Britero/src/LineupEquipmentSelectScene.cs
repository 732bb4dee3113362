/*
 * Enter reads the slot and the position and turns the position into an equipment type. It then
 * gathers and sorts the matching equipment and fills the dynamic list with UIUtils.FillTwoRowList,
 * using CreateEquipmentCell as the cell builder. Each cell's action sends the choice to the server
 * with the request for that type, updates the player data from the reply and goes back. DidOut
 * hides the scene and unloads the list.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Chooses the equipment for one of a lineup slot's equipment positions ("lineupSlot" and
/// "slotIndex" in the Enter data). Positions 0, 1, 2 hold armor, coat and cannon (equipment types
/// 2, 1, 0, as LineupSlot.EquipmentIdList lists them). Offered is the equipment of that type in no
/// other slot; picking one arms the slot through the server and goes back.
/// </summary>
public class LineupEquipmentSelectScene : Scene
{
	private DynamicList m_contentList = new DynamicList();
	private ScrollRect m_scrollRect;

	private LineupSlot m_lineupSlot;
	private int m_equipmentType;

	public LineupEquipmentSelectScene()
	{
		CacheGroupName = "lineup";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_equipment_select");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_contentList.SetScrollRect(m_scrollRect);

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

		m_lineupSlot = (LineupSlot)data["lineupSlot"];
		// Example: slotIndex 1 gives 2 - 1 = 1, which leads to the coat request in
		// CreateEquipmentCell.
		m_equipmentType = 2 - (int)data["slotIndex"];

		List<Equipment> equipments = new List<Equipment>();
		List<Equipment> allEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments.Equipments;
		for (int i = 0; i < allEquipments.Count; i++) {
			Equipment equipment = allEquipments[i];
			if ((int)equipment.StaticData["type"] == m_equipmentType &&
				(equipment.LineupSlotId == string.Empty || equipment.LineupSlotId == m_lineupSlot.Id)) {
				equipments.Add(equipment);
			}
		}
		equipments.Sort(Equipment.SortByQualityLevelFunc);

		// The cell builder is set on each Enter, before the list is filled.
		m_contentList.CreateCellUIFunc = CreateEquipmentCell;
		UIUtils.FillTwoRowList(m_contentList, m_scrollRect, equipments, "UI/Equipment/equipment_cell");
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidOut()
	{
		Hide();
		// The list's cells are dropped here, and Enter fills the list anew.
		m_contentList.UnloadList();
	}

	private GameObject CreateEquipmentCell(GameObject parent, DynamicListCell cell)
	{
		Equipment equipment = cell.cellData as Equipment;
		EquipmentCellPan cellPan = new EquipmentCellPan();
		GameObject cellObject = cellPan.Create(this, parent);
		cellPan.RefreshData(equipment, delegate {
			// The reply replaces the player's data, so the screen reached by GoBack reads the new
			// equipment.
			HttpManager.SuccessHandler onSuccess = delegate(JsonData jsonData) {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				SceneManager.Instance.GoBack();
			};
			// Type 0 sends the cannon request, 1 the coat request, and any other value (2) the
			// armor request.
			if (m_equipmentType == 0) {
				HttpClient.UpdateLineupSlotCannon(m_lineupSlot.Id, equipment.Id, onSuccess);
			} else if (m_equipmentType == 1) {
				HttpClient.UpdateLineupSlotCoat(m_lineupSlot.Id, equipment.Id, onSuccess);
			} else {
				HttpClient.UpdateLineupSlotArmor(m_lineupSlot.Id, equipment.Id, onSuccess);
			}
		});
		// Each cell is placed at the spot the list gives for it.
		cellObject.transform.localPosition = new Vector2(cell.x, cell.y);
		return cellObject;
	}
}
