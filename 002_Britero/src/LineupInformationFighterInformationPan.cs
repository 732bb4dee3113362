/*
 * Builds a fighter detail panel from a prefab, caches its child widgets, then fills them from a
 * Fighter's static data and stats. Create must run before RefreshData, because RefreshData uses
 * the cached references, the scene kept in m_scene and the content height recorded at creation.
 * RefreshData can be called repeatedly: tactic and partnership text objects are reused across
 * calls, new ones are instantiated only when more are needed, and surplus ones are hidden. It
 * stacks tactic descriptions vertically, moves the partnership block below them, lays partnerships
 * out in two columns and grows the scroll content to fit. Tapping the portrait or the information
 * button pushes the fighter info scene unless disabled for that call.
 */
using System.Collections.Generic;
using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupInformationFighterInformationPan
{
    //顶部根据稀有度显示颜色
    private Image m_imgTop;
    private Text m_txtFighterName;
    private Image m_imgFighter;
    private Image m_imgFlag;
    private ScrollRect m_scrollRect;
    private Text m_txtTrait;
    private Text m_txtLevel;
    private Text m_txtAdvance;
    private Text m_txtHp;
    private Text m_txtEnergy;
    private Text m_txtAttack;
    private Text m_txtDefence;
    private Slider m_sliderHp;
    private Slider m_sliderEnergy;
    private Slider m_sliderAttack;
    private Slider m_sliderDefence;
    private GameObject m_panDownIcon;
    private GameObject m_holderTactics;
    private GameObject m_holderPartnership;
    private GameObject m_panPartnership;

    //星星
    private List<Image> m_imgStarList;

    //技能
    private List<Text> m_txtTacticList;

    //羁绊
    private List<Text> m_txtPartnerShipList;

    private Scene m_scene;

    /// <summary>
    /// Height of the scroll content as built by the prefab, before any tactic or partnership text
    /// is added; RefreshData adds the extra height on top of this baseline each time, so it must
    /// stay the unpopulated height.
    /// </summary>
    private float m_scrollFighterInformationHieght;

    //buttonaction
    private Button m_btnFighter;
    private Button m_btnInformation;

    /// <summary>
    /// Grey used for a partnership name when the fighter has no PartnershipList or its entry at
    /// that index is zero; active ones are drawn white.
    /// </summary>
    private static readonly Color partnerShipDisableColor = new Color(0.63529414f, 0.63529414f, 0.63529414f);

    public GameObject ObjectInstance { get; set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        // Kept so RefreshData can instantiate more tactic and partnership text prefabs later.
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_information_fighter_information");

        m_imgTop = Scene.FindChildObject(ObjectInstance, "img_top").GetComponent<Image>();
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        // The same child object "img_fighter" supplies both the portrait image and its button, so
        // tapping the portrait opens the details.
        m_btnFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Button>();
        m_btnInformation = Scene.FindChildObject(ObjectInstance, "btn_information").GetComponent<Button>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_txtTrait = Scene.FindChildObject(ObjectInstance, "txt_trait").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtAdvance = Scene.FindChildObject(ObjectInstance, "txt_advance").GetComponent<Text>();
        m_txtHp = Scene.FindChildObject(ObjectInstance, "txt_hp").GetComponent<Text>();
        m_txtEnergy = Scene.FindChildObject(ObjectInstance, "txt_energy").GetComponent<Text>();
        m_txtAttack = Scene.FindChildObject(ObjectInstance, "txt_attack").GetComponent<Text>();
        m_txtDefence = Scene.FindChildObject(ObjectInstance, "txt_defence").GetComponent<Text>();
        m_panDownIcon = Scene.FindChildObject(ObjectInstance, "pan_down_icon");
        m_holderTactics = Scene.FindChildObject(ObjectInstance, "holder_tactics");
        m_holderPartnership = Scene.FindChildObject(ObjectInstance, "holder_partnership");
        m_panPartnership = Scene.FindChildObject(ObjectInstance, "pan_partnership");
        m_sliderHp = Scene.FindChildObject(ObjectInstance, "slider_hp").GetComponent<Slider>();
        m_sliderEnergy = Scene.FindChildObject(ObjectInstance, "slider_energy").GetComponent<Slider>();
        m_sliderAttack = Scene.FindChildObject(ObjectInstance, "slider_attack").GetComponent<Slider>();
        m_sliderDefence = Scene.FindChildObject(ObjectInstance, "slider_defence").GetComponent<Slider>();

        //滚动的时候隐藏提示图标
        m_scrollRect.onValueChanged.RemoveAllListeners();
        // A ScrollRect's normalized y is 1 at the top and 0 at the bottom, so the down hint stays
        // visible until the list is scrolled fully to the bottom.
        m_scrollRect.onValueChanged.AddListener((data) => { m_panDownIcon.SetActive(data.y > 0); });

        // Six star images in display order; RefreshData enables the first "rating" of them.
        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        m_txtTacticList = new List<Text>();
        m_txtPartnerShipList = new List<Text>();

        m_scrollFighterInformationHieght = m_scrollRect.content.rect.height;

        return ObjectInstance;
    }

    public void RefreshData(Fighter fighter, bool isMaterial = false, bool disableInforamtionButton = false)
    {
        int rating = (int)fighter.StaticData["rating"];
        int flag = (int)fighter.StaticData["country"];
        int quality = (int)fighter.StaticData["quality"];

        m_imgTop.sprite = UIUtils.GetFighterRatingTopEdgeSprite(rating);
        m_txtFighterName.text = isMaterial ? fighter.GetMaterialName() : fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        m_imgFlag.sprite = UIUtils.GetFlagSprite(flag);
        m_txtTrait.text = quality.ToString();
        m_txtLevel.text = fighter.Level.ToString();
        m_txtAdvance.text = fighter.AdvanceTime.ToString();
        m_txtHp.text = fighter.Hp.ToString();
        m_txtEnergy.text = fighter.Energy.ToString();
        m_txtAttack.text = fighter.Attack.ToString();
        m_txtDefence.text = fighter.Defence.ToString();
        m_sliderHp.value = fighter.GetHpPercent();
        m_sliderEnergy.value = fighter.GetEnergyPercent();
        m_sliderAttack.value = fighter.GetAttackPercent();
        m_sliderDefence.value = fighter.GetDefencePercent();

        // For example a rating of 4 enables stars 0 to 3 and hides 4 and 5; any rating above six
        // shows all six.
        for (int i = 0; i < m_imgStarList.Count; i++)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        List<string> tacticDespeionList = FighterInfo.GetFighterBattleTraitDesptions(fighter);
        int tacticCount = tacticDespeionList.Count;
        int tacticTotalCount = m_txtTacticList.Count;
        // Loops to the larger of needed and existing counts so one pass both creates missing texts
        // and hides surplus ones. With 2 cached texts and 3 descriptions one is created; with 5
        // cached and 3 descriptions indices 3 and 4 are hidden.
        int tacticIndexCount = tacticCount > tacticTotalCount ? tacticCount : tacticTotalCount;
        RectTransform holderTacticsRect = m_holderTactics.transform as RectTransform;
        float tacticOffest = 0;
        for (int i = 0; i < tacticIndexCount; i++)
        {
            if (i < tacticCount)
            {
                Text tacticText;
                if (i >= tacticTotalCount)
                {
                    // New texts go under the scroll content and are added to m_txtTacticList so
                    // later calls reuse them.
                    GameObject tactics = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Lineup/lineup_tactics_txt");
                    tacticText = tactics.GetComponent<Text>();
                    m_txtTacticList.Add(tacticText);
                }
                else
                {
                    tacticText = m_txtTacticList[i];
                    tacticText.gameObject.SetActive(true);
                }
                RectTransform tacRect = tacticText.transform as RectTransform;
                // Every tactic is placed at the holder's position shifted down by the offset
                // accumulated so far.
                tacRect.localPosition = new Vector3(holderTacticsRect.localPosition.x, holderTacticsRect.localPosition.y + tacticOffest, holderTacticsRect.localPosition.z);
                tacticText.text = tacticDespeionList[i];
                // The offset goes negative by each text's preferred height plus 10 spacing;
                // heights 40 and 60 place the texts at 0 and -50 and leave the offset at -120.
                tacticOffest = tacticOffest - tacticText.preferredHeight - 10;
            }
            else
            {
                m_txtTacticList[i].gameObject.SetActive(false);
            }
        }

        // Extra 15 gap between the last tactic and the partnership block.
        tacticOffest = tacticOffest - 15;

        //羁绊根据技能描述长度动态调整位置
        m_panPartnership.transform.localPosition = new Vector3(holderTacticsRect.localPosition.x, holderTacticsRect.localPosition.y + tacticOffest, holderTacticsRect.localPosition.z);

        JsonData partnershipList = fighter.StaticData["_partnerships"];
        // A missing or non-array partnership entry is treated as zero partnerships.
        int partnershipCount = partnershipList.IsArray ? partnershipList.Count : 0;
        int partnershipTotalCount = m_txtPartnerShipList.Count;
        int indexCont = partnershipCount > partnershipTotalCount ? partnershipCount : partnershipTotalCount;
        RectTransform holderPartnershipsRect = m_holderPartnership.transform as RectTransform;
        for (int i = 0; i < indexCont; i++)
        {
            if (i < partnershipCount)
            {
                JsonData partnership = partnershipList[i];
                Text partnershipText;
                if (i >= partnershipTotalCount)
                {
                    // Parented to the holder's parent so the local position below is in the same
                    // coordinate space as the holder.
                    GameObject partnershipObj = m_scene.InstantiatePrefab(holderPartnershipsRect.parent.gameObject, "UI/Lineup/lineup_partnership_txt");
                    RectTransform rect = partnershipObj.transform as RectTransform;
                    // Two-column grid: i % 2 picks the column and i / 2 the row, so index 3 sits
                    // one holder width right and one holder height down. The position is set only
                    // at creation; reused texts keep it because their index does not change.
                    rect.localPosition = new Vector3(holderPartnershipsRect.localPosition.x + (i % 2) * holderPartnershipsRect.rect.width, holderPartnershipsRect.localPosition.y - (i / 2) * holderPartnershipsRect.rect.height, holderPartnershipsRect.localPosition.z);
                    partnershipText = partnershipObj.GetComponent<Text>();
                    m_txtPartnerShipList.Add(partnershipText);
                }
                else
                {
                    partnershipText = m_txtPartnerShipList[i];
                    partnershipText.gameObject.SetActive(true);
                }

                partnershipText.text = GameUtils.GetPartnershipCooperName(partnership);

                if (fighter.PartnershipList == null || (int)fighter.PartnershipList[i] == 0)
                {
                    partnershipText.color = partnerShipDisableColor;
                }
                else
                {
                    partnershipText.color = Color.white;
                }
            }
            else
            {
                m_txtPartnerShipList[i].gameObject.SetActive(false);
            }

        }

        // Content height is the baseline plus one holder height per partnership row, minus the
        // negative tactic offset. Rows are (count - 1) / 2 + 1, so 3 partnerships give 2 rows; 0
        // gives 1 row because C# integer division truncates -1 / 2 to 0.
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, m_scrollFighterInformationHieght + (((partnershipCount - 1) / 2) + 1) * holderPartnershipsRect.rect.height - tacticOffest);

        // Captures this call's fighter and disable flag, so the buttons act on the most recently
        // shown fighter.
        UnityAction informationDetailAction = () =>
        {
            //buttonAction
            if (disableInforamtionButton)
            {
                return;
            }
            var data = new Dictionary<string, object>();
            data["fighter"] = fighter;
            data["op"] = GameOpType.Op_Fighter_Refit_Advance_Fuse;
            SceneManager.Instance.PushScene("FighterInfo", null, data);
        };
        Scene.AddButtonAction(m_btnFighter, informationDetailAction);
        Scene.AddButtonAction(m_btnInformation, informationDetailAction);

    }
}
