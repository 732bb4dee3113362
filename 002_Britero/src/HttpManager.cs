/*
 * Sends JSON POST requests to the current server through a coroutine on the engine. Each body
 * carries a header and an optional command. The header's device fields are built once, and its
 * session and signing fields are rewritten on every call. The response is split into error,
 * errorMsg, data and timestamp, known error codes open message boxes, and then the caller's
 * handler runs. Request turns error code 0 into onSuccess and any other code into onFail.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using LitJson;

using System.Security.Cryptography;
using System.Collections.Generic;

public class HttpManager {
	private HttpManager(){}
	private static HttpManager s_instance = null;
	public static HttpManager Instance {
		get {
			if (s_instance == null) {
				s_instance = new HttpManager();
			}
			return s_instance;
		}
	}

	private JsonData m_header = null;
	public string PlayerId { get; set; }
	
	/// <summary>
	/// The same JsonData is returned every time. playerId, sk, ts and pk are rewritten on each call
	/// so they follow the current session and time, and pk is an MD5 of the timestamp with a fixed
	/// suffix.
	/// </summary>
	private JsonData GetHeader()
	{
		if (m_header == null) {
			m_header = new JsonData();
			m_header["whiteVersion"] = 0;
			m_header["deviceId"] = SystemInfo.deviceUniqueIdentifier;
			m_header["mac"] = SystemInfo.deviceUniqueIdentifier;
			m_header["deviceType"] = SystemInfo.deviceModel;

			m_header["osType"] = (Application.platform == RuntimePlatform.IPhonePlayer) ? "ios" : "android";
			m_header["osVersion"] = "0";
			Resolution r = Screen.currentResolution;
			m_header["resolution"] = string.Format("{0}x{1}", r.width, r.height);
			m_header["locale"] = "zh-hans";
			m_header["localeZone"] = "cn";
			m_header["agent"] = DraroMex.AppCenter.Agent;
			m_header["channel"] = DraroMex.AppCenter.Channel;
			m_header["clientVersion"] = Config.APP_VERSION;
		}

		m_header["playerId"] = PlayerId;
		m_header["sk"] = DraroMex.UserCenter.Instance.LoginedUser.Data["sk"];
		m_header["ts"] = Britero.Core.Watch.Instance.TimeStamp;
		m_header["pk"] = DraroMex.HttpUtils.Md5Sum(string.Format("{0}REQUEST_SIGN_SALT", m_header["ts"]));
		return m_header;
	}
	
	public delegate void ResponseHandler(int errorCode, JsonData data);
	/// <summary>
	/// A transport error passes -1 and null data both to the common error handling and to the
	/// handler. A body without an "error" key also ends as -1. A timestamp in the reply resets the
	/// watch before any handler runs.
	/// </summary>
	void OnResponse(WWW www, ResponseHandler handler) {
		if (www.error != null) {
            ProcessCommonError(-1);
            handler(-1, null);
		} else {
			GameUtils.Log(www.text);
			
			JsonData jsonData = LitJson.JsonMapper.ToObject(www.text);
			int errorCode = -1;
			string errorMsg = null;
			if (jsonData.ContainsKey("error")) {
				errorCode = (int)jsonData["error"];
			}
			if (jsonData.ContainsKey("errorMsg")) {
				errorMsg = (string)jsonData["errorMsg"];
			}
			JsonData data = null;
			if (jsonData.ContainsKey("data")) {
				data = jsonData["data"];
			}
			if (jsonData.ContainsKey("timestamp")) {
				long ts = (long)jsonData["timestamp"];
				Britero.Core.Watch.Instance.Reinit(ts);
			}
			ProcessCommonError(errorCode, errorMsg);
			handler(errorCode, data);
		}
	}
	
	/// <summary>
	/// -1 and 9001 show localized messages and restart only while the tutorial is unfinished. 5001
	/// and 5005 show the server's errorMsg, and 5004 and 5006 show localized text, all restarting
	/// on confirm. Any other code, 0 included, shows nothing here.
	/// </summary>
	void ProcessCommonError(int errorCode, string errorMsg = null)
	{
        if (errorCode == -1)
        {
            UIUtils.ShowMessageBox(TextData.Instance["common_network_error"], TextData.Instance["confirm"], () =>
            {
                if (!TutorialManager.Instance.IsFinish())
                {
                    RestartGame();
                }
            });
        }
        else if (errorCode == 9001)
        {
            UIUtils.ShowMessageBox(TextData.Instance["server_exception_error"], TextData.Instance["confirm"], () =>
            {
                if (!TutorialManager.Instance.IsFinish())
                {
                    RestartGame();
                }
            });
        }
        else if (errorCode == 5001 || errorCode == 5005)
        {
            UIUtils.ShowMessageBox(errorMsg, TextData.Instance["confirm"], RestartGame);
        }
        else if (errorCode == 5004)
        {
            UIUtils.ShowMessageBox(TextData.Instance["error_msg_5004"], TextData.Instance["confirm"], RestartGame);
        }
        else if (errorCode == 5006)
        {
            UIUtils.ShowMessageBox(TextData.Instance["error_msg_5006"], TextData.Instance["confirm"], RestartGame);
        }
	}
    /// <summary>
    /// Leaves a running battle first if the current scene is a battle scene, then returns to the
    /// splash screen.
    /// </summary>
    static void RestartGame()
    {
        BattleScene s = Britero.SceneManager.Instance.CurrentScene as BattleScene;
        if (s != null)
        {
            BattleManager.Instance.ExitBattle();
        }
        Game.Instance.ExitToSplash();
    }
	
	private IEnumerator ConnectCoroutine(string protocolName, JsonData reqCommandData, ResponseHandler handler, bool showWaiting)
	{
        if (showWaiting) {
            UIUtils.ShowWaiting();
        }

		string url = DraroMex.AppCenter.Instance.CurrentServer["url"] + protocolName;
		JsonData reqData = new JsonData();
		reqData["header"] = GetHeader();
		if (reqCommandData != null) {
			reqData["command"] = reqCommandData;
		}

		string strPost = reqData.ToJson();
		byte[] postData = Encoding.UTF8.GetBytes(strPost);
		GameUtils.Log(string.Format("Request protocol:{0}", url));
		GameUtils.Log("post:" + strPost);

		WWW www = new WWW(url, postData);
		yield return www;

        // The waiting indicator closes once the request completes and before the response is
        // handled, so error dialogs are not covered by it.
        if (showWaiting) {
            UIUtils.HideWaiting();
        }

		OnResponse(www, handler);
	}
	
	public delegate void SuccessHandler(JsonData data);
    public delegate void FailHandler(int errorCode);
	
	/// <summary>
	/// Runs the request on the engine's coroutine host, so callers need no component of their own.
	/// Either callback may be null.
	/// </summary>
	public void Request(string protocolName, JsonData reqCommandData, SuccessHandler onSuccess, FailHandler onFail, bool showWaiting = true)
	{
		Britero.Engine.Instance.StartCoroutine(ConnectCoroutine(protocolName, reqCommandData, (int errorCode, JsonData data) => {
            if (errorCode == 0) {
                if (onSuccess != null) {
                    onSuccess(data);
                }
            } else {
				if (onFail != null) {
					onFail(errorCode);
				}
			}
		}, showWaiting));
	}
}
