// Stand-in for the app center (/app/): the start answer (app update state, the one game server,
// the user/pay center and other addresses, the resource update), the resource-update files, and
// plain pages for the addresses the game only opens (notice, customer service, download).
using System.Text.Json.Nodes;

namespace Server
{
    public class AppCenterService : IServiceHandler
    {
        readonly string m_baseUrl;

        public AppCenterService(string baseUrl, int updateState, ResourceUpdateSet update)
        {
            m_baseUrl = baseUrl;
            UpdateState = updateState;
            Update = update;
        }

        /// <summary>The app update state it answers: 0 none, 1 offered, 2 required.</summary>
        public int UpdateState { get; set; }

        /// <summary>The resource-update set it offers; null for none.</summary>
        public ResourceUpdateSet Update { get; set; }

        public Reply Handle(string action, string body)
        {
            switch (action)
            {
                case "appStart": return Reply.Ok(StartAnswer());
                case "notice": return Reply.Text("<html><body>Notice: the server stand-in has no news.</body></html>", "text/html; charset=utf-8");
                case "cs": return Reply.Text("<html><body>Customer service: none here.</body></html>", "text/html; charset=utf-8");
                case "download": return Reply.Text("<html><body>New version: none here.</body></html>", "text/html; charset=utf-8");
            }
            if (Update != null && action.StartsWith("res/"))
            {
                byte[] file = Update.Get(action.Substring("res/".Length));
                return file == null ? null : Reply.Bytes(file);
            }
            return null;
        }

        JsonObject StartAnswer()
        {
            // Two entries, both this program's game server, so that there is a server to choose.
            var servers = new JsonArray();
            for (int id = 1; id <= 2; id++)
                servers.Add(new JsonObject
                {
                    ["subServerId"] = id,
                    ["name"] = "Stand-in " + id,
                    ["url"] = m_baseUrl + "game/",
                    ["noticeUrl"] = m_baseUrl + "app/notice",
                });
            var resourceUpdate = new JsonArray();
            if (Update != null)
                resourceUpdate.Add(new JsonObject { ["url"] = Update.RcUrl, ["md5"] = Update.RcMd5 });
            return new JsonObject
            {
                ["appUpdate"] = new JsonObject { ["updateState"] = UpdateState, ["url"] = m_baseUrl + "app/download" },
                ["servers"] = servers,
                ["ucUrl"] = m_baseUrl + "uc/",
                ["payUrl"] = m_baseUrl + "pay/",
                ["csUrl"] = m_baseUrl + "app/cs",
                ["renvoLixUserUrl"] = m_baseUrl + "uc/",
                ["resourceUpdate"] = resourceUpdate,
            };
        }
    }
}
