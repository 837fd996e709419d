/*
 * Runs a scripted conversation graph in which nodes hold questions and responses are links between
 * nodes, taken when the user's reply passes the link's ResponseOperator test. initialize must run
 * first: it reads a BotFile from the path unless one was given, and indexes its variables, nodes
 * and responses by id. GetMessage() then returns the start node's question, and
 * GetMessage(response) sends a reply through _getNext, which follows the first matching link by
 * priority and returns the next question with $variables filled in. The walk keeps its position
 * and visited lists in instance fields shared by _getNext, MoveNext and MoveEmpty, so each Bot
 * holds the position of a single conversation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DorraRia.MyWebAssembly
{
	#region Master classes

	public enum MessageType
	{
		Email               = 0,
		InstantMessage      = 1
	}
	
	/// <summary>
	/// Chooses how _getNext compares a reply with a response's text once its $variables are filled
	/// in; both sides are lowercased, and the word operators split the text on spaces and look for
	/// each word as a substring of the reply.
	/// </summary>
	public enum ResponseOperator
	{
		Exact			=	0,
		Contains		=	1,
		DoesntContain	=	2,
		BeginWith		=	3,
		EndWith			=	4,
		AnyOfTheWords	=	5,
		NotAnyOfTheWords	=	6,
		ContainWords	=	7,
		DoesnotContainWords =   8
	}
	#endregion

	public class Bot{
        /// <summary>
        /// Raised by MoveNext with the events list of the link being followed, before the node
        /// changes.
        /// </summary>
        public delegate void botEvent(List<Event> events);
        private BotFile botfile;
        private event botEvent _botEvent;
        public event botEvent BotEvent
        {
            add
            {
                this._botEvent = (botEvent)System.Delegate.Combine(this._botEvent, value);
            }
            remove
            {
                this._botEvent = (botEvent)System.Delegate.Remove(this._botEvent, value);
            }
        }
        /// <summary>
        /// Raised after currNode changes; MoveNext passes the Response followed and MoveEmpty
        /// passes the Node entered, so handlers receive either type as object.
        /// </summary>
        public delegate void nodeChangeEvent(object Rsp);
        private event nodeChangeEvent _nodeChangeEvent;
        public event nodeChangeEvent NodeChangeEvent
        {
            add
            {
                this._nodeChangeEvent = (nodeChangeEvent)System.Delegate.Combine(this._nodeChangeEvent, value);
            }
            remove
            {
                this._nodeChangeEvent = (nodeChangeEvent)System.Delegate.Remove(this._nodeChangeEvent, value);
            }
        }
        /// <summary>
        /// Read by initialize to load the BotFile and passed to BLogWriter for failure logs; stays
        /// empty when the bot is built from a BotFile.
        /// </summary>
        private string botPath="";
		/// <summary>
		/// SetMsg reads $name from this store, statements write to it, MoveNext sets "Response" in
		/// it, and SetResponse reads the entry keyed by the current node's id.
		/// </summary>
		private Dictionary<string, string>_variables = new Dictionary<string,string>();
		/// <summary>
		/// Node id to Node, filled by initialize; the Hashtable indexer gives null for an id it
		/// does not hold.
		/// </summary>
		private Hashtable _nodes = new Hashtable();
		private Hashtable _responses = new Hashtable();

		private BotOptions _botOptions=new BotOptions();
		private ArrayList prevNodes=new ArrayList();
		/// <summary>
		/// Nodes already left by a move that did not consume the reply ('-' link or jump to base);
		/// MoveNext clears it, and MoveEmpty refuses to leave any node listed here, which ends such
		/// cycles.
		/// </summary>
		private ArrayList emptyNodes=new ArrayList();
		/// <summary>
		/// Nodes joined while following MoveToRoot chains during one GetMessage(response) call; a
		/// nested pass fails rather than enter one of them again, so a chain cannot loop.
		/// </summary>
		private ArrayList MoveFarwardNodes=new ArrayList();
		/// <summary>
		/// True only while _getNext runs nested for a MoveToRoot node; in that pass '?' and '-'
		/// links fail, jumps to base are skipped and no failure entry is logged.
		/// </summary>
		private bool isMoveFarward=false;
		private string currNode="";
		private string response="";
		private bool enableFailureLogging;
		/// <summary>
		/// Failure records for the current reply; GetMessage(response) starts a new list each call
		/// and writes only the first entry.
		/// </summary>
		private ArrayList blogs=new ArrayList();

		public Bot()
		{
			enableFailureLogging=false;
		}
        public Bot(string botPath)
            : this()
		{
			this.botPath=botPath;
		}

		public Bot(BotFile botfile) : this()
		{
			this.botfile=botfile;
		}

		public bool EnableFailureLogging
		{
			get
			{
				return enableFailureLogging;
			}
			set
			{
				enableFailureLogging=value;
			}
		}
		public string CurrentNode
		{
			get
			{
				return currNode;
			}
		}
		public BotOptions botOptions
		{
			get
			{
				return _botOptions;
			}
		}
		public Dictionary<string, string> Variables
		{
			get
			{
				return _variables;
			}
			set
			{
				_variables = value;
			}
		}
		private string cNode
		{
			set
			{
				currNode=value;
			}
		}
		/// <summary>
		/// Must run before any GetMessage. A repeated variable name or id overwrites the earlier
		/// entry. Throws when the start or base node id from the settings is not among the nodes.
		/// </summary>
		public void initialize()
		{
			

			if (botfile==null)
			{
				botfile= BotFile.Read(botPath);
			}
			
			_botOptions=botfile.BotSettings;
			for(int i=0;i<botfile.Variables.Count;i++)
			{
				_variables[botfile.Variables[i].varName]=botfile.Variables[i].varValue;
			}
			for(int j=0;j<botfile.Nodes.Count;j++)
			{
				_nodes[botfile.Nodes[j].ID]=botfile.Nodes[j];
			}
			for(int k=0;k<botfile.Responses.Count;k++)
			{
				_responses[botfile.Responses[k].id]=botfile.Responses[k];
			}
			
			currNode=_botOptions.botStartNode;
			//check for starting node
			Node CurrNode=(Node)_nodes[currNode];
			if (CurrNode==null)
			{
				throw(new Exception("Bot's Start Node not found."));
			}

			//check base node
			CurrNode=(Node)_nodes[_botOptions.botBaseNode];
			if (CurrNode==null)
			{
				throw(new Exception("Bot's Base Node not found."));
			}
		}

		#region GetMessage methods
		/// <summary>
		/// Restarts the conversation by resetting only currNode; variables and visited lists are
		/// left as they are.
		/// </summary>
		public string GetMessage()
		{
			//set node to start node
			currNode=_botOptions.botStartNode;

			//check for starting node
			Node CurrNode=(Node)_nodes[currNode];
			if (CurrNode==null)
			{
				throw(new Exception("Bot's Start Node not found."));
			}
			return SetMsg(CurrNode.GetRandomQ());
		}


		/// <summary>
		/// At the top level the error text comes back only from the end of _getNext, which first
		/// adds a BLog, so blogs[0] exists when it is written.
		/// </summary>
		public string GetMessage(string response)
		{
			MoveFarwardNodes.Clear();
			blogs=new ArrayList();
			string retMsg=_getNext(response);
			if (retMsg==botOptions.error && enableFailureLogging)
			{
				BLogWriter blgwrtr= new BLogWriter(botPath);
				blgwrtr.FailureLogging=true;
				blgwrtr.WriteLog((BLog)blogs[0]);
			}
			return retMsg;
		}


		/// <summary>
		/// Resumes from a stored node id; the id is not checked, and an unknown one makes CurrNode
		/// null inside _getNext.
		/// </summary>
		public string GetMessage(string response,string CurrentNode)
		{
			currNode=CurrentNode;
			return GetMessage(response);
		}

		#endregion


		/// <summary>
		/// Matching below uses the parameter as passed, while the trimmed reply with the current
		/// node's variable appended goes into this.response, which MoveNext stores as $Response and
		/// nested calls get as their reply. The current node's links are sorted by priority and
		/// tried in order; the first match moves on and returns the next question, otherwise the
		/// error text is returned.
		/// </summary>
		private string _getNext(string response)
		{
            
			//set response text
			this.response=SetResponse(response.Trim());

			//sort response list
			Sort(CurrNode.OutLines);
			// A HelperBot node with no links and MoveToBase jumps to the base node before the
			// scan, logging the reply against the node it leaves; the jump is skipped in nested
			// passes and at the base node itself.
			if (botOptions.botType==BotOptions.BotType.HelperBot)
			{
				//if the node has no response, and move to root is true move to root
				if (CurrNode.OutLines.Count<1 && CurrNode.MoveToBase  && !isMoveFarward && CurrNode.ID!=botOptions.botBaseNode)
				{
					blogs.Add(new BLog(CurrNode.ID,response));	
					MoveEmpty(botOptions.botBaseNode);
				}
			}
			// CurrNode is read on every test, so setting i to -1 after a move restarts the scan
			// over the new node's links.
			for (int i=0;i<CurrNode.OutLines.Count;i++)
			{
				//if response is '?' move to next node
				Response expRsp=(Response)_responses[CurrNode.OutLines[i].ToString()];
				// A '?' link is taken whatever the reply as soon as the scan reaches it, unless
				// this is a nested pass.
				if (expRsp.ResponseText=="?")
				{
					if (isMoveFarward)
					{
						return botOptions.error;
					}
					else
					{
						return MoveNext(expRsp);
					}
				}
				
				//if response is '-' move to next node
				if (expRsp.ResponseText=="-")
				{
					if (isMoveFarward)
					{
						return botOptions.error;
					}

					// Restarts the scan at index 0 of the node just entered, because the loop
					// re-reads CurrNode on each pass. MoveEmpty moves only if the current node is
					// not already in emptyNodes, so a cycle of '-' links ends once every node in
					// it has been visited, and the scan then goes on with the next response.
					if (MoveEmpty(expRsp.ToNode))
						i=-1;
					continue;
				}
				else
				{
					//var to string var value
					string respText=expRsp.ResponseText + " ";
					// Filled in at each check, so a $name always compares with its current value.
					string expText=SetMsg(respText.Trim()).Trim();
				
					// Each matching case follows the same steps: refuse a link back into the
					// chain, move with MoveNext, and if the node entered has MoveToRoot and is new
					// to the chain, rerun _getNext there with the same reply. A nested pass that
					// returns the error text has made no move, so the bot stays where the first
					// move put it and that move's question is returned.
					switch (expRsp.rspOperator)
					{
						//exact match
						case ResponseOperator.Exact:
							// Case-insensitive equality; the parameter is not trimmed, so a reply
							// with spaces at either end does not match exactly.
							if (response.ToLower()==expText.ToLower())
							{								
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								// Both ends of the link join the chain before the rerun; when the
								// node entered is already in it, no rerun happens and tmp stays
								// the error text.
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response.contains 
						case ResponseOperator.Contains:
							// IndexOf gives 0 for an empty string, so an empty expected text
							// matches any reply.
							if (response.ToLower().IndexOf(expText.ToLower())>=0)
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response does not contains
						case ResponseOperator.DoesntContain:
							// An empty expected text is found in every reply, so this link then
							// never matches.
							if (response.ToLower().IndexOf(expText.ToLower())<0)
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}

							}
							break;
						//Response begins with
						case ResponseOperator.BeginWith:
							// StartsWith is true for an empty expected text, so such a link
							// matches every reply.
							if (response.ToLower().StartsWith(expText.ToLower()))
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response ends with
						case ResponseOperator.EndWith:
							if (response.ToLower().EndsWith(expText.ToLower()))
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response conatins any of the words
						case ResponseOperator.AnyOfTheWords:
							// Takes the link at the first word found, and words are substrings:
							// for text "yes yeah" and reply "Yeah sure", "yes" is not found but
							// "yeah" is, at index 0.
							string[] rtxt=(expText.ToLower()).Split(' ');
							foreach (string txt in rtxt)
							{
								// Empty tokens come from repeated spaces and are skipped.
								if (txt=="")
								{
									continue;
								}
								if (response.ToLower().IndexOf(txt)>=0)
								{
									if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
									{
										return botOptions.error;
									}
									string ret=MoveNext(expRsp);
									string tmp=botOptions.error;
									if(!CurrNode.MoveToRoot)
									{
										return ret;
									}
									
									if (!MoveFarwardNodes.Contains(expRsp.FromNode))
									{
										MoveFarwardNodes.Add(expRsp.FromNode);
									}
									if(!MoveFarwardNodes.Contains(CurrNode.ID))
									{
										MoveFarwardNodes.Add(CurrNode.ID);
										isMoveFarward=true;
										tmp=_getNext(this.response);
										isMoveFarward=false;
									}
									if(tmp==botOptions.error)
									{
										return ret;
									}
									else
									{
										return tmp;
									}
								}
							}
							break;
						//Response conatins none of the words
						case ResponseOperator.NotAnyOfTheWords:
							string[] rtxt1=expText.ToLower().Split(' ');
							// Starts true, so a text with no words matches every reply; any word
							// found as a substring blocks the link.
							bool noWordFound=true;
							foreach (string txt in rtxt1)
							{
								if (txt=="")
								{
									continue;
								}
								if (response.ToLower().IndexOf(txt)>=0)
								{
									noWordFound=false;
									break;
								}
							}
							if (noWordFound)
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response contains words
						case ResponseOperator.ContainWords:
							string[] vtxt=(expText.ToLower()).Split(' ');
							// Every word must occur: the first missing word breaks with false, and
							// a text with no words never matches. For example "red car" matches "a
							// red scar", since "car" lies inside "scar".
							bool wordsFound=false;
							foreach (string txt in vtxt)
							{
								if (txt=="")
								{
									continue;
								}
								if (response.ToLower().IndexOf(txt)>=0)
								{
									wordsFound=true;
								}
								else
								{
									wordsFound=false;
									break;
								}
							}
							if(wordsFound)
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
						//Response contains none of the words						
						case ResponseOperator.DoesnotContainWords:
							string[] otxt=(expText.ToLower()).Split(' ');
							// Becomes true only after a word is checked and missing, and any found
							// word breaks with false; so, unlike NotAnyOfTheWords, a text with no
							// words never matches.
							bool wordsNotFound=false;
							foreach (string txt in otxt)
							{
								if (txt=="")
								{
									continue;
								}
								if (response.ToLower().IndexOf(txt)>=0)
								{
									wordsNotFound=false;
									break;
								}
								else
								{
									wordsNotFound=true;
								}
							}
							if(wordsNotFound)
							{
								if (isMoveFarward &&  MoveFarwardNodes.Contains(expRsp.ToNode))
								{
									return botOptions.error;
								}
								string ret=MoveNext(expRsp);
								string tmp=botOptions.error;
								if(!CurrNode.MoveToRoot)
								{
									return ret;
								}
								
								if (!MoveFarwardNodes.Contains(expRsp.FromNode))
								{
									MoveFarwardNodes.Add(expRsp.FromNode);
								}
								if(!MoveFarwardNodes.Contains(CurrNode.ID))
								{
									MoveFarwardNodes.Add(CurrNode.ID);
									isMoveFarward=true;
									tmp=_getNext(this.response);
									isMoveFarward=false;
								}
								if(tmp==botOptions.error)
								{
									return ret;
								}
								else
								{
									return tmp;
								}
							}
							break;
					}
					//if at the last response move to root
					if (i>=CurrNode.OutLines.Count-1 && !isMoveFarward && CurrNode.MoveToBase && CurrNode.ID!=_botOptions.botBaseNode)
					{
						blogs.Add(new BLog(CurrNode.ID,response));
						if (MoveEmpty(_botOptions.botBaseNode))
							i=-1;
					}
				}
			}
			// Only the outermost pass records where the scan ended.
			if (!isMoveFarward)
			{
				blogs.Add(new BLog(CurrNode.ID,response));
			}
			return _botOptions.error;
		}

		/// <summary>
		/// $Response is set before the statements run, so they can use it. Clearing emptyNodes
		/// marks the reply as consumed. currNode is switched before NodeChangeEvent fires, so
		/// handlers already see the new node.
		/// </summary>
		private string MoveNext(Response expRsp)
		{
			_variables["Response"]=this.response;
			//execute statement
			if(expRsp.stats.Count>0)
				execStats(expRsp.stats);
            if (expRsp.events.Count > 0 && _botEvent!=null)
			{
				//call botEvent
                _botEvent(expRsp.events);
			}
			prevNodes.Add(currNode);
			emptyNodes.Clear();

			string nextNodeID=expRsp.ToNode;
			Node nextNode=(Node)_nodes[nextNodeID];
			currNode=nextNodeID;
			if (_nodeChangeEvent!=null)
			{
				_nodeChangeEvent(expRsp);
			}
			return SetMsg(nextNode.GetRandomQ());
		}

		/// <summary>
		/// Moves without consuming the reply and returns false, without moving, when the node being
		/// left is already in emptyNodes. On success it sorts the new node's links for the rescan.
		/// </summary>
		private bool MoveEmpty(string nodeID)
		{
			if (!emptyNodes.Contains(currNode))
			{
				emptyNodes.Add(currNode);
				currNode=nodeID;
				if (_nodeChangeEvent!=null)
				{
					_nodeChangeEvent(CurrNode);
				}
				Sort(CurrNode.OutLines);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces each $word with the variable of that name; unknown names stay as they are.
		/// Replace acts on the whole string, so "$a" also rewrites the front of "$ab" when "a" is
		/// defined.
		/// </summary>
		public string SetMsg(string str)
		{
			//set $ variables
			string tmpStr=str + " ";
			// Splitting on punctuation separates a name from what follows it, e.g. "Hi $name!"
			// yields the word "$name".
			string[] msgwrds=tmpStr.Split(new char[]{' ', '\r','\n', ',', '.', '!', '?', ';', ':', '\'', '"', '(', ')'});
			foreach (string wrd in msgwrds)
			{
				if (wrd.StartsWith("$"))
				{
					string rwrd=wrd.Remove(0,1);
					if (_variables.ContainsKey(rwrd))
					{
						string varvalue=_variables[rwrd].ToString();
						str=str.Replace(wrd,varvalue);
					}
				}
			}
			return str;
		}

		/// <summary>
		/// Appends, with no separator, the variable named by the current node's id: reply "yes" at
		/// node "n1" with n1 set to " tea" gives "yes tea".
		/// </summary>
		public string SetResponse(string str)
		{
			string retStr=str;
			string nodeID=CurrNode.ID;
			if (_variables.ContainsKey(nodeID))
			{
				retStr=str + this._variables[nodeID];
			}
			return retStr.Trim();
		}

		private void execStats(List<Statement> stats)
		{
			// Runs in list order and fills each value with the variables as they stand, so a later
			// statement sees the assignment made by an earlier one.
			for (int i=0;i<stats.Count;i++)
			{
				Statement cStat=stats[i];
				// A statement can only assign to an existing variable; any other is skipped.
				string fVar;
				_variables.TryGetValue(cStat.Var1, out fVar);
				string sVar=cStat.Var2;
				if (fVar!=null && sVar!=null)
				{
					_variables[cStat.Var1]=SetMsg(sVar);
				}
			}
		}

		/// <summary>
		/// Looked up on every use, so it follows currNode; null when currNode is not a node id.
		/// </summary>
		private Node CurrNode
		{
			get
			{
				return (Node)_nodes[currNode];
			}
		}
		
		/// <summary>
		/// True only for a QABot node that has no outgoing responses and no MoveToBase, meaning
		/// the conversation cannot continue.
		/// </summary>
		public bool LastMessage
		{
			get
			{
				if ((CurrNode.OutLines.Count<=0 && botOptions.botType==BotOptions.BotType.QABot && !CurrNode.MoveToBase)) 
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Reorders the node's own list in place by descending priority, swapping a pair whenever
		/// the earlier one has lower priority: priorities 1,3,2 become 3,1,2 and then 3,2,1. Equal
		/// priorities keep no guaranteed order.
		/// </summary>
		private void Sort(List<string> al)
		{
			for (int i=0;i<al.Count;i++)
			{
				for(int j=i+1;j<al.Count;j++)
				{	
					if (Compare(al[i], al[j])<0)
					{
						swap(al, i, j);
					}
				}
			}
		}

		private int Compare(Object x, Object y)
		{
			Response r1=(Response)this._responses[x.ToString()];
			Response r2=(Response)this._responses[y.ToString()];
			if (r1.priority<r2.priority)
			{
				return -1;
			}
			else if (r1.priority==r2.priority)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		private void swap(List<string> al, int i, int j)
		{
			string tmp;
			tmp=al[i].ToString();
			al[i]=al[j];
			al[j]=tmp;
		}
	}

}
