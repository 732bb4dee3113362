/*
 * Shows the oil price and sells all of the player's oil. Enter clears the texts, shows the
 * player's oil, and asks the server for the price list. The reply draws the current price through
 * RefreshData, then hands the list to the update component, which calls RefreshData again with
 * each price's index as it comes due. Sell sends the price last shown and rewrites the oil count
 * from the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

/// <summary>
/// The oil market: the price now, the prices before it, the player's oil, and selling it all at
/// the price now. LootOilFieldOilInformationUpdate moves the price on at the next price time.
/// </summary>
public class LootOilFieldOilInformationScene : Scene
{
    private Text m_txtPrice;
    private Text m_txtPriceHistory;
    private Text m_txtOil;
    private LootOilFieldOilInformationUpdate m_oilInformationUpdate;
    /// <summary>
    /// The price last drawn by RefreshData; sell sends this value as the price.
    /// </summary>
    private int m_currentPrice;

    public LootOilFieldOilInformationScene()
    {
        CacheGroupName = "lootOilField";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_oil_information");
        m_oilInformationUpdate = RootObject.AddComponent<LootOilFieldOilInformationUpdate>();
        m_txtPrice = FindChildObject("txt_price").GetComponent<Text>();
        m_txtPriceHistory = FindChildObject("txt_price_history").GetComponent<Text>();
        m_txtOil = FindChildObject("txt_oil").GetComponent<Text>();

        AddButtonAction("btn_close", () => { SceneManager.Instance.PopScene(true); });
        AddButtonAction("btn_sell", () =>
        {
            // Selling is refused before any request when the player has no oil.
            if (GameData.Instance.CurrentPlayerData.mPlayerInfo.oil <= 0)
            {
                UIUtils.ShowPrompt(this, "no_oil_to_sell");
                return;
            }
            HttpClient.SellOil(m_currentPrice, (JsonData jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                m_txtOil.text = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil.ToString();
                UIUtils.ShowPrompt(this, "sell_oil_success");
            });
        });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // Cleared first, so an old price does not show while the request is pending.
        m_txtPrice.text = string.Empty;
        m_txtPriceHistory.text = string.Empty;
        m_txtOil.text = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil.ToString();
        HttpClient.OilPriceHistory((JsonData jsonData) =>
        {
            JsonData oilHistoryPriceList = jsonData["oilHistoryPrice"];
            RefreshData(oilHistoryPriceList, -1);
            m_oilInformationUpdate.SetParam(new object[] { this, oilHistoryPriceList });
        });
    }

    public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// index is the price that has just come due; -1 takes the last one whose time has passed.
    /// The list is in time order.
    /// </summary>
    public void RefreshData(JsonData oilHistoryPriceList, int index)
    {
        if (index < 0)
        {
            // Keeps the last index whose time has passed. For example, with times at 9:00, 10:00
            // and 11:00 and the clock at 10:30, index becomes 1.
            for (int i = 0; i < oilHistoryPriceList.Count; i++)
            {
                if (Watch.LongToDateTime((long)oilHistoryPriceList[i]["priceTime"]) <= Watch.Instance.Now)
                {
                    index = i;
                }
            }
        }
        if (index < 0)
        {
            // If no price has come due yet, nothing is drawn, m_currentPrice is left as it was,
            // and the texts stay as they were.
            return;
        }

        m_currentPrice = (int)oilHistoryPriceList[index]["price"];
        m_txtPrice.text = m_currentPrice.ToString();
        List<string> prices = new List<string>();
        // The history lists every price up to and including the current one, oldest first,
        // separated by spaces.
        for (int i = 0; i <= index; i++)
        {
            prices.Add(((int)oilHistoryPriceList[i]["price"]).ToString());
        }
        m_txtPriceHistory.text = string.Join(" ", prices.ToArray());
        m_txtOil.text = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil.ToString();
    }
}
