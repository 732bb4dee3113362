/*
 * Lets the player pick fighters and materials to feed into one research entry, then sends that
 * choice to the server. Enter reads the research index, clears the selection and calls
 * RefreshData, which rebuilds both scrolling grids and the shared ResearchButtonPan. Each cell's
 * handler adds to or removes from m_selectedFighterList or m_selectedMaterialMap, then refreshes
 * the pan with the selection so it can preview the result. The confirm button turns the selection
 * into JSON and calls HttpClient.UpgradeResearch. On reply it updates the player data and rebuilds
 * everything.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;
using LitJson;

public class ResearchDetailScene : Scene
{
	private ScrollRect m_scrollFighter;
	private ScrollRect m_scrollMaterial;
	private GameObject m_panDownIconUpRight;
	private GameObject m_panDownIconUpLeft;
	private GameObject m_panDownIconDownRight;
	private GameObject m_panDownIconDownLeft;
	private GameObject m_panResearchModeButton;
	private ResearchButtonPan m_researchButtonPan;
	/// <summary>
	/// Index into the player's research list, taken from the "index" entry that Enter receives.
	/// Every level check, pan refresh and confirm request uses it.
	/// </summary>
	private int m_index;
	/// <summary>
	/// Selected fighters. A fighter appears here at most once, because tapping it again removes it.
	/// </summary>
	private List<Fighter> m_selectedFighterList;
	/// <summary>
	/// Selected materials, each mapped to how many units are chosen. A stored count stays between 1
	/// and the material's Count, and the key is removed rather than left at 0.
	/// </summary>
	private Dictionary<FighterMaterial, int> m_selectedMaterialMap;

	/// <summary>
	/// Cell lists for the two scroll views. They are bound to their ScrollRect in Create, refilled
	/// by RefreshData and unloaded in DidOut.
	/// </summary>
	private DynamicList m_contentFighterList = new DynamicList();
	private DynamicList m_contentMaterialList = new DynamicList();

	public ResearchDetailScene()
	{
		CacheGroupName = "research";
	}
	
	public override GameObject Create()
	{
		//load scene
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Research/research_detail");

		//get controls
		m_scrollFighter = FindChildObject ("scroll_fighter").GetComponent<ScrollRect> ();
		m_scrollMaterial = FindChildObject ("scroll_material").GetComponent<ScrollRect> ();
		m_panDownIconUpRight = FindChildObject ("pan_down_icon_up_right");
		m_panDownIconUpLeft = FindChildObject ("pan_down_icon_up_left");
		m_panDownIconDownRight = FindChildObject ("pan_down_icon_down_right");
		m_panDownIconDownLeft = FindChildObject ("pan_down_icon_down_left");
		m_panResearchModeButton = FindChildObject ("research_mode_button");
		m_contentFighterList.SetScrollRect (m_scrollFighter);
		m_contentMaterialList.SetScrollRect (m_scrollMaterial);

		//add listeners
		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		});

		// This single pan shows the research entry and is refreshed with the current selection
		// after every change. It also supplies GetUpdatedLevel, which the cell handlers use for
		// their level checks.
		m_researchButtonPan = new ResearchButtonPan ();
		m_researchButtonPan.Create (this, FindChildObject ("holder_research_information"));

		// The collections are created once here and only cleared afterwards, so every cell handler
		// refers to the same two objects.
		m_selectedFighterList = new List<Fighter> ();
		m_selectedMaterialMap = new Dictionary<FighterMaterial, int> ();

		// A confirm with nothing selected only shows a prompt and sends no request.
		AddButtonAction ("btn_confirm", delegate {

			//check if player has chosen
			if(m_selectedFighterList.Count == 0 && m_selectedMaterialMap.Count == 0)
			{
				GameObject o = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
				o.AddComponent<PromptUpdate>();
				o.SendMessage("init", TextData.Instance["please_choose_fighter_or_material"]);
				return;
			}

			// The research is looked up through m_index at confirm time, so it follows the
			// player's current research list.
			Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[m_index];
			string researchId = research.Id;

			//convert selected content to json
			JsonData fighterIdListData = new JsonData();
			// Setting the array type up front keeps the payload an array even when no fighter is
			// selected.
			fighterIdListData.SetJsonType(JsonType.Array);
			for(int i=0;i<m_selectedFighterList.Count;i++)
			{
				fighterIdListData.Add(m_selectedFighterList[i].Id);
			}
			// The selection is cleared as soon as the payload is built, before the server replies.
			// The reply handler clears it again and rebuilds the lists.
			m_selectedFighterList.Clear();

			JsonData materialIdMap = new JsonData();
			// Each selected material becomes an object such as {"id": ..., "count": 2} in this
			// array.
			materialIdMap.SetJsonType(JsonType.Array);
			foreach(KeyValuePair<FighterMaterial, int> pair in m_selectedMaterialMap)
			{
				JsonData data = new JsonData();
				data["id"] = pair.Key.Id;
				data["count"] = pair.Value;
				materialIdMap.Add(data);
			}
			m_selectedMaterialMap.Clear();

			//upgrade research
			HttpClient.UpgradeResearch(researchId, fighterIdListData, materialIdMap, delegate(JsonData jsonData) {
				// On success the effect plays on the research pan. UpdateAll then loads the
				// returned player data, so the RefreshData call below draws the new state.
				UIUtils.AddUIEffect(this, m_researchButtonPan.ObjectInstance, "eff_fighter_research", 0, 0, 2);

				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

				//clear selected cell
				m_selectedFighterList.Clear();
				m_selectedMaterialMap.Clear();
				RefreshData();
			});
				});//end of AddButtonAction("btn_confirm")
	

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// The cast needs data to hold a boxed int under "index", which is what ResearchListScene
		// passes. A missing key or a value of another type throws here.
		m_index = (int)data["index"];
		// Any selection left over from an earlier visit is dropped before the lists are rebuilt.
		m_selectedFighterList.Clear ();
		m_selectedMaterialMap.Clear ();

		RefreshData ();
	}

	public override void Exit()
	{
		// Exit only starts the "out" animation trigger. Hiding the scene and unloading the cell
		// lists happen in DidOut.
		act.SetTrigger ("out");
	}

	public override void DidOut ()
	{
		Hide();
		UnloadList ();
	}

	private void UnloadList()
	{
		m_contentFighterList.UnloadList ();
		m_contentMaterialList.UnloadList ();
	}

	private void RefreshData()
	{
		// Passing null selections makes the pan show the research with no preview.
		m_researchButtonPan.RefreshData (m_index, null, null, null);
		FillFighterList ();
		FillMaterialList ();
	}

	private void FillFighterList()
	{
		// The create function is set before ClearList, so the refilled cells are built by
		// CreateFighterUICell.
		m_contentFighterList.CreateCellUIFunc = CreateFighterUICell;
		m_contentFighterList.ClearList ();

		PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		// Sorting by rating, highest first, sets the order in which cells are laid out.
		playerFighters.Sort (Fighter.SortByRatingDescFunc);
		List<Fighter> list = playerFighters.Fighters;
		List<Fighter> fighterList = new List<Fighter>();

		for (int i = 0; i < list.Count; i++) 
		{
			Fighter fighter = list[i];
			// Only fighters with no lineup slot and no wing position (index -1) are offered for
			// research.
			if(fighter.LineupSlotId == string.Empty && fighter.WingPositionIndex ==-1)
			{
				fighterList.Add(fighter);
			}	
		}
			
		//get screen and button settings
		float scaledWidth = m_scrollFighter.transform.GetComponent<RectTransform> ().rect.width;
		float scaledHeight = m_scrollFighter.transform.GetComponent<RectTransform> ().rect.height;
		
		float columnSpacing = 10;
		GameObject buttonPrefab = PrefabManager.Instance.GetPrefab("UI/Research/research_fighter_button") as GameObject;
		float buttonWidth = buttonPrefab.GetComponent<RectTransform>().rect.width;
		float buttonHeight = buttonPrefab.GetComponent<RectTransform>().rect.height;

		for(int i=0;i< fighterList.Count;i++)
		{
			// Cells fill column by column, with three rows per column. For example, index 4 goes
			// to column 1, row 1.
			int column = i / 3;
			int row = i % 3;

			float x = column * (buttonWidth + columnSpacing);
			// Rows sit a third of the view height apart, centred on the vertical middle. With a
			// height of 300, row 0 is at y 100, row 1 at 0 and row 2 at -100.
			float y = scaledHeight / 3.0f * -1 * (row - 1);
			m_contentFighterList.AddCell(fighterList[i], x, y, buttonWidth, buttonHeight, 0f, 0.5f);
		}

		// Integer division gives the column count. Seven fighters give 6/3+1 = 3 columns. With no
		// fighters, -1/3 truncates to 0, so one column is still reserved.
		float totalSpaceX = (fighterList.Count - 1)/3 + 1;
		// The width is columns times (button width plus spacing), plus one more spacing. It is
		// never less than the view width, so a short list does not shrink the content.
		totalSpaceX = totalSpaceX * (buttonWidth + columnSpacing) + columnSpacing;
		totalSpaceX = totalSpaceX > scaledWidth ? totalSpaceX : scaledWidth;

		// Only the content width changes; the content keeps its current height.
		m_contentFighterList.EndFillList (new Vector2(totalSpaceX, m_scrollFighter.content.sizeDelta.y));

		// Ties the two arrow icons to this scroll view's position.
		UIUtils.SetScrollRrectListener (m_scrollFighter, m_panDownIconUpRight, m_panDownIconUpLeft);
	}

	/// <summary>
	/// Builds one fighter cell at the position computed in FillFighterList. Its handler toggles the
	/// fighter in the selection, and both the cell and its minus button use it.
	/// </summary>
	private GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
	{
		float x = cell.x;
		float y = cell.y;
		Fighter fighter = cell.cellData as Fighter;

		ResearchFighterButtonPan buttonPan = new ResearchFighterButtonPan ();
		GameObject o = buttonPan.Create (this, parent);
		buttonPan.RefreshData (fighter, delegate {

			//check if is selected
			if(m_selectedFighterList.Contains(fighter))
			{
				m_selectedFighterList.Remove(fighter);
				buttonPan.ChangeSelectState(false);
				m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);
			}
			else
			{
				//check if level over behind research
				int level = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
				// GetUpdatedLevel works from the selection before this fighter is added, and
				// element 1 is read as the level the research would reach. Selecting is refused
				// once that level is equal to or above the player's level.
				long[] oriLevels = m_researchButtonPan.GetUpdatedLevel(m_index, m_selectedFighterList, m_selectedMaterialMap);
				int newLevel = (int)oriLevels[1];
				if( newLevel >= level)
				{
					UIUtils.ShowPrompt(this, "research_large_than_player_level");
				}
				else if( fighter.Exp > 0)
				{
					UIUtils.ShowMessageBoxTwoButton (TextData.Instance ["research_fighter_level_warning"], delegate {

						SceneManager.Instance.PopScene();

						m_selectedFighterList.Add(fighter);
						buttonPan.ChangeSelectState(true);
						m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);

					});
				}
				else if((int)fighter.StaticData["rating"] == 5)
				{
					UIUtils.ShowMessageBoxTwoButton(TextData.Instance["research_fighter_rating_warning"], delegate {

						SceneManager.Instance.PopScene();
						
						m_selectedFighterList.Add(fighter);
						buttonPan.ChangeSelectState(true);
						m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);

					});
				}
				else
				{
					// Any other fighter is selected at once.
					m_selectedFighterList.Add(fighter);
					buttonPan.ChangeSelectState(true);
					m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);
				}
			}
		});
		o.transform.localPosition = new Vector2 (x, y);

		return o;
	}

	private void FillMaterialList()
	{
		m_contentMaterialList.CreateCellUIFunc = CreateMaterialUICell;
		m_contentMaterialList.ClearList ();
		
		PlayerFighterMaterials playerFighterMaterials = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials;
		playerFighterMaterials.Sort(FighterMaterial.SortByRatingDescFunc);
		List<FighterMaterial> materialList = playerFighterMaterials.Materials;

		//get screen and button settings
		float scaledWidth = m_scrollMaterial.transform.GetComponent<RectTransform> ().rect.width;
		float scaledHeight = m_scrollMaterial.transform.GetComponent<RectTransform> ().rect.height;
		
		float columnSpacing = 10;
		GameObject buttonPrefab = PrefabManager.Instance.GetPrefab("UI/Research/research_material_button") as GameObject;
		RectTransform rectTransform = buttonPrefab.GetComponent<RectTransform>();
		float buttonWidth = rectTransform.rect.width;
		float buttonHeight = rectTransform.rect.height;
		// Material cells use the prefab's own anchor midpoint, whereas fighter cells are added
		// with the fixed anchor (0, 0.5).
		float anchorX = (rectTransform.anchorMin.x + rectTransform.anchorMax.x)/2f;
		float anchorY = (rectTransform.anchorMin.y + rectTransform.anchorMax.y)/2f;
		
		for(int i=0;i< materialList.Count;i++)
		{
			int column = i / 3;
			int row = i % 3;
			
			float x = column * (buttonWidth + columnSpacing);
			float y = scaledHeight / 3.0f * -1 * (row - 1);
			m_contentMaterialList.AddCell(materialList[i], x, y, buttonWidth, buttonHeight, anchorX, anchorY);
		}
		
		// This uses the same column sizing as the fighter list. For example, 4 materials give 2
		// columns.
		float totalSpaceX = (materialList.Count - 1)/3 + 1;
		totalSpaceX = totalSpaceX * (buttonWidth + columnSpacing) + columnSpacing;
		totalSpaceX = totalSpaceX > scaledWidth ? totalSpaceX : scaledWidth;

		m_contentMaterialList.EndFillList (new Vector2(totalSpaceX, m_scrollMaterial.content.sizeDelta.y));

		UIUtils.SetScrollRrectListener (m_scrollMaterial, m_panDownIconDownRight, m_panDownIconDownLeft);
	}

	/// <summary>
	/// Builds one material cell with two handlers. The main button raises the chosen amount by one
	/// and the minus button lowers it. Both buttons can repeat while held, so every step goes
	/// through these checks.
	/// </summary>
	private GameObject CreateMaterialUICell(GameObject parent, DynamicListCell cell)
	{
		float x = cell.x;
		float y = cell.y;
		FighterMaterial material = cell.cellData as FighterMaterial;

		ResearchMaterialButtonPan buttonPan = new ResearchMaterialButtonPan ();
		GameObject o = buttonPan.Create (this, parent);
		buttonPan.RefreshData (material, delegate {

			//check if level over behind research

			int level = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
			// The level check runs before every increase, including increases for a material that
			// is already selected.
			long[] oriLevels = m_researchButtonPan.GetUpdatedLevel(m_index, m_selectedFighterList, m_selectedMaterialMap);
			int newLevel = (int)oriLevels[1];
			if( newLevel >= level)
			{
				UIUtils.ShowPrompt(this, "research_large_than_player_level");
			}
			else
			{

				//check if is selected
				int count = 1;
				if(m_selectedMaterialMap.ContainsKey(material))
				{
					count = m_selectedMaterialMap[material];
					// The amount only goes up while it fits the owned Count. With Count 3 and 3
					// already chosen, the next tap changes nothing. The label then shows what is
					// left, Count minus chosen.
					if(++count <= material.Count)
					{
						m_selectedMaterialMap[material] = count;
						buttonPan.ChangeSelectState(true, material.Count - count);
						m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);
					}
				}
				else if((int)material.DummyFighter.StaticData["rating"] == 5)
				{
					UIUtils.ShowMessageBoxTwoButton(TextData.Instance["research_material_rating_warning"], delegate {
						
						SceneManager.Instance.PopScene();
						
						m_selectedMaterialMap.Add(material, count);
						buttonPan.ChangeSelectState(true, material.Count - count);
						m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);

					});
				}
				else
				{
					m_selectedMaterialMap.Add(material, count);
					buttonPan.ChangeSelectState(true, material.Count - count);
					m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);
				}
			}

		}, delegate {
			// Does nothing for a material that is not in the map. Going from 2 to 1 keeps the
			// material selected. Going from 1 to 0 removes the key, deselects the cell and shows
			// the full Count again.
			if(m_selectedMaterialMap.ContainsKey(material))
			{
				int amount = m_selectedMaterialMap[material];
				if(--amount > 0)
				{
					m_selectedMaterialMap[material] = amount;
					buttonPan.ChangeSelectState(true, material.Count - amount);
				}
				else
				{
					m_selectedMaterialMap.Remove(material);
					buttonPan.ChangeSelectState(false, material.Count - amount);
				}
				m_researchButtonPan.RefreshData (m_index, m_selectedFighterList, m_selectedMaterialMap, null);
			}
		});
		o.transform.localPosition = new Vector2 (x, y);
		
		return o;
	}

}
