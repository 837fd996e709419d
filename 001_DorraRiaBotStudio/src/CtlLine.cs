/*
 * A small control whose right-click menu (Properties, Remove) and double-click let the user edit
 * or remove a response line. Each action raises the Edit or Remove event for whichever code
 * subscribed and then marks the bot as changed in DataSource. A double-click goes through the same
 * handler as Properties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Summary description for CtlLine.
	/// </summary>
	public class CtlLine : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.MenuItem cmnuEditResponse;
		private System.Windows.Forms.MenuItem cmnuRemoveResponse;
		private System.Windows.Forms.ContextMenu cmnuResponse;
		/// <summary>
		/// The handlers take no arguments, so a subscriber must already know which line this
		/// control stands for.
		/// </summary>
		public delegate void removeResponse();
		public delegate void editResponse();
		public event removeResponse Remove;
		public event editResponse Edit;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public CtlLine()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmnuResponse = new System.Windows.Forms.ContextMenu();
			this.cmnuEditResponse = new System.Windows.Forms.MenuItem();
			this.cmnuRemoveResponse = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// cmnuResponse
			// 
			this.cmnuResponse.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.cmnuEditResponse,
																						  this.cmnuRemoveResponse});
			// 
			// cmnuEditResponse
			// 
			this.cmnuEditResponse.DefaultItem = true;
			this.cmnuEditResponse.Index = 0;
			this.cmnuEditResponse.Text = "Properties";
			this.cmnuEditResponse.Click += new System.EventHandler(this.cmnuEditResponse_Click);
			// 
			// cmnuRemoveResponse
			// 
			this.cmnuRemoveResponse.Index = 1;
			this.cmnuRemoveResponse.Text = "Remove";
			this.cmnuRemoveResponse.Click += new System.EventHandler(this.cmnuRemoveResponse_Click);
			// 
			// CtlLine
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ContextMenu = this.cmnuResponse;
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.Name = "CtlLine";
			this.Size = new System.Drawing.Size(72, 169);
			this.DoubleClick += new System.EventHandler(this.cmnuEditResponse_Click);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The event is raised only when it has a subscriber, but BotChanged is set either way.
		/// </summary>
		private void cmnuRemoveResponse_Click(object sender, System.EventArgs e)
		{
			if(Remove != null)
			{
				Remove();
			}
			DataSource.BotChanged = true;
		}

		private void cmnuEditResponse_Click(object sender, System.EventArgs e)
		{
			if(Edit != null)
			{
				Edit();
			}
			DataSource.BotChanged = true;
		}
	}
}
