using System.Collections;
using LitJson;

namespace DraroMex
{
    /// <summary>
    /// The user center client: register, log in by name and password or by ticket, change the
    /// password, and hold the logged-in account. Passwords go out as their md5 sum.
    /// </summary>
    public class UserCenter
    {
        private static UserCenter s_instance;
        private string m_url;
        private JsonData m_params;

        public static UserCenter Instance {
            get {
                if (s_instance == null) {
                    s_instance = new UserCenter();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Null until a login or register succeeds, and again after Logout.
        /// </summary>
        public UCUser LoginedUser { get; private set; }

        /// <summary>
        /// param holds fields sent with every request.
        /// </summary>
        public void Init(string url, JsonData param)
        {
            m_url = url;
            m_params = param;
        }

        public void UserLogin(string userName, string password, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            JsonData param = new JsonData();
            param["userName"] = userName;
            param["password"] = HttpUtils.Md5Sum(password);
            Login("login", param, onSuccess, onFail);
        }

        public void UserTicketLogin(string ticket, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            JsonData param = new JsonData();
            param["ticket"] = ticket;
            Login("ticketLogin", param, onSuccess, onFail);
        }

        /// <summary>
        /// A new account is logged in at once.
        /// </summary>
        public void UserRegister(string userName, string password, string password2, string email, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            JsonData param = new JsonData();
            param["userName"] = userName;
            param["password"] = HttpUtils.Md5Sum(password);
            param["password2"] = HttpUtils.Md5Sum(password2);
            param["email"] = email;
            Login("register", param, onSuccess, onFail);
        }

        public void UserModifyPassword(string userName, string password, string newPassword, string password2, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            JsonData param = new JsonData();
            param["userName"] = userName;
            param["password"] = HttpUtils.Md5Sum(password);
            param["newPassword"] = HttpUtils.Md5Sum(newPassword);
            param["password2"] = HttpUtils.Md5Sum(password2);
            Request("modifyPassword", param, onSuccess, onFail);
        }

        /// <summary>
        /// Takes a login answer that came another way (a channel login's app data).
        /// </summary>
        public void SetLogin(JsonData data)
        {
            LoginedUser = new UCUser(data);
        }

        public void Logout()
        {
            LoginedUser = null;
        }

        private void Login(string action, JsonData param, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            Request(action, param, delegate(JsonData data) {
                SetLogin(data);
                onSuccess(data);
            }, onFail);
        }

        private void Request(string action, JsonData param, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            foreach (DictionaryEntry entry in (IDictionary)m_params) {
                param[(string)entry.Key] = (JsonData)entry.Value;
            }
            UCHttpClient.Request(m_url, action, param, onSuccess, onFail);
        }
    }
}
