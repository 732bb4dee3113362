/*
 * Presents a popup that shows one equipment item through an EquipmentInformationPan and offers
 * actions on it. Create builds the popup on the popup canvas, finds the action buttons and places
 * the pan at a holder's transform. Enter refreshes the pan from its data dictionary, then decides
 * which buttons are visible, what they do and where they sit. Those choices depend on
 * IsUseMyPlayerData and on which keys the caller supplied. Most actions pop this scene and change
 * to another, passing the equipment or lineup slot on. The how-to-get action instead pushes a
 * scene on top, leaving this one on the stack.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using Britero;
using UnityEngine.Events;

public class EquipmentInformationScene : Scene
{
    private Button m_btnReplace;
    private Button m_btnEnhance;
    private Button m_btnEnhanceGray;
    private Button m_btnReforge;
    private Button m_btnHowToGet;
    private Button m_btnHowToGetGrey;

    private EquipmentInformationPan m_equipmentInformationPan;
    private Equipment m_equipment = null;

    public EquipmentInformationScene()
    {
        CacheGroupName = "equipment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Equipment/equipment_information");

        AddButtonAction("btn_back", () =>
        {
            SceneManager.Instance.PopScene(false);
        }, true);

        // 获取所有按钮控件
        m_btnReplace = FindChildObject("btn_replace").GetComponent<Button>();
        m_btnEnhance = FindChildObject("btn_enhance").GetComponent<Button>();
        m_btnEnhanceGray = FindChildObject("btn_enhance_gray").GetComponent<Button>();
        m_btnReforge = FindChildObject("btn_reforge").GetComponent<Button>();
        m_btnHowToGet = FindChildObject("btn_how_to_get").GetComponent<Button>();
        m_btnHowToGetGrey = FindChildObject("btn_how_to_get2").GetComponent<Button>();

        // The pan's Create parents it under this scene's root. It then takes the holder's
        // position, rotation and local scale, so the placeholder in the prefab decides where it
        // appears.
        m_equipmentInformationPan = new EquipmentInformationPan();
        GameObject panObject = m_equipmentInformationPan.Create(this);
        GameObject holder = FindChildObject("holder_equipment_information");
        panObject.transform.position = holder.transform.position;
        panObject.transform.rotation = holder.transform.rotation;
        panObject.transform.localScale = holder.transform.localScale;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Without an equipment key the previously held equipment is kept and shown again.
        if (null != data && data.ContainsKey("equipment"))
        {
            m_equipment = (Equipment)data["equipment"];
        }

        m_equipmentInformationPan.RefreshData(m_equipment);

        //------------------------------ 我的数据相关操作
        if (GameData.Instance.IsUseMyPlayerData())
        {
            // Enhancing is capped at twice the player's level. At player level 30, an item of
            // level 60 or more gets the grey button, whose click only shows a max-level prompt.
            // Level 59 gets the live button, which pops this scene and opens the enhance scene
            // with this equipment.
            if (m_equipment.Level >= GameData.Instance.CurrentPlayerData.mPlayerInfo.level * 2)
            {
                m_btnEnhance.gameObject.SetActive(false);
                m_btnEnhanceGray.gameObject.SetActive(true);
                Scene.AddButtonAction(m_btnEnhanceGray, () =>
                {
                    GameObject promptObject = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
                    promptObject.AddComponent<PromptUpdate>();
                    promptObject.SendMessage("init", TextData.Instance["enhance_to_max_level"]);
                }, true);
            }
            else
            {
                m_btnEnhance.gameObject.SetActive(true);
                m_btnEnhanceGray.gameObject.SetActive(false);
                Scene.AddButtonAction(m_btnEnhance, () =>
                {
                    SceneManager.Instance.PopScene(false);
                    Dictionary<string, object> data1 = new Dictionary<string, object>();
                    data1["equipment"] = m_equipment;
                    SceneManager.Instance.ChangeToScene("EquipmentEnhanceScene", null, data1);
                }, true);
            }
        }
        else
        {
            // When IsUseMyPlayerData is false, neither enhance button is shown.
            m_btnEnhance.gameObject.SetActive(false);
            m_btnEnhanceGray.gameObject.SetActive(false);
        }

        //------------------------------ 是否开放重铸
        m_btnReforge.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());

        // The handler is registered even while the button is hidden. On click it stops if
        // reforging is not unlocked, and it refuses ratings below 4 with a prompt (3 is refused, 4
        // proceeds). Otherwise it pops this scene and opens the reforge scene with the same
        // dictionary this Enter received.
        Scene.AddButtonAction(m_btnReforge, () =>
        {
            if (!UIUtils.CheckLevelUnlocked(this, DataMgr.LevelUnlockType.Reforge))
            {
                return;
            }

            if ((int)m_equipment.StaticData["rating"] < 4)
            {
                GameObject promptObject = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
                promptObject.AddComponent<PromptUpdate>();
                promptObject.SendMessage("init", TextData.Instance["can_not_reforge_equipment_rating_low_than_four"]);
                return;
            }

            SceneManager.Instance.PopScene(false);
            SceneManager.Instance.ChangeToScene("EquipmentReforgeScene", null, data);
        }, true);

        //------------------------------ 根据类型显示按钮
        // 替换
        if (data.ContainsKey("lineupSlot") && data.ContainsKey("slotIndex"))
        {
            // Replace is wired only when both lineupSlot and slotIndex were supplied; they are
            // forwarded to the selection scene.
            Scene.AddButtonAction(m_btnReplace, () =>
            {
                SceneManager.Instance.PopScene(false);
                Dictionary<string, object> data1 = new Dictionary<string, object>();
                data1["lineupSlot"] = data["lineupSlot"];
                data1["slotIndex"] = data["slotIndex"];
                SceneManager.Instance.ChangeToScene("LineupEquipmentSelectScene", null, data1);
            }, true);
            m_btnReplace.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());

            // Three-button layout: enhance moves to the centre, and replace and reforge sit one
            // spacing either side. Example: replace at -100 and enhance at 100 give dis 200, so
            // replace goes to -200, enhance to 0 and reforge to 200. When enhance is already at 0,
            // nothing moves, so later Enter calls do not shift it again.
            float posXLeft = m_btnReplace.transform.localPosition.x;
            float posXRight = m_btnEnhance.transform.localPosition.x;
            float dis = posXRight - posXLeft;
            // 修复重铸开放后界面位置布局问题
            if (posXRight != 0)
            {
                m_btnReplace.transform.localPosition = new Vector3(-dis, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
                m_btnEnhance.transform.localPosition = new Vector3(0, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);
                m_btnEnhanceGray.transform.localPosition = new Vector3(0, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);
                m_btnReforge.transform.localPosition = new Vector3(dis, m_btnReforge.transform.localPosition.y, m_btnReforge.transform.localPosition.z);
            }
        }
        else
        {
            m_btnReplace.gameObject.SetActive(false);

            // The inverse two-button layout applies only when enhance sits at 0. It shifts
            // replace, enhance and reforge left by half the replace-to-enhance spacing. Example:
            // replace -200 and enhance 0 give dis 100, so enhance goes to -100 and reforge from
            // 200 to 100.
            float posXLeft = m_btnReplace.transform.localPosition.x;
            float posXRight = m_btnEnhance.transform.localPosition.x;
            float dis = (posXRight - posXLeft) / 2;
            // 修复重铸开放后界面位置布局问题
            if (posXRight == 0)
            {
                m_btnReplace.transform.localPosition = new Vector3(posXLeft - dis, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
                m_btnEnhance.transform.localPosition = new Vector3(posXRight - dis, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);
                m_btnEnhanceGray.transform.localPosition = new Vector3(posXRight - dis, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);
                m_btnReforge.transform.localPosition = new Vector3(m_btnReforge.transform.localPosition.x - dis, m_btnReforge.transform.localPosition.y, m_btnReforge.transform.localPosition.z);
            }
        }

        //---------------------------我如何获得
        Scene.AddButtonAction(m_btnHowToGet, () =>
        {
            Dictionary<string, object> data1 = new Dictionary<string, object>();
            // The drop list is looked up by static id at click time, so it follows the equipment
            // currently held.
            data1["dropList"] = UIUtils.GetDropList((string)m_equipment.StaticData["id"]);
            SceneManager.Instance.PushScene("GalleryHowToGetScene", null, data1, true, true);
        }, true);

        Scene.AddButtonAction(m_btnHowToGetGrey, () =>
        {
            UIUtils.ShowPrompt(this, "can_not_drop_this_in_level");
        }, true);

        //---------------------------从助手过来后不显示按钮
        if (data.ContainsKey("no_button"))
        {
            // no_button overrides every earlier visibility decision and hides all six action
            // buttons.
            m_btnReplace.gameObject.SetActive(false);
            m_btnEnhance.gameObject.SetActive(false);
            m_btnEnhanceGray.gameObject.SetActive(false);
            m_btnReforge.gameObject.SetActive(false);
            m_btnHowToGet.gameObject.SetActive(false);
            m_btnHowToGetGrey.gameObject.SetActive(false);
        }
        // 看是否开启我如何获得入口(自己背包界面进入的)
        else if (data.ContainsKey("showHowToGet"))
        {
            m_btnReplace.gameObject.SetActive(false);
            m_btnEnhance.gameObject.SetActive(false);
            m_btnEnhanceGray.gameObject.SetActive(false);
            m_btnReforge.gameObject.SetActive(false);

            // With showHowToGet only the how-to-get pair remains; a null drop list selects the
            // grey variant, whose click only shows a prompt.
            List<string> dropList = UIUtils.GetDropList((string)m_equipment.StaticData["id"]);
            if (dropList != null)
            {
                m_btnHowToGet.gameObject.SetActive(true);
                m_btnHowToGetGrey.gameObject.SetActive(false);
            }
            else
            {
                m_btnHowToGet.gameObject.SetActive(false);
                m_btnHowToGetGrey.gameObject.SetActive(true);
            }
        }
        else
        {
            // Without either key, neither how-to-get button shows, and the other buttons keep the
            // visibility set above.
            m_btnHowToGet.gameObject.SetActive(false);
            m_btnHowToGetGrey.gameObject.SetActive(false);
        }
    }

    public override void Exit()
    {
        // Exit only sets the out trigger on act; nothing is deactivated here.
        act.SetTrigger("out");
    }

    /// <summary>
    /// When isHide is false, the popup stays visible beneath the new top scene.
    /// </summary>
    public override void OnLostTop(bool isHide)
    {
        // 界面失去最顶端显示的时候就要隐藏这个界面,否则遮盖上层界面
        if (isHide)
        {
            RootObject.SetActive(false);
        }
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        // Reactivates unconditionally, undoing any hide from OnLostTop.
        RootObject.SetActive(true);
    }
}
