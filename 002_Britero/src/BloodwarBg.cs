/*
 * Shows the blood war background panel. It is built under the game canvas, moved to the first
 * sibling on each entry so it draws behind the other UI, and hidden directly on exit.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class BloodwarBg : Scene
{
	public BloodwarBg() {
		CacheGroupName = "bloodwar";
	}
	
	public override GameObject Create() {
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Challenge/pan_bloodwar");
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
		RootObject.transform.SetAsFirstSibling ();
	}	
	
	public override void Exit()
	{
		Hide();
	}
}
