/*
 * Keeps the .blog log of unknown responses for a bot file, creating it with an empty
 * BotLog/UnknownResponses skeleton when absent and loading it into an XmlDocument. WriteLog
 * appends one UResponse to that document and saves the whole file, but only while FailureLogging
 * is true, and it starts false. Write instead rewrites the file from the BLogs list, apart from
 * the loaded document.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;

namespace DorraRia.MyWebAssembly
{
	public class BLogWriter
	{
		XmlTextWriter writer;
		private bool _failureLogging;
		private Hashtable _variables = new Hashtable();
		private string filePath = "";
		private ArrayList _blogs = new ArrayList();

		#region

		private XmlDocument dom = new XmlDocument();
		private string blogXML = "<BotLog><UnknownResponses></UnknownResponses></BotLog>";


		#endregion

		public BLogWriter(string filePath)
		{
			this._failureLogging = false;
			// Same path rule as the reader: "bot.xml" becomes "bot.blog".
			this.filePath = filePath.Substring(0,filePath.LastIndexOf(".")) + ".blog";
			if(!System.IO.File.Exists(this.filePath))
			{
				System.IO.StreamWriter blogFile = new System.IO.StreamWriter(this.filePath);
				blogFile.WriteLine(this.blogXML);
				blogFile.Flush();
				blogFile.Close();
			}
			this.dom.XmlResolver = null;
			this.dom.Load(this.filePath);
		}

			
		public void WriteLog(BLog blog) 
		{
			if(FailureLogging)
			{
				XmlNode unknownResp = dom.CreateNode(XmlNodeType.Element, "UResponse", "");
				// Both values are escaped before being spliced into markup, so text such as "a<b"
				// stays character data instead of being parsed as a tag.
				string temp = "<rspTxt>" + System.Security.SecurityElement.Escape(blog.rspTxt) + "</rspTxt><FromNode>" + System.Security.SecurityElement.Escape(blog.FromNode) + "</FromNode>";
				unknownResp.InnerXml = temp;
				XmlNode unknownResps = dom.SelectSingleNode("/BotLog/UnknownResponses");
				unknownResps.AppendChild(unknownResp);
				// Saving on each call keeps the file current after every logged entry.
				dom.Save(filePath);
			}
						

		}

		public bool FailureLogging
		{
			set {this._failureLogging = value;}
			get {return this._failureLogging;}
		}
		
		public void Write()
		{
			writer = new XmlTextWriter(filePath,Encoding.UTF8);
			writer.Formatting=Formatting.Indented;
			writer.Indentation=5;

			writer.WriteStartElement("BotLog");
			writer.WriteStartElement("UnknownResponses");
			for(int i = 0;i<this._blogs.Count;i++)
			{
				writer.WriteStartElement("UResponse");

				writer.WriteElementString("rspTxt",((BLog)_blogs[i]).rspTxt);
				writer.WriteElementString("FromNode",((BLog)_blogs[i]).FromNode);					
				
				
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.Flush();
			writer.Close();

		}

		public ArrayList BLogs
		{
			set {_blogs = value;}
			get {return this._blogs;}
		}


	}
}
