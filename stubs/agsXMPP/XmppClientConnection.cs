// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.agent;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
	/// <summary>
	/// One client connection. Events are raised on the thread whose SynchronizationContext was
	/// current when Open was called, else on the reading thread.
	/// </summary>
	public class XmppClientConnection
	{
		public delegate void RosterHandler(object sender, RosterItem item);
		public delegate void AgentHandler(object sender, Agent agent);
		public delegate void PresenceHandler(object sender, Presence pres);
		public delegate void MessageHandler(object sender, Message msg);

		private const string NsStreams = "http://etherx.jabber.org/streams";
		private const string NsSasl = "urn:ietf:params:xml:ns:xmpp-sasl";
		private const string NsBind = "urn:ietf:params:xml:ns:xmpp-bind";
		private const string NsSession = "urn:ietf:params:xml:ns:xmpp-session";
		private const string NsStanzas = "urn:ietf:params:xml:ns:xmpp-stanzas";
		private const string NsStreamErrors = "urn:ietf:params:xml:ns:xmpp-streams";
		private const string NsRegister = "jabber:iq:register";
		private const string NsPing = "urn:xmpp:ping";
		private const string NsXml = "http://www.w3.org/XML/1998/namespace";
		private const int HandshakeTimeoutMs = 30000;
		private const int ConnectTimeoutMs = 15000;

		private readonly RosterManager rosterManager;
		private readonly PresenceManager presenceManager;
		private readonly IqGrabber iqGrabber;

		private readonly object stateLock = new object();
		private readonly object writeLock = new object();
		private readonly Dictionary<string, Action<IQ>> pendingIqs = new Dictionary<string, Action<IQ>>();
		private readonly Queue<Action> eventQueue = new Queue<Action>();
		private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

		private SynchronizationContext context;
		private Thread readThread;
		private Socket socket;
		private NetworkStream netStream;
		private XmlReader reader;
		private volatile bool authenticated;
		private volatile bool closing;
		private bool streamEndSent;
		private int closeRaised;
		private Jid boundJid;
		private static int idCounter;

		public XmppClientConnection()
		{
			Port = 5222;
			Show = ShowType.NONE;
			rosterManager = new RosterManager { Connection = this };
			presenceManager = new PresenceManager { Connection = this };
			iqGrabber = new IqGrabber { Connection = this };
		}

		public string Username { get; set; }
		public string Password { get; set; }
		public string Server { get; set; }
		/// <summary>5222 by default.</summary>
		public int Port { get; set; }
		public string Resource { get; set; }
		/// <summary>When set, Open registers the account (in-band registration) before signing in.</summary>
		public bool RegisterAccount { get; set; }
		public string Status { get; set; }
		public ShowType Show { get; set; }
		public bool Authenticated { get { return authenticated; } }
		/// <summary>The bound full JID once signed in (Username@Server/Resource before).</summary>
		public Jid MyJID
		{
			get
			{
				Jid j = boundJid;
				return j ?? new Jid(Username, Server, Resource);
			}
		}
		public RosterManager RosterManager { get { return rosterManager; } }
		public PresenceManager PresenceManager { get { return presenceManager; } }
		public IqGrabber IqGrabber { get { return iqGrabber; } }

		public event XmlHandler OnReadXml;
		public event XmlHandler OnWriteXml;
		public event ObjectHandler OnRosterStart;
		public event RosterHandler OnRosterItem;
		public event ObjectHandler OnRosterEnd;
		public event ObjectHandler OnAgentStart;
		public event AgentHandler OnAgentItem;
		public event ObjectHandler OnAgentEnd;
		public event ObjectHandler OnLogin;
		public event ObjectHandler OnClose;
		public event ErrorHandler OnError;
		public event PresenceHandler OnPresence;
		public event MessageHandler OnMessage;

		/// <summary>Connects, (registers,) authenticates, binds, raises OnLogin, asks the roster, sends presence, asks the agents. Returns at once; the work goes on in the background.</summary>
		public void Open()
		{
			lock (stateLock)
			{
				if (readThread != null && readThread.IsAlive)
					return; // already open or opening
				SynchronizationContext ctx = SynchronizationContext.Current;
				// The plain base context has no thread of its own (it posts to the thread pool,
				// which could reorder events): treat it as none.
				if (ctx != null && ctx.GetType() == typeof(SynchronizationContext))
					ctx = null;
				context = ctx;
				authenticated = false;
				closing = false;
				streamEndSent = false;
				closeRaised = 0;
				boundJid = null;
				lock (pendingIqs)
					pendingIqs.Clear();
				readThread = new Thread(Run);
				readThread.IsBackground = true;
				readThread.Name = "XMPP " + Username + "@" + Server;
				readThread.Start();
			}
		}

		/// <summary>Ends the stream and the socket; OnClose follows.</summary>
		public void Close()
		{
			Socket s;
			lock (stateLock)
			{
				closing = true;
				s = socket;
			}
			authenticated = false;
			if (s == null)
			{
				// Not connected (yet, or any more): Run sees 'closing' and stops quietly.
				if (readThread != null)
					RaiseClose();
				return;
			}
			SendStreamEnd();
			CloseSocket();
			RaiseClose();
		}

		/// <summary>Sends any stanza (message, presence, iq).</summary>
		public void Send(Element e)
		{
			StringBuilder sb = new StringBuilder();
			e.Write(sb, Element.ClientNamespace);
			Write(sb.ToString(), false);
		}

		/// <summary>Sends the presence built from Status and Show.</summary>
		public void SendMyPresence()
		{
			Presence p = new Presence();
			p.Show = Show;
			if (!string.IsNullOrEmpty(Status))
				p.Status = Status;
			Send(p);
		}

		public void RequestRoster()
		{
			RosterIq iq = new RosterIq(IqType.get);
			iq.Id = NextId();
			AddPending(iq.Id, answer =>
			{
				Raise(() => { ObjectHandler h = OnRosterStart; if (h != null) h(this); });
				if (answer.Type == IqType.result && answer.Query != null)
				{
					foreach (Element e in answer.Query.SelectElements("item"))
					{
						RosterItem item = e as RosterItem;
						if (item == null || item.Jid == null)
							continue;
						Raise(() => { RosterHandler h = OnRosterItem; if (h != null) h(this, item); });
					}
				}
				Raise(() => { ObjectHandler h = OnRosterEnd; if (h != null) h(this); });
			});
			Send(iq);
		}

		// ---- internals used by the managers ----

		internal string NextId()
		{
			return "dr" + Interlocked.Increment(ref idCounter).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		internal void AddPending(string id, Action<IQ> handler)
		{
			lock (pendingIqs)
				pendingIqs[id] = handler;
		}

		/// <summary>Runs the action on the event thread: posted to the captured context, or inline.</summary>
		internal void Raise(Action action)
		{
			SynchronizationContext ctx = context;
			if (ctx != null)
			{
				// Events keep their order through a queue of our own: not every context runs its
				// posts in order (Mono's WinForms context may not, e.g. posts from the UI thread
				// itself and from the reading thread). Each post runs whatever is queued by then.
				lock (eventQueue)
					eventQueue.Enqueue(action);
				ctx.Post(DrainEvents, null);
				return;
			}
			try
			{
				action();
			}
			catch (Exception ex)
			{
				// A failing handler must not take the reading thread down with it.
				Trace.WriteLine("agsXMPP: an event handler threw: " + ex);
			}
		}

		private void DrainEvents(object state)
		{
			while (true)
			{
				Action action;
				lock (eventQueue)
				{
					if (eventQueue.Count == 0)
						return;
					action = eventQueue.Dequeue();
				}
				action();
			}
		}

		private void RaiseError(Exception ex)
		{
			Raise(() => { ErrorHandler h = OnError; if (h != null) h(this, ex); });
		}

		private void RaiseClose()
		{
			if (Interlocked.Exchange(ref closeRaised, 1) == 0)
				Raise(() => { ObjectHandler h = OnClose; if (h != null) h(this); });
		}

		private void RaiseLogin()
		{
			Raise(() => { ObjectHandler h = OnLogin; if (h != null) h(this); });
		}

		/// <summary>Writes text to the stream and raises OnWriteXml; quietly drops it when not connected.</summary>
		private void Write(string xml, bool throwOnError)
		{
			byte[] bytes = Utf8.GetBytes(xml);
			if (netStream == null)
			{
				if (throwOnError)
					throw new IOException("Not connected.");
				return;
			}
			// Raised before the bytes go out, so that it comes before the event of any answer
			// (and outside the lock, as without a context the handler runs right here).
			Raise(() => { XmlHandler h = OnWriteXml; if (h != null) h(this, xml); });
			lock (writeLock)
			{
				NetworkStream ns = netStream;
				if (ns == null)
				{
					if (throwOnError)
						throw new IOException("Not connected.");
					return;
				}
				try
				{
					ns.Write(bytes, 0, bytes.Length);
					ns.Flush();
				}
				catch (Exception ex)
				{
					if (throwOnError)
						throw;
					// The reading thread notices the broken connection and reports it.
					Trace.WriteLine("agsXMPP: write failed: " + ex.Message);
				}
			}
		}

		private void SendStreamEnd()
		{
			lock (writeLock)
			{
				if (streamEndSent)
					return;
				streamEndSent = true;
			}
			Write("</stream:stream>", false);
		}

		private void CloseSocket()
		{
			Socket s;
			NetworkStream ns;
			lock (writeLock)
			{
				s = socket;
				ns = netStream;
				socket = null;
				netStream = null;
			}
			try { if (ns != null) ns.Close(); } catch (Exception) { }
			try { if (s != null) s.Close(); } catch (Exception) { }
		}

		// ---- the reading thread ----

		private void Run()
		{
			bool connected = false;
			try
			{
				Socket s = Connect();
				lock (stateLock)
				{
					if (closing)
					{
						s.Close();
						return;
					}
					lock (writeLock)
					{
						socket = s;
						netStream = new NetworkStream(s, true);
					}
				}
				connected = true;
				s.ReceiveTimeout = HandshakeTimeoutMs;
				if (!Login())
					return;
				s.ReceiveTimeout = 0;
				while (true)
				{
					Element e = ReadElement();
					if (e == null)
						break; // the server ended the stream
					Dispatch(e);
				}
			}
			catch (Exception ex)
			{
				if (!closing)
					RaiseError(Readable(ex));
			}
			finally
			{
				authenticated = false;
				if (connected)
				{
					SendStreamEnd();
					CloseSocket();
					RaiseClose();
				}
				lock (pendingIqs)
					pendingIqs.Clear();
			}
		}

		private Exception Readable(Exception ex)
		{
			if (ex is XmppException)
				return ex;
			if (ex is XmlException)
				return new XmppException("The connection to " + Server + " was lost (bad XML from the server: " + ex.Message + ").", ex);
			if (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
				return new XmppException("The connection to " + Server + " was lost: " + ex.Message, ex);
			return new XmppException(ex.Message, ex);
		}

		private Socket Connect()
		{
			string host = Server;
			int port = Port > 0 ? Port : 5222;
			if (string.IsNullOrEmpty(host))
				throw new XmppException("No server was given to connect to.");
			IPAddress[] addresses;
			try
			{
				addresses = Dns.GetHostAddresses(host);
			}
			catch (Exception ex)
			{
				throw new XmppException("Could not find the server " + host + ": " + ex.Message, ex);
			}
			// IPv4 first: servers set up for "localhost" often listen on 127.0.0.1 only.
			List<IPAddress> ordered = new List<IPAddress>();
			foreach (IPAddress a in addresses)
				if (a.AddressFamily == AddressFamily.InterNetwork)
					ordered.Add(a);
			foreach (IPAddress a in addresses)
				if (a.AddressFamily != AddressFamily.InterNetwork)
					ordered.Add(a);
			Exception last = null;
			foreach (IPAddress a in ordered)
			{
				Socket s = new Socket(a.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				try
				{
					IAsyncResult ar = s.BeginConnect(a, port, null, null);
					if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeoutMs))
						throw new SocketException((int)SocketError.TimedOut);
					s.EndConnect(ar);
					s.NoDelay = true;
					return s;
				}
				catch (Exception ex)
				{
					last = ex;
					try { s.Close(); } catch (Exception) { }
				}
			}
			throw new XmppException("Could not connect to " + host + ":" + port + ": "
				+ (last != null ? last.Message : "no address found"), last);
		}

		/// <summary>Registers when asked, authenticates and binds; false when the credentials were refused.</summary>
		private bool Login()
		{
			Element features = OpenStream();

			if (RegisterAccount)
			{
				IQ reg = new IQ(IqType.set);
				reg.Id = NextId();
				Element q = new Element("query", null, NsRegister);
				q.SetTag("username", Username ?? "");
				q.SetTag("password", Password ?? "");
				reg.Query = q;
				Send(reg);
				IQ answer = WaitIq(reg.Id);
				if (answer.Type != IqType.result)
					throw new XmppException("The registration of " + Username + "@" + Server + " was refused: " + ErrorText(answer.SelectSingleElement("error")));
			}

			// SASL PLAIN (RFC 4616): authzid empty, authcid and password.
			bool plain = false;
			Element mechanisms = features.SelectSingleElement("mechanisms");
			if (mechanisms != null)
				foreach (Element m in mechanisms.SelectElements("mechanism"))
					if (m.Value.Trim() == "PLAIN")
						plain = true;
			if (!plain)
				throw new XmppException("The server " + Server + " does not offer PLAIN authentication.");
			string credentials = Convert.ToBase64String(Utf8.GetBytes("\0" + (Username ?? "") + "\0" + (Password ?? "")));
			Element auth = new Element("auth", credentials, NsSasl);
			auth.SetAttribute("mechanism", "PLAIN");
			Send(auth);
			Element outcome = ReadRequired();
			if (outcome.TagName == "failure" && outcome.Namespace == NsSasl)
			{
				// Refused credentials: OnLogin with Authenticated false, then a quiet end.
				authenticated = false;
				RaiseLogin();
				lock (stateLock)
					closing = true;
				return false;
			}
			if (outcome.TagName != "success" || outcome.Namespace != NsSasl)
				throw new XmppException("Unexpected answer to the authentication: " + outcome);

			features = OpenStream();

			// Resource binding.
			if (features.SelectSingleElement("bind") != null)
			{
				IQ bind = new IQ(IqType.set);
				bind.Id = NextId();
				Element b = new Element("bind", null, NsBind);
				if (!string.IsNullOrEmpty(Resource))
					b.SetTag("resource", Resource);
				bind.Query = b;
				Send(bind);
				IQ answer = WaitIq(bind.Id);
				if (answer.Type != IqType.result)
					throw new XmppException("The server refused to bind the resource: " + ErrorText(answer.SelectSingleElement("error")));
				Element jid = answer.Query == null ? null : answer.Query.SelectSingleElement("jid");
				boundJid = jid != null ? new Jid(jid.Value.Trim()) : new Jid(Username, Server, Resource);
			}
			else
				boundJid = new Jid(Username, Server, Resource);

			// Session establishment (RFC 3921), only when the server requires it.
			Element session = features.SelectSingleElement("session");
			if (session != null && session.Namespace == NsSession && session.SelectSingleElement("optional") == null)
			{
				IQ sess = new IQ(IqType.set);
				sess.Id = NextId();
				sess.Query = new Element("session", null, NsSession);
				Send(sess);
				IQ answer = WaitIq(sess.Id);
				if (answer.Type != IqType.result)
					throw new XmppException("The server refused the session: " + ErrorText(answer.SelectSingleElement("error")));
			}

			authenticated = true;
			RaiseLogin();
			RequestRoster();
			SendMyPresence();
			RequestAgents();
			return true;
		}

		/// <summary>Asks the server's services (disco#items to the server) for the agent events.</summary>
		private void RequestAgents()
		{
			IQ iq = new IQ(IqType.get);
			iq.Id = NextId();
			iq.To = new Jid(Server);
			iq.Query = new Element("query", null, Agent.DiscoItemsNamespace);
			AddPending(iq.Id, answer =>
			{
				Raise(() => { ObjectHandler h = OnAgentStart; if (h != null) h(this); });
				if (answer.Type == IqType.result && answer.Query != null)
				{
					foreach (Element e in answer.Query.SelectElements("item"))
					{
						Agent agent = e as Agent;
						if (agent == null || agent.Jid == null)
							continue;
						Raise(() => { AgentHandler h = OnAgentItem; if (h != null) h(this, agent); });
					}
				}
				Raise(() => { ObjectHandler h = OnAgentEnd; if (h != null) h(this); });
			});
			Send(iq);
		}

		/// <summary>Sends a stream header, reads the server's and returns its stream features.</summary>
		private Element OpenStream()
		{
			string header = "<?xml version='1.0'?><stream:stream to='" + Element.Escape(Server, true)
				+ "' xmlns='jabber:client' xmlns:stream='" + NsStreams + "' version='1.0' xml:lang='en'>";
			// A new reader for every stream: the server sends nothing after <success/> until the
			// client has sent its new header, so the old reader has nothing buffered.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			settings.CloseInput = false;
			settings.XmlResolver = null;
			NetworkStream ns = netStream;
			if (ns == null)
				throw new IOException("Not connected.");
			Write(header, true);
			reader = XmlReader.Create(ns, settings);
			Element features = ReadRequired();
			if (features.TagName != "features" || features.Namespace != NsStreams)
				throw new XmppException("Unexpected answer to the stream header: " + features);
			return features;
		}

		/// <summary>The next stanza; throws when the stream ends or on a stream error.</summary>
		private Element ReadRequired()
		{
			Element e = ReadElement();
			if (e == null)
				throw new XmppException("The server " + Server + " closed the stream.");
			CheckStreamError(e);
			return e;
		}

		/// <summary>Reads until the answer to the iq with that id, handling anything else on the way.</summary>
		private IQ WaitIq(string id)
		{
			while (true)
			{
				Element e = ReadRequired();
				IQ iq = e as IQ;
				if (iq != null && iq.Id == id && (iq.Type == IqType.result || iq.Type == IqType.error))
					return iq;
				Dispatch(e);
			}
		}

		private void CheckStreamError(Element e)
		{
			if (e.TagName == "error" && e.Namespace == NsStreams)
			{
				string condition = null, text = null;
				foreach (Element c in e.ChildNodes)
				{
					if (c.TagName == "text")
						text = c.Value;
					else if (condition == null)
						condition = c.TagName;
				}
				throw new XmppException("Stream error from " + Server + ": " + (condition ?? "undefined-condition")
					+ (string.IsNullOrEmpty(text) ? "" : " (" + text + ")"));
			}
		}

		/// <summary>"condition (text)" of an error element.</summary>
		private static string ErrorText(Element error)
		{
			if (error == null)
				return "unknown error";
			string condition = null, text = null;
			foreach (Element c in error.ChildNodes)
			{
				if (c.TagName == "text")
					text = c.Value;
				else if (condition == null)
					condition = c.TagName;
			}
			return (condition ?? "undefined-condition") + (string.IsNullOrEmpty(text) ? "" : " (" + text + ")");
		}

		/// <summary>
		/// The next top-level element of the stream (null when the server ends the stream). Built
		/// node by node, so nothing is read past the element's end tag: reading does not wait for
		/// bytes the server has not sent.
		/// </summary>
		private Element ReadElement()
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Depth == 0)
						{
							ReadStreamHeader();
							continue;
						}
						Element e = BuildElement();
						string xml = e.ToString();
						Raise(() => { XmlHandler h = OnReadXml; if (h != null) h(this, xml); });
						return e;
					case XmlNodeType.EndElement:
						if (reader.Depth == 0)
						{
							Raise(() => { XmlHandler h = OnReadXml; if (h != null) h(this, "</stream:stream>"); });
							return null;
						}
						break;
				}
			}
			return null;
		}

		private void ReadStreamHeader()
		{
			StringBuilder sb = new StringBuilder("<").Append(reader.Name);
			bool empty = reader.IsEmptyElement;
			if (reader.MoveToFirstAttribute())
			{
				do
					sb.Append(' ').Append(reader.Name).Append("='").Append(Element.Escape(reader.Value, true)).Append('\'');
				while (reader.MoveToNextAttribute());
				reader.MoveToElement();
			}
			sb.Append(empty ? "/>" : ">");
			string xml = sb.ToString();
			Raise(() => { XmlHandler h = OnReadXml; if (h != null) h(this, xml); });
			if (empty)
				throw new XmppException("The server " + Server + " closed the stream at once.");
		}

		private Element BuildElement()
		{
			Element e = CreateElement(reader.LocalName, reader.NamespaceURI, reader.Depth);
			e.Namespace = reader.NamespaceURI;
			if (!string.IsNullOrEmpty(reader.Prefix))
				e.Prefix = reader.Prefix;
			bool empty = reader.IsEmptyElement;
			if (reader.MoveToFirstAttribute())
			{
				do
				{
					if (reader.Name == "xmlns" || reader.Prefix == "xmlns")
						continue;
					string name = reader.NamespaceURI == NsXml ? "xml:" + reader.LocalName : reader.LocalName;
					e.SetAttribute(name, reader.Value);
				}
				while (reader.MoveToNextAttribute());
				reader.MoveToElement();
			}
			if (empty)
				return e;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						e.AddChild(BuildElement());
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						e.AppendText(reader.Value);
						break;
					case XmlNodeType.EndElement:
						return e;
				}
			}
			throw new EndOfStreamException("The stream ended inside an element.");
		}

		private static Element CreateElement(string name, string ns, int depth)
		{
			if (depth == 1 && ns == Element.ClientNamespace)
			{
				switch (name)
				{
					case "presence": return new Presence();
					case "message": return new Message();
					case "iq": return new IQ();
				}
			}
			if (name == "item")
			{
				if (ns == RosterItem.RosterNamespace)
					return new RosterItem();
				if (ns == Agent.DiscoItemsNamespace)
					return new Agent();
			}
			return new Element(name);
		}

		/// <summary>Hands an incoming stanza to its event.</summary>
		private void Dispatch(Element e)
		{
			CheckStreamError(e);
			IQ iq = e as IQ;
			if (iq != null)
			{
				HandleIq(iq);
				return;
			}
			Presence pres = e as Presence;
			if (pres != null)
			{
				Raise(() => { PresenceHandler h = OnPresence; if (h != null) h(this, pres); });
				return;
			}
			Message msg = e as Message;
			if (msg != null)
			{
				Raise(() => { MessageHandler h = OnMessage; if (h != null) h(this, msg); });
				return;
			}
			// Anything else (stream features after sign-in, unknown elements) is ignored.
		}

		private void HandleIq(IQ iq)
		{
			IqType type = iq.Type;
			if (type == IqType.result || type == IqType.error)
			{
				Action<IQ> handler = null;
				string id = iq.Id;
				if (id != null)
				{
					lock (pendingIqs)
					{
						if (pendingIqs.TryGetValue(id, out handler))
							pendingIqs.Remove(id);
					}
				}
				if (handler != null)
					handler(iq);
				return;
			}

			Element query = iq.Query;
			if (type == IqType.set && query != null && query.TagName == "query"
				&& query.Namespace == RosterItem.RosterNamespace && IsFromMyAccount(iq.From))
			{
				// Roster push (RFC 6121 2.1.6): one event per item, then acknowledge.
				foreach (Element e in query.SelectElements("item"))
				{
					RosterItem item = e as RosterItem;
					if (item == null || item.Jid == null)
						continue;
					Raise(() => { RosterHandler h = OnRosterItem; if (h != null) h(this, item); });
				}
				Reply(iq, IqType.result);
				return;
			}
			if (type == IqType.get && query != null && query.TagName == "ping" && query.Namespace == NsPing)
			{
				Reply(iq, IqType.result);
				return;
			}
			// Not handled here: say so, so that the asking party does not wait.
			IQ error = new IQ(IqType.error);
			error.Id = iq.Id;
			if (iq.From != null)
				error.To = iq.From;
			Element err = new Element("error");
			err.SetAttribute("type", "cancel");
			err.AddChild(new Element("service-unavailable", null, NsStanzas));
			error.AddChild(err);
			Send(error);
		}

		private void Reply(IQ iq, IqType type)
		{
			IQ answer = new IQ(type);
			answer.Id = iq.Id;
			if (iq.From != null)
				answer.To = iq.From;
			Send(answer);
		}

		private bool IsFromMyAccount(Jid from)
		{
			if (from == null)
				return true;
			Jid me = MyJID;
			return string.Equals(from.Bare, me.Bare, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>An error of the XMPP connection, with a message meant for the user.</summary>
	internal class XmppException : Exception
	{
		public XmppException(string message) : base(message) { }
		public XmppException(string message, Exception inner) : base(message, inner) { }
	}

	public class RosterManager
	{
		internal XmppClientConnection Connection;

		/// <summary>Adds or updates a roster item (name and groups may be null).</summary>
		public void AddRosterItem(Jid jid, string nickname, string[] groups)
		{
			RosterIq iq = new RosterIq(IqType.set);
			iq.Id = Connection.NextId();
			RosterItem item = new RosterItem();
			item.Jid = new Jid(jid.Bare);
			if (!string.IsNullOrEmpty(nickname))
				item.Name = nickname;
			if (groups != null)
				foreach (string g in groups)
					if (!string.IsNullOrEmpty(g))
						item.AddChild(new Element("group", g));
			iq.Query.AddChild(item);
			Connection.Send(iq);
		}

		public void RemoveRosterItem(Jid jid)
		{
			RosterIq iq = new RosterIq(IqType.set);
			iq.Id = Connection.NextId();
			RosterItem item = new RosterItem();
			item.Jid = new Jid(jid.Bare);
			item.Subscription = SubscriptionType.remove;
			iq.Query.AddChild(item);
			Connection.Send(iq);
		}
	}

	public class PresenceManager
	{
		internal XmppClientConnection Connection;

		private void SendPresence(Jid to, PresenceType type)
		{
			Presence p = new Presence();
			p.To = new Jid(to.Bare);
			p.Type = type;
			Connection.Send(p);
		}

		/// <summary>Asks to see the contact's presence (presence type subscribe).</summary>
		public void Subscribe(Jid to) { SendPresence(to, PresenceType.subscribe); }
		/// <summary>Lets the contact see our presence (presence type subscribed).</summary>
		public void ApproveSubscriptionRequest(Jid to) { SendPresence(to, PresenceType.subscribed); }
		/// <summary>Refuses (or cancels) the contact's subscription (presence type unsubscribed).</summary>
		public void RefuseSubscriptionRequest(Jid to) { SendPresence(to, PresenceType.unsubscribed); }
	}

	public class IqGrabber
	{
		internal XmppClientConnection Connection;

		/// <summary>Sends iq (an id is given when it has none) and calls cb with the answer (result or error) on the event thread.</summary>
		public void SendIq(IQ iq, IqCB cb, object cbArg)
		{
			XmppClientConnection con = Connection;
			if (string.IsNullOrEmpty(iq.Id))
				iq.Id = con.NextId();
			if (cb != null)
				con.AddPending(iq.Id, answer => con.Raise(() => cb(con, answer, cbArg)));
			con.Send(iq);
		}
	}
}
