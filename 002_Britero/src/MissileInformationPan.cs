/*
 * Missile detail panel with a scrolling information area. Create instantiates the prefab under the
 * scene root and caches its parts. It shows a down arrow until the scroll reaches the bottom, and
 * records the starting heights of the scroll content and the two long texts. RefreshData fills the
 * name, art, flag, attack type, equipped fighter, power, level, experience and partnership
 * bonuses, then grows the scroll content by how far the texts outgrew their starting heights. A
 * nonzero addedExp also previews level, power and experience after adding it, found by walking the
 * level experience table.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class MissileInformationPan {
	//背景画像
	private Image m_imgBg;
	//ミサイルの名前
	private Text m_txtMissileName;
	//ミサイルの写真
	private Image m_imgMissile;
	//使用する国の国旗
	private Image m_imgFlag;
	//装備中のファイター名パネル
	private GameObject m_panFighterName;
	//装備中のファイター名
	private Text m_txtFighterName;
	//情報スクロール
	private ScrollRect m_scrollMissileInformation;
	//攻撃タイプ
	private Text m_txtCombatName;
	//戦力値
	private Text m_txtPower;
	//強化後の戦力値パネル
	private GameObject m_panPowerChange;
	//強化後の戦力値
	private Text m_txtPowerChange;
	//レベル
	private Text m_txtLevel;
	//特性
	private Text m_txtTrait;
	//強化後のレベルパネル
	private GameObject m_panLevelChange;
	//強化後のレベル
	private Text m_txtLevelChange;
	//経験値の棒
	private Slider m_sliderExp;
	//経験値
	private Text m_txtExp;
	//強化後の経験値
	private Text m_txtExpChange;
	//パートナー情報パネル
	private GameObject m_panPartnershipInfo;
	//パートナー情報テキスト
	private Text m_txtPartnershipInfo;
	//ミサイル説明パネル
	private GameObject m_panMissileInfo;
	//ミサイル説明
	private Text m_txtMissileInfo;
	//下に何かあるという印
	private GameObject m_panDownIcon;
	//レアリティを示す星
	private List<Image> m_imgStarList;
	//初期の高さ
	private float m_scrollMissileInformationHieght;
	/// <summary>
	/// Baselines from the prefab's layout. RefreshData adds each text's growth over these to size
	/// the scroll content.
	/// </summary>
	private float m_txtMissileInfoHeight;
	private float m_txtPartnershipInfoHeight;

	//プロパティの参照
	public GameObject ObjectInstance {
		get;
		set;
	}

	//基本情報パネルの初期化
	public GameObject Create(Britero.Scene scene)
	{
		ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Missile/missile_information_pan");
		//背景画像
		m_imgBg = Britero.Scene.FindChildObject (ObjectInstance, "img_bg").GetComponent<Image>();
		//ミサイルの名前
		m_txtMissileName = Britero.Scene.FindChildObject (ObjectInstance, "txt_missile_name").GetComponent<Text>();
		//ミサイルの写真
		m_imgMissile = Britero.Scene.FindChildObject (ObjectInstance, "img_missile").GetComponent<Image>();
		//国旗
		m_imgFlag = Britero.Scene.FindChildObject (ObjectInstance, "img_flag").GetComponent<Image>();
		//装備中のファイター名パネル
		m_panFighterName = Britero.Scene.FindChildObject (ObjectInstance, "pan_fighter_name");
		//装備中のファイター名
		m_txtFighterName = Britero.Scene.FindChildObject (ObjectInstance, "txt_fighter_name").GetComponent<Text>();
		//情報スクロール
		m_scrollMissileInformation = Britero.Scene.FindChildObject (ObjectInstance, "scroll_missile_information").GetComponent<ScrollRect>();
		//攻撃タイプ
		m_txtCombatName = Britero.Scene.FindChildObject (ObjectInstance, "txt_combat_name").GetComponent<Text>();
		//戦力値
		m_txtPower = Britero.Scene.FindChildObject (ObjectInstance, "txt_power").GetComponent<Text>();
		//強化後の戦力値パネル
		m_panPowerChange = Britero.Scene.FindChildObject (ObjectInstance, "pan_power_change");
		//強化後の戦力値
		m_txtPowerChange = Britero.Scene.FindChildObject (ObjectInstance, "txt_power_change").GetComponent<Text>();
		//レベル
		m_txtLevel = Britero.Scene.FindChildObject (ObjectInstance, "txt_level").GetComponent<Text>();
		//特性
		m_txtTrait = Britero.Scene.FindChildObject (ObjectInstance, "txt_trait").GetComponent<Text>();
		//強化後のレベルパネル
		m_panLevelChange = Britero.Scene.FindChildObject (ObjectInstance, "pan_level_change");
		//強化後のレベル
		m_txtLevelChange = Britero.Scene.FindChildObject (ObjectInstance, "txt_level_change").GetComponent<Text>();
		//経験値の棒
		m_sliderExp = Britero.Scene.FindChildObject (ObjectInstance, "slider_exp").GetComponent<Slider>();
		//経験値
		m_txtExp = Britero.Scene.FindChildObject (ObjectInstance, "txt_exp").GetComponent<Text>();
		//強化後の経験値
		m_txtExpChange = Britero.Scene.FindChildObject (ObjectInstance, "txt_exp_change").GetComponent<Text>();
		//パートナー情報パネル
		m_panPartnershipInfo = Britero.Scene.FindChildObject (ObjectInstance, "pan_partnership_info");
		//パートナー情報テキスト
		m_txtPartnershipInfo = Britero.Scene.FindChildObject (ObjectInstance, "txt_partnership_info").GetComponent<Text>();
		//ミサイル説明パネル
		m_panMissileInfo = Britero.Scene.FindChildObject (ObjectInstance, "pan_missile_info");
		//ミサイル説明
		m_txtMissileInfo = Britero.Scene.FindChildObject (ObjectInstance, "txt_missile_info").GetComponent<Text>();
		//下向きアイコン
		m_panDownIcon = Britero.Scene.FindChildObject (ObjectInstance, "pan_down_icon");

		//スクロール時に下向きアイコンを切り替える
		m_scrollMissileInformation.onValueChanged.RemoveAllListeners ();
		m_scrollMissileInformation.onValueChanged.AddListener (delegate(Vector2 data) {
			m_panDownIcon.SetActive (data.y > 0);	
		});

		//星
		m_imgStarList = new List<Image> ();
		// Six stars. RefreshData enables as many as the rating, so rating 4 lights stars 1 to 4.
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star1").GetComponent<Image>());
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star2").GetComponent<Image>());
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star3").GetComponent<Image>());
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star4").GetComponent<Image>());
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star5").GetComponent<Image>());
		m_imgStarList.Add(Britero.Scene.FindChildObject (ObjectInstance, "img_star6").GetComponent<Image>());

		//初期の高さを記録する
		m_scrollMissileInformationHieght = m_scrollMissileInformation.content.rect.height;
		m_txtMissileInfoHeight = m_txtMissileInfo.preferredHeight;
		m_txtPartnershipInfoHeight = m_txtPartnershipInfo.preferredHeight;

		//作成したオブジェクトを返します
		return ObjectInstance;
	}

	//addedExpが0以外の場合は強化後の値も表示する
	public void RefreshData(Missile missile, int addedExp = 0)
	{
		//staticデータを取得する
		int rating = (int)missile.StaticData ["rating"];
		int type = (int)missile.StaticData ["type"];
		int country = (int)missile.StaticData ["country"];
		int growthPower = (int)missile.StaticData ["growth_power"];
		int basePower = (int)missile.StaticData ["base_power"];
		int fireRound = (int)missile.StaticData ["fire_round"];
		int addQuality = (int)missile.StaticData ["quality"];

		//データを更新する
		//レーティング色
		m_imgBg.sprite = UIUtils.GetTitleSpriteByRating (rating);
		m_imgBg.SetNativeSize ();
		//名前のテキスト
		m_txtMissileName.color = UIUtils.GetRatingColor (rating);
		m_txtMissileName.text = missile.GetName ();
		//ミサイルの画像
		m_imgMissile.sprite = UIUtils.GetMissileSprite(missile);
		m_imgMissile.SetNativeSize ();
		//国旗
		m_imgFlag.sprite = UIUtils.GetFlagSprite (country);
		//戦闘名
		m_txtCombatName.text = string.Format (TextData.Instance ["missile_attack_type_" + type], fireRound);
		//装備中かどうかでファイター名パネルを切り替える
		m_panFighterName.SetActive (missile.LineupSlotId != string.Empty);
		//装備中の場合はファイター名を設定する
		if (missile.LineupSlotId != string.Empty) {
			// The fighter is reached through the lineup slot: the missile's slot id gives the
			// slot, whose FighterId gives the fighter.
			LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId (missile.LineupSlotId);
			Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (lineupSlot.FighterId);
			m_txtFighterName.text = fighter.GetName ();
		}
		//戦力値
		m_txtPower.text = (((missile.Level - 1) * growthPower / 10) + basePower).ToString ();
		m_txtLevel.text = missile.Level.ToString();
		//特徴
		m_txtTrait.text = addQuality.ToString();
		//経験値
		string ratingExpColumnName = "rating_" + rating + "_exp";
		// The table row for the current level, in this rating's column, is the experience needed
		// within the level. For example, 30 of 120 fills the bar to 0.25.
		int maxExp = (int)DataMgr.Instance.MissileLevelExpData[missile.Level][ratingExpColumnName];
		m_txtExp.text = missile.ExpInCurrentLevel + "/" + maxExp;
		m_sliderExp.value = missile.ExpInCurrentLevel / (float)maxExp;
		//説明
		m_txtMissileInfo.text = missile.GetDescription();
		//星
		for (int index = 0; index < m_imgStarList.Count; index++) {
			m_imgStarList [index].enabled = (index < rating);
		}

		//パートナー情報があるか
		float partnershipInfoHeight = 0;
		// Partnerships are keyed by fighter type. If the player owns a fighter of that type, the
		// line uses the colored template.
		if (missile.StaticData ["_partnerships"].Keys.Count > 0) {
			JsonData partnerships = missile.StaticData ["_partnerships"];
			string partnershipInfo = string.Empty;
			//マイプレイでデータ取得		
			foreach (string fighterTypeKey in partnerships.Keys) {
				//そのプロパティのデータを取得する
				JsonData partnership = partnerships [fighterTypeKey];
				//プロパティ名を追加する
				Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByTypeKey (fighterTypeKey);
				if (fighter != null) {
					partnershipInfo += string.Format (TextData.Instance ["partnership_desc_color"], GameUtils.GetNameByTypeId(fighterTypeKey));
				} else {
					partnershipInfo += string.Format (TextData.Instance ["partnership_desc"], GameUtils.GetNameByTypeId(fighterTypeKey));
				}
				//区の項目が0ではない場合はイベントを追加する
				if ((int)partnership["buff_hp_percent"]  != 0) {
					partnershipInfo += string.Format (TextData.Instance["partnership_desc2"], (int)partnership["buff_hp_percent"]);
				}
				if ((int)partnership["buff_attack_percent"] != 0) {
					partnershipInfo += string.Format (TextData.Instance["partnership_desc0"], (int)partnership["buff_attack_percent"]);
				}
				if ((int)partnership["buff_defence_percent"] != 0) {
					partnershipInfo += string.Format (TextData.Instance["partnership_desc1"], (int)partnership["buff_defence_percent"]);
				}
				if ((int)partnership["buff_energy_percent"] != 0) {
					partnershipInfo += string.Format (TextData.Instance["partnership_desc3"], (int)partnership["buff_energy_percent"]);
				}
				partnershipInfo += "\n";
			}
			m_txtPartnershipInfo.text = partnershipInfo;
			// The partnership block's height is the panel height plus how far the text grew. Panel
			// 80, baseline 40 and text now 100 gives 140; without partnerships it stays 0.
			partnershipInfoHeight = ((RectTransform)m_panPartnershipInfo.transform).rect.height +
				(m_txtPartnershipInfo.preferredHeight - m_txtPartnershipInfoHeight);
			//プロパティを表示する
			m_panPartnershipInfo.SetActive (true);
		} else {
			//プロパティオブジェクトを非表示にする
			m_panPartnershipInfo.SetActive (false);
		}
		//説明パネルの位置とスクロール領域の高さを調整する
		m_panMissileInfo.transform.localPosition = new Vector2 (m_panMissileInfo.transform.localPosition.x,
			m_panPartnershipInfo.transform.localPosition.y - partnershipInfoHeight);
		// Content height is the starting height plus description growth plus the partnership
		// block, for example 600 + 50 + 140 = 790.
		m_scrollMissileInformation.content.sizeDelta = new Vector2 (m_scrollMissileInformation.content.sizeDelta.x,
			m_scrollMissileInformationHieght + (m_txtMissileInfo.preferredHeight - m_txtMissileInfoHeight) + partnershipInfoHeight);
		//先頭に戻す
		m_scrollMissileInformation.verticalNormalizedPosition = 1.0f;

		//増加した経験値の処理
		if (addedExp == 0) {
			//非表示
			m_panPowerChange.SetActive (false);
			m_panLevelChange.SetActive (false);
			m_txtExpChange.gameObject.SetActive (false);
		} else {
			//表示
			m_panPowerChange.SetActive (true);
			m_panLevelChange.SetActive (true);
			m_txtExpChange.gameObject.SetActive (true);
			//最高レベルと経験値を入手する
			int maxMissileLevel = 0;
			long maxMissileSurplusExp = 0;
			long thisMissileMaxExp = 0;
			// The rating selects the cap on total experience, returned in maxMissileSurplusExp.
			UIUtils.GetMissileMaxLevelAndExp ((int)missile.StaticData ["rating"], out maxMissileLevel,
				out maxMissileSurplusExp, out thisMissileMaxExp);

			//加えて強化をした場合
			long surpassLevel = missile.Exp + addedExp;
			//最高レベルを超えた場合はその経験値
			long afterSupplyExp = 0;
			if (surpassLevel > maxMissileSurplusExp) {
				afterSupplyExp = surpassLevel - maxMissileSurplusExp;
				//経験値最高
				surpassLevel = maxMissileSurplusExp;
			}
			int afterLevelUp = 0;
			long remainTargetExp = 0;
			long columnExp = 0;
			// Walks the table from its first row, spending each row's requirement while the total
			// covers it. afterLevelUp counts the rows fully paid, and the remainder and the first
			// unpaid row's requirement are kept for display. With rows 100, 200, 300 and a total
			// of 350, rows 1 and 2 are paid leaving 50, and row 3 stops the loop, giving level 2
			// and 50/300.
			for (int levelIndex = 0; levelIndex < DataMgr.Instance.MissileLevelExpData.Count; levelIndex++) {
				long missileLevelExp = (int)DataMgr.Instance.MissileLevelExpData [levelIndex] [ratingExpColumnName];
				if (surpassLevel >= missileLevelExp) {
					//レベルアップ条件を満たしているのでレベルアップ
					surpassLevel -= missileLevelExp;
					//レベルアップ
					afterLevelUp = levelIndex + 1;
					// If every row is paid, the loop ends here without a break, leaving the last
					// row's requirement and the leftover for display.
					remainTargetExp = surpassLevel;
					columnExp = missileLevelExp;
				} else {
					//レベルアップの条件を満たしていないので、残りの経験値を記録する
					remainTargetExp = surpassLevel;
					columnExp = missileLevelExp;
					break;
				}
			}
			//強化後の戦力値
			m_txtPowerChange.text = (((afterLevelUp - 1) * growthPower / 10) + basePower).ToString ();
			//強化後のレベル
			m_txtLevelChange.text = afterLevelUp.ToString();
			//強化後の経験値 / 次のレベルに必要な経験値
			m_txtExpChange.text = (remainTargetExp + afterSupplyExp) + "/" + columnExp;
		}
	}
}
