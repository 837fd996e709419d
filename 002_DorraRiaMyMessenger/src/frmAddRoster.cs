/*
 * Collects a contact's address, nickname and group in a fixed dialog. On Add it puts the contact
 * on the connection's roster and sends a presence subscription request to it. The connection comes
 * from the caller and is used only in the Add handler. Cancel or Escape leaves DialogResult as
 * Cancel, while a completed Add sets it to OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Adds a contact to the roster, with an optional nickname and group, and asks for its
    /// presence.
    /// </summary>
    public class frmAddRoster : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblJid;
        private System.Windows.Forms.TextBox txtJid;
        private System.Windows.Forms.Label lblNickname;
        private System.Windows.Forms.TextBox txtNickname;
        private System.Windows.Forms.Label lblGroup;
        private System.Windows.Forms.TextBox txtGroup;
        private System.Windows.Forms.Button cmdAdd;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Connection passed in by the caller; both the roster request and the subscription request
        /// go through it.
        /// </summary>
        private XmppClientConnection XmppCon;

        public frmAddRoster(XmppClientConnection con)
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
            this.lblJid = new System.Windows.Forms.Label();
            this.txtJid = new System.Windows.Forms.TextBox();
            this.lblNickname = new System.Windows.Forms.Label();
            this.txtNickname = new System.Windows.Forms.TextBox();
            this.lblGroup = new System.Windows.Forms.Label();
            this.txtGroup = new System.Windows.Forms.TextBox();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblJid
            // 
            this.lblJid.Location = new System.Drawing.Point(12, 15);
            this.lblJid.Name = "lblJid";
            this.lblJid.Size = new System.Drawing.Size(80, 20);
            this.lblJid.TabIndex = 0;
            this.lblJid.Text = "JID:";
            // 
            // txtJid
            // 
            this.txtJid.Location = new System.Drawing.Point(96, 12);
            this.txtJid.Name = "txtJid";
            this.txtJid.Size = new System.Drawing.Size(200, 20);
            this.txtJid.TabIndex = 1;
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
            this.txtNickname.Size = new System.Drawing.Size(200, 20);
            this.txtNickname.TabIndex = 3;
            // 
            // lblGroup
            // 
            this.lblGroup.Location = new System.Drawing.Point(12, 71);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(80, 20);
            this.lblGroup.TabIndex = 4;
            this.lblGroup.Text = "Group:";
            // 
            // txtGroup
            // 
            this.txtGroup.Location = new System.Drawing.Point(96, 68);
            this.txtGroup.Name = "txtGroup";
            this.txtGroup.Size = new System.Drawing.Size(200, 20);
            this.txtGroup.TabIndex = 5;
            // 
            // cmdAdd
            // 
            this.cmdAdd.Location = new System.Drawing.Point(140, 100);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(75, 23);
            this.cmdAdd.TabIndex = 6;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(221, 100);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "Cancel";
            // 
            // frmAddRoster
            // 
            this.AcceptButton = this.cmdAdd;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(312, 136);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.txtGroup);
            this.Controls.Add(this.lblGroup);
            this.Controls.Add(this.txtNickname);
            this.Controls.Add(this.lblNickname);
            this.Controls.Add(this.txtJid);
            this.Controls.Add(this.lblJid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAddRoster";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add a Contact";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void cmdAdd_Click(object sender, System.EventArgs e)
        {
            // Whitespace-only input counts as empty, so the dialog stays open and nothing is sent.
            if (txtJid.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please enter the JID of the contact.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Jid jid = new Jid(txtJid.Text.Trim());
            // A blank nickname or group becomes null rather than an empty string, so the roster
            // item is added without a name or group. Only one group can be given: for example,
            // "Friends" becomes a one-element array.
            string nickname = (txtNickname.Text.Trim() == "") ? null : txtNickname.Text.Trim();
            string[] groups = (txtGroup.Text.Trim() == "") ? null : new string[] { txtGroup.Text.Trim() };

            // The roster add comes before the subscribe request. DialogResult is set only after
            // both calls return, so if either one throws, the dialog stays open.
            XmppCon.RosterManager.AddRosterItem(jid, nickname, groups);
            XmppCon.PresenceManager.Subscribe(jid);
            this.DialogResult = DialogResult.OK;
        }
    }
}
