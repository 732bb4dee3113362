/*
 * Shows a shared background panel in the global cache group. Enter makes it the first sibling so
 * it draws behind the other canvas children, and Exit just hides it.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using Britero.Core;

public class TopBlackBg : Scene {

	public TopBlackBg()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Shared/top_black_bg");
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
