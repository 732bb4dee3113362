/*
 * Runs the daily energy-supply activity page. Create binds the page's widgets and fills the
 * condition text with the configured energy bonus. SetState switches the visuals among claimed,
 * claimable and waiting, and Update ticks a countdown while waiting. The static
 * CheckActivityGetSupplyState picks the state from the current hour and the player's supply value,
 * and callers pass that result to SetState. OnGetSupply sends the claim request; on success it
 * updates player data and asks the owning ActivityBaseScene to refresh, which the countdown also
 * does when it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;
using Britero.Core;

public class ActivityGetSupplies : IGameActivityPage
{
	/// <summary>
	/// State codes that SetState takes and CheckActivityGetSupplyState returns; any other value
	/// leaves the page in the dimmed baseline with no label.
	/// </summary>
	public const int kStateHasGet = 0;
	public const int kStateCanGet = 1;
	public const int kStateWait = 2;

	private Scene m_scene;
	/// <summary>
	/// Energy amount read once in Create from the server config key daily_energy_bonus, then reused
	/// for the prompt text and the success message.
	/// </summary>
	private int m_pveEnergyGet;
	private int m_supplyState;
	private GetSupplyUpdater m_updater;

	private Text m_txtPromptInformation;
	private Image m_imgSuppliesIconEffect;
	private Image m_imgSuppliesIcon;
	private GameObject m_panEffGetSupplies;
	private Text m_txtHasGet;

	#region Public properties
	public GameObject RootObj
	{
		get;
		private set;
	}
	#endregion

	#region IGameActivityPage implementation
	public void Create (GameObject rootObj, Scene scene)
	{
		RootObj = rootObj;
		m_updater = rootObj.GetComponent<GetSupplyUpdater> ();
		// Gives the updater component on the root object a back-reference to this page.
		m_updater.ActivityGetSupply = this;

		m_scene = scene;
		m_pveEnergyGet = (int)DataMgr.Instance.GameServerConfig ["daily_energy_bonus"];
		
		m_txtPromptInformation = Scene.FindChildObject (rootObj, "txt_prompt_information").GetComponent<Text> ();
		m_imgSuppliesIconEffect = Scene.FindChildObject (rootObj, "img_supplies_icon_effect").GetComponent<Image> ();
		m_imgSuppliesIcon = Scene.FindChildObject (rootObj, "img_supplies_icon").GetComponent<Image> ();
		m_panEffGetSupplies = Scene.FindChildObject (rootObj, "eff_get_supplies");
		m_txtHasGet = Scene.FindChildObject (rootObj, "txt_has_get").GetComponent<Text> ();
		
		string textformat = TextData.Instance ["get_supply_condition"];
		m_txtPromptInformation.text = string.Format (textformat, m_pveEnergyGet);
	}

	public void Enter ()
	{}

	public void Exit ()
	{}

	public void Show ()
	{
		RootObj.SetActive (true);
	}

	public void Hide ()
	{
		RootObj.SetActive (false);
	}
	#endregion

	#region Public methods
	public void OnGetSupply ()
	{
		HttpManager.SuccessHandler successHandler = (JsonData data) =>
		{
			GameData.Instance.CurrentPlayerData.UpdateAll (data);
			// The amount is appended straight after the success text, so a bonus of 60 shows that
			// text followed by 60.
			UIUtils.ShowPromptMessage (m_scene, TextData.Instance ["get_supply_success"] + m_pveEnergyGet);
			(m_scene as ActivityBaseScene).RefreshGetSupplies ();
		};
		
		HttpManager.FailHandler failHandler = (int errorCode) =>
		{
			UIUtils.ShowMessageBox (TextData.Instance ["get_supply_fail"]);
		};
		
		HttpClient.GetPveEnergy (successHandler, failHandler);
	}

	public void SetState (int state)
	{
		m_supplyState = state;
		m_imgSuppliesIconEffect.gameObject.SetActive (false);
		// Each call first resets to a dimmed baseline: effects and label hidden, icon tinted
		// translucent black. The branches below then enable only what their state needs.
		m_imgSuppliesIcon.color = new Color (0f, 0f, 0f, 0.7058824f);
		m_panEffGetSupplies.SetActive (false);
		m_txtHasGet.gameObject.SetActive (false);

		if (state == kStateHasGet)
		{
			m_txtHasGet.gameObject.SetActive (true);
			m_txtHasGet.text = TextData.Instance ["already_receive_award"];
		}
		else if (state == kStateCanGet)
		{
			m_imgSuppliesIconEffect.gameObject.SetActive (true);
			m_imgSuppliesIcon.color = Color.white;
			m_panEffGetSupplies.SetActive (true);
		}
		else if (state == kStateWait)
		{
			m_txtHasGet.gameObject.SetActive (true);
			m_txtHasGet.text = string.Empty;
		}
	}

	public void Update ()
	{
		if (m_supplyState == kStateWait)
		{
			PlayerActivity dummyPlayerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;

			Watch watch = Watch.Instance;
			// Recomputed on each call from the player's nextPveEnergyGetTime, so no countdown is
			// stored here; a reading of zero asks the scene to refresh the supplies page.
			long remainingMilliseconds = watch.GetRemainingTime (dummyPlayerActivity.nextPveEnergyGetTime);
			m_txtHasGet.text = watch.GetFormattedTime (remainingMilliseconds);
			//倒计时结束
			if (remainingMilliseconds == 0)
			{
				(m_scene as ActivityBaseScene).RefreshGetSupplies ();
			}
		}
	}
	#endregion


	#region Public static methods
	/// <summary>
	/// 检查领取体力状态
	/// </summary>
	public static int CheckActivityGetSupplyState ()
	{
		int state = kStateWait;
		// Claim windows start at 12 and 18 o'clock and each lasts two hours, so hours 12–13 map to
		// i = 0 and hours 18–19 map to i = 1.
		int[] timeRangeArray = new int[] {12, 18};

		PlayerActivity dummyPlayerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
		
		int myGetSupplies = dummyPlayerActivity.GetSupplyValue ();
		
		Watch dummyWatch = Watch.Instance;
		int currentHour = dummyWatch.Now.Hour;
		
		for (int i = 0; i < timeRangeArray.Length; i++)
		{
			int timeStart = timeRangeArray [i];
			// Inside window i, a supply value equal to i + 1 means claimed and a lower value means
			// claimable. At 18:30, value 1 gives CanGet and value 2 gives HasGet. Value 3 matches
			// neither branch and stays Wait, as does any hour outside the windows.
			if (currentHour >= timeStart && currentHour < timeStart + 2)
			{
				if (myGetSupplies == i + 1)
				{
					state = kStateHasGet;
					break;
				}
				else if (myGetSupplies < i + 1)
				{
					state = kStateCanGet;
					break;
				}
			}
		}

		return state;
	}
	#endregion
}
