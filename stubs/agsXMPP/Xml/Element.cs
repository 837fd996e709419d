// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace agsXMPP.Xml.Dom
{
	/// <summary>An XML element. Children added without a namespace take their parent's.</summary>
	public class Element
	{
		/// <summary>The namespace of stanzas: the default namespace of the client stream.</summary>
		internal const string ClientNamespace = "jabber:client";

		private readonly string tagName;
		private string ns;                 // explicit namespace, null when inherited
		internal string Prefix;            // kept from parsing (e.g. "stream"), for display only
		private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
		private readonly List<Element> children = new List<Element>();
		private readonly StringBuilder text = new StringBuilder();
		internal Element Parent;

		public Element(string tagName)
		{
			if (string.IsNullOrEmpty(tagName))
				throw new ArgumentException("An element needs a name.", "tagName");
			this.tagName = tagName;
		}

		public Element(string tagName, string text) : this(tagName)
		{
			Value = text;
		}

		public Element(string tagName, string text, string ns) : this(tagName, text)
		{
			Namespace = ns;
		}

		public string TagName { get { return tagName; } }

		/// <summary>The element's namespace; without one of its own, its parent's.</summary>
		public string Namespace
		{
			get
			{
				if (ns != null)
					return ns;
				return Parent == null ? null : Parent.Namespace;
			}
			set { ns = string.IsNullOrEmpty(value) ? null : value; }
		}

		/// <summary>Text content.</summary>
		public string Value
		{
			get { return text.ToString(); }
			set
			{
				text.Length = 0;
				if (value != null)
					text.Append(value);
			}
		}

		internal void AppendText(string s)
		{
			text.Append(s);
		}

		/// <summary>Null when absent.</summary>
		public string GetAttribute(string name)
		{
			int i = IndexOfAttribute(name);
			return i < 0 ? null : attributes[i].Value;
		}

		/// <summary>Sets the attribute; a null value removes it.</summary>
		public void SetAttribute(string name, string value)
		{
			int i = IndexOfAttribute(name);
			if (value == null)
			{
				if (i >= 0)
					attributes.RemoveAt(i);
				return;
			}
			KeyValuePair<string, string> a = new KeyValuePair<string, string>(name, value);
			if (i >= 0)
				attributes[i] = a;
			else
				attributes.Add(a);
		}

		private int IndexOfAttribute(string name)
		{
			for (int i = 0; i < attributes.Count; i++)
				if (attributes[i].Key == name)
					return i;
			return -1;
		}

		/// <summary>First direct child with that local name, or null.</summary>
		public Element SelectSingleElement(string tagName)
		{
			foreach (Element e in children)
				if (e.tagName == tagName)
					return e;
			return null;
		}

		/// <summary>Direct children with that local name.</summary>
		public ElementList SelectElements(string tagName)
		{
			List<Element> list = new List<Element>();
			foreach (Element e in children)
				if (e.tagName == tagName)
					list.Add(e);
			return new ElementList(list);
		}

		/// <summary>All direct child elements.</summary>
		public ElementList ChildNodes { get { return new ElementList(new List<Element>(children)); } }

		internal Element FirstChild { get { return children.Count > 0 ? children[0] : null; } }

		/// <summary>Text of the first direct child with that name, or null.</summary>
		public string GetTag(string tagName)
		{
			Element e = SelectSingleElement(tagName);
			return e == null ? null : e.Value;
		}

		/// <summary>Sets the text of that direct child, creating it when missing.</summary>
		public void SetTag(string tagName, string text)
		{
			Element e = SelectSingleElement(tagName);
			if (e == null)
			{
				e = new Element(tagName);
				AddChild(e);
			}
			e.Value = text;
		}

		internal void RemoveTag(string tagName)
		{
			Element e;
			while ((e = SelectSingleElement(tagName)) != null)
				RemoveChild(e);
		}

		public void AddChild(Element e)
		{
			if (e.Parent != null)
				e.Parent.RemoveChild(e);
			e.Parent = this;
			children.Add(e);
		}

		internal void RemoveChild(Element e)
		{
			if (children.Remove(e))
				e.Parent = null;
		}

		internal void RemoveAllChildren()
		{
			foreach (Element e in children)
				e.Parent = null;
			children.Clear();
			text.Length = 0;
		}

		/// <summary>The element as XML text.</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// A stanza on its own is shown as on the wire, where jabber:client is the default
			// namespace; any other element shows its namespace.
			Write(sb, Parent == null ? ClientNamespace : null);
			return sb.ToString();
		}

		/// <summary>Writes the element; contextNs is the namespace in scope where it is written.</summary>
		internal void Write(StringBuilder sb, string contextNs)
		{
			string myNs = Namespace;
			string name = tagName;
			bool declare = myNs != null && myNs != contextNs;
			if (Prefix != null && (Prefix == "stream" || Prefix == "db"))
			{
				// The stream's prefixes are declared on the stream header.
				name = Prefix + ":" + tagName;
				declare = false;
				myNs = contextNs;
			}
			sb.Append('<').Append(name);
			if (declare)
				sb.Append(" xmlns='").Append(Escape(myNs, true)).Append('\'');
			foreach (KeyValuePair<string, string> a in attributes)
				sb.Append(' ').Append(a.Key).Append("='").Append(Escape(a.Value, true)).Append('\'');
			if (children.Count == 0 && text.Length == 0)
			{
				sb.Append("/>");
				return;
			}
			sb.Append('>');
			if (text.Length > 0)
				sb.Append(Escape(text.ToString(), false));
			foreach (Element e in children)
				e.Write(sb, myNs);
			sb.Append("</").Append(name).Append('>');
		}

		internal static string Escape(string s, bool attribute)
		{
			StringBuilder sb = new StringBuilder(s.Length + 8);
			foreach (char c in s)
			{
				switch (c)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '\'': if (attribute) sb.Append("&apos;"); else sb.Append(c); break;
					case '"': if (attribute) sb.Append("&quot;"); else sb.Append(c); break;
					default:
						// Characters XML 1.0 does not allow would make the server end the stream.
						if (c < 0x20 && c != '\t' && c != '\n' && c != '\r')
							break;
						if (c == 0xFFFE || c == 0xFFFF)
							break;
						sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}
	}

	public class ElementList : IEnumerable
	{
		private readonly List<Element> items;

		internal ElementList(List<Element> items)
		{
			this.items = items;
		}

		public int Count { get { return items.Count; } }
		public Element this[int index] { get { return items[index]; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
