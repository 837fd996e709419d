/*
 * Builds a table of the server and its services, then fills in what each one supports as replies
 * arrive. On load it lists the server and every entry of the agents map, and sends a disco#items
 * query to the server. Each listed or discovered JID gets one row through AddService. AddService
 * also sends that JID a disco#info query, and the reply fills the row's name, Search and Register
 * cells. The Search and Register buttons check the selected row's cell before passing the request
 * to Util.AskInstructions. Replies can arrive after the form closes, so each callback checks
 * IsDisposed first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.agent;
using agsXMPP.Xml.Dom;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Lists the server and its services (its disco items and the agents map) with what each
    /// supports. Search or Register asks the chosen service for its instructions and closes with
    /// OK and a param in Tag.
    /// </summary>
    public class frmJBrowser : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView lvwServices;
        private System.Windows.Forms.ColumnHeader colService;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colSearch;
        private System.Windows.Forms.ColumnHeader colRegister;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdSearch;
        private System.Windows.Forms.Button cmdRegister;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        private Jid server;
        /// <summary>
        /// Keyed by service JID string with Agent values, as the load loop casts them; this form
        /// only reads it.
        /// </summary>
        private Hashtable agents;

        public frmJBrowser(XmppClientConnection con, Jid server, Jid myJid, Hashtable agents)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.server = server;
            this.agents = agents;
            this.Text = "Jabber Browser - " + server;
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
            this.lvwServices = new System.Windows.Forms.ListView();
            this.colService = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colSearch = new System.Windows.Forms.ColumnHeader();
            this.colRegister = new System.Windows.Forms.ColumnHeader();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdSearch = new System.Windows.Forms.Button();
            this.cmdRegister = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvwServices
            // 
            this.lvwServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colService,
            this.colName,
            this.colSearch,
            this.colRegister});
            this.lvwServices.FullRowSelect = true;
            this.lvwServices.HideSelection = false;
            this.lvwServices.Location = new System.Drawing.Point(12, 12);
            this.lvwServices.MultiSelect = false;
            this.lvwServices.Name = "lvwServices";
            this.lvwServices.Size = new System.Drawing.Size(440, 220);
            this.lvwServices.TabIndex = 0;
            this.lvwServices.UseCompatibleStateImageBehavior = false;
            this.lvwServices.View = System.Windows.Forms.View.Details;
            // 
            // colService
            // 
            this.colService.Text = "Service";
            this.colService.Width = 160;
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 140;
            // 
            // colSearch
            // 
            this.colSearch.Text = "Search";
            this.colSearch.Width = 60;
            // 
            // colRegister
            // 
            this.colRegister.Text = "Register";
            this.colRegister.Width = 60;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 245);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(200, 20);
            this.lblStatus.TabIndex = 1;
            // 
            // cmdSearch
            // 
            this.cmdSearch.Location = new System.Drawing.Point(215, 242);
            this.cmdSearch.Name = "cmdSearch";
            this.cmdSearch.Size = new System.Drawing.Size(75, 23);
            this.cmdSearch.TabIndex = 2;
            this.cmdSearch.Text = "Search";
            this.cmdSearch.Click += new System.EventHandler(this.cmdSearch_Click);
            // 
            // cmdRegister
            // 
            this.cmdRegister.Location = new System.Drawing.Point(296, 242);
            this.cmdRegister.Name = "cmdRegister";
            this.cmdRegister.Size = new System.Drawing.Size(75, 23);
            this.cmdRegister.TabIndex = 3;
            this.cmdRegister.Text = "Register";
            this.cmdRegister.Click += new System.EventHandler(this.cmdRegister_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(377, 242);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 4;
            this.cmdClose.Text = "Close";
            // 
            // frmJBrowser
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(464, 276);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdRegister);
            this.Controls.Add(this.cmdSearch);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lvwServices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmJBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Jabber Browser";
            this.Load += new System.EventHandler(this.frmJBrowser_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmJBrowser_Load(object sender, System.EventArgs e)
        {
            // The server goes first with an empty name, so its own disco#info identity can fill
            // the name.
            AddService(server.ToString(), "");
            // Agents are listed before any discovery reply. A later disco item with the same JID
            // is skipped by AddService's duplicate check, so the agent's name is kept.
            foreach (DictionaryEntry entry in agents)
                AddService((string)entry.Key, ((Agent)entry.Value).Name);

            IQ iq = Util.QueryIq(IqType.get, server, "query", "http://jabber.org/protocol/disco#items");
            // The reply comes back through the grabber's callback, possibly on another thread; no
            // state is passed because the result only adds rows.
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnItemsResult), null);
        }

        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnItemsResult(object sender, IQ iq, object data)
        {
            // Checked before BeginInvoke, which cannot be called on a disposed form.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnItemsResult), new object[] { sender, iq, data });
                return;
            }
            // An error reply, or one without a query element, adds nothing; rows already shown
            // stay.
            if (iq.Type == IqType.error || iq.Query == null)
                return;
            foreach (Element item in iq.Query.SelectElements("item"))
                AddService(item.GetAttribute("jid"), item.GetAttribute("name"));
        }

        /// <summary>
        /// Lists a service once and asks it what it supports.
        /// </summary>
        private void AddService(string jid, string name)
        {
            // A linear scan over the first column keeps each JID to one row and one disco#info
            // request.
            foreach (ListViewItem listed in lvwServices.Items)
            {
                if (listed.Text == jid)
                    return;
            }
            ListViewItem item = new ListViewItem(jid);
            // Subitems 1 to 3 are Name, Search and Register. The last two start empty, and
            // RequestInstructions treats an empty cell as unsupported.
            item.SubItems.AddRange(new string[] { (name == null) ? "" : name, "", "" });
            lvwServices.Items.Add(item);

            IQ iq = Util.QueryIq(IqType.get, new Jid(jid), "query", "http://jabber.org/protocol/disco#info");
            // The row itself is passed as state, so the reply can update it without searching the
            // list again.
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnInfoResult), item);
        }

        private void OnInfoResult(object sender, IQ iq, object data)
        {
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnInfoResult), new object[] { sender, iq, data });
                return;
            }
            if (iq.Type == IqType.error || iq.Query == null)
                return;
            // The state object is the row that AddService created for this JID.
            ListViewItem item = (ListViewItem)data;
            Element identity = iq.Query.SelectSingleElement("identity");
            // A name already taken from the agents map or the disco item is kept; the identity
            // name only fills an empty cell.
            if (item.SubItems[1].Text == "" && identity != null && identity.GetAttribute("name") != null)
                item.SubItems[1].Text = identity.GetAttribute("name");
            // Only the two namespaces are checked. Any other feature is ignored, and a feature
            // without a var attribute matches neither.
            foreach (Element feature in iq.Query.SelectElements("feature"))
            {
                string ns = feature.GetAttribute("var");
                if (ns == "jabber:iq:search")
                    item.SubItems[2].Text = "yes";
                if (ns == "jabber:iq:register")
                    item.SubItems[3].Text = "yes";
            }
        }

        private void cmdSearch_Click(object sender, System.EventArgs e)
        {
            // Column 2 is the Search cell that OnInfoResult sets to "yes".
            RequestInstructions("search", 2, "jabber:iq:search");
        }

        private void cmdRegister_Click(object sender, System.EventArgs e)
        {
            RequestInstructions("register", 3, "jabber:iq:register");
        }

        /// <summary>
        /// Asks the chosen service for its instructions; the answer closes the browser.
        /// </summary>
        private void RequestInstructions(string action, int column, string ns)
        {
            if (lvwServices.SelectedItems.Count <= 0)
            {
                MessageBox.Show(this, "Please choose a service.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            ListViewItem item = lvwServices.SelectedItems[0];
            // The cell is still empty if the disco#info reply has not arrived, failed, or did not
            // list the feature.
            if (item.SubItems[column].Text == "")
            {
                MessageBox.Show(this, item.Text + " does not support " + action + ".", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The selected row's own text, its first column, is the service JID.
            Util.AskInstructions(this, lblStatus, XmppCon, action, ns, item.Text);
        }
    }
}
