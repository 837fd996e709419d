/*
 * Collects a new group's name and the contacts to put in it, then sends a roster update that adds
 * the group to each chosen contact. The contacts table maps each contact's JID string to its
 * ArrayList of group names and fills the checked list. The groups table is only looked up to
 * reject a name that is already used. OK checks the name, its uniqueness and the choice of
 * contacts before anything is sent, so a rejected entry leaves the roster as it was. Cancel closes
 * the form with DialogResult.Cancel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// A new group and the contacts to put in it. Each chosen contact's roster item is sent again
    /// with its groups plus the new one; the roster pushes then file it under the new group.
    /// </summary>
    public class frmAddGroup : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblContacts;
        private System.Windows.Forms.CheckedListBox clbContacts;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// These fields hold the caller's connection and tables by reference. This form reads the
        /// tables but never writes to them.
        /// </summary>
        private XmppClientConnection XmppCon;
        private Hashtable Contacts;
        private Hashtable Groups;

        public frmAddGroup(XmppClientConnection con, Hashtable contacts, Hashtable groups)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.Contacts = contacts;
            this.Groups = groups;

            // Sorting puts the contacts in alphabetical order by JID string, using the current
            // culture's comparison.
            ArrayList jids = new ArrayList(Contacts.Keys);
            jids.Sort();
            foreach (string jid in jids)
                clbContacts.Items.Add(jid);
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
            this.lblContacts = new System.Windows.Forms.Label();
            this.clbContacts = new System.Windows.Forms.CheckedListBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(80, 20);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Group name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(96, 12);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(200, 20);
            this.txtName.TabIndex = 1;
            // 
            // lblContacts
            // 
            this.lblContacts.Location = new System.Drawing.Point(12, 43);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.Size = new System.Drawing.Size(284, 20);
            this.lblContacts.TabIndex = 2;
            this.lblContacts.Text = "Contacts to put in the group:";
            // 
            // clbContacts
            // 
            this.clbContacts.CheckOnClick = true;
            this.clbContacts.Location = new System.Drawing.Point(12, 64);
            this.clbContacts.Name = "clbContacts";
            this.clbContacts.Size = new System.Drawing.Size(284, 154);
            this.clbContacts.TabIndex = 3;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(140, 228);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 4;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(221, 228);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Cancel";
            // 
            // frmAddGroup
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(312, 264);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.clbContacts);
            this.Controls.Add(this.lblContacts);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAddGroup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add a Group";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // Trimming makes a name of only spaces count as empty, and "  Work " is used as
            // "Work".
            string name = txtName.Text.Trim();
            if (name == "")
            {
                MessageBox.Show(this, "Groups name cannot be empty", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Groups[name] != null)
            {
                MessageBox.Show(this, "Group already exist.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // A roster group exists only through its members.
            if (clbContacts.CheckedItems.Count <= 0)
            {
                MessageBox.Show(this, "Please choose the contacts to put in the group.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            foreach (string jid in clbContacts.CheckedItems)
            {
                // This copy of the contact's groups lets the new name be added without changing
                // the list held in Contacts. The item is sent with its old groups plus the new one
                // because a roster set replaces the item's whole group list.
                ArrayList groups = new ArrayList((ArrayList)Contacts[jid]);
                groups.Add(name);
                XmppCon.RosterManager.AddRosterItem(new Jid(jid), null, (string[])groups.ToArray(typeof(string)));
            }
            // The updates are only sent, not awaited, so the dialog closes at once.
            this.DialogResult = DialogResult.OK;
        }
    }
}
