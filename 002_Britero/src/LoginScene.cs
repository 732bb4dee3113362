/*
 * Shows the login form, rejects it if either field is empty, and otherwise sends the name and
 * password to UserCenter with OnLoginSuccess and OnLoginFail as callbacks. Create must run before
 * Enter, because Enter writes to the input fields that Create looks up. On success the logged-in
 * user's name and ticket are saved through AppCenter, and a confirm box leads back to the previous
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

using Britero;
using UnityEngine.UI;
using DraroMex;
using LitJson;

public class LoginScene : Scene {

	private InputField m_inputName;
	private InputField m_inputPassword;

	public LoginScene()
	{
		// The register, change-password and server list scenes set this same cache group name.
		CacheGroupName = "login";
	}

	public override GameObject Create()
	{
		CreateFromPrefab( Game.Instance.CanvasObject , "UI/Login/loginPage" );
		
		m_inputName = FindChildObject("input_name").GetComponent<InputField>() ;
		m_inputPassword = FindChildObject("input_password").GetComponent<InputField>() ;

		AddButtonAction("btn_register", OnRegister, true);
		AddButtonAction("btn_modify_password", OnModifyPwd, true);
		AddButtonAction("btn_login", OnLogin, true);
		AddButtonAction("btn_back", delegate(){
			SceneManager.Instance.GoBack();
		}, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// Enter clears both fields on every visit, so earlier text never survives a return to this
		// scene, and it adds StartBg as the shared background.
		SceneManager.Instance.AddSharedScene("StartBg", null, null);
		m_inputName.text = string.Empty;
		m_inputPassword.text = string.Empty;
		
		((Text) m_inputName.placeholder).text = TextData.Instance["input_user_name_here"];
		((Text) m_inputPassword.placeholder).text = TextData.Instance["input_pwd_here"];
	}
	
	public override void Exit()
	{
		act.SetTrigger("out");
	}

	private void OnLogin()
	{
		string name = m_inputName.text;
		string password = m_inputPassword.text;

		// Only exact empty strings are rejected, so a name made of spaces is still sent.
		if (name == string.Empty || password == string.Empty)
		{
			OnLoginInputInvalid();
		}
		else
		{
			// The waiting indicator stays up until one of the two callbacks hides it.
			UIUtils.ShowWaiting();
			UserCenter.Instance.UserLogin(name, password, OnLoginSuccess, OnLoginFail);
		}
	}

	private void OnRegister()
	{
		SceneManager.Instance.ChangeToScene("RegisterScene", null, null);
	}

	private void OnModifyPwd()
	{
		SceneManager.Instance.ChangeToScene("ModifyPwdScene", null, null);
	}

	public void OnLoginInputInvalid()
	{
		UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK", null);
	}

	public void OnLoginSuccess(JsonData data)
	{
		UIUtils.HideWaiting();
		UCUser user = UserCenter.Instance.LoginedUser;
		// These values come from UserCenter's logged-in user, not from the data argument, which
		// this method never reads.
		AppCenter.Instance.SaveUserLoginInfo((string)user.Data["userName"], (string)user.Data["ticket"]);
		UIUtils.ShowMessageBox(TextData.Instance["login_success"], TextData.Instance["confirm"], delegate(){
			SceneManager.Instance.GoBack();
		});
	}

	public void OnLoginFail(int code, string message)
	{
		UIUtils.HideWaiting();
		UIUtils.ShowMessageBox(message, "OK", null);
	}

}
