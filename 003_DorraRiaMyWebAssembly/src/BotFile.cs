/*
 * Holds a bot's variables, nodes, responses and options as lists and round-trips the whole object
 * to a file through XmlSerializer. Write serializes this instance as indented UTF-8 and closes the
 * writer in finally even if serialization throws. Read deserializes a new instance from a path.
 * XmlSerializer handles public read/write properties and fields, so the private lists reach the
 * XML only through these get/set properties.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace DorraRia.MyWebAssembly 
{
	public class BotFile
	{
		List<Variable> lstVariables;
		List<Node> lstNodes;
		List<Response> lstResponses;
		BotOptions botOptions;
	
		public BotFile()
		{
			this.lstVariables = new List<Variable>();
			this.lstNodes = new List<Node>();
			this.lstResponses = new List<Response>();
			botOptions = new BotOptions();
		}

		public BotOptions BotSettings
		{
			get {return this.botOptions;}
			set {this.botOptions = value;}
		}
		
		public List<Response> Responses
		{
			get {return this.lstResponses;}
			set {this.lstResponses = value;}
		}
		public List<Node> Nodes
		{
			get {return this.lstNodes;}
			set {this.lstNodes = value;}
		}
		public List<Variable> Variables
		{
			get {return this.lstVariables;}
			set {this.lstVariables = value;}
		}
		public bool Write(string filePath)
		{
			XmlTextWriter tw=null;
			try
			{			
				tw = new XmlTextWriter (filePath, System.Text.Encoding.UTF8);
				tw.Formatting = Formatting.Indented;
				tw.Indentation = 5;

				XmlSerializer serializer = new XmlSerializer(typeof(BotFile));
				
				serializer.Serialize(tw,this);
				return true;
			}
			finally
			{
				if (tw!=null)
					tw.Close();
			}
		}

		static public BotFile Read(string filePath)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(BotFile));
			using (XmlTextReader reader = new XmlTextReader(filePath))
			{
				reader.XmlResolver = null;
				return (BotFile)serializer.Deserialize(reader);
			}
		}

	}
}
