/*
 * A window that lists log entries read from the .blog file beside the given path. Each row shows
 * the source node, that node's current bot text and the user's response text. Selecting a row
 * highlights its source node in the main form, and a double-click or Edit Log passes the entry to
 * mainParent.AddResponse. Remove Log deletes the entry from both the list and the view, then
 * rewrites the file. The blogs list and the view rows stay in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Summary description for frmBLog.
	/// </summary>
	public class frmBLog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvLogs;
		private System.Windows.Forms.ColumnHeader cSource;
		private System.Windows.Forms.ColumnHeader cNodeTxt;
		private System.Windows.Forms.ColumnHeader cRspTxt;
		private System.ComponentModel.Container components = null;
		private frmMain mainParent;
		private System.Windows.Forms.MenuItem mnuEditLog;
		private System.Windows.Forms.MenuItem mnuRemoveLog;
		private System.Windows.Forms.ContextMenu cmnuBLog;
		private string path = "";
		/// <summary>
		/// Replaced by the reader's list once a log has been loaded; otherwise it stays empty.
		/// </summary>
		private ArrayList blogs = new ArrayList();
		
		/// <summary>
		/// path may be empty or have no log beside it; the list then stays empty.
		/// </summary>
		public frmBLog(frmMain mainParent, string path)
		{
			InitializeComponent();
			this.mainParent = mainParent;
			this.path = path;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBLog));
			this.lvLogs = new System.Windows.Forms.ListView();
			this.cSource = new System.Windows.Forms.ColumnHeader();
			this.cNodeTxt = new System.Windows.Forms.ColumnHeader();
			this.cRspTxt = new System.Windows.Forms.ColumnHeader();
			this.cmnuBLog = new System.Windows.Forms.ContextMenu();
			this.mnuEditLog = new System.Windows.Forms.MenuItem();
			this.mnuRemoveLog = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// lvLogs
			// 
			this.lvLogs.AllowColumnReorder = true;
			this.lvLogs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.cSource,
																					 this.cNodeTxt,
																					 this.cRspTxt});
			this.lvLogs.ContextMenu = this.cmnuBLog;
			this.lvLogs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvLogs.FullRowSelect = true;
			this.lvLogs.GridLines = true;
			this.lvLogs.HideSelection = false;
			this.lvLogs.LabelEdit = true;
			this.lvLogs.Location = new System.Drawing.Point(0, 0);
			this.lvLogs.MultiSelect = false;
			this.lvLogs.Name = "lvLogs";
			this.lvLogs.Size = new System.Drawing.Size(408, 381);
			this.lvLogs.TabIndex = 0;
			this.lvLogs.View = System.Windows.Forms.View.Details;
			this.lvLogs.DoubleClick += new System.EventHandler(this.mnuEditLog_Click);
			this.lvLogs.SelectedIndexChanged += new System.EventHandler(this.lvLogs_SelectedIndexChanged);
			// 
			// cSource
			// 
			this.cSource.Text = "Source Node";
			this.cSource.Width = 83;
			// 
			// cNodeTxt
			// 
			this.cNodeTxt.Text = "Node Text";
			this.cNodeTxt.Width = 145;
			// 
			// cRspTxt
			// 
			this.cRspTxt.Text = "User Response Text";
			this.cRspTxt.Width = 173;
			// 
			// cmnuBLog
			// 
			this.cmnuBLog.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuEditLog,
																					  this.mnuRemoveLog});
			// 
			// mnuEditLog
			// 
			this.mnuEditLog.Index = 0;
			this.mnuEditLog.Text = "Edit Log";
			this.mnuEditLog.Click += new System.EventHandler(this.mnuEditLog_Click);
			// 
			// mnuRemoveLog
			// 
			this.mnuRemoveLog.Index = 1;
			this.mnuRemoveLog.Text = "Remove Log";
			this.mnuRemoveLog.Click += new System.EventHandler(this.mnuRemoveLog_Click);
			// 
			// frmBLog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 381);
			this.Controls.Add(this.lvLogs);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmBLog";
			this.Text = "Log editor";
			this.Load += new System.EventHandler(this.frmBLog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void frmBLog_Load(object sender, System.EventArgs e)
		{
			populateLogs();
		}

		private void populateLogs()
		{
			// The check looks for the .blog sibling, for example "bot.aiml" becomes "bot.blog",
			// while BLogReader is given the path unchanged.
			if(path == "" || !System.IO.File.Exists(System.IO.Path.ChangeExtension(path, ".blog")))
			{
				return;
			}
			BLogReader blogReader = new BLogReader(path);
			blogReader.Read();
			blogs = blogReader.BLogs;
			for(int i=0;i<blogs.Count;i++)
			{
				BLog blog = (BLog)blogs[i];
				ListViewItem item = new ListViewItem(blog.FromNode);
				string txtQ="";
				// If the entry names a node that no longer exists, the Node Text cell is left
				// empty.
				if(DataSource.GetNode(blog.FromNode) != null)
				{
					txtQ = DataSource.Nodes[blog.FromNode].node.txtQ;
				}
				item.SubItems.AddRange(new string[] {txtQ, blog.rspTxt});
				// The entry goes in Tag, so the edit and select handlers get it from the row
				// without an index lookup.
				item.Tag = blog;
				lvLogs.Items.Add(item);
			}
			
		}

		private void mnuEditLog_Click(object sender, System.EventArgs e)
		{
			if(lvLogs.SelectedItems.Count > 0)
			{
				BLog log = (BLog)lvLogs.SelectedItems[0].Tag;
				mainParent.AddResponse(log);
				lvLogs.Focus();
				
			}	
		}

		/// <summary>
		/// The list and the view are cut at the same index, which holds because lvLogs is unsorted
		/// and filled in blogs order; the .blog file is then rewritten from the list.
		/// </summary>
		private void mnuRemoveLog_Click(object sender, System.EventArgs e)
		{
			if(lvLogs.SelectedItems.Count > 0)
			{
				blogs.RemoveAt(lvLogs.SelectedIndices[0]);
				// SelectedIndices[0] is read again here and still names the same row, because the
				// view has not changed yet; removing the view item first would shift or clear the
				// selection before blogs is cut.
				lvLogs.Items.RemoveAt(lvLogs.SelectedIndices[0]);
				// Writes to the same path that was read from.
				BLogWriter blogWriter = new BLogWriter(path);
				blogWriter.BLogs = blogs;
				blogWriter.Write();
			}
		}

		/// <summary>
		/// Nothing happens for an entry whose node is missing; otherwise the node is coloured
		/// before the main form is told it is selected.
		/// </summary>
		private void SelectNode()
		{
			if(lvLogs.SelectedItems.Count > 0)
			{
				BLog log = (BLog)lvLogs.SelectedItems[0].Tag;
				CtlNode node = DataSource.GetNode(log.FromNode);
				if(node != null)
				{
					node.setColor();
					mainParent.NodeSelected(node.ID);
				}
			}
		}

		private void lvLogs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SelectNode();
		}
		// end class
	}
}
