/*
 * Shows a top bar with the player's cash, gold and two energy stats, plus countdowns to the next
 * point and to a full restore for each stat. TopInfoBarUpdater, taken from the prefab root, calls
 * both update methods every frame, and they write straight into the bar's labels, so Create must
 * run first. The add buttons lead to the black market scene and the stat panels toggle their
 * countdowns. While the tutorial is enabled but unfinished, the gold, thew and energy add buttons
 * do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Britero;
using Britero.Core;

public class TopInfoBar : Scene {
	
	public static TopInfoBar Instance { get; private set; }

	private Text m_txtCash;
	private Text m_txtGold;
	private Text m_txtThew;
	private Text m_txtEnergy;

	private GameObject m_panTimeThew;
	private GameObject m_panTimeEnergy;
	private Text m_txtTime1Thew;
	private Text m_txtTimeAllThew;
	private Text m_txtTime1Energy;
	private Text m_txtTimeAllEnergy;
	
	private bool m_isShowThewUpdate;
	private bool m_isShowEnergyUpdate;

	private TopInfoBarUpdater m_updater;
	
	public TopInfoBar()
	{
		CacheGroupName = "global"; 
		// Instance always points to the most recently constructed bar.
		Instance = this;
	}
	
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Shared/topInfoBar");

		m_updater = RootObject.GetComponent<TopInfoBarUpdater>();
		// Until InfoBar is set, the updater skips both update calls.
		m_updater.InfoBar = this;
		m_updater.EnableUpdateThew = true;
		m_updater.EnableUpdateEnergy = true;

		m_txtCash = FindChildObject("txt_cash").GetComponent<Text>();
		m_txtGold = FindChildObject("txt_gold").GetComponent<Text>();
		m_txtThew = FindChildObject("txt_thew").GetComponent<Text>();
		m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
		m_txtTime1Thew = FindChildObject("txt_time_1_thew").GetComponent<Text>();
		m_txtTimeAllThew = FindChildObject("txt_time_all_thew").GetComponent<Text>();
		m_txtTime1Energy = FindChildObject("txt_time_1_energy").GetComponent<Text>();
		m_txtTimeAllEnergy = FindChildObject("txt_time_all_energy").GetComponent<Text>();

		m_panTimeThew = FindChildObject("pan_time_thew");
		m_panTimeEnergy = FindChildObject("pan_time_energy");

		AddButtonAction("btn_add_cash", delegate(){
			GameUtils.Log("add cash");
		}, true);

		AddButtonAction("btn_add_gold", delegate(){
			if (Config.ENABLE_TUTORIAL && !TutorialManager.Instance.IsFinish()){
				return;
			}

			if (Config.ENABLE_RECHARGE)
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				data["reinit"] = 3;
				// This data, including its reinit value, goes to the scene entered after going
				// back to HomeScene.
				SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
			}
			else
				UIUtils.ShowPrompt(null, "recharge_close");
		}, true);

		AddButtonAction("btn_add_thew", delegate(){
			if (Config.ENABLE_TUTORIAL && !TutorialManager.Instance.IsFinish()){
				return;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["reinit"] = 1;
			data["itemTypeKey"] = "210015";
			SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
		}, true);
		
		AddButtonAction("btn_add_energy", delegate(){
			if (Config.ENABLE_TUTORIAL && !TutorialManager.Instance.IsFinish()){
				return;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["reinit"] = 1;
			data["itemTypeKey"] = "210017";
			SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
		}, true);

		AddButtonAction("pan_thew", delegate(){
			// The flag starts false, so the first tap shows the countdown panel and the next tap
			// hides it.
			m_isShowThewUpdate = !m_isShowThewUpdate;
			m_panTimeThew.SetActive(m_isShowThewUpdate);
		}, true);

		AddButtonAction("pan_energy", delegate(){
			m_isShowEnergyUpdate = !m_isShowEnergyUpdate;
			m_panTimeEnergy.SetActive(m_isShowEnergyUpdate);
		}, true);
	

		RefreshData();
		
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// Making the bar the last sibling draws it above the other children of the popup canvas.
		RootObject.transform.SetAsLastSibling();
	}
	
	public override void Exit()
	{
        Hide();
    }

	public void RefreshData()
	{
		PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
		if (playerInfo != null)
		{
			// Large cash amounts go through a format string with cash / 10000; for example,
			// 250,000,000 is passed as 25,000.
			if (playerInfo.cash > 100000000)
				m_txtCash.text = string.Format(TextData.Instance["cash_by_ten_thousand"], playerInfo.cash / 10000);
			else
				m_txtCash.text = "" + playerInfo.cash;
			
			m_txtGold.text = "" + playerInfo.coins;
			m_txtThew.text = string.Format("{0} / {1}", playerInfo.pveEnergy, playerInfo.maxPveEnergy);
			m_txtEnergy.text = string.Format("{0} / {1}", playerInfo.pvpEnergy, playerInfo.maxPvpEnergy);
		}
	}

	/// <summary>
	/// Works out both countdowns from the full-restore time. The value all is the time left until
	/// full. The next point arrives once all has dropped by the time for the points still needed
	/// after it. For example, with oneTime 300000, 7 of 10 and all 800000, oneThewTime = 800000 - 2
	/// × 300000 = 200000. When it reaches zero, the local count goes up by one and the labels are
	/// refreshed. Once the timestamp is past the full time, both countdowns show zero.
	/// </summary>
	public void UpdateTimeThew()
	{
		// The config value is scaled by 1000 before it is combined with the remaining time from
		// Watch.
		long oneTime = (long)DataMgr.Instance.GameServerConfig["energy_restore_time"] * 1000;
		long all = 0;
		long oneThewTime = 0;

		Watch watch = Watch.Instance;
		PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
		if (watch.TimeStamp <= playerInfo.pveEnergyFullTime)
		{
			all = watch.GetRemainingTime(playerInfo.pveEnergyFullTime);
			int thew = playerInfo.pveEnergy;
			int maxThew = playerInfo.maxPveEnergy;
			oneThewTime = all - ((maxThew - thew - 1) * oneTime);
			if (oneThewTime <= 0)
			{
				oneThewTime = 0;
				playerInfo.pveEnergy = thew + 1;
				RefreshData();
			}
		}

		m_txtTime1Thew.text = watch.GetFormattedTime(oneThewTime);
		m_txtTimeAllThew.text = watch.GetFormattedTime(all);

	}

	public void UpdateTimeEnergy()
	{

		// Same calculation as UpdateTimeThew, but using the stamina restore time and the pvp
		// energy fields.
		long oneTime = (long)DataMgr.Instance.GameServerConfig["stamina_restore_time"] * 1000;
		long all = 0;
		long oneEnergyTime = 0;

		Watch watch = Watch.Instance;
		PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
		if (watch.TimeStamp <= playerInfo.pvpEnergyFullTime)
		{
			all = watch.GetRemainingTime(playerInfo.pvpEnergyFullTime);
			int thew = playerInfo.pvpEnergy;
			int maxThew = playerInfo.maxPvpEnergy;
			oneEnergyTime = all - ((maxThew - thew - 1) * oneTime);
			if (oneEnergyTime <= 0)
			{
				oneEnergyTime = 0;
				playerInfo.pvpEnergy = thew + 1;
				RefreshData();
			}
		}

		m_txtTime1Energy.text = watch.GetFormattedTime(oneEnergyTime);
		m_txtTimeAllEnergy.text = watch.GetFormattedTime(all);
	}
}

public class TopInfoBarUpdater : MonoBehaviour
{
	public bool EnableUpdateThew { get; set; }
	public bool EnableUpdateEnergy { get; set; }
	public TopInfoBar InfoBar { get; set; }
	
	/// <summary>
	/// Runs every frame while the component is enabled, and each stat can be switched off on its
	/// own through its flag.
	/// </summary>
	private void Update()
	{
		if (EnableUpdateThew && InfoBar != null)
			InfoBar.UpdateTimeThew();

		if (EnableUpdateEnergy && InfoBar != null)
			InfoBar.UpdateTimeEnergy();
	}
}
