using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Popup listing what a pack holds or what opening one gave: data "content" ("key:count" pairs
/// joined by commas) under the heading data "title".
/// </summary>
public class ItemPackScene : Scene
{
	private Text m_txtTitle;
	private GiftExchangeAwardPan m_awardPan;

	public ItemPackScene()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Item/item_pack");
		m_txtTitle = FindChildObject("txt_title").GetComponent<Text>();

		m_awardPan = new GiftExchangeAwardPan();
		GameObject panObj = m_awardPan.Create(this);
		panObj.transform.localPosition = FindChildObject("holder_award_pan").transform.localPosition;

		AddButtonAction("btn_confirm", delegate {
			SceneManager.Instance.PopScene();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		m_txtTitle.text = (string)data["title"];
		m_awardPan.RefreshData((string)data["content"]);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void OnLostTop(bool isHide)
	{
		if (isHide) {
			RootObject.SetActive(false);
		}
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}
}
