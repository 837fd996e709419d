/*
 * Collects a JID, password, resource and port, checks them, and copies them onto a shared
 * XmppClientConnection, optionally flagged for account registration. Settings round-trip through
 * an XML file: LoadSettings fills the fields and arms autoLogin, and SaveSettings writes them back
 * after a successful OK. When the saved flag is set, the Shown handler runs the OK logic itself,
 * so LoadSettings must be called before the dialog is shown. The form only sets connection
 * properties; it never opens the connection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// Sign-in (or account registration) dialog. OK puts the values on the connection and saves
    /// them in the user's application data folder.
    /// </summary>
    public class frmLogin : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblJid;
        private System.Windows.Forms.TextBox txtJid;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblResource;
        private System.Windows.Forms.TextBox txtResource;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.CheckBox chkAutoLogin;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private XmppClientConnection XmppCon;
        /// <summary>
        /// Copied to RegisterAccount on OK; the constructor also uses it to switch the title.
        /// </summary>
        private bool register;
        /// <summary>
        /// Set by LoadSettings from the saved flag; the dialog then accepts itself when shown.
        /// </summary>
        private bool autoLogin = false;

        public frmLogin(XmppClientConnection con, bool register)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            this.register = register;
            if (register)
                this.Text = "Register Account";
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
            this.lblJid = new System.Windows.Forms.Label();
            this.txtJid = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblResource = new System.Windows.Forms.Label();
            this.txtResource = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.chkAutoLogin = new System.Windows.Forms.CheckBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblJid
            // 
            this.lblJid.Location = new System.Drawing.Point(12, 15);
            this.lblJid.Name = "lblJid";
            this.lblJid.Size = new System.Drawing.Size(80, 20);
            this.lblJid.TabIndex = 0;
            this.lblJid.Text = "JID:";
            // 
            // txtJid
            // 
            this.txtJid.Location = new System.Drawing.Point(96, 12);
            this.txtJid.Name = "txtJid";
            this.txtJid.Size = new System.Drawing.Size(200, 20);
            this.txtJid.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 43);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(80, 20);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(96, 40);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPassword.TabIndex = 3;
            // 
            // lblResource
            // 
            this.lblResource.Location = new System.Drawing.Point(12, 71);
            this.lblResource.Name = "lblResource";
            this.lblResource.Size = new System.Drawing.Size(80, 20);
            this.lblResource.TabIndex = 4;
            this.lblResource.Text = "Resource:";
            // 
            // txtResource
            // 
            this.txtResource.Location = new System.Drawing.Point(96, 68);
            this.txtResource.Name = "txtResource";
            this.txtResource.Size = new System.Drawing.Size(200, 20);
            this.txtResource.TabIndex = 5;
            this.txtResource.Text = "MyMessenger";
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(12, 99);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(80, 20);
            this.lblPort.TabIndex = 6;
            this.lblPort.Text = "Port:";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(96, 96);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(60, 20);
            this.txtPort.TabIndex = 7;
            this.txtPort.Text = "5222";
            // 
            // chkAutoLogin
            // 
            this.chkAutoLogin.Location = new System.Drawing.Point(96, 124);
            this.chkAutoLogin.Name = "chkAutoLogin";
            this.chkAutoLogin.Size = new System.Drawing.Size(200, 20);
            this.chkAutoLogin.TabIndex = 8;
            this.chkAutoLogin.Text = "Sign in automatically";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(140, 156);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 9;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(221, 156);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 10;
            this.cmdCancel.Text = "Cancel";
            // 
            // frmLogin
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(312, 192);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.chkAutoLogin);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtResource);
            this.Controls.Add(this.lblResource);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtJid);
            this.Controls.Add(this.lblJid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sign In";
            this.Shown += new System.EventHandler(this.frmLogin_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The settings file, in a folder named after the product in the user's application data.
        /// </summary>
        private static string SettingsFile
        {
            get
            {
                // The folder is the ApplicationData folder combined with App.Name, and the file is
                // Login.xml inside it; SaveSettings creates the folder when needed.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.Name);
                return Path.Combine(folder, "Login.xml");
            }
        }

        /// <summary>
        /// Fills the fields from the saved settings and returns the saved "sign in automatically"
        /// flag. Without saved settings the fields keep their defaults.
        /// </summary>
        public bool LoadSettings()
        {
            // With no file, the fields keep their designer defaults (resource "MyMessenger", port
            // "5222") and no automatic sign-in happens.
            if (!File.Exists(SettingsFile))
                return false;
            XmlDocument doc = new XmlDocument();
            doc.Load(SettingsFile);
            XmlElement root = doc.DocumentElement;
            txtJid.Text = root["Jid"].InnerText;
            txtPassword.Text = root["Password"].InnerText;
            txtResource.Text = root["Resource"].InnerText;
            txtPort.Text = root["Port"].InnerText;
            // Only the exact text "true" checks the box, which matches what SaveSettings writes.
            chkAutoLogin.Checked = (root["AutoLogin"].InnerText == "true");
            // This arms the Shown handler. Shown fires only once, so calling LoadSettings after
            // the form is visible triggers no automatic sign-in.
            autoLogin = chkAutoLogin.Checked;
            return autoLogin;
        }

        private void SaveSettings()
        {
            // CreateDirectory succeeds whether or not the folder already exists, so every save can
            // call it.
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            XmlTextWriter writer = new XmlTextWriter(SettingsFile, System.Text.Encoding.UTF8);
            // The finally block closes the writer even if a write throws, which releases the file.
            try
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("Login");
                writer.WriteElementString("Jid", txtJid.Text.Trim());
                // The password is written as typed, without trimming, so it matches the value sent
                // to the connection.
                writer.WriteElementString("Password", txtPassword.Text);
                writer.WriteElementString("Resource", txtResource.Text.Trim());
                writer.WriteElementString("Port", txtPort.Text.Trim());
                writer.WriteElementString("AutoLogin", chkAutoLogin.Checked ? "true" : "false");
                writer.WriteEndElement();
            }
            finally
            {
                writer.Close();
            }
        }

        private void frmLogin_Shown(object sender, System.EventArgs e)
        {
            // Runs the same checks as a click. If the saved values fail them, the error box
            // appears and the dialog stays open for editing.
            if (autoLogin)
                cmdOK_Click(this, EventArgs.Empty);
        }

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            if (txtJid.Text.Trim() == "" || txtPassword.Text == "")
            {
                MessageBox.Show(this, "Please enter your JID and password.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The server is the JID's domain: "user@server".
            Jid jid = new Jid(txtJid.Text.Trim());
            // Rejects a JID whose user part is null or empty; the user part becomes Username
            // below.
            if (jid.User == null || jid.User == "")
            {
                MessageBox.Show(this, "The JID must have the form user@server.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int port;
            // TryParse rejects text that is not a number, and the second check rejects zero and
            // negatives. "5222" passes; "abc" and "0" fail.
            if (!int.TryParse(txtPort.Text.Trim(), out port) || port <= 0)
            {
                MessageBox.Show(this, "The port must be a number.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Connection properties are set only after every check passes, so a failed OK leaves
            // the connection unchanged.
            XmppCon.Username = jid.User;
            XmppCon.Server = jid.Server;
            XmppCon.Password = txtPassword.Text;
            XmppCon.Resource = txtResource.Text.Trim();
            XmppCon.Port = port;
            XmppCon.RegisterAccount = register;

            // Only values that passed validation reach the file. The save happens before
            // DialogResult closes the dialog.
            SaveSettings();
            this.DialogResult = DialogResult.OK;
        }
    }
}
