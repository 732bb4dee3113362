using System.Collections.Generic;

namespace melnoTia
{
	/// <summary>
	/// One call of a named channel function with its string parameters, in the order added.
	/// </summary>
	public class RenvoLixCallFunInfo
	{
		private List<string> funs = new List<string>();
		private List<string> param = new List<string>();

		public void addFun(string fun)
		{
			funs.Add(fun);
		}

		public void addParam(string value)
		{
			param.Add(value);
		}

		public override string ToString()
		{
			return string.Join(",", funs) + "(" + string.Join(",", param) + ")";
		}
	}
}
