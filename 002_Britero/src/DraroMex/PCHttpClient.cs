using LitJson;

namespace DraroMex
{
    /// <summary>
    /// Requests to the pay center: POST to its address plus the action name.
    /// </summary>
    public class PCHttpClient
    {
        /// <summary>
        /// Who pays, on which server. Every pay-center request carries these fields, and a payment
        /// hands them to the channel SDK as its app data, so the pay center can credit the player.
        /// </summary>
        public static void FillPayCommonParameters(JsonData param)
        {
            param["agent"] = AppCenter.Agent;
            param["channel"] = AppCenter.Channel;
            param["uid"] = UserCenter.Instance.LoginedUser.UIDString;
            // The user center id and the server find the player (getPlayerByUserCenterId).
            param["serverId"] = (int)AppCenter.Instance.CurrentServer["subServerId"];
        }

        public static void Request(string url, string action, JsonData param, HttpUtils.ResponseHandler handler)
        {
            FillPayCommonParameters(param);
            HttpUtils.Post(url + action, param, handler);
        }
    }
}
