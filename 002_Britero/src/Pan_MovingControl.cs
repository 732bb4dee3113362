/*
 * Shows or hides a panel by setting the animator bool IsDisplay_Pan_Logon_1 to true or false.
 */
using UnityEngine;

public class Pan_MovingControl : MonoBehaviour
{
	public Animator Ani_SettingPanel;
	// Use this for initialization
	void Start ()
	{
	}

	public void HideSettingPanel ()
	{
		Ani_SettingPanel.SetBool ("IsDisplay_Pan_Logon_1", false);
	}
	
	public void DisplaySettingPanel ()
	{
		Ani_SettingPanel.SetBool ("IsDisplay_Pan_Logon_1", true);
	}
}
