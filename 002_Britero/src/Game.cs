/*
 * Acts as the scene-level controller that boots the game, reacts to the app pausing and resuming,
 * and moves between the splash, home and tutorial scenes. Start publishes the singleton and the
 * cached scene objects, then opens the splash scene; OnApplicationPause does nothing until that
 * has happened. On pause it records the time and schedules daily local pushes; on resume it
 * refreshes player data and returns to the splash scene after a long absence. OnEnterGame fetches
 * pay items first and then the player record, and its success handler loads the player and picks
 * the first scene. ExitToSplash tears down session state so a fresh login can start.
 */
using System;
using UnityEngine;
using System.Collections;
using LitJson;
using Britero;
using Britero.Core;
using DraroMex;

/// <summary>
/// 游戏的主控脚本
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Set at the end of Start; until then pause and resume events return early.
    /// </summary>
    private bool m_isGameStart = false;
    /// <summary>
    /// Taken from the Watch clock on pause and compared with Watch time on resume to measure how
    /// long the app was away.
    /// </summary>
    private System.DateTime m_pauseTime;
    /// <summary>
    /// Lets PopupNotice push the notice scene at most once per login; OnEnterGame resets it.
    /// </summary>
    private bool m_hasPopupNotice = false;

    public static Game Instance { get; private set; }
    
    public GameObject CanvasObject { get; private set; }

    public GameObject PopupCanvasObject { get; private set; }

    public GameObject MainCamera { get; private set; }

    public DraroMex.UCUser ucUser { get; private set; }



    public bool HasShowOverviewNotice { get; set; }


    private void Awake()
    {
        GameLocalNotification.CleanNotification(0);
    }

    void Start ()
    {
        GameUtils.EnableLog = Config.ENABLE_LOG;
        GameUtils.EnableLogError = Config.ENABLE_LOG_ERROR;
        
        // Instance is assigned only here, so code that reads Game.Instance before this Start runs
        // sees null.
        Instance = this;
        CanvasObject = GameObject.Find("Canvas");
        PopupCanvasObject = GameObject.Find("PopupCanvas");
        MainCamera = GameObject.Find("Main Camera");

        SDKTools.InitPlatformParams();

        TextData.Instance.loadText(Language.zhHans);

        Britero.SceneManager.Instance.ChangeToScene("SplashScene", null, null);

        // Set last, after the splash scene is requested; pause events before this point are
        // ignored.
        m_isGameStart = true;
    }

    /// <summary>
    /// 设置Game暂停后应该的行为
    /// </summary>
    /// <param name="isPause">暂停</param>
    public void OnApplicationPause(bool isPause)
    {
        if (!m_isGameStart)
        {
            return;
        }

        if (isPause)
        {
            TalkingGameManager.OnEnd();
            m_pauseTime = Watch.Instance.Now;

            // The push times use the device clock (DateTime.Now), not the Watch clock used for
            // m_pauseTime, and each is today's date at a fixed hour, so a pause at 19:00 still
            // passes today's 12:00, 12:30 and 18:00.
            DateTime current = DateTime.Now;
            DateTime push1 = new DateTime(current.Year, current.Month, current.Day, 12, 0, 0);//每天中午12点，领取补给箱push
            DateTime push2 = new DateTime(current.Year, current.Month, current.Day, 12, 30, 0);//每天中午12点半，世界BOSSpush
            DateTime push3 = new DateTime(current.Year, current.Month, current.Day, 18, 0, 0);//每天下午6点，领取补给箱push
            LocalNotificationManager.Instance.AddLocalPush(1, TextData.Instance["push_get_supply"], push1, true);
            LocalNotificationManager.Instance.AddLocalPush(2, TextData.Instance["push_world_boss"], push2, true);
            LocalNotificationManager.Instance.AddLocalPush(3, TextData.Instance["push_get_supply"], push3, true);
            LocalNotificationManager.Instance.SendLocalPush();
        }
        else
        {
            TalkingGameManager.OnStart();
            TalkingGameManager.SetAccount();
            TalkingGameManager.SetLevel();

            // The refresh is sent only when the player id is non-null and non-empty; otherwise
            // only the push cleanup below runs.
            if (GameData.Instance.MyPlayerData.mPlayerInfo.id != null && GameData.Instance.MyPlayerData.mPlayerInfo.id != string.Empty)
            {
                HttpClient.RefreshPlayerInfo((data) =>
                {
                    //当前处于战斗场景中则不刷新
                    BattleScene battleScene = Britero.SceneManager.Instance.CurrentScene as BattleScene;
                    // Player data is not updated during battle, but the pause-length check below
                    // still runs.
                    if (battleScene == null)
                    {
                        GameData.Instance.CurrentPlayerData.UpdateAll(data);
                    }
                    //暂停时间过长时，重启游戏
                    if ((Watch.Instance.Now - m_pauseTime).TotalHours >= 2)
                    {
                        // E.g. paused at Watch 10:00 with the callback at 12:05 gives 2.08 hours,
                        // which is at least 2, so the game returns to the splash scene; this check
                        // runs only inside the refresh callback.
                        ExitToSplash();
                    }
                });
            }

            // Runs right after the refresh is sent, without waiting for its reply, so scheduled
            // pushes are cleared on every resume.
            LocalNotificationManager.Instance.CleanLocalPush();
        }
    }

    private void OnDestroy()
    {
        TalkingGameManager.OnEnd();
    }

    /// <summary>
    /// 进入游戏
    /// </summary>
    /// <param name="user"></param>
    public void OnEnterGame(DraroMex.UCUser user, HttpManager.FailHandler onFail)
    {
        // Stored before any request so that the delayed callback below can read ucUser.UIDString.
        ucUser = user;
        
        HttpManager.SuccessHandler onSuccess = (JsonData data) =>
        {
            //加载帐户相关信息
            TalkingGameManager.SetAccount();
            TalkingGameManager.SetLevel();
            TalkingGameManager.SetGameServer();

            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            // Must follow UpdateAll, because it reads the id from the player data just loaded.
            HttpManager.Instance.PlayerId = GameData.Instance.CurrentPlayerData.mPlayerInfo.id;

            //清理淡出的场景
            Britero.SceneManager.Instance.FreeSceneGroup("login");

            //清理历史
            Britero.SceneManager.Instance.ClearHistroy();

            //加载教学
            TutorialManager.Instance.Init();

            //跳转场景
            m_hasPopupNotice = false;
            // Both flags are reset on each login so that the notices can appear again for the new
            // session.
            HasShowOverviewNotice = false;

            // A reply containing playerInfo submits data and opens the home scene; any other reply
            // opens the tutorial animation scene with "anim=none".
            if (((IDictionary)data).Contains("playerInfo"))
            {
                //提交数据
                RenvoLixTools.SubmitData(false);

                Britero.SceneManager.Instance.ChangeToScene("HomeScene");
            }
            else
            {
                Britero.SceneManager.Instance.ChangeToScene("TutorialAnimationScene", "anim=none");
            }
        };

        // The player request is sent only from inside the pay-item callback, which ignores its
        // code and message and always makes the request.
        PayCenter.Instance.GetPayItemNew(delegate(int code, LitJson.JsonData data, string msg)
        {
            HttpClient.getPlayerByUserCenterId(ucUser.UIDString, onSuccess, onFail);
        });
    }

    //退出
    public void ExitGame()
    {
        var cameraFlags = MainCamera.camera.clearFlags;
        // A clear flag of Depth or Nothing makes the last argument false; any other clear flag
        // makes it true.
        var renderWithTexture = (cameraFlags == CameraClearFlags.Depth || cameraFlags == CameraClearFlags.Nothing);
        UIUtils.ShowMessageBoxTwoButton(TextData.Instance["warning_quit_game"], () =>
        {
            Application.Quit();
        }, !renderWithTexture);
    }

    private void Update()
    {
        //点击返回
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
            // The Android back key is handled on key release and passed to SDKHelper instead of
            // calling ExitGame here.
            SDKHelper.ExitGame();
        }
    }

    /// <summary>
    /// 跳转Splash场景
    /// </summary>
    public void ExitToSplash()
    {
        CinematicPlayer.Instance.Stop();

        UserCenter.Instance.Logout();
        GameData.Instance.ResetPlayerData();
        // Hides the current scene before freeing all groups and clearing history, then opens the
        // splash scene on an empty history.
        Britero.SceneManager.Instance.HideCurrentScene();
        Britero.SceneManager.Instance.FreeAllSceneGroup();
        Britero.SceneManager.Instance.ClearHistroy();
        Britero.SceneManager.Instance.ChangeToScene("SplashScene");
    }

    /// <summary>
    /// 弹出公告
    /// </summary>
    public void PopupNotice()
    {
        // GetConfigInteger returns 0 when the config is absent, so a missing isNoticeOn also
        // suppresses the notice.
        if (GameData.Instance.MyPlayerData.mSystemConfigs.GetConfigInteger(SystemConfigType.IsNoticeOn) == 0)
        {
            return;
        }
        
        if (!m_hasPopupNotice)
        {
            // Set before the tutorial check, so a player who is mid-tutorial never sees the notice
            // for the rest of that login.
            m_hasPopupNotice = true;

            if (Config.ENABLE_TUTORIAL && !TutorialManager.Instance.IsFinish())
            {
                return;
            }

            Britero.SceneManager.Instance.PushScene("NoticeScene");
        }
    }
}
