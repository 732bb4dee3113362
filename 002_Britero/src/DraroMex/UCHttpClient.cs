using LitJson;
using UnityEngine;

namespace DraroMex
{
    /// <summary>
    /// Requests to the user center: POST to its address plus the action name.
    /// </summary>
    public class UCHttpClient
    {
        /// <summary>
        /// The fields that say where a login comes from. Every user-center request carries them,
        /// and a channel login hands them to the channel SDK for its own call.
        /// </summary>
        public static void FillConnectLoginParams(JsonData param)
        {
            param["agent"] = AppCenter.Agent;
            param["channel"] = AppCenter.Channel;
            param["deviceId"] = SystemInfo.deviceUniqueIdentifier;
        }

        public static void Request(string url, string action, JsonData param, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            FillConnectLoginParams(param);
            HttpUtils.Post(url + action, param, onSuccess, onFail);
        }
    }
}
