/*
 * Shows the player's fighters that sit in neither a lineup slot nor a wing position, in a grid of
 * three rows that scrolls sideways, with three toggles that change the sort order. Create builds
 * the UI and must run before Enter, because Enter writes to the label and toggle fields that
 * Create looks up. Enter reads the data dictionary to pick a mode. A "lineupSlotId" key means the
 * chosen fighter fills that slot, and a "wingPositionIndex" key means it fills that wing position
 * and the list can be sorted by partnership. Each toggle handler sorts the player's fighters and
 * rebuilds the DynamicList, which builds each button through CreateFighterUICell. Tapping a button
 * sends a server request, merges the reply into player data and goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LineupFighterSelectScene : Britero.Scene
{
	public LineupFighterSelectScene()
		: base()
	{
		CacheGroupName = "lineup";
	}
	
	/// <summary>
	/// FillFighterList works out the cell positions, and CreateFighterUICell builds the GameObject
	/// for each cell.
	/// </summary>
	private DynamicList m_contentList = new DynamicList();
	private Toggle m_toggleDefault;
	private Toggle m_toggleRating;
	private Toggle m_toggleLevel;
	private Text m_strDefault;
	private Text m_strRating;
	private Text m_strLevel;
	private ScrollRect m_scrollRect;
	/// <summary>
	/// Label colour for a toggle that is not selected; the selected toggle's label turns black.
	/// </summary>
	private static readonly Color defaultToggleTextColor = new Color(1f, 249F/255F, 186F/255F, 1F);
	
	public override GameObject Create()
	{
		// The prefab is placed under the game canvas, and every FindChildObject lookup below
		// searches this new hierarchy.
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_fighter_select");

		m_toggleDefault = FindChildObject("toggle_default").GetComponent<Toggle> ();
		m_toggleRating = FindChildObject("toggle_rating").GetComponent<Toggle> ();
		m_toggleLevel = FindChildObject("toggle_level").GetComponent<Toggle> ();

		m_strDefault = FindChildObject("str_default").GetComponent<Text> ();
		m_strRating = FindChildObject("str_rating").GetComponent<Text> ();
		m_strLevel = FindChildObject("str_level").GetComponent<Text> ();

		m_scrollRect = FindChildObject ("scroll_rect").GetComponent<ScrollRect> ();
		
		AddToggleAction (m_toggleDefault, OnToggleDefault);
		AddToggleAction (m_toggleRating, OnToggleRating);
		AddToggleAction (m_toggleLevel, OnToggleLevel);
		
		// Binds the list to the scroll rect, so that cells are placed in its content object.
		m_contentList.SetScrollRect (m_scrollRect);
		
		AddButtonAction("btn_back", delegate {
			Britero.SceneManager.Instance.GoBack();
		}, true);

		m_currentFilter = FilterType.Default;

		return RootObject;
	}

	/// <summary>
	/// Records which toggle is active, and so which sort function the list uses.
	/// </summary>
	private enum FilterType
	{
		Default = 0,
		Rating,
		Level
	}

	private FilterType m_currentFilter;
	/// <summary>
	/// The two mode flags are set separately in Enter. If both keys are present, the cell action
	/// takes the lineup branch.
	/// </summary>
	private string m_lineupSlotId;
	private int m_wingPositionIndex;
	private bool m_isLineup;
	private bool m_isWingPosition;
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
		
		Britero.SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
		Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

		m_currentFilter = FilterType.Default;

		// The data dictionary must not be null, because ContainsKey is called on it directly.
		if (data.ContainsKey("lineupSlotId")) {
			m_lineupSlotId = (string)data["lineupSlotId"];
			m_isLineup = true;
		} else {
			m_isLineup = false;
		}

		if (data.ContainsKey("wingPositionIndex")) {
			// The cast only works if the value is a boxed int.
			m_wingPositionIndex = (int)data["wingPositionIndex"];
			m_isWingPosition = true;
			// In wing mode the second toggle sorts by partnership, so its label is changed to
			// match.
			m_strRating.text = TextData.Instance["partnership"];
		} else {
			m_isWingPosition = false;
			m_strRating.text = TextData.Instance["rating"];
		}

		PlayerFighters fighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		if (m_isWingPosition) {
			string wingFigherId = GameData.Instance.CurrentPlayerData.mPlayerWingPositions.GetFighterIdByIndex (m_wingPositionIndex);
			Fighter wingFighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (wingFigherId);
			// This is the baseline, taken with no fighter and no wing fighter. Each fighter stores
			// the count for (fighter, wingFighter) minus this baseline. For example, a baseline of
			// 4 and a paired count of 7 gives 3. The values are written onto the shared Fighter
			// objects and are only recomputed in wing mode.
			int allFighterParnershipCountForInitFighter = Fighter.GetAllFighterPartnershipCount (null, null);
			for (int i = 0; i < fighters.Fighters.Count; ++ i) {
				Fighter fighter = fighters.Fighters [i];
				fighter.DiffPartnershipCount = Fighter.GetAllFighterPartnershipCount (fighter, wingFighter) - allFighterParnershipCountForInitFighter;
			}
		}

		// Resets to the Default toggle, which sorts the fighters and fills the list for the
		// current mode.
		ChangeFilter (m_currentFilter);
	}
	
	public override void Exit()
	{
		// Only starts the "out" trigger; hiding and unloading the list happen in DidOut.
		act.SetTrigger("out");
	}
	
	public override void DidOut ()
	{
		Hide();
		UnloadList();
	}
	
	private void UnloadList()
	{
		m_contentList.UnloadList ();
	}
	
	private void FillFighterList()
	{
		// The cell factory is assigned on every fill, and ClearList drops the old cells before the
		// new ones are added.
		m_contentList.CreateCellUIFunc = CreateFighterUICell;
		m_contentList.ClearList ();
		
		RectTransform scrollRectTransform = m_scrollRect.transform as RectTransform;
		Rect scrollRectSize = scrollRectTransform.rect;
		float scrollRectHeight = scrollRectSize.height;
		
		// The button prefab is loaded here only to read its size and anchors for the layout; the
		// instances are created later in CreateFighterUICell.
		GameObject fighterButtonPrefab = Britero.PrefabManager.Instance.GetPrefab ("UI/Fighter/pan_btn_fighter") as GameObject;
		RectTransform fighterButtonRectTransform = fighterButtonPrefab.GetComponent<RectTransform> ();
		float fighterButtonWidth = fighterButtonRectTransform.rect.width;
		float fighterButtonHeight = fighterButtonRectTransform.rect.height;
		
		float fighterContentAnchorX = (fighterButtonRectTransform.anchorMin.x + fighterButtonRectTransform.anchorMax.x)/2;
		float foghterContentAnchorY = (fighterButtonRectTransform.anchorMin.y + fighterButtonRectTransform.anchorMax.y)/2;
		
		PlayerFighters fighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		List<Fighter> allFighters = fighters.Fighters;
		List<Fighter> temp = new List<Fighter> ();
		for (int i = 0; i < allFighters.Count; ++ i) {
			// Keeps only fighters whose LineupSlotId is null or empty and whose WingPositionIndex
			// is -1.
			if (allFighters [i].LineupSlotId == null || allFighters [i].LineupSlotId == string.Empty) {

				//根据情况添加
				if (allFighters [i].WingPositionIndex == -1){
					temp.Add (allFighters [i]);
				}

			}
		}
		int fighterNum = temp.Count;
		// The grid always has three rows, so columns = ceil(n / 3). For example, 7 fighters gives
		// 3 columns.
		int columnCount = Mathf.CeilToInt ((float)fighterNum / 3);
		
		float horizontalMargin = 10;
		float verticalMargin = 15;
		// Content width = columns × (button width + 10) + 10. For example, a button 100 wide and 3
		// columns gives 340.
		float fighterContentAnchorWidth = columnCount * (fighterButtonWidth + horizontalMargin) + horizontalMargin;
		
		float fighterContentPosX = 0f;
		float fighterContentPosY = 0f;
		
		for (int i = 0; i < fighterNum; ++ i) {
			
			// Despite the names, cowIndex is the column and rowIndex is the row. The grid fills
			// top to bottom and then moves one column right, so i = 4 lands in column 1, row 1.
			int cowIndex = i / 3;
			int rowIndex = i % 3;
			
			// X is the centre of the column. With a button 100 wide, column 1 gives 50 + 110 =
			// 160.
			fighterContentPosX = fighterButtonWidth/2 + cowIndex * (fighterButtonWidth + horizontalMargin);
			// Y starts at the top edge of the scroll area and moves down by the button height plus
			// 15 for each row. With a scroll height of 400 and a button height of 120, row 0 gives
			// 140 and row 1 gives 5.
			fighterContentPosY = scrollRectHeight/2 - (fighterButtonHeight/2 + rowIndex * (fighterButtonHeight + verticalMargin));
			
			m_contentList.AddCell (temp [i], fighterContentPosX, fighterContentPosY, fighterButtonWidth, fighterButtonHeight, fighterContentAnchorX, foghterContentAnchorY);
		}
		
		float scrollRectWidth = ((RectTransform)m_scrollRect.transform).rect.width;
		
		//scroll rect的content宽度
		fighterContentAnchorWidth = fighterContentAnchorWidth < scrollRectWidth ? scrollRectWidth : fighterContentAnchorWidth;
		// The content keeps its current height; only its width comes from the layout.
		m_contentList.EndFillList (new Vector2 (fighterContentAnchorWidth, m_scrollRect.content.sizeDelta.y), -1);
	}
	
	private GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
	{
		// These are the positions that FillFighterList passed to AddCell.
		float fighterContentPosX = cell.x;
		float fighterContentPosY = cell.y;
		
		Fighter fighter = cell.cellData as Fighter;
		
		// This prefab is only used to copy its local rotation onto the button instance.
		GameObject fighterCellPrefab = Britero.PrefabManager.Instance.GetPrefab ("UI/Fighter/fighter_list_cell") as GameObject;
		
		GameObject fighterButtonGameObject = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/pan_btn_fighter", true);
		fighterButtonGameObject.transform.localRotation = new Quaternion (fighterCellPrefab.transform.localRotation.x, fighterCellPrefab.transform.localRotation.y, fighterCellPrefab.transform.localRotation.z, fighterCellPrefab.transform.localRotation.w);
		
		FighterButton fighterButton = new FighterButton ();
		fighterButton.Create (fighterButtonGameObject);
		fighterButton.RefreshData (fighter);
		// Lineup mode is checked before wing mode. If neither flag is set, a tap does nothing.
		fighterButton.SetButtonAction(delegate {
			if (m_isLineup) {
				HttpClient.UpdateLineupSlotFighter(m_lineupSlotId, fighter.Id, delegate(LitJson.JsonData jsonData) {
					LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId (m_lineupSlotId);
					// The old missile id is read from the same LineupSlot reference before
					// UpdateAll and read again after it. If they differ, a prompt appears after
					// going back.
					string slot2MissileIdOld = lineupSlot.Missile2Id;
					
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
					
					string slot2MissileIdNew = lineupSlot.Missile2Id;
					
					Britero.SceneManager.Instance.GoBack();
					
					if (!slot2MissileIdOld.Equals (slot2MissileIdNew)) {
						UIUtils.ShowPrompt(null, "same_round_missile_be_removed");
					}
				}, null);
			} else if (m_isWingPosition) {
				// Assigns the fighter to the wing position, then refreshes player data from the
				// reply and returns.
				HttpClient.UpdateWingPosition(fighter.Id, m_wingPositionIndex, delegate(LitJson.JsonData jsonData) {
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
					Britero.SceneManager.Instance.GoBack();
				}, null);
			}
		});

		// Shows the partnership difference that Enter stored on each fighter. That value is only
		// filled in wing mode.
		if (m_isWingPosition) {
			string wingFigherId = GameData.Instance.CurrentPlayerData.mPlayerWingPositions.GetFighterIdByIndex (m_wingPositionIndex);
			Fighter wingFighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (wingFigherId);
			fighterButton.SetPartnershipCount (fighter.DiffPartnershipCount);
		}
		
		fighterButtonGameObject.transform.localPosition = new Vector2 (fighterContentPosX, fighterContentPosY);
		
		return fighterButtonGameObject;
	}
	
	/// <summary>
	/// Calls all three handlers. The selected one sorts and refills; the other two only clear their
	/// toggle and reset their label colour.
	/// </summary>
	private void ChangeFilter(FilterType filterType)
	{
		OnToggleDefault (filterType == FilterType.Default);
		OnToggleRating (filterType == FilterType.Rating);
		OnToggleLevel (filterType == FilterType.Level);
	}
	
	/// <summary>
	/// Also registered as the toggle's action in Create. Turning it on sorts with Fighter.SortFunc
	/// and refills; turning it off only restyles the toggle.
	/// </summary>
	private void OnToggleDefault(bool isOn)
	{
		if (isOn) {
			m_toggleDefault.isOn = true;
			
			m_currentFilter = FilterType.Default;
			
			m_strDefault.color = Color.black;
			
			PlayerFighters fighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
			// Sorts the player's PlayerFighters, and FillFighterList then reads the fighters in
			// that order.
			fighters.Sort (Fighter.SortFunc);
			FillFighterList();
		} else {
			m_toggleDefault.isOn = false;
			
			m_strDefault.color = defaultToggleTextColor;
		}
	}
	
	private void OnToggleRating(bool isOn)
	{
		if (isOn) {
			m_toggleRating.isOn = true;
			
			m_currentFilter = FilterType.Rating;
			
			m_strRating.color = Color.black;
			
			PlayerFighters fighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;

			// In wing mode this toggle sorts by partnership, which matches the label set in Enter.
			if (m_isWingPosition) {
				fighters.Sort (Fighter.SortByPartnershipFunc);
			} else {
				fighters.Sort (Fighter.SortByRatingFunc);
			}

			FillFighterList();
		} else {
			m_toggleRating.isOn = false;
			
			m_strRating.color = defaultToggleTextColor;
		}
	}
	
	private void OnToggleLevel(bool isOn)
	{
		if (isOn) {
			m_toggleLevel.isOn = true;
			
			m_currentFilter = FilterType.Level;
			
			m_strLevel.color = Color.black;
			
			PlayerFighters fighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
			// Sorts by level and rebuilds the list.
			fighters.Sort (Fighter.SortByLevelFunc);
			FillFighterList();
		} else {
			m_toggleLevel.isOn = false;
			
			m_strLevel.color = defaultToggleTextColor;
		}
	}
}
