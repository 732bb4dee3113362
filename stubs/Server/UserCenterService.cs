// Stand-in for the user center (/uc/): accounts kept in memory, a new ticket and session key at
// every login. Passwords arrive as md5 sums (DraroMex.UserCenter) and are kept as such.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Server
{
    public class UserCenterService : IServiceHandler
    {
        public const int ErrorBadRequest = 1001;
        public const int ErrorNameTaken = 1002;
        public const int ErrorWrongLogin = 1003;
        public const int ErrorBadTicket = 1004;
        public const int ErrorPasswordsDiffer = 1005;

        class Account
        {
            public int Uid;
            public string UserName, Password, Email, Ticket, SessionKey;
        }

        readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
        int m_nextUid = 10001;

        public Reply Handle(string action, string body)
        {
            JsonNode request = body == "" ? new JsonObject() : JsonNode.Parse(body);
            string userName = Field(request, "userName");
            string password = Field(request, "password");
            Account account;
            switch (action)
            {
                case "register":
                    if (userName == "" || password == "") return Reply.Error(ErrorBadRequest, "User name and password are required.");
                    if (password != Field(request, "password2")) return Reply.Error(ErrorPasswordsDiffer, "The two passwords differ.");
                    if (m_accounts.ContainsKey(userName)) return Reply.Error(ErrorNameTaken, "This user name is taken.");
                    account = new Account { Uid = m_nextUid++, UserName = userName, Password = password, Email = Field(request, "email") };
                    m_accounts[userName] = account;
                    return Login(account);
                case "login":
                    if (!m_accounts.TryGetValue(userName, out account) || account.Password != password)
                        return Reply.Error(ErrorWrongLogin, "Wrong user name or password.");
                    return Login(account);
                case "ticketLogin":
                    string ticket = Field(request, "ticket");
                    foreach (Account a in m_accounts.Values)
                        if (ticket != "" && a.Ticket == ticket) return Login(a);
                    return Reply.Error(ErrorBadTicket, "The saved login has expired; please log in.");
                case "modifyPassword":
                    if (!m_accounts.TryGetValue(userName, out account) || account.Password != password)
                        return Reply.Error(ErrorWrongLogin, "Wrong user name or password.");
                    string newPassword = Field(request, "newPassword");
                    if (newPassword != Field(request, "password2")) return Reply.Error(ErrorPasswordsDiffer, "The two passwords differ.");
                    account.Password = newPassword;
                    return Reply.Ok(new JsonObject { ["userName"] = userName });
            }
            return null;
        }

        /// <summary>The user-center id of a logged-in session key (the game header's "sk"), or null.</summary>
        public int? UidOfSessionKey(string sessionKey)
        {
            foreach (Account a in m_accounts.Values)
                if (a.SessionKey == sessionKey) return a.Uid;
            return null;
        }

        /// <summary>A login replaces the account's ticket and session key.</summary>
        static Reply Login(Account account)
        {
            account.Ticket = Guid.NewGuid().ToString("N");
            account.SessionKey = Guid.NewGuid().ToString("N");
            return Reply.Ok(new JsonObject
            {
                ["uid"] = account.Uid,
                ["userName"] = account.UserName,
                ["ticket"] = account.Ticket,
                ["sk"] = account.SessionKey,
            });
        }

        static string Field(JsonNode request, string key)
        {
            JsonNode value = request[key];
            return value == null ? "" : value.GetValue<string>();
        }
    }
}
