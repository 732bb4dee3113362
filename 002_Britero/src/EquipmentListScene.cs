/*
 * Shows the player's equipment as a grid of cards in a DynamicList and can switch into a melt mode
 * that turns picked cards into cash. Each sort change or mode change re-sorts the shared
 * PlayerEquipments collection with the current comparison and rebuilds every cell. Melt mode is a
 * flag plus the list of picked equipment. SetMelting empties that list and refills the grid, so
 * cards redraw their selection marks from it. Each pick recomputes the cash total with
 * GetMeltCash. The confirm dialog shows that total before the picked ids go to the server, and the
 * reply updates the player data and ends melt mode.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// The player's equipment, sorted three ways. Tapping a card opens its information (enhance,
/// reforge); in melt mode tapping picks cards instead, and the melt button turns the picked ones
/// into cash.
/// </summary>
public class EquipmentListScene : Scene
{
	/// <summary>
	/// Holds the cards. FillList clears and refills it, and DidOut unloads it.
	/// </summary>
	private DynamicList m_contentList = new DynamicList();
	private ScrollRect m_scrollRect;
	private GameObject m_panMelt;
	private Text m_txtMeltCash;

	/// <summary>
	/// This starts as the default sort and is kept across visits, so the next Enter fills with the
	/// last sort chosen.
	/// </summary>
	private Comparison<Equipment> m_sortFunc = Equipment.SortByDefaultUpFunc;
	private bool m_isMelting;
	/// <summary>
	/// Holds the picked equipment. SetMelting clears it on every mode change, so it stays empty
	/// while the scene is not in melt mode.
	/// </summary>
	private List<Equipment> m_meltList = new List<Equipment>();

	public EquipmentListScene()
	{
		CacheGroupName = "equipment";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Equipment/equipment_list");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_panMelt = FindChildObject("pan_melt");
		m_txtMeltCash = FindChildObject("txt_melt_cash").GetComponent<Text>();
		m_contentList.SetScrollRect(m_scrollRect);

		// ChangeSort ignores the call with isOn false, so only a toggle that turns on re-sorts and
		// refills.
		AddToggleAction(FindChildObject("toggle_default").GetComponent<Toggle>(), (isOn) => ChangeSort(isOn, Equipment.SortByDefaultUpFunc));
		AddToggleAction(FindChildObject("toggle_rating").GetComponent<Toggle>(), (isOn) => ChangeSort(isOn, Equipment.SortByRatingFunc));
		AddToggleAction(FindChildObject("toggle_level").GetComponent<Toggle>(), (isOn) => ChangeSort(isOn, Equipment.SortByLevelFunc));

		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		});
		AddButtonAction("btn_melt", delegate {
			// Each press flips melt mode, and SetMelting drops any picks in either direction.
			SetMelting(!m_isMelting);
		});
		AddButtonAction("btn_melt_confirm", OnMelt);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// This starts each visit outside melt mode with no picks, and it also does the visit's
		// first fill.
		SetMelting(false);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidOut()
	{
		Hide();
		// The cells are unloaded here, and the next Enter rebuilds them through SetMelting.
		m_contentList.UnloadList();
	}

	/// <summary>
	/// Cash a melt gives back: the melt money of the equipment's rating (rows from rating 2 up) and
	/// type.
	/// </summary>
	public static int GetMeltCash(Equipment equipment)
	{
		// The rating rows start at rating 2, so rating 2 reads row 0 and rating 5 reads row 3. The
		// equipment type then indexes the melt_type_base_money array of that row.
		JsonData ratingData = DataMgr.Instance.EquipmentRatingData[(int)equipment.StaticData["rating"] - 2];
		return (int)ratingData["melt_type_base_money"][(int)equipment.StaticData["type"]];
	}

	private void ChangeSort(bool isOn, Comparison<Equipment> sortFunc)
	{
		if (isOn) {
			m_sortFunc = sortFunc;
			FillList();
		}
	}

	private void SetMelting(bool isMelting)
	{
		m_isMelting = isMelting;
		// Clearing the list before FillList means every card is rebuilt unselected.
		m_meltList.Clear();
		m_panMelt.SetActive(isMelting);
		RefreshMeltCash();
		FillList();
	}

	private void RefreshMeltCash()
	{
		// The total is summed afresh from the whole pick list; two picks worth 100 and 250 show
		// 350.
		int cash = 0;
		for (int i = 0; i < m_meltList.Count; i++) {
			cash += GetMeltCash(m_meltList[i]);
		}
		m_txtMeltCash.text = cash.ToString();
	}

	/// <summary>
	/// Cards fill rows as wide as the content allows, top down.
	/// </summary>
	private void FillList()
	{
		m_contentList.CreateCellUIFunc = CreateEquipmentCell;
		m_contentList.ClearList();

		PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
		// The comparison sorts the player's own collection, so the order stays in PlayerEquipments
		// after this call.
		playerEquipments.Sort(m_sortFunc);
		List<Equipment> equipments = playerEquipments.Equipments;

		Rect cellRect = ((GameObject)PrefabManager.Instance.GetPrefab("UI/Equipment/equipment_cell")).GetComponent<RectTransform>().rect;
		float margin = 10f;
		// For example, content 600 wide and cells 180 wide with margin 10 give 600 / 190 = 3.15,
		// so 3 columns. The Max keeps at least one column when the content is narrower than one
		// cell, which also keeps i % columns from dividing by zero.
		int columns = Mathf.Max(1, (int)(m_scrollRect.content.rect.width / (cellRect.width + margin)));
		for (int i = 0; i < equipments.Count; i++) {
			// Positions are card centres measured down from the top left. With 180×200 cards in 3
			// columns, index 4 is in column 1, row 1: x = 10 + 190 + 90 = 290 and y = -(10 + 210 +
			// 100) = -320.
			float x = margin + (i % columns) * (cellRect.width + margin) + cellRect.width / 2;
			float y = -(margin + (i / columns) * (cellRect.height + margin) + cellRect.height / 2);
			m_contentList.AddCell(equipments[i], x, y, cellRect.width, cellRect.height, 0.5f, 0.5f);
		}

		// This is ceiling division: 7 cards in 3 columns need 3 rows, so the content height is 3 ×
		// 210 + 10 = 640, while the width stays as it was.
		int rows = (equipments.Count + columns - 1) / columns;
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, rows * (cellRect.height + margin) + margin), -1);
	}

	private GameObject CreateEquipmentCell(GameObject parent, DynamicListCell cell)
	{
		Equipment equipment = cell.cellData as Equipment;
		EquipmentCellPan cellPan = new EquipmentCellPan();
		GameObject cellObject = cellPan.Create(this, parent);
		cellPan.RefreshData(equipment, delegate {
			OnSelectEquipment(cellPan, equipment);
		});
		// The mark is read from the pick list, so cards rebuilt while in melt mode still show
		// their pick.
		cellPan.ChangeSelectState(m_meltList.Contains(equipment), equipment);
		cellObject.transform.localPosition = new Vector2(cell.x, cell.y);
		return cellObject;
	}

	private void OnSelectEquipment(EquipmentCellPan cellPan, Equipment equipment)
	{
		// Outside melt mode, a tap opens the equipment's information scene with the equipment
		// under "equipment".
		if (!m_isMelting) {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["equipment"] = equipment;
			SceneManager.Instance.PushScene("EquipmentInformationScene", null, data);
			return;
		}

		// Equipment in a lineup slot has to be taken off before it can be melted.
		if (equipment.LineupSlotId != string.Empty) {
			UIUtils.ShowPrompt(this, "can_not_melt_equipped_equipment");
			return;
		}

		// A second tap on a picked card unpicks it. Only this card's mark is redrawn, not the
		// whole list.
		if (m_meltList.Contains(equipment)) {
			m_meltList.Remove(equipment);
		} else {
			m_meltList.Add(equipment);
		}
		cellPan.ChangeSelectState(m_meltList.Contains(equipment), equipment);
		RefreshMeltCash();
	}

	private void OnMelt()
	{
		if (m_meltList.Count == 0) {
			UIUtils.ShowPrompt(this, "please_select_a_item");
			return;
		}

		// The message uses the pick count and the cash text that RefreshMeltCash last wrote.
		UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["melt_equipment_confirm"], m_meltList.Count, m_txtMeltCash.text), () => {
			SceneManager.Instance.PopScene();

			// The JSON value is typed as an array up front, so the request carries a JSON array of
			// ids.
			JsonData destroyedEquipmentIdList = new JsonData();
			destroyedEquipmentIdList.SetJsonType(JsonType.Array);
			for (int i = 0; i < m_meltList.Count; i++) {
				destroyedEquipmentIdList.Add(m_meltList[i].Id);
			}
			HttpClient.MeltEquipment(destroyedEquipmentIdList, delegate(JsonData jsonData) {
				// The server reply replaces the player data. SetMelting(false) then refills from
				// the updated collection, so melted cards are gone from the grid.
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				SetMelting(false);
				UIUtils.ShowPrompt(this, "melt_equipment_success");
			});
		});
	}
}
