/*
 * Displays a scrollable list of gift contents. Create instantiates the panel under the scene root
 * and ties the scroll position to a down-arrow indicator. It also records the starting content
 * height, which later serves as a minimum. RefreshData(Item) parses the item's content string into
 * AwardData entries and passes them to the list overload. That overload clears the content, stacks
 * separators and cells from the top down, and resizes the content to fit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class BlackmarketGiftInfoPan 
{
	private Text	m_txtGiftInformation;
	public GameObject ObjectInstance { get; set; }
	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconDown;
	private Scene m_scene;
	private float m_contentHeiht;

	public GameObject Create (Scene scene)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab (scene.RootObject,
		                                          "UI/Blackmarket/blackmarket_gift_info_pan");
		m_txtGiftInformation = Scene.FindChildObject(ObjectInstance, "txt_gift_information").GetComponent<Text>();
		m_scrollRect 		 = Scene.FindChildObject (ObjectInstance, "scroll_rect").GetComponent<ScrollRect> ();
		m_panDownIconDown    = Scene.FindChildObject (ObjectInstance, "pan_downIcon_down");
		// Normalized y runs from 1 at the top to 0 at the bottom, so the arrow hides once the list
		// is scrolled to the end.
		m_scrollRect.onValueChanged.AddListener ((Vector2 data) => {
			if (data.y <= 0) {
				m_panDownIconDown.SetActive (false);
			} else {
				m_panDownIconDown.SetActive (true);
			}
		});
		// Read only once, here, so it reflects the prefab's content height.
		m_contentHeiht = m_scrollRect.content.rect.height;
		return ObjectInstance;
	}

	public void RefreshData (Item item)
	{
		var awardDatas = new List<AwardData> ();
		// Uses the same comma-separated "type:count" format; the count must parse as an int.
		string[] awards = ((string)item.StaticData ["content"]).Split (',');
		for (int i = 0; i < awards.Length; ++i) {
			string[] award = awards [i].Split (':');
			awardDatas.Add (new AwardData (award [0], int.Parse (award [1])));
		}
		RefreshData (awardDatas);
		// Runs after the overload so that this text replaces the one the overload sets.
		m_txtGiftInformation.text = TextData.Instance["gift_information"];
	}

	public void RefreshData (List<AwardData> awardDataList)
	{
		Scene.RemoveAllChildren (m_scrollRect.content.gameObject);
		m_scrollRect.horizontalNormalizedPosition = 0;
		m_scrollRect.verticalNormalizedPosition = 1;
		// Heights go downward from 0, and each element is centred on its slot. Example: a 10-unit
		// separator sits at -5 and an 80-unit cell at -50. A trailing separator then sits at -95,
		// giving a total of 100.
		float currenHeight = 0;
		for (int i = 0; i < awardDataList.Count; i++) 
		{
			string typeKey = awardDataList [i].id;
			int count = awardDataList [i].count;
			currenHeight = AddSeparate (currenHeight);
			var cellPan = new BlackmarketGiftCellPan ();
			var cell = cellPan.Create (m_scene, m_scrollRect.content.gameObject);
			cellPan.RefreshData (typeKey, count);
			float height = cell.transform.GetComponent<RectTransform>().rect.height;
			cell.transform.localPosition = new Vector3(0, currenHeight - height/2, 0);
			currenHeight -= height;
		}
		currenHeight = AddSeparate (currenHeight);
		
		float tempHeight = -currenHeight;
		// The content never shrinks below its starting height, so short lists keep the prefab
		// layout.
		if (tempHeight < m_contentHeiht) {
			tempHeight = m_contentHeiht;
		}
		m_scrollRect.content.sizeDelta = new Vector2 (m_scrollRect.content.sizeDelta.x, tempHeight);
		m_txtGiftInformation.text = TextData.Instance ["bloodwar_reward_information"];
	}

	private float AddSeparate (float totalHeight)
	{
		var separate = m_scene.InstantiatePrefab (m_scrollRect.content.gameObject, 
												  "UI/Blackmarket/blackmarket_gift_info_separate");
		float height = separate.transform.GetComponent<RectTransform>().rect.height;
		separate.transform.localPosition = new Vector3(0, totalHeight - height/2, 0);
		return totalHeight - height;
	}
}
