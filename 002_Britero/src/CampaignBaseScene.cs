/*
 * Drives the campaign level screen for one chapter: it builds the prefab UI, lets the level panel
 * report the selected level, and turns that choice into battle requests, reward claims or purchase
 * prompts. The level panel calls back into this scene twice. One callback reports the selected
 * level key and rearranges the buttons. The other, SetCurrentLevelIndex, stores the selected index
 * that every fight path later reads. Each action first resolves the current chapter, then its
 * level JSON, through the two stored indexes. Server replies are applied with UpdateAll before the
 * panel is refreshed, so the panel always redraws from updated player data.
 */
using Britero;
using Britero.Core;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampaignBaseScene:Scene
{
	private GameObject m_panContent;
	private Button m_btnBack;
	private Button m_btnFight;
	private Button m_btnFight10Times;
	private Text m_strFight10Times;
	private Button m_btnGet;
	private Button m_btnNextLevel;
	private Button m_btnChangeLineup;

	private CampaignChooseLevelPan m_campaignChooseLevelPan;

	/// <summary>
	/// Index into the player's ChapterDatas list, which is also used for the next-chapter bound
	/// check against the static ChapterData table.
	/// </summary>
	private int m_currentChapterIndex;
	/// <summary>
	/// Index into the JSON level array of the current chapter's key; set by SetCurrentLevelIndex or
	/// by the "levelIndex" entry passed to Enter.
	/// </summary>
	private int m_currentLevelIndex;

	public CampaignBaseScene()
	{
		CacheGroupName = "campaign";
	}
	
	public override GameObject Create ()
	{
		// The prefab must already be instantiated here, because every FindChildObject call below
		// searches inside it.
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_base");
		
		m_panContent = FindChildObject("pan_content");
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnFight = FindChildObject("btn_fight").GetComponent<Button>();
		m_btnFight10Times = FindChildObject("btn_fight_10_times").GetComponent<Button>();
		m_strFight10Times = FindChildObject("str_fight_10_times").GetComponent<Text>();
		m_btnGet = FindChildObject("btn_get").GetComponent<Button>();
		m_btnNextLevel = FindChildObject("btn_next_level").GetComponent<Button>();
		m_btnChangeLineup = FindChildObject("btn_change_lineup").GetComponent<Button>();
		AddButtonAction (m_btnBack, () => {
			SceneManager.Instance.GoBack();
		}, true);
		
		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string,object> data)
	{
		base.Enter (option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
		SceneManager.Instance.AddSharedScene("LoginBg", null, null);
		SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);
		if(data != null){
			// The value must be a boxed int: an unboxing cast throws if it holds another type, and
			// the indexer throws if the key is missing.
			m_currentChapterIndex = (int)data["chapterIndex"];
		}
		// The panel and its selection callback are built only on the first Enter; later entries
		// reuse them and only refresh their data.
		if(m_campaignChooseLevelPan == null){
			m_campaignChooseLevelPan = new CampaignChooseLevelPan();
			m_campaignChooseLevelPan.Create(this, m_panContent);
			// A null key marks the chapter-reward view, which shows Get and hides the fight
			// buttons. A non-null key is compared with the player's last unlocked level key:
			// greater means locked, equal means the newest level, and smaller means an already
			// cleared level.
			m_campaignChooseLevelPan.SetButtonCallback((levelKey) => {
				PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
				if(levelKey == null){
					m_btnFight.gameObject.SetActive(false);
					m_btnFight10Times.gameObject.SetActive(false);
					m_btnGet.gameObject.SetActive(true);
					m_btnChangeLineup.gameObject.SetActive(false);
					// A next chapter exists only if index + 1 is within both the static chapter
					// table and the player's own chapter list. For example, with index 2 and 3
					// player chapters, 3 < 3 fails and the button stays hidden.
					bool haveNextLevel = (m_currentChapterIndex + 1) < DataMgr.Instance.ChapterData.Count && (m_currentChapterIndex + 1) < GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count;
					if(haveNextLevel){
						m_btnNextLevel.gameObject.SetActive(true);
						// Places Get at the mirror position of Next Level, so the two sit
						// symmetrically around the centre; with no next chapter, Get is centred
						// instead.
						m_btnGet.transform.localPosition = new Vector2( -m_btnNextLevel.transform.localPosition.x, m_btnGet.transform.localPosition.y);
					}else{
						m_btnNextLevel.gameObject.SetActive(false);
						m_btnGet.transform.localPosition = new Vector2( 0, m_btnGet.transform.localPosition.y);
					}
				}else{
					m_btnFight.gameObject.SetActive(true);
					m_btnFight10Times.gameObject.SetActive(true);
					m_btnGet.gameObject.SetActive(false);
					m_btnNextLevel.gameObject.SetActive(false);
					if(levelKey.CompareTo(playerInfo.lastLevelDataKey) >= 0){
						m_btnChangeLineup.gameObject.SetActive(false);
						// The Fight button's x decides the layout. An x of 0 means Change Lineup
						// occupies a slot, so all three buttons shift right by half the
						// Fight/Fight10 gap. For example, Fight at 0 and Fight10 at -200 give a
						// shift of 100, ending at 100 and -100. The else branch undoes this by
						// shifting back by Fight's x, so repeated selections never stack shifts.
						float fSpace = m_btnFight.transform.localPosition.x;
						if( fSpace == 0 ){
							fSpace = (m_btnFight.transform.localPosition.x - m_btnFight10Times.transform.localPosition.x)/2;
							m_btnFight.transform.localPosition = new Vector2( m_btnFight.transform.localPosition.x+fSpace, m_btnFight.transform.localPosition.y);
							m_btnFight10Times.transform.localPosition = new Vector2( m_btnFight10Times.transform.localPosition.x+fSpace, m_btnFight10Times.transform.localPosition.y);
							m_btnChangeLineup.transform.localPosition = new Vector2( m_btnChangeLineup.transform.localPosition.x+fSpace, m_btnChangeLineup.transform.localPosition.y);
						}
						if(levelKey.CompareTo(playerInfo.lastLevelDataKey) == 0){
							// On the newest level, Fight opens the lineup screen first instead of
							// fighting directly.
							AddButtonAction(m_btnFight, OnChangeLineup, true);
						}else{
							AddButtonAction(m_btnFight, OnFight, true);
						}
					}else{
						m_btnChangeLineup.gameObject.SetActive(true);
						float fSpace = m_btnFight.transform.localPosition.x;
						if( fSpace != 0 ){
							m_btnFight.transform.localPosition = new Vector2( m_btnFight.transform.localPosition.x - fSpace, m_btnFight.transform.localPosition.y);
							m_btnFight10Times.transform.localPosition = new Vector2( m_btnFight10Times.transform.localPosition.x - fSpace, m_btnFight10Times.transform.localPosition.y);
							m_btnChangeLineup.transform.localPosition = new Vector2( m_btnChangeLineup.transform.localPosition.x - fSpace, m_btnChangeLineup.transform.localPosition.y);
						}
						AddButtonAction(m_btnFight, OnFight, true);
					}
				}
			});
		}
		// These default bindings run before the RefreshData calls below, so any binding the
		// selection callback makes during that refresh happens after them.
		AddButtonAction (m_btnFight, OnFight, true);
		AddButtonAction (m_btnFight10Times, OnFightTenTimes, true);
		AddButtonAction (m_btnGet, OnGet, true);
		AddButtonAction (m_btnNextLevel, OnNextLevel, true);
		AddButtonAction (m_btnChangeLineup, OnChangeLineup, true);
		if(data != null){
			if(data.ContainsKey("levelIndex")){
				m_currentLevelIndex = (int)data["levelIndex"];
				// With an explicit level index, the panel is told which level to select.
				RefreshData(m_currentLevelIndex, false);
			}else{
				// Without a level index, the bool overload maps true to -1 and false to -2. Data
				// is non-null here, so this always passes -1, while the else branch passes -2.
				RefreshData(data!=null, false);
			}
		}else{
			RefreshData(data!=null, false);
		}
	}
	
	public override void Exit ()
	{
		act.SetTrigger("out");
	}

	public void OnGet()
	{
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		// A reward state of 1 means the reward was already taken. Otherwise the claim needs the
		// chapter's stars to be at the maximum before any request is sent.
		if( chapterData.EnergyRewardState == 1 ){
			UIUtils.ShowPrompt(this, "energy_already_get");
		}else if( chapterData.CurrentChapterStarCount == chapterData.ChapterStarCountMax ){
			HttpClient.GetPveEnergyReward(chapterData.ChapterKey, 
			                              (jsonData) => {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				m_campaignChooseLevelPan.RefreshData(m_currentChapterIndex, false, true, SetCurrentLevelIndex);
				UIUtils.ShowPrompt(this, "pve_energy_reward_get");
			}, null);
		}else{
			UIUtils.ShowPrompt(this, "condition_not_match");
		}
	}

	public void OnNextLevel()
	{
		// No bound check here; the Next Level button is only shown when the selection callback
		// found a following chapter.
		m_currentChapterIndex++;
		RefreshData(true, false);
	}

	public void OnChangeLineup()
	{
		if( !CanFight(0) ){
			return;
		}
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData[chapterData.ChapterKey];
		JsonData currentLevelJsonData = levelDatas[m_currentLevelIndex];
		Dictionary<string, object> dicData = new Dictionary<string, object> ();
		// The lineup scene gets DoFight as its callback, so the battle starts from there with this
		// scene's current indexes.
		dicData ["callback"] = new UnityEngine.Events.UnityAction (DoFight);
		dicData ["levelJsonData"] = currentLevelJsonData;
		SceneManager.Instance.ChangeToScene ("CampaignChangeLineupBaseScene", null, dicData);
	}

	public void OnFight()
	{
		if( !CanFight(0) ){
			return;
		}
		DoFight();
	}

	public void OnFightTenTimes()
	{
		if( !CanFight(1) ){
			return;
		}
		// The second argument 1 asks the server for the multi-attack result. The reply is applied
		// at once, with no battle playback, and the whole result array goes to the summary scene.
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData[chapterData.ChapterKey];
		JsonData currentLevelJsonData = levelDatas[m_currentLevelIndex];
		string levelTypeKey = (string) currentLevelJsonData ["id"];
		// The player level is captured before the request so the reply can be checked for a
		// level-up.
		int oldPlayerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
		HttpClient.GetPveBattleResult (levelTypeKey, 1, (jsonData) => {
			TalkingGameManager.OnReward (jsonData, "campaign");
			TalkingGameManager.OnMissileCompleted(levelTypeKey);
			GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
			RefreshData (false, false);
			Dictionary<string,object> dicData = new Dictionary<string, object> ();
			dicData ["result"] = jsonData ["result"];
			dicData ["levelUp"] = (GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldPlayerLevel);
			SceneManager.Instance.PushScene("CampaignFightMultiWinScene", null, dicData);
		});
	}

	private void DoFight()
	{
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas [m_currentChapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData [chapterData.ChapterKey];
		JsonData currentLevelJsonData = levelDatas [m_currentLevelIndex];
		string levelTypeKey = (string)currentLevelJsonData ["id"];
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		HttpClient.GetPveBattleResult (levelTypeKey, 0, (jsonData) => {
			TalkingGameManager.OnReward (jsonData, "campaign");
			if((int)jsonData["result"][0]["result"] > 0){
				TalkingGameManager.OnMissileCompleted(levelTypeKey);
			}else{
				TalkingGameManager.OnMissileFailed(levelTypeKey);
			}
			BattleFighterGroup group0 = new BattleFighterGroup ();
			group0.Init (0);
			group0.SetFromPlayerData (GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
			BattleFighterGroup group1 = new BattleFighterGroup ();
			group1.Init (1);
			group1.SetFromLevelData (currentLevelJsonData, String.Format ("{0}-{1}", m_currentChapterIndex+1, m_currentLevelIndex+1));
			
			BattleManager.Instance.SetFighterGroup (0, group0);
			BattleManager.Instance.SetFighterGroup (1, group1);
			BattleManager.Instance.MapIndex = (int)currentLevelJsonData ["scene"];
			// These counts are read before UpdateAll runs in the end callback. Their growth
			// afterwards shows whether a new level or chapter was unlocked, which sets the two
			// RefreshData flags.
			int oldCount = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count;
			int oldLevel = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.LevelDatas.Count;
			int oldPlayerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
			// Player data is updated only after battle playback ends, so the screen shows the old
			// state during the fight.
			BattleManager.Instance.PlayEndCallback = () => {
				GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
				int newCount = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count;
				int newLevel = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.LevelDatas.Count;
				Dictionary<string,object> dicData = new Dictionary<string,object> ();
				dicData ["result"] = jsonData ["result"][0];
				dicData ["levelUp"] = (GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldPlayerLevel);
				dicData ["levelJson"] = currentLevelJsonData;
				// The scene stack is rebuilt to chapter select plus this scene before refreshing
				// and pushing the win scene on top.
				SceneManager.Instance.BackToAndChangeToScene ("CampaignChooseChapterScene", "CampaignBaseScene");
				RefreshData (newLevel > oldLevel, newCount > oldCount);
				SceneManager.Instance.PushScene ("CampaignFightWinScene", null, dicData);
			};
			BattleManager.Instance.SetServerComputeResult ((int)jsonData ["result"] [0] ["result"] == 0 ? 1 : 0, (int)jsonData ["result"] [0] ["battleDamage"]);
			// A level type of 2 sets the last EnterBattle flag; the battle seed comes from the
			// server reply.
			BattleManager.Instance.EnterBattle ((long)jsonData ["result"] [0] ["battleSeed"], BattleManager.BattleType.Campaign, (int)currentLevelJsonData ["type"] == 2);
			BattleManager.Instance.SetCampaignLevelJsonData (currentLevelJsonData);
			BattleManager.Instance.Star = (int)jsonData ["result"] [0] ["result"];
			// Skipping is forced only for levels whose key sorts before the last unlocked key,
			// which means replays of cleared levels.
			BattleManager.Instance.mBattleScene.SetForceSkip(levelTypeKey.CompareTo(playerInfo.lastLevelDataKey) < 0);
		});
	}

	/// <summary>
	/// Runs its checks in order: locked level, then the multi-attack rules when multi is 1, then
	/// the daily attack limit, then PVE energy. Any failure shows a prompt or confirmation dialog
	/// and returns false, so the fight never starts from a dialog; the player must press Fight
	/// again after paying.
	/// </summary>
	private bool CanFight(int multi)
	{
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas [m_currentChapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData [chapterData.ChapterKey];
		JsonData currentLevelJsonData = levelDatas [m_currentLevelIndex];
		string levelTypeKey = (string)currentLevelJsonData ["id"];
		LevelData levelData = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey (levelTypeKey);
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		JsonData gameServerConfig = DataMgr.Instance.GameServerConfig;
		if(levelTypeKey.CompareTo(playerInfo.lastLevelDataKey)>0){
			UIUtils.ShowPrompt(this, "level_unlocked");
			return false;
		}
		if (multi == 1) {
			if(levelData.StarCount == 0){
				UIUtils.ShowPrompt(this, "can_not_use_multi_attack_before_win");
				return false;
			}
			// The check fails only when both the player level and the VIP level are below their
			// limits; meeting either one is enough.
			if(playerInfo.level < (int)gameServerConfig["attack_multi_player_level_limit"] && playerInfo.vip < (int)gameServerConfig["attack_multi_vip_limit"]){
				UIUtils.ShowPrompt(this, "multi_fight_level_and_vip_locked");
				return false;
			}
			if(playerInfo.nextMultiAttackTime>Watch.Instance.Now){
				TimeSpan timeSpan = playerInfo.nextMultiAttackTime - Watch.Instance.Now;
				// Each started 5-minute block (300000 ms) of cooldown costs the configured gold.
				// For example, 12 minutes left gives 720000 / 300000 + 1 = 3.4, which truncates to
				// 3 blocks.
				int resetCoins = (int)(timeSpan.TotalMilliseconds / 300000+1) * (int)gameServerConfig["attack_multi_reset_gold"];
				UIUtils.ShowMessageBoxTwoButton(String.Format(TextData.Instance["warning_reset_multi_attack_cooldown"], resetCoins), () => {
					if(playerInfo.coins < resetCoins){
						SceneManager.Instance.PopScene();
						Dictionary<string,object> data = new Dictionary<string, object>();
						data["coinsNeeded"] = resetCoins;
						SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
					}else {
						HttpClient.ResetMultiAttackColdDown((jsonData) => {
							TalkingGameManager.OnPurchase("resetMultiAttackColdDown", 1, resetCoins);
							SceneManager.Instance.PopScene();
							GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						});
					}
				}, true);
				return false;
			}
		}
		if( levelData.DailyAttackCount >= (int)currentLevelJsonData["fight_daily_limit_num"] ){
			// The daily buy count indexes the comma-separated price lists, so the nth reset costs
			// the nth entry. Type 1 levels use the elite list and other types use the boss list.
			int alreadyResetCount = levelData.DailyBuyCount;
			string[] eliteResetCoins = ((string)gameServerConfig["elite_level_fight_limit_reset_gold"]).Split(',');
			string[] bossResetCoins = ((string)gameServerConfig["boss_level_fight_limit_reset_gold"]).Split(',');
			if(alreadyResetCount >= eliteResetCoins.Length){
				UIUtils.ShowPrompt(this, "can_not_reset_anymore");
				return false;
			}
			int levelType = (int)currentLevelJsonData["type"];
			int resetCoins = levelType==1?int.Parse(eliteResetCoins[alreadyResetCount]):int.Parse(bossResetCoins[alreadyResetCount]);
			UIUtils.ShowMessageBoxTwoButton(String.Format(TextData.Instance["warning_reset_attack_count"], resetCoins), () => {
				// Type 0 levels cannot be reset; the confirmation only shows a prompt for them.
				if(levelType==0){
					UIUtils.ShowPrompt(null, "no_enough_attack_count");
					return;
				}
				// Coins are checked before the VIP requirement, so a player short on both is sent
				// to the coin shop first.
				if(playerInfo.coins < resetCoins){
					SceneManager.Instance.PopScene();
					Dictionary<string,object> data = new Dictionary<string, object>();
					data["coinsNeeded"] = resetCoins;
					SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, data);
				}else if(playerInfo.vip < (int)gameServerConfig["level_fight_limit_reset_vip_limit"]){
					UIUtils.ShowPrompt(null, "need_vip_to_refresh_attack_count");
				}else {
					HttpClient.ResetDailyAttackCount(levelTypeKey, (jsonData) => {
						TalkingGameManager.OnPurchase("resetDailyAttackCount", 1, resetCoins);
						SceneManager.Instance.PopScene();
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						RefreshData(false, false);
					});
				}
			}, true);
			return false;
		}
		// Fewer than 5 energy blocks the fight. A dummy of item 210015 is made when the player
		// owns none, so its name can still be shown in the prompt to buy it.
		if(playerInfo.pveEnergy < 5){
			PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
			Item item = playerItems.GetItemByTypeId("210015");
			if(item == null){
				item = Item.MakeDummyItem("210015");
			}
			if(item.Count <= 0){
				UIUtils.ShowMessageBoxTwoButton(String.Format(TextData.Instance["warning_get_pve_energy"], item.GetName()), () => {
					Dictionary<string,object> dic = new Dictionary<string, object>();
					dic["reinit"] = 1;
					dic["itemTypeKey"] = "210015";
					SceneManager.Instance.BackToAndChangeToScene ("HomeScene", "BlackmarketBaseScene",null,dic);
				}, true);
			}else{
				UIUtils.ShowMessageBoxTwoButton(String.Format(TextData.Instance["warning_use_pve_energy"], item.GetName(), item.Count), () => {
					HttpClient.UsePveEnergyItem(item.ItemKey, (jsonData) => {
						SceneManager.Instance.PopScene();
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						RefreshData(false, false);
					});
				}, true);
			}
			return false;
		}
		return true;
	}

	private void RefreshData(bool forceLevel, bool forceGetEnergy)
	{
		// -1 and -2 are passed to the panel as markers in place of a real level index.
		RefreshData (forceLevel ? -1 : -2, forceGetEnergy);
	}
	
	private void RefreshData(int levelIndex, bool forceGetEnergy)
	{
		List<ChapterData> chapterDatas = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas;
		m_campaignChooseLevelPan.RefreshData(m_currentChapterIndex, levelIndex, forceGetEnergy, SetCurrentLevelIndex);
	}

	private void SetCurrentLevelIndex(int index)
	{
		m_currentLevelIndex = index;
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData levelDatas = DataMgr.Instance.LevelData[chapterData.ChapterKey];
		JsonData levelData = levelDatas[m_currentLevelIndex];
		// The ten-times button receives the level's daily limit through an "init" message.
		// DontRequireReceiver means no error is raised when no component handles it.
		m_btnFight10Times.gameObject.SendMessage("init", (int)levelData["fight_daily_limit_num"], SendMessageOptions.DontRequireReceiver);
	}
}
