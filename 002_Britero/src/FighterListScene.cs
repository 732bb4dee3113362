/*
 * Two tabs over one scroll content: the player's fighters and the fighter materials. The toggles
 * switch each other off by hand. Each tab that turns on rebuilds the content from scratch,
 * creating one FighterButton per item after sorting the player's shared collection.
 * m_isMaterialList remembers the tab, so Enter and a refreshing OnBecomeTop refill the same one.
 * Each tap pushes FighterInfo with the fighter, the material (null on the fighter tab) and the op
 * that chooses its buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// The player's fighters, and on the other tab the fighter materials with their progress towards
/// combining. A fighter opens its details with the upgrades; a material opens its fighter's
/// details with the combine button.
/// </summary>
public class FighterListScene : Scene
{
	Toggle m_toggleFighter;
	Toggle m_toggleMaterial;
	GameObject m_content;

	bool m_isMaterialList = false;

	public FighterListScene()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_list");

		m_toggleFighter = FindChildObject("toggle_fighter").GetComponent<Toggle>();
		m_toggleMaterial = FindChildObject("toggle_material").GetComponent<Toggle>();
		m_content = FindChildObject("scroll_view").GetComponent<ScrollRect>().content.gameObject;

		AddToggleAction(m_toggleFighter, (isOn) =>
		{
			if (isOn)
			{
				// Turning the other toggle off fires its action with isOn false, which does
				// nothing.
				m_toggleMaterial.isOn = false;
				FillList(false);
			}
		});
		AddToggleAction(m_toggleMaterial, (isOn) =>
		{
			if (isOn)
			{
				m_toggleFighter.isOn = false;
				FillList(true);
			}
		});
		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		RootObject.transform.SetAsLastSibling();

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// The toggles are set to match the remembered tab before the fill.
		m_toggleFighter.isOn = !m_isMaterialList;
		m_toggleMaterial.isOn = m_isMaterialList;
		FillList(m_isMaterialList);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	/// <summary>
	/// A combine pops the details with a refresh, and the new fighter shows.
	/// </summary>
	public override void OnBecomeTop(bool needRefresh)
	{
		// Returning without a refresh keeps the cards as they were.
		if (needRefresh)
		{
			FillList(m_isMaterialList);
		}
	}

	void FillList(bool isMaterialList)
	{
		m_isMaterialList = isMaterialList;
		// Every old card is destroyed, so nothing from the previous tab or visit stays.
		RemoveAllChildren(m_content);
		PlayerData playerData = GameData.Instance.CurrentPlayerData;

		if (!isMaterialList)
		{
			// Sorting changes the order inside the player's own collection.
			playerData.mPlayerFighters.Sort(Fighter.SortFunc);
			foreach (Fighter fighter in playerData.mPlayerFighters.Fighters)
			{
				FighterButton button = CreateButton(fighter);
				// Leaving out the need makes the button compare against the fighter's next advance
				// need.
				button.SetMaterialCount(fighter.MaterialCount);
				button.SetButtonAction(() => ShowInfo(fighter, null, GameOpType.Op_Fighter_Refit_Advance_Fuse));
			}
		}
		else
		{
			playerData.mPlayerFighterMaterials.Sort(FighterMaterial.SortByProcessFunc);
			foreach (FighterMaterial material in playerData.mPlayerFighterMaterials.Materials)
			{
				// The material is drawn through its DummyFighter. ShowAsMaterial has to come after
				// RefreshData, which CreateButton calls, because RefreshData hides the material
				// icon again.
				FighterButton button = CreateButton(material.DummyFighter);
				button.ShowAsMaterial();
				// The need is passed explicitly, so the bar measures progress to combining: 30 of
				// 50 shows "30/50" at 0.6.
				button.SetMaterialCount(material.Count, material.CombineNeedCount);
				button.SetButtonAction(() => ShowInfo(material.DummyFighter, material, GameOpType.Op_Material_Combine));
			}
		}
	}

	FighterButton CreateButton(Fighter fighter)
	{
		FighterButton button = new FighterButton();
		// Create looks up the prefab's children, so it must run before RefreshData uses them.
		button.Create(InstantiatePrefab(m_content, "UI/Fighter/pan_btn_fighter"));
		button.RefreshData(fighter);
		return button;
	}

	void ShowInfo(Fighter fighter, FighterMaterial material, GameOpType op)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = fighter;
		// A null material keeps FighterInfo's combine button hidden.
		data["material"] = material;
		data["op"] = op;
		SceneManager.Instance.PushScene("FighterInfo", null, data);
	}
}
