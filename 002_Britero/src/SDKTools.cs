/*
 * Holds the channel id, read lazily from the SDK user-defined value SSDK_CHANNEL_ID with a fixed
 * fallback, and builds the game-name text key and image path from s_gameNameIndex.
 */
using UnityEngine;

using melnoTia;

public class SDKTools
{
    static string s_channel;
    public SDKTools() { }
    /// <summary>
    /// Set to 2 here and again in InitPlatformParams; it is joined to game_name_ in both name
    /// methods.
    /// </summary>
    static int s_gameNameIndex = 2;

    //渠道相关变量参数初始化，在SDK初始化之前调用，用户请勿修改
    public static void InitPlatformParams()
    {
        s_gameNameIndex = 2;

        string id = melnoTia.MelnoTia3D.getInstance().getUserDefinedValue("SSDK_CHANNEL_ID");
        // An empty value selects the fallback id, which IsNakedPackage counts as a naked package.
        if (id.Length > 0)
        {
            //userdefined value
            s_channel = id;
        }
        else
        {
            s_channel = "00000000_ADWUYOU";
        }
    }

    public static string Channel 
    {
        get {
            // The first read calls InitPlatformParams; later reads return the cached value.
            if (s_channel != null)
                return s_channel;
            else {
                InitPlatformParams();
                return s_channel;
            }
        }
    }

    public static bool UseChannelLogin() {
        return !SDKHelper.IsNakedPackage();
    }

    public static string GetGameName()
    {
        // With index 2 this looks up the text key game_name_2.
        return TextData.Instance["game_name_" + s_gameNameIndex];
    }

    public static string GetGameNameImage()
    {
        return "img/ui/game_name_" + s_gameNameIndex;
    }
}
