/*
 * Builds one equipment card from the equipment_cell prefab and keeps its widgets for later
 * refreshes. RefreshData fills the card from the equipment's static rating and type, its level,
 * its bonus value and its lineup slot. ChangeSelectState recolours the same widgets to mark a
 * selection, and SetActive shows or hides the whole card.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipment card in a list or a lineup slot, the equipment's counterpart of MissileCellPan:
/// name in its rating colour, level, main attribute and whether it sits in a lineup slot.
/// Create must run before the other methods.
/// </summary>
public class EquipmentCellPan
{
	private GameObject m_imgEffect;
	private Button m_btnEquipment;
	private Image m_imgBg;
	private Image m_imgEquipmentIcon;
	private Image m_imgBlackBig;
	private Image m_imgBlackSmall;
	private GameObject m_panEquipped;
	private Text m_txtEquipmentName;
	private Text m_txtLevel;
	private Text m_txtValue;

	public GameObject ObjectInstance { get; private set; }

	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Equipment/equipment_cell");
		m_imgEffect = Britero.Scene.FindChildObject(ObjectInstance, "img_effect");
		m_btnEquipment = Britero.Scene.FindChildObject(ObjectInstance, "btn_equipment").GetComponent<Button>();
		m_imgBg = Britero.Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
		m_imgEquipmentIcon = Britero.Scene.FindChildObject(ObjectInstance, "img_equipment_icon").GetComponent<Image>();
		m_imgBlackBig = Britero.Scene.FindChildObject(ObjectInstance, "img_black_big").GetComponent<Image>();
		m_imgBlackSmall = Britero.Scene.FindChildObject(ObjectInstance, "img_black_small").GetComponent<Image>();
		m_panEquipped = Britero.Scene.FindChildObject(ObjectInstance, "pan_equipped");
		m_txtEquipmentName = Britero.Scene.FindChildObject(ObjectInstance, "txt_equipment_name").GetComponent<Text>();
		m_txtLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
		m_txtValue = Britero.Scene.FindChildObject(ObjectInstance, "txt_value").GetComponent<Text>();
		// The selection effect starts hidden; only ChangeSelectState turns it on.
		m_imgEffect.SetActive(false);
		return ObjectInstance;
	}

	/// <summary>
	/// A null action leaves the button's listeners as they are.
	/// </summary>
	public void RefreshData(Equipment equipment, UnityEngine.Events.UnityAction action = null)
	{
		if (action != null) {
			Britero.Scene.AddButtonAction(m_btnEquipment, action);
		}

		int rating = (int)equipment.StaticData["rating"];
		int type = (int)equipment.StaticData["type"];
		m_txtEquipmentName.text = equipment.GetName();
		m_txtEquipmentName.color = UIUtils.GetRatingColor(rating);
		m_txtLevel.text = TextData.Instance["level_sign"] + equipment.Level;
		// The type picks the label key: type 1 with a BufValue of 30 shows the text of
		// equipment_main_attr_full_1 followed by " +30".
		m_txtValue.text = TextData.Instance["equipment_main_attr_full_" + type] + " +" + equipment.BufValue;
		// An empty LineupSlotId means the equipment sits in no lineup slot, so the equipped mark
		// is hidden.
		m_panEquipped.SetActive(equipment.LineupSlotId != string.Empty);
		m_imgBg.sprite = UIUtils.GetEquipmentBgSprite(equipment);
		m_imgEquipmentIcon.sprite = UIUtils.GetEquipmentIconSprite(equipment);
		// Sizes the icon to the sprite just set, so the card takes the sprite's own dimensions
		// rather than the prefab's.
		m_imgEquipmentIcon.SetNativeSize();
	}

	/// <summary>
	/// When selected, the effect shows, both overlays turn white and all three texts turn black.
	/// When deselected, the overlays go back to black, the level and value to white, and the name
	/// to its rating colour; that last step is why the equipment is passed in.
	/// </summary>
	public void ChangeSelectState(bool isSelect, Equipment equipment)
	{
		m_imgEffect.SetActive(isSelect);
		m_imgBlackBig.color = (isSelect ? Color.white : Color.black);
		m_imgBlackSmall.color = (isSelect ? Color.white : Color.black);
		int rating = (int)equipment.StaticData["rating"];
		m_txtEquipmentName.color = (isSelect ? Color.black : UIUtils.GetRatingColor(rating));
		m_txtLevel.color = (isSelect ? Color.black : Color.white);
		m_txtValue.color = (isSelect ? Color.black : Color.white);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}
}
