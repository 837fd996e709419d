/*
 * Holds one bot variable as a name and value pair, both defaulting to empty strings.
 */
using System;

namespace DorraRia.MyWebAssembly
{
	public class Variable
	{
		public string varName = "";
		public string varValue = "";

		public Variable()
		{
		}

		public Variable(String varName, String varValue)
		{
			this.varName = varName;
			this.varValue = varValue;
		}
	}
}
