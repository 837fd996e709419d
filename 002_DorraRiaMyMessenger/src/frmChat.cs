/*
 * Shows a conversation with one contact in a read-only rich text box and sends typed lines to that
 * contact as chat messages. The form subscribes to the connection's message event in its
 * constructor and drops the subscription when it closes. Incoming events are moved to the UI
 * thread and filtered by bare address before IncomingMessage appends them. IncomingMessage is
 * public, so other code can also hand messages to an open window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// A chat window with one contact. While it is open it is entered in Util.Forms under the
    /// contact's bare JID and takes the contact's messages from the connection itself.
    /// </summary>
    public class frmChat : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RichTextBox rtfChat;
        private System.Windows.Forms.TextBox txtSend;
        private System.Windows.Forms.Button cmdSend;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private Jid jid;
        private XmppClientConnection XmppCon;
        /// <summary>
        /// Shown in the window title and as the speaker name above the contact's messages.
        /// </summary>
        private string nickname;

        public frmChat(Jid jid, XmppClientConnection con, string nickname)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.jid = jid;
            this.XmppCon = con;
            this.nickname = nickname;
            this.Text = "Chat with " + nickname;

            // Registering overwrites any window already stored under this bare JID.
            Util.Forms[jid.Bare] = this;
            XmppCon.OnMessage += new XmppClientConnection.MessageHandler(XmppCon_OnMessage);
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
            this.rtfChat = new System.Windows.Forms.RichTextBox();
            this.txtSend = new System.Windows.Forms.TextBox();
            this.cmdSend = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtfChat
            // 
            this.rtfChat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtfChat.BackColor = System.Drawing.Color.White;
            this.rtfChat.DetectUrls = false;
            this.rtfChat.HideSelection = false;
            this.rtfChat.Location = new System.Drawing.Point(8, 8);
            this.rtfChat.Name = "rtfChat";
            this.rtfChat.ReadOnly = true;
            this.rtfChat.Size = new System.Drawing.Size(376, 280);
            this.rtfChat.TabIndex = 2;
            this.rtfChat.Text = "";
            // 
            // txtSend
            // 
            this.txtSend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSend.Location = new System.Drawing.Point(8, 298);
            this.txtSend.Name = "txtSend";
            this.txtSend.Size = new System.Drawing.Size(295, 20);
            this.txtSend.TabIndex = 0;
            // 
            // cmdSend
            // 
            this.cmdSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSend.Location = new System.Drawing.Point(309, 296);
            this.cmdSend.Name = "cmdSend";
            this.cmdSend.Size = new System.Drawing.Size(75, 23);
            this.cmdSend.TabIndex = 1;
            this.cmdSend.Text = "Send";
            this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
            // 
            // frmChat
            // 
            this.AcceptButton = this.cmdSend;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(392, 328);
            this.Controls.Add(this.cmdSend);
            this.Controls.Add(this.txtSend);
            this.Controls.Add(this.rtfChat);
            this.Name = "frmChat";
            this.Text = "Chat";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmChat_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Has the handler's signature so BeginInvoke can call the same handler again on the UI
        /// thread.
        /// </summary>
        private delegate void OnMessageDelegate(object sender, agsXMPP.protocol.client.Message msg);
        /// <summary>
        /// Takes the contact's later messages; frmMain leaves a sender whose window is open alone.
        /// </summary>
        private void XmppCon_OnMessage(object sender, agsXMPP.protocol.client.Message msg)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the connection's thread is
                // not held while the text box updates.
                BeginInvoke(new OnMessageDelegate(XmppCon_OnMessage), new object[] { sender, msg });
                return;
            }
            // The comparison uses lowercased bare addresses, so messages from any resource of the
            // contact show here, and messages with no sender are skipped.
            if (msg.From == null || msg.From.Bare.ToLower() != jid.Bare.ToLower())
                return;
            IncomingMessage(msg);
        }

        public void IncomingMessage(agsXMPP.protocol.client.Message msg)
        {
            // Messages without a body (chat states and the like) show nothing.
            if (msg.Body == null)
                return;
            // Moving the caret to the end makes the colour set next apply to the appended text:
            // the header in red, then the subject and body in black.
            rtfChat.SelectionStart = rtfChat.Text.Length;
            rtfChat.SelectionColor = Color.Red;
            rtfChat.AppendText(nickname + " said: \r\n");
            rtfChat.SelectionColor = Color.Black;
            if (msg.Subject != null && msg.Subject != "")
                rtfChat.AppendText("  [" + msg.Subject + "]\r\n");
            rtfChat.AppendText("  " + msg.Body + "\r\n");
        }

        private void OutgoingMessage(string text)
        {
            rtfChat.SelectionStart = rtfChat.Text.Length;
            rtfChat.SelectionColor = Color.Blue;
            rtfChat.AppendText("Me said: \r\n");
            rtfChat.SelectionColor = Color.Black;
            rtfChat.AppendText("  " + text + "\r\n");
        }

        private void cmdSend_Click(object sender, System.EventArgs e)
        {
            string text = txtSend.Text.Trim();
            if (text == "")
                return;
            // The message goes to the JID given to the constructor and is echoed locally only
            // after Send returns.
            XmppCon.Send(new agsXMPP.protocol.client.Message(jid, MessageType.chat, text));
            OutgoingMessage(text);
            txtSend.Text = "";
            txtSend.Focus();
        }

        private void frmChat_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A new delegate built from the same method and instance compares equal, so this
            // removes the one added in the constructor. Without it, the connection would keep
            // calling into the closed form.
            XmppCon.OnMessage -= new XmppClientConnection.MessageHandler(XmppCon_OnMessage);
            // A newer window for the same contact may have taken the entry after a reset.
            if (Util.Forms[jid.Bare] == this)
                Util.Forms.Remove(jid.Bare);
        }
    }
}
