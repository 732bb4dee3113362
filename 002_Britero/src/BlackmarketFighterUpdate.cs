/*
 * Redraws, every frame, the free-search status of three black-market search tiers: junior, middle
 * and senior. SetCallback must first hand over fifteen Text widgets in a fixed order; until the
 * six timer and count widgets are set, Update does nothing. Each frame reads the per-tier free
 * limits and gold costs from store config, plus the next-start and reset times from player store
 * data. It compares those times with the watch clock and switches each tier between a "free now"
 * display and a countdown with its coin price. Only the junior tier tracks a daily free count;
 * middle and senior show their limit as both numbers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketFighterUpdate : MonoBehaviour
{
	private Text m_txtLastFreeSerachTimeJunior;
	private Text m_txtTodayFreeSearchTimeJunior;
	private Text m_txtLastFreeSerachTimeMiddle;
	private Text m_txtTodayFreeSearchTimeMiddle;
	private Text m_txtLastFreeSerachTimeSenior;
	private Text m_txtTodayFreeSearchTimeSenior;
	private Text m_strLastFreeSearchTimeJunior;
	private Text m_strLastFreeSearchTimeMiddle;
	private Text m_strLastFreeSearchTimeSenior;
	private Text m_strCoinUsedJunior;
	private Text m_strCoinUsedMiddle;
	private Text m_strCoinUsedSenior;
	private Text m_txtCoinUsedJunior;
	private Text m_txtCoinUsedMiddle;
	private Text m_txtCoinUsedSenior;

	/// <summary>
	/// textList needs at least 15 entries. Indices 0 to 5 are (countdown, today-count) pairs for
	/// junior, middle and senior. Indices 6 to 8 are the countdown labels, 9 to 11 the coin labels,
	/// and 12 to 14 the coin texts.
	/// </summary>
	public void SetCallback (Text[] textList)
	{
		m_txtLastFreeSerachTimeJunior =  textList [0];
		m_txtTodayFreeSearchTimeJunior = textList [1];
		m_txtLastFreeSerachTimeMiddle = textList [2];
		m_txtTodayFreeSearchTimeMiddle = textList [3];
		m_txtLastFreeSerachTimeSenior = textList [4];
		m_txtTodayFreeSearchTimeSenior = textList [5];
		m_strLastFreeSearchTimeJunior = textList [6];
		m_strLastFreeSearchTimeMiddle = textList [7];
		m_strLastFreeSearchTimeSenior = textList [8];
		m_strCoinUsedJunior = textList [9];
		m_strCoinUsedMiddle = textList [10];
		m_strCoinUsedSenior = textList [11];
		m_txtCoinUsedJunior = textList [12];
		m_txtCoinUsedMiddle = textList [13];
		m_txtCoinUsedSenior = textList [14];
	}

	private void Update ()
	{
		// Only these six fields are checked. The others are expected to be assigned by the same
		// SetCallback call.
		if (m_txtLastFreeSerachTimeJunior!=null && 
			m_txtTodayFreeSearchTimeJunior != null &&
			m_txtLastFreeSerachTimeMiddle!=null && 
			m_txtTodayFreeSearchTimeMiddle != null &&
			m_txtLastFreeSerachTimeSenior!=null && 
			m_txtTodayFreeSearchTimeSenior != null) 
		{
			// Config rows 0, 1 and 2 correspond to junior, middle and senior.
			var data = DataMgr.Instance.StoreFighterData;
			int juniorFreeCountLimit = (int)data[0]["daily_free_num_limit"];
			int middleFreeCountLimit = (int)data[1]["daily_free_num_limit"];
			int seniorFreeCountLimit = (int)data[2]["daily_free_num_limit"];
			int juniorCoinCost = (int)data[0]["gold"];
			int middleCoinCost = (int)data[1]["gold"];
			int seniorCoinCost = (int)data[2]["gold"];

			var storeFighter = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter;
			int juniorFreeCount = storeFighter.DailyCount0;
			DateTime now = Britero.Core.Watch.Instance.Now;
			DateTime nextDailyCount0 = storeFighter.NextDailyCountResetTime0;
			DateTime nextTime0 = storeFighter.NextStartTime0;
			DateTime nextTime1 = storeFighter.NextStartTime1;
			DateTime nextTime2 = storeFighter.NextStartTime2;

			// ts0 counts down to the junior daily reset; ts1, ts2 and ts3 count down to the next
			// free start of junior, middle and senior.
			TimeSpan ts0 = nextDailyCount0 - now;
			TimeSpan ts1 = nextTime0 - now;
			TimeSpan ts2 = nextTime1 - now;
			TimeSpan ts3 = nextTime2 - now;
			//refresh count each day
			if (nextDailyCount0 < now) 
			{
				// Once the reset time has passed, the stored count is stale, so the display uses
				// the full limit. The stored value itself is not changed.
				juniorFreeCount = juniorFreeCountLimit;
			}
			//junior search
			if (nextTime0 < now && juniorFreeCount > 0) 
			{
				// Free now: the start time has passed and free uses remain. The coin text shows
				// the free label in pale yellow, and the count shows as count of limit, for
				// example 5 of 5 after a reset.
				m_txtLastFreeSerachTimeJunior.gameObject.SetActive (false);
				m_txtTodayFreeSearchTimeJunior.gameObject.SetActive (true);
				m_strLastFreeSearchTimeJunior.gameObject.SetActive (false);
				m_txtCoinUsedJunior.text = TextData.Instance["the_free_search_time"];
				m_txtCoinUsedJunior.color = new Color (1, 0.9764706f, 0.67058825f);
				m_txtTodayFreeSearchTimeJunior.text = string.Format (TextData.Instance["today_free_search_times"], juniorFreeCount, juniorFreeCountLimit);
			} 
			else if (juniorFreeCount > 0) 
			{
				// Free uses remain but the start time is still ahead, so the price and a countdown
				// to the next start are shown. Hours is the 0–23 component, so 1 h 5 m 9 s shows
				// "01:05:09".
				m_txtLastFreeSerachTimeJunior.gameObject.SetActive (true);
				m_txtTodayFreeSearchTimeJunior.gameObject.SetActive (false);
				m_strLastFreeSearchTimeJunior.gameObject.SetActive (true);
				m_txtCoinUsedJunior.text = juniorCoinCost.ToString ();
				m_txtCoinUsedJunior.color = new Color (0.98823529411764705882352941176471f, 0.35686274509803921568627450980392f, 0.49803921568627450980392156862745f);
				m_txtLastFreeSerachTimeJunior.text = string.Format ("{0:d2}:{1:d2}:{2:d2}", ts1.Hours, ts1.Minutes, ts1.Seconds);
			} 
			else 
			{
				// No free uses remain, so the countdown targets the daily reset instead.
				m_txtLastFreeSerachTimeJunior.gameObject.SetActive (true);
				m_txtTodayFreeSearchTimeJunior.gameObject.SetActive (false);
				m_strLastFreeSearchTimeJunior.gameObject.SetActive (true);
				m_txtCoinUsedJunior.text = juniorCoinCost.ToString ();
				m_txtCoinUsedJunior.color = new Color (0.98823529411764705882352941176471f, 0.35686274509803921568627450980392f, 0.49803921568627450980392156862745f);
				m_txtLastFreeSerachTimeJunior.text = string.Format ("{0:d2}:{1:d2}:{2:d2}", ts0.Hours, ts0.Minutes, ts0.Seconds);
			}

			//middle search
			if (nextTime1 < now) 
			{
				// The middle tier has no count check; it becomes free as soon as its start time
				// passes and shows limit of limit.
				m_txtLastFreeSerachTimeMiddle.gameObject.SetActive (false);
				m_txtTodayFreeSearchTimeMiddle.gameObject.SetActive (true);
				m_strLastFreeSearchTimeMiddle.gameObject.SetActive (false);
				m_txtCoinUsedMiddle.text = TextData.Instance["the_free_search_time"];
				m_txtCoinUsedMiddle.color = new Color (1, 0.9764706f, 0.67058825f);
				m_txtTodayFreeSearchTimeMiddle.text = string.Format (TextData.Instance["today_free_search_times"], middleFreeCountLimit, middleFreeCountLimit);
			} 
			else 
			{
				m_txtLastFreeSerachTimeMiddle.gameObject.SetActive (true);
				m_txtTodayFreeSearchTimeMiddle.gameObject.SetActive (false);
				m_strLastFreeSearchTimeMiddle.gameObject.SetActive (true);
				m_txtCoinUsedMiddle.text = middleCoinCost.ToString ();
				m_txtCoinUsedMiddle.color = new Color (0.98823529411764705882352941176471f, 0.35686274509803921568627450980392f, 0.49803921568627450980392156862745f);
				m_txtLastFreeSerachTimeMiddle.text = string.Format ("{0:d2}:{1:d2}:{2:d2}", ts2.Hours, ts2.Minutes, ts2.Seconds);
			}

			//senior search
			if (nextTime2 < now) 
			{
				// Same as the middle tier.
				m_txtLastFreeSerachTimeSenior.gameObject.SetActive (false);
				m_txtTodayFreeSearchTimeSenior.gameObject.SetActive (true);
				m_strLastFreeSearchTimeSenior.gameObject.SetActive (false);
				m_txtCoinUsedSenior.text = TextData.Instance["the_free_search_time"];
				m_txtCoinUsedSenior.color = new Color (1, 0.9764706f, 0.67058825f);
				m_txtTodayFreeSearchTimeSenior.text = string.Format (TextData.Instance["today_free_search_times"], seniorFreeCountLimit, seniorFreeCountLimit);
			} 
			else 
			{
				m_txtLastFreeSerachTimeSenior.gameObject.SetActive (true);
				m_txtTodayFreeSearchTimeSenior.gameObject.SetActive (false);
				m_strLastFreeSearchTimeSenior.gameObject.SetActive (true);
				m_txtCoinUsedSenior.text = seniorCoinCost.ToString ();
				m_txtCoinUsedSenior.color = new Color (0.98823529411764705882352941176471f, 0.35686274509803921568627450980392f, 0.49803921568627450980392156862745f);
				// TotalHours is used here, so a 30-hour wait shows "30:00:00" instead of wrapping
				// at 24.
				m_txtLastFreeSerachTimeSenior.text = string.Format ("{0:d2}:{1:d2}:{2:d2}", (int)ts3.TotalHours, ts3.Minutes, ts3.Seconds);
			}
		}
	}
}
