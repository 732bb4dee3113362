namespace melnoTia
{
	/// <summary>
	/// The error part of a callback: a code and a message.
	/// </summary>
	public class RenvoLixError
	{
		private int code;
		private string msg;

		public RenvoLixError(int code, string msg)
		{
			this.code = code;
			this.msg = msg;
		}

		public string toString()
		{
			return code + ": " + msg;
		}
	}
}
