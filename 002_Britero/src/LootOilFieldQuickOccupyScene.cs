/*
 * Popup for picking an oil field type to occupy quickly. Create builds it on the popup canvas and
 * wires cancel to pop the scene. Each Enter clears any earlier selection, reads currentFilter and
 * an OnQuickOccupy callback from the data, and shows three type buttons, reusing panes from
 * earlier visits. Clicking a pane selects it and deselects the previous one. Confirm pops the
 * scene and passes the chosen type to the callback, or shows a prompt if nothing is selected.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LootOilFieldQuickOccupyScene : Britero.Scene {

	private GameObject m_holderOilFieldButton;
	private Button m_btnCancel;
	private Button m_btnConfirm;
	private LootOilFieldButtonPan m_selectedLootOilFieldButtonPan;
	private int m_currentType;
	//子UI要素
	private List<LootOilFieldButtonPan> m_lootOilFieldButtonPanList;

	public LootOilFieldQuickOccupyScene() {
		//このシーンに所属する画像のグループ名
		CacheGroupName = "lootOilField";
	}

	//基本コントロール設定
	public override GameObject Create() {
		//ルートオブジェクトを作成する
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_quick_occupy");
		m_holderOilFieldButton = this.FindChildObject ("holder_oil_field_button");
		m_btnCancel = this.FindChildObject ("btn_cancel").GetComponent<Button>();
		m_btnConfirm = this.FindChildObject ("btn_confirm").GetComponent<Button>();

		//取り消しボタンを設置する
		Britero.Scene.AddButtonAction(m_btnCancel, delegate() {
			//過去のシーンに戻る
			Britero.SceneManager.Instance.PopScene(false);
		});

		//子UI要素
		m_lootOilFieldButtonPanList = new List<LootOilFieldButtonPan> ();
		// -1 marks that no type has been picked; the confirm handler checks for it.
		m_currentType = -1;
		return base.RootObject;
	}

	//シーンが来る時
	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter(option, data);

		// Panes survive between visits, so the old highlight and choice are cleared before the
		// buttons are refreshed.
		if (m_selectedLootOilFieldButtonPan != null) {
			m_selectedLootOilFieldButtonPan.SetSelected (false);
			m_selectedLootOilFieldButtonPan = null;
			m_currentType = -1;
		}
			
		//入力情報を設定する
		LootOilFieldHomePageScene.FilterType currentFilter = (LootOilFieldHomePageScene.FilterType)(int)data["currentFilter"];
		LootOilFieldHomePageScene.OnQuickOccupy callback = (LootOilFieldHomePageScene.OnQuickOccupy)data["callback"];

		int loopStart = 0;
		// The Advanced filter shifts the range of types from 0–2 to 1–3.
		if (currentFilter == LootOilFieldHomePageScene.FilterType.Advanced) {
			loopStart = 1;
		}
		//type 0 初級　1 中級　2 高級
		//タイプを指定する
		for (int typeIndex = loopStart; typeIndex < loopStart + 3; typeIndex++) {
			//子プロパティを作成する、またはプロパティから取得
			LootOilFieldButtonPan lootOilFieldButtonPan;
			// Panes are kept by slot, typeIndex - loopStart, so with the Advanced filter type 1
			// reuses slot 0.
			if (typeIndex - loopStart < m_lootOilFieldButtonPanList.Count) {
				lootOilFieldButtonPan = m_lootOilFieldButtonPanList [typeIndex - loopStart];
			} else {
				lootOilFieldButtonPan = new LootOilFieldButtonPan ();
				//セルを作成し相対位置を調整する
				GameObject panOilFieldButton = lootOilFieldButtonPan.Create(this, m_holderOilFieldButton.transform.parent.gameObject);
				// New panes sit in a row starting at the holder's position, one holder width
				// apart: slot 2 lands at holder x + 2 × width.
				panOilFieldButton.transform.localPosition = new Vector3 (
					m_holderOilFieldButton.transform.localPosition.x + ((typeIndex - loopStart) * ((RectTransform)m_holderOilFieldButton.transform).rect.width),
					m_holderOilFieldButton.transform.localPosition.y, 0);
				//プロパティを追加する
				m_lootOilFieldButtonPanList.Add (lootOilFieldButtonPan);
			}
			//セルのデータを更新する
			int index = typeIndex;
			lootOilFieldButtonPan.RefreshDataByType (typeIndex, delegate() {
				// Clicking the pane that is already selected changes nothing.
				if (m_selectedLootOilFieldButtonPan == lootOilFieldButtonPan) {
					return;
				}
				if (m_selectedLootOilFieldButtonPan != null) {
					m_selectedLootOilFieldButtonPan.SetSelected (false);
				}
				m_selectedLootOilFieldButtonPan = lootOilFieldButtonPan;
				m_selectedLootOilFieldButtonPan.SetSelected (true);
				m_currentType = index;
			});
		}

		//ボタン登録
		Britero.Scene.AddButtonAction(m_btnConfirm, delegate() {
			if (m_currentType == -1) {
				UIUtils.ShowPrompt (this, "please_select_oil_field_type");
			} else {
				//前のシーンに戻る
				Britero.SceneManager.Instance.PopScene(false);
				//選択されたものを告げる
				callback(m_currentType);
			}
		});
	}

	public override void Exit() {
		//退出アニメーションのトリガーを実行
		act.SetTrigger ("out");
	}
}
