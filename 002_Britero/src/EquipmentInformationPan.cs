/*
 * Shows the detail card for one equipment item inside a host scene. Create must run first: it
 * instantiates the prefab under the scene root, caches the child widgets, hooks the scroll hint
 * and records the prefab's baseline heights. RefreshData then fills the widgets from the
 * equipment's static JSON data and runtime fields and builds the partnership text. It then grows
 * the scroll content and moves the description panel by how much the two variable texts exceed
 * those baselines. Because every layout value is derived from the captured baselines, RefreshData
 * can run repeatedly without the sizes creeping.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;
using UnityEngine.UI;
using LitJson;

public class EquipmentInformationPan
{
    private Image m_imgBg;
    private Text m_txtEquipmentName;
    private Image m_imgFlag;
    private Image m_imgEquipment;
    private GameObject m_panFighterName;
    private Text m_txtFighterName;
    private ScrollRect m_scrollEquipmentInformation;
    private Text m_txtAttrName;
    private Text m_txtAttrValue;
    private Text m_txtLevel;
    private Text m_txtTrait;
    private Text m_txtAlPercent;
    private Text m_txtMgPercent;
    private Text m_txtTiPercent;
    private GameObject m_panPartnershipInfo;
    private Text m_txtPartnershipInfo;
    private GameObject m_panEquipmentInfo;
    private Text m_txtEquipmentInfo;
    private GameObject m_panDownIcon;
    /// <summary>
    /// Six star images in display order; RefreshData enables the first rating of them.
    /// </summary>
    private List<Image> m_imgStarList;  // 几星级

    /// <summary>
    /// Content height and the two texts' preferred heights as the prefab lays them out, captured
    /// once in Create; RefreshData measures growth against these, so repeated refreshes never
    /// accumulate.
    /// </summary>
    private float m_scrollEquipmentInformationHieght;
    private float m_txtEquipmentInfoHeight;
    private float m_txtPartnershipInfoHeight;

    public GameObject ObjectInstance { get; set; }
    public EquipmentInformationPan() { }

    /// <summary>
    /// Must be called before RefreshData, because every field used there is assigned here; each
    /// lookup expects the named child to exist in the prefab.
    /// </summary>
    public GameObject Create(Scene scene)
    {
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Equipment/equipment_information_pan", true);

        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtEquipmentName = Scene.FindChildObject(ObjectInstance, "txt_equipment_name").GetComponent<Text>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_imgEquipment = Scene.FindChildObject(ObjectInstance, "img_equipment").GetComponent<Image>();
        m_panFighterName = Scene.FindChildObject(ObjectInstance, "pan_fighter_name");
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_scrollEquipmentInformation = Scene.FindChildObject(ObjectInstance, "scroll_equipment_information").GetComponent<ScrollRect>();
        m_txtAttrName = Scene.FindChildObject(ObjectInstance, "txt_attr_name").GetComponent<Text>();
        m_txtAttrValue = Scene.FindChildObject(ObjectInstance, "txt_attr_value").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtTrait = Scene.FindChildObject(ObjectInstance, "txt_trait").GetComponent<Text>();
        m_txtAlPercent = Scene.FindChildObject(ObjectInstance, "txt_al_percent").GetComponent<Text>();
        m_txtMgPercent = Scene.FindChildObject(ObjectInstance, "txt_mg_percent").GetComponent<Text>();
        m_txtTiPercent = Scene.FindChildObject(ObjectInstance, "txt_ti_percent").GetComponent<Text>();
        m_panPartnershipInfo = Scene.FindChildObject(ObjectInstance, "pan_partnership_info");
        m_txtPartnershipInfo = Scene.FindChildObject(ObjectInstance, "txt_partnership_info").GetComponent<Text>();
        m_panEquipmentInfo = Scene.FindChildObject(ObjectInstance, "pan_equipment_info");
        m_txtEquipmentInfo = Scene.FindChildObject(ObjectInstance, "txt_equipment_info").GetComponent<Text>();
        m_panDownIcon = Scene.FindChildObject(ObjectInstance, "pan_down_icon");

        // Clearing first leaves only this listener on the scroll view. The down-arrow hint stays
        // visible while the vertical normalized position is above 0, i.e. until the content is
        // scrolled fully to the bottom (y = 0).
        m_scrollEquipmentInformation.onValueChanged.RemoveAllListeners();
        m_scrollEquipmentInformation.onValueChanged.AddListener(data =>
        {
            m_panDownIcon.SetActive(data.y > 0);
        });

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        m_scrollEquipmentInformationHieght = m_scrollEquipmentInformation.content.rect.height;
        m_txtEquipmentInfoHeight = m_txtEquipmentInfo.preferredHeight;
        m_txtPartnershipInfoHeight = m_txtPartnershipInfo.preferredHeight;

        return ObjectInstance;
    }

    /// <summary>
    /// Expects StaticData to hold integer rating, type, country and quality plus a _partnerships
    /// object.
    /// </summary>
    public void RefreshData(Equipment equipment)
    {
        int rating = (int)equipment.StaticData["rating"];
        int type = (int)equipment.StaticData["type"];
        int country = (int)equipment.StaticData["country"];
        int quality = (int)equipment.StaticData["quality"];

        // Background and icon are resized to their sprites' native size because the chosen sprite
        // changes with rating and item.
        m_imgBg.sprite = UIUtils.GetTitleSpriteByRating(rating);
        m_imgBg.SetNativeSize();

        m_txtEquipmentName.color = UIUtils.GetRatingColor(rating);
        m_txtEquipmentName.text = equipment.GetName();

        m_imgEquipment.sprite = UIUtils.GetEquipmentIconSprite(equipment);
        m_imgEquipment.SetNativeSize();

        // 是否有国籍
        if (country == -1)
        {
            m_imgFlag.gameObject.SetActive(false);
        }
        else
        {
            m_imgFlag.gameObject.SetActive(true);
            m_imgFlag.sprite = UIUtils.GetFlagSprite(country);
        }

        // 是否装备在阵容上（即谁身上）
        m_panFighterName.SetActive(equipment.LineupSlotId != string.Empty);
        // A non-empty slot id is resolved to a lineup slot, whose FighterId is resolved to the
        // fighter whose name is shown; an empty id hides the name panel.
        if (equipment.LineupSlotId != string.Empty)
        {
            LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(equipment.LineupSlotId);
            Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
            m_txtFighterName.text = fighter.GetName();
        }

        // The label key is built from the type, e.g. type 2 reads equipment_main_attr_full_2.
        m_txtAttrName.text = TextData.Instance["equipment_main_attr_full_" + type];
        m_txtAttrValue.text = "+" + equipment.BufValue;
        m_txtLevel.text = equipment.Level.ToString();
        m_txtTrait.text = quality.ToString();
        m_txtAlPercent.text = equipment.AlIncreasePercent + "%";
        m_txtMgPercent.text = equipment.MgIncreasePercent + "%";
        m_txtTiPercent.text = equipment.TiIncreasePercent + "%";
        m_txtEquipmentInfo.text = equipment.GetDescription();

        // Star i is shown only when i < rating: rating 4 shows the first four and hides the last
        // two, and any rating of 6 or more shows all six.
        for (int i = 0; i < m_imgStarList.Count; ++i)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        // 帮帮文字
        float txtPartnershipInfoHeightOffset = 0;
        // Each key is a fighter type. Its name uses the highlighted format when the current
        // player's fighters include one of that type, and the plain format otherwise. Only nonzero
        // buff percentages are appended after it, and every entry ends with a newline.
        if (equipment.StaticData["_partnerships"].Keys.Count > 0)
        {
            JsonData partnerships = equipment.StaticData["_partnerships"];
            string txtInfo = string.Empty;
            foreach (string key in partnerships.Keys)
            {
                JsonData partnershipInfo = partnerships[key];

                Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByTypeKey(key);
                if (fighter != null)
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc_color"], GameUtils.GetNameByTypeId(key));
                }
                else
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc"], GameUtils.GetNameByTypeId(key));
                }

                // Zero buffs are skipped, so an entry with hp 10 and attack 0 gets only the hp
                // phrase.
                if ((int)partnershipInfo["buff_hp_percent"] != 0)
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc2"], (int)partnershipInfo["buff_hp_percent"]);
                }
                if ((int)partnershipInfo["buff_attack_percent"] != 0)
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc0"], (int)partnershipInfo["buff_attack_percent"]);
                }
                if ((int)partnershipInfo["buff_defence_percent"] != 0)
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc1"], (int)partnershipInfo["buff_defence_percent"]);
                }
                if ((int)partnershipInfo["buff_energy_percent"] != 0)
                {
                    txtInfo += string.Format(TextData.Instance["partnership_desc3"], (int)partnershipInfo["buff_energy_percent"]);
                }

                txtInfo += "\n";
            }

            m_txtPartnershipInfo.text = txtInfo;
            // The offset is the panel's laid-out height plus how far the new text outgrew its
            // baseline. Example: panel 120, baseline text 30 and new text 75 give 120 + 75 - 30 =
            // 165.
            txtPartnershipInfoHeightOffset = ((RectTransform)m_panPartnershipInfo.transform).rect.height + m_txtPartnershipInfo.preferredHeight - m_txtPartnershipInfoHeight;
            m_panPartnershipInfo.SetActive(true);
        }
        else
        {
            m_panPartnershipInfo.SetActive(false);
        }

        // The description panel sits offset below the partnership panel's y; with no partnerships
        // the offset is 0, so it takes the hidden panel's place. Content grows by the
        // description's growth plus that offset, e.g. baseline 400, description 50 taller and
        // offset 165 give 615.
        m_panEquipmentInfo.transform.localPosition = new Vector2(m_panEquipmentInfo.transform.localPosition.x, m_panPartnershipInfo.transform.localPosition.y - txtPartnershipInfoHeightOffset);
        m_scrollEquipmentInformation.content.sizeDelta = new Vector2(m_scrollEquipmentInformation.content.sizeDelta.x, m_scrollEquipmentInformationHieght + m_txtEquipmentInfo.preferredHeight - m_txtEquipmentInfoHeight + txtPartnershipInfoHeightOffset);
        // Each refresh starts the view at the top.
        m_scrollEquipmentInformation.verticalNormalizedPosition = 1;
    }
}
