/*
 * A fixed dialog that shows the product name from App.Name and the version of the running
 * assembly. Its only button, OK, is both the accept and the cancel button, so Enter, Escape and a
 * click all close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Shows the product name and version.
    /// </summary>
    public class frmAbout : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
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
            // The designer's texts are overwritten here, so a new product name only needs App.Name
            // changed.
            this.Text = "About " + App.Name;
            lblProduct.Text = App.Name;
            lblVersion.Text = "Version " + typeof(frmAbout).Assembly.GetName().Version;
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
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProduct.Location = new System.Drawing.Point(16, 16);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(264, 24);
            this.lblProduct.TabIndex = 0;
            this.lblProduct.Text = "My Messenger";
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(16, 48);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(264, 20);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(205, 80);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "OK";
            // 
            // frmAbout
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdOK;
            this.ClientSize = new System.Drawing.Size(296, 116);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
