using UnityEngine;
using UnityEngine.UI;
using Britero;
using DraroMex;

/// <summary>
/// The recharge tab of the black market: the first-recharge gift with its claim button (until it
/// is claimed) above one row per pay item of the pay center.
/// </summary>
public class BlackmarketRechargePan
{
	private Scene m_scene;
	private ScrollRect m_scrollRect;
	private GameObject m_holderFirstRechargeGift;

	private GameObject ObjectInstance { get; set; }

	public void Create (Scene scene)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Blackmarket/blackmarket_recharge");
		m_scrollRect = Scene.FindChildObject (ObjectInstance, "scroll_rect").GetComponent<ScrollRect> ();
		m_holderFirstRechargeGift = Scene.FindChildObject (ObjectInstance, "holder_first_recharge_gift");
	}

	/// <summary>
	/// Rebuilt after a payment or a claim, so the first-recharge marks and the gift follow the
	/// player's state (firstPayState 2: claimed).
	/// </summary>
	public void RefreshData ()
	{
		UnloadList ();

		Scene.RemoveAllChildren (m_holderFirstRechargeGift);
		if (GameData.Instance.CurrentPlayerData.mPlayerInfo.firstPayState != 2) {
			var giftPan = new BlackmarketFirstRechargeGiftPan ();
			giftPan.Create (m_scene, m_holderFirstRechargeGift);
			giftPan.RefreshData (RefreshData);
		}

		float y = 0;
		for (int i = 0; i < PayCenter.Instance.PayItems.Count; i++) {
			var cellPan = new BlackmarketRechargeCellPan ();
			GameObject cell = cellPan.Create (m_scene, m_scrollRect.content.gameObject);
			cellPan.RefreshData (i, RefreshData);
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

	public void UnloadList ()
	{
		Scene.RemoveAllChildren (m_scrollRect.content.gameObject);
	}
}
