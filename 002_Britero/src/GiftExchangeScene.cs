/*
 * Popup for redeeming a gift code. The exchange button sends the typed code through
 * HttpClient.GetAwardWithCode. On success it replaces this popup with GiftExchangeAwardScene,
 * which shows the returned award string. Enter empties the input each time the popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Britero;
using LitJson;

public class GiftExchangeScene : Scene
{
    private InputField m_inputExchangePassword;
    private Button m_btnCancel;
    private Button m_btnExchange;
    
    public GiftExchangeScene()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        this.CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/system_exchange_gift");

        this.m_inputExchangePassword = FindChildObject("input_exchange_password").GetComponent<InputField>();
        this.m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();
        this.m_btnExchange = FindChildObject("btn_exchange").GetComponent<Button>();

        Scene.AddButtonAction(this.m_btnCancel, delegate
        {
            Britero.SceneManager.Instance.PopScene();
        });

        Scene.AddButtonAction(this.m_btnExchange, delegate
        {
            string exchangePassword = m_inputExchangePassword.text;
            // An empty code never reaches the server; a prompt is shown and the popup stays open.
            if(exchangePassword == null || exchangePassword == string.Empty)
            {
                UIUtils.ShowPrompt(this, "please_input_code");
                return;
            }
            HttpClient.GetAwardWithCode(exchangePassword, (LitJson.JsonData data) =>
            {
                // Player data is updated from every reply before cmd is checked, so the reply is
                // applied even when cmd reports an error.
                GameData.Instance.CurrentPlayerData.UpdateAll(data);
                int cmd = (int)data["cmd"];
                if (cmd != 0)
                {
                    // A nonzero cmd maps to a prompt key shifted down by one: cmd 1 shows
                    // "exchange_error_code0", and cmd 3 shows "exchange_error_code2".
                    UIUtils.ShowPrompt(this, "exchange_error_code" + (cmd - 1));
                }
                else
                {
                    // This popup is popped before the award scene is pushed, so closing the award
                    // scene does not bring the code entry back.
                    Britero.SceneManager.Instance.PopScene();
                    Dictionary<string, object> data2 = new Dictionary<string, object>();
                    data2["award"] = (string)data["awardStr"];
                    Britero.SceneManager.Instance.PushScene("GiftExchangeAwardScene", null, data2);
                }
            });
        });

        return this.RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        this.m_inputExchangePassword.text = string.Empty;
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }
}
