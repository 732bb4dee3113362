/*
 * Builds a chapter's level list and the detail panel for the chosen cell. Create instantiates the
 * prefab and caches its parts. SetButtonCallback must be set before any RefreshData, because every
 * selection calls it. RefreshData rebuilds one cell per level from the level table, finds the
 * furthest open level by comparing level keys with the player's last level key, settles which
 * index to select and calls SelectLevel. SelectLevel fills either the summary panel or the level
 * panel with its drops and radar. m_chapterIndex and m_levelIndex keep the last selection between
 * refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// CampaignBaseScene's content: a chapter's levels as cells (with the stars won; locked past the
/// player's furthest level) and after them the chapter's summary cell (stars and energy reward);
/// below, the selected level: attacks left today, exp and cash, the drops (each opening
/// CampaignAwardInformationScene) and the enemies on the radar. Selecting a cell hands the level's
/// key to the scene's callback, null for the summary.
/// </summary>
public class CampaignChooseLevelPan
{
	public GameObject ObjectInstance { get; private set; }

	private Scene m_scene;
	private GameObject m_panLevels;
	private GameObject m_panLevelInfo;
	private GameObject m_panChapterReward;
	private GameObject m_panDrops;
	private Text m_txtLevelName;
	private Text m_txtLevelDesp;
	private Text m_txtAttackCount;
	private Text m_txtPlayerExp;
	private Text m_txtCash;
	private Text m_txtChapterStar;
	private Text m_txtEnergyReward;

	private UnityAction<string> m_buttonCallback;
	private UnityAction<int> m_onLevelSelected;
	/// <summary>
	/// This starts at -1, so a first -2 request never matches it and falls back to the furthest
	/// open level.
	/// </summary>
	private int m_chapterIndex = -1;
	// The selected level's index in the chapter; -1 while the summary is selected.
	private int m_levelIndex;

	public GameObject Create(Scene scene, GameObject parent)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_choose_level");
		m_panLevels = Scene.FindChildObject(ObjectInstance, "pan_levels");
		m_panLevelInfo = Scene.FindChildObject(ObjectInstance, "pan_level_info");
		m_panChapterReward = Scene.FindChildObject(ObjectInstance, "pan_chapter_reward");
		m_panDrops = Scene.FindChildObject(ObjectInstance, "pan_drops");
		m_txtLevelName = Scene.FindChildObject(ObjectInstance, "txt_level_name").GetComponent<Text>();
		m_txtLevelDesp = Scene.FindChildObject(ObjectInstance, "txt_level_desp").GetComponent<Text>();
		m_txtAttackCount = Scene.FindChildObject(ObjectInstance, "txt_attack_count").GetComponent<Text>();
		m_txtPlayerExp = Scene.FindChildObject(ObjectInstance, "txt_player_exp").GetComponent<Text>();
		m_txtCash = Scene.FindChildObject(ObjectInstance, "txt_cash").GetComponent<Text>();
		m_txtChapterStar = Scene.FindChildObject(ObjectInstance, "txt_chapter_star").GetComponent<Text>();
		m_txtEnergyReward = Scene.FindChildObject(ObjectInstance, "txt_energy_reward").GetComponent<Text>();
		Scene.AddButtonAction(ObjectInstance, "btn_radar_help", () => {
			SceneManager.Instance.PushScene("MessageBoxHelpRadar");
		});
		return ObjectInstance;
	}

	public void SetButtonCallback(UnityAction<string> callback)
	{
		m_buttonCallback = callback;
	}

	/// <summary>
	/// forceLevel selects the furthest open level; otherwise the selection is kept.
	/// </summary>
	public void RefreshData(int chapterIndex, bool forceLevel, bool forceGetEnergy, UnityAction<int> onLevelSelected)
	{
		// This maps the flag onto the other overload's codes: true gives -1 and false gives -2.
		RefreshData(chapterIndex, forceLevel ? -1 : -2, forceGetEnergy, onLevelSelected);
	}

	/// <summary>
	/// levelIndex: a level of the chapter, -1 for the furthest open one, -2 to keep the selection
	/// (the furthest open one on another chapter). forceGetEnergy selects the summary.
	/// </summary>
	public void RefreshData(int chapterIndex, int levelIndex, bool forceGetEnergy, UnityAction<int> onLevelSelected)
	{
		m_onLevelSelected = onLevelSelected;
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[chapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData[chapterData.ChapterKey];
		string lastLevelDataKey = GameData.Instance.CurrentPlayerData.mPlayerInfo.lastLevelDataKey;
		int lastOpenIndex = 0;

		Scene.RemoveAllChildren(m_panLevels);
		for (int i = 0; i < levelDatas.Count; i++)
		{
			string levelKey = (string)levelDatas[i]["id"];
			// Keys are compared as strings with CompareTo. Each level whose key sorts at or before
			// the player's last key is open, and lastOpenIndex ends on the last such level. For
			// example, if the last key equals the chapter's third key, indexes 0 to 2 qualify and
			// lastOpenIndex becomes 2. If no key qualifies, it stays 0.
			if (levelKey.CompareTo(lastLevelDataKey) <= 0)
			{
				lastOpenIndex = i;
			}
			LevelData levelData = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey(levelKey);
			GameObject cell = CreateCell("UI/Campaign/campaign_level_cell", "level_" + (i + 1), i, i);
			Scene.FindChildObject(cell, "txt_level_name").GetComponent<Text>().text = String.Format("{0}-{1}", chapterIndex + 1, i + 1);
			// The lock shows on exactly those levels whose key sorts after the last key, the
			// opposite of the open test above.
			Scene.FindChildObject(cell, "img_lock").SetActive(levelKey.CompareTo(lastLevelDataKey) > 0);
			for (int j = 0; j < 3; j++)
			{
				// There are three star slots. When the level has no record (null), all of them are
				// hidden; otherwise the first StarCount are shown, so 2 stars shows slots 1 and 2.
				Scene.FindChildObject(cell, "img_star_" + (j + 1)).SetActive(levelData != null && j < levelData.StarCount);
			}
		}
		// The summary cell takes the row after the last level and selects -1.
		CreateCell("UI/Campaign/campaign_chapter_reward_cell", "chapter_reward", -1, levelDatas.Count);

		// The order of resolution is: forceGetEnergy wins over any levelIndex. Next, -1, or -2 on
		// a different chapter from last time, becomes the furthest open level. Then -2 on the same
		// chapter reuses the stored index. Any other value is used as given. For example, after
		// showing chapter 0 level 3, RefreshData(1, -2, false, cb) selects chapter 1's furthest
		// open level.
		if (forceGetEnergy)
		{
			levelIndex = -1;
		}
		else if (levelIndex == -1 || (levelIndex == -2 && chapterIndex != m_chapterIndex))
		{
			levelIndex = lastOpenIndex;
		}
		else if (levelIndex == -2)
		{
			levelIndex = m_levelIndex;
		}
		// This is stored only after the comparison above, which needs the previous chapter index.
		m_chapterIndex = chapterIndex;
		SelectLevel(levelIndex);
	}

	/// <summary>
	/// A cell in row `row` of the list, selecting level levelIndex (-1: the summary).
	/// </summary>
	private GameObject CreateCell(string prefabName, string name, int levelIndex, int row)
	{
		GameObject cell = m_scene.InstantiatePrefab(m_panLevels, prefabName);
		cell.name = name;
		cell.transform.localPosition = new Vector3(0f, -row * ((RectTransform)cell.transform).rect.height, 0f);
		// The lambda captures this call's levelIndex parameter, so each cell keeps its own value.
		Scene.AddButtonAction(cell, "btn_level", () => {
			SelectLevel(levelIndex);
		});
		return cell;
	}

	private void SelectLevel(int levelIndex)
	{
		m_levelIndex = levelIndex;
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_chapterIndex];
		// Exactly one of the two panels is visible: the level info for an index of 0 or more, the
		// summary for a negative index.
		m_panLevelInfo.SetActive(levelIndex >= 0);
		m_panChapterReward.SetActive(levelIndex < 0);
		if (levelIndex < 0)
		{
			m_txtChapterStar.text = chapterData.CurrentChapterStarCount + "/" + chapterData.ChapterStarCountMax;
			m_txtEnergyReward.text = "+" + (int)BattleDataMgr.Instance.GetChapterDataById(chapterData.ChapterKey)["energy_reward"];
			// The summary passes null to the button callback and returns before m_onLevelSelected,
			// so m_onLevelSelected only ever receives level indexes.
			m_buttonCallback(null);
			return;
		}

		m_onLevelSelected(levelIndex);
		JsonData levelJsonData = DataMgr.Instance.LevelData[chapterData.ChapterKey][levelIndex];
		string levelKey = (string)levelJsonData["id"];
		LevelData levelData = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey(levelKey);
		int dailyLimit = (int)levelJsonData["fight_daily_limit_num"];
		m_txtLevelName.text = BattleDataMgr.Instance.GetLevelName(levelKey);
		m_txtLevelDesp.text = BattleDataMgr.Instance.GetLevelDesp(levelKey);
		// Attacks left is the daily limit minus today's attacks, and a level with no record counts
		// as having none. A limit of 5 with 2 used shows 3/5.
		m_txtAttackCount.text = (dailyLimit - (levelData == null ? 0 : levelData.DailyAttackCount)) + "/" + dailyLimit;
		m_txtPlayerExp.text = ((int)levelJsonData["player_exp"]).ToString();
		m_txtCash.text = ((int)levelJsonData["cash"]).ToString();

		Scene.RemoveAllChildren(m_panDrops);
		// item_drop is "-1" when there are no drops; otherwise it is comma-separated key:count
		// pairs, so "A:2,B:1" gives two drop cells with counts 2 and 1.
		string itemDrop = (string)levelJsonData["item_drop"];
		if (itemDrop != "-1")
		{
			foreach (string drop in itemDrop.Split(','))
			{
				// keyCount is declared in each iteration, so each drop button's lambda opens the
				// details of its own drop key.
				string[] keyCount = drop.Split(':');
				ActivityItem activityItem = new ActivityItem();
				activityItem.Create(m_scene, m_panDrops);
				activityItem.Refresh(keyCount[0], int.Parse(keyCount[1]));
				activityItem.SetButtonAction(() => {
					ShowAwardInformation(keyCount[0]);
				});
			}
		}

		// The radar: the enemies in their formation slots.
		for (int i = 1; i < 9; i++)
		{
			// An empty slot holds "-1"; otherwise the first comma-separated part of the value is
			// the fighter key used for the icon.
			string enemy = (string)levelJsonData["enemy" + i];
			GameObject imgEnemy = Scene.FindChildObject(ObjectInstance, "img_enemy" + i);
			imgEnemy.SetActive(enemy != "-1");
			if (enemy != "-1")
			{
				imgEnemy.GetComponent<Image>().sprite = UIUtils.GetFighterIconSprite(enemy.Split(',')[0]);
			}
		}

		// This is called last, once the panel is filled, with the selected level's key.
		m_buttonCallback(levelKey);
	}

	/// <summary>
	/// A drop's details, by its type.
	/// </summary>
	private void ShowAwardInformation(string typeKey)
	{
		// The type number is the key without its last four characters, so a key of 1230001 gives
		// type 123. That number is then matched against the entries of the type table.
		int type = int.Parse(typeKey.Substring(0, typeKey.Length - 4));
		JsonData typeData = DataMgr.Instance.TypeData;
		Dictionary<string, object> data = new Dictionary<string, object>();
		if (type == (int)typeData["missile"])
		{
			data["missile"] = Missile.MakeDummyMissile(typeKey);
		}
		else if (type == (int)typeData["equipment_cannon"] || type == (int)typeData["equipment_coat"] || type == (int)typeData["equipment_armor"])
		{
			data["equipment"] = Equipment.MakeDummyEquipment(typeKey);
		}
		else if (type == (int)typeData["fighter"])
		{
			data["fighter"] = Fighter.MakeDummyFighter(typeKey);
		}
		else if (type == (int)typeData["fighter_material"])
		{
			// For a fighter material, the dummy fighter it holds is what is shown.
			data["fighterMaterial"] = FighterMaterial.MakeDummyFighterMaterial(typeKey).DummyFighter;
		}
		else if (type == (int)typeData["item"] || type == (int)typeData["gift_package"])
		{
			data["giftPackage"] = Item.MakeDummyItem(typeKey);
		}
		else
		{
			// A key of any other type opens nothing.
			return;
		}
		SceneManager.Instance.PushScene("CampaignAwardInformationScene", null, data);
	}
}
