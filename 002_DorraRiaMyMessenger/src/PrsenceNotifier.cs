using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// A small "... is online" popup at the bottom right of the screen. It closes itself after a
    /// few seconds; clicking it opens a chat with the contact.
    /// </summary>
    public class PrsenceNotifier : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Timer tmrClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private frmMain main;
        private string fullJid;

        public PrsenceNotifier(frmMain main, string fullJid)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.main = main;
            this.fullJid = fullJid;
            lblMessage.Text = fullJid + " is online";
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            this.Location = new Point(area.Right - this.Width - 8, area.Bottom - this.Height - 8);
            tmrClose.Start();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblMessage = new System.Windows.Forms.Label();
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(240, 64);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "is online";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMessage.Click += new System.EventHandler(this.lblMessage_Click);
            // 
            // tmrClose
            // 
            this.tmrClose.Interval = 5000;
            this.tmrClose.Tick += new System.EventHandler(this.tmrClose_Tick);
            // 
            // PrsenceNotifier
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightYellow;
            this.ClientSize = new System.Drawing.Size(240, 64);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PrsenceNotifier";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Online";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

        private void tmrClose_Tick(object sender, System.EventArgs e)
        {
            // The timer keeps ticking until the popup has closed (it goes with the popup's
            // components): under Mono, Close does nothing while a modal dialog is open.
            Close();
        }

        private void lblMessage_Click(object sender, System.EventArgs e)
        {
            tmrClose.Stop();
            main.startChat(fullJid);
            Close();
        }
    }
}
