/*
 * Builds one row of a gift contents list. Create instantiates the cell prefab under a parent and
 * caches two labels plus an item anchor and a gift anchor. RefreshData sets the type label and
 * count, creates the item cell, and positions it at one anchor chosen by the parsed type.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BlackmarketGiftCellPan 
{
	public Scene m_scene;
	private Text 		m_txtType;
	private Text 		m_txtCount;
	private GameObject	m_holderItem;
	private GameObject	m_holderGift;
	
	public GameObject ObjectInstance { get; private set; }
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab(parent,
		                                         "UI/Blackmarket/blackmarket_gift_info_cell");
		m_txtType 			= Scene.FindChildObject(ObjectInstance, "txt_type").GetComponent<Text>();
		m_txtCount 			= Scene.FindChildObject(ObjectInstance, "txt_count").GetComponent<Text>();
		m_holderItem 		= Scene.FindChildObject(ObjectInstance, "holder_item");
		m_holderGift 		= Scene.FindChildObject(ObjectInstance,   "holder_gift");
		return ObjectInstance;
	}

	public void RefreshData (string typeKey, int count)
	{
		// The last four characters are dropped and the rest is parsed as the type number. For
		// example, "1234567" gives 123. A key shorter than five characters, or with non-digits
		// before the last four, makes this throw.
		int type = int.Parse (typeKey.Substring (0, typeKey.Length - 4));
		m_txtType.text = TextData.Instance ["type_desc_" + type];
		m_txtCount.text = "x" + count;

		var itemObj = UIUtils.CreateCellByType(m_scene, ObjectInstance, typeKey, count);
		// The first matching branch wins. Equipment, missile, material, item and unmatched types
		// sit on the item anchor. Gift packages, gold and money take the gift anchor's position,
		// scale and rotation.
		if (type == (int)DataMgr.Instance.TypeData ["missile"] ||
		    type == (int)DataMgr.Instance.TypeData ["equipment_cannon"] ||
		    type == (int)DataMgr.Instance.TypeData ["equipment_coat"] ||
		    type == (int)DataMgr.Instance.TypeData ["equipment_armor"] ||
		    type == (int)DataMgr.Instance.TypeData ["fighter_material"]) 
		{
			itemObj.transform.localPosition = m_holderItem.transform.localPosition;
		}
		else if (type == (int)DataMgr.Instance.TypeData ["item"]) 
		{
			// Item and gift-package rows override the default label with the "_0" and "_1"
			// variants.
			m_txtType.text = TextData.Instance ["type_desc_" + type + "_0"];
			itemObj.transform.localPosition = m_holderItem.transform.localPosition;
		} 
		else if (type == (int)DataMgr.Instance.TypeData ["gift_package"]) 
		{
			m_txtType.text = TextData.Instance ["type_desc_" + type + "_1"];
			itemObj.transform.localPosition = m_holderGift.transform.localPosition;
			itemObj.transform.localScale = m_holderGift.transform.localScale;
			itemObj.transform.localRotation = m_holderGift.transform.localRotation;
		}
		else if (type == (int)DataMgr.Instance.TypeData ["gold"] ||
		    	 type == (int)DataMgr.Instance.TypeData ["money"]) 
		{
			itemObj.transform.localPosition = m_holderGift.transform.localPosition;
			itemObj.transform.localScale = m_holderGift.transform.localScale;
			itemObj.transform.localRotation = m_holderGift.transform.localRotation;
		}
		else 
		{
			itemObj.transform.localPosition = m_holderItem.transform.localPosition;
		}
	}
}
