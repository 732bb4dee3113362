/*
 * Drives one oil field button cell. Create instantiates the prefab under the parent and caches its
 * child widgets. It must run before RefreshData, RefreshDataByType or SetSelected, which all use
 * those fields. RefreshData shows either the field's name or its owner's level and nickname, using
 * the current player's oil field info. RefreshDataByType shows only a generic name for the type.
 * SetSelected swaps the background and text colours.
 */
using Britero;
using Britero.Core;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LootOilFieldButtonPan
{
    public GameObject ObjectInstance { get; private set; }

    private Button m_btnCell;

    private Image m_imgOilFieldIcon;

    private Image m_imgOilFieldBg;

    private Image m_imgPlayerNameBg;

    private Text m_txtPlayerLevel;

    private Text m_txtPlayerName;

    private Text m_txtOilFieldName;
    
    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootOilField/loot_oil_field_button", true);
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgOilFieldIcon = Scene.FindChildObject(ObjectInstance, "img_oil_field_icon").GetComponent<Image>();
        m_imgOilFieldBg = Scene.FindChildObject(ObjectInstance, "img_oil_field_bg").GetComponent<Image>();
        m_imgPlayerNameBg = Scene.FindChildObject(ObjectInstance, "img_player_name_bg").GetComponent<Image>();
        m_txtPlayerLevel = Scene.FindChildObject(ObjectInstance, "txt_player_level").GetComponent<Text>();
        m_txtPlayerName = Scene.FindChildObject(ObjectInstance, "txt_player_name").GetComponent<Text>();
        m_txtOilFieldName = Scene.FindChildObject(ObjectInstance, "txt_oil_field_name").GetComponent<Text>();
        return ObjectInstance;
    }

    /// <summary>
    /// jsonData must hold "id" as a string and "type" and "number" as ints. The id is the key used
    /// to look up the player's OilFieldInfo.
    /// </summary>
    public void RefreshData(JsonData jsonData, bool forceShowOilFieldName, UnityAction action = null)
    {
        string id = (string)jsonData["id"];
        int type = (int)jsonData["type"];
        int number = (int)jsonData["number"];
        

        OilFieldInfos oilFieldInfos = GameData.Instance.CurrentPlayerData.mOilFieldInfos;
        OilFieldInfo oilFieldInfo = oilFieldInfos.GetOilFieldInfoByTypeKey(id);
        // The field name is shown when the PlayerId is "-1", when forced, or once EndTime is at or
        // before Watch.Instance.Now. Otherwise the owner's level and name are shown. The text key
        // appends the type, so type 2 reads "oil_filed_name2", formatted with number as {0}.
        if (oilFieldInfo.PlayerId == "-1" || forceShowOilFieldName || oilFieldInfo.EndTime <= Watch.Instance.Now)
        {
            m_txtOilFieldName.gameObject.SetActive(true);
            m_imgPlayerNameBg.gameObject.SetActive(false);
            m_txtOilFieldName.text = string.Format(TextData.Instance["oil_filed_name" + type], number);
        }
        else
        {
            m_txtOilFieldName.gameObject.SetActive(false);
            m_imgPlayerNameBg.gameObject.SetActive(true);
            // The level shows the localized "level_sign" text followed directly by the level
            // number.
            m_txtPlayerLevel.text = TextData.Instance["level_sign"] + oilFieldInfo.Level;
            m_txtPlayerName.text = oilFieldInfo.NickName;
        }
        m_imgOilFieldIcon.sprite = UIUtils.GetOilFieldIconSprite(type);

        // With a null action no button action is added here.
        if (action != null)
        {
            Scene.AddButtonAction(m_btnCell, action, true);
        }
    }

    /// <summary>
    /// Needs no JSON and no owner lookup, and always shows name mode. The key is
    /// "oil_filed_name_no_num" plus the type, used without formatting.
    /// </summary>
    public void RefreshDataByType(int type, UnityAction action = null)
    {
        m_txtOilFieldName.gameObject.SetActive(true);
        m_imgPlayerNameBg.gameObject.SetActive(false);
        m_txtOilFieldName.text = TextData.Instance["oil_filed_name_no_num" + type];
        m_imgOilFieldIcon.sprite = UIUtils.GetOilFieldIconSprite(type);

        if (action != null)
        {
            Scene.AddButtonAction(m_btnCell, action, true);
        }
    }

    /// <summary>
    /// Selected gives a white background with black text; unselected gives the reverse. The player
    /// texts are recoloured even while hidden, so they match when name mode is switched off.
    /// </summary>
    public void SetSelected(bool isSeleted)
    {
        if (isSeleted)
        {
            m_imgOilFieldBg.color = Color.white;
            m_txtOilFieldName.color = Color.black;
            m_txtPlayerLevel.color = Color.black;
            m_txtPlayerName.color = Color.black;
        }
        else
        {
            m_imgOilFieldBg.color = Color.black;
            m_txtOilFieldName.color = Color.white;
            m_txtPlayerLevel.color = Color.white;
            m_txtPlayerName.color = Color.white;
        }
    }
}
