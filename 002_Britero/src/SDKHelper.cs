/*
 * Static front for the RenvoLix SDK, routing init, login, pay and exit calls and holding the pay
 * handler and init callback that SDKCallback invokes. Exit skips the SDK for the three channel ids
 * treated as naked packages, and when the SDK lacks an exit function.
 */
using UnityEngine;
using melnoTia;
using Britero;

//delegates needed for handling events

public class SDKHelper
{
    /// <summary>
    /// Replaced on each Pay call, so only the latest handler receives a pay result.
    /// </summary>
    public static SDKPayHandler s_PayHandler;

    public static SDKInitCallback s_InitCallback { get; private set; }

    /// <summary>
    /// True only for the three channel ids listed; SDKTools falls back to the first of them when no
    /// channel id is set.
    /// </summary>
    public static bool IsNakedPackage()
    {
        if (SDKTools.Channel == "00000000_ADWUYOU" 
            || SDKTools.Channel == "00000001_ADWUYOU1"
            || SDKTools.Channel == "20000000_IOSWUYOU")
            return true;
        else
            return false;
    }

    public static bool DontAutoLoginAfterInit() {
        return RenvoLixTools.DontAutoLoginAfterInit();
    }

    //initialize
    public static void SetInitCallback(SDKInitCallback callback) {
        s_InitCallback = callback;
    }

    public static void Init()
    {
        RenvoLixTools.Init();
    }

    public static void Login()
    {
        RenvoLixTools.Login();
    }
    public static void OtherLogin()
    {
        RenvoLixTools.OtherLogin();
    }
    public static void Pay(string ProductId, int goldCount, double money, SDKPayHandler handler)
    {
        s_PayHandler = handler;
        RenvoLixTools.Pay(ProductId, goldCount, money);
    }
    public static void ExitGame(){
        if (IsNakedPackage()) {
			Game.Instance.ExitGame ();
			return;
		}
        // Uses the SDK exit only when it reports support for it; otherwise the game exits itself.
        if (RenvoLixTools.IsSupport("exit"))
        {
            RenvoLixTools.CallFunc("exit");
        }
        else {
            Game.Instance.ExitGame();
        }
    }
    public static void OnLoginCancel()
    {
        UIUtils.ShowConfirmBox(TextData.Instance["login_cancel_confirm"],
            delegate {
                Application.Quit();
            },
            delegate {
                // The second choice restarts login through ReLogin, leaving any battle first.
                SDKCallback.ReLogin();
            },
            true);
    }

    public static void LogoutQuit()
    {
        UIUtils.ShowMessageBox(TextData.Instance["logout_quit"],
            "OK", delegate { Application.Quit(); });
    }

    /// <summary>
    /// Without a registered handler the result is only logged as an error.
    /// </summary>
    public static void CallPayHandler(RenvoLixPayAction result)
    {
        if (s_PayHandler != null)
        {
            s_PayHandler(result);
        }
        else
        {
            Debug.LogError("miss pay handler");
        }
    }
}
