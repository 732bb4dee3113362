/*
 * Popup that shows details for one reward item: a missile, equipment, a fighter, a gift package or
 * a fighter material. Enter picks the first matching key in data, in that order, and hides the
 * previously shown panel. It creates a panel of that kind on first use and reuses its
 * ObjectInstance on later visits. The chosen panel is refreshed, placed onto the
 * holder_information placeholder's transform and made visible. The confirm button pops the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;

//物品详细信息
public class CampaignAwardInformationScene : Scene
{
    private MissileInformationPan m_missileInformationPan;
    private EquipmentInformationPan m_equipmentInformationPan;
    private LineupInformationFighterInformationPan m_fighterInformationPan;
    private BlackmarketGiftInfoPan m_blackmarketGiftInfoPan;

    /// <summary>
    /// Panel shown on the previous Enter. It is hidden first so that only one panel is visible at a
    /// time.
    /// </summary>
    GameObject m_currentInformation;

    public CampaignAwardInformationScene()
    {
        CacheGroupName = "campaign";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Campaign/campaign_award_information");

        AddButtonAction("btn_confirm", () =>
        {
            SceneManager.Instance.PopScene();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        //隐藏老的 information
        if (m_currentInformation != null) { m_currentInformation.SetActive(false); }

        //导弹
        if (data.ContainsKey("missile"))
        {
            if (m_missileInformationPan == null)
            {
                m_missileInformationPan = new MissileInformationPan();
                m_currentInformation = m_missileInformationPan.Create(this);
            }
            else
            {
                m_currentInformation = m_missileInformationPan.ObjectInstance;
            }
            m_missileInformationPan.RefreshData((Missile)data["missile"], 0);
        }
        //装备
        else if (data.ContainsKey("equipment"))
        {
            if (m_equipmentInformationPan == null)
            {
                m_equipmentInformationPan = new EquipmentInformationPan();
                m_currentInformation = m_equipmentInformationPan.Create(this);
            }
            else
            {
                m_currentInformation = m_equipmentInformationPan.ObjectInstance;
            }
            m_equipmentInformationPan.RefreshData((Equipment)data["equipment"]);
        }
        //星战幻卡
        else if (data.ContainsKey("fighter"))
        {
            // Fighters and fighter materials share one panel instance and differ only in the
            // second RefreshData flag: false for a fighter, true for a material.
            if (m_fighterInformationPan == null)
            {
                m_fighterInformationPan = new LineupInformationFighterInformationPan();
                // Unlike the missile, equipment and gift panels, this one is given RootObject as
                // its parent explicitly.
                m_currentInformation = m_fighterInformationPan.Create(this, RootObject);
            }
            else
            {
                m_currentInformation = m_fighterInformationPan.ObjectInstance;
            }

            m_fighterInformationPan.RefreshData((Fighter)data["fighter"], false, true);
        }
        else if (data.ContainsKey("giftPackage"))
        {
            if (m_blackmarketGiftInfoPan == null)
            {
                m_blackmarketGiftInfoPan = new BlackmarketGiftInfoPan();
                m_currentInformation = m_blackmarketGiftInfoPan.Create(this);
            }
            else
            {
                m_currentInformation = m_blackmarketGiftInfoPan.ObjectInstance;
            }

            m_blackmarketGiftInfoPan.RefreshData((Item)data["giftPackage"]);
        }
        //强化素材
        else if (data.ContainsKey("fighterMaterial"))
        {
            if (m_fighterInformationPan == null)
            {
                m_fighterInformationPan = new LineupInformationFighterInformationPan();
                m_currentInformation = m_fighterInformationPan.Create(this, RootObject);
            }
            else
            {
                m_currentInformation = m_fighterInformationPan.ObjectInstance;
            }
            m_fighterInformationPan.RefreshData((Fighter)data["fighterMaterial"], true, true);
        }

        //设置位置
        GameObject holder = this.FindChildObject("holder_information");
        // Position and rotation are copied in world space, while scale is copied as local scale.
        m_currentInformation.transform.position = holder.transform.position;
        m_currentInformation.transform.rotation = holder.transform.rotation;
        m_currentInformation.transform.localScale = holder.transform.localScale;

        // Activated last, after refresh and placement, because a reused panel was hidden at the
        // start of Enter.
        m_currentInformation.SetActive(true);
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }
}
