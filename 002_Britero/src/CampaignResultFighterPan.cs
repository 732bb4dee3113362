/*
 * Builds one row of a fight's result from the campaign_result_fighter prefab and fills it for one
 * lineup slot. Create instantiates the prefab and caches its child widgets. RefreshData then reads
 * the slot's fighter from the current player's data and writes into those widgets, so Create must
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// One fighter of the lineup in a fight's result: icon, name, level, the exp the fight gave and
/// the progress in the fighter's level.
/// </summary>
public class CampaignResultFighterPan
{
    private Image m_imgFighterIcon;
    private Text m_txtFighterName;
    private Text m_txtLevel;
    private Text m_txtExp;
    private Slider m_sliderExp;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_result_fighter");
        m_imgFighterIcon = Scene.FindChildObject(ObjectInstance, "img_fighter_icon").GetComponent<Image>();
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtExp = Scene.FindChildObject(ObjectInstance, "txt_exp").GetComponent<Text>();
        m_sliderExp = Scene.FindChildObject(ObjectInstance, "slider_exp").GetComponent<Slider>();
        return ObjectInstance;
    }

    public void RefreshData(LineupSlot lineupSlot, int exp)
    {
        // The slot holds only an id. The fighter, with its current level and exp, comes from the
        // player's fighter list.
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
        m_imgFighterIcon.sprite = UIUtils.GetFighterIconSprite(fighter);
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
        m_txtLevel.text = TextData.Instance["level_sign"] + fighter.Level;
        // exp is the caller's figure and is not read from the fighter: 150 shows as "+150".
        m_txtExp.text = "+" + exp;
        m_sliderExp.value = fighter.GetExpPercent();
    }
}
