/*
 * Lays out and fills an eight-slot fighter swap grid. Create builds a new root object beside the
 * content object, then makes a filled cell and an empty placeholder for each slot and puts both at
 * the same grid position. RefreshData reads the player's lineup slots from GameData and shows one
 * cell of each pair. Each cell gets a callback that runs RefreshData again, so the whole grid
 * redraws after any cell acts. Create must run before RefreshData or SetActive, since both use the
 * lists and the root that Create makes.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;

public class LineupFighterSwapPan
{
		/// <summary>
		/// Size of both cell lists; RefreshData indexes them up to this count however many lineup
		/// slots exist.
		/// </summary>
		private const int MAX_FIGHTER_SLOT_NUMBER = 8;

		private List<LineupFighterSwapCellPan> m_fighterSwapCellPanList;
		private List<LineupFighterSwapEmptyCellPan> m_fighterSwapCellEmptyPanList;

		private GameObject m_root;

		public LineupSlot DragedLineupSlot {
				get;
				set;
		}

		public LineupFighterSwapPan ()
		{

		}

		public void Create (Scene scene, GameObject content)
		{
				// The root is parented to content's parent rather than to content, so the cell
				// positions below are relative to that parent; passing false keeps the local
				// transform instead of preserving world position.
				m_root = new GameObject ();
				m_root.transform.SetParent (content.transform.parent, false);

				m_fighterSwapCellPanList = new List<LineupFighterSwapCellPan> ();
				m_fighterSwapCellEmptyPanList = new List<LineupFighterSwapEmptyCellPan> ();

				for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; i++) {
						LineupFighterSwapCellPan lineupFighterSwapCellPan = new LineupFighterSwapCellPan ();
						GameObject cellGameObject = lineupFighterSwapCellPan.Create (scene, m_root, i, this);
						m_fighterSwapCellPanList.Add (lineupFighterSwapCellPan);

						LineupFighterSwapEmptyCellPan fighterSwapEmptyCellPan = new LineupFighterSwapEmptyCellPan ();
						GameObject emptyCellGameObject = fighterSwapEmptyCellPan.Create (scene, m_root, i, this);
						m_fighterSwapCellEmptyPanList.Add (fighterSwapEmptyCellPan);

						RectTransform contentRectTransform = content.transform as RectTransform;
						// Slots 0 to 3 fill column 1 and slots 4 to 7 fill column 0, top to
						// bottom, with rows at y = 3h, h, -h and -3h. With a 400 by 900 content
						// rect, cellWidth and cellHeight are both 100, and slot 5 (row 1, column
						// 0) lands at x = -1*100-50 = -150 and y = -(2-3)*100 = 100.
						int rowIndex = i % 4;
						int columnIndex = 1 - i / 4;
						float cellWidth = contentRectTransform.rect.width / 4f;
						float cellHeight = contentRectTransform.rect.height / 9f;
						// Both cells of a slot share one position, so RefreshData's toggling swaps
						// them in place.
						cellGameObject.transform.localPosition = new Vector3 ((2 * columnIndex - 1) * cellWidth - 50f, -(2 * rowIndex - 3) * cellHeight, 0f);
						emptyCellGameObject.transform.localPosition = new Vector3 ((2 * columnIndex - 1) * cellWidth - 50f, -(2 * rowIndex - 3) * cellHeight, 0f);
				}
		}

		public void RefreshData ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				int lineupSlotsCount = lineupSlots.Count;

				for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; i++) {
						LineupFighterSwapCellPan cellPan = m_fighterSwapCellPanList [i];
						LineupFighterSwapEmptyCellPan emptyCellPan = m_fighterSwapCellEmptyPanList [i];
						// A slot past the end of LineupSlots also falls to the empty branch, which
						// only refreshes the placeholder when lineupSlots[i] exists.
						if (i < lineupSlotsCount && lineupSlots [i].FighterId != string.Empty) {
								// The callback rebuilds every slot from GameData, not just this
								// one.
								cellPan.RefreshData (lineupSlots [i], delegate() {
										RefreshData ();
								});
								cellPan.SetActive (true);
								emptyCellPan.SetActive (false);
						} else {
								if (i < lineupSlotsCount) {
										emptyCellPan.RefreshData (lineupSlots [i], delegate() {
												RefreshData ();
										});
								}
								emptyCellPan.SetActive (true);
								cellPan.SetActive (false);
						}
				}
		}

		public void SetActive (bool isActive)
		{
				m_root.SetActive (isActive);
		}
}
