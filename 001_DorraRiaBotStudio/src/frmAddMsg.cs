using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Asks for one bot message. Tag coming in is the text to edit, if any; OK leaves the text in
	/// Tag. An empty message is refused.
	/// </summary>
	public class frmAddMsg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.TextBox txtMsg;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmAddMsg()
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
			this.lblMsg = new System.Windows.Forms.Label();
			this.txtMsg = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMsg
			// 
			this.lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMsg.Location = new System.Drawing.Point(12, 9);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(100, 16);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Bot Message";
			// 
			// txtMsg
			// 
			this.txtMsg.Location = new System.Drawing.Point(12, 28);
			this.txtMsg.Multiline = true;
			this.txtMsg.Name = "txtMsg";
			this.txtMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMsg.Size = new System.Drawing.Size(300, 80);
			this.txtMsg.TabIndex = 1;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(156, 118);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(237, 118);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "&Cancel";
			// 
			// frmAddMsg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(324, 152);
			this.Controls.Add(this.lblMsg);
			this.Controls.Add(this.txtMsg);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddMsg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Bot Message";
			this.Load += new System.EventHandler(this.frmAddMsg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmAddMsg_Load(object sender, System.EventArgs e)
		{
			// Tag must be set before the dialog is shown, since Load reads it only once. Null
			// means a new message with an empty box.
			if (this.Tag != null)
				txtMsg.Text = this.Tag.ToString();
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only text counts as empty.
			if (txtMsg.Text.Trim() == "")
			{
				MessageBox.Show(this, "Bot message cannot be empty.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Stores the text as typed and untrimmed, so leading spaces and line breaks are kept.
			this.Tag = txtMsg.Text;
			// cmdOK has no DialogResult of its own, so only this line closes the dialog and a
			// refused message keeps it open.
			this.DialogResult = DialogResult.OK;
		}
	}
}
