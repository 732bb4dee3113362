/*
 * Pops up a notice that the player lacks coins, showing the amount passed in as coinsNeeded. When
 * recharging is enabled, its recharge button closes the popup, goes back to the home scene and
 * switches to the black-market scene; otherwise it shows a prompt. The cancel button only closes
 * the popup.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketNeedMoreCoinsScene : Scene
{
    Text m_txtCoins;
    Button m_btnRecharge;
    Button m_btnCancel;

    public BlackmarketNeedMoreCoinsScene()
    {
        CacheGroupName = "blackmarket";
    }

    override public GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_need_more_coins");
        m_txtCoins = FindChildObject("txt_coins").GetComponent<Text>();
        m_btnRecharge = FindChildObject("btn_recharge").GetComponent<Button>();
        m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();

        Scene.AddButtonAction(m_btnRecharge, () =>
        {
            if (Config.ENABLE_RECHARGE)
            {
                SceneManager.Instance.PopScene();
                var datas = new Dictionary<string, object>();
                datas["reinit"] = 3;
                SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, datas);
            }
            else
            {
                UIUtils.ShowPrompt(null, "recharge_close");
            }
        });
        Scene.AddButtonAction(m_btnCancel, () =>
        {
            SceneManager.Instance.PopScene();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        // data must hold coinsNeeded as a boxed int, otherwise this cast throws.
        m_txtCoins.text = ((int)data["coinsNeeded"]).ToString();
    }

    override public void Exit()
    {
        act.SetTrigger("out");
    }
}
