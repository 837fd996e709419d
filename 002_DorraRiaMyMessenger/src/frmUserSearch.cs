/*
 * Runs a two-step user search against the service JID. On Load it asks for the search fields,
 * builds an input and a result column for each one, and only then enables Search. Search sends the
 * typed values back in a set request and lists each returned item, with the JID first and then one
 * cell per field. Both replies arrive through IqGrabber callbacks, which move onto the UI thread
 * before touching controls.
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
    /// Shows a search service's instructions and search fields, submits them and lists the users
    /// found.
    /// </summary>
    public class frmUserSearch : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInstructions;
        private System.Windows.Forms.Panel pnlFields;
        private System.Windows.Forms.Button cmdSearch;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ListView lvwResults;
        private System.Windows.Forms.Button cmdClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        private Jid service;
        /// <summary>
        /// One text box per search field; each Tag is the field's element name.
        /// </summary>
        private ArrayList fields = new ArrayList();

        public frmUserSearch(XmppClientConnection con, string instructions, Jid service)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.service = service;
            this.Text = "Search Contacts - " + service;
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
            this.cmdSearch = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lvwResults = new System.Windows.Forms.ListView();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInstructions
            // 
            this.lblInstructions.Location = new System.Drawing.Point(12, 9);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(440, 32);
            this.lblInstructions.TabIndex = 0;
            // 
            // pnlFields
            // 
            this.pnlFields.AutoScroll = true;
            this.pnlFields.Location = new System.Drawing.Point(12, 44);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new System.Drawing.Size(340, 120);
            this.pnlFields.TabIndex = 1;
            // 
            // cmdSearch
            // 
            this.cmdSearch.Enabled = false;
            this.cmdSearch.Location = new System.Drawing.Point(377, 44);
            this.cmdSearch.Name = "cmdSearch";
            this.cmdSearch.Size = new System.Drawing.Size(75, 23);
            this.cmdSearch.TabIndex = 2;
            this.cmdSearch.Text = "Search";
            this.cmdSearch.Click += new System.EventHandler(this.cmdSearch_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 170);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(440, 20);
            this.lblStatus.TabIndex = 3;
            this.lblStatus.Text = "Loading the search fields...";
            // 
            // lvwResults
            // 
            this.lvwResults.FullRowSelect = true;
            this.lvwResults.Location = new System.Drawing.Point(12, 192);
            this.lvwResults.Name = "lvwResults";
            this.lvwResults.Size = new System.Drawing.Size(440, 160);
            this.lvwResults.TabIndex = 4;
            this.lvwResults.UseCompatibleStateImageBehavior = false;
            this.lvwResults.View = System.Windows.Forms.View.Details;
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(377, 362);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 5;
            this.cmdClose.Text = "Close";
            // 
            // frmUserSearch
            // 
            this.AcceptButton = this.cmdSearch;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(464, 396);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.lvwResults);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.cmdSearch);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.lblInstructions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUserSearch";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Search Contacts";
            this.Load += new System.EventHandler(this.frmUserSearch_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmUserSearch_Load(object sender, System.EventArgs e)
        {
            // Asks the service for its fields. The reply goes to OnFieldsResult, which is the only
            // place the Search button is enabled.
            IQ iq = Util.QueryIq(IqType.get, service, "query", "jabber:iq:search");
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnFieldsResult), null);
        }

        /// <summary>
        /// Matches the callback signature so BeginInvoke can call the handler again with the same
        /// arguments.
        /// </summary>
        private delegate void IqResultDelegate(object sender, IQ iq, object data);
        private void OnFieldsResult(object sender, IQ iq, object data)
        {
            // The reply can arrive after the dialog has closed, and in that case it is ignored.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                // The callback may run off the UI thread. This queues the same method on the UI
                // thread, where InvokeRequired is false and the work goes ahead.
                BeginInvoke(new IqResultDelegate(OnFieldsResult), new object[] { sender, iq, data });
                return;
            }
            // With no fields, the Search button stays disabled and only Close remains usable.
            if (iq.Type == IqType.error || iq.Query == null)
            {
                lblStatus.Text = "The service gave no search fields: " + Util.ErrorText(iq);
                return;
            }
            lvwResults.Columns.Add("JID", 140, HorizontalAlignment.Left);
            foreach (Element field in iq.Query.ChildNodes)
            {
                // The instructions are shown already; a data form (x) is not used.
                if (field.TagName == "instructions" || field.TagName == "x")
                    continue;
                // Util.AddField gets the panel, the fields list and the element. The result column
                // added next is named after the same tag.
                Util.AddField(pnlFields, fields, field);
                lvwResults.Columns.Add(field.TagName, 70, HorizontalAlignment.Left);
            }
            lblStatus.Text = "";
            cmdSearch.Enabled = true;
        }

        private void cmdSearch_Click(object sender, System.EventArgs e)
        {
            IQ iq = Util.QueryIq(IqType.set, service, "query", "jabber:iq:search");
            foreach (TextBox box in fields)
                iq.Query.AddChild(new Element((string)box.Tag, box.Text.Trim()));
            lblStatus.Text = "Searching...";
            // Old results are cleared before the request goes out, so an error leaves the list
            // empty.
            lvwResults.Items.Clear();
            XmppCon.IqGrabber.SendIq(iq, new IqCB(OnSearchResult), null);
        }

        private void OnSearchResult(object sender, IQ iq, object data)
        {
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new IqResultDelegate(OnSearchResult), new object[] { sender, iq, data });
                return;
            }
            if (iq.Type == IqType.error)
            {
                lblStatus.Text = "";
                MessageBox.Show(this, "The search failed: " + Util.ErrorText(iq), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (iq.Query != null)
            {
                foreach (Element found in iq.Query.SelectElements("item"))
                {
                    // The item's jid attribute fills the first column.
                    ListViewItem item = new ListViewItem(found.GetAttribute("jid"));
                    foreach (TextBox box in fields)
                    {
                        string value = found.GetTag((string)box.Tag);
                        // A tag the item lacks gives an empty cell, so the values stay under their
                        // columns.
                        item.SubItems.Add((value == null) ? "" : value);
                    }
                    lvwResults.Items.Add(item);
                }
            }
            // Counts the items listed, so a reply with no query shows "0 user(s) found."
            lblStatus.Text = lvwResults.Items.Count + " user(s) found.";
        }
    }
}
