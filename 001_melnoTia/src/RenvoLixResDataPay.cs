/*
 * Holds one payment record as plain strings plus two string dictionaries, filled once through the
 * constructor and read back through getters. No value is parsed, checked or changed on the way in
 * or out. There are no setters, but the two dictionaries are shared by reference with whoever
 * passed them in.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

namespace melnoTia {
	public class RenvoLixResDataPay {

		/// <summary>
		/// Each default equal to the field's own name never survives construction: the only
		/// constructor overwrites all twenty string fields.
		/// </summary>
		private string server_id = "server_id";
		private string role_id = "role_id";
		private string pay_amount = "pay_amount";
		private string product_name = "product_name";
		private string product_id = "product_id";
		private string pay_time = "pay_time";
		private string order_id = "order_id";
		private string role_grade = "role_grade";
		private string channel_id = "channel_id";
		private string order_amount = "order_amount";
		private string pay_status = "pay_status";
		private string renvolix_uid = "renvolix_uid";
		private string game_uid = "game_uid";

		private string product_count = "product_count";
		private string app_data = "app_data";
		private string role_name = "role_name";
		private string role_balance = "role_balance";
		private string currency_type = "currency_type";
		private string app_id = "app_id";
		private string sdk_id = "sdk_id";
		/// <summary>
		/// These empty dictionaries are discarded by the constructor, which stores the caller's
		/// references instead. Passing null leaves the field null, and getCommon or getExtra then
		/// returns null.
		/// </summary>
		private Dictionary<string, string> common = new Dictionary<string, string>();
		private Dictionary<string, string> extra = new Dictionary<string, string>();

		/// <summary>
		/// The parameter order differs from the field declaration order. For example, order_id
		/// comes first here and server_id seventh, so positional callers must follow this list, not
		/// the fields above.
		/// </summary>
		public RenvoLixResDataPay(string order_id, string order_amount, string pay_status, string pay_time, string renvolix_uid, string game_uid, string server_id, string product_id,
			string product_count, string product_name, string app_data, string role_id, string role_name, string role_grade, string role_balance, string pay_amount, string currency_type,
			string app_id, string sdk_id, string channel_id, 
			Dictionary<string, string> common, Dictionary<string, string> extra) {
			this.order_id = order_id;
			this.order_amount = order_amount;
			this.pay_status = pay_status;
			this.pay_time = pay_time;
			this.renvolix_uid = renvolix_uid;
			this.game_uid = game_uid;
			this.server_id = server_id;
			this.product_id = product_id;
			this.product_count = product_count;
			this.product_name = product_name;
			this.app_data = app_data;
			this.role_id = role_id;
			this.role_name = role_name;
			this.role_grade = role_grade;
			this.role_balance = role_balance;
			this.pay_amount = pay_amount;
			this.currency_type = currency_type;
			this.app_id = app_id;
			this.sdk_id = sdk_id;
			this.channel_id = channel_id;
			// Only the reference is stored, so later changes the caller makes to either dictionary
			// show through getCommon and getExtra.
			this.common = common;
			this.extra = extra;
		}

		public string getOrderID() {
			return order_id;
		}

		/// <summary>
		/// Amounts, counts and times come back as the raw strings passed in. Any numeric or date
		/// conversion is the caller's job.
		/// </summary>
		public string getOrderAmount() {
			return order_amount;
		}

		public string getPayStatus() {
			return pay_status;
		}

		public string getPayTime() {
			return pay_time;
		}

		public string getRenvolixUid() {
			return renvolix_uid;
		}

		public string getGameUid() {
			return game_uid;
		}

		public string getServerId() {
			return server_id;
		}

		public string getProductId() {
			return product_id;
		}
		public string getProductCount() {
			return product_count;
		}
		public string getProductName() {
			return product_name;
		}

		public string getAppData() {
			return app_data;
		}

		public string getRoleId() {
			return role_id;
		}
		public string getRoleName() {
			return role_name;
		}
		public string getRoleGrade() {
			return role_grade;
		}
		public string getRoleBalance() {
			return role_balance;
		}

		public string getPayAmount() {
			return pay_amount;
		}

		public string getCurrencyType() {
			return currency_type;
		}

		public string getAppId() {
			return app_id;
		}

		public string getSdkId() {
			return sdk_id;
		}

		public string getChannelId() {
			return channel_id;
		}

		/// <summary>
		/// Returns the held instance itself, so edits by a reader change this record's data for
		/// every other reader.
		/// </summary>
		public Dictionary<string, string> getCommon() {
			return common;
		}

		public Dictionary<string, string> getExtra() {
			return extra;
		}

	}
}
