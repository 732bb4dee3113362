/*
 * Renders one recharge offer from the pay center's list and runs its payment. RefreshData reads
 * the offer at the given index and shows its price, base coins and any bonus coins. It also shows
 * a first-recharge tip unless the player already owns that product. The recharge button starts an
 * SDK payment. On success, or when the order needs checking, the coin balance is re-fetched,
 * merged into player data and the caller's callback is invoked.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;
using DraroMex;
using LitJson;
using melnoTia;

public class BlackmarketRechargeCellPan
{
    Text m_txtMoney;
    Text m_txtBuyCoins;
    GameObject m_strAddedCoins;
    Text m_txtAddedCoins;
    Text m_txtActivityInfo;
    Button m_btnRecharge;
    GameObject m_panFirstRechargeRewardTip;

    Scene m_scene;

    GameObject ObjectInstance
    {
        get;
        set;
    }

    /// <summary>
    /// Must run before RefreshData, which writes to the widgets bound here.
    /// </summary>
    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_recharge_cell");
        m_txtMoney = Scene.FindChildObject(ObjectInstance, "txt_money").GetComponent<Text>();
        m_txtBuyCoins = Scene.FindChildObject(ObjectInstance, "txt_buy_coins").GetComponent<Text>();
        m_strAddedCoins = Scene.FindChildObject(ObjectInstance, "str_added_coins");
        m_txtAddedCoins = Scene.FindChildObject(ObjectInstance, "txt_added_coins").GetComponent<Text>();
        m_txtActivityInfo = Scene.FindChildObject(ObjectInstance, "txt_activity_info").GetComponent<Text>();
        m_btnRecharge = Scene.FindChildObject(ObjectInstance, "btn_recharge").GetComponent<Button>();
        m_panFirstRechargeRewardTip = Scene.FindChildObject(ObjectInstance, "pan_first_recharge_reward_tip");

        return ObjectInstance;
    }

    public void RefreshData(int index, UnityEngine.Events.UnityAction callback)
    {
        PayItem payItem = PayCenter.Instance.PayItems[index];
        m_txtMoney.text = payItem.PriceTitle;
        // Base coins are ten per price unit, and anything above that is bonus. Price 6 with 66
        // bucks shows 60 and 6, and the bonus label only appears when bucks exceed the base.
        m_txtBuyCoins.text = (payItem.Price * 10d).ToString();
        m_txtAddedCoins.text = (payItem.Bucks - (payItem.Price * 10d)).ToString();
        m_strAddedCoins.SetActive(payItem.Bucks > (payItem.Price * 10d));
        m_txtActivityInfo.gameObject.SetActive(false);

        // The last dot-separated segment of the product id is the key checked against the player's
        // purchased products; x.y.z gives z.
        string[] productIdInfos = payItem.ProductId.Split('.');
        string productIdTypeKey = productIdInfos[productIdInfos.Length - 1];
        m_panFirstRechargeRewardTip.SetActive(!GameData.Instance.CurrentPlayerData.mPlayerCoinsProduct.Contains(productIdTypeKey));

        Scene.AddButtonAction(m_btnRecharge, () =>
        {
            // The amount sent with the payment is normally the offer's bucks, but for one channel
            // it is only the base coins.
            int bucks = payItem.Bucks;
            if (SDKTools.Channel == "10000033_ADYYB")
            {
                bucks = (int)(payItem.Price * 10d);
            }

            SDKHelper.Pay(payItem.ProductId, bucks, payItem.Price, (RenvoLixPayAction result) =>
            {
                switch (result)
                {
                    case RenvoLixPayAction.PAY_SUCCESS: //=2001,//支付成功
                        // The balance is re-fetched and merged before the message box and the
                        // callback run, so the callback sees the updated coins.
                        HttpClient.CheckPlayerCoins((JsonData data) =>
                        {
                            GameData.Instance.CurrentPlayerData.UpdateAll(data);

                            UIUtils.ShowMessageBox(TextData.Instance["pay_success"], "OK", null);
                            callback();

                        }, null);

                        break;
                    case RenvoLixPayAction.PAY_ERROR: //=2002,//支付错误
                        UIUtils.ShowPrompt(m_scene, "pay_fail_buy");
                        break;
                    case (RenvoLixPayAction)PayResult.PaySdkPaying: //=2006,//正在支付中
                        RenvoLixTools.OnPaying();
                        break;
                    case (RenvoLixPayAction)PayResult.PaySdkNeedCheck: //=2008,//需要游戏进行订单查询
                        // A pending order also refreshes coins and calls callback, but shows the
                        // waiting notice instead of a success message.
                        HttpClient.CheckPlayerCoins((JsonData data) =>
                        {
                            GameData.Instance.CurrentPlayerData.UpdateAll(data);
                            RenvoLixTools.OnPayWaitCheck();

                            callback();
                        }, null);

                        break;
                    // Other payment results are ignored.
                    default:
                        break;
                }
            });
        });
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }
}
