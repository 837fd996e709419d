/*
 * Shows the incoming or outgoing connections of one node of the bot graph in a sortable list and
 * lets the user add, edit or remove them. The constructor loads the node and stores which edge
 * direction to show, and the Load event then fills the list. Each row's Tag holds its Response, so
 * the edit and remove handlers can recover the id from the selected row. Each action is carried
 * out by the owning frmMain, and the list is then rebuilt from DataSource so it shows the updated
 * data.
 */
namespace DorraRia.BotStudio
{
    using DorraRia;
    using DorraRia.MyWebAssembly;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmDetailNode : Form
    {
        private ColumnHeader columnNode;
        private ColumnHeader columnPriority;
        private ColumnHeader columnResponse;
        private ColumnHeader columnRspID;
        private Container components;
        private ContextMenu cmnuResponse;
        private MenuItem cmnuAddResponse;
        private MenuItem cmnuEditResponse;
        private MenuItem cmnuRemoveResponse;
        /// <summary>
        /// Exactly "InEdges" selects incoming lines; any other value, including null, shows
        /// outgoing lines.
        /// </summary>
        private string EdgesType;
        private frmMain mainParent;
        private CtlNode node;
        private ListView lvDetails;

        /// <summary>
        /// Chaining to the private constructor builds the controls first, so the fields and caption
        /// set here are in place before Load fires.
        /// </summary>
        public frmDetailNode(string nodeID, frmMain mainParent, string EdgesType) : this()
        {
            this.node = DataSource.GetNode(nodeID);
            this.EdgesType = EdgesType;
            this.mainParent = mainParent;
            this.Text = nodeID + " " + EdgesType + " Properties";
        }

        private frmDetailNode()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Adds a response through the main form for this node, then rebuilds the list so the new
        /// line appears.
        /// </summary>
        private void AddResponse(object sender, EventArgs e)
        {
            this.mainParent.customBtn_AddResponse(this.node.ID);
            this.populateDetails();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmDetailNode_Load(object sender, EventArgs e)
        {
            this.populateDetails();
        }

        private void InitializeComponent()
        {
            this.lvDetails = new ListView();
            this.columnNode = new ColumnHeader();
            this.columnRspID = new ColumnHeader();
            this.columnResponse = new ColumnHeader();
            this.columnPriority = new ColumnHeader();
            this.cmnuResponse = new ContextMenu();
            this.cmnuAddResponse = new MenuItem();
            this.cmnuEditResponse = new MenuItem();
            this.cmnuRemoveResponse = new MenuItem();
            base.SuspendLayout();
            this.lvDetails.AllowColumnReorder = true;
            this.lvDetails.Columns.AddRange(new ColumnHeader[] { this.columnNode, this.columnRspID, this.columnResponse, this.columnPriority });
            this.lvDetails.Dock = DockStyle.Fill;
            this.lvDetails.FullRowSelect = true;
            this.lvDetails.GridLines = true;
            this.lvDetails.HideSelection = false;
            this.lvDetails.Location = new Point(0, 0);
            this.lvDetails.MultiSelect = false;
            this.lvDetails.Name = "lvDetails";
            this.lvDetails.Size = new Size(360, 0x185);
            this.lvDetails.Sorting = SortOrder.Ascending;
            this.lvDetails.TabIndex = 0;
            this.lvDetails.View = View.Details;
            this.lvDetails.DoubleClick += new EventHandler(this.lvDetails_DoubleClick);
            this.columnNode.Text = "Source Node";
            this.columnNode.Width = 0x51;
            this.columnRspID.Text = "Response ID";
            this.columnRspID.Width = 0x4c;
            this.columnResponse.Text = "Response";
            this.columnResponse.Width = 0x98;
            this.columnPriority.Text = "Priority";
            this.columnPriority.Width = 0x2e;
            this.cmnuResponse.MenuItems.AddRange(new MenuItem[] { this.cmnuAddResponse, this.cmnuEditResponse, this.cmnuRemoveResponse });
            this.cmnuAddResponse.Index = 0;
            this.cmnuAddResponse.Text = "Add Response";
            this.cmnuAddResponse.Click += new EventHandler(this.AddResponse);
            this.cmnuEditResponse.Index = 1;
            this.cmnuEditResponse.Text = "Edit Response";
            this.cmnuEditResponse.Click += new EventHandler(this.lvDetails_DoubleClick);
            this.cmnuRemoveResponse.Index = 2;
            this.cmnuRemoveResponse.Text = "Remove Response";
            this.cmnuRemoveResponse.Click += new EventHandler(this.RemoveResponse);
            this.AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(360, 0x185);
            this.ContextMenu = this.cmnuResponse;
            base.Controls.Add(this.lvDetails);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "frmDetailNode";
            base.ShowInTaskbar = false;
            this.Text = "frmDetailNode";
            base.Load += new EventHandler(this.frmDetailNode_Load);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Also wired to the "Edit Response" menu item; with no row selected it does nothing.
        /// </summary>
        private void lvDetails_DoubleClick(object sender, EventArgs e)
        {
            if (this.lvDetails.SelectedItems.Count > 0)
            {
                Response tag = (Response) this.lvDetails.SelectedItems[0].Tag;
                this.mainParent.EditResponse(tag.id);
                this.populateDetails();
            }
        }

        /// <summary>
        /// Clears and refills the list on every call, so repeated refreshes never duplicate rows.
        /// </summary>
        private void populateDetails()
        {
            this.lvDetails.Items.Clear();
            if (this.EdgesType == "InEdges")
            {
                for (int i = 0; i < this.node.InLines.Count; i++)
                {
                    // The node stores line keys; each key is turned into a string and looked up in
                    // DataSource.Responses, so a missing key would throw here.
                    Line line = DataSource.Responses[this.node.InLines[i].ToString()];
                    // Incoming rows start with the source node, outgoing rows with the target
                    // node; the remaining columns are line ID, response text and priority.
                    ListViewItem item = new ListViewItem(line.response.FromNode);
                    ListViewItem.ListViewSubItemCollection subItems = item.SubItems;
                    string[] items = new string[] { line.ID, line.RspTxt, line.response.priority.ToString() };
                    subItems.AddRange(items);
                    // The list sorts ascending by its first column, so row order can differ from
                    // InLines order; the Tag keeps each row tied to its own response.
                    item.Tag = line.response;
                    this.lvDetails.Items.Add(item);
                }
                // The first column's header is renamed to match the direction just shown.
                this.lvDetails.Columns[0].Text = "Source Node";
            }
            else
            {
                for (int j = 0; j < this.node.OutLines.Count; j++)
                {
                    Line line2 = DataSource.Responses[this.node.OutLines[j].ToString()];
                    ListViewItem item2 = new ListViewItem(line2.response.ToNode);
                    ListViewItem.ListViewSubItemCollection collection2 = item2.SubItems;
                    string[] strArray2 = new string[] { line2.ID, line2.RspTxt, line2.response.priority.ToString() };
                    collection2.AddRange(strArray2);
                    item2.Tag = line2.response;
                    this.lvDetails.Items.Add(item2);
                }
                this.lvDetails.Columns[0].Text = "Target Node";
            }
        }

        /// <summary>
        /// Removes the selected response through the main form, then refreshes; with no row
        /// selected it does nothing.
        /// </summary>
        private void RemoveResponse(object sender, EventArgs e)
        {
            if (this.lvDetails.SelectedItems.Count > 0)
            {
                Response tag = (Response) this.lvDetails.SelectedItems[0].Tag;
                this.mainParent.RemoveResponse(tag.id);
                this.populateDetails();
            }
        }
    }
}
