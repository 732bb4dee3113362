/*
 * Same as the first panel control, but toggles the animator bool IsDisplay_Pan_Logon_2 on its own
 * Animator.
 */
using UnityEngine;

public class Pan_MovingControl_2 : MonoBehaviour
{
	public Animator Ani_SettingPanel;
	// Use this for initialization
	void Start ()
	{
	}

	public void HideSettingPanel_2 ()
	{
		Ani_SettingPanel.SetBool ("IsDisplay_Pan_Logon_2", false);
	}
	
	public void DisplaySettingPanel_2 ()
	{
		Ani_SettingPanel.SetBool ("IsDisplay_Pan_Logon_2", true);
	}
}
