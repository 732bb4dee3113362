/*
 * Shows the change-password form with the user name AppCenter has saved already filled in. Once
 * the local checks pass, it sends the old and new passwords to UserCenter. On success it returns
 * to StartScene, not just the previous scene. On failure it shows the server's message and leaves
 * the form as typed.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using UnityEngine.UI;
using DraroMex;
using LitJson;

public class ModifyPwdScene : Scene {
	
	private InputField m_inputName;
	private InputField m_inputPwd;
	private InputField m_inputNewPwd;
	private InputField m_inputPwd2;

	public ModifyPwdScene()
	{
		CacheGroupName = "login";
	}

	public override GameObject Create()
	{
		CreateFromPrefab( Game.Instance.CanvasObject , "UI/Login/modifyPassword" );
		
		m_inputName = FindChildObject("input_name").GetComponent<InputField>();
		m_inputPwd = FindChildObject("input_pwd").GetComponent<InputField>();
		m_inputNewPwd = FindChildObject("input_new_pwd").GetComponent<InputField>();
		m_inputPwd2 = FindChildObject("input_pwd2").GetComponent<InputField>();

		AddButtonAction("btn_modify", OnModify, true);
		AddButtonAction("btn_back", delegate(){
			SceneManager.Instance.GoBack();
		}, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("StartBg", null, null);
		// Unlike the password fields, the name is filled from the saved login info, so a user who
		// logged in before does not have to retype it.
		m_inputName.text = AppCenter.Instance.GetSavedUserName();
		m_inputPwd.text = string.Empty;
		m_inputNewPwd.text = string.Empty;
		m_inputPwd2.text = string.Empty;
	}

	public override void Exit()
	{
		act.SetTrigger("out");
	}

	public override void DidIn()
	{

	}

	public override void DidOut()
	{
		// Exit only sets the out animation trigger, and the scene is hidden here in DidOut.
		Hide();
	}

	private void OnModify()
	{
		string userName = m_inputName.text;
		string password = m_inputPwd.text;
		string newPassword = m_inputNewPwd.text;
		string password2 = m_inputPwd2.text;

		// The checks run in order. If the name, old password or new password is empty, the input
		// error is shown. Only after that is the repeat compared, so an empty repeat with a filled
		// new password gives the mismatch message.
		if (userName == string.Empty || password == string.Empty || newPassword == string.Empty)
		{
			UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK", null);
		}
		else
		if (newPassword != password2)
		{
			UIUtils.ShowMessageBox(TextData.Instance["two_password_not_match"], "OK", null);
		}
		else
		{
			UIUtils.ShowWaiting();
			UserCenter.Instance.UserModifyPassword(userName, password, newPassword, password2, OnModifyPwdSuccess, OnModifyPwdFail);
		}
	}

	public void OnModifyPwdSuccess(JsonData data)
	{
		UIUtils.HideWaiting();
		UIUtils.ShowMessageBox(TextData.Instance["modify_password_success"], "OK", delegate(){
			SceneManager.Instance.BackToScene("StartScene", null, null);
		});
	}

	public void OnModifyPwdFail(int code, string message)
	{
		UIUtils.HideWaiting();
		UIUtils.ShowMessageBox(message, "OK", null);
	}
}
