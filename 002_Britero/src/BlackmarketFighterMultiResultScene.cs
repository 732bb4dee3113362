/*
 * Shows the results of a multi-draw as a grid of fighter buttons. Buttons are created on demand
 * and kept in two index-aligned lists that are reused across entries; slots beyond the current
 * result count are hidden. Each result pairs an object id with a value: a negative value marks an
 * owned fighter, and otherwise the value is a material count. Tapping a slot opens the fighter
 * detail scene. The popup hides itself while another scene is on top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class BlackmarketFighterMultiResultScene : Scene
{
	public BlackmarketFighterMultiResultScene () 
	{
		CacheGroupName = "blackmarket";
	}
	
	private Button m_btnConfirm;
	private GameObject m_holderBtnFighter;
		
	/// <summary>
	/// Entry i of this list and of the object list below belong to the same slot.
	/// </summary>
	private List<FighterButton> m_fighterButtonList;
	private List<GameObject> m_fighterButtonObjectList;
	
	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_fighter_multi_result");
				
		m_btnConfirm = FindChildObject ("btn_confirm").GetComponent<Button> ();
		m_holderBtnFighter = FindChildObject ("holder_btn_fighter");
		
		AddButtonAction (m_btnConfirm, delegate() {
			SceneManager.Instance.PopScene ();
		});
		
		m_fighterButtonList = new List<FighterButton> ();
		m_fighterButtonObjectList = new List<GameObject> ();
		
		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
		
		JsonData draftResultList = (JsonData)data ["draftResultList"];
		int count = draftResultList.Count;
		// Buttons beyond the current count are hidden.
		for (int i= 0; i < count; i++) {
			FighterButton fighterButton = null;
			if (i < m_fighterButtonList.Count) {
				fighterButton = m_fighterButtonList [i];
				m_fighterButtonObjectList [i].SetActive (true);
			} else {
				GameObject instance = InstantiatePrefab (m_holderBtnFighter.transform.parent.gameObject, "UI/Fighter/pan_btn_fighter", true);
				int holderPosY = 0;
				int holderPosX = 0;
				int tempX = 0;
				// Indices 0–2 fill row 0. Indices 3–6 fill row 1, shifted left by 150. Indices 7
				// and up fill row 2, with steps of 300 across and 200 down. For example, i = 5
				// lands at row 1, column 2: x is the holder's x + 600 - 150, and y is the holder's
				// y - 200.
				if (i < 3) {
					holderPosY = 0;
					holderPosX = i;
				} else if (i > 6) {
					holderPosY = 2;
					holderPosX = i - 7;
				} else {
					holderPosY = 1;
					holderPosX = i - 3;
					tempX = -150;
				}
				instance.transform.localPosition = new Vector3 (m_holderBtnFighter.transform.localPosition.x + holderPosX * 300 + tempX, m_holderBtnFighter.transform.localPosition.y - holderPosY * 200, 0f);
				instance.transform.localScale = m_holderBtnFighter.transform.localScale;
				
				fighterButton = new FighterButton ();
				fighterButton.Create (instance);
				m_fighterButtonList.Add (fighterButton);
				m_fighterButtonObjectList.Add (instance);
			}
			
			string objId = (string)draftResultList [i] ["key"];
			int materialCount = (int)draftResultList [i] ["value"];
			Fighter fighter = null;
			// A negative value looks up an owned fighter; otherwise the material's dummy fighter
			// stands in for display.
			if (materialCount < 0) {
				fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (objId);
			} else {
				FighterMaterial fighterMaterial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetMaterialByObjId (objId);
				fighter = fighterMaterial.DummyFighter;
			}
			fighterButton.RefreshData (fighter);
			// The fighter is declared inside the loop, so each slot's tap opens its own fighter.
			fighterButton.SetButtonAction (delegate()
			{
				Dictionary<string, object> bundle = new Dictionary<string, object> ();
				bundle ["fighter"] = fighter;
				bundle ["op"] = GameOpType.Op_ShowDetail_Only;
				SceneManager.Instance.PushScene ("FighterInfo", null, bundle, true, true);
			});
			// RefreshData has shown the slot as a fighter; a material gets its look and count back.
			if(materialCount >= 0) {
				fighterButton.ShowAsMaterial();
				fighterButton.SetMaterialCount(materialCount,-1);
			}
		}
		// Hides the slots left over from a larger earlier result.
		for (int i = count; i < m_fighterButtonObjectList.Count; i++) {
			m_fighterButtonObjectList [i].SetActive (false);
		}
	}
	
	public override void Exit()
	{
		act.SetTrigger ("out");
	}
	
	public override void OnLostTop (bool isHide)
	{
		// The root is hidden while another scene is on top and shown again when this popup becomes
		// top.
		RootObject.SetActive (false);
	}
	
	public override void OnBecomeTop (bool needRefresh)
	{
		RootObject.SetActive (true);
	}
}
