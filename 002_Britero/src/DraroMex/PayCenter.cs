using System.Collections.Generic;
using LitJson;

namespace DraroMex
{
    /// <summary>
    /// The pay center client: keeps the pay items. Payment itself goes through the channel SDK.
    /// </summary>
    public class PayCenter
    {
        private static PayCenter s_instance;
        private string m_url;

        public static PayCenter Instance {
            get {
                if (s_instance == null) {
                    s_instance = new PayCenter();
                }
                return s_instance;
            }
        }

        public List<PayItem> PayItems { get; private set; }

        private PayCenter()
        {
            PayItems = new List<PayItem>();
        }

        public void Init(string url)
        {
            m_url = url;
        }

        /// <summary>
        /// Refreshes PayItems from {"payItems":[...]}; the handler gets every answer.
        /// </summary>
        public void GetPayItemNew(HttpUtils.ResponseHandler handler)
        {
            PCHttpClient.Request(m_url, "getPayItems", new JsonData(), delegate(int code, JsonData data, string msg) {
                if (code == 0) {
                    PayItems.Clear();
                    JsonData items = data["payItems"];
                    for (int i = 0; i < items.Count; i++) {
                        PayItems.Add(new PayItem(items[i]));
                    }
                }
                handler(code, data, msg);
            });
        }
    }
}
