/*
 * Fills one row of the level-up reward list and handles its claim button. Create instantiates the
 * row and wires the button to OnGet. Refresh shows up to four reward icons and the level
 * requirement, and dims the button when the player is below that level. OnGet checks the level and
 * claim order locally, then requests the claim; on success it reports the reward, updates player
 * data and has the ActivityBaseScene refresh the level-up page.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;

public class ActivityLevelUpAwardCell
{
	private Scene m_scene;
	private GameObject[] m_panBonus = new GameObject[4];

	private Text m_txtLevelsGet;
	private Button m_btnGet;
	private Text m_strReceive;
	private ActLevelUpBonusData m_bonus;

	public GameObject Create (Scene scene, GameObject parent)
	{
		m_scene = scene;
		GameObject rootObj = scene.InstantiatePrefab (parent, "UI/activity/activity_levelup_award_list_cell", true);
		m_panBonus [0] = Scene.FindChildObject (rootObj, "pan_bonus1");
		m_panBonus [1] = Scene.FindChildObject (rootObj, "pan_bonus2");
		m_panBonus [2] = Scene.FindChildObject (rootObj, "pan_bonus3");
		m_panBonus [3] = Scene.FindChildObject (rootObj, "pan_bonus4");

		m_txtLevelsGet = Scene.FindChildObject (rootObj, "txt_levels_get").GetComponent <Text> ();
		m_btnGet = Scene.FindChildObject (rootObj, "btn_get").GetComponent <Button> ();
		m_strReceive = Scene.FindChildObject (rootObj, "str_award_receive").GetComponent <Text> ();

		Scene.AddButtonAction (m_btnGet, OnGet, true);

		return rootObj;
	}

	/// <summary>
	/// 获取ActivityLevelUpAwardCell的尺寸
	/// </summary>
	public static Rect GetCellRect ()
	{
		GameObject cellPrefab = PrefabManager.Instance.GetPrefab ("UI/activity/activity_new_server_award_list_cell") as GameObject;
		return cellPrefab.GetComponent<RectTransform> ().rect;
	}

	public void Refresh (ActLevelUpBonusData bonus)
	{
		m_bonus = bonus;

		// All four slots are cleared first so no earlier icons remain; slots beyond bonusCount
		// stay empty.
		for (int i = 0; i < 4; i++)
		{
			Scene.RemoveAllChildren (m_panBonus[i]);

			if (i < bonus.bonusCount)
			{
				ActivityItem activityItem = new ActivityItem ();
				activityItem.Create (m_scene, m_panBonus [i]);
				activityItem.Refresh (bonus.bonusIds [i], bonus.bonusNums [i], true);
			}
		}
		
		string promptText = TextData.Instance ["lvup_award_condition"];
		m_txtLevelsGet.text = string.Format (promptText, bonus.needLevel);

		int currentLevel = GameData.Instance.MyPlayerData.mPlayerInfo.level;
		// Rows whose level is not yet reached get a non-interactable button and a half-transparent
		// caption; reached rows keep the prefab's look.
		if (bonus.needLevel > currentLevel)
		{
			m_btnGet.interactable = false;
			Color textColor = m_strReceive.color;
			m_strReceive.color = new Color (textColor.r, textColor.g, textColor.b, 0.5f);
		}
	}

	public void OnGet ()
	{
		int currentLevel = GameData.Instance.MyPlayerData.mPlayerInfo.level;
		
		if (m_bonus.needLevel > currentLevel)
		{
			return;
		}
		
		// Rewards must be claimed in order. Only the entry flagged IsFirstCanGet may send the
		// request, and the request carries no bonus id of its own.
		if (!m_bonus.IsFirstCanGet)
		{
			UIUtils.ShowMessageBox (TextData.Instance ["pls_receive_award_inorder"]);
			return;
		}
		
		HttpManager.SuccessHandler successHandler = (JsonData data) =>
		{
			TalkingGameManager.OnReward (data, "levelUpActivity");
			GameData.Instance.CurrentPlayerData.UpdateAll (data);
			(m_scene as ActivityBaseScene).RefreshLevelUpAward (true);
			UIUtils.ShowPrompt (m_scene, "receive_successful");
		};
		
		HttpManager.FailHandler failHandler = (int errorCode) =>
		{
			UIUtils.ShowMessageBox (TextData.Instance ["receive_fail"]);
		};
		
		HttpClient.GetLevelUpBonus (successHandler, failHandler);
	}
}
