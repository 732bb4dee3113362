/*
 * Builds and drives the lineup information screen. It holds a column of eight fighter buttons,
 * each paired with an unlock button, three missile and three equipment cells, each paired with an
 * empty placeholder, and a fighter information panel. All data is read from
 * GameData.Instance.CurrentPlayerData, and the pan itself keeps only the selected lineup slot, by
 * index and by fighter id. RefreshData redraws the fighter column first, because that step can
 * move the selected index, and only then the missile, equipment and information views for that
 * slot. OnAdvance, OnReplace and OnAutoMount act on the selected slot, and the last one sends its
 * chosen items to the server and redraws on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Britero;

public class LineupInformationPan
{
		private const int MAX_FIGHTER_SLOT_NUMBER = 8;

		private const int MAX_MISSILE_SLOT_NUMBER = 3;

		private const int MAX_EQUIPMENT_SLOT_NUMBER = 3;

		private GameObject ObjectInstance { get; set; }

		private GameObject m_holderFighterButon;
		private GameObject m_panMissileAndEquipment;
		private GameObject m_holderMissileStart;
		private GameObject m_holderEquipmentStart;

		private List<LineupInformationFighterButtonPan> m_fighterButtonPanList;
		private List<LineupInformationUnlockButtonPan> m_unlockButtonPanList;

		private List<MissileCellPan> m_missileCellList;
		private List<MissileCellEmptyPan> m_missileCellEmptyList;

		private List<EquipmentCellPan> m_equipmentCellList;
		private List<MissileCellEmptyPan> m_equipmentCellEmptyList;

		private LineupInformationFighterInformationPan m_lineupInformationFighterInformationPan;

		private Scene m_scene;

		/// <summary>
		/// Index into LineupSlots of the selected slot; RefreshData and the On handlers index
		/// LineupSlots with it directly, so it must stay inside that list.
		/// </summary>
		private int m_currentLineupSlotIndex;

		/// <summary>
		/// The button currently shown as selected, kept so it can be deselected when another button
		/// takes over.
		/// </summary>
		private LineupInformationFighterButtonPan m_currentFighterButtonPan;

		/// <summary>
		/// Fighter id of the selected slot; when it is non-empty, RefreshFighterSlot selects
		/// whichever slot holds this fighter instead of trusting the index.
		/// </summary>
		private string m_currentLineupSlotFighterId;

		public LineupInformationPan ()
		{

		}

		public void Create (Scene scene)
		{
				// m_scene must be set before the Init methods, which create their cells through
				// it.
				m_scene = scene;
				ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Lineup/lineup_information_pan");
				m_holderFighterButon = Scene.FindChildObject (ObjectInstance, "holder_fighter_button");
				m_panMissileAndEquipment = Scene.FindChildObject (ObjectInstance, "pan_missile_and_equipment");
				m_holderMissileStart = Scene.FindChildObject (ObjectInstance, "holder_missile_start");
				m_holderEquipmentStart = Scene.FindChildObject (ObjectInstance, "holder_equipment_start");

				// Each list is created just before the Init method that adds to it.
				m_fighterButtonPanList = new List<LineupInformationFighterButtonPan> ();
				m_unlockButtonPanList = new List<LineupInformationUnlockButtonPan> ();
				InitFighterSlot ();

				m_missileCellList = new List<MissileCellPan> ();
				m_missileCellEmptyList = new List<MissileCellEmptyPan> ();
				InitMissileSlot ();

				m_equipmentCellList = new List<EquipmentCellPan> ();
				m_equipmentCellEmptyList = new List<MissileCellEmptyPan> ();
				InitEquipmentSlot ();

				m_lineupInformationFighterInformationPan = new LineupInformationFighterInformationPan ();
				m_lineupInformationFighterInformationPan.Create (scene, ObjectInstance);

				// The pan starts on slot 0 with no fighter id, so RefreshFighterSlot selects by
				// index until a button is tapped or RefreshData runs with reinit.
				m_currentLineupSlotIndex = 0;

				m_currentFighterButtonPan = null;

				m_currentLineupSlotFighterId = string.Empty;
		}

		public void RefreshData (bool reinit = false)
		{
				List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;

				// With reinit the selection restarts on the first slot holding a fighter, or on
				// slot 0 with an empty id if none does. With slot 0 empty and slot 1 filled, the
				// index becomes 1.
				if (reinit) {
						m_currentLineupSlotIndex = 0;
						m_currentLineupSlotFighterId = string.Empty;
						for (int i = 0; i < lineupSlots.Count; i++) {
								if (lineupSlots [i].FighterId != null && lineupSlots [i].FighterId != string.Empty) {
										m_currentLineupSlotIndex = i;
										m_currentLineupSlotFighterId = lineupSlots [i].FighterId;
										break;
								}
						}
				}

				// Must run before the missile and equipment refresh, since it may move
				// m_currentLineupSlotIndex to the slot that now holds the selected fighter.
				RefreshFighterSlot ();

				RefreshMissileSlot ();

				RefreshEquipmentSlot ();

				// Read after RefreshFighterSlot, so it uses any index change made there.
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];
				string fighterId = lineupSlot.FighterId;
				PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
				Fighter fighter = playerFighters.GetFighterByObjId (fighterId);
				m_lineupInformationFighterInformationPan.RefreshData (fighter, false, false);
		}

		public void SetActive (bool isActive)
		{
				ObjectInstance.SetActive (isActive);
		}

		public void OnAdvance ()
		{
				List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];

				string fighterId = lineupSlot.FighterId;
				PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
				Fighter fighter = playerFighters.GetFighterByObjId (fighterId);

				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				// The advance scene receives the Fighter object itself, whereas OnReplace passes
				// only the slot id.
				parameters ["fighter"] = fighter;

				SceneManager.Instance.ChangeToScene ("FighterAdvance", null, parameters);
		}

		public void OnReplace ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters ["lineupSlotId"] = lineupSlot.Id;
				SceneManager.Instance.ChangeToScene ("LineupFighterSelectScene", null, parameters);
		}

		/// <summary>
		/// Picks one missile and up to three equipment items for the selected slot and sends them
		/// in a single UpdateLineupSlotAll request. The missile comes first from the fighter's
		/// partnership entries and otherwise from all of the player's missiles; the armor-type item
		/// may also come from a partnership. An item counts as free when its LineupSlotId is empty
		/// or it already sits in the matching field of this slot.
		/// </summary>
		public void OnAutoMount ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];

				string fighterId = lineupSlot.FighterId;
				Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (fighterId);
				// id_partnership_list holds comma-separated keys into DataMgr's PartnershipData;
				// each entry read below supplies a type and a list key.
				string[] idList = ((string)(fighter.StaticData ["id_partnership_list"])).Split (',');
				// The slot's current first missile, used to skip a partnership with the same key
				// and a fallback with the same fire_round.
				Missile missile1 = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByObjectId (lineupSlot.Missile1Id);

				JsonData partnershipData = DataMgr.Instance.PartnershipData;

				// Each id stays empty until a candidate is chosen and is sent as it stands.
				string missile1Id = string.Empty;
				string missile2Id = string.Empty;
				string equipment1Id = string.Empty;
				string equipment2Id = string.Empty;
				string equipment3Id = string.Empty;

				PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
				PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;

				for (int i = 0; i < idList.Length; i++) {
						JsonData data = partnershipData [idList [i]];
						int type = (int)data ["type"];

						// Only the first type 1 partnership that yields a missile counts. An entry
						// whose list matches the current first missile's key is passed over, so a
						// later type 1 entry can still be tried.
						if (type == 1 && missile1Id == string.Empty) {
								string typeList = (string)data ["list"];
								if (typeList != missile1.MissileKey) {
										List<Missile> missileList = playerMissiles.GetMissileListByTypeKey (typeList);
										// After sorting by SortByQualityLevelFunc the first
										// eligible missile wins; missiles with IsInnateMissile set
										// are never taken.
										missileList.Sort (Missile.SortByQualityLevelFunc);
										for (int k = 0; k < missileList.Count; k++) {
												Missile missile = missileList [k];
												if (missile != null && 
														missile.IsInnateMissile == 0 && 
														(missile.LineupSlotId == string.Empty || 
														missile.Id == lineupSlot.Missile2Id)) {
														missile1Id = missile.Id;
														break;
												}
										}
								}
						} else if (type == 2 && equipment3Id == string.Empty) {
								string typeList = (string)data ["list"];
								List<Equipment> equipmentList = playerEquipments.GetEquipmentListByTypeKey (typeList);
								equipmentList.Sort (Equipment.SortByQualityLevelFunc);
								for (int k = 0; k < equipmentList.Count; k++) {
										Equipment equipment = equipmentList [k];
										if (equipment != null && 
												(equipment.LineupSlotId == string.Empty || 
												equipment.Id == lineupSlot.ArmorId)) {
												equipment3Id = equipment.Id;
												break;	
										}
								}
						}
				}

				// Fallback: scan all player missiles in sorted order for a free non-innate one
				// whose fire_round differs from the current first missile. If the current one has
				// fire_round 2, every candidate with fire_round 2 is skipped.
				if (missile1Id == string.Empty) {
						playerMissiles.Sort (Missile.SortByQualityLevelFunc);
						for (int i = 0; i < playerMissiles.Missiles.Count; i++) {
								Missile missile = playerMissiles.Missiles [i];
								if (missile != null && 
										missile.IsInnateMissile == 0 && 
										(missile.LineupSlotId == string.Empty ||
										missile.Id == lineupSlot.Missile2Id)) {
										if ((int)missile.StaticData ["fire_round"] != (int)missile1.StaticData ["fire_round"]) {
												missile1Id = missile.Id;
												break;
										}
								}
						}
				}

				// Each equipment fills at most one id, because the continue after a match stops
				// the same item from also filling a later type. Type 0 goes to equipment1 (checked
				// against CannonId), type 1 to equipment2 (CoatId) and type 2 to equipment3
				// (ArmorId), unless a partnership already set equipment3.
				playerEquipments.Sort (Equipment.SortByQualityLevelFunc);
				for (int i = 0; i < playerEquipments.Equipments.Count; i++) {
						Equipment equipment = playerEquipments.Equipments [i];
						if (equipment != null) {
								if (equipment1Id == string.Empty &&
										(equipment.LineupSlotId == string.Empty ||
										equipment.Id == lineupSlot.CannonId)) {
										if ((int)equipment.StaticData["type"] == 0) {
												equipment1Id = equipment.Id;
												continue;
										}
								}

								if (equipment2Id == string.Empty && 
										(equipment.LineupSlotId == string.Empty ||
										equipment.Id == lineupSlot.CoatId)) {
										if ((int)equipment.StaticData["type"] == 1) {
												equipment2Id = equipment.Id;
												continue;
										}
								}

								if (equipment3Id == string.Empty && 
										(equipment.LineupSlotId == string.Empty ||
										equipment.Id == lineupSlot.ArmorId)) {
										if ((int)equipment.StaticData["type"] == 2) {
												equipment3Id = equipment.Id;
										}
								}
						}
				}

				// On success the returned data is applied to the player data and RefreshData runs
				// without reinit, which keeps the current selection; no failure handler is passed.
				HttpClient.UpdateLineupSlotAll (lineupSlot.Id, missile1Id, missile2Id, equipment1Id, equipment2Id, equipment3Id,
						/* success */ delegate(JsonData jsonData) {	
								GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
								RefreshData ();
						},
						null);
		}

		/// <summary>
		/// Creates the eight fighter buttons and eight unlock buttons in pairs at the same spot,
		/// each pair lowered by one holder height per index from the prefab's own position. With a
		/// holder 80 high, pair 3 sits 240 below pair 0. RefreshFighterSlot shows one button of
		/// each pair.
		/// </summary>
		public void InitFighterSlot ()
		{
				for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; i++) {
						LineupInformationFighterButtonPan fighterButtonPan = new LineupInformationFighterButtonPan ();
						GameObject fighterButonInstance = fighterButtonPan.Create (m_scene, m_holderFighterButon);
						m_fighterButtonPanList.Add (fighterButtonPan);

						RectTransform holderRectTransform = m_holderFighterButon.transform as RectTransform;
						RectTransform fighterButonRectTransform = fighterButonInstance.transform as RectTransform;
						fighterButonRectTransform.localPosition = new Vector3 (
								fighterButonRectTransform.localPosition.x, 
								fighterButonRectTransform.localPosition.y - i * holderRectTransform.rect.height, 
								fighterButonRectTransform.localPosition.z);

						LineupInformationUnlockButtonPan unlockButtonPan = new LineupInformationUnlockButtonPan ();
						GameObject unlockButtonInstance = unlockButtonPan.Create (m_scene, m_holderFighterButon);
						m_unlockButtonPanList.Add (unlockButtonPan);

						RectTransform unlockButonRectTransform = unlockButtonInstance.transform as RectTransform;
						unlockButonRectTransform.localPosition = new Vector3 (
								unlockButonRectTransform.localPosition.x, 
								unlockButonRectTransform.localPosition.y - i * holderRectTransform.rect.height, 
								unlockButonRectTransform.localPosition.z);
				}
		}

		public void RefreshFighterSlot ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; i++) {
						LineupInformationFighterButtonPan fighterButtonPan = m_fighterButtonPanList [i];
						LineupInformationUnlockButtonPan unlockButtonPan = m_unlockButtonPanList [i];

						// A filled slot gets a selectable fighter button; an empty one, or one
						// past the end of LineupSlots, gets the unlock or choose button.
						if (i < lineupSlots.Count && lineupSlots [i].FighterId != string.Empty) {
								// A per-iteration copy, so each callback keeps its own slot number
								// instead of the loop variable shared by all iterations.
								int currentIndex = i;
								fighterButtonPan.RefreshData (lineupSlots [i], false, () => {
										// A tap updates both index and id, moves the highlight to
										// this button and redraws everything; during that redraw
										// this button matches the id and is selected again.
										m_currentLineupSlotIndex = currentIndex;
										m_currentLineupSlotFighterId = lineupSlots [currentIndex].FighterId;
										if (m_currentFighterButtonPan != null && m_currentFighterButtonPan != fighterButtonPan) {
												m_currentFighterButtonPan.SetSelected (false);	
										}

										m_currentFighterButtonPan = fighterButtonPan;
										m_currentFighterButtonPan.SetSelected (true);
										RefreshData ();
								});
								// The red dot marks a slot with an empty second missile place or
								// an empty cannon, coat or armor place while a usable item of that
								// kind (equipment types 0, 1 and 2) exists.
								bool isSlotRedDotActive = 
										(lineupSlots [i].Missile2Id == string.Empty && UIUtils.CheckUsableMissile (false, lineupSlots [i].Missile1Id)) ||
										(lineupSlots [i].CannonId == string.Empty && UIUtils.CheckUsableEquipment (false, 0)) ||
										(lineupSlots [i].CoatId == string.Empty && UIUtils.CheckUsableEquipment (false, 1)) ||
										(lineupSlots [i].ArmorId == string.Empty && UIUtils.CheckUsableEquipment (false, 2));
								fighterButtonPan.SetRedDotActive (isSlotRedDotActive);
								
								fighterButtonPan.SetActive (true);
								unlockButtonPan.SetActive (false);

								// Selection follows the fighter id when one is known and the index
								// otherwise; a match also rewrites the index, so a fighter moved
								// to another slot stays selected.
								if ((m_currentLineupSlotFighterId != string.Empty && m_currentLineupSlotFighterId == lineupSlots [i].FighterId)
										|| (m_currentLineupSlotFighterId == string.Empty && m_currentLineupSlotIndex == i)) {
										if (m_currentFighterButtonPan != null && m_currentFighterButtonPan != fighterButtonPan) {
												m_currentFighterButtonPan.SetSelected (false);	
										}
										
										m_currentFighterButtonPan = fighterButtonPan;
										m_currentFighterButtonPan.SetSelected (true);
										m_currentLineupSlotIndex = i;
								}
						} else {
								int currentIndex = i;
								// Slots 0 to 3 use the front wording and slots 4 to 7 the back
								// wording.
								unlockButtonPan.RefreshData ((i < 4), () => {
										// Taps are ignored unless IsUseMyPlayerData returns true.
										if (!GameData.Instance.IsUseMyPlayerData ()) {
												return;	
										}

										// Counts filled slots over all eight indexes, so
										// LineupSlots needs at least eight entries here.
										int lineupCount = 0;
										for (int j = 0; j < MAX_FIGHTER_SLOT_NUMBER; j++) {
												if (lineupSlots [j].FighterId != string.Empty) {
														lineupCount++;	
												}
										}

										// With one fighter placed, slots from index 2 up ignore
										// the tap, and with two placed, slots from index 3 up
										// ignore it. With one fighter in slot 0, tapping slot 1
										// opens selection but tapping slot 2 does not.
										if (currentIndex >= 2 && lineupCount == 1) {
												return;
										}

										if (currentIndex >= 3 && lineupCount == 2) {
												return;
										}
										
										Dictionary<string, object> parameters = new Dictionary<string, object> ();
										parameters ["lineupSlotId"] = lineupSlots [currentIndex].Id;
										SceneManager.Instance.ChangeToScene ("LineupFighterSelectScene", null, parameters);
								});
								// The unlock button further limits this dot to times when an empty
								// lineup slot exists.
								unlockButtonPan.SetRedDotActive (UIUtils.CheckUsableFighter (false));
								unlockButtonPan.SetActive (true);
								fighterButtonPan.SetActive (false);
						}
				}
		}

		public void InitMissileSlot ()
		{
				float moveStep = 0.75f;
				float missleStartPositionX = m_holderMissileStart.transform.localPosition.x;
				float missleStartPositionY = m_holderMissileStart.transform.localPosition.y;
				for (int i = 0; i < MAX_MISSILE_SLOT_NUMBER; i++) {
						MissileCellPan missileCellPan = new MissileCellPan ();
						GameObject missileCell = missileCellPan.Create (m_scene, m_panMissileAndEquipment);
						m_missileCellList.Add (missileCellPan);

						MissileCellEmptyPan missileCellEmptyPan = new MissileCellEmptyPan ();
						GameObject missileCellEmpty = missileCellEmptyPan.Create (m_scene, m_panMissileAndEquipment);
						m_missileCellEmptyList.Add (missileCellEmptyPan);

						// Cells zigzag from the start holder: odd indexes shift right by three
						// quarters of a cell and down by half a cell, and each row of two moves
						// down one cell. With 100 by 100 cells, index 0 sits at the start, index 1
						// at (+75, -50) and index 2 at (0, -100).
						int rowIndex = i / 2;
						int columnIndex = i % 2;
						float cellWidth = missileCell.GetComponent<RectTransform> ().rect.width;
						float cellHeight = missileCell.GetComponent<RectTransform> ().rect.height;
						float positionX = missleStartPositionX + columnIndex * cellWidth * moveStep;
						float positionY = missleStartPositionY - (rowIndex * cellHeight + columnIndex * (cellHeight / 2f));

						missileCell.transform.localPosition = new Vector2 (positionX, positionY);
						missileCellEmpty.transform.localPosition = new Vector2 (positionX, positionY);
				}
		}

		public void RefreshMissileSlot ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];
				// MissileIdList indexes the three created cell pairs, so it must hold no more than
				// three ids.
				for (int i = 0; i < lineupSlot.MissileIdList.Count; i++) {
						MissileCellPan missileCell = m_missileCellList [i];
						MissileCellEmptyPan missileCellEmpty = m_missileCellEmptyList [i];
						int index = i;

						if (lineupSlot.MissileIdList [i] != string.Empty) {
								PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
								Missile missile = playerMissiles.GetMissileByObjectId (lineupSlot.MissileIdList [i]);
								// Tapping a filled cell pushes the missile information scene with
								// the missile, the slot and the place index.
								missileCell.RefreshData (missile, () => {
										Dictionary<string, object> parameters = new Dictionary<string, object> ();
										parameters ["missile"] = missile;
										parameters ["lineupSlot"] = lineupSlot;
										parameters ["slotIndex"] = index;
										SceneManager.Instance.PushScene ("MissileInformationScene", null, parameters, true, false);
								});
								missileCell.SetActive (true);
								missileCellEmpty.SetActive (false);
						} else {
								// The third missile place shows a fixed text with no action and no
								// red dot.
								if (index == 2) {
										missileCellEmpty.RefreshData (true, TextData.Instance ["missile_unlock_in_next_version"], null);		
										missileCellEmpty.SetRedDotActive (false);
								} else {
										// Other empty places switch to the missile selection
										// scene, which is told the slot and the place index.
										missileCellEmpty.RefreshData (true, null, delegate() {
												Dictionary<string, object> parameters = new Dictionary<string, object> ();
												parameters ["lineupSlot"] = lineupSlot;
												parameters ["slotIndex"] = index;

												SceneManager.Instance.ChangeToScene ("LineupMissileSelectScene", null, parameters);						
										});
										missileCellEmpty.SetRedDotActive (UIUtils.CheckUsableMissile (false, lineupSlot.Missile1Id));
								}

								missileCellEmpty.SetActive (true);
								missileCell.SetActive (false);
						}
				}
		}

		public void InitEquipmentSlot ()
		{
				float moveStep = 0.75f;
				float equipmentStartPositionX = m_holderEquipmentStart.transform.localPosition.x;
				float equipmentStartPositionY = m_holderEquipmentStart.transform.localPosition.y;
				for (int i = 0; i < MAX_EQUIPMENT_SLOT_NUMBER; i++) {
						EquipmentCellPan equipmentCellPan = new EquipmentCellPan ();
						GameObject equipmentCell = equipmentCellPan.Create (m_scene, m_panMissileAndEquipment);
						m_equipmentCellList.Add (equipmentCellPan);

						MissileCellEmptyPan equipmentCellEmptyPan = new MissileCellEmptyPan ();
						GameObject equipmentCellEmpty = equipmentCellEmptyPan.Create (m_scene, m_panMissileAndEquipment);
						m_equipmentCellEmptyList.Add (equipmentCellEmptyPan);

						// Mirrors the missile layout, with odd indexes shifted left and up
						// instead. With 100 by 100 cells, index 1 sits at (-75, +50) and index 2
						// at (0, +100) from the start holder.
						int rowIndex = i / 2;
						int columnIndex = i % 2;
						float cellWidth = equipmentCell.GetComponent<RectTransform> ().rect.width;
						float cellHeight = equipmentCell.GetComponent<RectTransform> ().rect.height;
						float positionX = equipmentStartPositionX - columnIndex * cellWidth * moveStep;
						float positionY = equipmentStartPositionY + (rowIndex * cellHeight + columnIndex * (cellHeight / 2f));

						equipmentCell.transform.localPosition = new Vector2 (positionX, positionY);
						equipmentCellEmpty.transform.localPosition = new Vector2 (positionX, positionY);
				}
		}

		public void RefreshEquipmentSlot ()
		{
				PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
				List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
				LineupSlot lineupSlot = lineupSlots [m_currentLineupSlotIndex];
				// Same pattern as RefreshMissileSlot, except that every empty equipment place
				// opens the selection scene.
				for (int i = 0; i < lineupSlot.EquipmentIdList.Count; i++) {
						EquipmentCellPan equipmentCell = m_equipmentCellList [i];
						MissileCellEmptyPan equipmentCellEmpty = m_equipmentCellEmptyList [i];
						int index = i;

						if (lineupSlot.EquipmentIdList [i] != string.Empty) {
								PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
								Equipment equipment = playerEquipments.GetEquipmentByObjectId (lineupSlot.EquipmentIdList [i]);
								equipmentCell.RefreshData (equipment, () => {
										Dictionary<string, object> parameters = new Dictionary<string, object> ();
										parameters ["equipment"] = equipment;
										parameters ["lineupSlot"] = lineupSlot;
										parameters ["slotIndex"] = index;
										SceneManager.Instance.PushScene ("EquipmentInformationScene", null, parameters, true, false);
								});
								equipmentCell.SetActive (true);
								equipmentCellEmpty.SetActive (false);
						} else {
								// The hint text key is built from the place index, such as
								// add_equipment0 for place 0.
								equipmentCellEmpty.RefreshData (true, TextData.Instance ["add_equipment" + i], delegate() {
										Dictionary<string, object> parameters = new Dictionary<string, object> ();
										parameters ["lineupSlot"] = lineupSlot;
										parameters ["slotIndex"] = index;
										SceneManager.Instance.ChangeToScene ("LineupEquipmentSelectScene", null, parameters);						
								});
								// Place i checks usable equipment of type 2 - i, so place 0 checks
								// type 2 and place 2 checks type 0.
								equipmentCellEmpty.SetRedDotActive (UIUtils.CheckUsableEquipment (false, 2 - i));
								equipmentCellEmpty.SetActive (true);
								equipmentCell.SetActive (false);
						}
				}
		}
}
