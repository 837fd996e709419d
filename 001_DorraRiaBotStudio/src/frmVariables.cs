/*
 * Shows DataSource.Variables as name/value rows, sorted by name, and edits that collection
 * directly. Add, Set and Remove each write to DataSource.Variables at once and set
 * DataSource.BotChanged, so there is nothing to cancel. Done only closes the dialog. Add and
 * Remove rebuild every row through populateVariables, while Set updates just the selected row in
 * place.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// The Variable Manager: lists DataSource.Variables, adds one through frmAddVar, changes the
	/// chosen one's value and removes it.
	/// </summary>
	public class frmVariables : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvVars;
		private System.Windows.Forms.ColumnHeader cHeaderName;
		private System.Windows.Forms.ColumnHeader cHeaderValue;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.Button cmdRemove;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button cmdSet;
		/// <summary>
		/// cmdOK is also the form's CancelButton, so Esc closes the dialog with OK as well.
		/// </summary>
		private System.Windows.Forms.Button cmdOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmVariables()
		{
			//
			// Required for Windows Form Designer support
			//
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvVars = new System.Windows.Forms.ListView();
			this.cHeaderName = new System.Windows.Forms.ColumnHeader();
			this.cHeaderValue = new System.Windows.Forms.ColumnHeader();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.lblValue = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.cmdSet = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvVars
			// 
			this.lvVars.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.cHeaderName,
																					  this.cHeaderValue});
			this.lvVars.FullRowSelect = true;
			this.lvVars.GridLines = true;
			this.lvVars.HideSelection = false;
			this.lvVars.Location = new System.Drawing.Point(12, 12);
			this.lvVars.MultiSelect = false;
			this.lvVars.Name = "lvVars";
			this.lvVars.Size = new System.Drawing.Size(300, 200);
			this.lvVars.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvVars.TabIndex = 0;
			this.lvVars.View = System.Windows.Forms.View.Details;
			this.lvVars.SelectedIndexChanged += new System.EventHandler(this.lvVars_SelectedIndexChanged);
			// 
			// cHeaderName
			// 
			this.cHeaderName.Text = "Variable";
			this.cHeaderName.Width = 120;
			// 
			// cHeaderValue
			// 
			this.cHeaderValue.Text = "Value";
			this.cHeaderValue.Width = 170;
			// 
			// cmdAdd
			// 
			this.cmdAdd.Location = new System.Drawing.Point(320, 12);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(75, 23);
			this.cmdAdd.TabIndex = 1;
			this.cmdAdd.Text = "&Add";
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// cmdRemove
			// 
			this.cmdRemove.Location = new System.Drawing.Point(320, 41);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(75, 23);
			this.cmdRemove.TabIndex = 2;
			this.cmdRemove.Text = "&Remove";
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// lblValue
			// 
			this.lblValue.Location = new System.Drawing.Point(12, 223);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(44, 16);
			this.lblValue.TabIndex = 3;
			this.lblValue.Text = "Value";
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(60, 220);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(172, 20);
			this.txtValue.TabIndex = 4;
			// 
			// cmdSet
			// 
			this.cmdSet.Location = new System.Drawing.Point(237, 219);
			this.cmdSet.Name = "cmdSet";
			this.cmdSet.Size = new System.Drawing.Size(75, 23);
			this.cmdSet.TabIndex = 5;
			this.cmdSet.Text = "&Set Value";
			this.cmdSet.Click += new System.EventHandler(this.cmdSet_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(320, 219);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "&Done";
			// 
			// frmVariables
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(407, 254);
			this.Controls.Add(this.lvVars);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdRemove);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.cmdSet);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmVariables";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Variable Manager";
			this.Load += new System.EventHandler(this.frmVariables_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmVariables_Load(object sender, System.EventArgs e)
		{
			populateVariables();
		}

		/// <summary>
		/// Rebuilds the rows from DataSource.Variables; each row's text is the variable name.
		/// </summary>
		private void populateVariables()
		{
			// Clearing first keeps repeated rebuilds from duplicating rows. The rebuild also drops
			// the selection, which is why the value box is emptied too.
			lvVars.Items.Clear();
			foreach (KeyValuePair<string, string> variable in DataSource.Variables)
			{
				ListViewItem item = new ListViewItem(variable.Key);
				item.SubItems.Add(variable.Value);
				lvVars.Items.Add(item);
			}
			txtValue.Text = "";
		}

		private void lvVars_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// This event also fires when the selection is cleared, hence the guard. The value is
			// looked up by the row's text, which is the variable name.
			if (lvVars.SelectedItems.Count > 0)
				txtValue.Text = DataSource.Variables[lvVars.SelectedItems[0].Text];
		}

		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			frmAddVar f = new frmAddVar();
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				Variable variable = (Variable)f.Tag;
				// No check for an existing name is made here before adding.
				DataSource.Variables.Add(variable.varName, variable.varValue);
				DataSource.BotChanged = true;
				populateVariables();
			}
		}

		private void cmdSet_Click(object sender, System.EventArgs e)
		{
			if (lvVars.SelectedItems.Count > 0)
			{
				// Both the collection and the row's value cell are updated, so no rebuild is
				// needed and the selection stays.
				DataSource.Variables[lvVars.SelectedItems[0].Text] = txtValue.Text;
				lvVars.SelectedItems[0].SubItems[1].Text = txtValue.Text;
				DataSource.BotChanged = true;
			}
		}

		private void cmdRemove_Click(object sender, System.EventArgs e)
		{
			if (lvVars.SelectedItems.Count > 0)
			{
				// The row's text is the key. Rebuilding afterwards removes the row and clears the
				// value box.
				DataSource.Variables.Remove(lvVars.SelectedItems[0].Text);
				DataSource.BotChanged = true;
				populateVariables();
			}
		}
	}
}
