/*
 * Runs the launch screen: on entry it registers with the app center and asks for app-start info,
 * then uses the returned update state to force an app download, offer one, or go on to the
 * resource-update check. CheckResourceUpdate either runs a shared completion step at once or, when
 * updates exist, asks the user first and shows a progress bar until the download ends. The
 * completion step loads game data and text, frees unused assets and calls LoginOrStart.
 * LoginOrStart sets up the user and pay centers and then starts channel SDK init or changes to the
 * start scene.
 */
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
		// For this one channel value, the scene's own background and game-name image are hidden
		// and a channel image is shown in their place.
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
		// Download background and progress bar start hidden; CheckResourceUpdate shows them only
		// while checking or downloading.
		m_imgDownloadBg.SetActive (false);
		m_sliderProgress.gameObject.SetActive (false);
		
		// other login
		m_panOtherLogin = FindChildObject ("pan_other_login");
		// With auto-login off, the other-login panel is shown and both buttons get empty handlers,
		// so pressing them does nothing until SDK init succeeds.
		if (SDKHelper.DontAutoLoginAfterInit ()) {
			m_panOtherLogin.SetActive (true);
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
		// Shared completion step, reached directly when updating is disabled or not needed, or
		// after a download finishes; it hides the download UI, loads data, runs garbage collection
		// and moves on to login.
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
				// The checking background is hidden whether or not an update is needed.
				m_imgDownloadBg.SetActive (false);
				
				if (isNeedUpdate) {
					UnityAction downloadCallback = delegate
					{
						// Runs only when the message box invokes it; that box is popped first,
						// then the progress UI is shown for the download.
						SceneManager.Instance.PopScene ();
						m_imgDownloadBg.SetActive (true);
						m_sliderProgress.gameObject.SetActive (true);
						
						ResourceUpdateManager.Instance.StartUpdateResource (delegate
						{
							callback();
						},
						delegate(int index, int count)
						{
							// Whole percentage clamped to 0..100, with a zero count giving 1; e.g.
							// index 3 of count 8 gives 300/8 = 37, shown as slider value 0.37.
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
					// The box receives the total size and downloadCallback through the data
					// dictionary; the flow continues only if it calls downloadCallback.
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
			// Registered before SDKHelper.Init below, so the callback is in place when init
			// reports its result.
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
		// Only SDK_INIT_SUCCESS replaces the placeholder button handlers with real login calls;
		// other actions are ignored here.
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

			int updateState = (int)AppCenter.Instance.AppUpdateInfo["updateState"];
			// State 2 leaves only a confirm button that opens the download page and quits; state 1
			// offers the download or, through the second callback, continues to
			// CheckResourceUpdate; any other value goes straight to the resource check.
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
		
		// The app center is set up with the configured URL and the channel before AppStart is
		// called below.
		AppCenter.Instance.Init(Config.APPCENTER_URL, "wuyou", SDKTools.Channel);

		TalkingGameManager.OnStart ();

		UIUtils.ShowWaiting ();
		// On failure the waiting indicator is hidden and the error is logged; no further step of
		// the launch flow is started.
		AppCenter.Instance.AppStart (Config.APP_VERSION, Config.APP_SERVER_ID, appStartSuccessHandler, delegate(int code, string msg){
			UIUtils.HideWaiting ();
			GameUtils.Log (string.Format ("Fail, code={0},msg={1}",code, msg));
		});
	}
}
