/*
 * Registers the account with a service through the jabber:iq:register exchange. On Load the form
 * asks the service for its registration fields, and the reply builds one text box per field in
 * pnlFields and enables Register. Register sends every box's Tag and text back in an IQ set. The
 * result callback either shows a notice and closes the form with OK, or shows the refusal and
 * enables Register again. Replies from the connection are moved to the UI thread before they touch
 * any control.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Shows a service's instructions and registration fields, submits them and says whether the
    /// service accepted.
    /// </summary>
    public class frmRegService : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInstructions;
        private System.Windows.Forms.Panel pnlFields;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdRegister;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        /// <summary>
        /// The service's JID; it receives both the field request and the submitted values.
        /// </summary>
        private Jid service;
        /// <summary>
        /// One text box per registration field; each Tag is the field's element name.
        /// </summary>
        private ArrayList fields = new ArrayList();

        /// <summary>
        /// The instructions are shown as passed in; the fields arrive later, in OnFieldsResult.
        /// </summary>
        public frmRegService(XmppClientConnection con, string instructions, Jid service)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.service = service;
            this.Text = "Register with " + service;
            lblInstructions.Text = instructions;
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
            this.lblInstructions = new System.Windows.Forms.Label();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdRegister = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInstructions
            // 
            this.lblInstructions.Location = new System.Drawing.Point(12, 9);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(340, 32);
            this.lblInstructions.TabIndex = 0;
            // 
            // pnlFields
            // 
            this.pnlFields.AutoScroll = true;
            this.pnlFields.Location = new System.Drawing.Point(12, 44);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new System.Drawing.Size(340, 150);
            this.pnlFields.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 205);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(178, 32);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "Loading the registration fields...";
            // 
            // cmdRegister
            // 
            this.cmdRegister.Enabled = false;
            this.cmdRegister.Location = new System.Drawing.Point(196, 205);
            this.cmdRegister.Name = "cmdRegister";
            this.cmdRegister.Size = new System.Drawing.Size(75, 23);
            this.cmdRegister.TabIndex = 3;
            this.cmdRegister.Text = "Register";
            this.cmdRegister.Click += new System.EventHandler(this.cmdRegister_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(277, 205);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 4;
            this.cmdClose.Text = "Close";
            // 
            // frmRegService
            // 
            this.AcceptButton = this.cmdRegister;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(364, 244);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdRegister);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.lblInstructions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRegService";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register with a Service";
            this.Load += new System.EventHandler(this.frmRegService_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmRegService_Load(object sender, System.EventArgs e)
        {
            // The get asks the service which fields it wants; the reply lists them as children of
            // the query.
            IQ iq = Util.QueryIq(IqType.get, service, "query", "jabber:iq:register");
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnFieldsResult), null);
        }

        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnFieldsResult(object sender, IQ iq, object data)
        {
            // A reply that arrives after the form was closed is dropped.
            if (this.IsDisposed)
                return;
            // Replies can come in on the connection's thread, so the call is queued to the UI
            // thread and this one returns.
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnFieldsResult), new object[] { sender, iq, data });
                return;
            }
            // Without fields Register stays disabled, so nothing can be sent and only Close is
            // left.
            if (iq.Type == IqType.error || iq.Query == null)
            {
                lblStatus.Text = "The service gave no registration fields: " + Util.ErrorText(iq);
                return;
            }
            lblStatus.Text = "";
            // Each remaining child becomes one text box, in reply order; username, password and
            // email children give three boxes and three entries in fields.
            foreach (Element field in iq.Query.ChildNodes)
            {
                // The instructions are shown already and a data form (x) is not used. "registered"
                // says that you are registered already; registering again updates the fields.
                if (field.TagName == "registered")
                    lblStatus.Text = "You are registered already.";
                if (field.TagName == "instructions" || field.TagName == "x" || field.TagName == "registered")
                    continue;
                TextBox box = Util.AddField(pnlFields, fields, field);
                // Only an element named password is masked; every other field shows plain text.
                if (field.TagName == "password")
                    box.PasswordChar = '*';
            }
            // Enabled even when every child was skipped, in which case the set carries a query
            // with no fields.
            cmdRegister.Enabled = true;
        }

        private void cmdRegister_Click(object sender, System.EventArgs e)
        {
            IQ iq = Util.QueryIq(IqType.set, service, "query", "jabber:iq:register");
            // Boxes are read in the order they were added, and each becomes a child named by its
            // Tag; a box tagged username holding "name" becomes a username element with the text
            // "name".
            foreach (TextBox box in fields)
                iq.Query.AddChild(new Element((string)box.Tag, box.Text));
            lblStatus.Text = "Registering...";
            // Register stays off until the reply arrives, so the set goes out once; an error turns
            // it on again.
            cmdRegister.Enabled = false;
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnRegisterResult), null);
        }

        private void OnRegisterResult(object sender, IQ iq, object data)
        {
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnRegisterResult), new object[] { sender, iq, data });
                return;
            }
            // A refusal keeps the typed values in the boxes for another try.
            if (iq.Type == IqType.error)
            {
                lblStatus.Text = "";
                cmdRegister.Enabled = true;
                MessageBox.Show(this, service + " refused the registration: " + Util.ErrorText(iq), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(this, service + " accepted the registration.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // When the form was shown with ShowDialog, this closes it and returns OK to the
            // caller.
            this.DialogResult = DialogResult.OK;
        }
    }
}
