/*
 * Wraps one instantiated fighter button on the lineup information screen. Create instantiates the
 * prefab and caches its named child widgets and its Animator. RefreshData then fills them from a
 * lineup slot and the player's fighter with that id, and it must run before SetSelected, which
 * looks the fighter up by the id RefreshData stored. SetSelected drives the Animator's Highlighted
 * and Normal triggers and switches the name colour between black and the rating colour, while
 * SetRedDotActive toggles the prompt effect that RefreshData always hides.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;

public class LineupInformationFighterButtonPan
{
		private Image m_imgFighter;
		private Image m_imgTop;
		private Text m_txtIndex;
		private Text m_txtLevel;
		private Text m_txtFighterNameShadow;
		private Text m_txtFighterName;

		private Scene m_scene;
		private Animator m_rootAnimator;

		private GameObject m_imgPromptEffect;

		private GameObject ObjectInstance { get; set; }

		private int m_index;
		private string m_fighterId;

		public LineupInformationFighterButtonPan ()
		{

		}

		public GameObject Create (Scene scene, GameObject holder)
		{
				m_scene = scene;
				// The prefab goes under the holder's parent, so the holder serves only as a
				// reference point for placement.
				ObjectInstance = scene.InstantiatePrefab ((holder.transform.parent as RectTransform).gameObject, "UI/Lineup/lineup_information_fighter_button");
				m_imgFighter = Scene.FindChildObject (ObjectInstance, "img_fighter").GetComponent<Image> ();
				m_imgTop = Scene.FindChildObject (ObjectInstance, "img_top").GetComponent<Image> ();
				m_txtIndex = Scene.FindChildObject (ObjectInstance, "txt_index").GetComponent<Text> ();
				m_txtLevel = Scene.FindChildObject (ObjectInstance, "txt_level").GetComponent<Text> ();
				m_txtFighterNameShadow = Scene.FindChildObject (ObjectInstance, "txt_fighter_name_shadow").GetComponent<Text> ();
				m_txtFighterName = Scene.FindChildObject (ObjectInstance, "txt_fighter_name").GetComponent<Text> ();

				m_imgPromptEffect = Scene.FindChildObject (ObjectInstance, "img_prompt_effect");

				m_rootAnimator = ObjectInstance.GetComponent<Animator> ();
				return ObjectInstance;
		}

		public void RefreshData (LineupSlot lineupSlot, bool isLevelUp = false, UnityEngine.Events.UnityAction OnSelectFighter = null)
		{
				m_fighterId = lineupSlot.FighterId;
				PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
				Fighter fighter = playerFighters.GetFighterByObjId (m_fighterId);
				m_imgFighter.sprite = UIUtils.GetFighterIconSprite (fighter);
				m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite ((int)fighter.StaticData ["rating"]);
				// SlotIndex is zero-based, so slot 0 shows "1".
				m_txtIndex.text = (lineupSlot.SlotIndex + 1).ToString ();
				// With isLevelUp set, the level shown is one below the stored level, so a fighter
				// at level 5 shows 4.
				m_txtLevel.text = (isLevelUp ? fighter.Level - 1 : fighter.Level).ToString ();
				m_txtFighterNameShadow.text = fighter.GetName ();
				m_txtFighterName.text = fighter.GetName ();
				m_txtFighterName.color = UIUtils.GetRatingColor ((int)fighter.StaticData ["rating"]);

				// With no callback the button is made non-interactable; otherwise the callback is
				// attached through Scene.AddButtonAction.
				if (OnSelectFighter == null)
						ObjectInstance.GetComponent<Button> ().interactable = false;
				else
						Scene.AddButtonAction (ObjectInstance.GetComponent<Button> (), OnSelectFighter, true);
				
				// The prompt effect is reset on every refresh, so callers that want it must call
				// SetRedDotActive afterwards.
				m_imgPromptEffect.SetActive (false);
		}

		public void SetActive (bool isActive)
		{
				ObjectInstance.SetActive (isActive);
		}

		public void SetSelected (bool isSelected)
		{
				PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
				// The fighter is looked up when the call is made and captured by the delayed
				// delegate.
				Fighter fighter = playerFighters.GetFighterByObjId (m_fighterId);
				// The trigger and colour changes are deferred by one frame through the scene.
				m_scene.CallNextFrame (delegate {
						if (isSelected) {
								// Resetting the opposite trigger stops a trigger still pending
								// from an earlier call from firing after this one.
								m_rootAnimator.ResetTrigger ("Normal");
								m_rootAnimator.SetTrigger ("Highlighted");
								m_txtFighterName.color = Color.black;
						} else {
								m_rootAnimator.ResetTrigger ("Highlighted");
								m_rootAnimator.SetTrigger ("Normal");
								// If no fighter matches the stored id, the name keeps its current
								// colour.
								if (fighter != null)
										m_txtFighterName.color = UIUtils.GetRatingColor ((int)fighter.StaticData ["rating"]);
								
						}
				});
		}

		public void SetRedDotActive (bool isActive)
		{
				m_imgPromptEffect.SetActive (isActive);
		}
}
