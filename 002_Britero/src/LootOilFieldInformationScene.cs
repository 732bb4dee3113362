/*
 * Shows one oil field in a popup and acts on it. Enter passes the field's data row to RefreshData.
 * RefreshData reads the live hold from the player's oil field info and writes the field's name and
 * holder. It shows occupy to everyone except the current holder, shows extend and cancel only to
 * the holder, and starts the countdown while the field is held. Occupy closes the popup and calls
 * Occupy on the home page that is then on top. Cancel and extend send their requests and apply the
 * replies to the player data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

/// <summary>
/// One oil field: its name, its holder and the time the hold has left (OilFieldInformationUpdate
/// counts it down and refreshes this when it ends). The holder extends or gives up the hold;
/// anyone else occupies the field.
/// </summary>
public class LootOilFieldInformationScene : Scene
{
    private Text m_txtOilFieldName;
    private Text m_txtHolder;
    private Text m_txtRemainingTime;
    private GameObject m_btnOccupy;
    private GameObject m_btnExtend;
    private GameObject m_btnCancel;
    private OilFieldInformationUpdate m_informationUpdate;
    private JsonData m_oilFieldData;
    /// <summary>
    /// The live hold of the field. It is read again on every RefreshData, so it reflects changes
    /// such as an extension.
    /// </summary>
    private OilFieldInfo m_oilFieldInfo;

    public LootOilFieldInformationScene()
    {
        CacheGroupName = "lootOilField";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_information");
        m_informationUpdate = RootObject.AddComponent<OilFieldInformationUpdate>();
        m_txtOilFieldName = FindChildObject("txt_oil_field_name").GetComponent<Text>();
        m_txtHolder = FindChildObject("txt_holder").GetComponent<Text>();
        m_txtRemainingTime = FindChildObject("txt_remaining_time").GetComponent<Text>();
        m_btnOccupy = FindChildObject("btn_occupy");
        m_btnExtend = FindChildObject("btn_extend");
        m_btnCancel = FindChildObject("btn_cancel");

        AddButtonAction("btn_close", () => { SceneManager.Instance.PopScene(); });
        AddButtonAction("btn_occupy", () =>
        {
            string oilFieldId = (string)m_oilFieldData["id"];
            // An ended hold is sent as owner "-1", so the field is requested as free even if a
            // player id is still stored.
            string ownerId = m_oilFieldInfo.EndTime > Watch.Instance.Now ? m_oilFieldInfo.PlayerId : "-1";
            // Popped before the call, so CurrentScene is the scene below. The cast needs that
            // scene to be the home page.
            SceneManager.Instance.PopScene();
            ((LootOilFieldHomePageScene)SceneManager.Instance.CurrentScene).Occupy(oilFieldId, ownerId);
        });
        AddButtonAction("btn_extend", OnExtend);
        AddButtonAction("btn_cancel", () =>
        {
            HttpClient.CancelOilField((string)m_oilFieldData["id"], (JsonData jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                SceneManager.Instance.PopScene(true);
            });
        });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        RefreshData((JsonData)data["oilFieldData"]);
    }

    public override void Exit()
    {
        m_informationUpdate.SetParam(new object[0]);
        act.SetTrigger("out");
    }

    public void RefreshData(JsonData oilFieldData)
    {
        m_oilFieldData = oilFieldData;
        m_oilFieldInfo = GameData.Instance.CurrentPlayerData.mOilFieldInfos.GetOilFieldInfoByTypeKey((string)oilFieldData["id"]);
        // The name's text key is picked by field type and then formatted with the field's number.
        m_txtOilFieldName.text = string.Format(TextData.Instance["oil_filed_name" + (int)oilFieldData["type"]], (int)oilFieldData["number"]);

        // A field counts as held only with a holder other than "-1" and an end time still ahead,
        // so an expired hold shows as no holder.
        bool isHeld = m_oilFieldInfo.PlayerId != "-1" && m_oilFieldInfo.EndTime > Watch.Instance.Now;
        bool isMine = isHeld && m_oilFieldInfo.PlayerId == GameData.Instance.MyPlayerData.mPlayerInfo.id;
        m_txtHolder.text = isHeld ? TextData.Instance["level_sign"] + m_oilFieldInfo.Level + " " + m_oilFieldInfo.NickName : TextData.Instance["oil_field_no_holder"];
        m_btnOccupy.SetActive(!isMine);
        m_btnExtend.SetActive(isMine);
        m_btnCancel.SetActive(isMine);
        if (isHeld)
        {
            // This scene and the row go to the countdown along with the text and the hold, for the
            // refresh when the time runs out.
            m_informationUpdate.SetParam(new object[] { m_txtRemainingTime, m_oilFieldInfo, this, oilFieldData });
        }
        else
        {
            // With no hold, the countdown is cleared and the time text is left empty.
            m_informationUpdate.SetParam(new object[0]);
            m_txtRemainingTime.text = string.Empty;
        }
    }

    /// <summary>
    /// Each extension costs the next price of oil_field_extend_gold; the list's length is how
    /// many times a hold can be extended.
    /// </summary>
    private void OnExtend()
    {
        string[] prices = ((string)DataMgr.Instance.GameServerConfig["oil_field_extend_gold"]).Split(',');
        // BuyTimes counts the extensions bought so far and indexes the price list. For example,
        // with "10,20,40" the first extension costs 10, the third costs 40, and a fourth is
        // refused.
        if (m_oilFieldInfo.BuyTimes >= prices.Length)
        {
            UIUtils.ShowPrompt(this, "oil_field_extend_used_up");
            return;
        }
        int costCoin = int.Parse(prices[m_oilFieldInfo.BuyTimes]);
        UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["oil_field_extend_confirm"], costCoin), () =>
        {
            // The confirm box is popped before the coin check, so the short-of-coins scene opens
            // over this popup and not over the box.
            SceneManager.Instance.PopScene();
            // Coins are checked before any request. With too few, the coins scene opens with the
            // amount needed.
            if (GameData.Instance.CurrentPlayerData.mPlayerInfo.coins < costCoin)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["coinsNeeded"] = costCoin;
                SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
                return;
            }
            HttpClient.ExtendOilField((string)m_oilFieldData["id"], costCoin, (JsonData jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                // Redrawn from the stored row, so the new end time and the button states show.
                RefreshData(m_oilFieldData);
            });
        });
    }
}
