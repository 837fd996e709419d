/*
 * Writes a bot file as one BOT root with Responses, Variables, Nodes, BotOptions and Designer
 * sections, in that order. It draws on collections the caller assigns through the setters before
 * calling Write. Responses and nodes are Hashtables whose values are cast to Response and Node,
 * and WriteStatements and WriteEvents fill the nested lists inside each response. The element
 * names match those BotReader looks for.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace DorraRia.MyWebAssembly
{
	public class BotWriter
	{
		XmlTextWriter writer;
		private Dictionary<string,string> _variables = new Dictionary<string,string>();
		private Hashtable _nodes = new Hashtable();
		private Hashtable _responses = new Hashtable();
		private BotOptions _botOptions = new BotOptions();
		private Queue _remNodes = new Queue();
		private Queue _remResponses = new Queue();
		/// <summary>
		/// Only a default; the constructor always overwrites it.
		/// </summary>
		private string filePath = "books.xml";

		public BotWriter(string filePath)
		{
			this.filePath=filePath;
		}

		public void Write()
		{
			writer = new XmlTextWriter(filePath,Encoding.UTF8);
			writer.Formatting=Formatting.Indented;
			writer.Indentation=5;

			writer.WriteStartElement("BOT");
			
			//writing responses
			writer.WriteStartElement("Responses");
			// Hashtable enumeration order is unspecified, so responses may appear in any order in
			// the file.
			IDictionaryEnumerator en = _responses.GetEnumerator();
			while(en.MoveNext())
			{				
				Response rsp = (Response) en.Value;
				writer.WriteStartElement("Response");
				// Each Response, Event and Statement element carries a Type attribute naming its
				// kind.
				writer.WriteAttributeString("Type","Response");
				writer.WriteElementString("id",rsp.id);
				writer.WriteElementString("FromNode",rsp.FromNode);
				writer.WriteElementString("ToNode",rsp.ToNode);
				writer.WriteElementString("priority",rsp.priority.ToString());
				// ratio and priority use the current culture's ToString, so a ratio of 0.5 becomes
				// "0,5" under a culture with a comma decimal separator.
				writer.WriteElementString("ratio",rsp.ratio.ToString());

				// The operator is stored by enum member name, which BotReader parses back
				// case-insensitively.
				writer.WriteElementString("rspOperator",rsp.rspOperator.ToString());
			
				writer.WriteElementString("rspTxt",rsp.ResponseText);
				
				//writing statements
				writer.WriteStartElement("Statements");

				WriteStatements(rsp.stats);
				writer.WriteEndElement(); //end statements

				writer.WriteStartElement("Events");
				
				WriteEvents(rsp.events);
				writer.WriteEndElement();
			
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			//end responses



			//writing variables
			writer.WriteStartElement("Variables");
			// The same enumerator variable is reused. A Dictionary enumerator also implements
			// IDictionaryEnumerator, so Key and Value give each variable's name and value.
			en = this._variables.GetEnumerator();
			while(en.MoveNext())
			{
				writer.WriteStartElement("Variable");
			
				writer.WriteElementString("varName",en.Key.ToString());
				writer.WriteElementString("varValue",en.Value.ToString());

				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			//end variables



			//writing nodes
			writer.WriteStartElement("Nodes");
			en = _nodes.GetEnumerator();
			while(en.MoveNext())
			{
				Node node = (Node) en.Value;
				writer.WriteStartElement("Node");
				writer.WriteElementString("ID",node.ID);
				writer.WriteElementString("txtQ",node.txtQ);
				// Booleans are written as "True" or "False", which Boolean.Parse in BotReader
				// accepts.
				writer.WriteElementString("MoveToBase",node.MoveToBase.ToString());
				writer.WriteElementString("MoveToRoot",node.MoveToRoot.ToString());

				writer.WriteStartElement("Location");
				writer.WriteElementString("X",node.Location.X.ToString());
				writer.WriteElementString("Y",node.Location.Y.ToString());				
				writer.WriteEndElement(); // end location

				// Out lines are written before in lines. BotReader accepts either order, since it
				// matches children by element name.
				writer.WriteStartElement("OResponses");
				for(int i = 0; i<node.OutLines.Count; i++)
				{
					writer.WriteElementString("OutID",node.OutLines[i].ToString());
				}
				writer.WriteEndElement(); // end Out lines

				writer.WriteStartElement("IResponses");
				for(int i = 0; i<node.InLines.Count; i++)
				{
					writer.WriteElementString("InID",node.InLines[i].ToString());
				}
				writer.WriteEndElement(); // end In lines

				writer.WriteEndElement();
			}
			
			writer.WriteEndElement(); //end nodes tag




			//writing various bot options
			writer.WriteStartElement("BotOptions");
			writer.WriteElementString("error",this._botOptions.error);
			writer.WriteElementString("botStartNode",this._botOptions.botStartNode);
			writer.WriteElementString("botBaseNode",this._botOptions.botBaseNode);
			writer.WriteElementString("botType",this._botOptions.botType.ToString());
			writer.WriteEndElement();




			//writing designer related information
			writer.WriteStartElement("Designer");

			writer.WriteStartElement("RemovedNodes");
			// ToArray copies the queue front to back without dequeuing, so the queues keep their
			// ids.
			Object [] arrRemNodes = this._remNodes.ToArray();
			for(int i=0;i<arrRemNodes.Length;i++)
			{
				writer.WriteElementString("RemovedNode",arrRemNodes[i].ToString());
			}
			writer.WriteEndElement();
			
			writer.WriteStartElement("RemovedResponses");			
			Object [] arrRemResponses = this._remResponses.ToArray();
			for(int i=0;i<arrRemResponses.Length;i++)
			{
				writer.WriteElementString("RemovedResponse",arrRemResponses[i].ToString());
			}
			writer.WriteEndElement();

			// Closes Designer; the next end closes the BOT root.
			writer.WriteEndElement();
		

			writer.WriteEndElement();
			// The counts come from the Responses, Nodes and Variables properties, which return the
			// same collections that were just written.
			Console.WriteLine("Write complete. \n Responses read = "+this.Responses.Count+
				"\n Nodes read = "+this.Nodes.Count+
				"\n Variables read = "+this.Variables.Count+
				"BO error = "+this._botOptions.error+
				"BO botStartNode = "+this._botOptions.botStartNode);
			// Flush then Close writes out buffered output and releases the file.
			writer.Flush();
			writer.Close();
		}

		private void WriteEvents(List<Event> events)
		{
			for(int i=0;i<events.Count;i++)
			{
				Event eve = events[i];
				writer.WriteStartElement("Event");
				writer.WriteAttributeString("Type","Event");
				writer.WriteElementString("email",eve.email);
				writer.WriteElementString("message",eve.message);
				writer.WriteElementString("type",eve.MType.ToString());
				writer.WriteEndElement();
			}
		}

		private void WriteStatements(List<Statement> stats)
		{
			for(int i=0;i<stats.Count;i++)
			{
				writer.WriteStartElement("Statement");
				writer.WriteAttributeString("Type","Statement");			
				Statement stat = stats[i];
				writer.WriteElementString("Var1",stat.Var1);
				writer.WriteElementString("Var2",stat.Var2);
				writer.WriteEndElement();
			}
		}


		public Hashtable Responses
		{
			set {_responses = value;}
			get {return _responses;}
		}
		public Hashtable Nodes
		{
			set {_nodes = value;}
			get {return _nodes;}
		}
		public Dictionary<string,string> Variables
		{
			set {_variables = value;}
			get {return _variables;}
		}
		public BotOptions botOptions
		{
			set {_botOptions = value;}
			get {return _botOptions;}
		}
		/// <summary>
		/// remNodes and remResponses are write-only; the queues are read only inside Write.
		/// </summary>
		public Queue remNodes
		{
			set {_remNodes = value;}
		}

		public Queue remResponses
		{
			set {_remResponses = value;}
		}
		
	}
}
