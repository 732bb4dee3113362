/*
 * Shows the world boss background panel. Enter makes it the first sibling so it renders behind the
 * rest of the canvas, and Exit only hides it.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using Britero.Core;

public class WorldBossBg : Scene {

	public WorldBossBg()
	{
		CacheGroupName = "worldBoss";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Challenge/pan_worldboss");
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		RootObject.transform.SetAsFirstSibling();
	}
	
	public override void Exit()
	{
        Hide();
    }
}
