using UnityEngine;
using LitJson;

namespace melnoTia
{
	/// <summary>
	/// The bridge to the native channel SDK. No channel SDK is on this machine, so it answers as on a
	/// phone without one: no channel id, no function supported, and init, login and pay report
	/// failure to the callback object and handlers named at init.
	/// </summary>
	public class MelnoTia3D
	{
		private static MelnoTia3D s_instance;

		/// <summary>
		/// Before init, results go to the object and handlers the game registers (RenvoLixTools.Init).
		/// </summary>
		private RenvoLixInitInfo m_info;

		private MelnoTia3D()
		{
			m_info = new RenvoLixInitInfo();
			m_info.setGameObjectUserCallBack("UI Root");
			m_info.setUserCallBackFun("RenvoLixUserCallback");
			m_info.setGameObjectPayCallBack("UI Root");
			m_info.setPayCallBackFun("RenvoLixPayCallback");
		}

		public static MelnoTia3D getInstance()
		{
			if (s_instance == null)
			{
				s_instance = new MelnoTia3D();
			}
			return s_instance;
		}

		public void init(RenvoLixInitInfo info)
		{
			m_info = info;
			Send(m_info.getGameObjectUserCallBack(), m_info.getUserCallBackFun(), (int)RenvoLixUserAction.INIT_FAIL);
		}

		public void login(string param)
		{
			Send(m_info.getGameObjectUserCallBack(), m_info.getUserCallBackFun(), (int)RenvoLixUserAction.LOGIN_FAIL);
		}

		/// <summary>
		/// Nothing is ever paid here.
		/// </summary>
		public void pay(RenvoLixPayInfo info)
		{
			Debug.Log("melnoTia pay " + info);
			Send(m_info.getGameObjectPayCallBack(), m_info.getPayCallBackFun(), (int)RenvoLixPayAction.PAY_ERROR);
		}

		public void call(RenvoLixCallFunInfo info)
		{
			Debug.Log("melnoTia call not supported: " + info);
		}

		public bool isSupported(string func)
		{
			return false;
		}

		/// <summary>
		/// Values the channel package defines (such as SSDK_CHANNEL_ID); a phone without one has
		/// none, so every key gives an empty string.
		/// </summary>
		public string getUserDefinedValue(string key)
		{
			return string.Empty;
		}

		/// <summary>
		/// Releases the lock the SDK keeps while a payment is open; no payment stays open here.
		/// </summary>
		public void resetPay()
		{
		}

		private void Send(string objectName, string method, int action)
		{
			JsonData error = new JsonData();
			error["code"] = action;
			error["msg"] = "no channel SDK";
			JsonData data = new JsonData();
			data["action"] = action;
			data["error"] = error;

			GameObject receiver = GameObject.Find(objectName);
			if (receiver == null)
			{
				Debug.Log("melnoTia: no callback object " + objectName);
				return;
			}
			receiver.SendMessage(method, data.ToJson());
		}
	}
}
