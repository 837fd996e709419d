/*
 * Offers a filtered list of services on the user's own server for one action. Loading sends
 * disco#info and disco#items to the server domain, and each item returned gets its own disco#info.
 * OnInfoResult adds a row only when the reply lists the action's namespace, so rows appear one by
 * one in the order replies arrive. OK, Enter or a double-click passes the selected service to
 * Util.AskInstructions.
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
    /// Lists only the services of your server (the server and its disco items) that support the
    /// action ("search" or "register"). OK asks the chosen one for its instructions and closes
    /// with OK and a param in Tag.
    /// </summary>
    public class frmJServ : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblServices;
        private System.Windows.Forms.ListView lvwServices;
        private System.Windows.Forms.ColumnHeader colService;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        private Jid server;
        private string action;
        private string ns;

        public frmJServ(XmppClientConnection con, Jid myJid, string action)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            // Only the domain of the user's JID is kept, so "user@server/res" is browsed as
            // "server".
            this.server = new Jid(myJid.Server);
            this.action = action;
            // Any action other than "search" maps to the register namespace and the Register
            // labels.
            this.ns = (action == "search") ? "jabber:iq:search" : "jabber:iq:register";
            if (action == "search")
            {
                this.Text = "Search Contacts";
                cmdOK.Text = "Search";
            }
            else
            {
                this.Text = "Register with a Service";
                cmdOK.Text = "Register";
            }
            lblServices.Text = "Services of " + server + " that support " + action + ":";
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
            this.lblServices = new System.Windows.Forms.Label();
            this.lvwServices = new System.Windows.Forms.ListView();
            this.colService = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblServices
            // 
            this.lblServices.Location = new System.Drawing.Point(12, 9);
            this.lblServices.Name = "lblServices";
            this.lblServices.Size = new System.Drawing.Size(360, 20);
            this.lblServices.TabIndex = 0;
            this.lblServices.Text = "Services:";
            // 
            // lvwServices
            // 
            this.lvwServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colService,
            this.colName});
            this.lvwServices.FullRowSelect = true;
            this.lvwServices.HideSelection = false;
            this.lvwServices.Location = new System.Drawing.Point(12, 32);
            this.lvwServices.MultiSelect = false;
            this.lvwServices.Name = "lvwServices";
            this.lvwServices.Size = new System.Drawing.Size(360, 180);
            this.lvwServices.TabIndex = 1;
            this.lvwServices.UseCompatibleStateImageBehavior = false;
            this.lvwServices.View = System.Windows.Forms.View.Details;
            this.lvwServices.DoubleClick += new System.EventHandler(this.cmdOK_Click);
            // 
            // colService
            // 
            this.colService.Text = "Service";
            this.colService.Width = 180;
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 170;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 225);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(196, 20);
            this.lblStatus.TabIndex = 2;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(216, 222);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(297, 222);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 4;
            this.cmdClose.Text = "Close";
            // 
            // frmJServ
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(384, 256);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lvwServices);
            this.Controls.Add(this.lblServices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmJServ";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Services";
            this.Load += new System.EventHandler(this.frmJServ_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmJServ_Load(object sender, System.EventArgs e)
        {
            // Cleared when the disco#items reply arrives, whether or not that query succeeded;
            // info replies never change it.
            lblStatus.Text = "Looking for services...";
            // The server itself is a candidate service and is queried with an empty name.
            AskInfo(server.ToString(), "");

            IQ iq = Util.QueryIq(IqType.get, server, "query", "http://jabber.org/protocol/disco#items");
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnItemsResult), null);
        }

        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnItemsResult(object sender, IQ iq, object data)
        {
            // Replies can come after the dialog has closed; this keeps them from touching a
            // disposed form.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnItemsResult), new object[] { sender, iq, data });
                return;
            }
            // Cleared before the error check, so a failed items query does not leave the searching
            // message up.
            lblStatus.Text = "";
            if (iq.Type == IqType.error || iq.Query == null)
                return;
            foreach (Element item in iq.Query.SelectElements("item"))
                AskInfo(item.GetAttribute("jid"), item.GetAttribute("name"));
        }

        /// <summary>
        /// Asks a service what it supports; it is listed when it supports the action.
        /// </summary>
        private void AskInfo(string jid, string name)
        {
            IQ iq = Util.QueryIq(IqType.get, new Jid(jid), "query", "http://jabber.org/protocol/disco#info");
            // The JID and name travel as a two-element array, read back as service[0] and
            // service[1]. A null name becomes empty, so the identity name can replace it.
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnInfoResult), new string[] { jid, (name == null) ? "" : name });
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
            string[] service = (string[])data;
            // The first feature equal to the action's namespace adds the row and returns, so one
            // reply adds at most one row.
            foreach (Element feature in iq.Query.SelectElements("feature"))
            {
                if (feature.GetAttribute("var") == ns)
                {
                    string name = service[1];
                    Element identity = iq.Query.SelectSingleElement("identity");
                    // The name comes from the disco item if it had one, otherwise from the
                    // identity element, otherwise it stays empty.
                    if (name == "" && identity != null && identity.GetAttribute("name") != null)
                        name = identity.GetAttribute("name");
                    ListViewItem item = new ListViewItem(service[0]);
                    item.SubItems.Add(name);
                    lvwServices.Items.Add(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Also wired to the list's DoubleClick and set as AcceptButton, so Enter and a
        /// double-click take the same path.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            if (lvwServices.SelectedItems.Count <= 0)
            {
                MessageBox.Show(this, "Please choose a service.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // MultiSelect is off, so the first selected item is the only one; its text is the
            // service JID.
            Util.AskInstructions(this, lblStatus, XmppCon, action, ns, lvwServices.SelectedItems[0].Text);
        }
    }
}
