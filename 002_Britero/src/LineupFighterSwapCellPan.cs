/*
 * Shows one filled lineup slot in a swap panel and lets the player drag its portrait onto another
 * cell to swap the two slots through the server. Create instantiates the prefab, looks up its
 * child widgets and attaches handlers to the EventTrigger entries. RefreshData then binds the slot
 * and the swap callback, and it must run before any pointer event, because the handlers read
 * m_lineupSlot. Pressing marks this slot as the dragged one on the shared LineupFighterSwapPan and
 * builds a floating copy of the portrait that follows the pointer; releasing destroys it. Dropping
 * on a cell sends the swap, and every handler returns early unless GameData.IsUseMyPlayerData is
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineupFighterSwapCellPan
{
	public GameObject ObjectInstance { get; private set; }
	
	private Image m_imgBoard;
	private Image m_imgFormationColor;
	private Text m_txtIndex;
	private Text m_txtFighterName;
	private Text m_txtFighterNickname;
	private Image m_imgTriangleBoard;
	private Text m_strLevelSign;
	private Text m_txtLevel;
	private Image m_imgFlag;
	private Image m_imgFighter;
	/// <summary>
	/// The six star images; RefreshData enables the first rating-many of them.
	/// </summary>
	private System.Collections.Generic.List<Image> m_imgStarList;
	
	private Britero.Scene m_scene;
	private int m_index;
	private LineupFighterSwapPan m_lineupFighterSwapPan;
	private LineupSlot m_lineupSlot;
	private UnityEngine.Events.UnityAction m_onSwapFighter;
	
	/// <summary>
	/// Container for the floating drag image. OnPointerDown creates it, OnDrag moves it and
	/// OnPointerUp destroys it.
	/// </summary>
	private GameObject m_tempObject;
	
	/// <summary>
	/// Index text colour for an unselected cell, restored by ChangeSelectState(false).
	/// </summary>
	private static readonly Color defaultBlueTextColor = new Color(84F/255F, 242F/255F, 232F/255F, 1F);
	
	public LineupFighterSwapCellPan()
	{
	}
	
	public GameObject Create(Britero.Scene scene, GameObject parent, int index, LineupFighterSwapPan lineupFighterSwapPan)
	{
		m_scene = scene;
		m_index = index;
		m_lineupFighterSwapPan = lineupFighterSwapPan;
		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_fighter_swap_cell", true);
		m_imgBoard = ObjectInstance.GetComponent<Image> ();
		m_imgFormationColor = Britero.Scene.FindChildObject (ObjectInstance, "img_formation_color").GetComponent<Image> ();
		m_txtIndex = Britero.Scene.FindChildObject (ObjectInstance, "txt_index").GetComponent<Text> ();
		m_txtFighterName = Britero.Scene.FindChildObject (ObjectInstance, "txt_fighter_name").GetComponent<Text> ();
		m_txtFighterNickname = Britero.Scene.FindChildObject (ObjectInstance, "txt_fighter_nickname").GetComponent<Text> ();
		m_imgTriangleBoard = Britero.Scene.FindChildObject (ObjectInstance, "img_triangle_board").GetComponent<Image> ();
		m_strLevelSign = Britero.Scene.FindChildObject (ObjectInstance, "str_level_sign").GetComponent<Text> ();
		m_txtLevel = Britero.Scene.FindChildObject (ObjectInstance, "txt_level").GetComponent<Text> ();
		m_imgFlag = Britero.Scene.FindChildObject (ObjectInstance, "img_flag").GetComponent<Image> ();
		m_imgFighter = Britero.Scene.FindChildObject (ObjectInstance, "img_fighter").GetComponent<Image> ();
		
		
		// Handlers are only attached to entries that already exist on the prefab's trigger. An
		// event type missing from the prefab is never handled.
		UnityEngine.EventSystems.EventTrigger eventTriggerImgFighter = Britero.Scene.FindChildObject (ObjectInstance, "img_fighter").GetComponent<UnityEngine.EventSystems.EventTrigger>();
		for (int i = 0; i < eventTriggerImgFighter.delegates.Count; ++ i) {
			UnityEngine.EventSystems.EventTrigger.Entry entry = eventTriggerImgFighter.delegates[i];
			switch (entry.eventID) {
			case UnityEngine.EventSystems.EventTriggerType.BeginDrag:
				entry.callback.AddListener (OnBeginDrag);
				break;
			case UnityEngine.EventSystems.EventTriggerType.Drag:
				entry.callback.AddListener (OnDrag);
				break;
			case UnityEngine.EventSystems.EventTriggerType.EndDrag:
				entry.callback.AddListener (OnEndDrag);
				break;
			case UnityEngine.EventSystems.EventTriggerType.Drop:
				entry.callback.AddListener (OnDrop);
				break;
			case UnityEngine.EventSystems.EventTriggerType.PointerDown:
				entry.callback.AddListener (OnPointerDown);
				break;
			case UnityEngine.EventSystems.EventTriggerType.PointerUp:
				entry.callback.AddListener (OnPointerUp);
				break;
			}
		}
		
		// The root trigger also takes Drop, so dropping on the cell outside the portrait still
		// reaches OnDrop.
		UnityEngine.EventSystems.EventTrigger eventTrigger = ObjectInstance.GetComponent<UnityEngine.EventSystems.EventTrigger>();
		for (int i = 0; i < eventTrigger.delegates.Count; ++ i) {
			UnityEngine.EventSystems.EventTrigger.Entry entry = eventTrigger.delegates[i];
			switch (entry.eventID) {
			case UnityEngine.EventSystems.EventTriggerType.Drop:
				entry.callback.AddListener (OnDrop);
				break;
			}
		}
		
		m_imgStarList = new System.Collections.Generic.List<Image> ();
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star1").GetComponent<Image> ());
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star2").GetComponent<Image> ());
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star3").GetComponent<Image> ());
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star4").GetComponent<Image> ());
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star5").GetComponent<Image> ());
		m_imgStarList.Add (Britero.Scene.FindChildObject (ObjectInstance, "img_star6").GetComponent<Image> ());
		
		return ObjectInstance;
	}
	
	public void RefreshData(LineupSlot lineupSlot, UnityEngine.Events.UnityAction OnSwapFighter)
	{
		m_lineupSlot = lineupSlot;
		m_onSwapFighter = OnSwapFighter;
		
		string fighterId = lineupSlot.FighterId;
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (fighterId);
		
		// Both values are cast from static data and must be boxed ints. Rating drives the edge
		// sprite, the name colours and the stars.
		int rating = (int)fighter.StaticData ["rating"];
		int flag = (int)fighter.StaticData ["country"];
		
		m_imgFormationColor.sprite = UIUtils.GetRatingFormationEdgeSprite(rating);
		
		// The stored index is zero-based, so it is shown plus one.
		m_txtIndex.text = (m_index + 1).ToString ();
		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		m_txtFighterNickname.text = fighter.GetNickName();
		m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);
		m_txtLevel.text = fighter.Level.ToString ();
		m_imgFlag.sprite = UIUtils.GetFlagSprite(flag);
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		
		// For example, a rating of 4 enables stars 0–3 and hides stars 4–5; a rating of 6 or more
		// shows all six.
		for (int i = 0; i < m_imgStarList.Count; ++ i) {
			m_imgStarList[i].enabled = (i < rating);
		}
	}
	
	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}

	public void OnBeginDrag(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}
	}
	
	public void OnDrag(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}

		// Places the floating image at the mouse position, converted to world space at depth 100
		// by the camera tagged MainCamera. It relies on m_tempObject from OnPointerDown.
		Camera camera = GameObject.FindWithTag ("MainCamera").GetComponent<Camera> ();
		Vector3 newPos = camera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 100F));
		m_tempObject.transform.position = newPos;
	}
	
	public void OnEndDrag(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}
	}
	
	public void OnDrop(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}

		// A swap happens only when a drag source exists and differs from this slot, so dropping a
		// cell on itself does nothing. The dragged slot is cleared only when the request succeeds.
		if (m_lineupFighterSwapPan.DragedLineupSlot != null && !m_lineupFighterSwapPan.DragedLineupSlot.Equals(m_lineupSlot)) {
			HttpClient.SwapLineupSlot(m_lineupFighterSwapPan.DragedLineupSlot.Id, m_lineupSlot.Id, delegate(LitJson.JsonData jsonData) {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				
				// The callback given to RefreshData refreshes the panel after the swap.
				m_onSwapFighter();
				
				m_lineupFighterSwapPan.DragedLineupSlot = null;
			}, null);
		}
	}
	
	public void OnPointerDown(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}

		ChangeSelectState(true);
		
		// Records this slot on the shared panel so that the cell that receives the drop knows the
		// source.
		m_lineupFighterSwapPan.DragedLineupSlot = m_lineupSlot;
		
		// A new object holds the selection effect and the drag image, so that OnPointerUp can
		// destroy them together.
		m_tempObject = new GameObject ();
		m_scene.InstantiatePrefab (m_tempObject, "UIEffects/eff_ui_fighter_selected", true);
		
		GameObject gameObject = new GameObject ();
		gameObject.tag = "DragFighter";
		gameObject.AddComponent("CanvasGroup");
		CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		// The image does not block raycasts, so the pointer reaches the cell underneath it and
		// that cell's Drop event can fire.
		canvasGroup.blocksRaycasts = false;
		gameObject.AddComponent("Image");
		Image img = gameObject.GetComponent<Image> ();
		img.sprite = m_imgFighter.sprite;
		
		img.rectTransform.sizeDelta = new Vector2 (m_imgFighter.rectTransform.sizeDelta.x, m_imgFighter.rectTransform.sizeDelta.y);
		

		gameObject.transform.SetParent (m_tempObject.transform);
		
		// The container is parented next to the portrait to copy its local position and scale. It
		// is then moved under the scene root with its world position kept, so it is not clipped or
		// moved with the cell.
		m_tempObject.transform.SetParent (m_imgFighter.transform.parent);
		m_tempObject.transform.localPosition = new Vector3 (m_imgFighter.transform.localPosition.x, m_imgFighter.transform.localPosition.y, m_imgFighter.transform.localPosition.z);
		m_tempObject.transform.localScale = new Vector3 (m_imgFighter.transform.localScale.x, m_imgFighter.transform.localScale.y, m_imgFighter.transform.localScale.z);
		m_tempObject.transform.SetParent (m_scene.RootObject.transform, true);

	}
	public void OnPointerUp(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}

		ChangeSelectState(false);
		
		// Destroying the container also destroys its child image and the effect.
		GameObject.Destroy (m_tempObject.gameObject);

	}
	
	/// <summary>
	/// Selection swaps the cell's colours: a white board, black text and stars, and a
	/// half-transparent portrait. Deselecting restores the colours RefreshData uses, with the
	/// rating colour for the names and the blue colour for the index.
	/// </summary>
	public void ChangeSelectState(bool isSelect)
	{
		string fighterId = m_lineupSlot.FighterId;
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (fighterId);

		int rating = (int)fighter.StaticData ["rating"];
		int flag = (int)fighter.StaticData ["country"];

		if (isSelect) {
			m_imgBoard.color = Color.white;
			m_txtIndex.color = Color.black;
			m_txtFighterName.color = Color.black;
			m_txtFighterNickname.color = Color.black;
			m_imgTriangleBoard.color = Color.white;
			m_strLevelSign.color = Color.black;
			m_txtLevel.color = Color.black;
			m_imgFighter.color = new Color(1F, 1F, 1F, 0.5F);
			
			for (int i = 0; i < m_imgStarList.Count; ++ i) {
				m_imgStarList[i].color = Color.black;
			}
		} else {
			m_imgBoard.color = Color.black;
			m_txtIndex.color = defaultBlueTextColor;
			m_txtFighterName.color = UIUtils.GetRatingColor(rating);
			m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);
			m_imgTriangleBoard.color = Color.black;
			m_strLevelSign.color = Color.white;
			m_txtLevel.color = Color.white;
			m_imgFighter.color = new Color(1F, 1F, 1F, 1F);
			
			for (int i = 0; i < m_imgStarList.Count; ++ i) {
				m_imgStarList[i].color = Color.white;
			}
		}
	}
}
