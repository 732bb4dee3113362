/*
 * Popup that shows a store gift's contents with a buy button. Create builds the prefab, hides the
 * confirm and get buttons, places a gift info panel at the holder's position and wires back to
 * close the popup. Enter expects "m_storeItemBuySelected" (a StoreItemBuy) and "onSuccess" (a
 * success handler) in data. It fills the panel from a dummy item made from the type key and wires
 * buy to purchase one unit at its coin price.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class BlackmarketGiftInfoScene : Scene
{
   	private BlackmarketGiftInfoPan m_blackmarketGiftInfoPan;

	public BlackmarketGiftInfoScene()
	{
		CacheGroupName = "blackmarket";
	}

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

		GameObject btnConfirm = FindChildObject ("btn_confirm");
		btnConfirm.SetActive (false);

		GameObject btnGet = FindChildObject ("btn_get");
		btnGet.SetActive (false);

		var panGiftInfo 	  =  FindChildObject ("holder_gift_info_pan");
		m_blackmarketGiftInfoPan = new BlackmarketGiftInfoPan ();
		var panGiftInfoInstance = m_blackmarketGiftInfoPan.Create(this);
		panGiftInfoInstance.transform.localPosition = panGiftInfo.transform.localPosition;
		
        AddButtonAction("btn_back",
			delegate
			{
				SceneManager.Instance.PopScene();
			});

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Both keys must be present and of these types, or the casts fail.
        var storeItemBuySelected = (StoreItemBuy)data ["m_storeItemBuySelected"];
        HttpManager.SuccessHandler onSuccess = (HttpManager.SuccessHandler)data["onSuccess"];
		var item = Item.MakeDummyItem(storeItemBuySelected.TypeKey);
		m_blackmarketGiftInfoPan.RefreshData (item);
		AddButtonAction ("btn_buy", delegate 
		{
			HttpClient.BuyStoreItem (storeItemBuySelected.TypeKey, 1, storeItemBuySelected.Coins,
									(JsonData jsonData) => 
									{
										// The caller's handler runs first, and only then does the
										// popup close.
										onSuccess (jsonData);
										SceneManager.Instance.PopScene ();
									});
		});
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
