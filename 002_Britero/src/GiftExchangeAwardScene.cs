/*
 * Popup that shows the awards of a redeemed gift code, reusing the black-market gift info prefab
 * with only its confirm button visible. Create builds a GiftExchangeAwardPan placed at the
 * position of the prefab's holder object. Enter passes it the comma-separated award string from
 * data["award"], and confirm pops the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;
using LitJson;

public class GiftExchangeAwardScene : Scene
{
    private GiftExchangeAwardPan m_giftExchangeAwardPan;

    public GiftExchangeAwardScene()
    {
        this.CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

        var btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        btnConfirm.gameObject.SetActive(true);
        var btnGet = FindChildObject("btn_get");
        var btnBuy = FindChildObject("btn_buy");
        var btnBack = FindChildObject("btn_back");
        // The prefab also carries get, buy and back buttons; hiding them leaves confirm as the
        // only way out.
        btnGet.SetActive(false);
        btnBuy.SetActive(false);
        btnBack.SetActive(false);
        
        var infoPan = FindChildObject("holder_gift_info_pan");
        m_giftExchangeAwardPan = new GiftExchangeAwardPan();
        var panObj = m_giftExchangeAwardPan.Create(this);
        panObj.transform.localPosition = infoPan.transform.localPosition;

        Scene.AddButtonAction(btnConfirm, delegate()
        {
            Britero.SceneManager.Instance.PopScene();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        m_giftExchangeAwardPan.RefreshData((string)data["award"]);
    }

    public override void Exit()
    {
        this.act.SetTrigger("out");
    }

    /// <summary>
    /// The root is hidden only when isHide asks for it, and OnBecomeTop always shows it again when
    /// this popup returns to the top.
    /// </summary>
    public override void OnLostTop(bool isHide)
    {
        if (isHide)
        {
            this.RootObject.SetActive(false);
        }
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        this.RootObject.SetActive(true);
    }
}
