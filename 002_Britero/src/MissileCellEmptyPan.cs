/*
 * Empty missile slot cell. Create instantiates the prefab and caches its button, label and red
 * prompt mark. RefreshData binds the click only when an action is given and own player data is in
 * use; otherwise it strips all listeners. The label falls back to add_missile.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissileCellEmptyPan {
	
	private Button m_btnMissile;
	private Text m_txtAddMissile;
	private GameObject m_imgPromptEffect;
	
	//プロパティの参照
	public GameObject ObjectInstance {
		get;
		private set;
	}
	
	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		//スロットを作る
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/Missile/missile_cell_empty");
		m_btnMissile = Britero.Scene.FindChildObject (ObjectInstance, "btn_missile").GetComponent<Button>();
		m_txtAddMissile = Britero.Scene.FindChildObject (ObjectInstance, "txt_add_missile").GetComponent<Text>();
		m_imgPromptEffect = Britero.Scene.FindChildObject (ObjectInstance, "img_prompt_effect");
		//制御プロパティを戻す
		return ObjectInstance;
	}
	
	//データの初期化
	public void RefreshData(bool isActive, string text = null, UnityEngine.Events.UnityAction action = null) {
		//ボタン
		if (action != null && GameData.Instance.IsUseMyPlayerData ()) {
			Britero.Scene.AddButtonAction (m_btnMissile, action);
		} else {
			m_btnMissile.onClick.RemoveAllListeners ();
		}
		//テキスト
		if (text != null) {
			m_txtAddMissile.text = text;
		} else {
			m_txtAddMissile.text = TextData.Instance ["add_missile"];
		}
		//追加テキストの表示
		m_txtAddMissile.gameObject.SetActive (isActive);
		//赤いクリックマーク
		m_imgPromptEffect.SetActive (false);
	}

	public void SetActive(bool isActive) {
		ObjectInstance.SetActive (isActive);
	}

	public void SetRedDotActive(bool isActive) {
		m_imgPromptEffect.SetActive (isActive);
	}
}
