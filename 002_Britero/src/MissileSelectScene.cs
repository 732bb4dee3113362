/*
 * Lists the missiles that may be used up in an upgrade and lets the player pick them. Enter takes
 * the upgraded missile and the upgrade scene's list object from its data, filters the player's
 * missiles, orders them and fills a two-row list. Each cell's tap adds the missile to that shared
 * list or removes it, so the upgrade scene sees the choice with no further call. DidOut hides the
 * scene and unloads the cells.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// MissileUpgradeScene's choice of missiles to use up: every missile that is in no lineup slot,
/// not innate and not the one upgraded. Tapping one picks or drops it in the upgrade scene's own
/// list (at most MAX_EXPEND_MISSILE_NUMBER); back returns to the upgrade.
/// </summary>
public class MissileSelectScene : Scene
{
	/// <summary>
	/// The cap on picked missiles; a tap that would pick one more shows a prompt and changes
	/// nothing.
	/// </summary>
	private const int MAX_EXPEND_MISSILE_NUMBER = 5;

	private DynamicList m_contentList = new DynamicList();
	private ScrollRect m_scrollRect;

	private Missile m_missile;
	private List<Missile> m_expendMissileList;

	public MissileSelectScene()
	{
		CacheGroupName = "missile";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Missile/missile_select");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_contentList.SetScrollRect(m_scrollRect);

		AddButtonAction("btn_back", delegate {
			// Both buttons only go back; the picks are already in the shared list.
			SceneManager.Instance.GoBack();
		});
		AddButtonAction("btn_confirm", delegate {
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

		// With no data, the missile and list from the previous Enter are kept and used again.
		if (data != null) {
			m_missile = (Missile)data["missile"];
			// The cast keeps the reference, so every Add and Remove in the cells changes the
			// caller's list.
			m_expendMissileList = (List<Missile>)data["expendMissileList"];
		}

		List<Missile> missiles = new List<Missile>();
		List<Missile> allMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles.Missiles;
		for (int i = 0; i < allMissiles.Count; i++) {
			Missile missile = allMissiles[i];
			// Missiles in a lineup slot, innate missiles and the one being upgraded are left out.
			if (missile.LineupSlotId == string.Empty && missile.IsInnateMissile == 0 && missile.Id != m_missile.Id) {
				missiles.Add(missile);
			}
		}
		// The best missiles to use up (experience missiles, then low ratings) come first.
		missiles.Sort(Missile.SortByAutoChooseFunc);
		// SortByAutoChooseFunc sorts descending, putting fodder last; reversing puts it first.
		// Example: an exp missile of rating 2 and level 3 scores 20030, a normal one of rating 1
		// and level 1 scores 1010010; after the sort the exp missile is last, after Reverse it is
		// first.
		missiles.Reverse();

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
			// Contains and Remove compare by reference, which works because the cells hold the
			// same objects as the player's missile list.
			if (m_expendMissileList.Contains(missile)) {
				m_expendMissileList.Remove(missile);
			} else if (m_expendMissileList.Count >= MAX_EXPEND_MISSILE_NUMBER) {
				UIUtils.ShowPrompt(this, "can_not_add_more_missile");
				return;
			} else {
				m_expendMissileList.Add(missile);
			}
			// After a pick or a drop the cell shows the list's new state; after the refused pick
			// above, the return skips this line.
			cellPan.ChangeSelectState(m_expendMissileList.Contains(missile), missile);
		});
		cellPan.ChangeSelectState(m_expendMissileList.Contains(missile), missile);
		cellObject.transform.localPosition = new Vector2(cell.x, cell.y);
		return cellObject;
	}
}
