using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

/// <summary>
/// The fighter cell the screens make from UI/Fighter/pan_btn_fighter: icon, rating edge, name,
/// level, advance and the lineup mark, the material count when asked for, and the partnership count
/// on the wing screen. RefreshData shows a fighter and drops a material's look and count; in the
/// gallery the level is hidden and a type the player never owned is dimmed.
/// </summary>
public class FighterButton
{
	private Button m_button;
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtFighterName;
	private Text m_txtLevel;
	private Text m_txtAdvance;
	private GameObject m_imgLineup;
	private GameObject m_imgMaterialIcon;
	private GameObject m_panMaterial;
	private Slider m_sliderMaterial;
	private Text m_txtMaterialCount;
	private Text m_txtPartnershipCount;

	private bool m_isInGallery = false;
	private Fighter m_fighter;

	/// <summary>
	/// Set before RefreshData (the gallery sets it before Create).
	/// </summary>
	public void SetInGallery(bool isInGallery)
	{
		m_isInGallery = isInGallery;
	}

	public GameObject Create(GameObject root)
	{
		m_button = root.GetComponent<Button>();
		m_imgFighter = Scene.FindChildObject(root, "img_fighter").GetComponent<Image>();
		m_imgTop = Scene.FindChildObject(root, "img_top").GetComponent<Image>();
		m_txtFighterName = Scene.FindChildObject(root, "txt_fighter_name").GetComponent<Text>();
		m_txtLevel = Scene.FindChildObject(root, "txt_level").GetComponent<Text>();
		m_txtAdvance = Scene.FindChildObject(root, "txt_advance").GetComponent<Text>();
		m_imgLineup = Scene.FindChildObject(root, "img_lineup");
		m_imgMaterialIcon = Scene.FindChildObject(root, "img_material_icon");
		m_panMaterial = Scene.FindChildObject(root, "pan_material");
		m_sliderMaterial = Scene.FindChildObject(m_panMaterial, "slider_material").GetComponent<Slider>();
		m_txtMaterialCount = Scene.FindChildObject(m_panMaterial, "txt_material_count").GetComponent<Text>();
		m_txtPartnershipCount = Scene.FindChildObject(root, "txt_partnership_count").GetComponent<Text>();

		m_imgMaterialIcon.SetActive(false);
		m_panMaterial.SetActive(false);
		m_txtPartnershipCount.gameObject.SetActive(false);
		return root;
	}

	public void RefreshData(Fighter fighter)
	{
		m_fighter = fighter;
		int rating = (int)fighter.StaticData["rating"];
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_imgTop.sprite = UIUtils.GetRatingListCellEdgeSprite(rating);
		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		m_txtLevel.text = TextData.Instance["level_sign"] + fighter.Level;
		m_txtAdvance.text = "+" + fighter.AdvanceTime;

		m_txtLevel.gameObject.SetActive(!m_isInGallery);
		m_txtAdvance.gameObject.SetActive(!m_isInGallery && fighter.AdvanceTime > 0);
		m_imgLineup.SetActive(!m_isInGallery && (fighter.IsLineuped() || fighter.IsWing()));
		m_imgMaterialIcon.SetActive(false);
		m_panMaterial.SetActive(false);

		bool isOwned = !m_isInGallery || GameData.Instance.CurrentPlayerData.mPlayerGallery.FighterKeys.Contains(fighter.FighterKey);
		m_imgFighter.color = isOwned ? Color.white : Color.gray;
	}

	public void SetButtonAction(UnityAction action)
	{
		Scene.AddButtonAction(m_button, action);
	}

	public void ShowAsMaterial()
	{
		m_imgMaterialIcon.SetActive(true);
		m_txtLevel.gameObject.SetActive(false);
		m_txtAdvance.gameObject.SetActive(false);
		m_imgLineup.SetActive(false);
	}

	/// <summary>
	/// Shows "count/need" with a progress bar. A need of 0 is the shown fighter's next advance need;
	/// below 0 (or at the max advance) the count stands alone.
	/// </summary>
	public void SetMaterialCount(int count, int needCount = 0)
	{
		if (needCount == 0)
		{
			needCount = m_fighter.NextAdvanceMaterialNeed;
		}
		m_panMaterial.SetActive(true);
		if (needCount > 0)
		{
			m_txtMaterialCount.text = count + "/" + needCount;
			m_sliderMaterial.value = (float)count / needCount;
		}
		else
		{
			m_txtMaterialCount.text = "" + count;
			m_sliderMaterial.value = 1;
		}
	}

	public void SetPartnershipCount(int count)
	{
		m_txtPartnershipCount.gameObject.SetActive(count > 0);
		m_txtPartnershipCount.text = "+" + count;
	}
}
