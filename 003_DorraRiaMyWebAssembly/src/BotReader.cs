using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;

namespace DorraRia.MyWebAssembly
{
	/// <summary>
	/// Parses a bot file written by BotWriter into Hashtables keyed by id plus a variable
	/// dictionary.
	/// </summary>
	public class BotReader
	{
		XmlTextReader rdr;
		private Dictionary<string,string> _variables = new Dictionary<string,string>();
		private Hashtable _nodes = new Hashtable();
		private Hashtable _responses = new Hashtable();
		private BotOptions _botOptions = new BotOptions();
		private Queue _remNodes = new Queue();
		private Queue _remResponses = new Queue();
		string filePath = "";

		public BotReader(string filePath)
		{
			this.filePath = filePath;
			
		}

		public void Read()
		{
			try 
			{
				rdr = new XmlTextReader(filePath);
				rdr.XmlResolver = null;
				rdr.WhitespaceHandling= WhitespaceHandling.None;
				// Sections under BOT may come in any order; an unknown section name throws.
				rdr.ReadStartElement("BOT"); //root begin
				while (true)
				{ 
					switch(rdr.NodeType)
					{
						case XmlNodeType.Element: 

						//reading responses
							if(rdr.Name=="Responses")
							{
								rdr.ReadStartElement("Responses");
								//start reading responses
								while(rdr.Name=="Response")
								{
									rdr.ReadStartElement("Response");
									ReadResponse();
									rdr.ReadEndElement();

								}
								// An empty section leaves the reader on its end tag, which must be
								// consumed here.
								if(rdr.Name=="Responses")
									rdr.ReadEndElement();
							}
						//end responses

						//reading variables
							else if(rdr.Name=="Variables")
							{
								rdr.ReadStartElement("Variables");
								while(rdr.Name=="Variable")
								{
									rdr.ReadStartElement("Variable");
									ReadVariable();
									rdr.ReadEndElement();
								}
								if(rdr.Name=="Variables")
									rdr.ReadEndElement();
							}
						//end variables

						//reading nodes
							else if(rdr.Name=="Nodes")
							{
								rdr.ReadStartElement("Nodes");
								//start reading nodes

								while(rdr.Name=="Node")
								{
									rdr.ReadStartElement("Node");
									ReadNode();
									rdr.ReadEndElement();
								}
								if(rdr.Name=="Nodes")
									rdr.ReadEndElement();
							}
						//end reading nodes

						//reading botOptions
							else if(rdr.Name=="BotOptions")
							{
								rdr.ReadStartElement("BotOptions");

								while(true)
								{
									if(rdr.Name=="error")
									{
										_botOptions.error = rdr.ReadString();
									}
									else if(rdr.Name=="botStartNode")
									{
										_botOptions.botStartNode = rdr.ReadString();
									}
									else if(rdr.Name=="botBaseNode")
									{
										_botOptions.botBaseNode = rdr.ReadString();
									}
									else if(rdr.Name=="botType")
									{
										// Case-insensitive parse; an unknown name throws, and the
										// catch below reports it as a corrupt file.
										_botOptions.botType = (BotOptions.BotType)Enum.Parse(typeof(BotOptions.BotType),rdr.ReadString(),true);
									}
									else
										break;
									rdr.Read();
								}

								if(rdr.Name=="BotOptions")
									rdr.ReadEndElement();
							}
						//end reading botOptions

						//reading designer related data
							else if(rdr.Name=="Designer")
							{
								rdr.ReadStartElement("Designer");
								
								if(rdr.Name=="RemovedNodes")
								{
									rdr.ReadStartElement("RemovedNodes");
									while(rdr.Name=="RemovedNode")
									{
										// ReadString leaves the reader on the end tag, and Read
										// moves past it to the next sibling.
										String id = rdr.ReadString();
										rdr.Read();
										// Duplicate ids in the file are collapsed to one queue
										// entry.
										if(!this._remNodes.Contains(id))
											this._remNodes.Enqueue(id);
									}
									if(rdr.Name=="RemovedNodes")
										rdr.ReadEndElement();
								}

								
								if(rdr.Name=="RemovedResponses")
								{
									rdr.ReadStartElement("RemovedResponses");
									while(rdr.Name=="RemovedResponse")
									{
										String rspid = rdr.ReadString();
										rdr.Read();
										if(!this._remResponses.Contains(rspid))
											this._remResponses.Enqueue(rspid);
									}
									if(rdr.Name=="RemovedResponses")
										rdr.ReadEndElement();
								}


								if(rdr.Name=="Designer")
									rdr.ReadEndElement();
							}
							//end reading designer data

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

					// Only the closing BOT tag leaves the reader on an EndElement here, which ends
					// parsing.
					if (rdr.NodeType==XmlNodeType.EndElement)
						break;
				}

				Console.WriteLine("End reading document. vars = "+this._variables.Count
					+ " rsp = "+this._responses.Count
					+ " nodes = "+this._nodes.Count);
				rdr.Close();
			}

			catch
			{
				if(rdr!=null)
					rdr.Close();
				throw new Exception("Unknown data format or corrupt file.");
			}
		}

		/// <summary>
		/// Builds one Event from the children of the current Event element and appends it.
		/// </summary>
		private void ReadEvents(List<Event> events)
		{
			Event ev = new Event();
			while(true)
			{

					
				//the email of the event element is assigned to ev.email
				if(rdr.Name=="email")
				{
					ev.email = rdr.ReadString();
				}
				//then the message of the event element is assigned to ev.message
				else if(rdr.Name=="message")
				{
					ev.message = rdr.ReadString();
				}
				//finally the type of the event element is assigned to ev.MType
				else if(rdr.Name=="type")
				{
					ev.MType = (MessageType)Enum.Parse(typeof (MessageType), rdr.ReadString(), true);
				}
				//if no of the above, then the element that has ended indicates the
				//end of this element, so break
				else
				{
					break;
				}
				rdr.Read();
			}
			//here, the <Event> element is done reading, we can therefore
			//add it to the list of events
			events.Add(ev);
		}
		
		private void ReadVariable()
		{
			Variable variable = new Variable();
			while(true)
			{
				if(rdr.Name=="varName")
				{
					variable.varName = rdr.ReadString();
				}
				else if(rdr.Name=="varValue")
				{
					variable.varValue = rdr.ReadString();
					
				}
				else
					break;
				rdr.Read();
			}
			// A duplicate varName throws from Dictionary.Add.
			this._variables.Add(variable.varName,variable.varValue);
		}
		private void ReadNode()
		{
			Node node = new Node();
			// Sections read with ReadStartElement/ReadEndElement already sit on the next element,
			// so done skips the extra Read that would otherwise step over a sibling.
			Boolean done = false;
			while(true)
			{
				if(rdr.Name=="ID")
				{		
					node.ID = rdr.ReadString();
					Console.WriteLine("Reading node: "+node.ID);
				}
				else if(rdr.Name=="Location")
				{
					rdr.ReadStartElement("Location");
					node.Location = ReadLocation();
					rdr.ReadEndElement();
					done = true;
				}
				else if(rdr.Name=="txtQ")
				{
					node.txtQ = rdr.ReadString();
					done=false;
				}
				else if(rdr.Name=="MoveToBase")
				{
					// Boolean.Parse accepts the "True"/"False" text that BotWriter writes.
					node.MoveToBase = Boolean.Parse(rdr.ReadString());
					done = false;
				}
				else if(rdr.Name=="MoveToRoot")
				{
					node.MoveToRoot = Boolean.Parse(rdr.ReadString());
					done = false;
				}
				else if(rdr.Name=="IResponses") //input responses
				{
					rdr.ReadStartElement("IResponses");
					//start reading ResponseIDs
					while(rdr.Name=="InID")
					{
						if(rdr.Name=="InID")
						{
							node.InLines.Add(rdr.ReadString());
						}
						rdr.Read();
					}
					if(rdr.Name=="IResponses")
						rdr.ReadEndElement();
					done = true;
				}
				else if(rdr.Name=="OResponses") //out responses
				{
					rdr.ReadStartElement("OResponses");
					//start reading ResponseIDs
					while(rdr.Name=="OutID")
					{
						if(rdr.Name=="OutID")
						{
							node.OutLines.Add(rdr.ReadString());
						}
						rdr.Read();
					}
					if(rdr.Name=="OResponses")
						rdr.ReadEndElement();
					done = true;
				}
				else
					break;
				// done holds only for the section just read.
				if(!done)
				{
					rdr.Read();
				}
				done = false;
			}
			// A duplicate or missing node ID throws from Hashtable.Add, and the outer catch
			// reports it as a corrupt file.
			this._nodes.Add(node.ID,node);
		}

		/// <summary>
		/// Same done rule as ReadNode: after Statements or Events no further Read is needed.
		/// </summary>
		private void ReadResponse()
		{
			Response rsp = new Response();
			Boolean done = false;
			while(true)
			{
				//the FromNode is assigned to rsp.FromNode
				if(rdr.Name=="FromNode")
				{
					rsp.FromNode = rdr.ReadString();
				}
				//then the ToNode is assigned to rsp.ToNode
				else if(rdr.Name=="ToNode")
				{
					rsp.ToNode = rdr.ReadString();
				}
				//the priority of the response element is assigned to rsp.priority
				else if(rdr.Name=="priority")
				{
					rsp.priority = int.Parse(rdr.ReadString());
				}
				//the ratio of the response element is assigned to rsp.ratio
				else if(rdr.Name=="ratio")
				{
					rsp.ratio = double.Parse(rdr.ReadString());
				}
				//the id of the response element is assigned to rsp.id
				else if(rdr.Name=="id")
				{
					rsp.id = rdr.ReadString();
				}
				//the operator of the response element is assigned to rsp.rspOperator
				else if(rdr.Name=="rspOperator")
				{
					rsp.rspOperator = (ResponseOperator)Enum.Parse(typeof (ResponseOperator), rdr.ReadString(), true);
				}
				//the responsetext of the response element is assigned to rsp.ResponseText
				else if(rdr.Name=="rspTxt")
				{
					rsp.ResponseText = rdr.ReadString();
				}
				//conditional statements start here
				else if(rdr.Name=="Statements")
				{
					rdr.ReadStartElement("Statements");
					while(rdr.Name=="Statement")
					{
						rdr.ReadStartElement("Statement");
						ReadStats(rsp.stats);
						rdr.ReadEndElement();
					}
					if(rdr.Name=="Statements")
						rdr.ReadEndElement();
				    done = true;
                }
					//event definition begins
				else if(rdr.Name=="Events")
				{
					rdr.ReadStartElement("Events");
					while(rdr.Name=="Event")
					{
						rdr.ReadStartElement("Event");
						ReadEvents(rsp.events);
						rdr.ReadEndElement();
					}
					if(rdr.Name=="Events")
						rdr.ReadEndElement();
					done = true;
				}
				//Event definition ends
				else
					break;
				
				
				//if we are not done, read another element
				if(!done)
				{ 
					rdr.Read();
				}
				done = false;
			}
		
			//here, the <Response> element is done reading, we can therefore
			//add it to the responses
			Responses.Add(rsp.id, rsp);
		}

		private void ReadStats(List<Statement> stats)
		{
			Statement stat = new Statement();
			while(true)
			{					
				//first Var1 of the statement element is assigned to stat.Var1
				if(rdr.Name=="Var1")
				{
					stat.Var1 = rdr.ReadString();
				}
				//then Var2 of the statement element is assigned to stat.Var2
				else if(rdr.Name=="Var2")
				{
					stat.Var2 = rdr.ReadString();
				}
				//if no of the above, then the element that has ended indicates the 
				//end of this element, so break
				else
				{
					break;
				}
				rdr.Read();
			}
			//here, the <Statement> element is done reading, we can therefore
			//add it to the list of statements
			stats.Add(stat);
		}
		
		/// <summary>
		/// A missing X or Y stays 0.
		/// </summary>
		private Point ReadLocation()
		{
			Point newLoc = new Point();
			while(true)
			{
				if(rdr.Name=="X")
				{
					newLoc.X = int.Parse(rdr.ReadString());
				}
				else if(rdr.Name=="Y")
				{
					newLoc.Y = int.Parse(rdr.ReadString());
				}
				else
					break;
				rdr.Read();
			}
			return newLoc;
		}



		public Hashtable Responses
		{
			get {return _responses;}
		}
		public Hashtable Nodes
		{
			get {return _nodes;}
		}
		public Dictionary<string,string> Variables
		{
			get {return _variables;}
		}
		public BotOptions botOptions
		{
			get {return _botOptions;}
		}
		public Queue remNodes
		{
			get {return _remNodes;}
		}

		public Queue remResponses
		{
			get {return _remResponses;}
		}
	}
}
