/*
 * Enter reads the slot and the position, looks up the slot's innate missile through Missile1Id,
 * then filters and sorts the player's missiles. It fills the dynamic list, using CreateMissileCell
 * as the cell builder. A cell's action sends the choice for the second or third position to the
 * server, updates the player data from the reply and goes back. DidOut hides the scene and unloads
 * the list.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Chooses the missile for a lineup slot's second or third missile position ("lineupSlot" and
/// "slotIndex" 1 or 2 in the Enter data). Offered are the missiles that are not innate, in no
/// other slot, and fire in another round than the slot's innate missile; picking one arms the slot
/// through the server and goes back.
/// </summary>
public class LineupMissileSelectScene : Scene
{
	private DynamicList m_contentList = new DynamicList();
	private ScrollRect m_scrollRect;

	private LineupSlot m_lineupSlot;
	private int m_slotIndex;

	public LineupMissileSelectScene()
	{
		CacheGroupName = "lineup";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_missile_select");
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
		m_slotIndex = (int)data["slotIndex"];

		PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
		// Missile1Id must name an owned missile, because its fire_round is read for every
		// candidate below.
		Missile innateMissile = playerMissiles.GetMissileByObjectId(m_lineupSlot.Missile1Id);
		List<Missile> missiles = new List<Missile>();
		for (int i = 0; i < playerMissiles.Missiles.Count; i++) {
			Missile missile = playerMissiles.Missiles[i];
			// Example: if the innate missile fires in round 1, every round-1 missile is left out,
			// and so are innate missiles and those in other slots. Unassigned missiles, and ones
			// already in this slot, stay.
			if (missile.IsInnateMissile == 0 &&
				(missile.LineupSlotId == string.Empty || missile.LineupSlotId == m_lineupSlot.Id) &&
				(int)missile.StaticData["fire_round"] != (int)innateMissile.StaticData["fire_round"]) {
				missiles.Add(missile);
			}
		}
		// The candidates are sorted with Missile.SortByQualityLevelFunc before any cell is made.
		missiles.Sort(Missile.SortByQualityLevelFunc);

		m_contentList.CreateCellUIFunc = CreateMissileCell;
		UIUtils.FillTwoRowList(m_contentList, m_scrollRect, missiles, "UI/Missile/missile_cell");
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidOut()
	{
		Hide();
		m_contentList.UnloadList();
	}

	private GameObject CreateMissileCell(GameObject parent, DynamicListCell cell)
	{
		Missile missile = cell.cellData as Missile;
		MissileCellPan cellPan = new MissileCellPan();
		GameObject cellObject = cellPan.Create(this, parent);
		cellPan.RefreshData(missile, delegate {
			// The reply replaces the player's data, so the screen reached by GoBack reads the new
			// missile.
			HttpManager.SuccessHandler onSuccess = delegate(JsonData jsonData) {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				SceneManager.Instance.GoBack();
			};
			// slotIndex 1 fills the second missile position; any other value fills the third.
			if (m_slotIndex == 1) {
				HttpClient.UpdateLineupSlotMissile2(m_lineupSlot.Id, missile.Id, onSuccess);
			} else {
				HttpClient.UpdateLineupSlotMissile3(m_lineupSlot.Id, missile.Id, onSuccess);
			}
		});
		// Each cell is placed at the spot the list gives for it.
		cellObject.transform.localPosition = new Vector2(cell.x, cell.y);
		return cellObject;
	}
}
