/*
 * Popup scene that previews the first-recharge rewards. Create builds it from a prefab and caches
 * two buttons and an item holder. Enter wires the base button to close the popup, and the recharge
 * button to return to HomeScene and change to BlackmarketBaseScene with "reinit" set to 3. It then
 * embeds a gift panel at half scale with the panel's label and claim button hidden.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class BlackmarketFirstRechargeScene : Scene
{
    private Button  m_btnBase;
    private Button  m_btnFirstRecharge;
    private GameObject m_holdItem;

    public BlackmarketFirstRechargeScene()
    {
        CacheGroupName = "blackmarket";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_first_recharge");
        m_btnBase 			        = FindChildObject("btn_base").GetComponent<Button>();
        m_btnFirstRecharge    		= FindChildObject("btn_first_recharge").GetComponent<Button>();
        this.m_holdItem 			= FindChildObject("holder_item");
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        AddButtonAction(m_btnBase, 
                 delegate
                 {
                     SceneManager.Instance.PopScene();
                 });
        
        AddButtonAction(m_btnFirstRecharge,
                 delegate
                 {
                    var datas = new Dictionary<string, object>();
                    datas["reinit"] = 3;
                    // datas is a new dictionary, not the data passed into Enter.
                    SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene",data:datas);
                 });

        // A new panel is instantiated under the holder on every Enter call.
        var giftPan = new BlackmarketFirstRechargeGiftPan();
        var actInstance = giftPan.Create(this, this.m_holdItem);
        
        // The callback is empty because the claim button is hidden right after.
        giftPan.RefreshData(() =>
            {
            });
        //hide unused elements
        giftPan.HideUnused();
        actInstance.transform.localScale = new Vector3(0.5f, 0.5f, 1);
    }

        public override void Exit()
    {
        act.SetTrigger("out");
    }

    /// <summary>
    /// The root is hidden only when isHide is set; OnBecomeTop always reactivates it.
    /// </summary>
    public override void OnLostTop(bool isHide)
    {
        if (isHide)
        {
            RootObject.SetActive(false);
        }
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        RootObject.SetActive(true);
    }
}
