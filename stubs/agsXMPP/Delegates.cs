// Stand-in for the agsXMPP client library: a small working replacement written from the
// messenger's calls, not from that library's code. It speaks real XMPP over TCP.
using System;
using agsXMPP.protocol.client;

namespace agsXMPP
{
	public delegate void XmlHandler(object sender, string xml);
	public delegate void ObjectHandler(object sender);
	public delegate void ErrorHandler(object sender, Exception ex);
	/// <summary>Answer to an iq sent through IqGrabber.SendIq; data is the caller's cbArg.</summary>
	public delegate void IqCB(object sender, IQ iq, object data);
}
