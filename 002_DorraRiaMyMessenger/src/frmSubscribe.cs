/*
 * Holds the connection and the requester's JID and answers the request through the connection's
 * presence manager. Accept makes two presence calls, Refuse makes one, and Later makes none. Each
 * button then closes the dialog, so Later leaves the request unanswered.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Someone asks to see your presence: Accept approves (and asks for theirs in return), Refuse
    /// refuses, Later just closes.
    /// </summary>
    public class frmSubscribe : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblRequest;
        private System.Windows.Forms.Button cmdAccept;
        private System.Windows.Forms.Button cmdRefuse;
        private System.Windows.Forms.Button cmdLater;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        private Jid from;

        public frmSubscribe(XmppClientConnection con, Jid from)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.from = from;
            // Shows only the bare JID, so the requester's resource is left out of the message.
            lblRequest.Text = from.Bare + " wants to add you to his contact list and see your presence.";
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
            this.lblRequest = new System.Windows.Forms.Label();
            this.cmdAccept = new System.Windows.Forms.Button();
            this.cmdRefuse = new System.Windows.Forms.Button();
            this.cmdLater = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRequest
            // 
            this.lblRequest.Location = new System.Drawing.Point(12, 12);
            this.lblRequest.Name = "lblRequest";
            this.lblRequest.Size = new System.Drawing.Size(272, 48);
            this.lblRequest.TabIndex = 0;
            this.lblRequest.Text = "Subscription request";
            // 
            // cmdAccept
            // 
            this.cmdAccept.Location = new System.Drawing.Point(47, 68);
            this.cmdAccept.Name = "cmdAccept";
            this.cmdAccept.Size = new System.Drawing.Size(75, 23);
            this.cmdAccept.TabIndex = 1;
            this.cmdAccept.Text = "Accept";
            this.cmdAccept.Click += new System.EventHandler(this.cmdAccept_Click);
            // 
            // cmdRefuse
            // 
            this.cmdRefuse.Location = new System.Drawing.Point(128, 68);
            this.cmdRefuse.Name = "cmdRefuse";
            this.cmdRefuse.Size = new System.Drawing.Size(75, 23);
            this.cmdRefuse.TabIndex = 2;
            this.cmdRefuse.Text = "Refuse";
            this.cmdRefuse.Click += new System.EventHandler(this.cmdRefuse_Click);
            // 
            // cmdLater
            // 
            this.cmdLater.Location = new System.Drawing.Point(209, 68);
            this.cmdLater.Name = "cmdLater";
            this.cmdLater.Size = new System.Drawing.Size(75, 23);
            this.cmdLater.TabIndex = 3;
            this.cmdLater.Text = "Later";
            this.cmdLater.Click += new System.EventHandler(this.cmdLater_Click);
            // 
            // frmSubscribe
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(296, 104);
            this.Controls.Add(this.cmdLater);
            this.Controls.Add(this.cmdRefuse);
            this.Controls.Add(this.cmdAccept);
            this.Controls.Add(this.lblRequest);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSubscribe";
            this.Text = "Subscription Request";
            this.ResumeLayout(false);

        }
        #endregion

        private void cmdAccept_Click(object sender, System.EventArgs e)
        {
            // Approving lets the requester see this user's presence. The Subscribe that follows
            // asks for the requester's presence, so both sides are subscribed once the requester
            // approves in turn.
            XmppCon.PresenceManager.ApproveSubscriptionRequest(from);
            XmppCon.PresenceManager.Subscribe(from);
            Close();
        }

        private void cmdRefuse_Click(object sender, System.EventArgs e)
        {
            // Sends the refusal before closing, so the requester gets an answer.
            XmppCon.PresenceManager.RefuseSubscriptionRequest(from);
            Close();
        }

        private void cmdLater_Click(object sender, System.EventArgs e)
        {
            // Nothing is sent to the requester.
            Close();
        }
    }
}
