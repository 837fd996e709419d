using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Asks for a new variable's name and value. OK leaves a Variable in Tag; an empty name or a
	/// name already in DataSource.Variables is refused.
	/// </summary>
	public class frmAddVar : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmAddVar()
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
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblValue = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(60, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(80, 12);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(200, 20);
			this.txtName.TabIndex = 1;
			// 
			// lblValue
			// 
			this.lblValue.Location = new System.Drawing.Point(12, 43);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(60, 16);
			this.lblValue.TabIndex = 2;
			this.lblValue.Text = "Value";
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(80, 40);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(200, 20);
			this.txtValue.TabIndex = 3;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(124, 72);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 4;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(205, 72);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "&Cancel";
			// 
			// frmAddVar
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(292, 105);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddVar";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Variable";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Trimmed once, so the empty check, the duplicate check and the stored name all see
			// the same string: " age " is checked and stored as "age".
			string name = txtName.Text.Trim();
			if (name == "")
			{
				MessageBox.Show(this, "Variable name cannot be empty.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (DataSource.Variables.ContainsKey(name))
			{
				MessageBox.Show(this, "Variable already exists.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The form only returns the Variable in Tag and adds nothing to DataSource.Variables.
			// The value is kept untrimmed.
			this.Tag = new Variable(name, txtValue.Text);
			// cmdOK has no DialogResult, so a refused name leaves the dialog open.
			this.DialogResult = DialogResult.OK;
		}
	}
}
