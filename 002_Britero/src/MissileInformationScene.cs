using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// Popup scene showing one Missile. For the player's own missile it offers the upgrade, and, for
/// a lineup slot's second or third missile ("lineupSlot"/"slotIndex" in the Enter data), the
/// replacement; "no_button" (a missile shown as an award) offers nothing.
/// </summary>
public class MissileInformationScene : Scene
{
	private Button m_btnReplace;
	private Button m_btnUpgrade;

	private MissileInformationPan m_missileInformationPan;
	private Missile m_missile;

	public MissileInformationScene()
	{
		CacheGroupName = "missile";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Missile/missile_information");

		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.PopScene(false);
		});

		m_btnReplace = FindChildObject("btn_replace").GetComponent<Button>();
		m_btnUpgrade = FindChildObject("btn_upgrade").GetComponent<Button>();

		m_missileInformationPan = new MissileInformationPan();
		GameObject panObject = m_missileInformationPan.Create(this);
		GameObject holder = FindChildObject("holder_missile_information");
		panObject.transform.position = holder.transform.position;
		panObject.transform.localScale = holder.transform.localScale;

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		m_missile = (Missile)data["missile"];
		m_missileInformationPan.RefreshData(m_missile);

		bool isMyMissile = GameData.Instance.IsUseMyPlayerData() && !data.ContainsKey("no_button");

		m_btnUpgrade.gameObject.SetActive(isMyMissile);
		Scene.AddButtonAction(m_btnUpgrade, delegate {
			SceneManager.Instance.PopScene(false);
			Dictionary<string, object> data1 = new Dictionary<string, object>();
			data1["missile"] = m_missile;
			data1["isReinit"] = true;
			SceneManager.Instance.ChangeToScene("MissileUpgradeScene", null, data1);
		});

		// The first missile is the fighter's innate one and stays with it.
		bool canReplace = isMyMissile && data.ContainsKey("lineupSlot") && data.ContainsKey("slotIndex") && (int)data["slotIndex"] > 0;
		m_btnReplace.gameObject.SetActive(canReplace);
		if (canReplace) {
			Scene.AddButtonAction(m_btnReplace, delegate {
				SceneManager.Instance.PopScene(false);
				Dictionary<string, object> data1 = new Dictionary<string, object>();
				data1["lineupSlot"] = data["lineupSlot"];
				data1["slotIndex"] = data["slotIndex"];
				SceneManager.Instance.ChangeToScene("LineupMissileSelectScene", null, data1);
			});
		}
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
