using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace DraroMex
{
    /// <summary>
    /// The app center client. AppStart asks for everything the game needs before login: the app
    /// update state, the game servers, the user/pay center addresses and the resource update.
    /// It also keeps on the phone the saved login, the current server and the servers chosen
    /// before.
    /// </summary>
    public class AppCenter
    {
        private const string kSavedUserName = "appcenter_user_name";
        private const string kSavedUserTicket = "appcenter_user_ticket";
        private const string kCurrentServer = "appcenter_current_server";
        private const string kLoginedServers = "appcenter_logined_servers";

        private static AppCenter s_instance;
        private string m_url;

        public static AppCenter Instance {
            get {
                if (s_instance == null) {
                    s_instance = new AppCenter();
                }
                return s_instance;
            }
        }

        public static string Agent { get; private set; }

        public static string Channel { get; private set; }

        /// <summary>
        /// {"updateState":0|1|2,"url":"..."}: 1 offers a new version, 2 requires it; url is its
        /// download page.
        /// </summary>
        public JsonData AppUpdateInfo { get; private set; }

        /// <summary>
        /// Each server is {"subServerId":N,"name":"...","url":"...","noticeUrl":"..."}.
        /// </summary>
        public JsonData GameServers { get; private set; }

        /// <summary>
        /// The servers chosen before, the last chosen at the end.
        /// </summary>
        public List<JsonData> LoginedServers { get; private set; }

        /// <summary>
        /// Null when there is no server.
        /// </summary>
        public JsonData CurrentServer { get; private set; }

        /// <summary>
        /// [{"url":rc list address,"md5":its sum}], empty when there is nothing to update.
        /// </summary>
        public JsonData ResourceUpdate { get; private set; }

        public string UCUrl { get; private set; }

        public string PayUrl { get; private set; }

        public string CSUrl { get; private set; }

        public string RenvoLixUserUrl { get; private set; }

        private AppCenter()
        {
            LoginedServers = new List<JsonData>();
        }

        public void Init(string url, string agent, string channel)
        {
            m_url = url;
            Agent = agent;
            Channel = channel;
        }

        public void AppStart(string version, int serverId, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            JsonData param = new JsonData();
            param["version"] = version;
            param["serverId"] = serverId;
            param["agent"] = Agent;
            param["channel"] = Channel;
            HttpUtils.Post(m_url + "appStart", param, delegate(JsonData data) {
                AppUpdateInfo = data["appUpdate"];
                GameServers = data["servers"];
                ResourceUpdate = data["resourceUpdate"];
                UCUrl = (string)data["ucUrl"];
                PayUrl = (string)data["payUrl"];
                CSUrl = (string)data["csUrl"];
                RenvoLixUserUrl = (string)data["renvoLixUserUrl"];
                LoadServers();
                onSuccess(data);
            }, onFail);
        }

        public void SetCurrentServer(JsonData server)
        {
            CurrentServer = server;
            LoginedServers.Remove(server);
            LoginedServers.Add(server);

            List<string> ids = new List<string>();
            foreach (JsonData s in LoginedServers) {
                ids.Add(s["subServerId"].ToString());
            }
            PlayerPrefs.SetInt(kCurrentServer, (int)server["subServerId"]);
            PlayerPrefs.SetString(kLoginedServers, string.Join(",", ids));
            PlayerPrefs.Save();
        }

        public string GetSavedUserName()
        {
            return PlayerPrefs.GetString(kSavedUserName, string.Empty);
        }

        public string GetSavedUserTicket()
        {
            return PlayerPrefs.GetString(kSavedUserTicket, string.Empty);
        }

        public void SaveUserLoginInfo(string userName, string ticket)
        {
            PlayerPrefs.SetString(kSavedUserName, userName);
            PlayerPrefs.SetString(kSavedUserTicket, ticket);
            PlayerPrefs.Save();
        }

        public void DownloadNewVersion()
        {
            Application.OpenURL((string)AppUpdateInfo["url"]);
        }

        /// <summary>
        /// Matches the saved server choices against the new list: the saved current server if it
        /// is still there, else the last (newest) one.
        /// </summary>
        private void LoadServers()
        {
            LoginedServers.Clear();
            foreach (string id in PlayerPrefs.GetString(kLoginedServers, string.Empty).Split(',')) {
                JsonData server = FindServer(id);
                if (server != null) {
                    LoginedServers.Add(server);
                }
            }
            CurrentServer = FindServer(PlayerPrefs.GetInt(kCurrentServer, 0).ToString());
            if (CurrentServer == null && GameServers.Count > 0) {
                CurrentServer = GameServers[GameServers.Count - 1];
            }
        }

        private JsonData FindServer(string subServerId)
        {
            for (int i = 0; i < GameServers.Count; i++) {
                if (GameServers[i]["subServerId"].ToString() == subServerId) {
                    return GameServers[i];
                }
            }
            return null;
        }
    }
}
