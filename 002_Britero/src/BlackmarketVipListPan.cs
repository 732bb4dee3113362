/*
 * Create must run before the other methods, since it makes the panel that SetActive and GetActive
 * use and finds the scroll rect RefreshData fills. RefreshData can run any number of times: it
 * deletes the old rows before building new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// The VIP tab of the black market: one row per level of the VIP table (0 to the top level) with
/// what it gives, the player's own level marked.
/// </summary>
public class BlackmarketVipListPan
{
	private Scene m_scene;
	private ScrollRect m_scrollRect;

	private GameObject ObjectInstance { get; set; }

	public void Create (Scene scene)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Blackmarket/blackmarket_vip_list");
		m_scrollRect = Scene.FindChildObject (ObjectInstance, "scroll_rect").GetComponent<ScrollRect> ();
	}

	public void RefreshData ()
	{
		Scene.RemoveAllChildren (m_scrollRect.content.gameObject);

		int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
		// Rows stack downward from the top of the content. With rows 80 high, the first is centred
		// at -40 and the second at -120, and y drops by 80 per row, so the content height set
		// after the loop is the sum of the row heights.
		float y = 0;
		// The comparison is <=, so the top level gets a row too: a top level of 3 gives four rows.
		for (int level = 0; level <= DataMgr.Instance.GetMaxVipLevel (); level++) {
			GameObject cell = m_scene.InstantiatePrefab (m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_vip_cell");
			Scene.FindChildObject (cell, "txt_vip_level").GetComponent<Text> ().text = string.Format (TextData.Instance ["vip_level"], level);
			Scene.FindChildObject (cell, "txt_description").GetComponent<Text> ().text = TextData.Instance ["vip_description_" + level];
			Scene.FindChildObject (cell, "pan_current").SetActive (level == vip);
			float height = cell.GetComponent<RectTransform> ().rect.height;
			cell.transform.localPosition = new Vector3 (0, y - height / 2, 0);
			y -= height;
		}
		m_scrollRect.content.sizeDelta = new Vector2 (m_scrollRect.content.sizeDelta.x, -y);
	}

	public void SetActive (bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}

	public bool GetActive ()
	{
		return ObjectInstance.activeInHierarchy;
	}
}
