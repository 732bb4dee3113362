/*
 * Builds the start page, choosing the channel or plain prefab by SDKTools.UseChannelLogin, with
 * buttons to switch account or server and an enter button. Entry waits for both the player's click
 * and the end of the enter button's animation, tracked by two flags that Enter and the failure
 * handler reset. OnEnter then enters with the logged-in user, else logs in with the saved ticket,
 * else asks the player to log in first. A failed game entry resets the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroMex;
using Britero;
using LitJson;

///<summary>
/// 欢迎界面
///</summary>
public class StartScene : Scene
{
	private Image m_img_game_name;
	private Text m_txtUserName;
	private Text m_txtServerName;
	
	private bool m_isEnterBtnClicked;
	private bool m_isEnterAnimEnd;
	private UIEventController m_enterAnimController;
	private Animator m_btnEnterAnimator;
	
	public StartScene ()
	{
		CacheGroupName = "login";
	}
	
	public override GameObject Create ()
	{
		if (SDKTools.UseChannelLogin ()) {
			CreateFromPrefab (Game.Instance.CanvasObject, "UI/Login/startPageChannel");
		} else {
			CreateFromPrefab (Game.Instance.CanvasObject, "UI/Login/startPage");
		}
				
		m_img_game_name = FindChildObject ("img_game_name").GetComponent<Image>();
		string name = SDKTools.GetGameNameImage();
		m_img_game_name.sprite = Britero.Core.Utils.AssetBundleLoad<Sprite>(name);
		
		// 切换账号
		AddButtonAction ("btn_login", delegate() {
			SceneManager.Instance.ChangeToScene ("LoginScene");
		}, true);
		
		// 切换服务器
		AddButtonAction ("btn_server", delegate() {
			SceneManager.Instance.ChangeToScene ("ServerList");
		}, true);

		Button btnEnter = FindChildObject ("btn_enter").GetComponent<Button> ();
		m_btnEnterAnimator = btnEnter.gameObject.GetComponent<Animator> ();
		m_enterAnimController = btnEnter.gameObject.GetComponent<UIEventController> ();
		// Whichever of click and animation end comes second calls OnEnter. If the click came
		// first, the animation end consumes that flag and enters. Otherwise it records the end and
		// triggers the anim_end state.
		m_enterAnimController.AnimEndEvent += delegate {
			if (m_isEnterBtnClicked) {
				m_isEnterBtnClicked = false;
				OnEnter ();
			} else {
				m_isEnterAnimEnd = true;
				m_btnEnterAnimator.SetTrigger ("anim_end");
			}
		};
		// A click after the animation ended enters at once, while an earlier click is remembered
		// for AnimEndEvent. The sound plays on every click, including repeated ones.
		Scene.AddButtonAction (btnEnter, delegate {
			if (m_isEnterAnimEnd) {
				m_isEnterAnimEnd = false;
				OnEnter ();
			} else {
				m_isEnterBtnClicked = true;
			}
			AudioManager.Instance.PlaySoundEffect ("ui/login");
		}, false);
		
		m_txtUserName = FindChildObject ("txt_user_name").GetComponent<Text> ();
		m_txtServerName = FindChildObject ("txt_server_name").GetComponent<Text> ();

		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
		
		// 共享场景
		SceneManager.Instance.AddSharedScene ("StartBg");
		
		// Cleared on every entry so that a click or animation end from an earlier visit cannot
		// trigger entry.
		m_isEnterBtnClicked = false;
		m_isEnterAnimEnd = false;
		
		UpdateUserName ();
		UpdateServerName ();
	}
	
	public override void Exit ()
	{
		act.SetTrigger ("out");
	}
	
	public override void DidIn ()
	{
	}
	
	public override void DidOut ()
	{
		Hide ();
	}
	
	private void UpdateUserName ()
	{
		string userName = AppCenter.Instance.GetSavedUserName ();
		if (userName == string.Empty) {
			m_txtUserName.text = TextData.Instance ["click_here_login"];
		} else {
			m_txtUserName.text = userName;
		}
	}
	
	private void UpdateServerName ()
	{
		JsonData currentServerData = AppCenter.Instance.CurrentServer;
		if (currentServerData != null) {
			m_txtServerName.text = string.Format (TextData.Instance ["server_name_fmt"], currentServerData ["subServerId"], currentServerData ["name"]);
		} else {
			m_txtServerName.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Returning both flags and the animator to their start states lets the player press enter
	/// again after a failed entry.
	/// </summary>
	private void EnterGameFailHandler (int errorCode)
	{
		m_isEnterBtnClicked = false;
		m_isEnterAnimEnd = false;
		m_btnEnterAnimator.SetTrigger ("anim_end");
		m_btnEnterAnimator.SetTrigger ("Normal");
	}
	
	private void OnEnter ()
	{
		UCUser user = UserCenter.Instance.LoginedUser;
		if (user != null) {
			// With channel login, the user's name and ticket are saved before entering, the same
			// as after a ticket login.
			if (SDKTools.UseChannelLogin ()) {
				AppCenter.Instance.SaveUserLoginInfo ((string)user.Data ["userName"], (string)user.Data ["ticket"]);
			}
			Game.Instance.OnEnterGame (user, EnterGameFailHandler);
		} else if (AppCenter.Instance.GetSavedUserTicket () != string.Empty) {
			UIUtils.ShowWaiting ();
			// Ticket login is asynchronous; the waiting indicator stays up until one of the two
			// callbacks hides it.
			UserCenter.Instance.UserTicketLogin (AppCenter.Instance.GetSavedUserTicket (), delegate (JsonData data) {
				UIUtils.HideWaiting ();
				
				UCUser savedUser = UserCenter.Instance.LoginedUser;
				AppCenter.Instance.SaveUserLoginInfo ((string)savedUser.Data ["userName"], (string)savedUser.Data ["ticket"]);
				Game.Instance.OnEnterGame (savedUser, EnterGameFailHandler);
			}, delegate(int code, string msg){
				UIUtils.HideWaiting ();
				UIUtils.ShowMessageBox (TextData.Instance["pls_login_first"], "OK", null);
			});
		} else {
			UIUtils.ShowMessageBox (TextData.Instance["pls_login_first"], "OK", null);
		}
	}
}
