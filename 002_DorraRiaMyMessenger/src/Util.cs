using System;
using System.Collections;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace DorraRia.MyMessenger
{
    public class Util
    {
        /// <summary>
        /// The open chat windows, keyed by the bare JID string of the contact. A chat window adds
        /// itself when it opens and removes itself when it closes.
        /// </summary>
        public static Hashtable Forms = new Hashtable();

        /// <summary>
        /// The readable reason of an error answer: the error's text when the service gave one,
        /// else the name of its condition.
        /// </summary>
        public static string ErrorText(IQ iq)
        {
            Element error = iq.SelectSingleElement("error");
            if (error == null)
                return "unknown error";
            string text = error.GetTag("text");
            if (text != null && text != "")
                return text;
            foreach (Element condition in error.ChildNodes)
                return condition.TagName;
            return "unknown error";
        }
    }
}
