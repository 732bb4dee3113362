/*
 * Takes string payloads from the RenvoLix SDK, parses each into RenvoLixResData, logs it and acts
 * on the user or pay action. A successful init either hands control to the callback stored in
 * SDKHelper or starts login at once. A successful login stores the UID, passes the app_data JSON
 * to UserCenter and changes to StartScene. Switching account or an invalid token leaves any battle
 * and logs in again, while logout asks the player to quit. Every pay result goes to the handler
 * SDKHelper.Pay registered.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Britero;
using melnoTia;

public class SDKCallback : MonoBehaviour
{
    public SDKCallback() { }

    /// <summary>
    /// A battle in progress is exited before login starts, so the battle scene is not left running
    /// under the new session.
    /// </summary>
    public static void ReLogin()
    {
        var scene = SceneManager.Instance.CurrentScene as BattleScene;
        if (scene != null)
        {
            BattleManager.Instance.ExitBattle();
        }
        RenvoLixTools.Login();
    }

    //RenvoLix用户回调
    public void RenvoLixUserCallback(string data)
    {
        GameUtils.Log("+++++ super sdk user callback ++++++");
        GameUtils.Log(data);

        //解析数据
        RenvoLixResData renvoLixResData = new RenvoLixResData(data);
        // Empty when the payload has no error.
        string message = renvoLixResData.getError() == null ? string.Empty : renvoLixResData.getError().toString();
        GameUtils.Log("error_msg=" + message);
        GameUtils.Log("action=" + renvoLixResData.getUserAction());

        //根据action执行相关操作
        RenvoLixUserAction userAction = renvoLixResData.getUserAction();
        switch (userAction)
        {
            case RenvoLixUserAction.INIT_SUCCESS:
                GameUtils.Log("init success");

                // When the SDK says not to log in after init, login waits for the init callback,
                // if set; otherwise nothing starts it.
                if ( SDKHelper.DontAutoLoginAfterInit() ) {
                    if ( SDKHelper.s_InitCallback != null )
                        SDKHelper.s_InitCallback(userAction);
                } else {
                    RenvoLixTools.Login();
                }
                break;

            case RenvoLixUserAction.INIT_FAIL:
                GameUtils.Log("init fail");
                break;

            case RenvoLixUserAction.LOGIN_SUCCESS:
                // The extra part must hold an app_data key, or the dictionary indexer throws
                // before login completes.
                Dictionary<string, string> ExtraPart = renvoLixResData.getExtraPart();

                //设置UID
                RenvoLixTools.UID = renvoLixResData.getUserInfo().getUid();
                string appData = ExtraPart["app_data"];
                GameUtils.Log(appData);
                JsonData appDataJson = JsonMapper.ToObject(appData);
                // The waiting indicator is hidden before the user is set and the scene changes.
                UIUtils.HideWaiting();
                DraroMex.UserCenter.Instance.SetLogin(appDataJson);
                // ChangeToScene pops any pushed scenes and adds StartScene to history.
                SceneManager.Instance.ChangeToScene("StartScene");
                RenvoLixTools.ShowFloatButton();
                break;

            case RenvoLixUserAction.LOGIN_FAIL:
                UIUtils.HideWaiting();
                break;

            case RenvoLixUserAction.LOGIN_CANCEL:
                break;
            // Shows a box whose choices quit the game or run ReLogin.
            case RenvoLixUserAction.LOGIN_EXCEPTION:
                UIUtils.HideWaiting();
                SDKHelper.OnLoginCancel();
                break;

            case RenvoLixUserAction.SWITCH_ACCOUNT_SUCCESS:
                UIUtils.HideWaiting();
                ReLogin();
                break;

            case RenvoLixUserAction.LOGOUT_SUCCESS:
                // Shows a message box whose OK button quits the application.
                SDKHelper.LogoutQuit();
                break;

            case RenvoLixUserAction.LOGOUT_FAIL:
                break;

            case RenvoLixUserAction.EXIT_SUCCESS:
                break;

            case RenvoLixUserAction.EXIT_FAIL:
                break;
            case RenvoLixUserAction.EXIIT_CANCEL:
                break;
            case RenvoLixUserAction.EXIT_NO_UI:
                // Quits directly when the SDK shows no exit UI of its own.
                Application.Quit();
                break;

            case RenvoLixUserAction.REGISTER_SUCCESS:
                break;
            case RenvoLixUserAction.REGISTER_FAIL:
                break;

            case RenvoLixUserAction.BBS_LOGIN_SUCCESS:
                break;
            case RenvoLixUserAction.BBS_LOGIN_FAIL:
                break;

            case RenvoLixUserAction.TOKEN_INVALID:
                // An invalid token is handled like an account switch: hide the waiting indicator
                // and log in again.
                UIUtils.HideWaiting();
                ReLogin();
                break;

            case RenvoLixUserAction.SINGLE_ACCOUNT_EXIT_FORCED:
                break;
        }
    }

    //RenvoLix支付回调
    public void RenvoLixPayCallback(string data)
    {
        GameUtils.Log("+++++ super sdk pay callback ++++++");
        GameUtils.Log(data);

        //解析数据
        RenvoLixResData renvoLixResData = new RenvoLixResData(data);
        string message = renvoLixResData.getError() == null ? string.Empty : renvoLixResData.getError().toString();
        GameUtils.Log("error_msg=" + message);

        //根据action执行相关操作
        RenvoLixPayAction payAction = renvoLixResData.getPayAction();
        GameUtils.Log("action=" + payAction);
        // The handler is called first for every action, before the switch below.
        SDKHelper.CallPayHandler(payAction);

        switch (payAction)
        {
            case RenvoLixPayAction.PAY_ORDER_IN_PROCESS:
                break;
            case RenvoLixPayAction.PAY_SUCCESS:
                break;

            case RenvoLixPayAction.PAY_CANCEL:
                break;

            case RenvoLixPayAction.PAY_FAIL:
                break;

            case RenvoLixPayAction.PAY_REPEAT:
                break;

            case RenvoLixPayAction.PAY_SERVERDE_ERROR:
                break;

            case RenvoLixPayAction.PAY_PARAM_LSE:
                break;

            case RenvoLixPayAction.NET_ERROR:
                break;
        }
    }
}
