/*
 * Shows the outcome of a black-market fighter draw as a popup scene. Create builds the popup from
 * a prefab, caches its child widgets and wires the confirm button to close the scene. Enter reads
 * "draftResultList" from the data dictionary. For one result it shows that result and waits for
 * the player. For several it shows the first, schedules each later result after the summed display
 * times of the ones before it, and finally replaces itself with the multi-result scene.
 * RefreshData fills the widgets for one result, and GetDelayTime picks how long a result stays on
 * screen from its rating.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BlackmarketFighterResultScene : Scene
{
	private Image 		m_imgBg;
	private Text 		m_txtSearchedResult;
	private Text 		m_txtFighterName;
	private GameObject 	m_panMaterial;
	private Text 		m_txtMaterialAmount;
	private GameObject 	m_txtItemInformation;
	private Image 		m_imgFighter;
	private Button 		m_btnConfirm;
	private Button 		m_btnCheck;
	private Button 		m_btnContinue;
	private GameObject 	m_panEff3starFighter;
	private GameObject 	m_panEff4starFighter;
	private GameObject 	m_panEff5starFighter;
	private GameObject 	m_panEff6starFighter;
	private List<Image> m_imgStarList;

	public BlackmarketFighterResultScene()
	{
		CacheGroupName = "blackmarket";
	}

	/// <summary>
	/// Indexed by rating - 2, so rating 2 selects the first entry and rating 6 the last; this
	/// lookup covers ratings 2 to 6 only.
	/// </summary>
	public static readonly string[] ImageBgList = 
	{
		"board_fighter_bg_2star", "board_fighter_bg_3star",
		"board_blackmarket_junior", "board_blackmarket_middle", "board_blackmarket_senior"
	};

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_fighter_result");
		m_imgBg 				= FindChildObject("img_bg").GetComponent<Image>();
		m_txtSearchedResult 	= FindChildObject("txt_searched_result").GetComponent<Text>();
		m_txtFighterName 		= FindChildObject("txt_fighter_name").GetComponent<Text>();
		m_panMaterial 			= FindChildObject("pan_material");
		m_txtMaterialAmount 	= FindChildObject("txt_material_amount").GetComponent<Text>();
		m_txtItemInformation 	= FindChildObject("txt_item_information");
		m_imgFighter 			= FindChildObject("img_fighter").GetComponent<Image>();
		m_btnConfirm 			= FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnCheck 				= FindChildObject("btn_check").GetComponent<Button>();
		m_btnContinue 			= FindChildObject("btn_continue").GetComponent<Button>();
		m_panEff3starFighter 	= FindChildObject("eff_3star_fighter");
		m_panEff4starFighter 	= FindChildObject("eff_4star_fighter");
		m_panEff5starFighter 	= FindChildObject("eff_5star_fighter");
		m_panEff6starFighter 	= FindChildObject("eff_6star_fighter");
		m_imgStarList = new List<Image> ();
		m_imgStarList.Add (FindChildObject("img_star1").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject("img_star2").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject("img_star3").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject("img_star4").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject("img_star5").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject("img_star6").GetComponent<Image> ());

		AddButtonAction (m_btnConfirm, delegate 
		{
			SceneManager.Instance.PopScene ();
		});

		// Both buttons are hidden at creation, and nothing in this class shows them again.
		m_btnCheck.gameObject.SetActive (false);
		m_btnContinue.gameObject.SetActive (false);

		return RootObject;
    }

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		// Each entry needs a string "key" (an object id) and an int "value", which RefreshData and
		// GetDelayTime both read.
		JsonData draftResultList = (JsonData)data ["draftResultList"];
		int count = draftResultList.Count;

		//only one draft
		if (count == 1) 
		{
			// With a single result the player closes the popup through the confirm button.
			m_btnConfirm.gameObject.SetActive (true);
			RefreshData (draftResultList [0]);
		} 
		//multi draft
		else 
		{
			// Any count other than one lands here and reads entry 0. The confirm button is hidden,
			// so the scene closes itself through the last delayed call below.
			m_btnConfirm.gameObject.SetActive (false);
			RefreshData (draftResultList [0]);

			// Delays accumulate. For ratings 5, 3 and 4, entry 1 shows at 1 s and entry 2 at 1.75
			// s (1 + 0.75). The switch to the multi-result scene happens at 2.5 s.
			float delayTime = 0;
			for (int i = 1; i < count; ++i) 
			{
				var prevItem = draftResultList [i - 1];
				delayTime += GetDelayTime ((string)prevItem ["key"], (int)prevItem ["value"]);
				GameUtils.DelayCall (delayTime, RefreshData, draftResultList [i]);
			}

			//fade out and into next scene
			var lastItem = draftResultList [count - 1];
			delayTime += GetDelayTime ((string)lastItem ["key"], (int)lastItem ["value"]);
			// The null argument is ignored. The same data dictionary is forwarded, so the
			// multi-result scene receives the whole draftResultList.
			GameUtils.DelayCall (delayTime, delegate (JsonData jsonData)
			{
				SceneManager.Instance.PopScene ();
				SceneManager.Instance.PushScene ("BlackmarketFighterMultiResultScene", null, data);
			}, null);
		}
	}

	public override void Exit ()
	{
		act.SetTrigger ("out");
	}

	/// <summary>
	/// The sign of value chooses the source. A negative value means key is an owned fighter, shown
	/// by name with no amount. Zero or more means key is a fighter material, shown by material name
	/// with "X" plus value, for example "X3".
	/// </summary>
	private void RefreshData (JsonData draftResult)
	{
		string key = (string)draftResult ["key"];
		int value = (int)draftResult ["value"];

		Fighter fighter = null;
		string name = null;
		if (value < 0) 
		{
			fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (key);
			name = fighter.GetName ();
			m_txtMaterialAmount.gameObject.SetActive (false);
		} 
		else 
		{
			FighterMaterial material = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetMaterialByObjId (key);
			fighter = material.DummyFighter;
			name = fighter.GetMaterialName ();

			m_txtMaterialAmount.gameObject.SetActive (true);
			m_txtMaterialAmount.text = "X" + value;
		}

		// This rating drives the background, name colour, effect panel, star count and sound.
		int rating = (int)fighter.StaticData ["rating"];

		m_imgBg.sprite 				= UIUtils.GetUISprite (ImageBgList [rating - 2]);
		m_txtSearchedResult.text 	= TextData.Instance ["searched_result"];
		m_txtFighterName.text 		= name;
		m_txtFighterName.color 		= UIUtils.GetRatingColor (rating);
		m_panMaterial.SetActive 	(value >= 0);
		m_txtItemInformation.SetActive (false);
		m_imgFighter.sprite 		= UIUtils.GetFighterIconSprite (fighter);
		m_panEff3starFighter.SetActive (false);
		m_panEff4starFighter.SetActive (false);
		m_panEff5starFighter.SetActive (false);
		m_panEff6starFighter.SetActive (false);

		// At most one effect panel ends up active; rating 2 shows none.
		m_panEff3starFighter.SetActive (rating == 3);
		m_panEff4starFighter.SetActive (rating == 4);
		m_panEff5starFighter.SetActive (rating == 5);
		m_panEff6starFighter.SetActive (rating == 6);

		// The first rating stars are enabled. For rating 4, stars 1 to 4 show and stars 5 and 6
		// are hidden.
		for (int i = 0; i < m_imgStarList.Count; i++) 
		{
			m_imgStarList [i].enabled = (i < rating);	
		}
		AudioManager.Instance.PlaySoundGetFighter (rating);
	}

	/// <summary>
	/// Uses the same negative/non-negative lookup as RefreshData. It returns 1 second for rating 5
	/// and 0.75 seconds for every other rating, including 6.
	/// </summary>
	private float GetDelayTime (string key, int count)
	{
		int rating = 0;
		if (count < 0) 
		{
			Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (key);
			rating = (int)fighter.StaticData ["rating"];
		} 
		else 
		{
			FighterMaterial material = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetMaterialByObjId (key);
			Fighter fighter = material.DummyFighter;
			rating = (int)fighter.StaticData ["rating"];
		}

		if (rating == 5) 
		{
			return 1;
		} 
		else 
		{
			return 0.75f;
		}
	}
}
