/*
 * Keeps the purchase fields as strings in one dictionary under fixed key names, and turns them
 * into a JSON object only when ToString is called, which is what MelnoTia3D.pay writes to the log.
 */
using System.Collections.Generic;
using LitJson;

namespace melnoTia
{
	/// <summary>
	/// One purchase handed to the channel SDK. Values are kept as given, under the key names the
	/// pay result (RenvoLixResDataPay) uses.
	/// </summary>
	public class RenvoLixPayInfo
	{
		/// <summary>
		/// Only keys whose setters were called are present, and calling a setter again replaces the
		/// earlier value.
		/// </summary>
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public void setAppData(string appData) { values["app_data"] = appData; }
		public void setUid(string uid) { values["renvolix_uid"] = uid; }
		public void setServerId(string serverId) { values["server_id"] = serverId; }
		public void setRoleName(string roleName) { values["role_name"] = roleName; }
		public void setRoleId(string roleId) { values["role_id"] = roleId; }
		public void setRoleGrade(string roleGrade) { values["role_grade"] = roleGrade; }
		public void setRoleBalance(string roleBalance) { values["role_balance"] = roleBalance; }
		public void setProductName(string productName) { values["product_name"] = productName; }
		public void setProductId(string productId) { values["product_id"] = productId; }
		public void setProductCount(string productCount) { values["product_count"] = productCount; }
		public void setOrderAmount(string orderAmount) { values["order_amount"] = orderAmount; }
		public void setGameUid(string gameUid) { values["game_uid"] = gameUid; }

		public override string ToString()
		{
			// Writes only the keys that were set; for example, setUid("7") alone gives
			// {"renvolix_uid":"7"}.
			return JsonMapper.ToJson(values);
		}
	}
}
