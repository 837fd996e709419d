// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;

namespace agsXMPP
{
	/// <summary>A Jabber ID, "user@server/resource"; user and resource are optional.</summary>
	public class Jid
	{
		private readonly string user;
		private readonly string server;
		private readonly string resource;

		public Jid(string jid)
		{
			jid = jid.Trim();
			// RFC 7622: the resource is everything after the first '/', the local part is what
			// comes before the '@' of the rest.
			string rest = jid;
			int slash = jid.IndexOf('/');
			if (slash >= 0)
			{
				resource = jid.Substring(slash + 1);
				rest = jid.Substring(0, slash);
			}
			int at = rest.IndexOf('@');
			if (at >= 0)
			{
				user = rest.Substring(0, at);
				server = rest.Substring(at + 1);
			}
			else
				server = rest;
			user = Empty(user);
			resource = Empty(resource);
			server = server ?? "";
		}

		public Jid(string user, string server, string resource)
		{
			this.user = Empty(user);
			this.server = server ?? "";
			this.resource = Empty(resource);
		}

		private static string Empty(string s)
		{
			return string.IsNullOrEmpty(s) ? null : s;
		}

		public string User { get { return user; } }
		public string Server { get { return server; } }
		public string Resource { get { return resource; } }

		/// <summary>"user@server" (or "server" when there is no user).</summary>
		public string Bare { get { return user == null ? server : user + "@" + server; } }

		/// <summary>The full form, with "/resource" when there is one.</summary>
		public override string ToString()
		{
			return resource == null ? Bare : Bare + "/" + resource;
		}

		/// <summary>Equal when the full forms are equal (user and server compared case-insensitively).</summary>
		public override bool Equals(object obj)
		{
			Jid other = obj as Jid;
			if (other == null)
				return false;
			return string.Equals(Bare, other.Bare, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(resource, other.resource, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return Bare.ToLowerInvariant().GetHashCode() ^ (resource == null ? 0 : resource.GetHashCode());
		}
	}
}
