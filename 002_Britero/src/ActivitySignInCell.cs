using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The marks laid over one day of the monthly sign-in list: received, and the VIP level from which
/// the day's award is doubled.
/// </summary>
public class ActivitySignInCell
{
	GameObject m_imgReceived;
	Text m_txtVipDouble;

	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		GameObject rootObj = scene.InstantiatePrefab(parent, "UI/activity/activity_everday_check_cell");
		m_imgReceived = Britero.Scene.FindChildObject(rootObj, "img_received");
		m_txtVipDouble = Britero.Scene.FindChildObject(rootObj, "txt_vip_double").GetComponent<Text>();
		return rootObj;
	}

	// vipLevel 0: the award is never doubled
	public void Refresh(bool hasGet, int vipLevel)
	{
		m_imgReceived.SetActive(hasGet);
		m_txtVipDouble.gameObject.SetActive(vipLevel > 0);
		m_txtVipDouble.text = string.Format(TextData.Instance["sign_in_vip_double"], vipLevel);
	}
}
