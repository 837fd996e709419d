using System;

namespace DorraRia.MyWebAssembly
{
	/// <summary>
	/// this is the log that is triggered when a response is unknown
	/// </summary>
	public class BLog
	{
		/// <summary>
		/// Exposed through FromNode, which the log reader and writer use.
		/// </summary>
		private string fromNode;
		/// <summary>
		/// Escaped by BLogWriter.WriteLog before it is added to the log document.
		/// </summary>
		public string rspTxt;

		public BLog()
		{
		}

		public BLog(String fromNode, string rspTxt)
		{
			this.fromNode = fromNode;
			this.rspTxt = rspTxt;
		}

		public string FromNode
		{
			set {this.fromNode=value;}
			get {return this.fromNode;}
		}
	}
}
