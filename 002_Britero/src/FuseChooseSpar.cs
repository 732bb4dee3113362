using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// FighterFuse's pop-up for the spar a fuse uses: the advanced and the normal spar with the count
/// owned, the one in use ("fuse_spar_type") marked. A spar the player has none of goes to
/// FighterFuse with count 0, which falls back to its own choice.
/// </summary>
public class FuseChooseSpar : Scene
{
	static readonly string[] s_sparKeys = { Item.kSuperFuseSparId, Item.kCommonFuseSparId };
	static readonly string[] s_buttonNames = { "btn_advance_spar", "btn_normal_spar" };

	public FuseChooseSpar()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fuse_choose_spar");

		for (int i = 0; i < s_sparKeys.Length; ++i)
		{
			string sparKey = s_sparKeys[i];
			AddButtonAction(s_buttonNames[i], () => OnChoose(sparKey));
		}
		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.PopScene();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		string currentKey = (data != null && data.ContainsKey("fuse_spar_type")) ? (string)data["fuse_spar_type"] : null;
		PlayerItems items = GameData.Instance.CurrentPlayerData.mPlayerItems;
		for (int i = 0; i < s_sparKeys.Length; ++i)
		{
			GameObject cell = FindChildObject(s_buttonNames[i]);
			Item spar = items.GetItemByTypeId(s_sparKeys[i]);
			FindChildObject(cell, "img_spar").GetComponent<Image>().sprite = UIUtils.GetItemIconSprite(s_sparKeys[i]);
			FindChildObject(cell, "txt_spar_name").GetComponent<Text>().text = GameUtils.GetNameByTypeId(s_sparKeys[i]);
			FindChildObject(cell, "txt_spar_num").GetComponent<Text>().text = "" + (spar == null ? 0 : spar.Count);
			FindChildObject(cell, "img_selected").SetActive(s_sparKeys[i] == currentKey);
		}
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	void OnChoose(string sparKey)
	{
		Item spar = GameData.Instance.CurrentPlayerData.mPlayerItems.GetItemByTypeId(sparKey);
		if (spar == null)
		{
			spar = Item.MakeDummyItem(sparKey);
		}
		SceneManager.Instance.PopScene();
		((FighterFuse)SceneManager.Instance.CurrentScene).SetFuseSpar(spar);
	}
}
