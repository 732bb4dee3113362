/*
 * Shows the fragment loot background panel. It is built from its prefab under the game canvas,
 * moved to the first sibling on every entry so it renders behind later siblings, and hidden
 * directly on exit.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class LootFragmentBg : Scene
{
	public LootFragmentBg() {
		CacheGroupName = "lootFragment";
	}
	
	public override GameObject Create() {
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Challenge/pan_loot_fragment");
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
