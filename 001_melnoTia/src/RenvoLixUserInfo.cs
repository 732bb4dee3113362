namespace melnoTia
{
	/// <summary>
	/// The channel account a login callback names.
	/// </summary>
	public class RenvoLixUserInfo
	{
		private string uid;

		public RenvoLixUserInfo(string uid)
		{
			this.uid = uid;
		}

		public string getUid()
		{
			return uid;
		}
	}
}
