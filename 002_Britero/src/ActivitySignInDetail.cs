using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

/// <summary>
/// One day of the monthly sign-in (opened from its cell): the day's award, and the sign-in button
/// when it is today's, the first day not yet received and no sign-in made today. Signing in goes
/// back to the list, which refreshes.
/// </summary>
public class ActivitySignInDetail : Scene
{
	GameObject m_holderItem;
	Text m_txtVipDouble;
	Button m_btnSignIn;

	public ActivitySignInDetail()
	{
		CacheGroupName = "activity";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/activity/activity_everday_check_detail");
		m_holderItem = FindChildObject("holder_item");
		m_txtVipDouble = FindChildObject("txt_vip_double").GetComponent<Text>();
		m_btnSignIn = FindChildObject("btn_sign_in").GetComponent<Button>();

		AddButtonAction("btn_close", delegate {
			SceneManager.Instance.PopScene();
		});
		AddButtonAction(m_btnSignIn, delegate {
			HttpClient.SignIn(delegate(JsonData data) {
				GameData.Instance.CurrentPlayerData.UpdateAll(data);
				SceneManager.Instance.PopScene(true);
			}, delegate(int errorCode) {
				UIUtils.ShowMessageBox(TextData.Instance["receive_fail"]);
			});
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		ActSignInBonusData bonus = (ActSignInBonusData)data["bonus"];
		PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;

		RemoveAllChildren(m_holderItem);
		ActivityItem item = new ActivityItem();
		item.Create(this, m_holderItem);
		item.Refresh(bonus.bonusId, bonus.bonusNum, true);

		m_txtVipDouble.gameObject.SetActive(bonus.bonusVipLevel > 0);
		m_txtVipDouble.text = string.Format(TextData.Instance["sign_in_vip_double"], bonus.bonusVipLevel);
		m_btnSignIn.gameObject.SetActive(!pa.HasSignIn() && pa.signInBonusDataList.IndexOf(bonus) == pa.signCount);
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}
}
