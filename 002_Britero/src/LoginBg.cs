/*
 * Shows the background used by the login and research screens. It is built under the game canvas,
 * moved to the first sibling on each entry so it draws behind the other UI, and hidden at once on
 * exit.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class LoginBg : Scene
{
	public LoginBg() {
		CacheGroupName = "global";
	}
	
	public override GameObject Create() {
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Background/Background_test");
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
