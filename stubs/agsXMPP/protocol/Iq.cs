// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;

namespace agsXMPP.protocol.iq
{
}

namespace agsXMPP.protocol.iq.roster
{
	public enum SubscriptionType { none, to, from, both, remove }

	public class RosterItem : Element
	{
		internal const string RosterNamespace = "jabber:iq:roster";

		public RosterItem() : base("item") { }

		/// <summary>The 'jid' attribute.</summary>
		public Jid Jid
		{
			get { return StanzaHelper.GetJid(this, "jid"); }
			set { StanzaHelper.SetJid(this, "jid", value); }
		}

		/// <summary>The 'name' attribute, or null.</summary>
		public string Name
		{
			get { return GetAttribute("name"); }
			set { SetAttribute("name", value); }
		}

		/// <summary>The 'subscription' attribute; none when there is none.</summary>
		public SubscriptionType Subscription
		{
			get { return StanzaHelper.GetEnum(GetAttribute("subscription"), SubscriptionType.none); }
			set { SetAttribute("subscription", value == SubscriptionType.none ? null : value.ToString()); }
		}

		/// <summary>The group elements; each one's Value is a group name.</summary>
		public ElementList GetGroups() { return SelectElements("group"); }
	}

	/// <summary>An iq with a jabber:iq:roster query.</summary>
	public class RosterIq : IQ
	{
		public RosterIq()
		{
			AddChild(new Element("query", null, RosterItem.RosterNamespace));
		}

		public RosterIq(IqType type) : base(type)
		{
			AddChild(new Element("query", null, RosterItem.RosterNamespace));
		}
	}
}

namespace agsXMPP.protocol.iq.agent
{
	/// <summary>A service of the server (one disco item).</summary>
	public class Agent : Element
	{
		internal const string DiscoItemsNamespace = "http://jabber.org/protocol/disco#items";

		public Agent() : base("item") { }

		/// <summary>The 'jid' attribute.</summary>
		public Jid Jid
		{
			get { return StanzaHelper.GetJid(this, "jid"); }
			set { StanzaHelper.SetJid(this, "jid", value); }
		}

		/// <summary>The 'name' attribute, or null.</summary>
		public string Name
		{
			get { return GetAttribute("name"); }
			set { SetAttribute("name", value); }
		}
	}
}
