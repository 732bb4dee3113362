/*
 * Rebuilds a list of fuse candidates on every Enter. It takes the player's fighters, leaves out
 * the target, lineup members and wing fighters, sorts the rest and makes a FighterButton for each.
 * A click returns to FighterFuse with BackToScene, handing over both the target ("fighter") and
 * the pick.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// FighterFuse's choice of the fighter to fuse into "dest_fighter": the player's other fighters
/// that are neither in the lineup nor on a wing, most experience first. The chosen one goes back to
/// FighterFuse as "fused_fighter".
/// </summary>
public class FuseList : Scene
{
	GameObject m_content;
	/// <summary>
	/// This field is kept across entries. An Enter without "dest_fighter" reuses the fighter from
	/// the previous entry.
	/// </summary>
	Fighter m_destFighter;

	public FuseList()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fuse_list");
		m_content = FindChildObject("scroll_view").GetComponent<ScrollRect>().content.gameObject;

		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// Moving the root to the end of its parent's children makes it draw above the canvas's
		// other children.
		RootObject.transform.SetAsLastSibling();

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		if (data != null && data.ContainsKey("dest_fighter"))
		{
			m_destFighter = (Fighter)data["dest_fighter"];
		}

		// The buttons of an earlier entry are cleared before the new list is built.
		RemoveAllChildren(m_content);
		List<Fighter> fighters = new List<Fighter>();
		foreach (Fighter fighter in GameData.Instance.CurrentPlayerData.mPlayerFighters.Fighters)
		{
			// This is a reference comparison, so only the target object itself is left out.
			if (fighter != m_destFighter && !fighter.IsLineuped() && !fighter.IsWing())
			{
				fighters.Add(fighter);
			}
		}
		fighters.Sort(Fighter.SortByExpDescendingFunc);

		foreach (Fighter fighter in fighters)
		{
			FighterButton button = new FighterButton();
			button.Create(InstantiatePrefab(m_content, "UI/Fighter/pan_btn_fighter"));
			button.RefreshData(fighter);
			button.SetButtonAction(() =>
			{
				Dictionary<string, object> fuseData = new Dictionary<string, object>();
				fuseData["fighter"] = m_destFighter;
				fuseData["fused_fighter"] = fighter;
				SceneManager.Instance.BackToScene("FighterFuse", null, fuseData);
			});
		}
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
