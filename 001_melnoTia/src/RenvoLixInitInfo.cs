/*
 * Holds a set of initialization strings: an app id, a secret, a private key, a request URL, and
 * two object/function name pairs. Each value is stored in a private field and read or replaced
 * through a matching get/set method pair, with no checks and no dependence between fields, so they
 * can be set in any order.
 */
namespace melnoTia
{
	public class RenvoLixInitInfo
	{
		/// <summary>
		/// Every field starts as an empty string rather than null, so a getter returns "" until its
		/// setter runs.
		/// </summary>
		private string appid = string.Empty;
		private string appSecret = string.Empty;
		private string privateKey = string.Empty;
		private string sdkReqUrl = string.Empty;
		private string gameObjectUserCallBack = string.Empty;
		private string userCallBackFun = string.Empty;
		private string gameObjectPayCallBack = string.Empty;
		private string payCallBackFun = string.Empty;


		/// <summary>
		/// The user pair and the pay pair each consist of two separate strings, and each string is
		/// set independently.
		/// </summary>
		public string getGameObjectUserCallBack()
		{
			return gameObjectUserCallBack;
		}
		
		
		
		public void setGameObjectUserCallBack(string gameObjectUserCallBack)
		{
			this.gameObjectUserCallBack = gameObjectUserCallBack;
		}
		
		
		
		public string getUserCallBackFun()
		{
			return userCallBackFun;
		}
		
		
		
		public void setUserCallBackFun(string userCallBackFun)
		{
			this.userCallBackFun = userCallBackFun;
		}
		
		
		
		public string getGameObjectPayCallBack()
		{
			return gameObjectPayCallBack;
		}
		
		
		
		public void setGameObjectPayCallBack(string gameObjectPayCallBack)
		{
			this.gameObjectPayCallBack = gameObjectPayCallBack;
		}
		
		
		
		public string getPayCallBackFun()
		{
			return payCallBackFun;
		}
		
		
		
		public void setPayCallBackFun(string payCallBackFun)
		{
			this.payCallBackFun = payCallBackFun;
		}
		
		
		
		public string getAppId()
		{
			return appid;
		}
		
		
		
		/// <summary>
		/// Setters store the argument exactly as given: null, whitespace or duplicates are not
		/// rejected or trimmed, and a later call overwrites the earlier value.
		/// </summary>
		public void setAppId(string appid)
		{
			this.appid = appid;
		}
		
		
		
		public string getAppSecret()
		{
			return appSecret;
		}
		
		
		
		public void setAppSecret(string appSecret)
		{
			this.appSecret = appSecret;
		}
		
		
		
		public string getPrivateKey()
		{
			return privateKey;
		}
		
		
		
		public void setPrivateKey(string privateKey)
		{
			this.privateKey = privateKey;
		}
		
		
		
		public string getSdkReqUrl()
		{
			return sdkReqUrl;
		}
		
		
		
		/// <summary>
		/// The URL is kept as a plain string and is not parsed or checked for format here.
		/// </summary>
		public void setSdkReqUrl(string sdkReqUrl)
		{
			this.sdkReqUrl = sdkReqUrl;
		}
	}
}
