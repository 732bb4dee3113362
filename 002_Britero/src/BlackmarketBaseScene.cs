/*
 * Runs a tabbed shop screen in which five toggles each switch on one content panel and a shared
 * row of action buttons. ChangeTab calls every tab handler, passing true only for the chosen tab.
 * That handler builds its panel on first use, refreshes it, hides the other panels and rebinds the
 * shared buttons to the panel's handlers, while the other handlers only reset their label colour.
 * Enter picks the starting tab from the incoming bundle and otherwise keeps the last tab. DidOut
 * unloads the list panels once another scene is current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;
using LitJson;

public class BlackmarketBaseScene : Scene
{
	public BlackmarketBaseScene ()
	{
		CacheGroupName = "blackmarket";
	}
	
	public enum TabType
	{
		FIGHTER,
		ITEM,
		GIFTPACKAGE,
		RECHARGE,
		VIP
	}
	
	private Toggle m_toggleFighter;
	private Toggle m_toggleItem;
	private Toggle m_toggleGiftPackage;
	private Toggle m_toggleRecharge;
	private Toggle m_toggleVip;
	private Text m_strFighter;
	private Text m_strItem;
	private Text m_strGiftPackage;
	private Text m_strRecharge;
	private Text m_strVip;
	private GameObject m_panContent;

	private Button m_btnSearchOnce;
	private Button m_btnSearchTen;
	private Button m_btnInformation;
	private Button m_btnBuy;

	private TabType m_currentTab;
	private string m_itemTypeKey;

	/// <summary>
	/// Label colour for a tab that is not selected; the selected tab's label is set to black.
	/// </summary>
	private readonly Color defaultToggleTextColor = new Color (1f, 0.9764706f, 0.7294118f);

	private BlackmarketFighterPan m_blackmarketFighterPan;
	private BlackmarketItemPan m_blackmarketItemPan;
	private BlackmarketItemPan m_blackmarketGiftPackagePan;
	private BlackmarketRechargePan m_blackmarketRechargePan;
	private BlackmarketVipListPan m_blackmarketVipListPan;

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Blackmarket/blackmarket_base");

		m_toggleFighter = FindChildObject ("toggle_fighter").GetComponent<Toggle> ();
		m_toggleItem = FindChildObject ("toggle_item").GetComponent<Toggle> ();
		m_toggleGiftPackage = FindChildObject ("toggle_gift_package").GetComponent<Toggle> ();
		m_toggleRecharge = FindChildObject ("toggle_recharge").GetComponent<Toggle> ();
		m_toggleVip = FindChildObject ("toggle_vip").GetComponent<Toggle> ();
		m_strFighter = FindChildObject ("str_fighter").GetComponent<Text> ();
		m_strItem = FindChildObject ("str_item").GetComponent<Text> ();
		m_strGiftPackage = FindChildObject ("str_gift_package").GetComponent<Text> ();
		m_strRecharge = FindChildObject ("str_recharge").GetComponent<Text> ();
		m_strVip = FindChildObject ("str_vip").GetComponent<Text> ();
		m_panContent = FindChildObject ("pan_content");

		m_btnSearchOnce = FindChildObject ("btn_search_once").GetComponent<Button> ();
		m_btnSearchTen = FindChildObject ("btn_search_ten").GetComponent<Button> ();
		m_btnInformation = FindChildObject ("btn_information").GetComponent<Button> ();
		m_btnBuy = FindChildObject ("btn_buy").GetComponent<Button> ();

		AddToggleAction (m_toggleFighter, OnTabFighter);
		AddToggleAction (m_toggleItem, OnTabItem);
		AddToggleAction (m_toggleGiftPackage, OnTabGiftPackage);
		AddToggleAction (m_toggleRecharge, OnTabRecharge);
		AddToggleAction (m_toggleVip, OnTabVip);

		AddButtonAction ("btn_back", delegate() {
			SceneManager.Instance.GoBack ();
		});

		m_currentTab = TabType.FIGHTER;
		m_itemTypeKey = string.Empty;

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		SceneManager.Instance.AddSharedScene ("TopBlackBg");

		SceneManager.Instance.AddSharedScene ("LoginBg");

		SceneManager.Instance.AddSharedScene ("TopInfoBar");

		if (data != null) {
			// When a bundle is given it must hold an int under "reinit", or the dictionary indexer
			// throws. The value 0 selects fighters, 1 selects items with an optional item key, and
			// 3 selects recharge. Any other value keeps the previous tab. A key set here persists
			// into later entries that do not supply one.
			if ((int)data ["reinit"] == 0) {
				m_currentTab = TabType.FIGHTER;
			} else if ((int)data ["reinit"] == 1) {
				m_currentTab = TabType.ITEM;
				if (data.ContainsKey ("itemTypeKey")) {
					m_itemTypeKey = (string)data ["itemTypeKey"];
				}
			} else if ((int)data ["reinit"] == 3) {
				m_currentTab = TabType.RECHARGE;
			}
		}

		// Each handler returns early when its panel is already active. A tab whose panel is still
		// visible is therefore not refreshed again. DidOut deactivates the item, gift and recharge
		// panels, so those refresh on the next entry.
		ChangeTab (m_currentTab);
	}

	public override void Exit ()
	{
		act.SetTrigger ("out");
	}
	public override void OnLostTop (bool needRefresh)
	{
		if (m_blackmarketFighterPan != null && m_blackmarketFighterPan.GetActive ()) {
			m_blackmarketFighterPan.OnLostTop ();
		}
	}
	
	public override void OnBecomeTop (bool needRefresh)
	{
		if (m_blackmarketFighterPan != null && m_blackmarketFighterPan.GetActive ()) {
			m_blackmarketFighterPan.OnBecomeTop ();
		}
	}

	public override void DidOut ()
	{
		// Cleanup runs only after a different scene has become current.
		if (SceneManager.Instance.CurrentScene == this) {
			return;
		}

		Hide ();

		// Only the list panels are unloaded and deactivated here; the fighter and VIP panels are
		// left as they are.
		if (m_blackmarketItemPan != null) {
			m_blackmarketItemPan.UnloadList ();
			m_blackmarketItemPan.SetActive (false);
		}

		if (m_blackmarketGiftPackagePan != null) {
			m_blackmarketGiftPackagePan.UnloadList ();
			m_blackmarketGiftPackagePan.SetActive (false);
		}

		if (m_blackmarketRechargePan != null) {
			m_blackmarketRechargePan.UnloadList ();
			m_blackmarketRechargePan.SetActive (false);
		}
	}

	public void ChangeTab (TabType tabType)
	{
		// Exactly one call gets true. The off calls only recolour labels, because hiding the other
		// panels is done by the selected handler through DisableAllPan.
		OnTabFighter (tabType == TabType.FIGHTER);
		OnTabItem (tabType == TabType.ITEM);
		OnTabGiftPackage (tabType == TabType.GIFTPACKAGE);
		OnTabRecharge (tabType == TabType.RECHARGE);
		OnTabVip (tabType == TabType.VIP);
	}

	private void DisableAllPan (TabType tab)
	{
		// Panels that have not been built yet are null and are skipped. The panel for the given
		// tab is left untouched so the caller can refresh and show it.
		if (m_blackmarketFighterPan != null && tab != TabType.FIGHTER) {
			m_blackmarketFighterPan.SetActive (false);
		}

		if (m_blackmarketItemPan != null && tab != TabType.ITEM) {
			m_blackmarketItemPan.SetActive (false);
		} 

		if (m_blackmarketGiftPackagePan != null && tab != TabType.GIFTPACKAGE) {
			m_blackmarketGiftPackagePan.SetActive (false);
		}

		if (m_blackmarketRechargePan != null && tab != TabType.RECHARGE) {
			m_blackmarketRechargePan.SetActive (false);
		}

		if (m_blackmarketVipListPan != null && tab != TabType.VIP) {
			m_blackmarketVipListPan.SetActive (false);
		}
	}

	private void DisableAllButton ()
	{
		m_btnSearchOnce.gameObject.SetActive (false);
		m_btnSearchTen.gameObject.SetActive (false);
		m_btnInformation.gameObject.SetActive (false);
		m_btnBuy.gameObject.SetActive (false);
	}
	
	private void OnTabFighter (bool isOn)
	{
		if (isOn) {
			if (m_blackmarketFighterPan != null && m_blackmarketFighterPan.GetActive ()) {
				return;
			}

			m_currentTab = TabType.FIGHTER;

			// Setting isOn here keeps the toggle in step when the tab is chosen through ChangeTab
			// rather than by a tap.
			m_toggleFighter.isOn = isOn;
			m_strFighter.color = Color.black;

			DisableAllButton ();
			m_btnSearchOnce.gameObject.SetActive (true);
			m_btnSearchTen.gameObject.SetActive (true);
			// The fighter panel receives this button at creation, so its enabled state is restored
			// on every switch to this tab.
			m_btnSearchTen.enabled = true;

			DisableAllPan (TabType.FIGHTER);

			if (m_blackmarketFighterPan == null) {
				m_blackmarketFighterPan = new BlackmarketFighterPan ();
				m_blackmarketFighterPan.Create (this, m_btnSearchTen);
			}

			m_blackmarketFighterPan.RefreshData ();
			m_blackmarketFighterPan.SetActive (true);

			// The same shared buttons serve several tabs, so they are bound again to the current
			// panel's handlers on each switch.
			AddButtonAction (m_btnSearchOnce, m_blackmarketFighterPan.OnSearchOnce);
			AddButtonAction (m_btnSearchTen, m_blackmarketFighterPan.OnSearchTen);
		} else {
			m_strFighter.color = defaultToggleTextColor;
		}
	}

	private void OnTabItem (bool isOn)
	{
		if (isOn) {
			if (m_blackmarketItemPan != null && m_blackmarketItemPan.GetActive ()) {
				return;
			}

			m_currentTab = TabType.ITEM;

			m_toggleItem.isOn = isOn;
			m_strItem.color = Color.black;

			DisableAllButton ();
			m_btnBuy.gameObject.SetActive (true);

			// The item tab shows only the buy button, centred, with the hidden information button
			// kept at the same spacing. For example, with buy at 150 and information at -150 the
			// gap is 300, so buy moves to 0 and information to -300. If buy is already at 0,
			// nothing moves.
			float defaultBtnBuyX = m_btnBuy.transform.localPosition.x;
			float defaultBtnInformationX = m_btnInformation.transform.localPosition.x;
			float definedX = defaultBtnBuyX - defaultBtnInformationX;
			if (defaultBtnBuyX != 0f) {
				m_btnBuy.transform.localPosition = new Vector3 (0f, m_btnBuy.transform.localPosition.y, m_btnBuy.transform.localPosition.z);
				m_btnInformation.transform.localPosition = new Vector3 (-definedX, m_btnInformation.transform.localPosition.y, m_btnInformation.transform.localPosition.z);
			}

			DisableAllPan (TabType.ITEM);

			if (m_blackmarketItemPan == null) {
				m_blackmarketItemPan = new BlackmarketItemPan ();
				m_blackmarketItemPan.Create (this, BlackmarketItemPan.PanType.ITEM);
			}

			// Passes the key from Enter; it stays empty unless a "reinit" of 1 supplied one.
			m_blackmarketItemPan.RefreshData (m_itemTypeKey);
			m_blackmarketItemPan.SetActive (true);

			AddButtonAction (m_btnBuy, m_blackmarketItemPan.OnBuy);
		} else {
			m_strItem.color = defaultToggleTextColor;
		}
	}

	private void OnTabGiftPackage (bool isOn)
	{
		if (isOn) {
			if (m_blackmarketGiftPackagePan != null && m_blackmarketGiftPackagePan.GetActive ()) {
				return;
			}

			m_currentTab = TabType.GIFTPACKAGE;

			m_toggleGiftPackage.isOn = isOn;
			m_strGiftPackage.color = Color.black;

			DisableAllButton ();
			m_btnInformation.gameObject.SetActive (true);
			m_btnBuy.gameObject.SetActive (true);

			// Reverses the item-tab layout so both buttons sit evenly around 0. For example, with
			// buy at 0 and information at -300 the half gap is 150, so buy goes to 150 and
			// information to -150. The move happens only when buy sits at 0.
			float defaultBtnBuyX = m_btnBuy.transform.localPosition.x;
			float defaultBtnInformationX = m_btnInformation.transform.localPosition.x;
			float definedX = (defaultBtnBuyX - defaultBtnInformationX) / 2f;
			if (defaultBtnBuyX == 0f) {
				m_btnBuy.transform.localPosition = new Vector3 (defaultBtnBuyX + definedX, m_btnBuy.transform.localPosition.y, m_btnBuy.transform.localPosition.z);
				m_btnInformation.transform.localPosition = new Vector3 (defaultBtnInformationX + definedX, m_btnInformation.transform.localPosition.y, m_btnInformation.transform.localPosition.z);
			}

			DisableAllPan (TabType.GIFTPACKAGE);

			if (m_blackmarketGiftPackagePan == null) {
				m_blackmarketGiftPackagePan = new BlackmarketItemPan ();
				m_blackmarketGiftPackagePan.Create (this, BlackmarketItemPan.PanType.GIFTPACKAGE);
			}

			m_blackmarketGiftPackagePan.RefreshData (string.Empty);
			m_blackmarketGiftPackagePan.SetActive (true);

			AddButtonAction (m_btnInformation, m_blackmarketGiftPackagePan.OnInforamtion);
			AddButtonAction (m_btnBuy, m_blackmarketGiftPackagePan.OnBuy);
		} else {
			m_strGiftPackage.color = defaultToggleTextColor;
		}
	}

	private void OnTabRecharge (bool isOn)
	{
		if (isOn) {
			// When recharge is disabled, only the prompt appears. The current tab, panels and
			// buttons stay as they were.
			if (Config.ENABLE_RECHARGE) {
				if (m_blackmarketRechargePan != null && m_blackmarketRechargePan.GetActive ()) {
				return;
			}
			
			m_currentTab = TabType.RECHARGE;
			
			m_toggleRecharge.isOn = isOn;
			m_strRecharge.color = Color.black;
			
			// The recharge and VIP tabs show none of the shared buttons.
			DisableAllButton ();
			
			DisableAllPan (TabType.RECHARGE);
			
			if (m_blackmarketRechargePan == null) {
				m_blackmarketRechargePan = new BlackmarketRechargePan ();
				m_blackmarketRechargePan.Create (this);
			}
			
			m_blackmarketRechargePan.RefreshData ();
			m_blackmarketRechargePan.SetActive (true);
			} else {
				UIUtils.ShowPrompt (this, "recharge_close");
			}
		} else {
			m_strRecharge.color = defaultToggleTextColor;
		}
	}
	
	private void OnTabVip (bool isOn)
	{
		if (isOn) {
			if (m_blackmarketVipListPan != null && m_blackmarketVipListPan.GetActive ()) {
				return;
			}

			m_currentTab = TabType.VIP;

			m_toggleVip.isOn = isOn;
			m_strVip.color = Color.black;

			DisableAllButton ();

			DisableAllPan (TabType.VIP);

			if (m_blackmarketVipListPan == null) {
				m_blackmarketVipListPan = new BlackmarketVipListPan ();
				m_blackmarketVipListPan.Create (this);
			}

			m_blackmarketVipListPan.RefreshData ();
			m_blackmarketVipListPan.SetActive (true);
		} else {
			m_strVip.color = defaultToggleTextColor;
		}
	}
}
