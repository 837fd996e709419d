/*
 * A dialog that lists every response in DataSource.Responses in a three-column ListView (ID, text,
 * priority). Each row's Tag holds that response's Response object. New, edit and remove requests
 * are passed to the owning frmMain using the response id. After each request the whole list is
 * rebuilt from DataSource so the rows reflect the change. The Properties button, a double-click
 * and the Edit menu item share one handler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Summary description for frmResponseMgr.
	/// </summary>
	public class frmResponseMgr : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdProp;
		private System.Windows.Forms.ListView lvResponses;
		private System.Windows.Forms.ColumnHeader cHeaderRspID;
		private System.Windows.Forms.ColumnHeader cHeaderResponse;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// The owning main form, which performs every add, edit and remove. This dialog only reads
		/// DataSource.
		/// </summary>
		private frmMain parent;
		private System.Windows.Forms.ColumnHeader cHeaderPriority;
		private System.Windows.Forms.ContextMenu cmnuResponse;
		private System.Windows.Forms.MenuItem cmnuNewResponse;
		private System.Windows.Forms.MenuItem cmnuEditResponse;
		private System.Windows.Forms.MenuItem cmnuRemoveResponse;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmResponseMgr(frmMain parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.parent = parent;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmResponseMgr));
			this.label1 = new System.Windows.Forms.Label();
			this.cmdProp = new System.Windows.Forms.Button();
			this.lvResponses = new System.Windows.Forms.ListView();
			this.cHeaderRspID = new System.Windows.Forms.ColumnHeader();
			this.cHeaderResponse = new System.Windows.Forms.ColumnHeader();
			this.cHeaderPriority = new System.Windows.Forms.ColumnHeader();
			this.cmdOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.cmnuResponse = new System.Windows.Forms.ContextMenu();
			this.cmnuNewResponse = new System.Windows.Forms.MenuItem();
			this.cmnuEditResponse = new System.Windows.Forms.MenuItem();
			this.cmnuRemoveResponse = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(144, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 14);
			this.label1.TabIndex = 1;
			this.label1.Text = "Response Manager";
			// 
			// cmdProp
			// 
			this.cmdProp.Anchor = ((AnchorStyles)(AnchorStyles.Bottom));
			this.cmdProp.Location = new System.Drawing.Point(231, 374);
			this.cmdProp.Name = "cmdProp";
			this.cmdProp.Size = new System.Drawing.Size(75, 23);
			this.cmdProp.TabIndex = 2;
			this.cmdProp.Text = "&Properties";
			this.cmdProp.Click += new System.EventHandler(this.cmdProp_Click);
			// 
			// lvResponses
			// 
			this.lvResponses.AllowColumnReorder = true;
			this.lvResponses.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.lvResponses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.cHeaderRspID,
																						  this.cHeaderResponse,
																						  this.cHeaderPriority});
			this.lvResponses.ContextMenu = this.cmnuResponse;
			this.lvResponses.FullRowSelect = true;
			this.lvResponses.GridLines = true;
			this.lvResponses.HideSelection = false;
			this.lvResponses.Location = new System.Drawing.Point(16, 56);
			this.lvResponses.MultiSelect = false;
			this.lvResponses.Name = "lvResponses";
			this.lvResponses.Size = new System.Drawing.Size(384, 302);
			this.lvResponses.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvResponses.TabIndex = 3;
			this.lvResponses.UseCompatibleStateImageBehavior = false;
			this.lvResponses.View = System.Windows.Forms.View.Details;
			this.lvResponses.DoubleClick += new System.EventHandler(this.cmdProp_Click);
			// 
			// cHeaderRspID
			// 
			this.cHeaderRspID.Text = "Response ID";
			this.cHeaderRspID.Width = 122;
			// 
			// cHeaderResponse
			// 
			this.cHeaderResponse.Text = "Response";
			this.cHeaderResponse.Width = 212;
			// 
			// cHeaderPriority
			// 
			this.cHeaderPriority.Text = "Priority";
			this.cHeaderPriority.Width = 45;
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom));
			this.cmdOK.Location = new System.Drawing.Point(111, 374);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 4;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(16, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 14);
			this.label2.TabIndex = 1;
			this.label2.Text = "Response collection";
			// 
			// cmnuResponse
			// 
			this.cmnuResponse.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.cmnuNewResponse,
																						 this.cmnuEditResponse,
																						 this.cmnuRemoveResponse});
			// 
			// cmnuNewResponse
			// 
			this.cmnuNewResponse.Index = 0;
			this.cmnuNewResponse.Text = "New Response";
			this.cmnuNewResponse.Click += new System.EventHandler(this.AddResponse);
			// 
			// cmnuEditResponse
			// 
			this.cmnuEditResponse.Index = 1;
			this.cmnuEditResponse.Text = "Edit Response";
			this.cmnuEditResponse.Click += new System.EventHandler(this.cmdProp_Click);
			// 
			// cmnuRemoveResponse
			// 
			this.cmnuRemoveResponse.Index = 2;
			this.cmnuRemoveResponse.Text = "Remove Response";
			this.cmnuRemoveResponse.Click += new System.EventHandler(this.RemoveResponse);
			// 
			// frmResponseMgr
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(417, 421);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.lvResponses);
			this.Controls.Add(this.cmdProp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmResponseMgr";
			this.ShowInTaskbar = false;
			this.Text = "Response Manager";
			this.Load += new System.EventHandler(this.frmResponseMgr_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdProp_Click(object sender, System.EventArgs e)
		{	
			// MultiSelect is off, so at most one row is selected. With no selection the request is
			// ignored and the list is not refreshed.
			if(lvResponses.SelectedItems.Count > 0)
			{
				DorraRia.MyWebAssembly.Response rsp = (DorraRia.MyWebAssembly.Response)lvResponses.SelectedItems[0].Tag;
				parent.EditResponse(rsp.id);
				// The list is rebuilt after the parent returns, so changed text or priority shows
				// up.
				this.populateResponses();
			}
		}

		private void AddResponse(object sender, System.EventArgs e)
		{
			// The list is refreshed whether or not a response was actually added.
			parent.NewResponse();
			this.populateResponses();
		}

		private void RemoveResponse(object sender, System.EventArgs e)
		{
			if(lvResponses.SelectedItems.Count > 0)
			{
				DorraRia.MyWebAssembly.Response rsp = (DorraRia.MyWebAssembly.Response)lvResponses.SelectedItems[0].Tag;
				parent.RemoveResponse(rsp.id);
				this.populateResponses();
			}
		}

		private void frmResponseMgr_Load(object sender, System.EventArgs e)
		{
			this.populateResponses();
		}
		/// <summary>
		/// The list is cleared and refilled on every call. Because Sorting is Ascending, rows are
		/// ordered by their ID text rather than by dictionary order.
		/// </summary>
		private void populateResponses()
		{
			lvResponses.Items.Clear();
			IDictionaryEnumerator enumRsp = DataSource.Responses.GetEnumerator();

			while(enumRsp.MoveNext())
			{
				// Each dictionary value is a Line. Its ID and RspTxt fill the first two columns,
				// and its Response supplies the priority and becomes the row's Tag, which the
				// handlers cast back to read the id.
				Line ln = (Line)enumRsp.Value;
				DorraRia.MyWebAssembly.Response rsp = ln.response;
				ListViewItem item = new ListViewItem(ln.ID);
				item.SubItems.AddRange(new string[] {ln.RspTxt, rsp.priority.ToString()});
				item.Tag = rsp;
				lvResponses.Items.Add(item);
			}
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Only closes the form. All changes were already applied through the parent when each
			// action ran.
			this.Close();
		}
	}
}
