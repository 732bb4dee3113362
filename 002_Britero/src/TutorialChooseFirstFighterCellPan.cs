/*
 * Builds one selectable card in the first-fighter choice screen. Create instantiates the prefab
 * and caches its parts. RefreshData fills them from a dummy fighter built for the type key and
 * binds the click action. SetSelected switches the card between a highlighted look and a normal
 * look. The card keeps the fighter's rating so that deselecting it can restore the rating-coloured
 * name text.
 */
using UnityEngine;
using Britero;
using UnityEngine.UI;

public class TutorialChooseFirstFighterCellPan
{
    public GameObject ObjectInstance { get; set; }

    private Button m_btnCell;       

    private Image m_imgCellBg;
    private Image m_imgBg;
    private Image m_imgFighter;
    private Animation m_animationFighter;
    private Image m_imgFlag;
    private Text m_txtFighterName;
    private Text m_txtFighterNickname;
    private Text m_txtFighterInformation;

    /// <summary>
    /// Rating of the shown fighter. RefreshData stores it and SetSelected reads it when the card
    /// returns to its unselected colours.
    /// </summary>
    private int rating;

    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Tutorial/tutorial_choose_first_fighter_cell");

        // The root object itself carries the button and the card background image, so the whole
        // card is clickable.
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgCellBg = ObjectInstance.GetComponent<Image>();
        m_imgBg = Britero.Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        // The fighter image and its Animation sit on the same child object. The animation runs
        // only while the card is selected.
        m_animationFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Animation>();
        m_imgFlag = Britero.Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_txtFighterName = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_txtFighterNickname = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_nickname").GetComponent<Text>();
        m_txtFighterInformation = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_information").GetComponent<Text>();
        
        return ObjectInstance;
    }

    /// <summary>
    /// Colours for the selected state (white at 180/255 and 128/255 alpha) and for the unselected
    /// card background (black at 180/255 alpha).
    /// </summary>
    private static readonly Color defaultWhiteColor = new Color(1f, 1f, 1f, 0.7058824f);
    private static readonly Color defaultWhiteAlphaColor = new Color(1f, 1f, 1f, 0.5019608f);
    private static readonly Color defaultBlackColor = new Color(0f, 0f, 0f, 0.7058824f);

    public void RefreshData(int index, string typeKey, UnityEngine.Events.UnityAction action = null)
    {
        // A dummy fighter is made only to read its static data and names for display. The type key
        // also forms the description text key "select_first_fighter_desc_" plus the key.
        Fighter fighter = Fighter.MakeDummyFighter(typeKey);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        // Stops the portrait animation so a freshly filled card starts in the unselected state.
        m_animationFighter.Stop();
        m_imgFlag.sprite = UIUtils.GetFlagSprite((int)fighter.StaticData["country"]);
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
        m_txtFighterNickname.text = fighter.GetNickName();
        m_txtFighterNickname.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
        m_txtFighterInformation.text = TextData.Instance["select_first_fighter_desc_" + typeKey];
        rating = (int)fighter.StaticData["rating"];

        // Binds the click handler passed in by the owning scene, which decides what selecting this
        // card does.
        Britero.Scene.AddButtonAction(m_btnCell, action);
    }

    public void SetSelected(bool isSelected)
    {
        // Selected: light backgrounds, black text, and the portrait animation playing.
        if (isSelected)
        {
            m_imgCellBg.color = defaultWhiteColor;
            m_imgBg.color = defaultWhiteAlphaColor;
            m_txtFighterName.color = Color.black;
            m_txtFighterNickname.color = Color.black;
            m_txtFighterInformation.color = Color.black;
            m_animationFighter.Play();
        }
        else
        {
            // Unselected: dark card, white inner background, and name and nickname back in the
            // rating colour stored by RefreshData. The description text is white and the animation
            // is stopped.
            m_imgCellBg.color = defaultBlackColor;
            m_imgBg.color = Color.white;
            m_txtFighterName.color = UIUtils.GetRatingColor(rating);
            m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);
            m_txtFighterInformation.color = Color.white;
            m_animationFighter.Stop();
        }
    }
}
