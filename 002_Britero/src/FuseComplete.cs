/*
 * Shows the result of a fuse. Create builds the fighter button and finds the text fields once, and
 * each Enter fills them from the Fighter passed in, so one instance can show a different fighter
 * each time. The confirm button only pops the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

/// <summary>
/// FighterFuse's pop-up after a fuse: the fighter ("fighter") with the level, experience and stats
/// it has now.
/// </summary>
public class FuseComplete : Scene
{
	/// <summary>
	/// These widgets are found once in Create and refilled on every Enter.
	/// </summary>
	FighterButton m_fighterButtonObj;
	Text m_txtLevel;
	Text m_txtExp;
	Text m_txtHp;
	Text m_txtEnergy;
	Text m_txtAttack;
	Text m_txtDefence;

	public FuseComplete()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fuse_complete");

		m_fighterButtonObj = new FighterButton();
		m_fighterButtonObj.Create(InstantiatePrefab(FindChildObject("pan_fighter"), "UI/Fighter/pan_btn_fighter"));
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
		m_txtExp = FindChildObject("txt_exp").GetComponent<Text>();
		m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
		m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
		m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
		m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();

		AddButtonAction("btn_confirm", () =>
		{
			SceneManager.Instance.PopScene();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// The data must hold a Fighter under "fighter". A missing key, or null data, throws before
		// anything is shown.
		Fighter fighter = (Fighter)data["fighter"];
		m_fighterButtonObj.RefreshData(fighter);
		m_txtLevel.text = TextData.Instance["level_sign"] + fighter.Level;
		// This shows the experience gained within the current level over what the next level
		// needs, for example "120 / 300".
		m_txtExp.text = fighter.ExpInCurrentLevel + " / " + fighter.GetNextLevelNeedExp();
		m_txtHp.text = "" + fighter.Hp;
		m_txtEnergy.text = "" + fighter.Energy;
		m_txtAttack.text = "" + fighter.Attack;
		m_txtDefence.text = "" + fighter.Defence;
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
