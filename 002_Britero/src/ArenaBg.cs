/*
 * Shows the arena background panel. It is built from its prefab under the game canvas, moved to
 * the first sibling on entry so it draws behind the other canvas children, and hidden at once on
 * exit.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class ArenaBg : Scene
{
	public ArenaBg() {
		CacheGroupName = "arena";
	}
	
	public override GameObject Create() {
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Challenge/pan_arena");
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
