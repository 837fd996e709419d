/*
 * Shows a contact's vCard read-only. On Load it sends a vcard-temp get request, and the reply
 * handler copies the name, nickname, birthday, e-mail, web page and description into the text
 * boxes. The handler ignores replies that arrive after the dialog is disposed, and it moves onto
 * the UI thread before touching controls. lblStatus reports an error or a missing card.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Fetches and shows a contact's vCard.
    /// </summary>
    public class frmVcard : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblNickname;
        private System.Windows.Forms.TextBox txtNickname;
        private System.Windows.Forms.Label lblBirthday;
        private System.Windows.Forms.TextBox txtBirthday;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblUrl;
        private System.Windows.Forms.TextBox txtUrl;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private Jid jid;
        private XmppClientConnection XmppCon;

        public frmVcard(Jid jid, XmppClientConnection con)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.jid = jid;
            this.XmppCon = con;
            this.Text = "VCard of " + jid.Bare;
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
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblNickname = new System.Windows.Forms.Label();
            this.txtNickname = new System.Windows.Forms.TextBox();
            this.lblBirthday = new System.Windows.Forms.Label();
            this.txtBirthday = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblUrl = new System.Windows.Forms.Label();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(80, 20);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(96, 12);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(240, 20);
            this.txtName.TabIndex = 1;
            // 
            // lblNickname
            // 
            this.lblNickname.Location = new System.Drawing.Point(12, 43);
            this.lblNickname.Name = "lblNickname";
            this.lblNickname.Size = new System.Drawing.Size(80, 20);
            this.lblNickname.TabIndex = 2;
            this.lblNickname.Text = "Nickname:";
            // 
            // txtNickname
            // 
            this.txtNickname.Location = new System.Drawing.Point(96, 40);
            this.txtNickname.Name = "txtNickname";
            this.txtNickname.ReadOnly = true;
            this.txtNickname.Size = new System.Drawing.Size(240, 20);
            this.txtNickname.TabIndex = 3;
            // 
            // lblBirthday
            // 
            this.lblBirthday.Location = new System.Drawing.Point(12, 71);
            this.lblBirthday.Name = "lblBirthday";
            this.lblBirthday.Size = new System.Drawing.Size(80, 20);
            this.lblBirthday.TabIndex = 4;
            this.lblBirthday.Text = "Birthday:";
            // 
            // txtBirthday
            // 
            this.txtBirthday.Location = new System.Drawing.Point(96, 68);
            this.txtBirthday.Name = "txtBirthday";
            this.txtBirthday.ReadOnly = true;
            this.txtBirthday.Size = new System.Drawing.Size(240, 20);
            this.txtBirthday.TabIndex = 5;
            // 
            // lblEmail
            // 
            this.lblEmail.Location = new System.Drawing.Point(12, 99);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(80, 20);
            this.lblEmail.TabIndex = 6;
            this.lblEmail.Text = "E-mail:";
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(96, 96);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.ReadOnly = true;
            this.txtEmail.Size = new System.Drawing.Size(240, 20);
            this.txtEmail.TabIndex = 7;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new System.Drawing.Point(12, 127);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(80, 20);
            this.lblUrl.TabIndex = 8;
            this.lblUrl.Text = "Web page:";
            // 
            // txtUrl
            // 
            this.txtUrl.Location = new System.Drawing.Point(96, 124);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.ReadOnly = true;
            this.txtUrl.Size = new System.Drawing.Size(240, 20);
            this.txtUrl.TabIndex = 9;
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(12, 155);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(80, 20);
            this.lblDescription.TabIndex = 10;
            this.lblDescription.Text = "Description:";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(96, 152);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(240, 80);
            this.txtDescription.TabIndex = 11;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 246);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(240, 20);
            this.lblStatus.TabIndex = 12;
            this.lblStatus.Text = "Loading the vCard...";
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(261, 243);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 13;
            this.cmdClose.Text = "Close";
            // 
            // frmVcard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(348, 278);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtUrl);
            this.Controls.Add(this.lblUrl);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtBirthday);
            this.Controls.Add(this.lblBirthday);
            this.Controls.Add(this.txtNickname);
            this.Controls.Add(this.lblNickname);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVcard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VCard";
            this.Load += new System.EventHandler(this.frmVcard_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void frmVcard_Load(object sender, System.EventArgs e)
        {
            // The resource is dropped, because a vCard belongs to the account and not to one
            // connected resource.
            IQ iq = Util.QueryIq(IqType.get, new Jid(jid.Bare), "vCard", "vcard-temp");
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnVcardResult), null);
        }

        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnVcardResult(object sender, IQ iq, object data)
        {
            // A reply that arrives after the dialog closes is ignored.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                // Posts the same call to the UI thread when the reply comes in on another thread.
                BeginInvoke(new IqResultDelegate(OnVcardResult), new object[] { sender, iq, data });
                return;
            }
            if (iq.Type == IqType.error)
            {
                lblStatus.Text = "No vCard: " + Util.ErrorText(iq);
                return;
            }
            Element vcard = iq.Query;
            // A vCard element that is empty, or missing, counts as no published card, so the
            // fields stay blank.
            if (vcard == null || vcard.ChildNodes.Count <= 0)
            {
                lblStatus.Text = "This contact has not published a vCard.";
                return;
            }
            // GetTag reads a direct child's text. A missing tag gives null, which leaves the box
            // empty.
            txtName.Text = vcard.GetTag("FN");
            txtNickname.Text = vcard.GetTag("NICKNAME");
            txtBirthday.Text = vcard.GetTag("BDAY");
            // The address sits under USERID inside an EMAIL element, so it needs one more step.
            // Only the first EMAIL element is read.
            Element email = vcard.SelectSingleElement("EMAIL");
            txtEmail.Text = (email == null) ? "" : email.GetTag("USERID");
            txtUrl.Text = vcard.GetTag("URL");
            txtDescription.Text = vcard.GetTag("DESC");
            // Clearing the status marks the load as done.
            lblStatus.Text = "";
        }
    }
}
