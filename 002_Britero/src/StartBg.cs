/*
 * Shows the start screen background. It is built from its prefab under the game canvas, moved to
 * the first sibling on entry so it draws behind other UI, and hidden at once on exit.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class StartBg : Scene
{
	public StartBg() {
		CacheGroupName = "login";
	}
	
	public override GameObject Create() {
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Background/start_bg");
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
