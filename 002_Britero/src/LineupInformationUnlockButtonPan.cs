/*
 * Wraps one unlock button that stands in for an empty fighter slot. When an empty lineup slot
 * exists, the button prompts the player to choose a fighter and runs the given callback. Otherwise
 * it shows the level needed for the next fighter, and tapping does nothing. SetRedDotActive shows
 * the prompt effect only while an empty lineup slot exists.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class LineupInformationUnlockButtonPan
{
		private Text m_txtUnlockLevel;

		private GameObject m_imgPromptEffect;

		private GameObject ObjectInstance { get; set; }

		public LineupInformationUnlockButtonPan ()
		{

		}

		public GameObject Create (Scene scene, GameObject holder)
		{
				// Created under the holder's parent, matching where the fighter buttons go.
				ObjectInstance = scene.InstantiatePrefab ((holder.transform.parent as RectTransform).gameObject, "UI/Lineup/lineup_information_unlock_button");
				m_txtUnlockLevel = Scene.FindChildObject (ObjectInstance, "txt_unlock_level").GetComponent<Text> ();
				
				m_imgPromptEffect = Scene.FindChildObject (ObjectInstance, "img_prompt_effect");
				return ObjectInstance;
		}

		public void RefreshData (bool isFront, UnityEngine.Events.UnityAction OnChooseFighter)
		{
				PlayerData playerData = GameData.Instance.CurrentPlayerData;
				PlayerInfo playerInfo = playerData.mPlayerInfo;
				int currentLevel = playerInfo.level;
				// The player's level maps to an entry of PlayerLevelFighters; the entry after it
				// supplies the level and fighter count shown as the next unlock.
				int currentIndex = DataMgr.Instance.GetPlayerLevelFighterIndex (currentLevel);
				if (UIUtils.CheckEmptyLineupSlot ()) {
						// isFront picks between the front and back wording keys.
						m_txtUnlockLevel.text = TextData.Instance [isFront ? "choose_fighter_to_lineup_slot_front" : "choose_fighter_to_lineup_slot_back"];
						Scene.AddButtonAction (ObjectInstance.GetComponent<Button> (), OnChooseFighter, true);

				} else {
						JsonData data = DataMgr.Instance.PlayerLevelFighters [currentIndex + 1];
						m_txtUnlockLevel.text = string.Format (TextData.Instance ["level_to_unlock_next_fighter"], (int)data ["level"], (int)data ["fighters"]);
						// In this state the button is given an action that does nothing.
						Scene.AddButtonAction (ObjectInstance.GetComponent<Button> (), delegate() {
						}, true);
				}

				// Hidden on every refresh; callers turn it on afterwards through SetRedDotActive.
				m_imgPromptEffect.SetActive (false);
		}

		public void SetActive (bool isActive)
		{
				ObjectInstance.SetActive (isActive);
		}

		public void SetRedDotActive (bool isActive)
		{
				m_imgPromptEffect.SetActive (isActive && UIUtils.CheckEmptyLineupSlot ());
		}
}
