using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Start-up splash that frmMain shows while it opens and then closes.
	/// </summary>
	public class frmStartUp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblLoading;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmStartUp()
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
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblLoading = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(16, 40);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(288, 40);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Bot Studio";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblLoading
			// 
			this.lblLoading.ForeColor = System.Drawing.Color.White;
			this.lblLoading.Location = new System.Drawing.Point(16, 96);
			this.lblLoading.Name = "lblLoading";
			this.lblLoading.Size = new System.Drawing.Size(288, 16);
			this.lblLoading.TabIndex = 1;
			this.lblLoading.Text = "Loading...";
			this.lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmStartUp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.RoyalBlue;
			this.ClientSize = new System.Drawing.Size(320, 160);
			this.Controls.Add(this.lblLoading);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "frmStartUp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Bot Studio";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// frmMain shows the splash and then works without pumping messages, so the splash
		/// handles its pending messages (map and paint) as soon as it is shown.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			base.SetVisibleCore(value);
			if (value)
				System.Windows.Forms.Application.DoEvents();
		}
	}
}
