/*
 * Wraps one research_fighter_button instance. Create instantiates it and caches its child
 * controls. RefreshData fills those controls from a fighter and binds the tap action, and
 * ChangeSelectState switches the cell between the selected and plain look. Create must run before
 * the other two methods, because they use the cached fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

public class ResearchFighterButtonPan
{
	private Button m_btnMinus;
	private Button m_btnFighter;
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtLevel;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;
	private Image m_btnBg;


	private static readonly Color defaultSelectedBgColor = new Color (0.188f, 0.690f, 0.658f, 0.706f);

	public ResearchFighterButtonPan()
	{
	}
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		GameObject holder = scene.InstantiatePrefab(parent, "UI/Research/research_fighter_button");
		m_btnMinus = Scene.FindChildObject(holder, "btn_minus").GetComponent<Button>();
		m_btnFighter = Scene.FindChildObject(holder, "btn_fighter").GetComponent<Button>();
		m_imgFighter = Scene.FindChildObject(holder, "img_fighter").GetComponent<Image>();
		m_imgTop = Scene.FindChildObject(holder, "img_top").GetComponent<Image>();
		m_txtLevel = Scene.FindChildObject(holder, "txt_level").GetComponent<Text>();
		m_txtFighterNameShadow = Scene.FindChildObject(holder, "txt_fighter_name_shadow").GetComponent<Text>();
		m_txtFighterName = Scene.FindChildObject(holder, "txt_fighter_name").GetComponent<Text>();
		// The selection tint is applied to the fighter button's own Image.
		m_btnBg = m_btnFighter.gameObject.GetComponent<Image>();

		return holder;
	}

	public void RefreshData(Fighter fighter, UnityAction action)
	{
		if( action != null)
		{
			// Both buttons get the same action, so pressing minus toggles the fighter just as a
			// tap on the fighter does.
			Scene.AddButtonAction(m_btnFighter, action);
			Scene.AddButtonAction(m_btnMinus, action);
		}

		int rating = (int)fighter.StaticData["rating"];
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite(rating);
		m_txtLevel.text = fighter.Level.ToString();

		m_txtFighterNameShadow.text = fighter.GetName();
		// The name is drawn twice: a black copy underneath and a copy on top coloured by rating.
		m_txtFighterNameShadow.color = Color.black;

		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);

		// A freshly filled cell starts unselected, with its minus button hidden.
		m_btnMinus.gameObject.SetActive (false);
	}

	public void ChangeSelectState(bool isSelect)
	{
		if (isSelect) {
			// When selected, the cell gets the teal tint and shows its minus button. When
			// deselected, it goes back to black and the minus button is hidden.
			m_btnBg.color = defaultSelectedBgColor;
			m_btnMinus.gameObject.SetActive (true);
		} else {
			m_btnBg.color = Color.black;
			m_btnMinus.gameObject.SetActive (false);
		}
	}
}
