/*
 * Fills one row of the new-server reward list and handles its claim button, taking names, paths
 * and limits from shared constants. Refresh loads the day's basic bonus data into the row's bonus
 * object, draws up to GC.kMaxNewServerAwardCount reward icons, and labels the row with its day or
 * as today. OnGet enforces claim order locally, then requests the claim. Success updates player
 * data and refreshes the page through ActivityBaseScene, while failures map server error codes to
 * messages.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;
using Britero.Core;

public class ActivityNewServerAwardCell
{
	private Scene m_scene;
	private GameObject[] m_panBonus = new GameObject[GC.kMaxNewServerAwardCount];

	private Text m_txtLevelsGet;
	private Button m_btnGet;
	private Text m_strReceive;
	private ActUserRegisterBonusData m_bonus;

	#region Instance methods
	public GameObject Create (Scene scene, GameObject parent)
	{
		m_scene = scene;
		GameObject rootObj = scene.InstantiatePrefab (parent, PathManager.ACTIVITY_NEW_SERVER_AWARD_CELL, true);
		m_panBonus [0] = Scene.FindChildObject (rootObj, CObject.ACT_NSA_PAN_BONUS1);
		m_panBonus [1] = Scene.FindChildObject (rootObj, CObject.ACT_NSA_PAN_BONUS2);
		m_panBonus [2] = Scene.FindChildObject (rootObj, CObject.ACT_NSA_PAN_BONUS3);
		m_panBonus [3] = Scene.FindChildObject (rootObj, CObject.ACT_NSA_PAN_BONUS4);
		
		m_txtLevelsGet = Scene.FindChildObject (rootObj, CObject.ACT_NSA_TXT_DAY_GET).GetComponent <Text> ();
		m_btnGet = Scene.FindChildObject (rootObj, CObject.ACT_NSA_BTN_GET).GetComponent <Button> ();
		m_strReceive = Scene.FindChildObject (rootObj, CObject.ACT_NSA_STR_AWARD_RECEIVE).GetComponent <Text> ();
		
		Scene.AddButtonAction (m_btnGet, OnGet, true);
		
		return rootObj;
	}

	/// <summary>
	/// 获取ActivityNewServerAwardCell的尺寸
	/// </summary>
	public static Rect GetCellRect ()
	{
		GameObject cellPrefab = PrefabManager.Instance.GetPrefab (PathManager.ACTIVITY_NEW_SERVER_AWARD_ELEMENT) as GameObject;
		return cellPrefab.GetComponent<RectTransform> ().rect;
	}
	
	public void Refresh (ActUserRegisterBonusData bonus)
	{
		m_bonus = bonus;
		// Fills bonus ids and counts from the player's per-day basic data before the slots are
		// drawn, so the loop below reads this day's rewards.
		bonus.SetBasicData (bonus.mPlayerActivity.GetBasicBonusByDay (bonus.day));

		for (int i = 0; i < GC.kMaxNewServerAwardCount; i++)
		{
			Scene.RemoveAllChildren (m_panBonus[i]);

			if (i < bonus.bonusCount)
			{
				ActivityItem activityItem = new ActivityItem ();
				activityItem.Create (m_scene, m_panBonus [i]);
				activityItem.Refresh (bonus.bonusIds [i], bonus.bonusNums [i], true);
			}
		}
		
		string promptText = TextData.Instance ["newserver_award_condition"];
		string dayCondition = string.Format (promptText, bonus.day);

		// Compares the row's day with the player's current registration day. Later days are
		// disabled and faded to GC.CanNotGetValue alpha, the current day gets the today text, and
		// earlier days keep the formatted day label.
		int currentDay = bonus.mPlayerActivity.GetUserRegisterDay ();
		
		if (bonus.day > currentDay)
		{
			m_btnGet.interactable = false;
			Color textColor = m_strReceive.color;
			m_strReceive.color = new Color (textColor.r, textColor.g, textColor.b, GC.CanNotGetValue);
		}
		else if (bonus.day == currentDay)
		{
			dayCondition = TextData.Instance ["today"];
		}

		m_txtLevelsGet.text = string.Format ("(" + dayCondition + ")");
	}

	public void OnGet ()
	{
		// Only the entry flagged IsFirstCanGet may request; rows for later days are already
		// non-interactable from Refresh.
		if (!m_bonus.IsFirstCanGet)
		{
			UIUtils.ShowMessageBox (TextData.Instance ["pls_receive_award_inorder"]);
			return;
		}
		
		HttpManager.SuccessHandler successHandler = (JsonData data) =>
		{
			TalkingGameManager.OnReward (data, GC.TALK_USERREGISTER_ACTIVITY);
			GameData.Instance.CurrentPlayerData.UpdateAll (data);
			(m_scene as ActivityBaseScene).RefreshNewServerAward (true);
			UIUtils.ShowPrompt (m_scene, "receive_successful");
		};
		
		HttpManager.FailHandler failHandler = (int errorCode) =>
		{
			// Error code 1 shows the claim-in-order message and 2 shows the not-today message; any
			// other code gets the generic failure message.
			if (errorCode == 1)
			{
				UIUtils.ShowMessageBox (TextData.Instance ["pls_receive_award_inorder"]);
			}
			else if (errorCode == 2)
			{
				UIUtils.ShowMessageBox (TextData.Instance ["receive_award_not_today"]);
			}
			else
			{
				UIUtils.ShowMessageBox (TextData.Instance ["receive_fail"]);
			}
		};
		
		HttpClient.GetUserRegisterBonus (successHandler, failHandler);
	}
	#endregion
}
