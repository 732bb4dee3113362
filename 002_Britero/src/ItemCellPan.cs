/*
 * Wraps one item_cell prefab instance. Create instantiates it under the given parent and finds its
 * background, icon, name and count children. RefreshData then fills them from an Item and keeps
 * the count text hidden. Create must run before RefreshData.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using UnityEngine.Events;

public class ItemCellPan
{
	/// <summary>
	/// Root of the instantiated prefab. It is null until Create runs.
	/// </summary>
	public GameObject ObjectInstance {
		get; private set;
	}

	private Image m_imgBg;
	private Image m_imgItemIcon;
	private Text m_txtItemName;
	private Text m_txtItemCount;

	public GameObject Create(Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Item/item_cell");

		m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
		m_imgItemIcon = Scene.FindChildObject(ObjectInstance, "img_item_icon").GetComponent<Image>();
		m_txtItemName = Scene.FindChildObject(ObjectInstance, "txt_item_name").GetComponent<Text>();
		m_txtItemCount = Scene.FindChildObject(ObjectInstance, "txt_item_count").GetComponent<Text>();

		return ObjectInstance;
	}

	// Display item
	public void RefreshData(Item item, UnityAction action = null)
	{
		m_imgBg.sprite = UIUtils.GetItemBgSprite(item);
		m_imgItemIcon.sprite = UIUtils.GetItemIconSprite(item);
		m_txtItemName.text = item.GetName();

		m_txtItemCount.gameObject.SetActive(false);
	}
}
