using System;

namespace DorraRia.MyWebAssembly
{
	/// <summary>
	/// This is a statement of conditions required for the Response
	/// to be transited.
	/// </summary>
	public class Statement
	{
		public string Var1 = "";
		public string Var2 = "";

		public Statement()
		{
		}

		public Statement(String Var1, String Var2)
		{
			this.Var1 = Var1;
			this.Var2 = Var2;
		}

		/// <summary>
		/// Display form, e.g. ("age","5") gives "age = 5".
		/// </summary>
		public override string ToString()
		{
			return Var1+" = "+Var2;
		}

	}
}
