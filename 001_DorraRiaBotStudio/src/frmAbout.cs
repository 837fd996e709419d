using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// About Bot Studio.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblDescription;
		/// <summary>
		/// Serves as both AcceptButton and CancelButton, so Enter and Esc both close the dialog
		/// with OK.
		/// </summary>
		private System.Windows.Forms.Button cmdOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			lblVersion.Text = "Version " + typeof(frmAbout).Assembly.GetName().Version.ToString();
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
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(12, 12);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(276, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Bot Studio";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(12, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(276, 16);
			this.lblVersion.TabIndex = 1;
			this.lblVersion.Text = "Version";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(12, 62);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(276, 32);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "Draws question and answer bots as nodes and responses, and chats with them.";
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(213, 102);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 3;
			this.cmdOK.Text = "&OK";
			// 
			// frmAbout
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(300, 137);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Bot Studio";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
