using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// The home screen, the hub every feature is reached from: the player's name and level, and a
/// button for each place it leads to. On entering it goes on with the tutorial where it stands and
/// pops up the notice once a session.
/// </summary>
public class HomeScene : Scene
{
	private Text m_txtPlayerName;
	private Text m_txtLevel;

	public HomeScene()
	{
		CacheGroupName = "home";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Home/home");
		m_txtPlayerName = FindChildObject("txt_player_name").GetComponent<Text>();
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();

		AddButtonAction("btn_campaign", delegate {
			SceneManager.Instance.ChangeToScene("CampaignChooseChapterScene");
		});
		AddButtonAction("btn_fighters", delegate {
			SceneManager.Instance.ChangeToScene("FighterListScene");
		});
		AddButtonAction("btn_lineup", delegate {
			SceneManager.Instance.ChangeToScene("LineupBaseScene");
		});
		AddButtonAction("btn_equipment", delegate {
			SceneManager.Instance.ChangeToScene("EquipmentListScene");
		});
		AddButtonAction("btn_research", delegate {
			UIUtils.EnterResearch(this, 0);
		});
		AddButtonAction("btn_gallery", delegate {
			SceneManager.Instance.ChangeToScene("FighterGalleryScene");
		});
		AddButtonAction("btn_blackmarket", delegate {
			SceneManager.Instance.ChangeToScene("BlackmarketBaseScene");
		});
		AddButtonAction("btn_first_recharge", delegate {
			SceneManager.Instance.PushScene("BlackmarketFirstRechargeScene");
		});
		AddButtonAction("btn_bag", delegate {
			SceneManager.Instance.ChangeToScene("BagScene");
		});
		AddButtonAction("btn_activity", delegate {
			SceneManager.Instance.ChangeToScene("ActivityBaseScene");
		});
		AddButtonAction("btn_challenge", delegate {
			SceneManager.Instance.ChangeToScene("ChallengeHomeScene");
		});
		AddButtonAction("btn_setting", delegate {
			SceneManager.Instance.ChangeToScene("SettingScene");
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
		m_txtPlayerName.text = playerInfo.nickName;
		m_txtLevel.text = TextData.Instance["level_sign"] + playerInfo.level;

		if (Config.ENABLE_TUTORIAL)
		{
			TutorialManager.Instance.ShowNextStep(this);
		}
	}

	/// <summary>
	/// The notice is pushed once the home screen is the current scene (a scene pushed during
	/// Enter would be cleared by the change).
	/// </summary>
	public override void AfterEnter()
	{
		base.AfterEnter();
		Game.Instance.PopupNotice();
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
