namespace melnoTia
{
	/// <summary>
	/// What a user callback (init, login, logout, exit, ...) reports; the number travels as
	/// "action" in the callback data.
	/// </summary>
	public enum RenvoLixUserAction
	{
		INIT_SUCCESS = 1,
		INIT_FAIL,
		LOGIN_SUCCESS,
		LOGIN_FAIL,
		LOGIN_CANCEL,
		LOGIN_EXCEPTION,
		SWITCH_ACCOUNT_SUCCESS,
		LOGOUT_SUCCESS,
		LOGOUT_FAIL,
		EXIT_SUCCESS,
		EXIT_FAIL,
		EXIIT_CANCEL,
		EXIT_NO_UI,
		REGISTER_SUCCESS,
		REGISTER_FAIL,
		BBS_LOGIN_SUCCESS,
		BBS_LOGIN_FAIL,
		TOKEN_INVALID,
		SINGLE_ACCOUNT_EXIT_FORCED,

		/// <summary>
		/// Other names the game gives the init callback's value: SDKCallback passes INIT_SUCCESS on,
		/// RenvoLixTools passes Action_LoginSucceed when the SDK is already set up, and SplashScene
		/// binds its login buttons on SDK_INIT_SUCCESS. All three mean "ready to log in".
		/// </summary>
		SDK_INIT_SUCCESS = INIT_SUCCESS,
		Action_LoginSucceed = INIT_SUCCESS,
	}
}
