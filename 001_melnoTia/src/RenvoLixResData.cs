using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace melnoTia
{
	/// <summary>
	/// One callback from the bridge, read from its JSON text:
	/// {"action":N, "error":{"code":N,"msg":"..."}, "user":{"uid":"..."}, "extra":{"key":"value"}}.
	/// Only "action" is always there.
	/// </summary>
	public class RenvoLixResData
	{
		private JsonData data;

		public RenvoLixResData(string data)
		{
			this.data = JsonMapper.ToObject(data);
		}

		/// <summary>
		/// Null when the callback reports no error.
		/// </summary>
		public RenvoLixError getError()
		{
			if (!((IDictionary)data).Contains("error"))
				return null;
			JsonData error = data["error"];
			return new RenvoLixError((int)error["code"], (string)error["msg"]);
		}

		public RenvoLixUserAction getUserAction()
		{
			return (RenvoLixUserAction)(int)data["action"];
		}

		public RenvoLixPayAction getPayAction()
		{
			return (RenvoLixPayAction)(int)data["action"];
		}

		public RenvoLixUserInfo getUserInfo()
		{
			if (!((IDictionary)data).Contains("user"))
				return new RenvoLixUserInfo(string.Empty);
			return new RenvoLixUserInfo((string)data["user"]["uid"]);
		}

		public Dictionary<string, string> getExtraPart()
		{
			Dictionary<string, string> extra = new Dictionary<string, string>();
			if (((IDictionary)data).Contains("extra"))
			{
				foreach (string key in ((IDictionary)data["extra"]).Keys)
				{
					extra[key] = (string)data["extra"][key];
				}
			}
			return extra;
		}
	}
}
