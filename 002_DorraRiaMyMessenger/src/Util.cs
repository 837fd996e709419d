using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using agsXMPP;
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

        /// <summary>
        /// An iq of the given type to a service, holding one empty element (tag) in the namespace
        /// ns; its fields are added to iq.Query.
        /// </summary>
        public static IQ QueryIq(IqType type, Jid to, string tag, string ns)
        {
            IQ iq = new IQ(type);
            iq.To = to;
            iq.Query = new Element(tag, null, ns);
            return iq;
        }

        /// <summary>
        /// Adds a label and a text box for one field of a service's form to the panel and to
        /// fields; the box's Tag holds the field's name.
        /// </summary>
        public static TextBox AddField(Panel panel, ArrayList fields, Element field)
        {
            int y = fields.Count * 28;
            Label label = new Label();
            label.Location = new Point(0, y + 3);
            label.Size = new Size(90, 20);
            label.Text = field.TagName + ":";
            TextBox box = new TextBox();
            box.Location = new Point(96, y);
            box.Size = new Size(220, 20);
            box.Text = field.Value;
            box.Tag = field.TagName;
            panel.Controls.Add(label);
            panel.Controls.Add(box);
            fields.Add(box);
            return box;
        }

        /// <summary>
        /// Asks a service for its instructions on an action ("search" in jabber:iq:search or
        /// "register" in jabber:iq:register). The answer closes the browser form with OK and a
        /// param in its Tag, or shows why the service refused.
        /// </summary>
        public static void AskInstructions(Form form, Label status, XmppClientConnection con, string action, string ns, string service)
        {
            status.Text = "Asking " + service + "...";
            con.IqGrabber.SendIq(QueryIq(IqType.get, new Jid(service), "query", ns), new IqCB(OnInstructionsResult),
                new object[] { form, status, new param(action, "", service) });
        }

        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private static void OnInstructionsResult(object sender, IQ iq, object data)
        {
            object[] state = (object[])data;
            Form form = (Form)state[0];
            if (form.IsDisposed)
                return;
            if (form.InvokeRequired)
            {
                form.BeginInvoke(new IqResultDelegate(OnInstructionsResult), new object[] { sender, iq, data });
                return;
            }
            ((Label)state[1]).Text = "";
            param p = (param)state[2];
            if (iq.Type == IqType.error)
            {
                MessageBox.Show(form, p.ServiceName + " refused: " + ErrorText(iq), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string instructions = (iq.Query == null) ? null : iq.Query.GetTag("instructions");
            p.Instructions = (instructions == null) ? "" : instructions;
            form.Tag = p;
            form.DialogResult = DialogResult.OK;
        }
    }
}
