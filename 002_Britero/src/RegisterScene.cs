/*
 * Shows the registration form and checks the name, password and repeat locally. If the checks
 * pass, it submits them together with the email to UserCenter. On success it reads the logged-in
 * user from UserCenter and saves its name and ticket as LoginScene does. After the message box is
 * closed it returns to StartScene.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using UnityEngine.UI;
using DraroMex;
using LitJson;

public class RegisterScene : Scene {

	private InputField m_inputName;
	private InputField m_inputPwd;
	private InputField m_inputPwd2;
	private InputField m_inputMail;

	public RegisterScene()
	{
		CacheGroupName = "login";
	}

	public override GameObject Create()
	{
		CreateFromPrefab( Game.Instance.CanvasObject , "UI/Login/registerPage" );

		m_inputName = FindChildObject("input_name").GetComponent<InputField>();
		m_inputPwd = FindChildObject("input_pwd").GetComponent<InputField>();
		m_inputPwd2 = FindChildObject("input_pwd2").GetComponent<InputField>();
		m_inputMail = FindChildObject("input_mail").GetComponent<InputField>();

		AddButtonAction("btn_confirm", OnConfirm, true);
		AddButtonAction("btn_back", delegate(){
			SceneManager.Instance.GoBack();
		}, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("StartBg", null, null);
		// All four fields are cleared on every Enter, including the email.
		m_inputName.text = string.Empty;
		m_inputPwd.text = string.Empty;
		m_inputPwd2.text = string.Empty;
		m_inputMail.text = string.Empty;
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
        Hide();
    }

	private void OnConfirm()
	{
		string userName = m_inputName.text;
		string password = m_inputPwd.text;
		string password2 = m_inputPwd2.text;
        string email = m_inputMail.text;
		// The email is never checked here, so an empty email is sent as it is. The name and
		// password must be non-empty, and the two passwords must match exactly.
		if (userName == string.Empty || password == string.Empty)
		{
			UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK", null);
		}
		else
		if (password != password2)
		{
			UIUtils.ShowMessageBox(TextData.Instance["two_password_not_match"], "OK", null);
		}
		else
		{
			UIUtils.ShowWaiting();
			UserCenter.Instance.UserRegister(userName, password, password2, email, OnRegisterSuccess, OnRegisterFail);
		}
	}
	
	public void OnRegisterSuccess(JsonData data)
	{
		UIUtils.HideWaiting();
		UCUser user = UserCenter.Instance.LoginedUser;
		// The name and ticket are taken from UserCenter's logged-in user, as in LoginScene, and
		// saved so that ModifyPwdScene can later fill in the saved name.
		AppCenter.Instance.SaveUserLoginInfo((string)user.Data["userName"], (string)user.Data["ticket"]);
		UIUtils.ShowMessageBox(TextData.Instance["register_success"], "OK", delegate(){
            SceneManager.Instance.BackToScene("StartScene", null, null);
		});
	}
	
	public void OnRegisterFail(int code, string message)
	{
		UIUtils.HideWaiting();
		// The form keeps what was typed, so the user can correct it and confirm again.
		UIUtils.ShowMessageBox(message, "OK", null);
	}
}
