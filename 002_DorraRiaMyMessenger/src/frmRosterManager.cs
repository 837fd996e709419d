/*
 * Edits the roster from a dialog. The user picks a contact, ticks groups and types a nickname, and
 * Update or Remove sends the change through the connection's roster manager. SetGroups then
 * mirrors each change into the two shared maps, and FillContacts rebuilds both lists from them.
 * Selecting a contact sets the ticks from that contact's group list.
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
    /// Lists the contacts with their groups. Changes a contact's nickname and groups, or removes
    /// the contact, through the roster, and keeps the Contacts and Groups maps in step.
    /// </summary>
    public class frmRosterManager : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView lvwContacts;
        private System.Windows.Forms.ColumnHeader colContact;
        private System.Windows.Forms.ColumnHeader colGroups;
        private System.Windows.Forms.Label lblNickname;
        private System.Windows.Forms.TextBox txtNickname;
        private System.Windows.Forms.Label lblGroups;
        private System.Windows.Forms.CheckedListBox clbGroups;
        private System.Windows.Forms.Button cmdUpdate;
        private System.Windows.Forms.Button cmdRemove;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        /// <summary>
        /// Keyed by JID string, and each value is an ArrayList of group names. It is the caller's
        /// own table, so edits made here reach the caller too.
        /// </summary>
        private Hashtable Contacts;
        /// <summary>
        /// Keyed by group name, and each value is an ArrayList of member JIDs. Like Contacts, it is
        /// shared with the caller.
        /// </summary>
        private Hashtable Groups;

        public frmRosterManager(XmppClientConnection con, Hashtable contacts, Hashtable groups)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.Contacts = contacts;
            this.Groups = groups;
            FillContacts();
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
            this.lvwContacts = new System.Windows.Forms.ListView();
            this.colContact = new System.Windows.Forms.ColumnHeader();
            this.colGroups = new System.Windows.Forms.ColumnHeader();
            this.lblNickname = new System.Windows.Forms.Label();
            this.txtNickname = new System.Windows.Forms.TextBox();
            this.lblGroups = new System.Windows.Forms.Label();
            this.clbGroups = new System.Windows.Forms.CheckedListBox();
            this.cmdUpdate = new System.Windows.Forms.Button();
            this.cmdRemove = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvwContacts
            // 
            this.lvwContacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colContact,
            this.colGroups});
            this.lvwContacts.FullRowSelect = true;
            this.lvwContacts.HideSelection = false;
            this.lvwContacts.Location = new System.Drawing.Point(12, 12);
            this.lvwContacts.MultiSelect = false;
            this.lvwContacts.Name = "lvwContacts";
            this.lvwContacts.Size = new System.Drawing.Size(300, 240);
            this.lvwContacts.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvwContacts.TabIndex = 0;
            this.lvwContacts.UseCompatibleStateImageBehavior = false;
            this.lvwContacts.View = System.Windows.Forms.View.Details;
            this.lvwContacts.SelectedIndexChanged += new System.EventHandler(this.lvwContacts_SelectedIndexChanged);
            // 
            // colContact
            // 
            this.colContact.Text = "Contact";
            this.colContact.Width = 150;
            // 
            // colGroups
            // 
            this.colGroups.Text = "Groups";
            this.colGroups.Width = 140;
            // 
            // lblNickname
            // 
            this.lblNickname.Location = new System.Drawing.Point(324, 12);
            this.lblNickname.Name = "lblNickname";
            this.lblNickname.Size = new System.Drawing.Size(180, 16);
            this.lblNickname.TabIndex = 1;
            this.lblNickname.Text = "Nickname:";
            // 
            // txtNickname
            // 
            this.txtNickname.Location = new System.Drawing.Point(324, 30);
            this.txtNickname.Name = "txtNickname";
            this.txtNickname.Size = new System.Drawing.Size(180, 20);
            this.txtNickname.TabIndex = 2;
            // 
            // lblGroups
            // 
            this.lblGroups.Location = new System.Drawing.Point(324, 58);
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Size = new System.Drawing.Size(180, 16);
            this.lblGroups.TabIndex = 3;
            this.lblGroups.Text = "Groups:";
            // 
            // clbGroups
            // 
            this.clbGroups.CheckOnClick = true;
            this.clbGroups.Location = new System.Drawing.Point(324, 76);
            this.clbGroups.Name = "clbGroups";
            this.clbGroups.Size = new System.Drawing.Size(180, 139);
            this.clbGroups.Sorted = true;
            this.clbGroups.TabIndex = 4;
            // 
            // cmdUpdate
            // 
            this.cmdUpdate.Location = new System.Drawing.Point(324, 229);
            this.cmdUpdate.Name = "cmdUpdate";
            this.cmdUpdate.Size = new System.Drawing.Size(87, 23);
            this.cmdUpdate.TabIndex = 5;
            this.cmdUpdate.Text = "Update";
            this.cmdUpdate.Click += new System.EventHandler(this.cmdUpdate_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Location = new System.Drawing.Point(417, 229);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(87, 23);
            this.cmdRemove.TabIndex = 6;
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(417, 264);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(87, 23);
            this.cmdClose.TabIndex = 7;
            this.cmdClose.Text = "Close";
            // 
            // frmRosterManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(516, 300);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdRemove);
            this.Controls.Add(this.cmdUpdate);
            this.Controls.Add(this.clbGroups);
            this.Controls.Add(this.lblGroups);
            this.Controls.Add(this.txtNickname);
            this.Controls.Add(this.lblNickname);
            this.Controls.Add(this.lvwContacts);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRosterManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Contacts Manager";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void FillContacts()
        {
            lvwContacts.Items.Clear();
            foreach (DictionaryEntry entry in Contacts)
            {
                ListViewItem item = new ListViewItem((string)entry.Key);
                // Joins the contact's group list, so a contact in Friends and Work shows "Friends,
                // Work" and a contact with no groups shows an empty cell.
                item.SubItems.Add(String.Join(", ", (string[])((ArrayList)entry.Value).ToArray(typeof(string))));
                lvwContacts.Items.Add(item);
            }
            // Every key of Groups becomes a box, even a group whose member list has been emptied,
            // because nothing here removes keys from Groups.
            clbGroups.Items.Clear();
            foreach (string group in Groups.Keys)
                clbGroups.Items.Add(group);
        }

        private string SelectedJid
        {
            get
            {
                // At most one item can be selected. With none selected the property yields null,
                // which both buttons check.
                if (lvwContacts.SelectedItems.Count <= 0)
                    return null;
                return lvwContacts.SelectedItems[0].Text;
            }
        }

        private void lvwContacts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string jid = SelectedJid;
            if (jid == null)
                return;
            ArrayList groups = (ArrayList)Contacts[jid];
            for (int i = 0; i < clbGroups.Items.Count; i++)
                clbGroups.SetItemChecked(i, groups.Contains(clbGroups.Items[i]));
            // The nickname box is cleared rather than filled, so Update with it left blank sends
            // no nickname.
            txtNickname.Text = "";
        }

        /// <summary>
        /// Moves the contact to exactly the given groups in both maps, keeping its list instance.
        /// </summary>
        private void SetGroups(string jid, ArrayList newGroups)
        {
            ArrayList oldGroups = (ArrayList)Contacts[jid];
            foreach (string group in oldGroups)
            {
                // Drops the JID from each group it leaves. A group name that is missing from
                // Groups is skipped.
                if (!newGroups.Contains(group) && Groups[group] != null)
                    ((ArrayList)Groups[group]).Remove(jid);
            }
            foreach (string group in newGroups)
            {
                ArrayList members = (ArrayList)Groups[group];
                // A ticked group that is missing from Groups gets a fresh member list. The
                // Contains check stops a JID from being added to a group twice.
                if (members == null)
                {
                    members = new ArrayList();
                    Groups.Add(group, members);
                }
                if (!members.Contains(jid))
                    members.Add(jid);
            }
            // Refills the contact's existing list in place, after both loops have read it, so the
            // Contacts entry keeps the same instance. For old {A, B} and new {B, C}, the JID
            // leaves A, joins C, stays once in B, and the list becomes B, C.
            oldGroups.Clear();
            oldGroups.AddRange(newGroups);
        }

        private void cmdUpdate_Click(object sender, System.EventArgs e)
        {
            string jid = SelectedJid;
            if (jid == null)
            {
                MessageBox.Show(this, "Please choose a contact.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Copies the ticked names into a new list, because FillContacts later clears the
            // checkbox items that CheckedItems reflects.
            ArrayList groups = new ArrayList(clbGroups.CheckedItems);
            // A blank or whitespace-only entry becomes null, which is passed to the roster call as
            // no nickname.
            string nickname = (txtNickname.Text.Trim() == "") ? null : txtNickname.Text.Trim();
            XmppCon.RosterManager.AddRosterItem(new Jid(jid), nickname, (string[])groups.ToArray(typeof(string)));
            SetGroups(jid, groups);
            FillContacts();
        }

        private void cmdRemove_Click(object sender, System.EventArgs e)
        {
            string jid = SelectedJid;
            if (jid == null)
            {
                MessageBox.Show(this, "Please choose a contact.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            XmppCon.RosterManager.RemoveRosterItem(new Jid(jid));
            // An empty list takes the JID out of every group before the contact entry is dropped.
            // The order matters because SetGroups reads the contact's list from Contacts.
            SetGroups(jid, new ArrayList());
            Contacts.Remove(jid);
            FillContacts();
        }
    }
}
