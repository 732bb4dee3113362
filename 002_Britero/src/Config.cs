/*
 * Static settings read across the program: version, channel id, server id, SDK endpoint and
 * feature switches for tutorial, resource update, logging and recharge. The fields are public and
 * not readonly.
 */
using UnityEngine;

public class Config {
	//版本号
	public static string APP_VERSION = "1.3";
	//渠道号
	public static string APP_ID = "30010";
	public static int APP_SERVER_ID = 1;
	//接入SDK地址
	public static string APPCENTER_URL = "http://appcenter.example/app/";

	//是否开启教程
	public static bool ENABLE_TUTORIAL = true;
    // 是否更新资源（测试应设为false）
	public static bool ENABLE_RESOURCE_UPDATE = true;
	// 是否开启日志
	public static bool ENABLE_LOG = false;
	public static bool ENABLE_LOG_ERROR = false;
	//是否开启充值
	public static bool ENABLE_RECHARGE = true;

}
