/*
 * Mirrors the raw XML traffic of an XmppClientConnection into a read-only rich text box. The
 * constructor hooks the connection's read and write XML events. Each handler moves onto the UI
 * thread and appends a colored prefix followed by the XML. Closing the form unhooks both handlers.
 * The connection belongs to the caller; this form only subscribes to it and never disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Shows the XML sent and received on the connection, live, while it is open.
    /// </summary>
    public class frmDebugXml : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RichTextBox rtfDebug;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Kept so both handlers can be removed again on close; Dispose does not touch this
        /// connection.
        /// </summary>
        private XmppClientConnection XmppCon;

        public frmDebugXml(XmppClientConnection con)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            // Traffic is shown only from this point on; stanzas exchanged before the form was
            // built never appear.
            XmppCon.OnReadXml += new XmlHandler(XmppCon_OnReadXml);
            XmppCon.OnWriteXml += new XmlHandler(XmppCon_OnWriteXml);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtfDebug = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtfDebug
            // 
            this.rtfDebug.BackColor = System.Drawing.Color.White;
            this.rtfDebug.DetectUrls = false;
            this.rtfDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtfDebug.Location = new System.Drawing.Point(0, 0);
            this.rtfDebug.Name = "rtfDebug";
            this.rtfDebug.ReadOnly = true;
            this.rtfDebug.Size = new System.Drawing.Size(560, 400);
            this.rtfDebug.TabIndex = 0;
            this.rtfDebug.Text = "";
            // 
            // frmDebugXml
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(560, 400);
            this.Controls.Add(this.rtfDebug);
            this.Name = "frmDebugXml";
            this.Text = "Debug XML";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmDebugXml_FormClosed);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Matches the handler signature so BeginInvoke can call the same method again on the UI
        /// thread.
        /// </summary>
        private delegate void XmlDelegate(object sender, string xml);
        private void XmppCon_OnReadXml(object sender, string xml)
        {
            // The connection may raise this event off the UI thread. BeginInvoke queues the same
            // call onto the form's thread without blocking the caller. The return keeps the
            // off-thread call from touching the control.
            if (this.InvokeRequired)
            {
                BeginInvoke(new XmlDelegate(XmppCon_OnReadXml), new object[] { sender, xml });
                return;
            }
            AddXml("RECV: ", Color.Red, xml);
        }

        private void XmppCon_OnWriteXml(object sender, string xml)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new XmlDelegate(XmppCon_OnWriteXml), new object[] { sender, xml });
                return;
            }
            AddXml("SEND: ", Color.Blue, xml);
        }

        /// <summary>
        /// Moving the caret to the end with an empty selection makes SelectionColor apply to the
        /// text appended next. The prefix takes the given color, then the XML is written in black
        /// and ended with CRLF. Example: a received stanza shows as "RECV: " in red, then the
        /// stanza in black.
        /// </summary>
        private void AddXml(string prefix, Color color, string xml)
        {
            rtfDebug.SelectionStart = rtfDebug.Text.Length;
            rtfDebug.SelectionLength = 0;
            rtfDebug.SelectionColor = color;
            rtfDebug.AppendText(prefix);
            rtfDebug.SelectionColor = Color.Black;
            rtfDebug.AppendText(xml);
            rtfDebug.AppendText("\r\n");
        }

        private void frmDebugXml_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A newly created delegate still removes the original, because delegates to the same
            // method on the same instance compare equal. Without this, the connection would keep
            // calling into the closed form.
            XmppCon.OnReadXml -= new XmlHandler(XmppCon_OnReadXml);
            XmppCon.OnWriteXml -= new XmlHandler(XmppCon_OnWriteXml);
        }
    }
}
