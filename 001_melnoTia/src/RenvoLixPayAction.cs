namespace melnoTia
{
	/// <summary>
	/// What a pay callback reports; the number travels as "action" in the callback data. The game
	/// also compares it with DraroMex.PayResult codes: 2006 (paying) is the order in process, and
	/// 2008 (needs an order check) has no name here.
	/// </summary>
	public enum RenvoLixPayAction
	{
		PAY_SUCCESS = 2001,
		PAY_ERROR = 2002,
		PAY_CANCEL = 2003,
		PAY_FAIL = 2004,
		PAY_REPEAT = 2005,
		PAY_ORDER_IN_PROCESS = 2006,
		PAY_SERVERDE_ERROR = 2007,
		PAY_PARAM_LSE = 2009,
		NET_ERROR = 2010,
	}
}
