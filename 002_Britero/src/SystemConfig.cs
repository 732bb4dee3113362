/*
 * Holds one server config entry with its type key and its integer and string values;
 * SystemConfigType names the key string used for the notice switch.
 */
using LitJson;
using Britero.Core;

/// <summary>
/// 系统通用设置
/// </summary>
public class SystemConfig
{
    public SystemConfig()
    {
        
    }

    //通用配置的类型
    public string ConfigType { get; set; }

    //通用配置的值 - 整数
    public int ConfigInteger { get; set; }

    //通用配置的值 - 字符串
    public string ConfigString { get; set; }


    public void Parse(JsonData data)
    {
        ConfigType = (string)data["configType"];
        ConfigInteger = (int)data["configInteger"];
        ConfigString = (string)data["configString"];
    }
}

public struct SystemConfigType
{
    public static readonly string IsNoticeOn = "isNoticeOn";    //是否开启公告
}
