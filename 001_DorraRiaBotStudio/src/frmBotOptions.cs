using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Edits DataSource.botOptions: the error message, the start and base nodes among the
	/// existing nodes, and the bot type. Only OK writes them back.
	/// </summary>
	public class frmBotOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.TextBox txtError;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.ComboBox cmbStart;
		private System.Windows.Forms.Label lblBase;
		private System.Windows.Forms.ComboBox cmbBase;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmBotOptions()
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
			this.lblError = new System.Windows.Forms.Label();
			this.txtError = new System.Windows.Forms.TextBox();
			this.lblStart = new System.Windows.Forms.Label();
			this.cmbStart = new System.Windows.Forms.ComboBox();
			this.lblBase = new System.Windows.Forms.Label();
			this.cmbBase = new System.Windows.Forms.ComboBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblError
			// 
			this.lblError.Location = new System.Drawing.Point(12, 15);
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size(90, 16);
			this.lblError.TabIndex = 0;
			this.lblError.Text = "Error message";
			// 
			// txtError
			// 
			this.txtError.Location = new System.Drawing.Point(108, 12);
			this.txtError.Multiline = true;
			this.txtError.Name = "txtError";
			this.txtError.Size = new System.Drawing.Size(220, 48);
			this.txtError.TabIndex = 1;
			// 
			// lblStart
			// 
			this.lblStart.Location = new System.Drawing.Point(12, 73);
			this.lblStart.Name = "lblStart";
			this.lblStart.Size = new System.Drawing.Size(90, 16);
			this.lblStart.TabIndex = 2;
			this.lblStart.Text = "Start node";
			// 
			// cmbStart
			// 
			this.cmbStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbStart.Location = new System.Drawing.Point(108, 70);
			this.cmbStart.Name = "cmbStart";
			this.cmbStart.Size = new System.Drawing.Size(220, 21);
			this.cmbStart.TabIndex = 3;
			// 
			// lblBase
			// 
			this.lblBase.Location = new System.Drawing.Point(12, 102);
			this.lblBase.Name = "lblBase";
			this.lblBase.Size = new System.Drawing.Size(90, 16);
			this.lblBase.TabIndex = 4;
			this.lblBase.Text = "Base node";
			// 
			// cmbBase
			// 
			this.cmbBase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbBase.Location = new System.Drawing.Point(108, 99);
			this.cmbBase.Name = "cmbBase";
			this.cmbBase.Size = new System.Drawing.Size(220, 21);
			this.cmbBase.TabIndex = 5;
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(12, 131);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(90, 16);
			this.lblType.TabIndex = 6;
			this.lblType.Text = "Bot type";
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Location = new System.Drawing.Point(108, 128);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(220, 21);
			this.cmbType.TabIndex = 7;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(172, 162);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 8;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(253, 162);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 9;
			this.cmdCancel.Text = "&Cancel";
			// 
			// frmBotOptions
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(340, 197);
			this.Controls.Add(this.lblError);
			this.Controls.Add(this.txtError);
			this.Controls.Add(this.lblStart);
			this.Controls.Add(this.cmbStart);
			this.Controls.Add(this.lblBase);
			this.Controls.Add(this.cmbBase);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmBotOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Bot Options";
			this.Load += new System.EventHandler(this.frmBotOptions_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmBotOptions_Load(object sender, System.EventArgs e)
		{
			// Both lists get the same node IDs in the same order. A saved node that is not among
			// them shows no selection.
			foreach (string nodeID in DataSource.Nodes.Keys)
			{
				cmbStart.Items.Add(nodeID);
				cmbBase.Items.Add(nodeID);
			}
			// Types are listed by enum name, so the saved type is matched through ToString and
			// read back with Enum.Parse.
			cmbType.Items.AddRange(Enum.GetNames(typeof(BotOptions.BotType)));
			txtError.Text = DataSource.botOptions.error;
			// Setting SelectedItem to an ID not in the list leaves nothing selected, which
			// cmdOK_Click treats as keeping the old node.
			cmbStart.SelectedItem = DataSource.botOptions.botStartNode;
			cmbBase.SelectedItem = DataSource.botOptions.botBaseNode;
			cmbType.SelectedItem = DataSource.botOptions.botType.ToString();
		}

		/// <summary>
		/// A node list left without a choice (its saved node no longer exists) keeps the old value.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// The error message is copied as typed, even when it is empty.
			DataSource.botOptions.error = txtError.Text;
			if (cmbStart.SelectedIndex >= 0)
				DataSource.botOptions.botStartNode = cmbStart.Text;
			if (cmbBase.SelectedIndex >= 0)
				DataSource.botOptions.botBaseNode = cmbBase.Text;
			DataSource.botOptions.botType = (BotOptions.BotType)Enum.Parse(typeof(BotOptions.BotType), cmbType.Text);
			// Set on every OK, even when no field changed.
			DataSource.BotChanged = true;
			this.DialogResult = DialogResult.OK;
		}
	}
}
