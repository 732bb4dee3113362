using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// The lineup, in three tabs: the slots with the selected fighter's missiles and equipment
/// (LineupInformationPan), the slots to drag one onto another (LineupFighterSwapPan), and the wing
/// positions. Opened from the home screen, and from BloodWarRankingScene to look at another
/// player's lineup ("reinit" selects the first filled slot again, "resetUsePlayerData" goes back
/// to the player's own data on leaving).
/// </summary>
public class LineupBaseScene : Scene
{
	protected LineupInformationPan m_lineupInformationPan;
	protected LineupFighterSwapPan m_lineupFighterSwapPan;

	private GameObject m_panInformationButtons;
	private GameObject m_panWing;
	private Toggle m_toggleInformation;
	private List<Text> m_txtWingPositionList = new List<Text>();

	private int m_currentTab;
	private bool m_isResetUsePlayerData;

	public LineupBaseScene()
	{
		CacheGroupName = "lineup";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_base");

		m_lineupInformationPan = new LineupInformationPan();
		m_lineupInformationPan.Create(this);
		m_lineupFighterSwapPan = new LineupFighterSwapPan();
		m_lineupFighterSwapPan.Create(this, FindChildObject("pan_swap_content"));

		m_panInformationButtons = FindChildObject("pan_information_buttons");
		AddButtonAction(m_panInformationButtons, "btn_advance", m_lineupInformationPan.OnAdvance);
		AddButtonAction(m_panInformationButtons, "btn_replace", m_lineupInformationPan.OnReplace);
		AddButtonAction(m_panInformationButtons, "btn_auto_mount", m_lineupInformationPan.OnAutoMount);

		m_panWing = FindChildObject("pan_wing");
		for (int i = 0; i < DataMgr.Instance.WingPositionData.Count; i++) {
			int index = i;
			m_txtWingPositionList.Add(FindChildObject(m_panWing, "txt_wing_position" + (i + 1)).GetComponent<Text>());
			AddButtonAction(m_panWing, "btn_wing_position" + (i + 1), delegate {
				OnWingPosition(index);
			});
		}

		m_toggleInformation = FindChildObject("toggle_information").GetComponent<Toggle>();
		AddToggleAction(m_toggleInformation, (isOn) => { if (isOn) ShowTab(0); });
		AddToggleAction(FindChildObject("toggle_swap").GetComponent<Toggle>(), (isOn) => { if (isOn) ShowTab(1); });
		AddToggleAction(FindChildObject("toggle_wing").GetComponent<Toggle>(), (isOn) => { if (isOn) ShowTab(2); });

		AddButtonAction("btn_back", delegate {
			if (m_isResetUsePlayerData) {
				GameData.Instance.UseMyPlayerData();
			}
			SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	/// <summary>
	/// Coming back from a screen the lineup opened (they go back with no data) keeps the selected
	/// slot and tab; coming from the home screen starts over.
	/// </summary>
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		bool reinit = data != null ? data.ContainsKey("reinit") : SceneManager.Instance.ExitingScene is HomeScene;
		m_isResetUsePlayerData = data != null && data.ContainsKey("resetUsePlayerData");

		m_lineupInformationPan.RefreshData(reinit);
		if (reinit) {
			m_toggleInformation.isOn = true;
			m_currentTab = 0;
		}
		ShowTab(m_currentTab);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	private void ShowTab(int tab)
	{
		m_currentTab = tab;
		m_lineupInformationPan.SetActive(tab == 0);
		m_panInformationButtons.SetActive(tab == 0 && GameData.Instance.IsUseMyPlayerData());
		m_lineupFighterSwapPan.SetActive(tab == 1);
		m_panWing.SetActive(tab == 2);

		// A swap moves fighters between slots, so each tab shows the slots as they are now.
		if (tab == 0) {
			m_lineupInformationPan.RefreshData();
		} else if (tab == 1) {
			m_lineupFighterSwapPan.RefreshData();
		} else {
			RefreshWingPositions();
		}
	}

	/// <summary>
	/// Each open position shows its fighter or that it is empty; the next one can be opened, the
	/// rest are locked.
	/// </summary>
	private void RefreshWingPositions()
	{
		PlayerData playerData = GameData.Instance.CurrentPlayerData;
		List<string> fighterIds = playerData.mPlayerWingPositions.FighterIdList;
		for (int i = 0; i < m_txtWingPositionList.Count; i++) {
			string text;
			if (i < fighterIds.Count) {
				Fighter fighter = playerData.mPlayerFighters.GetFighterByObjId(fighterIds[i]);
				text = fighter != null ? fighter.GetName() : TextData.Instance["wing_position_empty"];
			} else {
				text = TextData.Instance[i == fighterIds.Count ? "wing_position_open_next" : "wing_position_locked"];
			}
			m_txtWingPositionList[i].text = text;
		}
	}

	private void OnWingPosition(int index)
	{
		if (!GameData.Instance.IsUseMyPlayerData()) {
			return;
		}

		List<string> fighterIds = GameData.Instance.CurrentPlayerData.mPlayerWingPositions.FighterIdList;
		if (index < fighterIds.Count) {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["wingPositionIndex"] = index;
			SceneManager.Instance.ChangeToScene("LineupFighterSelectScene", null, data);
		} else if (index == fighterIds.Count) {
			if (!UIUtils.CheckLevelUnlocked(this, DataMgr.LevelUnlockType.WingPosition)) {
				int needLevel = (int)DataMgr.Instance.LevelUnlockData[((int)DataMgr.LevelUnlockType.WingPosition).ToString()]["level"];
				UIUtils.ShowPromptMessage(this, string.Format(TextData.Instance["wing_position_unlock_at_level"], needLevel));
				return;
			}
			HttpClient.ActiveNextWingPosition(delegate(JsonData jsonData) {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				RefreshWingPositions();
			});
		} else {
			UIUtils.ShowPrompt(this, "wing_position_locked");
		}
	}
}
