/*
 * Wraps a native login and payment SDK, reached through the `MelnoTia3D` singleton, behind static
 * helpers, and declares the enums and delegates that go with it. The first `Init` call passes the
 * app credentials, the request URL and the names of the callback object and methods to the SDK.
 * Later `Init` calls either report login success through `SDKHelper.s_InitCallback` or start
 * `Login`, depending on the channel check. `Login` and `OtherLogin` serialize connect parameters
 * to JSON, show the waiting UI and hand the string to the SDK, whose results come back later
 * through the named callback methods. `Pay` builds an order from the player, the current server
 * and both UIDs. Optional features are checked with `isSupported` and then invoked by function
 * name.
 */
using UnityEngine;
using LitJson;
using DraroMex;

/// <summary>
/// Gender starts at 0 for `UNKNOW`, so a Gender field left at its default value reads as unknown.
/// </summary>
public enum Gender
{
    UNKNOW = 0,
    MALE,
    FEMALE,
}

/// <summary>
/// The values restart at 11 after `ND91`, so `TYPE1` to `TYPE10` take 11 to 20, and 6 to 10 have no
/// named member.
/// </summary>
public enum AccountType
{
    ANONYMOUS = 0,//匿名
    REGISTERED,//用户名
    SINA_WEIBO,//新浪微博
    QQ,//qq
    QQ_WEIBO,//腾讯微博
    ND91,//91帐号
    TYPE1=11,
    TYPE2,
    TYPE3,
    TYPE4,
    TYPE5,
    TYPE6,
    TYPE7,
    TYPE8,
    TYPE9,
    TYPE10,
}

/// <summary>
/// These are the signatures for the login and payment results that the SDK reports back to the
/// game.
/// </summary>
public delegate void SDKInitCallback(melnoTia.RenvoLixUserAction result);
public delegate void SDKPayHandler(melnoTia.RenvoLixPayAction result);

namespace DraroMex
{
    public enum UserType
    {
        UCUser_Guest = 1,
        UCUser_Formal = 2,
        UCUser_Facebook = 3,
        UCUser_GameCenter = 4,
    }
}

public class RenvoLixTools
{
    /// <summary>
    /// This flag is set only after the first call to `init` returns, and it chooses which branch
    /// `Init` takes.
    /// </summary>
    private static bool s_renvoLixInited = false;

    /// <summary>
    /// Pay sends this as the SDK-side user id, which is separate from the game's own
    /// `LoginedUser.UID`.
    /// </summary>
    public static string UID { get; set; }

    /// <summary>
    /// Returns true only when `SDKTools.Channel` equals that one channel string; every other
    /// channel gets false.
    /// </summary>
    public static bool DontAutoLoginAfterInit()
    {
        // 腾讯SDK初始化后不自动登录
        if ("10000033_ADYYB" == SDKTools.Channel)
        {
            return true;
        }
        return false;
    }

    // 最先被执行，只执行一次
    public static void Init()
    {
        // Every call after the first skips configuration and goes straight to a login decision.
        if (s_renvoLixInited)
        {
            GameUtils.Log("do init success");

            //腾讯平台会自动登录一次SDK，再导致自动登录一次游戏
            //登录回调没有提供判断腾讯平台调用的标志？
            //所以不管登录dontAutoLoginAfterInit都登录
            if (SDKHelper.DontAutoLoginAfterInit())
            {
                // Null check, since no init callback may have been registered yet.
                if (SDKHelper.s_InitCallback != null)
                {
                    SDKHelper.s_InitCallback(melnoTia.RenvoLixUserAction.Action_LoginSucceed);
                }
            }
            else
            {
                Login();
            }
        }
        else
        {
            // Runs only on the first call, to build the one-time SDK configuration.
            melnoTia.RenvoLixInitInfo info = new melnoTia.RenvoLixInitInfo();
            info.setAppId("YOUR_APP_ID");
            info.setAppSecret("YOUR_APP_SECRET");
            info.setPrivateKey("YOUR_PRIVATE_KEY");
            info.setSdkReqUrl(DraroMex.AppCenter.Instance.RenvoLixUserUrl);
            //回调对象Tag及其方法，
            // 由于回调的时候可能Unity的其它gameobject已经destroy了，所以一定写这个root对象
            info.setGameObjectUserCallBack("UI Root");
            info.setGameObjectPayCallBack("UI Root");
            // The SDK calls back by these name strings, so they must match methods on the callback
            // object.
            info.setUserCallBackFun("RenvoLixUserCallback");
            info.setPayCallBackFun("RenvoLixPayCallback");
            melnoTia.MelnoTia3D.getInstance().init(info);
            // The flag is set after `init` returns, so an exception in `init` leaves it false and
            // the next `Init` configures the SDK again.
            s_renvoLixInited = true;
        }
    }

    // 每次游戏启动时调用
    public static void Login()
    {
        GameUtils.Log("Renvolix login");
        
        // The connect parameters are filled into a JSON object and passed to the SDK as a single
        // string.
        JsonData param = new JsonData();
        UCHttpClient.FillConnectLoginParams(param);
        string paramString = param.ToJson();
        GameUtils.Log(paramString);

        // The waiting indicator goes up before the asynchronous login; nothing in this method
        // hides it.
        UIUtils.ShowWaiting();
        melnoTia.MelnoTia3D.getInstance().login(paramString);
    }

    // 切换账号
    public static void OtherLogin()
    {
        GameUtils.Log("Renvolix Otherlogin");

        // Returns before any waiting UI is shown when the SDK lacks `otherLogin`.
        if (!melnoTia.MelnoTia3D.getInstance().isSupported("otherLogin"))
        {
            GameUtils.Log("Renvolix Otherlogin not supported");
            return;
        }

        JsonData param = new JsonData();
        UCHttpClient.FillConnectLoginParams(param);
        string paramString = param.ToJson();
        GameUtils.Log(paramString);

        UIUtils.ShowWaiting();
        melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
        info.addFun("otherLogin");
        info.addParam(paramString);
        // The account switch goes through the generic call path, with the JSON string as its only
        // parameter.
        melnoTia.MelnoTia3D.getInstance().call(info);
    }

    /// <summary>
    /// Pay uses the default numeric-to-string conversion for the amounts, so a money value of 6.0
    /// is sent as "6" and a goldCount of 60 as "60".
    /// </summary>
    public static void Pay(string ProductId, int goldCount, double money)
    {
        GameUtils.Log(
                "Pay pid=" + ProductId +
                " goldCount=" + goldCount +
                " money=" + money);
        GameUtils.Log(
                "renvolix UID=" + UID);

        JsonData param = new JsonData();
        PCHttpClient.FillPayCommonParameters(param);
        string paramString = param.ToJson();
        GameUtils.Log(paramString);

        melnoTia.RenvoLixPayInfo info = new melnoTia.RenvoLixPayInfo();
        info.setAppData(paramString);
        info.setUid(UID);
        // The int cast followed by string concatenation turns a `subServerId` of 3 into "3".
        info.setServerId("" + (int)DraroMex.AppCenter.Instance.CurrentServer["subServerId"]);
        PlayerInfo p = GameData.Instance.MyPlayerData.mPlayerInfo;
        info.setRoleName(p.nickName);
        info.setRoleId(p.id);
        info.setRoleGrade("" + p.level);
        info.setRoleBalance("" + p.coins);
        info.setProductName(TextData.Instance["gold"]);// 重要，平台用此名字命名订单
        info.setProductId(ProductId);
        info.setProductCount(""+goldCount);
        info.setOrderAmount("" +  money);
        // This is the game account UID, not the SDK `UID` set above.
        info.setGameUid("" + UserCenter.Instance.LoginedUser.UID);
        melnoTia.MelnoTia3D.getInstance().pay(info);
    }

	// 支持功能
	public static bool IsSupport(string func)
	{ return melnoTia.MelnoTia3D.getInstance().isSupported(func); }
	// 调用功能简易方法
	public static void CallFunc(string funcName)
	{
		melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
		info.addFun(funcName);
		melnoTia.MelnoTia3D.getInstance().call(info);
	}

    // 角色数据提交
    public static void SubmitData(bool isCreate)
    {
        // A naked package reports no role data at all.
        if(SDKHelper.IsNakedPackage())
            return;

        if (IsSupport("submitData"))
		{
            melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
            info.addFun("submitData");

			PlayerInfo p = GameData.Instance.MyPlayerData.mPlayerInfo;
            // The parameters are positional strings: role id, nickname, level, server id, server
            // name, create flag, and a trailing empty string.
            info.addParam(p.id);				// 角色Id
            info.addParam(p.nickName);      // 角色
            info.addParam("" + p.level);	// 等级
            info.addParam("" + (int)DraroMex.AppCenter.Instance.CurrentServer["subServerId"]);   // 服务器Id
            info.addParam((string)DraroMex.AppCenter.Instance.CurrentServer["name"]);			// 服务器名
            info.addParam(isCreate?"2":"1");	// 创建2 其它1
            info.addParam("");  // 有参数要添加
            melnoTia.MelnoTia3D.getInstance().call(info);
		}
    }

	// 显示浮动按钮
	public static void ShowFloatButton()
	{
		if (IsSupport("showFloatButton"))
		{
			melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
			info.addFun("showFloatButton");
			// Two "0.0" string arguments are passed along with `showFloatButton`.
			info.addParam("0.0");
			info.addParam("0.0");
			melnoTia.MelnoTia3D.getInstance().call(info);
		}
	}

	// 隐藏浮动按钮
	public static void HideFloatButton()
	{
		if (IsSupport("hideFloatButton"))
		{
			melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
			info.addFun("hideFloatButton");
			melnoTia.MelnoTia3D.getInstance().call(info);
		}
	}

    // 进入官方平台
    public static void EnterPlatform()
    {
        if (IsSupport("enterPlatform"))
        {
            melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
            info.addFun("enterPlatform");
            melnoTia.MelnoTia3D.getInstance().call(info);
        }
    }

    // 切换账号
    public static bool SwitchAccount()
    {
        if (IsSupport("switchAccount"))
        {
            melnoTia.RenvoLixCallFunInfo info = new melnoTia.RenvoLixCallFunInfo();
            info.addFun("switchAccount");
            melnoTia.MelnoTia3D.getInstance().call(info);
            // The return value only tells whether the switch request was issued, not whether the
            // switch succeeded.
            return true;
        }
        return false;
    }

    // Unlock paying lock
    public static void OnPaying()
    {
        // The confirm action pops the current scene with `false` and then calls `resetPay` on the
        // SDK.
        UIUtils.ShowMessageBoxTwoButton(TextData.Instance["renvolix_paying"],
            () => {
                Britero.SceneManager.Instance.PopScene(false);
                melnoTia.MelnoTia3D.getInstance().resetPay();
            }, true);
    }
    public static void OnPayWaitCheck()
    {
        // The message box has a single OK button with a null handler, so dismissing it triggers
        // nothing further.
        UIUtils.ShowMessageBox(TextData.Instance["renvolix_pay_wait_check"], "OK", null);
    }
}
