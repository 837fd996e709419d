using System.Collections.Generic;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// contains Nodes and Response objects representing the Chatbot AIML
	/// </summary>
	public static class DataSource
	{
		/// <summary>
		/// Dirty flag shared by the editing controls: CtlLine and ELabel set it after each edit.
		/// </summary>
		public static bool BotChanged { get; set; }
		/// <summary>
		/// All forms read and change these same static dictionaries, so an edit made in one form is
		/// seen by every other form.
		/// </summary>
		private static Dictionary<string, CtlNode> nodes = new Dictionary<string, CtlNode>();
		private static Dictionary<string, Line> lines = new Dictionary<string, Line>();
		private static Dictionary<string, string> vars = new Dictionary<string, string>();

		/// <summary>
		/// Returns null for an unknown id instead of throwing, unlike indexing the dictionaries
		/// directly.
		/// </summary>
		public static string GetVariable(string id)
		{
			string result = null;
			vars.TryGetValue(id, out result);
			return result;
		}
		public static CtlNode GetNode(string id)
		{
			CtlNode result = null;
			nodes.TryGetValue(id, out result);
			return result;
		}
		public static Line GetResponse(string id)
		{
			Line result = null;
			lines.TryGetValue(id, out result);
			return result;
		}
		public static Dictionary<string, CtlNode> Nodes
		{
			get
			{
				return nodes;
			}
		}
		public static Dictionary<string, Line> Responses
		{
			get
			{
				return lines;
			}
		}
		/// <summary>
		/// The setter swaps in a whole new dictionary, so a reference taken earlier keeps pointing
		/// at the old one.
		/// </summary>
		public static Dictionary<string, string> Variables
		{
			get
			{
				return vars;
			}
			set
			{
				vars = value;
			}
		}
		public static string NewResponse()
		{
			string newID = "Response_";
			// Picks the lowest free number: with keys Response_1 and Response_3 (Count 2), i=0
			// finds Response_1 taken and i=1 returns Response_2. Count keys can fill at most Count
			// of the Count+1 candidates, so one is always free.
			for (int i = 0; i <= lines.Count; i++)
			{
				if (!lines.ContainsKey(newID + (i + 1).ToString()))
				{
					newID += (i + 1).ToString();
					break;
				}
			}
			return newID;
		}
		internal static string NewNode()
		{
			string newID = "Node_";
			for (int i = 0; i <= nodes.Count; i++)
			{
				if (!nodes.ContainsKey(newID + (i + 1).ToString()))
				{
					newID += (i + 1).ToString();
					break;
				}
			}
			return newID;
		}
		public static BotOptions botOptions = new MyWebAssembly.BotOptions();
		// end class
	}
}
