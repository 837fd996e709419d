/*
 * Loads the unknown-response log that sits beside a bot file, with the same name but ending in
 * .blog, into a list of BLog entries. Read walks the BotLog root and hands each UResponse element
 * to ReadUResponse. It stops at the root's end tag, and BLogs exposes what was collected.
 */
using System;
using System.Collections;
using System.Xml;

namespace DorraRia.MyWebAssembly
{
	public class BLogReader
	{
		XmlTextReader rdr;
		string filePath = "";
		private ArrayList _blogs = new ArrayList();


		public BLogReader(string filePath)
		{
			// The extension after the last dot is replaced, so "bot.xml" becomes "bot.blog". A
			// path with no dot makes Substring(0, -1) throw.
			this.filePath = filePath.Substring(0,filePath.LastIndexOf("."))+".blog";
		}

		public void Read()
		{
			rdr = new XmlTextReader(filePath);
			rdr.XmlResolver = null;
			rdr.WhitespaceHandling= WhitespaceHandling.None;
			rdr.ReadStartElement("BotLog");
			while (true)
			{
				switch(rdr.NodeType)
				{
					case XmlNodeType.Element:
						if(rdr.Name=="UnknownResponses")
						{
							rdr.ReadStartElement("UnknownResponses");
							while(rdr.Name=="UResponse")
							{
								rdr.ReadStartElement("UResponse");
								ReadUResponse();
								rdr.ReadEndElement();
							}
							if(rdr.Name=="UnknownResponses")
								rdr.ReadEndElement();
						}
						else
						{
							rdr.Close();
							throw new Exception("Unknown data format or corrupt file.");
						}
						break;
					case XmlNodeType.EndElement:
					default:
						break;
				}
				if(rdr.NodeType==XmlNodeType.EndElement)
					break;
			}
			rdr.Close();
		}

		private void ReadUResponse()
		{
			BLog blog = new BLog();
			while(true)
			{
				if(rdr.Name=="rspTxt")
				{
					blog.rspTxt = rdr.ReadString();
				}
				else if(rdr.Name=="FromNode")
				{
					blog.FromNode = rdr.ReadString();
				}
				else
					break;
				rdr.Read();
			}
			_blogs.Add(blog);
		}
		public ArrayList BLogs
		{
			get{return _blogs;}
			set{_blogs = value;}
		}
	}
}
