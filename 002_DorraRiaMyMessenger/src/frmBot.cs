/*
 * Lets the user pick a .bot file, a contact from the table passed in, a start time and an optional
 * separate sign-in account. From these it either starts a bot on its own thread or stores it as
 * the helper/service bot, and both buttons share NewBotTask for validation. Scheduled bots go into
 * the static lists frmMain.Bots and frmMain.RunningBots, which other code shares. The list view
 * mirrors those lists and is redrawn by a one-second timer, which reads them under the same
 * RunningBots lock that is taken when a bot is added.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using agsXMPP;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// The "Schedule BOT" window: a .bot file, a contact, a start time and, optionally, an
    /// account for the bot to sign in with. Lists this session's scheduled bots.
    /// </summary>
    public class frmBot : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblBotPath;
        private System.Windows.Forms.TextBox txtBotPath;
        private System.Windows.Forms.Button cmdBrowse;
        private System.Windows.Forms.Label lblContact;
        private System.Windows.Forms.ComboBox cboContact;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.GroupBox grpSignin;
        private System.Windows.Forms.Label lblSigninJid;
        private System.Windows.Forms.TextBox txtSigninJid;
        private System.Windows.Forms.Label lblSigninPass;
        private System.Windows.Forms.TextBox txtSigninPass;
        private System.Windows.Forms.Button cmdSchedule;
        private System.Windows.Forms.Button cmdHelper;
        private System.Windows.Forms.ListView lvwBots;
        private System.Windows.Forms.ColumnHeader colBot;
        private System.Windows.Forms.ColumnHeader colContact;
        private System.Windows.Forms.ColumnHeader colStart;
        private System.Windows.Forms.ColumnHeader colSignin;
        private System.Windows.Forms.ColumnHeader colRunning;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
        private System.Windows.Forms.Timer tmrRefresh;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Connection passed to every BotTask built by this form.
        /// </summary>
        private XmppClientConnection XmppCon;
        /// <summary>
        /// The form of the start time, in the box and in the list.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public frmBot(XmppClientConnection con, Hashtable contacts)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.XmppCon = con;
            // Only the keys of the contacts table are used, sorted so the combo box lists the
            // contacts in order.
            ArrayList jids = new ArrayList(contacts.Keys);
            jids.Sort();
            foreach (string jid in jids)
                cboContact.Items.Add(jid);
            // Prefilled with the current local time in TimeFormat, so the field parses as it is;
            // scheduling without editing it gives a start time of now.
            txtStart.Text = DateTime.Now.ToString(TimeFormat);
            // Fills the list at once rather than waiting for the first timer tick.
            RefreshBots();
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
            this.lblBotPath = new System.Windows.Forms.Label();
            this.txtBotPath = new System.Windows.Forms.TextBox();
            this.cmdBrowse = new System.Windows.Forms.Button();
            this.lblContact = new System.Windows.Forms.Label();
            this.cboContact = new System.Windows.Forms.ComboBox();
            this.lblStart = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.grpSignin = new System.Windows.Forms.GroupBox();
            this.lblSigninJid = new System.Windows.Forms.Label();
            this.txtSigninJid = new System.Windows.Forms.TextBox();
            this.lblSigninPass = new System.Windows.Forms.Label();
            this.txtSigninPass = new System.Windows.Forms.TextBox();
            this.cmdSchedule = new System.Windows.Forms.Button();
            this.cmdHelper = new System.Windows.Forms.Button();
            this.lvwBots = new System.Windows.Forms.ListView();
            this.colBot = new System.Windows.Forms.ColumnHeader();
            this.colContact = new System.Windows.Forms.ColumnHeader();
            this.colStart = new System.Windows.Forms.ColumnHeader();
            this.colSignin = new System.Windows.Forms.ColumnHeader();
            this.colRunning = new System.Windows.Forms.ColumnHeader();
            this.cmdClose = new System.Windows.Forms.Button();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.grpSignin.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblBotPath
            // 
            this.lblBotPath.Location = new System.Drawing.Point(12, 15);
            this.lblBotPath.Name = "lblBotPath";
            this.lblBotPath.Size = new System.Drawing.Size(80, 20);
            this.lblBotPath.TabIndex = 0;
            this.lblBotPath.Text = "Bot file:";
            // 
            // txtBotPath
            // 
            this.txtBotPath.Location = new System.Drawing.Point(96, 12);
            this.txtBotPath.Name = "txtBotPath";
            this.txtBotPath.Size = new System.Drawing.Size(300, 20);
            this.txtBotPath.TabIndex = 1;
            // 
            // cmdBrowse
            // 
            this.cmdBrowse.Location = new System.Drawing.Point(402, 10);
            this.cmdBrowse.Name = "cmdBrowse";
            this.cmdBrowse.Size = new System.Drawing.Size(30, 23);
            this.cmdBrowse.TabIndex = 2;
            this.cmdBrowse.Text = "...";
            this.cmdBrowse.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // lblContact
            // 
            this.lblContact.Location = new System.Drawing.Point(12, 43);
            this.lblContact.Name = "lblContact";
            this.lblContact.Size = new System.Drawing.Size(80, 20);
            this.lblContact.TabIndex = 3;
            this.lblContact.Text = "Contact:";
            // 
            // cboContact
            // 
            this.cboContact.Location = new System.Drawing.Point(96, 40);
            this.cboContact.Name = "cboContact";
            this.cboContact.Size = new System.Drawing.Size(200, 21);
            this.cboContact.TabIndex = 4;
            // 
            // lblStart
            // 
            this.lblStart.Location = new System.Drawing.Point(12, 71);
            this.lblStart.Name = "lblStart";
            this.lblStart.Size = new System.Drawing.Size(80, 20);
            this.lblStart.TabIndex = 5;
            this.lblStart.Text = "Start at:";
            // 
            // txtStart
            // 
            this.txtStart.Location = new System.Drawing.Point(96, 68);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(200, 20);
            this.txtStart.TabIndex = 6;
            // 
            // grpSignin
            // 
            this.grpSignin.Controls.Add(this.txtSigninPass);
            this.grpSignin.Controls.Add(this.lblSigninPass);
            this.grpSignin.Controls.Add(this.txtSigninJid);
            this.grpSignin.Controls.Add(this.lblSigninJid);
            this.grpSignin.Location = new System.Drawing.Point(12, 98);
            this.grpSignin.Name = "grpSignin";
            this.grpSignin.Size = new System.Drawing.Size(420, 80);
            this.grpSignin.TabIndex = 7;
            this.grpSignin.TabStop = false;
            this.grpSignin.Text = "Bot signs in as (optional, else it uses your connection)";
            // 
            // lblSigninJid
            // 
            this.lblSigninJid.Location = new System.Drawing.Point(8, 23);
            this.lblSigninJid.Name = "lblSigninJid";
            this.lblSigninJid.Size = new System.Drawing.Size(72, 20);
            this.lblSigninJid.TabIndex = 0;
            this.lblSigninJid.Text = "JID:";
            // 
            // txtSigninJid
            // 
            this.txtSigninJid.Location = new System.Drawing.Point(84, 20);
            this.txtSigninJid.Name = "txtSigninJid";
            this.txtSigninJid.Size = new System.Drawing.Size(200, 20);
            this.txtSigninJid.TabIndex = 1;
            // 
            // lblSigninPass
            // 
            this.lblSigninPass.Location = new System.Drawing.Point(8, 51);
            this.lblSigninPass.Name = "lblSigninPass";
            this.lblSigninPass.Size = new System.Drawing.Size(72, 20);
            this.lblSigninPass.TabIndex = 2;
            this.lblSigninPass.Text = "Password:";
            // 
            // txtSigninPass
            // 
            this.txtSigninPass.Location = new System.Drawing.Point(84, 48);
            this.txtSigninPass.Name = "txtSigninPass";
            this.txtSigninPass.PasswordChar = '*';
            this.txtSigninPass.Size = new System.Drawing.Size(200, 20);
            this.txtSigninPass.TabIndex = 3;
            // 
            // cmdSchedule
            // 
            this.cmdSchedule.Location = new System.Drawing.Point(12, 188);
            this.cmdSchedule.Name = "cmdSchedule";
            this.cmdSchedule.Size = new System.Drawing.Size(90, 23);
            this.cmdSchedule.TabIndex = 8;
            this.cmdSchedule.Text = "Schedule";
            this.cmdSchedule.Click += new System.EventHandler(this.cmdSchedule_Click);
            // 
            // cmdHelper
            // 
            this.cmdHelper.Location = new System.Drawing.Point(108, 188);
            this.cmdHelper.Name = "cmdHelper";
            this.cmdHelper.Size = new System.Drawing.Size(180, 23);
            this.cmdHelper.TabIndex = 9;
            this.cmdHelper.Text = "Use as Helper/Service bot";
            this.cmdHelper.Click += new System.EventHandler(this.cmdHelper_Click);
            // 
            // lvwBots
            // 
            this.lvwBots.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colBot,
            this.colContact,
            this.colStart,
            this.colSignin,
            this.colRunning});
            this.lvwBots.FullRowSelect = true;
            this.lvwBots.Location = new System.Drawing.Point(12, 221);
            this.lvwBots.Name = "lvwBots";
            this.lvwBots.Size = new System.Drawing.Size(420, 140);
            this.lvwBots.TabIndex = 10;
            this.lvwBots.UseCompatibleStateImageBehavior = false;
            this.lvwBots.View = System.Windows.Forms.View.Details;
            // 
            // colBot
            // 
            this.colBot.Text = "Bot";
            this.colBot.Width = 80;
            // 
            // colContact
            // 
            this.colContact.Text = "Contact";
            this.colContact.Width = 100;
            // 
            // colStart
            // 
            this.colStart.Text = "Start";
            this.colStart.Width = 110;
            // 
            // colSignin
            // 
            this.colSignin.Text = "Signs in as";
            this.colSignin.Width = 70;
            // 
            // colRunning
            // 
            this.colRunning.Text = "Running";
            this.colRunning.Width = 55;
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(357, 371);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 11;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // dlgOpen
            // 
            this.dlgOpen.Filter = "Bot files (*.bot)|*.bot";
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 1000;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // frmBot
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(444, 404);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.lvwBots);
            this.Controls.Add(this.cmdHelper);
            this.Controls.Add(this.cmdSchedule);
            this.Controls.Add(this.grpSignin);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.lblStart);
            this.Controls.Add(this.cboContact);
            this.Controls.Add(this.lblContact);
            this.Controls.Add(this.cmdBrowse);
            this.Controls.Add(this.txtBotPath);
            this.Controls.Add(this.lblBotPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmBot";
            this.Text = "Schedule BOT";
            this.grpSignin.ResumeLayout(false);
            this.grpSignin.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void cmdBrowse_Click(object sender, System.EventArgs e)
        {
            if (dlgOpen.ShowDialog(this) == DialogResult.OK)
                txtBotPath.Text = dlgOpen.FileName;
        }

        /// <summary>
        /// Checks the fields and builds the bot from them, or returns null after saying what is
        /// missing.
        /// </summary>
        private BotTask NewBotTask()
        {
            // File.Exists returns false for an empty or invalid path, so this one check also
            // covers a blank field.
            if (!File.Exists(txtBotPath.Text.Trim()))
            {
                MessageBox.Show(this, "Please choose a bot file.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The combo box keeps its default editable style, so its Text is read rather than the
            // selected item, and an address that is not in the list is accepted.
            if (cboContact.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please choose the contact the bot chats with.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            DateTime start;
            // With a null format provider the current culture is used. The text must match
            // TimeFormat exactly, so a time without seconds or without a date is rejected.
            if (!DateTime.TryParseExact(txtStart.Text.Trim(), TimeFormat, null, System.Globalization.DateTimeStyles.None, out start))
            {
                MessageBox.Show(this, "Please enter the start time as " + TimeFormat + ".", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            string signinJid = txtSigninJid.Text.Trim();
            // A password is required only when a sign-in address is given. The password is not
            // trimmed, so any spaces in it are kept.
            if (signinJid != "" && txtSigninPass.Text == "")
            {
                MessageBox.Show(this, "Please enter the password the bot signs in with.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // An empty sign-in address turns both the address and the password into null, so a
            // password typed without an address is dropped.
            return new BotTask(txtBotPath.Text.Trim(), cboContact.Text.Trim(), start,
                               (signinJid == "") ? null : signinJid, (signinJid == "") ? null : txtSigninPass.Text, XmppCon);
        }

        private void cmdSchedule_Click(object sender, System.EventArgs e)
        {
            BotTask bot = NewBotTask();
            if (bot == null)
                return;
            // The bot is put in both shared lists before its thread starts, so the next
            // RefreshBots already shows it as running.
            frmMain.Bots.Add(bot);
            Thread t = new Thread(new ThreadStart(bot.Run));
            // The thread name is built from the bot's UserJid, the same value shown in the Contact
            // column.
            t.Name = "bot_" + bot.UserJid;
            lock (frmMain.RunningBots.SyncRoot)
            {
                frmMain.RunningBots.Add(bot);
            }
            t.Start();
            RefreshBots();
        }

        private void cmdHelper_Click(object sender, System.EventArgs e)
        {
            BotTask bot = NewBotTask();
            if (bot == null)
                return;
            // The helper bot is only stored, not started, and it replaces any earlier one. It is
            // not added to Bots, so it never appears in the list.
            frmMain.serviceBot = bot;
            MessageBox.Show(this, "The bot is now the Helper/Service bot.\nCheck BOT > Run as Helper/Service to answer each new sender with it.",
                App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void RefreshBots()
        {
            lock (frmMain.RunningBots.SyncRoot)
            {
                // The rows are rebuilt only when their count differs from Bots; for example,
                // scheduling a third bot changes 2 to 3 and all three rows are recreated. The
                // Running column is then set for every row by index, which relies on the rows
                // being in the same order as Bots.
                if (lvwBots.Items.Count != frmMain.Bots.Count)
                {
                    lvwBots.Items.Clear();
                    foreach (BotTask bot in frmMain.Bots)
                    {
                        ListViewItem item = new ListViewItem(Path.GetFileName(bot.BotPath));
                        item.SubItems.AddRange(new string[] { bot.UserJid, bot.dtRun.ToString(TimeFormat),
                            (bot.SigninJid == null) ? "" : bot.SigninJid, "" });
                        lvwBots.Items.Add(item);
                    }
                }
                for (int i = 0; i < lvwBots.Items.Count; i++)
                    lvwBots.Items[i].SubItems[4].Text = frmMain.RunningBots.Contains(frmMain.Bots[i]) ? "yes" : "no";
            }
        }

        private void tmrRefresh_Tick(object sender, System.EventArgs e)
        {
            // This is a Windows Forms timer, so the tick runs every 1000 ms on the UI thread and
            // can touch the list view directly.
            RefreshBots();
        }

        private void cmdClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
