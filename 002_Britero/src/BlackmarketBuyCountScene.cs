/*
 * Shows a quantity picker for one store item, with a running coin total, and performs the
 * purchase. Enter reads the item, the purchase limit and a success callback from the bundle. It
 * binds the plus and minus buttons, which step the count by 1 or 10 within the range 0 to the
 * limit and recompute the total each time. On confirm, the popup is either replaced by a
 * need-more-coins popup or a purchase request is sent, which on success reports the purchase, runs
 * the callback and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System.Collections.Generic;
using LitJson;

public class BlackmarketBuyCountScene : Scene
{
	public BlackmarketBuyCountScene ()
	{
		CacheGroupName = "blackmarket";
	}

	private Text m_txtBuyCount;
	private Text m_txtCoins;
	private Button m_btnPlus;
	private Button m_btnMinus;
	private Button m_btnPlusTen;
	private Button m_btnMinusTen;
	private Button m_btnConfirm;
	private Button m_btnBack;

	private int m_buyCount;

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_buy_count");

		m_txtBuyCount = FindChildObject ("txt_buy_count").GetComponent<Text> ();
		m_txtCoins = FindChildObject ("txt_coins").GetComponent<Text> ();
		m_btnPlus = FindChildObject ("btn_plus").GetComponent<Button> ();
		m_btnMinus = FindChildObject ("btn_minus").GetComponent<Button> ();
		m_btnPlusTen = FindChildObject ("btn_plus_ten").GetComponent<Button> ();
		m_btnMinusTen = FindChildObject ("btn_minus_ten").GetComponent<Button> ();
		m_btnConfirm = FindChildObject ("btn_confirm").GetComponent<Button> ();
		m_btnBack = FindChildObject ("btn_back").GetComponent<Button> ();

		AddButtonAction (m_btnBack, delegate() {
			SceneManager.Instance.PopScene ();
		});
		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		// All three keys are required; a missing key makes the indexer throw.
		StoreItemBuy m_storeItemBuySelected = (StoreItemBuy)data ["m_storeItemBuySelected"];
		int buyLimit = (int)data ["buyLimit"];
		HttpManager.SuccessHandler onSuccess = (HttpManager.SuccessHandler)data ["onSuccess"];

		// The count starts at 1; clamping applies only when a button changes it.
		m_buyCount = 1;
		m_txtBuyCount.text = m_buyCount.ToString ();
		m_txtCoins.text = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount).ToString ();
		AddButtonAction (m_btnPlus, delegate() {
			m_buyCount++;
			m_buyCount = m_buyCount > buyLimit ? buyLimit : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount).ToString ();
		});
		AddButtonAction (m_btnMinus, delegate() {
			m_buyCount--;
			// The count can reach 0; a total of 0 coins then passes the coin check.
			m_buyCount = m_buyCount < 0 ? 0 : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount).ToString ();
		});
		AddButtonAction (m_btnPlusTen, delegate() {
			m_buyCount += 10;
			m_buyCount = m_buyCount > buyLimit ? buyLimit : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount).ToString ();
		});
		AddButtonAction (m_btnMinusTen, delegate() {
			m_buyCount -= 10;
			m_buyCount = m_buyCount < 0 ? 0 : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount).ToString ();
		});
		AddButtonAction (m_btnConfirm, delegate() {
			int totalCoins = TotalCoinsCalculator (m_storeItemBuySelected, m_buyCount);
			PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
			if (playerInfo.coins < totalCoins) {
				// not enough
				SceneManager.Instance.PopScene ();

				Dictionary<string, object> bundle = new Dictionary<string, object> ();
				bundle ["coinsNeeded"] = totalCoins;
				SceneManager.Instance.PushScene ("BlackmarketNeedMoreCoinsScene", null, bundle, true);
			} else {
				// The analytics call, the callback and the pop run only in the success handler.
				HttpClient.BuyStoreItem (m_storeItemBuySelected.TypeKey, m_buyCount, totalCoins, delegate(JsonData json) {
					// use TalkingGame API
					TalkingGameManager.OnPurchase (m_storeItemBuySelected.TypeKey, m_buyCount, totalCoins);
					onSuccess (json);
					// pop scene
					SceneManager.Instance.PopScene ();
				});
			}
		});
	}

	public override void Exit ()
	{
		act.SetTrigger ("out");
	}

	/// <summary>
	/// Prices each unit separately. Unit i costs Coins + (DailyBuy + i) * gold_increase, capped at
	/// gold_max. For example, with Coins 10, DailyBuy 2, increase 5, max 30 and a count of 3, the
	/// units cost 20, 25 and 30, for a total of 75. A count of 0 returns 0.
	/// </summary>
	int TotalCoinsCalculator (StoreItemBuy m_storeItemBuySelected, int buyCount)
	{
		JsonData typeData = DataMgr.Instance.ItemType [m_storeItemBuySelected.TypeKey];
		int totalCoins = 0;
		for (int i = 0; i < buyCount; i++) {
			int goldIncrease = (int)typeData ["gold_increase"];
			int goldMax = (int)typeData ["gold_max"];
			int increasedCoins = m_storeItemBuySelected.Coins + (m_storeItemBuySelected.DailyBuy + i) * goldIncrease;
			increasedCoins = increasedCoins > goldMax ? goldMax : increasedCoins;
			totalCoins += increasedCoins;
		}
		return totalCoins;
	}
}
