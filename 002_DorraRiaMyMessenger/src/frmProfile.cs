/*
 * Lets the user view and edit their own vCard. On Load the form asks the server for the vCard
 * stored at the bare JID, and the reply callback fills six text boxes and turns on Save, which
 * starts disabled. Save writes the trimmed box values into the loaded vCard element, or into a new
 * one, and sends it as an IQ set. The result callback either closes the form with OK or shows the
 * error and enables Save again. Both callbacks move to the UI thread first and share the vcard
 * field with Save.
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
    /// Loads your own vCard into editable fields and publishes it on Save.
    /// </summary>
    public class frmProfile : System.Windows.Forms.Form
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
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The account whose vCard is edited; only its bare part is used, for the title and the
        /// request.
        /// </summary>
        private Jid jid;
        /// <summary>
        /// Its IqGrabber sends both requests and hands each reply to the callback given with it.
        /// </summary>
        private XmppClientConnection XmppCon;
        /// <summary>
        /// The vCard as loaded, so that Save keeps the fields this form does not show.
        /// </summary>
        private Element vcard = null;

        public frmProfile(Jid jid, XmppClientConnection con)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.jid = jid;
            this.XmppCon = con;
            this.Text = "My VCard (" + jid.Bare + ")";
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
            this.cmdSave = new System.Windows.Forms.Button();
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
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(240, 80);
            this.txtDescription.TabIndex = 11;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 246);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(160, 20);
            this.lblStatus.TabIndex = 12;
            this.lblStatus.Text = "Loading the vCard...";
            // 
            // cmdSave
            // 
            this.cmdSave.Enabled = false;
            this.cmdSave.Location = new System.Drawing.Point(180, 243);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(75, 23);
            this.cmdSave.TabIndex = 13;
            this.cmdSave.Text = "Save";
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(261, 243);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 14;
            this.cmdClose.Text = "Cancel";
            // 
            // frmProfile
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(348, 278);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdSave);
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
            this.Name = "frmProfile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "My VCard";
            this.Load += new System.EventHandler(this.frmProfile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void frmProfile_Load(object sender, System.EventArgs e)
        {
            // Asks at the bare JID so the reply is the account's stored vCard, whatever resource
            // is connected; for user@host/home the request goes to user@host.
            IQ iq = Util.QueryIq(IqType.get, new Jid(jid.Bare), "vCard", "vcard-temp");
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnVcardResult), null);
        }

        /// <summary>
        /// Lets a callback queue itself on the UI thread with the same three arguments.
        /// </summary>
        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnVcardResult(object sender, IQ iq, object data)
        {
            // The reply can arrive after the form was closed; its controls must not be touched
            // then.
            if (this.IsDisposed)
                return;
            // Replies can come in on the connection's thread. The call is queued to the UI thread
            // and this one returns, so the code below runs only on the UI thread.
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnVcardResult), new object[] { sender, iq, data });
                return;
            }
            // Without a published vCard the fields stay empty and Save creates one.
            cmdSave.Enabled = true;
            lblStatus.Text = "";
            // An error reply or a result without a query leaves vcard null, so Save starts from a
            // fresh element.
            if (iq.Type == IqType.error || iq.Query == null)
                return;
            vcard = iq.Query;
            txtName.Text = vcard.GetTag("FN");
            txtNickname.Text = vcard.GetTag("NICKNAME");
            txtBirthday.Text = vcard.GetTag("BDAY");
            // The address sits one level down, as EMAIL then USERID, so the EMAIL element is found
            // first; without one the box is left empty.
            Element email = vcard.SelectSingleElement("EMAIL");
            txtEmail.Text = (email == null) ? "" : email.GetTag("USERID");
            txtUrl.Text = vcard.GetTag("URL");
            txtDescription.Text = vcard.GetTag("DESC");
        }

        private void cmdSave_Click(object sender, System.EventArgs e)
        {
            // Null when nothing was loaded; the new element gets the vcard-temp namespace that the
            // load request also used.
            if (vcard == null)
            {
                vcard = new Element("vCard");
                vcard.Namespace = "vcard-temp";
            }
            // Values are trimmed, so a box holding only spaces is sent as empty text.
            vcard.SetTag("FN", txtName.Text.Trim());
            vcard.SetTag("NICKNAME", txtNickname.Text.Trim());
            vcard.SetTag("BDAY", txtBirthday.Text.Trim());
            // Reuses the first EMAIL entry so its other children are kept; a new entry gets an
            // INTERNET child before USERID is set.
            Element email = vcard.SelectSingleElement("EMAIL");
            if (email == null)
            {
                email = new Element("EMAIL");
                email.AddChild(new Element("INTERNET"));
                vcard.AddChild(email);
            }
            email.SetTag("USERID", txtEmail.Text.Trim());
            vcard.SetTag("URL", txtUrl.Text.Trim());
            vcard.SetTag("DESC", txtDescription.Text.Trim());

            // A vCard set without a "to" is stored as the sender's own.
            IQ iq = new IQ(IqType.set);
            iq.Query = vcard;
            // Save stays off while the set is pending, so a second click cannot send it twice;
            // OnSaveResult turns it on again only on error.
            cmdSave.Enabled = false;
            lblStatus.Text = "Saving...";
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnSaveResult), null);
        }

        private void OnSaveResult(object sender, IQ iq, object data)
        {
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnSaveResult), new object[] { sender, iq, data });
                return;
            }
            // On error the form stays open with the edits in place, so the user can try again.
            if (iq.Type == IqType.error)
            {
                cmdSave.Enabled = true;
                lblStatus.Text = "";
                MessageBox.Show(this, "The vCard was not saved: " + Util.ErrorText(iq), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // When the form was shown with ShowDialog, setting DialogResult closes it and returns
            // OK to the caller.
            this.DialogResult = DialogResult.OK;
        }
    }
}
