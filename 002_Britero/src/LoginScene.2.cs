using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DraroMex;
using HttpUtils = DraroMex.HttpUtils;
using melnoTia;
using Britero;
using Britero.Core;
using LitJson;

///<summary>
/// 站点出场景
///</summary>
public class SplashScene : Scene
{
	private Image m_img_game_name;
	private GameObject m_imgDownloadBg;
	private Text m_txtProgress;
	private Slider m_sliderProgress;
	
	private GameObject m_panOtherLogin;
	
	public SplashScene ()
	{
		CacheGroupName = "login";
	}
	
	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Login/splash");

		m_img_game_name = FindChildObject (RootObject, "img_game_name").GetComponent<Image>();
		string name = SDKTools.GetGameNameImage();
		m_img_game_name.sprite = Britero.Core.Utils.AssetBundleLoad<Sprite>(name);
		if(SDKTools.Channel == "10000005_ADBAIDU")
		{
			RootObject.GetComponent<Image>().enabled = false;
			m_img_game_name.gameObject.SetActive(false);
			GameObject imgChannel = FindChildObject (RootObject, "img_channel");
			imgChannel.SetActive(true);
		}

		// download
		m_imgDownloadBg = FindChildObject ("img_download_bg");
		m_txtProgress = FindChildObject ("txt_progress").GetComponent<Text> ();
		m_sliderProgress = FindChildObject ("slider_progress").GetComponent<Slider> ();
		m_imgDownloadBg.SetActive (false);
		m_sliderProgress.gameObject.SetActive (false);
		
		// other login
		m_panOtherLogin = FindChildObject ("pan_other_login");
		if (SDKHelper.DontAutoLoginAfterInit ()) {
			m_panOtherLogin.SetActive (true);
			// These handlers do nothing until the SDK reports init success. OnSDKInitSuccess then
			// binds the real login actions to the same buttons.
			AddButtonAction ("btn_login", delegate() {
				// 此事件的逻辑会在OnSDKInitSuccess中进行处理
			}, true);
			AddButtonAction ("btn_other_login", delegate() {
				// 此事件的逻辑会在OnSDKInitSuccess中进行处理
			}, true);
		}
		
		return RootObject;
	}
	
	private void CheckResourceUpdate()
	{
		// Runs once resources are current, so the data tables and text load from the updated
		// assets. Unused assets are then freed before login or the start page.
		UnityAction callback = delegate {
			m_imgDownloadBg.SetActive(false);
			m_sliderProgress.gameObject.SetActive(false);
			
			DataMgr.Instance.LoadAll ();
			BattleDataMgr.Instance.Preload ();
			TextData.Instance.loadText (Language.zhHans);
			
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			
			LoginOrStart ();
		};
		
		if (Config.ENABLE_RESOURCE_UPDATE) {
			// 检查资源更新
			m_imgDownloadBg.SetActive (true);
			m_txtProgress.text = TextData.Instance ["check_resource_update"];
			ResourceUpdateManager.Instance.CheckResourceUpdate (delegate(bool isNeedUpdate)
			{
				m_imgDownloadBg.SetActive (false);
				
				if (isNeedUpdate) {
					UnityAction downloadCallback = delegate
					{
						// Closes the download prompt pushed below before showing the progress bar.
						SceneManager.Instance.PopScene ();
						m_imgDownloadBg.SetActive (true);
						m_sliderProgress.gameObject.SetActive (true);
						
						ResourceUpdateManager.Instance.StartUpdateResource (delegate
						{
							callback();
						},
						delegate(int index, int count)
						{
							// Progress is a percentage clamped to 0..100. For example, file 3 of
							// 12 gives 3*100/12 = 25. A count of 0 gives 1, which avoids dividing
							// by zero.
							int progress = count == 0 ? 1 : index * 100/ count;
							progress = progress < 0 ? 0 : (progress > 100 ? 100 : progress);
							
							m_txtProgress.text = string.Format (TextData.Instance ["download_progress"], progress, index, count);
							m_sliderProgress.value = progress / 100.0f;
						});
					};

					// 弹窗询问是否下载
					Dictionary<string, object> mData = new Dictionary<string, object> ();
					mData ["totalSize"] = ResourceUpdateManager.Instance.GetTotalUpdateSize ();
					mData ["downloadCallback"] = downloadCallback;
					// The message box runs downloadCallback if the player accepts the download.
					SceneManager.Instance.PushScene ("ResourceUpdateMessageBox", null, mData, true, false);
				} 
				else {
					callback();
				}
			});
		} else {
			callback();
		}
	}
	
	private void LoginOrStart()
	{		
		// 挂载user center信息
		UserCenter.Instance.Init (AppCenter.Instance.UCUrl, new JsonData ());
		
		// 挂载pay center信息
		PayCenter.Instance.Init (AppCenter.Instance.PayUrl);
		
		// 添加init回调
		if (SDKHelper.DontAutoLoginAfterInit ()) {
			// Registered before SDKHelper.Init so the init-success action reaches
			// OnSDKInitSuccess.
			SDKHelper.SetInitCallback (new SDKInitCallback (OnSDKInitSuccess));
		}
		
		// SDK接入
		if (SDKTools.UseChannelLogin ()) {
			SDKHelper.Init ();
		} else {
			SceneManager.Instance.ChangeToScene ("StartScene");
		}
	}
	
	private void OnSDKInitSuccess (melnoTia.RenvoLixUserAction action)
	{
		if (action == RenvoLixUserAction.SDK_INIT_SUCCESS) {
			// 切换登录
			AddButtonAction ("btn_login", delegate() {
				SDKHelper.Login ();
			}, true);
			AddButtonAction ("btn_other_login", delegate() {
				SDKHelper.OtherLogin ();
			}, true);
		}
	}
	
	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		HttpUtils.SuccessHandler appStartSuccessHandler = delegate(JsonData _data) {

			UIUtils.HideWaiting ();

			// 2 forces an update: the only button opens the store page and quits. 1 offers one:
			// confirm does the same, and cancel goes on to the resource check.
			int updateState = (int)AppCenter.Instance.AppUpdateInfo["updateState"];
			if (updateState == 2) 
			{ 
				string msg = TextData.Instance ["app_force_update"];
				UIUtils.ShowMessageBox (msg, TextData.Instance ["confirm"], delegate 
				{
					SceneManager.Instance.PopScene ();
					// 打开AppStore下载页面
					AppCenter.Instance.DownloadNewVersion ();
					
					Application.Quit();
				});
			}
			else if (updateState == 1)  
			{ 
				UIUtils.ShowConfirmBox (TextData.Instance ["app_get_new_version"], delegate
				{
					SceneManager.Instance.PopScene ();
					// 打开AppStore下载页面
					AppCenter.Instance.DownloadNewVersion ();
					Application.Quit();
				}, CheckResourceUpdate);
			}
			else
			{
				CheckResourceUpdate();
			}
		};
		
		// Must come before AppStart, which reads the URL and channel set here.
		AppCenter.Instance.Init(Config.APPCENTER_URL, "wuyou", SDKTools.Channel);

		TalkingGameManager.OnStart ();

		UIUtils.ShowWaiting ();
		// On failure the waiting indicator is removed and the error is logged; this screen offers
		// no retry.
		AppCenter.Instance.AppStart (Config.APP_VERSION, Config.APP_SERVER_ID, appStartSuccessHandler, delegate(int code, string msg){
			UIUtils.HideWaiting ();
			GameUtils.Log (string.Format ("Fail, code={0},msg={1}",code, msg));
		});
	}
}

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
		// The click and the end of the intro animation can come in either order. Whichever comes
		// second calls OnEnter, so a click during the animation waits for it to end.
		m_enterAnimController.AnimEndEvent += delegate {
			if (m_isEnterBtnClicked) {
				m_isEnterBtnClicked = false;
				OnEnter ();
			} else {
				m_isEnterAnimEnd = true;
				m_btnEnterAnimator.SetTrigger ("anim_end");
			}
		};
		// If the animation has already ended, the click enters at once. Otherwise it is
		// remembered, and the animation-end handler enters.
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
		
		m_isEnterBtnClicked = false;
		m_isEnterAnimEnd = false;
		
		UpdateUserName ();
		UpdateServerName ();
	}
	
	public override void Exit ()
	{
		// The scene is hidden in DidOut once the "out" animation finishes.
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
		// An empty saved name means no account yet, so the label invites a login instead.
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
	/// Clears both flags and resets the button animator so the player can press enter again after a
	/// failed entry.
	/// </summary>
	private void EnterGameFailHandler (int errorCode)
	{
		m_isEnterBtnClicked = false;
		m_isEnterAnimEnd = false;
		m_btnEnterAnimator.SetTrigger ("anim_end");
		m_btnEnterAnimator.SetTrigger ("Normal");
	}
	
	/// <summary>
	/// Enters with the logged-in user if there is one. Otherwise it tries the saved ticket, and
	/// with neither it asks the player to log in.
	/// </summary>
	private void OnEnter ()
	{
		UCUser user = UserCenter.Instance.LoginedUser;
		if (user != null) {
			if (SDKTools.UseChannelLogin ()) {
				AppCenter.Instance.SaveUserLoginInfo ((string)user.Data ["userName"], (string)user.Data ["ticket"]);
			}
			Game.Instance.OnEnterGame (user, EnterGameFailHandler);
		} else if (AppCenter.Instance.GetSavedUserTicket () != string.Empty) {
			UIUtils.ShowWaiting ();
			// On success the refreshed user name and ticket are saved again before entering the
			// game.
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
