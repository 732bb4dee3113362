/*
 * Shows one zone's oil fields as a grid of buttons and lets the player occupy them. Enter and the
 * zone toggles call RefreshData. It rebuilds the buttons from the zone's rows of oil field data,
 * shows the player's oil, and points the countdown component at the field the player holds, if
 * there is one. A field button pushes that field's information scene, which can call back into
 * Occupy. Quick occupy pushes a picker whose callback, QuickOccupy, looks for a free field of the
 * chosen size. Occupy either takes a free field at once or replays the server's fight against the
 * holder.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

/// <summary>
/// The oil fields of a zone (the filter), who holds each, the player's own hold and oil. A field
/// opens its information; quick occupy takes a free field of a chosen size. Taking a field
/// someone holds fights the holder.
/// </summary>
public class LootOilFieldHomePageScene : Scene
{
    // The zones of oil_field_data: Primary is zone 1, Advanced zone 2.
    public enum FilterType
    {
        Primary,
        Advanced,
    }

    // The size (oil_field_data type) chosen in LootOilFieldQuickOccupyScene.
    public delegate void OnQuickOccupy(int type);

    /// <summary>
    /// A button in the prefab whose position and rect size set the grid's first cell and spacing.
    /// New cells go under the same parent.
    /// </summary>
    private GameObject m_holderOilFieldButton;
    private Toggle m_togglePrimary;
    private Toggle m_toggleAdvanced;
    private Text m_txtOil;
    private Text m_txtMyOilFieldTime;
    /// <summary>
    /// The countdown on the hold-time text. It gets an empty array when there is nothing to count,
    /// and a text, the field and a time-up callback when there is.
    /// </summary>
    private OilFieldOccupiedRemaingTimeUpdate m_remainingTimeUpdate;
    /// <summary>
    /// The field buttons of the last refresh, kept so the next refresh can destroy them.
    /// </summary>
    private List<GameObject> m_cellList = new List<GameObject>();
    private FilterType m_filterType;

    public LootOilFieldHomePageScene()
    {
        CacheGroupName = "lootOilField";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootOilField/loot_oil_field_home_page");
        m_holderOilFieldButton = FindChildObject("holder_oil_field_button");
        m_txtOil = FindChildObject("txt_oil").GetComponent<Text>();
        m_txtMyOilFieldTime = FindChildObject("txt_my_oil_field_time").GetComponent<Text>();
        m_remainingTimeUpdate = m_txtMyOilFieldTime.gameObject.AddComponent<OilFieldOccupiedRemaingTimeUpdate>();

        m_togglePrimary = FindChildObject("toggle_primary").GetComponent<Toggle>();
        m_toggleAdvanced = FindChildObject("toggle_advanced").GetComponent<Toggle>();
        AddToggleAction(m_togglePrimary, (isOn) => { if (isOn) ChangeFilter(FilterType.Primary); });
        AddToggleAction(m_toggleAdvanced, (isOn) => { if (isOn) ChangeFilter(FilterType.Advanced); });

        AddButtonAction("btn_quick_occupy", () =>
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // The picker gets the zone as an int and QuickOccupy as its callback. QuickOccupy
            // reads the current filter itself when it is called.
            data["currentFilter"] = (int)m_filterType;
            data["callback"] = new OnQuickOccupy(QuickOccupy);
            SceneManager.Instance.PushScene("LootOilFieldQuickOccupyScene", null, data);
        });
        AddButtonAction("btn_report", () =>
        {
            HttpClient.GetOilFieldReport((JsonData jsonData) =>
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["oilFieldReportList"] = jsonData["oilFieldReportList"];
                SceneManager.Instance.PushScene("LootOilFieldBattleProgressScene", null, data);
            });
        });
        AddButtonAction("btn_oil_information", () => { SceneManager.Instance.PushScene("LootOilFieldOilInformationScene"); });
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("LootOilFieldBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        // Only data with "reinit" resets the zone to Primary; otherwise the zone chosen last
        // stays.
        if (data != null && data.ContainsKey("reinit"))
        {
            m_filterType = FilterType.Primary;
            m_togglePrimary.isOn = true;
            m_toggleAdvanced.isOn = false;
        }
        RefreshData();
    }

    public override void Exit()
    {
        // The countdown is cleared on leaving, with the same empty-array call RefreshData uses
        // when no field is held.
        m_remainingTimeUpdate.SetParam(new object[0]);
        act.SetTrigger("out");
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        if (needRefresh)
        {
            RefreshData();
        }
    }

    private void ChangeFilter(FilterType filterType)
    {
        (filterType == FilterType.Primary ? m_toggleAdvanced : m_togglePrimary).isOn = false;
        if (m_filterType != filterType)
        {
            m_filterType = filterType;
            RefreshData();
        }
    }

    /// <summary>
    /// Lays the zone's fields out from the holder, five a row, and shows the player's oil and the
    /// time left of the field the player holds.
    /// </summary>
    public void RefreshData()
    {
        foreach (GameObject cell in m_cellList)
        {
            Object.Destroy(cell);
        }
        m_cellList.Clear();

        Rect holderRect = ((RectTransform)m_holderOilFieldButton.transform).rect;
        // OilFieldZoneMap keys start at 1, so the enum value is shifted by one: Primary (0) reads
        // zone 1, and Advanced (1) reads zone 2.
        List<JsonData> oilFields = BattleDataMgr.Instance.OilFieldZoneMap[(int)m_filterType + 1];
        for (int i = 0; i < oilFields.Count; i++)
        {
            JsonData oilFieldData = oilFields[i];
            LootOilFieldButtonPan buttonPan = new LootOilFieldButtonPan();
            GameObject cell = buttonPan.Create(this, m_holderOilFieldButton.transform.parent.gameObject);
            // Cell i goes i % 5 widths right and i / 5 heights down from the holder. For example,
            // i = 7 lands two widths right and one height down.
            cell.transform.localPosition = m_holderOilFieldButton.transform.localPosition + new Vector3(i % 5 * holderRect.width, -(i / 5) * holderRect.height, 0f);
            // Each click passes that cell's own row of oil field data. The information scene reads
            // the field's live hold from it.
            buttonPan.RefreshData(oilFieldData, false, () =>
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["oilFieldData"] = oilFieldData;
                SceneManager.Instance.PushScene("LootOilFieldInformationScene", null, data);
            });
            m_cellList.Add(cell);
        }

        m_txtOil.text = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil.ToString();
        // Only a field the player holds with time still left starts the countdown; otherwise the
        // text says no field is held.
        OilFieldInfo myOilField = GetMyOilField();
        if (myOilField != null)
        {
            m_remainingTimeUpdate.SetParam(new object[] { m_txtMyOilFieldTime, myOilField, new UnityAction(OnMyOilFieldTimeUp) });
        }
        else
        {
            m_remainingTimeUpdate.SetParam(new object[0]);
            m_txtMyOilFieldTime.text = TextData.Instance["no_oil_field_held"];
        }
    }

    private OilFieldInfo GetMyOilField()
    {
        // Searches every field in the oil field data, not only the shown zone, so the hold shows
        // under either filter.
        JsonData oilFieldDataList = BattleDataMgr.Instance.OilFieldData;
        for (int i = 0; i < oilFieldDataList.Count; i++)
        {
            OilFieldInfo info = GameData.Instance.CurrentPlayerData.mOilFieldInfos.GetOilFieldInfoByTypeKey((string)oilFieldDataList[i]["id"]);
            // A field is the player's only while its player id matches and its end time is still
            // ahead. The first such field is returned.
            if (info.PlayerId == GameData.Instance.MyPlayerData.mPlayerInfo.id && info.EndTime > Watch.Instance.Now)
            {
                return info;
            }
        }
        return null;
    }

    // The hold is over: the server has given its oil, so the fields are read again.
    private void OnMyOilFieldTimeUp()
    {
        // The countdown is cleared before the request. RefreshData sets it again from the reloaded
        // field data.
        m_remainingTimeUpdate.SetParam(new object[0]);
        HttpClient.GetAllOilField((JsonData jsonData) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            RefreshData();
        });
    }

    private void QuickOccupy(int type)
    {
        // Takes the first field of the chosen type in the shown zone, in zone order, that has no
        // holder ("-1") or whose hold has ended.
        foreach (JsonData oilFieldData in BattleDataMgr.Instance.OilFieldZoneMap[(int)m_filterType + 1])
        {
            OilFieldInfo info = GameData.Instance.CurrentPlayerData.mOilFieldInfos.GetOilFieldInfoByTypeKey((string)oilFieldData["id"]);
            if ((int)oilFieldData["type"] == type && (info.PlayerId == "-1" || info.EndTime <= Watch.Instance.Now))
            {
                // Owner "-1" marks the field as free in the request.
                Occupy((string)oilFieldData["id"], "-1");
                return;
            }
        }
        // Reached only when no field of that type in the zone is free.
        UIUtils.ShowPrompt(this, "no_free_oil_field");
    }

    /// <summary>
    /// Takes the field; ownerId is its holder ("-1" for a free field), whom the server fights.
    /// </summary>
    public void Occupy(string oilFieldId, string ownerId)
    {
        HttpClient.OccupyOilField(oilFieldId, ownerId, 0, (JsonData jsonData) =>
        {
            // A reply without "result" means no fight was played. The field was taken outright, so
            // the reply is applied and the page redrawn at once.
            if (!jsonData.ContainsKey("result"))
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                RefreshData();
                UIUtils.ShowPrompt(this, "occupy_oil_field_success");
                return;
            }

            // Otherwise a fight was fought against the holder. The enemy side comes from the
            // reply's defender and the player's side from MyPlayerData, in slots 1 and 0.
            JsonData result = jsonData["result"];
            PlayerData enemyData = new PlayerData();
            enemyData.UpdateAll(jsonData["defender"]);
            BattleFighterGroup myGroup = new BattleFighterGroup();
            myGroup.Init(0);
            myGroup.SetFromPlayerData(GameData.Instance.MyPlayerData);
            BattleFighterGroup enemyGroup = new BattleFighterGroup();
            enemyGroup.Init(1);
            enemyGroup.SetFromPlayerData(enemyData);
            BattleManager.Instance.SetFighterGroup(0, myGroup);
            BattleManager.Instance.SetFighterGroup(1, enemyGroup);
            // The reply is applied only after the replay ends. GoBack then leaves the battle, and
            // the prompt picks success or failure by the sign of result.
            BattleManager.Instance.PlayEndCallback = () =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                SceneManager.Instance.GoBack();
                UIUtils.ShowPrompt(this, (int)result["result"] > 0 ? "occupy_oil_field_success" : "occupy_oil_field_failed");
            };
            // A positive result gives the win to side 0, the player.
            BattleManager.Instance.SetServerComputeResult((int)result["result"] > 0 ? 0 : 1, (int)result["battleDamage"]);
            BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.LootOil);
            BattleManager.Instance.Star = (int)result["result"];
        });
    }
}
