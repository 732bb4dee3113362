/*
 * Shows one research entry as a button, either spaced along a parent by index or placed over a
 * holder object, with child widgets cached by init. RefreshData shows either a locked view, or the
 * level and experience progress. That progress includes a preview from GetUpdatedLevel of the
 * level the research would reach if the selected fighters and materials were spent on it.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ResearchButtonPan
{
	private Text m_txtAttribute;
	private Image m_imgResearchMode;
	private Text m_txtLevel;
	private Slider m_sliderExp;
	private Text m_txtExp;
	private Text m_txtTeamAttributeAddition;
	private Text m_txtTeamAttributeAdditionValue;
	private GameObject m_panInformation;
	private GameObject m_panLock;
	private Text m_txtLevelUnlock;

	private CanvasGroup m_canvasGroup;
	private Button m_button;
	
    public GameObject ObjectInstance;

    public void Create(Britero.Scene scene, GameObject parent, int index)
	{
		// The parent width is split into eighths, and x = (2·index − 3)·w. Indexes 0 to 3 give
		// −3w, −w, w and 3w, which is four buttons centred two eighths apart.
		float buttonWidth = ((RectTransform) parent.transform).rect.width / 8;
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Research/research_mode_button");
		ObjectInstance.transform.localPosition = new Vector2((index * 2 - 3) * buttonWidth, 0);
		init(ObjectInstance);
	}

	public void Create(Britero.Scene scene, GameObject holder)
	{
		// Parents to the holder's parent and copies its anchors, position, rotation and scale, so
		// the button takes the holder's place.
		ObjectInstance = scene.InstantiatePrefab(holder.transform.parent.gameObject, "UI/Research/research_mode_button", true);
		
		RectTransform rt_transform = ObjectInstance.transform as RectTransform;		
		rt_transform.anchorMin = ((RectTransform) holder.transform).anchorMin;
		rt_transform.anchorMax = ((RectTransform) holder.transform).anchorMax;
		ObjectInstance.transform.localPosition = new Vector3(holder.transform.localPosition.x, holder.transform.localPosition.y, holder.transform.localPosition.z);
		ObjectInstance.transform.localRotation = new Quaternion(holder.transform.localRotation.x, holder.transform.localRotation.y, holder.transform.localRotation.z,holder.transform.localRotation.w);
		ObjectInstance.transform.localScale = new Vector3(holder.transform.localScale.x, holder.transform.localScale.y, holder.transform.localScale.z);
		init(ObjectInstance);
	}

	public void RefreshData(
		int index, 
		List<Fighter> selectedFighterList = null,
		Dictionary<FighterMaterial, int> selectedMaterialMap = null,
		UnityEngine.Events.UnityAction action = null)
	{
		Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[index];
		int level_unlock = (int) research.StaticData["level"];
		m_imgResearchMode.sprite = UIUtils.GetUISprite("board_research_" + (int) research.StaticData["type"]);
		
		// Locked when the research's unlock level is above the player's level. The lock panel is
		// shown at half opacity and no click action is attached.
		if (level_unlock > GameData.Instance.CurrentPlayerData.mPlayerInfo.level)
		{
			m_panInformation.SetActive(false);
			m_panLock.SetActive(true);
			
			m_canvasGroup.alpha = 0.5f;
			
			m_txtAttribute.text = research.GetName();
			m_txtLevelUnlock.text = string.Format(TextData.Instance["reach_level_to_unlock"], level_unlock);
		}
		else
		{
			m_panInformation.SetActive(true);
			m_panLock.SetActive(false);
			m_canvasGroup.alpha = 1;
				
			// The click action is attached only in the unlocked branch, and only when one is
			// given.
			if (action != null)
				Britero.Scene.AddButtonAction(m_button, action, true);

			JsonData researchLevelExpData = DataMgr.Instance.ResearchLevelExpData;
			// Element 0 is the total experience and element 1 the level, which is cast back from
			// long.
			long[] info = GetUpdatedLevel(index, selectedFighterList, selectedMaterialMap);
			long exp = info[0];
			int level = (int) info[1];
			long levelExp = (long) researchLevelExpData[level]["exp"];
			// level + 1 is read only when the level is not the last row of the experience table.
			long levelNextExp = level + 1 < researchLevelExpData.Count ? (long) researchLevelExpData[level + 1]["exp"] : levelExp;
			
			// Progress within the current level. With levelExp 100, next 250 and exp 160, the text
			// shows 60/150 and the slider 0.4. On the last row nextExp is 0, so the slider is
			// full.
			long tmpExp = exp - levelExp;
			long nextExp = levelNextExp - levelExp;

			m_txtLevel.text = level.ToString();
			m_sliderExp.value = nextExp > 0 ? tmpExp / (float) nextExp : 1f;
			m_txtExp.text = tmpExp + "/" + nextExp;

			m_txtAttribute.text = research.GetName();
			m_txtTeamAttributeAddition.text = research.GetDescription();
			// Displays the sum of the four buff values, each multiplied by the previewed level.
			m_txtTeamAttributeAdditionValue.text =
			(
				level * (int) research.StaticData["buff_hp"] +
				level * (int) research.StaticData["buff_attack"] +
				level * (int) research.StaticData["buff_defence"] +
				level * (int) research.StaticData["buff_energy"]
			).ToString();
		}
	}

	//选中的升级材料用来计算刷新显示
	public long[] GetUpdatedLevel(
		int index,
		List<Fighter> selectedFighterList = null,
		Dictionary<FighterMaterial, int> selectedMaterialMap = null)
	{
		// Each fighter adds material_mul × material_research_center_xp_add for its rating, and
		// each material adds its count × that xp value, without the multiplier. Both are read from
		// FighterRatingData using the rating as a string key.
		Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[index];
		JsonData fighterRatingData = DataMgr.Instance.FighterRatingData;
		int exp_material = 0;
		if (selectedFighterList != null)
		{
			for (int i = 0; i < selectedFighterList.Count; i++)
			{
				Fighter fighter = selectedFighterList[i];
				int rating = (int) fighter.StaticData["rating"];
				JsonData fighterRatingInfo = fighterRatingData[rating.ToString()];
				int research_center_xp_add = (int) fighterRatingInfo["material_research_center_xp_add"];
				int material_mul = (int) fighterRatingInfo["material_mul"];
				exp_material += (material_mul * research_center_xp_add);
			}
		}

		if (selectedMaterialMap != null)
		{
			foreach (KeyValuePair<FighterMaterial, int> item in selectedMaterialMap)
			{
				FighterMaterial mFighterMaterial = item.Key;
				int num = item.Value;
				int rating = (int) mFighterMaterial.DummyFighter.StaticData["rating"];
				JsonData fighterRatingInfo = fighterRatingData[rating.ToString()];
				int research_center_xp_add = (int) fighterRatingInfo["material_research_center_xp_add"];
				exp_material += (num * research_center_xp_add);
			}
		}

		JsonData researchLevelExpData = DataMgr.Instance.ResearchLevelExpData;

		long exp = research.Exp;
		int level = research.Level;

		// With no added material, the stored level is returned unchanged.
		if (exp_material != 0)
		{
			exp += exp_material;

			// The level becomes the last table row whose threshold the total reaches. With
			// thresholds 0, 100 and 300 and a total of 150, the level is 1.
			for (int i = 0; i < researchLevelExpData.Count; i++)
			{
				long levelExp = (long) researchLevelExpData[i]["exp"];
				if (exp < levelExp)
					break;
				level = i;
			}
		}

		return new long[] { exp, level };
	}
	
	/// <summary>
	/// Called from both Create overloads. The lookups depend on the child names in the
	/// research_mode_button prefab, and RefreshData needs these fields set first.
	/// </summary>
	private void init(GameObject prefab)
	{
		m_txtAttribute = Britero.Scene.FindChildObject(prefab, "txt_attribute").GetComponent<Text>();
		m_imgResearchMode = Britero.Scene.FindChildObject(prefab, "img_research_mode").GetComponent<Image>();
		m_txtLevel = Britero.Scene.FindChildObject(prefab, "txt_level").GetComponent<Text>();
		m_sliderExp = Britero.Scene.FindChildObject(prefab, "slider_exp").GetComponent<Slider>();
		m_txtExp = Britero.Scene.FindChildObject(prefab, "txt_exp").GetComponent<Text>();
		m_txtTeamAttributeAddition = Britero.Scene.FindChildObject(prefab, "txt_team_attribute_addition").GetComponent<Text>();
		m_txtTeamAttributeAdditionValue = Britero.Scene.FindChildObject(prefab, "txt_team_attribute_addition_value").GetComponent<Text>();
		m_panInformation = Britero.Scene.FindChildObject(prefab, "pan_information");
		m_panLock = Britero.Scene.FindChildObject(prefab, "pan_lock");
		m_txtLevelUnlock = Britero.Scene.FindChildObject(prefab, "txt_level_unlock").GetComponent<Text>();
		
		// The CanvasGroup on the root is what RefreshData dims for the locked state.
		m_canvasGroup = prefab.GetComponent<CanvasGroup>();
		
		m_button = prefab.GetComponent<Button>();
	}
}
