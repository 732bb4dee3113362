/*
 * Missile list cell. Create instantiates the prefab and caches its parts, and RefreshData fills
 * them from a Missile's static data and state. ChangeSelectState switches between a highlighted
 * look (frame shown, white underlays, black text) and the normal look. RefreshData sets only the
 * name color, so on a reused cell ChangeSelectState should follow it to set the other colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissileCellPan {
	/// <summary>
	/// Normal combat mode text color: RGB 76, 253, 242 on a 0–255 scale.
	/// </summary>
	static readonly Color defaultCombatModeTextColor = new Color (76/255.0f, 253/255.0f, 242/255.0f);

	private CanvasGroup m_canvasGroup;

	private GameObject m_imgEffect;
	private Button m_btnMissile;
	private Image m_imgBg;
	private Image m_imgMissileIcon;
	private Image m_imgBlackBig;
	private Image m_imgBlackSmall;
	private GameObject m_panEquipped;
	private Text m_txtMissileName;
	private Text m_txtValue;
	private Text m_txtCombatMode;

	//プロパティの参照
	public GameObject ObjectInstance {
		get;
		private set;
	}

	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		//スロットを作る
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/Missile/missile_cell");
		//透明
		m_canvasGroup = ObjectInstance.GetComponent<CanvasGroup> ();
		//枠
		m_imgEffect = Britero.Scene.FindChildObject (ObjectInstance, "img_effect");
		//ボタン
		m_btnMissile = Britero.Scene.FindChildObject (ObjectInstance, "btn_missile").GetComponent<Button>();
		//背景
		m_imgBg = Britero.Scene.FindChildObject (ObjectInstance, "img_bg").GetComponent<Image>();
		//ミサイル画像
		m_imgMissileIcon = Britero.Scene.FindChildObject (ObjectInstance, "img_missile_icon").GetComponent<Image>();
		//黒い下地（大）
		m_imgBlackBig = Britero.Scene.FindChildObject (ObjectInstance, "img_black_big").GetComponent<Image>();
		//黒い下地（小）
		m_imgBlackSmall = Britero.Scene.FindChildObject (ObjectInstance, "img_black_small").GetComponent<Image>();
		//装備中
		m_panEquipped = Britero.Scene.FindChildObject (ObjectInstance, "pan_equipped");
		//名前
		m_txtMissileName = Britero.Scene.FindChildObject (ObjectInstance, "txt_missile_name").GetComponent<Text>();
		//戦力値
		m_txtValue = Britero.Scene.FindChildObject (ObjectInstance, "txt_value").GetComponent<Text>();
		//攻撃種類
		m_txtCombatMode = Britero.Scene.FindChildObject (ObjectInstance, "txt_combat_mode").GetComponent<Text>();

		//制御プロパティを戻す
		return ObjectInstance;
	}

	//データの初期化
	public void RefreshData(Missile missile, UnityEngine.Events.UnityAction action = null) {
		//ボタン
		if (action != null) {
			Britero.Scene.AddButtonAction (m_btnMissile, action);
		}

		//staticデータ
		int rating = (int)missile.StaticData ["rating"];
		int type = (int)missile.StaticData ["type"];
		//名前の色テキスト
		m_txtMissileName.color = UIUtils.GetRatingColor (rating);
		m_txtMissileName.text = missile.GetName ();
		//戦闘に参加しているかどうか
		m_panEquipped.SetActive (missile.LineupSlotId != string.Empty);
		//種類
		string combatModeText = (type < 2 ? TextData.Instance ["single_attack"] : TextData.Instance ["multi_attack"]);
		m_txtCombatMode.text = combatModeText;
		//戦力値テキスト
		m_txtValue.text = missile.Power.ToString();
		//背景
		m_imgBg.sprite = UIUtils.GetMissileBgSprite (missile);
		// SetNativeSize resizes each image to match its new sprite.
		m_imgBg.SetNativeSize ();
		//ミサイルの写真
		m_imgMissileIcon.sprite = UIUtils.GetMissileIconSprite (missile);
		m_imgMissileIcon.SetNativeSize ();
	}

	//選択されているかどうか
	public void ChangeSelectState(bool isSelect, Missile missile) {
		m_imgEffect.SetActive (isSelect);
		m_imgBlackBig.color = (isSelect ? Color.white : Color.black);
		m_imgBlackSmall.color = (isSelect ? Color.white : Color.black);
		//レアリティ
		int rating = (int)missile.StaticData ["rating"];
		// Deselecting restores the rating color that RefreshData set.
		m_txtMissileName.color = (isSelect ? Color.black : UIUtils.GetRatingColor (rating));
		m_txtCombatMode.color = (isSelect ? Color.black : defaultCombatModeTextColor);
		m_txtValue.color = (isSelect ? Color.black : Color.white);
	}

	//制御プロパティを表示する
	public void SetActive(bool isActive) {
		ObjectInstance.SetActive (isActive);
	}

	//半透明にする
	public void SetAlpha(bool isAlpha) {
		// The alpha goes on the CanvasGroup, so it dims the whole cell at once.
		m_canvasGroup.alpha = (isAlpha ? 0.5f : 1.0f);
	}
}
