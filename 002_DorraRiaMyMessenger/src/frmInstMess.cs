/*
 * Sends one normal-type XMPP message built from the To, Subject and Body fields over a connection
 * supplied by the caller. Send checks only that a recipient was entered, builds the message, adds
 * a subject when one was typed and sets DialogResult to OK, which closes the modal dialog. Cancel
 * closes it through the CancelButton setting.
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
    /// Sends a single message (normal type): To, subject and body.
    /// </summary>
    public class frmInstMess : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.TextBox txtTo;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.TextBox txtBody;
        private System.Windows.Forms.Button cmdSend;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;

        public frmInstMess(XmppClientConnection con)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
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
            this.lblTo = new System.Windows.Forms.Label();
            this.txtTo = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.txtBody = new System.Windows.Forms.TextBox();
            this.cmdSend = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTo
            // 
            this.lblTo.Location = new System.Drawing.Point(12, 15);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(60, 20);
            this.lblTo.TabIndex = 0;
            this.lblTo.Text = "To:";
            // 
            // txtTo
            // 
            this.txtTo.Location = new System.Drawing.Point(76, 12);
            this.txtTo.Name = "txtTo";
            this.txtTo.Size = new System.Drawing.Size(300, 20);
            this.txtTo.TabIndex = 1;
            // 
            // lblSubject
            // 
            this.lblSubject.Location = new System.Drawing.Point(12, 43);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new System.Drawing.Size(60, 20);
            this.lblSubject.TabIndex = 2;
            this.lblSubject.Text = "Subject:";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(76, 40);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(300, 20);
            this.txtSubject.TabIndex = 3;
            // 
            // txtBody
            // 
            this.txtBody.AcceptsReturn = true;
            this.txtBody.Location = new System.Drawing.Point(12, 70);
            this.txtBody.Multiline = true;
            this.txtBody.Name = "txtBody";
            this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBody.Size = new System.Drawing.Size(364, 150);
            this.txtBody.TabIndex = 4;
            // 
            // cmdSend
            // 
            this.cmdSend.Location = new System.Drawing.Point(220, 230);
            this.cmdSend.Name = "cmdSend";
            this.cmdSend.Size = new System.Drawing.Size(75, 23);
            this.cmdSend.TabIndex = 5;
            this.cmdSend.Text = "Send";
            this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(301, 230);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            // 
            // frmInstMess
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(388, 264);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSend);
            this.Controls.Add(this.txtBody);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtTo);
            this.Controls.Add(this.lblTo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInstMess";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Instant Message";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void cmdSend_Click(object sender, System.EventArgs e)
        {
            // Only emptiness is checked here, and whitespace-only input counts as empty; this
            // method makes no other syntax check of the JID.
            if (txtTo.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please enter the JID to send the message to.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The recipient is trimmed, so " user@server " becomes "user@server", but the body is
            // passed as typed, keeping its leading spaces and line breaks.
            agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message(new Jid(txtTo.Text.Trim()), MessageType.normal, txtBody.Text);
            // A blank subject leaves the Subject property untouched.
            if (txtSubject.Text.Trim() != "")
                msg.Subject = txtSubject.Text.Trim();
            XmppCon.Send(msg);
            // On a modal form this closes the dialog; the caller sees OK only after the message
            // has been handed to Send.
            this.DialogResult = DialogResult.OK;
        }
    }
}
