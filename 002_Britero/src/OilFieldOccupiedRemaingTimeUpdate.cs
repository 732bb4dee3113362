/*
 * Counts down an occupied oil field's remaining time each frame against the game watch. Once
 * EndTime has passed, it invokes a stored callback one time. SetParam takes text, info and
 * callback in that order; an empty array clears all three.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public class OilFieldOccupiedRemaingTimeUpdate : MonoBehaviour {

	private Text m_txtRemainingTime;
	private OilFieldInfo m_oilFieldInfo;
	private UnityAction m_timeUpCallback;

	// Update is called once per frame
	void Update () {

		//プロパティがまだ期限内であればあれば
		if (m_oilFieldInfo != null && m_oilFieldInfo.EndTime > Britero.Core.Watch.Instance.Now) {
			TimeSpan ts = m_oilFieldInfo.EndTime - Britero.Core.Watch.Instance.Now;
			m_txtRemainingTime.text = string.Format (TextData.Instance["oil_field_remain_time"], 
				ts.Hours, ts.Minutes, ts.Seconds, m_oilFieldInfo.BuyTimes);
		} else if (m_timeUpCallback != null) {
			// The field is cleared before the call, so the callback runs once, and any callback it
			// sets through SetParam is kept.
			UnityAction callback = m_timeUpCallback;
			m_timeUpCallback = null;
			callback ();
		}
	}

	public void SetParam(object[] paramList) {
		if (paramList.Length > 0) {
			m_txtRemainingTime = (Text)paramList [0];
			m_oilFieldInfo = (OilFieldInfo)paramList [1];
			m_timeUpCallback = (UnityAction)paramList [2];
		} else {
			m_txtRemainingTime = null;
			m_oilFieldInfo = null;
			m_timeUpCallback = null;
		}
	}
}
