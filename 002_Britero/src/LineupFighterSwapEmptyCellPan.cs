/*
 * Shows an empty lineup slot in the swap panel, with only its one-based index and blank content,
 * and accepts a fighter dropped from a filled cell. Create instantiates the prefab and attaches
 * OnDrop to the Drop entries of the root EventTrigger. RefreshData binds the slot and the swap
 * callback, and must run before a drop arrives. A drop sends a swap request between the dragged
 * slot and this slot, then refreshes player data, runs the callback and clears the dragged slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineupFighterSwapEmptyCellPan
{
	public GameObject ObjectInstance { get; private set; }
	
	private Text m_txtIndex;
	private Text m_txtContent;
	
	private int m_index;
	private LineupFighterSwapPan m_lineupFighterSwapPan;
	private LineupSlot m_lineupSlot;
	private UnityEngine.Events.UnityAction m_onSwapFighter;
	
	public LineupFighterSwapEmptyCellPan()
	{
	}
	
	public GameObject Create(Britero.Scene scene, GameObject parent, int index, LineupFighterSwapPan lineupFighterSwapPan)
	{
		m_index = index;
		m_lineupFighterSwapPan = lineupFighterSwapPan;
		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_fighter_swap_empty_cell", true);
		m_txtIndex = Britero.Scene.FindChildObject (ObjectInstance, "txt_index").GetComponent<Text> ();
		m_txtContent = Britero.Scene.FindChildObject (ObjectInstance, "txt_content").GetComponent<Text> ();
		
		UnityEngine.EventSystems.EventTrigger eventTrigger = ObjectInstance.GetComponent<UnityEngine.EventSystems.EventTrigger>();
		for (int i = 0; i < eventTrigger.delegates.Count; ++ i) {
			UnityEngine.EventSystems.EventTrigger.Entry entry = eventTrigger.delegates[i];
			switch (entry.eventID) {
			case UnityEngine.EventSystems.EventTriggerType.Drop:
				entry.callback.AddListener (OnDrop);
				break;
			}
		}
		return ObjectInstance;
	}
	
	public void RefreshData(LineupSlot lineupSlot, UnityEngine.Events.UnityAction OnSwapFighter)
	{
		m_lineupSlot = lineupSlot;
		m_onSwapFighter = OnSwapFighter;
		
		m_txtIndex.text = (m_index + 1).ToString ();
		m_txtContent.text = string.Empty;
	}
	
	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}

	public void OnDrop(UnityEngine.EventSystems.BaseEventData data)
	{
		if (!GameData.Instance.IsUseMyPlayerData ()) {
			return;
		}

		// With no drag source, a drop is ignored. Unlike the filled cell, there is no check here
		// that the dragged slot differs from this one.
		if (m_lineupFighterSwapPan.DragedLineupSlot == null) {
			return;
		}

		HttpClient.SwapLineupSlot(m_lineupFighterSwapPan.DragedLineupSlot.Id, m_lineupSlot.Id, delegate(LitJson.JsonData jsonData) {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			m_onSwapFighter();
			
			m_lineupFighterSwapPan.DragedLineupSlot = null;
		}, null);
	}
}
