/*
 * A dialog that edits one node, fetched from DataSource by its ID: its bot message, two movement
 * flags and read-only lists of its incoming and outgoing response lines. Each change to the
 * message is written to node.Question as it is typed. The two check boxes are written back only
 * when Done is pressed. The edge buttons open frmDetailNode modally and then rebuild the lists
 * from DataSource. The random-message dialog gets the node ID through Tag, and the text box is
 * refreshed after it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Summary description for frmEditNode.
	/// </summary>
	public class frmEditNode : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtQ;
		private System.Windows.Forms.ListView lvInNodes;
		private System.Windows.Forms.ColumnHeader cHeaderFrom;
		private System.Windows.Forms.ColumnHeader cHeaderRsp;
		private System.Windows.Forms.Button cmdOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView lvOutNodes;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.CheckBox chkMoveToBase;
		private System.Windows.Forms.ColumnHeader cHeaderRspTxt;
		private System.Windows.Forms.ColumnHeader cHeaderResponse;
		private System.Windows.Forms.ColumnHeader cHeaderRspID;
		private System.Windows.Forms.ColumnHeader cHeaderTarget;
		private System.Windows.Forms.ColumnHeader cHeaderPriority;
		private System.Windows.Forms.ColumnHeader cHeaderRspPriority;
		private CtlNode node;
		private System.Windows.Forms.Button cmdInEdges;
		private System.Windows.Forms.Button cmdOutEdges;
		private System.Windows.Forms.CheckBox chkMoveToRoot;
		private System.Windows.Forms.Button cmdRandomQ;
		private frmMain mainParent;
		/// <summary>
		/// nodeID must name an existing node: GetNode returns null otherwise, and the Load handler
		/// then dereferences node.
		/// </summary>
		public frmEditNode(string nodeID, frmMain mainParent)
		{
			node = DataSource.GetNode(nodeID);
			this.mainParent = mainParent;
			InitializeComponent();
			lblCaption.Text = nodeID + " Properties";
			this.Text = nodeID + " Properties";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.txtQ = new System.Windows.Forms.TextBox();
			this.lvInNodes = new System.Windows.Forms.ListView();
			this.cHeaderFrom = new System.Windows.Forms.ColumnHeader();
			this.cHeaderRsp = new System.Windows.Forms.ColumnHeader();
			this.cHeaderPriority = new System.Windows.Forms.ColumnHeader();
			this.cHeaderRspTxt = new System.Windows.Forms.ColumnHeader();
			this.lvOutNodes = new System.Windows.Forms.ListView();
			this.cHeaderTarget = new System.Windows.Forms.ColumnHeader();
			this.cHeaderRspID = new System.Windows.Forms.ColumnHeader();
			this.cHeaderRspPriority = new System.Windows.Forms.ColumnHeader();
			this.cHeaderResponse = new System.Windows.Forms.ColumnHeader();
			this.lblCaption = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.chkMoveToBase = new System.Windows.Forms.CheckBox();
			this.cmdInEdges = new System.Windows.Forms.Button();
			this.cmdOutEdges = new System.Windows.Forms.Button();
			this.chkMoveToRoot = new System.Windows.Forms.CheckBox();
			this.cmdRandomQ = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 22);
			this.label2.TabIndex = 1;
			this.label2.Text = "Bot Message";
			// 
			// txtQ
			// 
			this.txtQ.Location = new System.Drawing.Point(118, 40);
			this.txtQ.Multiline = true;
			this.txtQ.Name = "txtQ";
			this.txtQ.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtQ.Size = new System.Drawing.Size(280, 79);
			this.txtQ.TabIndex = 2;
			this.txtQ.TextChanged += new System.EventHandler(this.txtQ_TextChanged);
			// 
			// lvInNodes
			// 
			this.lvInNodes.AllowColumnReorder = true;
			this.lvInNodes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.cHeaderFrom,
																						this.cHeaderRsp,
																						this.cHeaderPriority,
																						this.cHeaderRspTxt});
			this.lvInNodes.FullRowSelect = true;
			this.lvInNodes.GridLines = true;
			this.lvInNodes.HideSelection = false;
			this.lvInNodes.Location = new System.Drawing.Point(118, 135);
			this.lvInNodes.MultiSelect = false;
			this.lvInNodes.Name = "lvInNodes";
			this.lvInNodes.Size = new System.Drawing.Size(280, 97);
			this.lvInNodes.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvInNodes.TabIndex = 3;
			this.lvInNodes.UseCompatibleStateImageBehavior = false;
			this.lvInNodes.View = System.Windows.Forms.View.Details;
			// 
			// cHeaderFrom
			// 
			this.cHeaderFrom.Text = "Source Node";
			this.cHeaderFrom.Width = 76;
			// 
			// cHeaderRsp
			// 
			this.cHeaderRsp.Text = "Response ID";
			this.cHeaderRsp.Width = 74;
			// 
			// cHeaderPriority
			// 
			this.cHeaderPriority.Text = "Priority";
			this.cHeaderPriority.Width = 43;
			// 
			// cHeaderRspTxt
			// 
			this.cHeaderRspTxt.Text = "Response";
			this.cHeaderRspTxt.Width = 90;
			// 
			// lvOutNodes
			// 
			this.lvOutNodes.AllowColumnReorder = true;
			this.lvOutNodes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.cHeaderTarget,
																						 this.cHeaderRspID,
																						 this.cHeaderRspPriority,
																						 this.cHeaderResponse});
			this.lvOutNodes.FullRowSelect = true;
			this.lvOutNodes.GridLines = true;
			this.lvOutNodes.HideSelection = false;
			this.lvOutNodes.Location = new System.Drawing.Point(118, 248);
			this.lvOutNodes.MultiSelect = false;
			this.lvOutNodes.Name = "lvOutNodes";
			this.lvOutNodes.Size = new System.Drawing.Size(280, 97);
			this.lvOutNodes.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvOutNodes.TabIndex = 4;
			this.lvOutNodes.UseCompatibleStateImageBehavior = false;
			this.lvOutNodes.View = System.Windows.Forms.View.Details;
			// 
			// cHeaderTarget
			// 
			this.cHeaderTarget.Text = "Target Node";
			this.cHeaderTarget.Width = 74;
			// 
			// cHeaderRspID
			// 
			this.cHeaderRspID.Text = "Response ID";
			this.cHeaderRspID.Width = 74;
			// 
			// cHeaderRspPriority
			// 
			this.cHeaderRspPriority.Text = "Priority";
			this.cHeaderRspPriority.Width = 46;
			// 
			// cHeaderResponse
			// 
			this.cHeaderResponse.Text = "Response";
			this.cHeaderResponse.Width = 89;
			// 
			// lblCaption
			// 
			this.lblCaption.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption.Location = new System.Drawing.Point(37, 8);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(280, 16);
			this.lblCaption.TabIndex = 5;
			this.lblCaption.Text = "Node Properties";
			this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdOK.Location = new System.Drawing.Point(171, 407);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 7;
			this.cmdOK.Text = "&Done";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// chkMoveToBase
			// 
			this.chkMoveToBase.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.chkMoveToBase.Location = new System.Drawing.Point(68, 380);
			this.chkMoveToBase.Name = "chkMoveToBase";
			this.chkMoveToBase.Size = new System.Drawing.Size(280, 16);
			this.chkMoveToBase.TabIndex = 8;
			this.chkMoveToBase.Text = "Move to Base Node if no response match";
			// 
			// cmdInEdges
			// 
			this.cmdInEdges.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdInEdges.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdInEdges.Location = new System.Drawing.Point(11, 135);
			this.cmdInEdges.Name = "cmdInEdges";
			this.cmdInEdges.Size = new System.Drawing.Size(91, 23);
			this.cmdInEdges.TabIndex = 9;
			this.cmdInEdges.Text = "In Edges";
			this.cmdInEdges.Click += new System.EventHandler(this.cmdInEdges_Click);
			// 
			// cmdOutEdges
			// 
			this.cmdOutEdges.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdOutEdges.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdOutEdges.Location = new System.Drawing.Point(11, 248);
			this.cmdOutEdges.Name = "cmdOutEdges";
			this.cmdOutEdges.Size = new System.Drawing.Size(91, 23);
			this.cmdOutEdges.TabIndex = 10;
			this.cmdOutEdges.Text = "Out Edges";
			this.cmdOutEdges.Click += new System.EventHandler(this.cmdOutEdges_Click);
			// 
			// chkMoveToRoot
			// 
			this.chkMoveToRoot.Location = new System.Drawing.Point(68, 363);
			this.chkMoveToRoot.Name = "chkMoveToRoot";
			this.chkMoveToRoot.Size = new System.Drawing.Size(280, 16);
			this.chkMoveToRoot.TabIndex = 11;
			this.chkMoveToRoot.Text = "Move to Next Node if a response matches";
			// 
			// cmdRandomQ
			// 
			this.cmdRandomQ.AutoEllipsis = true;
			this.cmdRandomQ.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdRandomQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdRandomQ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmdRandomQ.Location = new System.Drawing.Point(11, 56);
			this.cmdRandomQ.Name = "cmdRandomQ";
			this.cmdRandomQ.Size = new System.Drawing.Size(91, 23);
			this.cmdRandomQ.TabIndex = 12;
			this.cmdRandomQ.Text = "Add Random Bot Message";
			this.cmdRandomQ.UseVisualStyleBackColor = true;
			this.cmdRandomQ.Click += new System.EventHandler(this.cmdRandomQ_Click);
			// 
			// frmEditNode
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(416, 438);
			this.Controls.Add(this.cmdRandomQ);
			this.Controls.Add(this.chkMoveToRoot);
			this.Controls.Add(this.cmdOutEdges);
			this.Controls.Add(this.cmdInEdges);
			this.Controls.Add(this.chkMoveToBase);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.lvOutNodes);
			this.Controls.Add(this.lvInNodes);
			this.Controls.Add(this.txtQ);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmEditNode";
			this.ShowInTaskbar = false;
			this.Text = "Node Properties";
			this.Load += new System.EventHandler(this.frmEditNode_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmEditNode_Load(object sender, System.EventArgs e)
		{
			// Set once here: populateNodes runs again after the edge dialogs and must not undo
			// unsaved ticks, which Done applies.
			chkMoveToBase.Checked = node.node.MoveToBase;
			chkMoveToRoot.Checked = node.node.MoveToRoot;
			populateNodes();
		}

		
		private void populateNodes()
		{
			// Setting the text raises TextChanged, which writes the same value back to
			// node.Question.
			txtQ.Text = node.Question;
			lvInNodes.Items.Clear();
			lvOutNodes.Items.Clear();
			for(int i=0;i<node.InLines.Count;i++)
			{
				// Each entry's ToString must be a key in Responses, or the indexer throws
				// KeyNotFoundException. Both lists sort ascending on the first column, so rows
				// follow node names, not the order of InLines or OutLines.
				Line lineIN = DataSource.Responses[node.InLines[i].ToString()];
				ListViewItem item = new ListViewItem(lineIN.response.FromNode);
				// Columns: source node, line ID, priority, response text.
				item.SubItems.AddRange(new string[] {lineIN.ID, lineIN.response.priority.ToString(), lineIN.RspTxt});
				lvInNodes.Items.Add(item);
			}
			for(int i=0;i<node.OutLines.Count;i++)
			{
				Line lineOUT = DataSource.Responses[node.OutLines[i].ToString()];
				
				ListViewItem item = new ListViewItem(lineOUT.response.ToNode);
				item.SubItems.AddRange(new string[] {lineOUT.ID, lineOUT.response.priority.ToString(), lineOUT.RspTxt});
				lvOutNodes.Items.Add(item);
			}
		}	

		private void txtQ_TextChanged(object sender, System.EventArgs e)
		{
			node.Question = txtQ.Text;
		}

		/// <summary>
		/// cmdOK is both the AcceptButton and the CancelButton, so Enter and Esc also save the
		/// flags here. Closing from the title bar skips this method and the ticks are lost.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			node.node.MoveToBase = chkMoveToBase.Checked;
			node.node.MoveToRoot = chkMoveToRoot.Checked;
			Close();
		}

		private void cmdInEdges_Click(object sender, System.EventArgs e)
		{	
			frmDetailNode frm = new frmDetailNode(node.ID, mainParent, "InEdges");
			frm.ShowDialog(this);
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// before the lists are refilled.
			frm.Dispose();
			populateNodes();
		}

		private void cmdOutEdges_Click(object sender, System.EventArgs e)
		{
			frmDetailNode frm = new frmDetailNode(node.ID, mainParent, "OutEdges");
			frm.ShowDialog(this);
			frm.Dispose();
			populateNodes();
		}

		private void cmdRandomQ_Click(object sender, System.EventArgs e)
		{
			frmRandomQ frm = new frmRandomQ();
			frm.Tag=node.ID;
			// Shown without an owner, unlike the edge dialogs.
			frm.ShowDialog();
			frm.Dispose();
			// An edit to the default message there changes the node, so the box shows it again.
			txtQ.Text = node.Question;
		}
	}
}
