// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
	public enum PresenceType { available, subscribe, subscribed, unsubscribe, unsubscribed, unavailable, invisible, error, probe }
	public enum ShowType { NONE = -1, away, chat, dnd, xa }
	public enum MessageType { normal, error, chat, groupchat, headline }
	public enum IqType { get, set, result, error }

	/// <summary>Attribute and child helpers shared by the stanza classes.</summary>
	internal static class StanzaHelper
	{
		internal static Jid GetJid(Element e, string attribute)
		{
			string s = e.GetAttribute(attribute);
			return string.IsNullOrEmpty(s) ? null : new Jid(s);
		}

		internal static void SetJid(Element e, string attribute, Jid jid)
		{
			e.SetAttribute(attribute, jid == null ? null : jid.ToString());
		}

		/// <summary>The enum value named by the attribute, or the default when absent or unknown.</summary>
		internal static T GetEnum<T>(string value, T dflt) where T : struct
		{
			T v;
			if (value != null && Enum.TryParse(value, false, out v) && Enum.IsDefined(typeof(T), v)
				&& !char.IsDigit(value, 0))
				return v;
			return dflt;
		}

		internal static void SetText(Element e, string tag, string value)
		{
			if (value == null)
				e.RemoveTag(tag);
			else
				e.SetTag(tag, value);
		}
	}

	public class Presence : Element
	{
		public Presence() : base("presence")
		{
			Namespace = ClientNamespace;
		}

		/// <summary>The 'type' attribute; available when there is none.</summary>
		public PresenceType Type
		{
			get { return StanzaHelper.GetEnum(GetAttribute("type"), PresenceType.available); }
			set { SetAttribute("type", value == PresenceType.available ? null : value.ToString()); }
		}

		public Jid From
		{
			get { return StanzaHelper.GetJid(this, "from"); }
			set { StanzaHelper.SetJid(this, "from", value); }
		}

		public Jid To
		{
			get { return StanzaHelper.GetJid(this, "to"); }
			set { StanzaHelper.SetJid(this, "to", value); }
		}

		/// <summary>The &lt;status/&gt; text, or null.</summary>
		public string Status
		{
			get { return GetTag("status"); }
			set { StanzaHelper.SetText(this, "status", value); }
		}

		/// <summary>The &lt;show/&gt; value; NONE when there is none (plain available).</summary>
		public ShowType Show
		{
			get { return StanzaHelper.GetEnum(GetTag("show"), ShowType.NONE); }
			set { StanzaHelper.SetText(this, "show", value == ShowType.NONE ? null : value.ToString()); }
		}
	}

	public class Message : Element
	{
		public Message() : base("message")
		{
			Namespace = ClientNamespace;
		}

		public Message(Jid to, MessageType type, string body) : this()
		{
			To = to;
			Type = type;
			Body = body;
		}

		public Jid From
		{
			get { return StanzaHelper.GetJid(this, "from"); }
			set { StanzaHelper.SetJid(this, "from", value); }
		}

		public Jid To
		{
			get { return StanzaHelper.GetJid(this, "to"); }
			set { StanzaHelper.SetJid(this, "to", value); }
		}

		/// <summary>The 'type' attribute; normal (and left out on the wire) when there is none.</summary>
		public MessageType Type
		{
			get { return StanzaHelper.GetEnum(GetAttribute("type"), MessageType.normal); }
			set { SetAttribute("type", value == MessageType.normal ? null : value.ToString()); }
		}

		public string Subject
		{
			get { return GetTag("subject"); }
			set { StanzaHelper.SetText(this, "subject", value); }
		}

		public string Body
		{
			get { return GetTag("body"); }
			set { StanzaHelper.SetText(this, "body", value); }
		}
	}

	public class IQ : Element
	{
		public IQ() : base("iq")
		{
			Namespace = ClientNamespace;
			Type = IqType.get;
		}

		public IQ(IqType type) : this()
		{
			Type = type;
		}

		public IqType Type
		{
			get { return StanzaHelper.GetEnum(GetAttribute("type"), IqType.get); }
			set { SetAttribute("type", value.ToString()); }
		}

		public Jid From
		{
			get { return StanzaHelper.GetJid(this, "from"); }
			set { StanzaHelper.SetJid(this, "from", value); }
		}

		public Jid To
		{
			get { return StanzaHelper.GetJid(this, "to"); }
			set { StanzaHelper.SetJid(this, "to", value); }
		}

		public string Id
		{
			get { return GetAttribute("id"); }
			set { SetAttribute("id", value); }
		}

		/// <summary>The first child element (the query, vCard, ...); setting it replaces the children.</summary>
		public Element Query
		{
			get { return FirstChild; }
			set
			{
				RemoveAllChildren();
				if (value != null)
					AddChild(value);
			}
		}
	}
}
