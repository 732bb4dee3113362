using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// FighterAutoRefit's progress screen: refit previews one after another, up to "refitTime", until
/// one meets a chosen rule, then the player keeps it or gives it up; either way back to
/// FighterRefit. Rule X_Y (in "refitRule" order) is met when X rises and no stat but Y falls; with
/// "needPotential" the stats must also rise in all (potential is used).
/// </summary>
public class FighterAutoRefiting : Scene
{
	// Stat indices: 0 attack, 1 defence, 2 hp, 3 energy; one row a rule, in FighterAutoRefit's order.
	static readonly int[,] s_rules = {
		{ 0, 1 }, { 0, 2 }, { 0, 3 }, { 1, 0 }, { 1, 2 }, { 1, 3 },
		{ 2, 0 }, { 2, 1 }, { 2, 3 }, { 3, 0 }, { 3, 1 }, { 3, 2 } };

	Text m_txtProgress;
	Slider m_sliderProgress;
	Text m_txtResult;
	Button m_btnStop;
	Button m_btnConfirm;
	Button m_btnGiveup;

	Fighter m_fighter;
	int m_refitType;
	int m_refitCountType;
	int m_refitTime;
	bool[] m_refitRule;
	bool m_needPotential;
	int m_doneTime;
	bool m_isStopped;

	public FighterAutoRefiting()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_auto_refiting");

		m_txtProgress = FindChildObject("txt_progress").GetComponent<Text>();
		m_sliderProgress = FindChildObject("slider_progress").GetComponent<Slider>();
		m_txtResult = FindChildObject("txt_result").GetComponent<Text>();
		m_btnStop = FindChildObject("btn_stop").GetComponent<Button>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnGiveup = FindChildObject("btn_giveup").GetComponent<Button>();

		AddButtonAction(m_btnStop, () =>
		{
			m_isStopped = true;
		});
		AddButtonAction(m_btnConfirm, () =>
		{
			HttpClient.RefitFighterConfirm(m_fighter.Id, (JsonData data) =>
			{
				GameData.Instance.CurrentPlayerData.UpdateAll(data);
				BackToRefit();
			});
		});
		AddButtonAction(m_btnGiveup, BackToRefit);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		RootObject.transform.SetAsLastSibling();

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		m_fighter = (Fighter)data["fighter"];
		m_refitType = (int)data["refitType"];
		m_refitCountType = (int)data["refitCountType"];
		m_refitTime = (int)data["refitTime"];
		m_refitRule = (bool[])data["refitRule"];
		m_needPotential = (bool)data["needPotential"];

		m_doneTime = 0;
		m_isStopped = false;
		m_txtResult.text = string.Empty;
		m_btnStop.gameObject.SetActive(true);
		m_btnConfirm.gameObject.SetActive(false);
		m_btnGiveup.gameObject.SetActive(false);
		ShowProgress();

		RefitNext();
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	void ShowProgress()
	{
		m_txtProgress.text = string.Format(TextData.Instance["auto_refit_progress"], m_doneTime, m_refitTime);
		m_sliderProgress.value = (float)m_doneTime / m_refitTime;
	}

	/// <summary>
	/// One preview at a time; a refused one (metal or gold gone) ends the run like the last one.
	/// </summary>
	void RefitNext()
	{
		if (m_isStopped || m_doneTime >= m_refitTime)
		{
			Finish(false);
			return;
		}

		HttpClient.RefitFighterPreview(m_fighter.Id, m_refitType, m_refitCountType, (JsonData data) =>
		{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			m_doneTime++;
			ShowProgress();
			if (IsRuleMet())
			{
				Finish(true);
			}
			else
			{
				RefitNext();
			}
		}, (int errorCode) =>
		{
			Finish(false);
		});
	}

	bool IsRuleMet()
	{
		int[] diffs = {
			m_fighter.PreviewAttack - m_fighter.BasicAttack,
			m_fighter.PreviewDefence - m_fighter.BasicDefence,
			m_fighter.PreviewHp - m_fighter.BasicHp,
			m_fighter.PreviewEnergy - m_fighter.BasicEnergy };

		if (m_needPotential && diffs[0] + diffs[1] + diffs[2] + diffs[3] <= 0)
		{
			return false;
		}

		for (int i = 0; i < m_refitRule.Length; ++i)
		{
			if (!m_refitRule[i] || diffs[s_rules[i, 0]] <= 0)
			{
				continue;
			}
			bool isMet = true;
			for (int stat = 0; stat < diffs.Length; ++stat)
			{
				if (stat != s_rules[i, 1] && diffs[stat] < 0)
				{
					isMet = false;
				}
			}
			if (isMet)
			{
				return true;
			}
		}
		return false;
	}

	void Finish(bool isMet)
	{
		m_btnStop.gameObject.SetActive(false);
		m_btnConfirm.gameObject.SetActive(isMet);
		m_btnGiveup.gameObject.SetActive(true);
		m_txtResult.text = TextData.Instance[isMet ? "auto_refit_rule_met" : "auto_refit_rule_not_met"];
	}

	void BackToRefit()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		SceneManager.Instance.BackToScene("FighterRefit", null, data);
	}
}
