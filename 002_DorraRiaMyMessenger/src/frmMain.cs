/*
 * Main window of an XMPP instant-messaging client built on agsXMPP. It signs in, mirrors the
 * server roster and presence in a group tree and the Groups and Contacts tables, opens chat
 * windows for incoming messages and can hand new senders to bot tasks. Connect makes a fresh
 * XmppClientConnection, wires every connection event to a handler here, shows the login dialog and
 * opens the connection. Each handler re-queues itself onto the UI thread with BeginInvoke before
 * touching controls. setForm and resetForm switch between the signed-in and signed-out layouts,
 * and resetForm also clears the roster, presence, chat-window and bot state that other forms reach
 * through the public static fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.agent;


namespace DorraRia.MyMessenger
{


    /// <summary>
    /// Main form of the client. Its public static fields hold the bot lists, the online contacts
    /// and the service bot. Connect, startChat and updateTreePresence are its public methods.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem3;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Bots started for individual senders in service mode. XmppCon_OnMessage scans it so that
        /// a sender whose bot is still running is left to that bot. setForm and resetForm replace
        /// it with a new empty list.
        /// </summary>
        public static System.Collections.ArrayList RunningBots = new System.Collections.ArrayList();
        /// <summary>
        /// Replaced with an empty list on each sign-in and sign-out; nothing in this form adds to
        /// it.
        /// </summary>
        public static System.Collections.ArrayList Bots = new System.Collections.ArrayList();
        /// <summary>
        /// Keyed by bare JID string and holding the full JID of that contact's latest available
        /// presence. An unavailable presence removes the key, and a missing key is what makes the
        /// next available presence show the PrsenceNotifier popup.
        /// </summary>
        public static System.Collections.Hashtable OnlineContacts = new System.Collections.Hashtable();
        /// <summary>
        /// Template bot for service mode, copied into a new BotTask for each new sender.
        /// mnuBotService_Click refuses to switch service mode on while this is null, and clears it
        /// when service mode is switched off.
        /// </summary>
        public static BotTask serviceBot = null;
        
        private System.Windows.Forms.ImageList ilsRoster;
        private System.Windows.Forms.ContextMenu ctxMnuRoster;
        private System.Windows.Forms.MenuItem ctxMnuRosterChat;
        private System.Windows.Forms.MenuItem ctxMnuRosterVcard;
        private System.Windows.Forms.MenuItem ctxMnuRosterDelete;
        private System.Windows.Forms.ImageList ilsToolbar;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabRoster;
        private System.Windows.Forms.ListView lvwRoster;
        private System.Windows.Forms.ComboBox cboStatus;
        private System.Windows.Forms.TabPage tabDebug;
        private System.Windows.Forms.RichTextBox rtfDebug;
        private System.Windows.Forms.TabPage Rosters;
        private System.Windows.Forms.TreeView RosterTree;
        /// <summary>
        /// Replaced by a new connection on every Connect call; all handlers and dialogs opened
        /// afterwards use the current instance.
        /// </summary>
        private agsXMPP.XmppClientConnection XmppCon;
        private System.Windows.Forms.MenuItem menuItem27;
        private System.Windows.Forms.MenuItem menuItem28;
        private System.Windows.Forms.MenuItem mnuAddContact;
        private System.Windows.Forms.MenuItem mnuRemoveContact;
        private System.Windows.Forms.MenuItem mnuLookVCard;
        private System.Windows.Forms.MenuItem mnuRegisterAcc;
        private System.Windows.Forms.MenuItem mnuEditProfile;
        private System.Windows.Forms.MenuItem mnuSignIn;
        private System.Windows.Forms.MenuItem mnuSignOut;
        private System.Windows.Forms.MenuItem mnuPresenceAway;
        private System.Windows.Forms.MenuItem mnuPresenceDND;
        private System.Windows.Forms.MenuItem mnuPresenceChat;
        private System.Windows.Forms.MenuItem mnuPresenceOnline;
        private System.Windows.Forms.MenuItem mnuPresenceXA;
        private System.Windows.Forms.MenuItem mnuAboutACC;
        private System.Windows.Forms.MenuItem mnuUserSearch;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ToolBarButton tbbAdd;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem mnuSignonline;
        private System.Windows.Forms.MenuItem mnuSignchat;
        private System.Windows.Forms.MenuItem mnuSigndnd;
        private System.Windows.Forms.MenuItem mnuSignaway;
        private System.Windows.Forms.MenuItem mnuSignxa;
        private System.Windows.Forms.MenuItem mnuSignInAs;
        private System.Windows.Forms.MenuItem mnuChangeSignIn;
        private System.Windows.Forms.MenuItem mnuJBrowser;
        private System.Windows.Forms.MenuItem mnuConnect;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.MenuItem mnuActions;
        private System.Windows.Forms.MenuItem mnuPresence;
        private System.Windows.Forms.MenuItem mnuContacts;
        private System.Windows.Forms.MenuItem mnuTools;
        private System.Windows.Forms.MenuItem mnuHelp;
        private System.Windows.Forms.MenuItem mnuHelpTopics;
        private System.Windows.Forms.MenuItem mnuRegService;
        private System.Windows.Forms.MenuItem mnuInstMess;
        private System.Windows.Forms.MenuItem mnuStartChat;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem mnuShowDbg;
        private System.Windows.Forms.Label lblWelcome;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdSignin;
        private System.Windows.Forms.Label lblSignin;
        private System.Windows.Forms.PictureBox startPic;
        private System.Windows.Forms.MenuItem mnuBot;
        private System.Windows.Forms.MenuItem mnuSchBot;
        /// <summary>
        /// Maps a group name to an ArrayList of member bare JIDs. populateTree fills it,
        /// RemoveFromTree and RemoveGroup prune it, and RenameGroup rekeys it. The same object is
        /// passed to the group and roster-manager dialogs.
        /// </summary>
        private System.Collections.Hashtable Groups = new Hashtable();
        /// <summary>
        /// Inverse of Groups: maps a bare JID to an ArrayList of the group names that contact is
        /// in. The two tables change together, because RenameGroup and RemoveGroup look up every
        /// member of a group here and edit that member's list.
        /// </summary>
        private System.Collections.Hashtable Contacts = new Hashtable();

        /// <summary>
        /// Single instance of the XML debug window. mnuShowDbg_Click reuses it while it exists and
        /// objDebugXml_Disposed sets it back to null.
        /// </summary>
        private frmDebugXml objDebugXml;
        private MenuItem menuItem2;
        private MenuItem mnuAddGroup;
        private MenuItem mnuRemoveGroup;
        private MenuItem ctxMnuGroupDelete;
        /// <summary>
        /// Agents reported by the server, keyed by JID text, and handed to the Jabber browser
        /// dialog.
        /// </summary>
        private Hashtable agents = new Hashtable();
        private MenuItem mnuBotService;
        private NotifyIcon pNotify;
        private ContextMenu ctxMnuNotify;
        private MenuItem cmnuShow;
        private MenuItem cmnuExit;
        private MenuItem mnuRosterManager;

        /// <summary>
        /// Builds the controls and fills the status combo with four ShowType names plus "online".
        /// setPresence maps "online" to ShowType.NONE.
        /// </summary>
        public frmMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Initialize the instant messaging states
            cboStatus.Items.AddRange(new string[] { ShowType.away.ToString(), ShowType.xa.ToString(), ShowType.chat.ToString(), ShowType.dnd.ToString(), "online" });
            // cboStatus is a drop-down list, so setting Text selects the matching item. The change
            // event sends nothing yet because XmppCon is still null.
            cboStatus.Text = "xa";
            mnuSignOut.Enabled = false;

            // tabRoster is never added to tabControl1, but its list view still holds one row per
            // contact and agent. FindRosterListViewItem and the presence handler rely on those
            // rows.
            tabRoster.Hide();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.mnuConnect = new System.Windows.Forms.MenuItem();
            this.mnuSignIn = new System.Windows.Forms.MenuItem();
            this.mnuSignInAs = new System.Windows.Forms.MenuItem();
            this.mnuSignonline = new System.Windows.Forms.MenuItem();
            this.mnuSignchat = new System.Windows.Forms.MenuItem();
            this.mnuSigndnd = new System.Windows.Forms.MenuItem();
            this.mnuSignaway = new System.Windows.Forms.MenuItem();
            this.mnuSignxa = new System.Windows.Forms.MenuItem();
            this.mnuRegisterAcc = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuSignOut = new System.Windows.Forms.MenuItem();
            this.mnuChangeSignIn = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.mnuActions = new System.Windows.Forms.MenuItem();
            this.mnuPresence = new System.Windows.Forms.MenuItem();
            this.mnuPresenceAway = new System.Windows.Forms.MenuItem();
            this.mnuPresenceDND = new System.Windows.Forms.MenuItem();
            this.mnuPresenceXA = new System.Windows.Forms.MenuItem();
            this.mnuPresenceChat = new System.Windows.Forms.MenuItem();
            this.mnuPresenceOnline = new System.Windows.Forms.MenuItem();
            this.menuItem27 = new System.Windows.Forms.MenuItem();
            this.mnuEditProfile = new System.Windows.Forms.MenuItem();
            this.mnuLookVCard = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.mnuInstMess = new System.Windows.Forms.MenuItem();
            this.mnuStartChat = new System.Windows.Forms.MenuItem();
            this.mnuContacts = new System.Windows.Forms.MenuItem();
            this.mnuAddContact = new System.Windows.Forms.MenuItem();
            this.mnuRemoveContact = new System.Windows.Forms.MenuItem();
            this.mnuUserSearch = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnuAddGroup = new System.Windows.Forms.MenuItem();
            this.mnuRemoveGroup = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuRosterManager = new System.Windows.Forms.MenuItem();
            this.mnuTools = new System.Windows.Forms.MenuItem();
            this.mnuJBrowser = new System.Windows.Forms.MenuItem();
            this.mnuRegService = new System.Windows.Forms.MenuItem();
            this.mnuShowDbg = new System.Windows.Forms.MenuItem();
            this.mnuBot = new System.Windows.Forms.MenuItem();
            this.mnuSchBot = new System.Windows.Forms.MenuItem();
            this.mnuBotService = new System.Windows.Forms.MenuItem();
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuHelpTopics = new System.Windows.Forms.MenuItem();
            this.mnuAboutACC = new System.Windows.Forms.MenuItem();
            this.ctxMnuRoster = new System.Windows.Forms.ContextMenu();
            this.ctxMnuRosterChat = new System.Windows.Forms.MenuItem();
            this.ctxMnuRosterVcard = new System.Windows.Forms.MenuItem();
            this.ctxMnuRosterDelete = new System.Windows.Forms.MenuItem();
            this.ctxMnuGroupDelete = new System.Windows.Forms.MenuItem();
            this.ilsRoster = new System.Windows.Forms.ImageList(this.components);
            this.ilsToolbar = new System.Windows.Forms.ImageList(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.Rosters = new System.Windows.Forms.TabPage();
            this.RosterTree = new System.Windows.Forms.TreeView();
            this.tabDebug = new System.Windows.Forms.TabPage();
            this.rtfDebug = new System.Windows.Forms.RichTextBox();
            this.tabRoster = new System.Windows.Forms.TabPage();
            this.lvwRoster = new System.Windows.Forms.ListView();
            this.cboStatus = new System.Windows.Forms.ComboBox();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.tbbAdd = new System.Windows.Forms.ToolBarButton();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdSignin = new System.Windows.Forms.Button();
            this.lblSignin = new System.Windows.Forms.Label();
            this.startPic = new System.Windows.Forms.PictureBox();
            this.pNotify = new System.Windows.Forms.NotifyIcon(this.components);
            this.ctxMnuNotify = new System.Windows.Forms.ContextMenu();
            this.cmnuShow = new System.Windows.Forms.MenuItem();
            this.cmnuExit = new System.Windows.Forms.MenuItem();
            this.tabControl1.SuspendLayout();
            this.Rosters.SuspendLayout();
            this.tabDebug.SuspendLayout();
            this.tabRoster.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.startPic)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuConnect,
            this.mnuActions,
            this.mnuContacts,
            this.mnuTools,
            this.mnuBot,
            this.mnuHelp});
            // 
            // mnuConnect
            // 
            this.mnuConnect.Index = 0;
            this.mnuConnect.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSignIn,
            this.mnuSignInAs,
            this.mnuRegisterAcc,
            this.menuItem1,
            this.mnuSignOut,
            this.mnuChangeSignIn,
            this.menuItem3,
            this.mnuExit});
            this.mnuConnect.Text = "Connect";
            // 
            // mnuSignIn
            // 
            this.mnuSignIn.Index = 0;
            this.mnuSignIn.Text = "Sign In";
            this.mnuSignIn.Click += new System.EventHandler(this.mnuFileConnect_Click);
            // 
            // mnuSignInAs
            // 
            this.mnuSignInAs.Index = 1;
            this.mnuSignInAs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSignonline,
            this.mnuSignchat,
            this.mnuSigndnd,
            this.mnuSignaway,
            this.mnuSignxa});
            this.mnuSignInAs.Text = "Sign in As";
            // 
            // mnuSignonline
            // 
            this.mnuSignonline.Index = 0;
            this.mnuSignonline.Text = "online";
            this.mnuSignonline.Click += new System.EventHandler(this.mnuSignonline_Click);
            // 
            // mnuSignchat
            // 
            this.mnuSignchat.Index = 1;
            this.mnuSignchat.Text = "chat";
            this.mnuSignchat.Click += new System.EventHandler(this.mnuSignchat_Click);
            // 
            // mnuSigndnd
            // 
            this.mnuSigndnd.Index = 2;
            this.mnuSigndnd.Text = "dnd";
            this.mnuSigndnd.Click += new System.EventHandler(this.mnuSigndnd_Click);
            // 
            // mnuSignaway
            // 
            this.mnuSignaway.Index = 3;
            this.mnuSignaway.Text = "away";
            this.mnuSignaway.Click += new System.EventHandler(this.mnuSignaway_Click);
            // 
            // mnuSignxa
            // 
            this.mnuSignxa.Index = 4;
            this.mnuSignxa.Text = "xa";
            this.mnuSignxa.Click += new System.EventHandler(this.mnuSignxa_Click);
            // 
            // mnuRegisterAcc
            // 
            this.mnuRegisterAcc.Index = 2;
            this.mnuRegisterAcc.Text = "Register Account";
            this.mnuRegisterAcc.Click += new System.EventHandler(this.mnuFileRegister_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // mnuSignOut
            // 
            this.mnuSignOut.Index = 4;
            this.mnuSignOut.Text = "Sign Out";
            this.mnuSignOut.Click += new System.EventHandler(this.mnuFileDisconnect_Click);
            // 
            // mnuChangeSignIn
            // 
            this.mnuChangeSignIn.Index = 5;
            this.mnuChangeSignIn.Text = "Change Sign In Account";
            this.mnuChangeSignIn.Click += new System.EventHandler(this.mnuAutoSign_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 6;
            this.menuItem3.Text = "-";
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 7;
            this.mnuExit.Text = "&Exit";
            this.mnuExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuActions
            // 
            this.mnuActions.Index = 1;
            this.mnuActions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuPresence,
            this.menuItem27,
            this.mnuEditProfile,
            this.mnuLookVCard,
            this.menuItem28,
            this.mnuInstMess,
            this.mnuStartChat});
            this.mnuActions.Text = "Actions";
            // 
            // mnuPresence
            // 
            this.mnuPresence.Index = 0;
            this.mnuPresence.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuPresenceAway,
            this.mnuPresenceDND,
            this.mnuPresenceXA,
            this.mnuPresenceChat,
            this.mnuPresenceOnline});
            this.mnuPresence.Text = "Presence";
            // 
            // mnuPresenceAway
            // 
            this.mnuPresenceAway.Index = 0;
            this.mnuPresenceAway.RadioCheck = true;
            this.mnuPresenceAway.Text = "away";
            this.mnuPresenceAway.Click += new System.EventHandler(this.mnuPresenceAway_Click);
            // 
            // mnuPresenceDND
            // 
            this.mnuPresenceDND.Index = 1;
            this.mnuPresenceDND.MergeOrder = 1;
            this.mnuPresenceDND.RadioCheck = true;
            this.mnuPresenceDND.Text = "dnd";
            this.mnuPresenceDND.Click += new System.EventHandler(this.mnuPresenceDND_Click);
            // 
            // mnuPresenceXA
            // 
            this.mnuPresenceXA.Checked = true;
            this.mnuPresenceXA.Index = 2;
            this.mnuPresenceXA.MergeOrder = 2;
            this.mnuPresenceXA.RadioCheck = true;
            this.mnuPresenceXA.Text = "xa";
            this.mnuPresenceXA.Click += new System.EventHandler(this.mnuPresenceXA_Click);
            // 
            // mnuPresenceChat
            // 
            this.mnuPresenceChat.Index = 3;
            this.mnuPresenceChat.MergeOrder = 3;
            this.mnuPresenceChat.RadioCheck = true;
            this.mnuPresenceChat.Text = "chat";
            this.mnuPresenceChat.Click += new System.EventHandler(this.mnuPresenceChat_Click);
            // 
            // mnuPresenceOnline
            // 
            this.mnuPresenceOnline.Index = 4;
            this.mnuPresenceOnline.MergeOrder = 4;
            this.mnuPresenceOnline.RadioCheck = true;
            this.mnuPresenceOnline.Text = "online";
            this.mnuPresenceOnline.Click += new System.EventHandler(this.mnuPresenceOnline_Click);
            // 
            // menuItem27
            // 
            this.menuItem27.Index = 1;
            this.menuItem27.Text = "-";
            // 
            // mnuEditProfile
            // 
            this.mnuEditProfile.Index = 2;
            this.mnuEditProfile.Text = "Edit my  VCard";
            this.mnuEditProfile.Click += new System.EventHandler(this.mnuEditProfile_Click);
            // 
            // mnuLookVCard
            // 
            this.mnuLookVCard.Index = 3;
            this.mnuLookVCard.Text = "Look Up a VCard ";
            this.mnuLookVCard.Click += new System.EventHandler(this.ctxMnuRosterVcard_Click);
            // 
            // menuItem28
            // 
            this.menuItem28.Index = 4;
            this.menuItem28.Text = "-";
            // 
            // mnuInstMess
            // 
            this.mnuInstMess.Index = 5;
            this.mnuInstMess.Text = "Send Instant Message";
            this.mnuInstMess.Click += new System.EventHandler(this.mnuInstMess_Click);
            // 
            // mnuStartChat
            // 
            this.mnuStartChat.Index = 6;
            this.mnuStartChat.Text = "Start Chat";
            this.mnuStartChat.Click += new System.EventHandler(this.ctxMnuRosterChat_Click);
            // 
            // mnuContacts
            // 
            this.mnuContacts.Index = 2;
            this.mnuContacts.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAddContact,
            this.mnuRemoveContact,
            this.mnuUserSearch,
            this.menuItem4,
            this.mnuAddGroup,
            this.mnuRemoveGroup,
            this.menuItem2,
            this.mnuRosterManager});
            this.mnuContacts.Text = "Contacts";
            // 
            // mnuAddContact
            // 
            this.mnuAddContact.Index = 0;
            this.mnuAddContact.Text = "Add a Contact";
            this.mnuAddContact.Click += new System.EventHandler(this.mnuAddContact_Click);
            // 
            // mnuRemoveContact
            // 
            this.mnuRemoveContact.Index = 1;
            this.mnuRemoveContact.Text = "Remove Contact";
            this.mnuRemoveContact.Click += new System.EventHandler(this.ctxMnuRosterDelete_Click);
            // 
            // mnuUserSearch
            // 
            this.mnuUserSearch.Index = 2;
            this.mnuUserSearch.Text = "Search Contacts";
            this.mnuUserSearch.Click += new System.EventHandler(this.mnuUserSearch_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            // 
            // mnuAddGroup
            // 
            this.mnuAddGroup.Index = 4;
            this.mnuAddGroup.Text = "Add a Group";
            this.mnuAddGroup.Click += new System.EventHandler(this.mnuAddGroup_Click);
            // 
            // mnuRemoveGroup
            // 
            this.mnuRemoveGroup.Index = 5;
            this.mnuRemoveGroup.Text = "Remove Group";
            this.mnuRemoveGroup.Click += new System.EventHandler(this.mnuRemoveGroup_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 6;
            this.menuItem2.Text = "-";
            // 
            // mnuRosterManager
            // 
            this.mnuRosterManager.Index = 7;
            this.mnuRosterManager.Text = "Contacts Manager";
            this.mnuRosterManager.Click += new System.EventHandler(this.mnuRosterManager_Click);
            // 
            // mnuTools
            // 
            this.mnuTools.Index = 3;
            this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuJBrowser,
            this.mnuRegService,
            this.mnuShowDbg});
            this.mnuTools.Text = "Tools";
            // 
            // mnuJBrowser
            // 
            this.mnuJBrowser.Index = 0;
            this.mnuJBrowser.Text = "Jabber Browser";
            this.mnuJBrowser.Click += new System.EventHandler(this.mnuJBrowser_Click);
            // 
            // mnuRegService
            // 
            this.mnuRegService.Index = 1;
            this.mnuRegService.Text = "Register with a Service";
            this.mnuRegService.Click += new System.EventHandler(this.mnuRegService_Click);
            // 
            // mnuShowDbg
            // 
            this.mnuShowDbg.Index = 2;
            this.mnuShowDbg.Text = "Show Debug XML";
            this.mnuShowDbg.Click += new System.EventHandler(this.mnuShowDbg_Click);
            // 
            // mnuBot
            // 
            this.mnuBot.Index = 4;
            this.mnuBot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSchBot,
            this.mnuBotService});
            this.mnuBot.Text = "BOT";
            this.mnuBot.Click += new System.EventHandler(this.mnuBot_Click);
            // 
            // mnuSchBot
            // 
            this.mnuSchBot.Index = 0;
            this.mnuSchBot.Text = "Schedule BOT";
            this.mnuSchBot.Click += new System.EventHandler(this.mnuSchBot_Click);
            // 
            // mnuBotService
            // 
            this.mnuBotService.Index = 1;
            this.mnuBotService.Text = "Run as Helper/Service";
            this.mnuBotService.Click += new System.EventHandler(this.mnuBotService_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Index = 5;
            this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelpTopics,
            this.mnuAboutACC});
            this.mnuHelp.Text = "Help";
            // 
            // mnuHelpTopics
            // 
            this.mnuHelpTopics.Index = 0;
            this.mnuHelpTopics.Text = "Help Topics";
            this.mnuHelpTopics.Visible = false;
            this.mnuHelpTopics.Click += new System.EventHandler(this.mnuHelpTopics_Click);
            // 
            // mnuAboutACC
            // 
            this.mnuAboutACC.Index = 1;
            this.mnuAboutACC.Text = "About";
            this.mnuAboutACC.Click += new System.EventHandler(this.mnuAboutACC_Click);
            // 
            // ctxMnuRoster
            // 
            this.ctxMnuRoster.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ctxMnuRosterChat,
            this.ctxMnuRosterVcard,
            this.ctxMnuRosterDelete,
            this.ctxMnuGroupDelete});
            this.ctxMnuRoster.Popup += new System.EventHandler(this.ctxMnuRoster_Popup);
            // 
            // ctxMnuRosterChat
            // 
            this.ctxMnuRosterChat.Index = 0;
            this.ctxMnuRosterChat.Text = "Chat";
            this.ctxMnuRosterChat.Click += new System.EventHandler(this.ctxMnuRosterChat_Click);
            // 
            // ctxMnuRosterVcard
            // 
            this.ctxMnuRosterVcard.Index = 1;
            this.ctxMnuRosterVcard.Text = "Vcard";
            this.ctxMnuRosterVcard.Click += new System.EventHandler(this.ctxMnuRosterVcard_Click);
            // 
            // ctxMnuRosterDelete
            // 
            this.ctxMnuRosterDelete.Index = 2;
            this.ctxMnuRosterDelete.Text = "Remove Contact";
            this.ctxMnuRosterDelete.Click += new System.EventHandler(this.ctxMnuRosterDelete_Click);
            // 
            // ctxMnuGroupDelete
            // 
            this.ctxMnuGroupDelete.Index = 3;
            this.ctxMnuGroupDelete.Text = "Remove Group";
            this.ctxMnuGroupDelete.Click += new System.EventHandler(this.ctxMnuGroupDelete_Click);
            // 
            // ilsRoster
            // 
            this.ilsRoster.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsRoster.ImageStream")));
            this.ilsRoster.TransparentColor = System.Drawing.Color.Transparent;
            this.ilsRoster.Images.SetKeyName(0, "");
            this.ilsRoster.Images.SetKeyName(1, "");
            this.ilsRoster.Images.SetKeyName(2, "");
            this.ilsRoster.Images.SetKeyName(3, "");
            this.ilsRoster.Images.SetKeyName(4, "");
            this.ilsRoster.Images.SetKeyName(5, "");
            this.ilsRoster.Images.SetKeyName(6, "");
            this.ilsRoster.Images.SetKeyName(7, "");
            this.ilsRoster.Images.SetKeyName(8, "");
            this.ilsRoster.Images.SetKeyName(9, "");
            // 
            // ilsToolbar
            // 
            this.ilsToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsToolbar.ImageStream")));
            this.ilsToolbar.TransparentColor = System.Drawing.Color.Transparent;
            this.ilsToolbar.Images.SetKeyName(0, "");
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tabControl1.Controls.Add(this.Rosters);
            this.tabControl1.Controls.Add(this.tabDebug);
            this.tabControl1.HotTrack = true;
            this.tabControl1.Location = new System.Drawing.Point(12, 105);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(282, 385);
            this.tabControl1.TabIndex = 4;
            // 
            // Rosters
            // 
            this.Rosters.Controls.Add(this.RosterTree);
            this.Rosters.Location = new System.Drawing.Point(4, 22);
            this.Rosters.Name = "Rosters";
            this.Rosters.Size = new System.Drawing.Size(274, 359);
            this.Rosters.TabIndex = 2;
            this.Rosters.Text = "Rosters";
            this.Rosters.ToolTipText = "Roster List";
            this.Rosters.UseVisualStyleBackColor = true;
            // 
            // RosterTree
            // 
            this.RosterTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RosterTree.ContextMenu = this.ctxMnuRoster;
            this.RosterTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RosterTree.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RosterTree.ForeColor = System.Drawing.SystemColors.WindowText;
            this.RosterTree.ImageIndex = 0;
            this.RosterTree.ImageList = this.ilsRoster;
            this.RosterTree.LabelEdit = true;
            this.RosterTree.Location = new System.Drawing.Point(0, 0);
            this.RosterTree.Name = "RosterTree";
            this.RosterTree.SelectedImageIndex = 0;
            this.RosterTree.ShowLines = false;
            this.RosterTree.Size = new System.Drawing.Size(274, 359);
            this.RosterTree.Sorted = true;
            this.RosterTree.TabIndex = 0;
            this.RosterTree.DoubleClick += new System.EventHandler(this.ctxMnuRosterChat_Click);
            this.RosterTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.RosterTree_AfterLabelEdit);
            this.RosterTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.RosterTree_AfterSelect);
            this.RosterTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.RosterTree_BeforeLabelEdit);
            this.RosterTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.RosterTree_BeforeSelect);
            // 
            // tabDebug
            // 
            this.tabDebug.Controls.Add(this.rtfDebug);
            this.tabDebug.Location = new System.Drawing.Point(4, 22);
            this.tabDebug.Name = "tabDebug";
            this.tabDebug.Size = new System.Drawing.Size(274, 359);
            this.tabDebug.TabIndex = 1;
            this.tabDebug.Text = "Debug";
            this.tabDebug.ToolTipText = "Debug";
            this.tabDebug.UseVisualStyleBackColor = true;
            this.tabDebug.Visible = false;
            // 
            // rtfDebug
            // 
            this.rtfDebug.BackColor = System.Drawing.Color.White;
            this.rtfDebug.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtfDebug.DetectUrls = false;
            this.rtfDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtfDebug.Location = new System.Drawing.Point(0, 0);
            this.rtfDebug.Name = "rtfDebug";
            this.rtfDebug.ReadOnly = true;
            this.rtfDebug.Size = new System.Drawing.Size(274, 359);
            this.rtfDebug.TabIndex = 0;
            this.rtfDebug.Text = "";
            // 
            // tabRoster
            // 
            this.tabRoster.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.tabRoster.Controls.Add(this.lvwRoster);
            this.tabRoster.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.tabRoster.Location = new System.Drawing.Point(4, 22);
            this.tabRoster.Name = "tabRoster";
            this.tabRoster.Size = new System.Drawing.Size(274, 359);
            this.tabRoster.TabIndex = 0;
            this.tabRoster.Text = "Roster";
            this.tabRoster.ToolTipText = "Roster";
            // 
            // lvwRoster
            // 
            this.lvwRoster.BackColor = System.Drawing.SystemColors.HighlightText;
            this.lvwRoster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwRoster.Location = new System.Drawing.Point(0, 0);
            this.lvwRoster.Name = "lvwRoster";
            this.lvwRoster.Size = new System.Drawing.Size(274, 359);
            this.lvwRoster.SmallImageList = this.ilsRoster;
            this.lvwRoster.TabIndex = 1;
            this.lvwRoster.UseCompatibleStateImageBehavior = false;
            this.lvwRoster.View = System.Windows.Forms.View.Details;
            // 
            // cboStatus
            // 
            this.cboStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboStatus.BackColor = System.Drawing.Color.White;
            this.cboStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStatus.Location = new System.Drawing.Point(96, 28);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Size = new System.Drawing.Size(200, 21);
            this.cboStatus.TabIndex = 0;
            this.cboStatus.SelectedValueChanged += new System.EventHandler(this.cboStatus_SelectedValueChanged);
            // 
            // toolBar
            // 
            this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbbAdd});
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.ilsToolbar;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(304, 28);
            this.toolBar.TabIndex = 5;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick_1);
            // 
            // tbbAdd
            // 
            this.tbbAdd.ImageIndex = 0;
            this.tbbAdd.Name = "tbbAdd";
            // 
            // lblWelcome
            // 
            this.lblWelcome.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcome.Location = new System.Drawing.Point(48, 64);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(248, 23);
            this.lblWelcome.TabIndex = 6;
            this.lblWelcome.Text = "Welcome";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Your Status : ";
            // 
            // cmdSignin
            // 
            this.cmdSignin.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmdSignin.BackgroundImage")));
            this.cmdSignin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cmdSignin.Location = new System.Drawing.Point(192, 236);
            this.cmdSignin.Name = "cmdSignin";
            this.cmdSignin.Size = new System.Drawing.Size(85, 32);
            this.cmdSignin.TabIndex = 2;
            this.cmdSignin.Click += new System.EventHandler(this.cmdSignin_Click);
            // 
            // lblSignin
            // 
            this.lblSignin.BackColor = System.Drawing.Color.Transparent;
            this.lblSignin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSignin.ForeColor = System.Drawing.Color.Black;
            this.lblSignin.Location = new System.Drawing.Point(56, 244);
            this.lblSignin.Name = "lblSignin";
            this.lblSignin.Size = new System.Drawing.Size(221, 52);
            this.lblSignin.TabIndex = 8;
            this.lblSignin.Text = "Click to Sign In";
            // 
            // startPic
            // 
            this.startPic.BackColor = System.Drawing.Color.Transparent;
            this.startPic.Image = ((System.Drawing.Image)(resources.GetObject("startPic.Image")));
            this.startPic.Location = new System.Drawing.Point(59, 312);
            this.startPic.Name = "startPic";
            this.startPic.Size = new System.Drawing.Size(160, 20);
            this.startPic.TabIndex = 9;
            this.startPic.TabStop = false;
            // 
            // pNotify
            // 
            this.pNotify.ContextMenu = this.ctxMnuNotify;
            this.pNotify.Icon = ((System.Drawing.Icon)(resources.GetObject("pNotify.Icon")));
            this.pNotify.Text = "Automated Chat Client";
            this.pNotify.Visible = true;
            this.pNotify.DoubleClick += new System.EventHandler(this.cmnuShow_Click);
            // 
            // ctxMnuNotify
            // 
            this.ctxMnuNotify.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmnuShow,
            this.cmnuExit});
            // 
            // cmnuShow
            // 
            this.cmnuShow.Index = 0;
            this.cmnuShow.Text = "Show";
            this.cmnuShow.Click += new System.EventHandler(this.cmnuShow_Click);
            // 
            // cmnuExit
            // 
            this.cmnuExit.Index = 1;
            this.cmnuExit.Text = "Exit";
            this.cmnuExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(304, 538);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblWelcome);
            this.Controls.Add(this.cboStatus);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.startPic);
            this.Controls.Add(this.cmdSignin);
            this.Controls.Add(this.lblSignin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.Text = "Automated Chat Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabControl1.ResumeLayout(false);
            this.Rosters.ResumeLayout(false);
            this.tabDebug.ResumeLayout(false);
            this.tabRoster.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.startPic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region XmppConnection handling

        #region xmpp event handling
        /// <summary>
        /// Matches the connection's XmlHandler signature so the handler can queue a call to itself
        /// on the UI thread.
        /// </summary>
        private delegate void OnReadXmlDelegate(object sender, string xml);
        /// <summary>
        /// Appends each received XML stanza to the debug tab's rich text box, with the prefix RECV
        /// in red and the stanza in black.
        /// </summary>
        private void XmppCon_OnReadXml(object sender, string xml)
        {
            // Connection events are raised off the UI thread. BeginInvoke queues the same call for
            // the UI thread and returns at once, so the network side never waits on the form.
            if (this.InvokeRequired)
            {
                BeginInvoke(new OnReadXmlDelegate(XmppCon_OnReadXml), new object[] { sender, xml });
                return;
            }

            // Moving the caret to the end with zero length makes each SelectionColor apply only to
            // the text appended after it.
            rtfDebug.SelectionStart = rtfDebug.Text.Length;
            rtfDebug.SelectionLength = 0;
            rtfDebug.SelectionColor = Color.Red;
            rtfDebug.AppendText("RECV: ");
            rtfDebug.SelectionColor = Color.Black;
            rtfDebug.AppendText(xml);
            rtfDebug.AppendText("\r\n");
        }

        private delegate void OnWriteXmlDelegate(object sender, string xml);
        /// <summary>
        /// Same as XmppCon_OnReadXml for outgoing XML, with the prefix SEND in blue.
        /// </summary>
        private void XmppCon_OnWriteXml(object sender, string xml)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new OnWriteXmlDelegate(XmppCon_OnWriteXml), new object[] { sender, xml });
                return;
            }

            rtfDebug.SelectionStart = rtfDebug.Text.Length;
            rtfDebug.SelectionLength = 0;
            rtfDebug.SelectionColor = Color.Blue;
            rtfDebug.AppendText("SEND: ");
            rtfDebug.SelectionColor = Color.Black;
            rtfDebug.AppendText(xml);
            rtfDebug.AppendText("\r\n");
        }

        private void XmppCon_OnRosterStart(object sender)
        {
            // The connection raises this on its own thread; the form handles it on the UI thread.
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnRosterStart), new object[] { sender });
                return;
            }
            // BeginUpdate suspends repainting while roster items stream in. XmppCon_OnRosterEnd
            // calls the matching EndUpdate, and both are queued in order on the UI thread, so the
            // pair stays balanced.
            lvwRoster.BeginUpdate();
            RosterTree.BeginUpdate();
        }
        private void XmppCon_OnRosterEnd(object sender)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnRosterEnd), new object[] { sender });
                return;
            }
            lvwRoster.EndUpdate();
            RosterTree.EndUpdate();
            // Once the roster has loaded, the welcome label shows the signed-in JID.
            lblWelcome.Text = "Welcome " + XmppCon.MyJID;
        }
        /// <summary>
        /// Handles every roster item, from the initial roster and from later pushes. It first
        /// removes the contact from groups it no longer names. Then it either deletes the contact's
        /// list-view row (subscription remove) or creates or renames the row and files the contact
        /// under each named group.
        /// </summary>
        private void XmppCon_OnRosterItem(object sender, agsXMPP.protocol.iq.roster.RosterItem item)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new XmppClientConnection.RosterHandler(XmppCon_OnRosterItem), new object[] { sender, item });
                return;
            }
            // The tree drops the contact from each group that the push no longer names.
            RemoveFromTree(item);
            if (item.Subscription == agsXMPP.protocol.iq.roster.SubscriptionType.remove)
            {
                // RemoveFromTree has already swept the contact out of every group for a remove
                // item, so only the list-view row is left to delete.
                ListViewItem removItem = FindRosterListViewItem(item.Jid);
                if (null != removItem)
                    removItem.Remove();
            }
            else
            {
                ListViewItem i = FindRosterListViewItem(item.Jid);
                if (i == null)
                {
                    // The Tag holds the bare JID string that FindRosterListViewItem compares
                    // case-insensitively. The text falls back to the full JID when the item
                    // carries no name.
                    i = new ListViewItem((item.Name != null) ? item.Name : item.Jid.ToString(), 0);
                    i.Tag = item.Jid.Bare.ToString();
                    // Two blank sub-items back the status and resource columns, which
                    // XmppCon_OnPresence writes by index 1 and 2.
                    i.SubItems.AddRange(new string[] { "", "" });
                    lvwRoster.Items.Add(i);
                }
                else
                {
                    i.Text = (item.Name != null) ? item.Name : item.Jid.ToString();
                }
                // PopulateRosters files the contact under each group again. populateTree skips
                // pairings that already exist, so repeated pushes for the same item add no
                // duplicate nodes or list entries.
                PopulateRosters(item);
            }

        }


        /// <summary>
        /// Files one roster item under each of its group elements. "Others" is used when the item
        /// has no groups or a group name is empty. For example, groups [Work, ""] put the contact
        /// under Work and Others.
        /// </summary>
        private void PopulateRosters(RosterItem ri)
        {
            // An exception is written to trace and the console and then swallowed, so one bad item
            // does not stop the remaining roster items from being shown.
            try
            {
                agsXMPP.Xml.Dom.ElementList groupNames = ri.GetGroups();
                if (groupNames.Count <= 0)
                {
                    populateTree(ri, "Others");
                }
                foreach (agsXMPP.Xml.Dom.Element element in groupNames)
                {
                    string name = element.Value;
                    if (name == "")
                    {
                        populateTree(ri, "Others");
                    }
                    else
                    {
                        populateTree(ri, name);
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                System.Console.WriteLine("Exception: " + e.Message);
            }
        }
        // delegate for updating the UI components after a roster item is received from the server
        private delegate void OnRosterItemDelegate(RosterItem ri, string groupName);
        /// <summary>
        /// Records one contact in one group in both hashtables and in the tree. Group nodes are
        /// matched by exact text. If none matches, a new top-level node with image 6 is created,
        /// holding the contact as its first child with image 0.
        /// </summary>
        private void populateTree(RosterItem ri, string groupName)
        {
            // When reached through XmppCon_OnRosterItem this already runs on the UI thread. The
            // check keeps the method callable from any thread.
            if (this.InvokeRequired)
            {
                BeginInvoke(new OnRosterItemDelegate(populateTree), new object[] { ri, groupName });
                return;
            }

            // A new group gets a list seeded with this member. An existing group gets the member
            // only if it is not already listed, so each pairing appears once.
            System.Collections.ArrayList groupMembers = (System.Collections.ArrayList)Groups[groupName];
            if (groupMembers == null)
            {
                groupMembers = new System.Collections.ArrayList();
                Groups.Add(groupName, groupMembers);
                groupMembers.Add(ri.Jid.Bare);
            }
            else if (!groupMembers.Contains(ri.Jid.Bare))
            {
                groupMembers.Add(ri.Jid.Bare);
            }

            // Contacts is updated the same way from the contact's side, keeping it the exact
            // inverse of Groups.
            System.Collections.ArrayList groupsUserBelongsTo = (System.Collections.ArrayList)Contacts[ri.Jid.Bare];
            if (groupsUserBelongsTo == null)
            {
                groupsUserBelongsTo = new System.Collections.ArrayList();
                Contacts.Add(ri.Jid.Bare, groupsUserBelongsTo);
                groupsUserBelongsTo.Add(groupName);
            }
            else if (!groupsUserBelongsTo.Contains(groupName))
            {
                groupsUserBelongsTo.Add(groupName);
            }

            bool gotIt = false;
            // The loop does not stop at a match, and gotIt only records that a group node exists.
            // Tree children carry the full JID text, while the hashtables key on the bare JID.
            for (int i = 0; i < RosterTree.Nodes.Count; i++)
            {
                if (RosterTree.Nodes[i].Text == groupName)
                {
                    // TreeContains compares node text exactly, so a second push for the same
                    // contact and group adds no node.
                    if (!TreeContains(RosterTree.Nodes[i], ri.Jid.ToString()))
                    {
                        RosterTree.Nodes[i].Nodes.Add(
                            new TreeNode(ri.Jid.ToString(), 0, 0));
                    }
                    gotIt = true;
                }
            }
            if (!gotIt)
            {
                RosterTree.Nodes.Add(
                    new TreeNode(groupName, 6, 6, new TreeNode[] { 
                        new TreeNode(ri.Jid.ToString(), 0, 0) 
                    })
                );
            }
        }
        /// <summary>
        /// Takes the contact out of each tree group, and out of Groups and Contacts, that the roster
        /// item no longer names (every group for a removal). A group left empty goes too.
        /// </summary>
        private void RemoveFromTree(RosterItem ri)
        {
            // keep lists the groups the item still names, normalised the same way as in
            // PopulateRosters so both agree on "Others". For a remove item, keep stays empty and
            // every group is swept.
            ArrayList keep = new ArrayList();
            if (ri.Subscription != SubscriptionType.remove)
            {
                foreach (agsXMPP.Xml.Dom.Element element in ri.GetGroups())
                    keep.Add(element.Value == "" ? "Others" : element.Value);
                if (keep.Count == 0)
                    keep.Add("Others");
            }
            // Counts down because a group node may be removed inside the loop; going backwards
            // keeps the indices still to be visited valid.
            for (int i = RosterTree.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode group = RosterTree.Nodes[i];
                if (keep.Contains(group.Text))
                    continue;
                // Children are also walked backwards, so RemoveAt does not shift nodes that have
                // not been checked yet.
                for (int j = group.Nodes.Count - 1; j >= 0; j--)
                {
                    if (group.Nodes[j].Text == ri.Jid.ToString())
                        group.Nodes.RemoveAt(j);
                }
                // The tables lose the pairing for every tree group not in keep, whether or not the
                // contact had a node there. ArrayList.Remove on an absent value does nothing.
                if (Groups[group.Text] != null)
                    ((ArrayList)Groups[group.Text]).Remove(ri.Jid.Bare);
                if (Contacts[ri.Jid.Bare] != null)
                    ((ArrayList)Contacts[ri.Jid.Bare]).Remove(group.Text);
                // Example: a contact alone in Friends is moved to Work. Friends is not in keep, so
                // its only child is removed, and then the empty node and its Groups key are
                // dropped.
                if (group.Nodes.Count == 0)
                {
                    RosterTree.Nodes.RemoveAt(i);
                    Groups.Remove(group.Text);
                }
            }
            // Only a remove item drops the contact's Contacts key. Otherwise the key stays,
            // possibly with an empty list, until populateTree adds the kept groups back.
            if (keep.Count == 0)
                Contacts.Remove(ri.Jid.Bare);
        }
        /// <summary>
        /// Looks only at the direct children of a group node and compares their text exactly.
        /// </summary>
        private bool TreeContains(TreeNode node, string contact)
        {
            foreach (TreeNode groupmember in node.Nodes)
            {
                if (groupmember.Text == contact)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Brackets the agent list with BeginUpdate in the same way as the roster handlers;
        /// XmppCon_OnAgentEnd ends it.
        /// </summary>
        private void XmppCon_OnAgentStart(object sender)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnAgentStart), new object[] { sender });
                return;
            }
            lvwRoster.BeginUpdate();
            RosterTree.BeginUpdate();
        }
        private void XmppCon_OnAgentEnd(object sender)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnAgentEnd), new object[] { sender });
                return;
            }
            lvwRoster.EndUpdate();
            RosterTree.EndUpdate();
        }
        private void XmppCon_OnAgentItem(object sender, agsXMPP.protocol.iq.agent.Agent agent)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new XmppClientConnection.AgentHandler(XmppCon_OnAgentItem), new object[] { sender, agent });
                return;
            }
            // An agent is stored under its JID text, replacing any earlier entry with the same
            // JID, and gets a row in the list view like a roster contact.
            agents["" + agent.Jid] = agent;
            ListViewItem i = FindRosterListViewItem(agent.Jid);
            if (i == null)
            {
                // A new row shows the JID even when the agent has a name. Only a later item for
                // the same JID replaces the text with the name.
                i = new ListViewItem("" + agent.Jid, 0);
                i.Tag = "" + agent.Jid;
                i.SubItems.AddRange(new string[] { "", "" });
                lvwRoster.Items.Add(i);
            }
            else
            {
                i.Text = ((agent.Name != null) ? agent.Name : ("" + agent.Jid));
            }
        }

        /// <summary>
        /// Decides the layout once the login attempt reports back. If Authenticated is set, the
        /// signed-in layout is shown; otherwise bad credentials are reported and the sign-in layout
        /// returns.
        /// </summary>
        private void XmppCon_OnLogin(object sender)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnLogin), new object[] { sender });
                return;
            }
            if (XmppCon.Authenticated)
            {
                setForm();
                return;
            }
            MessageBox.Show(this, "User name or password is not valid", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            resetForm();


        }
        private delegate void OnPresenceDelegate(object sender, Presence pres);
        /// <summary>
        /// Dispatches one presence stanza by type. Subscription types open a dialog or message box,
        /// unavailable marks the contact offline, and every other type marks it online and updates
        /// its icons.
        /// </summary>
        private void XmppCon_OnPresence(object sender, Presence pres)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new OnPresenceDelegate(XmppCon_OnPresence), new object[] { sender, pres });

                return;
            }

            // if the presence is type subscribe (a contact request authorization)
            // pop up a dialog asking the user whether he wants to accept, reject or ignore
            // the authorization request
            if (pres.Type == PresenceType.subscribe)
            {
                // frmSubscribe is shown modelessly, so further stanzas keep being handled while
                // the user decides.
                frmSubscribe dlg = new frmSubscribe(XmppCon, pres.From);
                dlg.Show();
            }
            else if (pres.Type == PresenceType.subscribed)
            {
                MessageBox.Show(this, "User " + pres.From + " accepted your subscription request ", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (pres.Type == PresenceType.unsubscribe)
            {
                MessageBox.Show(this, "User " + pres.From + " rejected your subscription request ", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (pres.Type == PresenceType.unsubscribed)
            {
                MessageBox.Show(this, "User " + pres.From + " unsubscribed your subscription ", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            else if (pres.Type == PresenceType.unavailable)
            {
                // Dropping the key makes the contact's next available presence count as new, so
                // the notifier appears again.
                OnlineContacts.Remove(pres.From.Bare.ToString());

                ListViewItem item = FindRosterListViewItem(pres.From);
                if (item != null)
                {
                    // GetRosterImageIndex returns 0 for an unavailable presence, so the row and
                    // tree nodes take the offline image.
                    int imgIndex = GetRosterImageIndex(pres);
                    item.ImageIndex = imgIndex;
                    item.SubItems[1].Text = pres.Status;
                    item.SubItems[2].Text = pres.From.Resource;
                    item.Tag = pres.From.Bare.ToString();
                    updateTreePresence(pres);
                }
            }
            else
            {

                // The notifier appears only when the bare JID is not yet in OnlineContacts. A
                // change of show, or a second resource of a contact already online, does not raise
                // it again.
                if (!OnlineContacts.Contains(pres.From.Bare.ToString()))
                {
                    PrsenceNotifier dlg = new PrsenceNotifier(this, (pres.From).ToString());
                    dlg.Show();
                }
                // The value is overwritten with the newest full JID, so the resource that sent
                // presence last is the one recorded.
                OnlineContacts[pres.From.Bare.ToString()] = (pres.From).ToString();
                ListViewItem item = FindRosterListViewItem(pres.From);
                if (item != null)
                {
                    int imgIndex = GetRosterImageIndex(pres);
                    item.ImageIndex = imgIndex;
                    item.SubItems[1].Text = pres.Status;
                    item.SubItems[2].Text = pres.From.Resource;
                    item.Tag = pres.From.Bare.ToString();
                    updateTreePresence(pres);
                }
            }
        }
        /// <summary>
        /// Sets the icon of the sender's node in every group, so a contact in two groups shows the
        /// same state in both. A node matches when its text equals the sender's bare JID.
        /// </summary>
        public void updateTreePresence(Presence pres)
        {
            foreach (TreeNode group in RosterTree.Nodes)
            {
                foreach (TreeNode groupmember in group.Nodes)
                {
                    if (groupmember.Text == pres.From.Bare)
                    {
                        int imgIndex = GetRosterImageIndex(pres);
                        groupmember.ImageIndex = imgIndex;
                        // SelectedImageIndex is set as well, so a selected contact node keeps its
                        // presence icon instead of the tree's default image.
                        groupmember.SelectedImageIndex = imgIndex;
                    }
                }
            }
        }
        private delegate void OnMessageDelegate(object sender, agsXMPP.protocol.client.Message msg);

        /// <summary>
        /// Handles a message only when Util.Forms has no chat window under the sender's bare JID.
        /// In service mode it starts a bot or leaves the message to a running one; otherwise it
        /// opens a frmChat and passes it the message. Messages for senders with an open window are
        /// not handled here.
        /// </summary>
        private void XmppCon_OnMessage(object sender, agsXMPP.protocol.client.Message msg)        
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnMessageDelegate(XmppCon_OnMessage), new object[] { sender, msg });
                return;
            }

            if (!Util.Forms.ContainsKey(msg.From.Bare))
            {
                ListViewItem item = FindRosterListViewItem(msg.From);
                // The chat window is titled with the roster display name when the sender has a
                // row, and with the bare JID otherwise.
                string from = (null == item) ? msg.From.Bare : item.Text;

                // a bot work offline when it receives a new message
                // start the bot work on this new message
                if (this.mnuBotService.Checked)
                {
                    // With service mode checked but no template bot, service mode switches itself
                    // off and this message is dropped without opening a chat window.
                    if (serviceBot == null)
                    {
                        this.mnuBotService.Checked = false;
                        return;
                    }
                    // A sender whose bot still runs is answered by that bot.
                    foreach (BotTask running in RunningBots.ToArray())
                        if (running.UserJid == msg.From.Bare)
                            return;
                    // Each message from a new sender with no open chat window starts a new bot on its
                    // own thread. The bot copies the template's path, run time and sign-in, and is
                    // aimed at the sender's bare JID. The triggering message body is handed over
                    // as its first response.
                    BotTask bot = new BotTask(serviceBot.BotPath, msg.From.Bare,
                                                serviceBot.dtRun, serviceBot.SigninJid, serviceBot.SigninPass, XmppCon);
                    bot.FirstResponse = msg.Body;
                    // The thread name carries the sender's JID, which tells the bot threads apart.
                    System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(bot.Run));
                    t.Name = "bot_" + bot.UserJid;
                    t.Start();
                    // Every message handler runs on the UI thread, so the next message from the
                    // same sender already finds this bot in RunningBots.
                    RunningBots.Add(bot);
                    return;
                }


                // The chat window is created with the full sender JID, while startChat uses the
                // bare JID.
                frmChat chatForm = new frmChat(msg.From, XmppCon, from);
                chatForm.Show();
                chatForm.IncomingMessage(msg);
            }
        }

        /// <summary>
        /// Handles the connection closing by re-enabling the sign-in menu items, setting the status
        /// back to xa and rebuilding the list view. Unlike resetForm, it leaves the tree, the
        /// hashtables and the session menus as they are.
        /// </summary>
        private void XmppCon_OnClose(object sender)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ObjectHandler(XmppCon_OnClose), new object[] { sender });
                return;
            }
            mnuSignOut.Enabled = false;
            mnuSignIn.Enabled = true;
            mnuRegisterAcc.Enabled = true;
            mnuSignInAs.Enabled = true;
            mnuChangeSignIn.Enabled = true;

            cboStatus.Text = "xa";
            mnuPresenceXA.Checked = true;
            InitRosterListView();
        }

        /// <summary>
        /// Reports an error and resets the form only while Sign Out is enabled, which Connect sets
        /// just before opening. mnuFileDisconnect_Click disables Sign Out before closing, so errors
        /// raised during a deliberate sign-out are not shown.
        /// </summary>
        private void XmppCon_OnError(object sender, Exception ex)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new ErrorHandler(XmppCon_OnError), new object[] { sender, ex });
                return;
            }
            if (mnuSignOut.Enabled)
            {
                MessageBox.Show(this, ex.Message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                resetForm();
            }
        }
        #endregion

        /// <summary>
        /// Disables Sign Out before Close so that XmppCon_OnError ignores errors from the close,
        /// then switches to the signed-out layout.
        /// </summary>
        private void mnuFileDisconnect_Click(object sender, System.EventArgs e)
        {
            this.mnuSignOut.Enabled = false;
            XmppCon.Close();
            resetForm();
        }

        private void mnuFileConnect_Click(object sender, System.EventArgs e)
        {
            // Plain Sign In: no registration, saved settings allowed, and no forced status.
            Connect(false, true, "");
        }
        /// <summary>
        /// flagRegister is passed to the login dialog. flagAutoConnect lets the dialog load saved
        /// settings. A non-empty status is set on the connection before it opens. Nothing is opened
        /// unless the dialog returns OK.
        /// </summary>
        public void Connect(bool flagRegister, bool flagAutoConnect, string status)
        {
            //
            // Intialize the connection
            //
            XmppCon = null;
            // A new connection per call means each session starts with only the subscriptions made
            // below.
            XmppCon = new XmppClientConnection();

            // register some event handler
            XmppCon.OnReadXml += new XmlHandler(XmppCon_OnReadXml);
            XmppCon.OnWriteXml += new XmlHandler(XmppCon_OnWriteXml);
            XmppCon.OnRosterStart += new ObjectHandler(XmppCon_OnRosterStart);
            XmppCon.OnRosterEnd += new ObjectHandler(XmppCon_OnRosterEnd);
            XmppCon.OnRosterItem += new XmppClientConnection.RosterHandler(XmppCon_OnRosterItem);
            XmppCon.OnAgentStart += new ObjectHandler(XmppCon_OnAgentStart);
            XmppCon.OnAgentEnd += new ObjectHandler(XmppCon_OnAgentEnd);
            XmppCon.OnAgentItem += new XmppClientConnection.AgentHandler(XmppCon_OnAgentItem);
            XmppCon.OnLogin += new ObjectHandler(XmppCon_OnLogin);

            XmppCon.OnClose += new ObjectHandler(XmppCon_OnClose);
            XmppCon.OnError += new ErrorHandler(XmppCon_OnError);
            XmppCon.OnPresence += new XmppClientConnection.PresenceHandler(XmppCon_OnPresence);
            XmppCon.OnMessage += new XmppClientConnection.MessageHandler(XmppCon_OnMessage);

            // show login dialog
            frmLogin dlg = new frmLogin(XmppCon, flagRegister);

            // Autoconnect as default options, the flag is used to prohibit autoconnect again for a failed login
            if (flagAutoConnect)
                flagAutoConnect = dlg.LoadSettings();

            // The OK default is overwritten by the dialog's result. Cancelling leaves the form in
            // its signed-out layout.
            DialogResult result = DialogResult.OK;
            result = dlg.ShowDialog(this);

            // open connection to xmpp server
            if (result == DialogResult.OK)
            {
                // An empty status (Sign In, Register Account, Change Sign In Account) leaves the
                // connection's Status as it already is.
                if (status != "")
                {
                    XmppCon.Status = status;
                    // Cleared so that setForm's selection always sends the chosen presence.
                    cboStatus.SelectedIndex = -1;
                }
                // interState shows the sign-in progress with XmppCon.MyJID and hides the sign-in
                // button.
                interState();
                // Sign Out is enabled before Open so that connection errors during sign-in reach
                // the user through XmppCon_OnError.
                mnuSignOut.Enabled = true;
                // The result of the login arrives later through XmppCon_OnLogin, which completes
                // the switch to the signed-in layout.
                XmppCon.Open();

            }
        }
        #endregion
        private void mnuFileExit_Click(object sender, System.EventArgs e)
        {
            // The tray icon goes first: left to its finalizer, it is removed after the display
            // has gone, which crashes the exit.
            pNotify.Dispose();
            // Application.Exit closes every form. frmMain_FormClosing cancels only user closes, so
            // this path ends the program.
            Application.Exit();
        }
        #region instant messaging actions
        /// <summary>
        /// Sends presence only while signed in. Status changes made in code while signed out, in
        /// the constructor, resetForm or XmppCon_OnClose, therefore never reach the server.
        /// </summary>
        private void cboStatus_SelectedValueChanged(object sender, System.EventArgs e)
        {
            if ((XmppCon != null) && XmppCon.Authenticated)
                setPresence(cboStatus.Text);
        }
        #endregion instant messaging actions
        #region utility functions
        /// <summary>
        /// Scans the list-view rows in order and compares the JID's bare form with each row's Tag,
        /// both lowercased, so case differences between JIDs still match. Returns null when no row
        /// matches.
        /// </summary>
        private ListViewItem FindRosterListViewItem(agsXMPP.Jid jid)
        {
            foreach (ListViewItem i in lvwRoster.Items)
            {
                if (jid.Bare.ToLower() == i.Tag.ToString().ToLower())
                    return i;
            }
            return null;
        }

        private void InitRosterListView()
        {
            // Clear removes the columns along with the rows, so the three columns are added back.
            // Their order fixes sub-item indices 1 and 2 as status and resource.
            lvwRoster.Clear();
            lvwRoster.MultiSelect = false;
            lvwRoster.Columns.Add("name", 100, HorizontalAlignment.Left);
            lvwRoster.Columns.Add("status", 75, HorizontalAlignment.Left);
            lvwRoster.Columns.Add("resource", 75, HorizontalAlignment.Left);
        }

        private ListViewItem GetSelectedListViewItem()
        {
            if (lvwRoster.SelectedItems.Count > 0)
                return lvwRoster.SelectedItems[0];
            return null;
        }

        /// <summary>
        /// Maps a presence to an ilsRoster image index. Unavailable, error or an unmatched show
        /// value gives 0; otherwise the show decides, for example away gives 2 and plain online
        /// (ShowType.NONE) gives 1.
        /// </summary>
        private int GetRosterImageIndex(Presence pres)
        {

            if (pres.Type == PresenceType.unavailable)
            {
                return 0;
            }

            if (pres.Type == PresenceType.error)
            {
                return 0;
            }
            switch (pres.Show)
            {
                case ShowType.NONE:
                    return 1;
                case ShowType.away:
                    return 2;
                case ShowType.chat:
                    return 4;
                case ShowType.dnd:
                    return 5;
                case ShowType.xa:
                    return 3;
            }
            return 0;
        }
        #endregion

        #region context menu actions
        /// <summary>
        /// Acts only on a selected leaf, since a node with children is a group. The leaf text is
        /// used as the JID whose vCard is shown. Also bound to the Look Up a VCard menu item.
        /// </summary>
        private void ctxMnuRosterVcard_Click(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode != null)
            {
                if (RosterTree.SelectedNode.Nodes.Count <= 0)
                {
                    string from = RosterTree.SelectedNode.Text;
                    frmVcard dlg = new frmVcard(new agsXMPP.Jid(from), XmppCon);
                    dlg.ShowDialog(this);
                }
            }
        }
        /// <summary>
        /// Opens a chat with the bare JID unless Util.Forms already has a window under it. The text
        /// passed in becomes the window's display name.
        /// </summary>
        public void startChat(string ri)
        {
            agsXMPP.Jid j = new agsXMPP.Jid(ri);

            if (!Util.Forms.ContainsKey(j.Bare))
            {
                frmChat f = new frmChat(new agsXMPP.Jid(j.Bare), XmppCon, ri);
                f.Show();
            }
        }
        /// <summary>
        /// Also bound to the tree's double click and to the Start Chat menu item. Group nodes are
        /// ignored.
        /// </summary>
        private void ctxMnuRosterChat_Click(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode != null)
            {
                if (RosterTree.SelectedNode.Nodes.Count <= 0)
                {
                    string ri = RosterTree.SelectedNode.Text;
                    startChat(ri);
                }
            }
        }
        /// <summary>
        /// Asks the server to remove the selected contact, then deletes its node from every group
        /// at once and drops groups left empty. The list-view row and tables are cleared when the
        /// removal comes back through XmppCon_OnRosterItem.
        /// </summary>
        private void ctxMnuRosterDelete_Click(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode != null)
            {

                if (RosterTree.SelectedNode.Nodes.Count <= 0)
                {
                    string jid = RosterTree.SelectedNode.Text;
                    RosterIq riq = new RosterIq();
                    riq.Type = IqType.set;

                    XmppCon.RosterManager.RemoveRosterItem(new agsXMPP.Jid(jid));
                    // The index advances only when nothing was removed at it, because Remove
                    // shifts the later nodes down into that position.
                    for (int i = 0; i < RosterTree.Nodes.Count; )
                    {
                        TreeNode group = RosterTree.Nodes[i];

                        for (int j = 0; j < group.Nodes.Count; )
                        {
                            TreeNode node = group.Nodes[j];
                            if (node.Text == jid)
                            {
                                node.Remove();
                            }
                            else
                            {
                                j++;
                            }
                        }
                        if (group.Nodes.Count <= 0)
                            group.Remove();
                        else
                            i++;

                    }
                }

            }
        }
        #endregion

        private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {

        }

        /// <summary>
        /// Shared by the Add a Contact menu item and the toolbar add button.
        /// </summary>
        private void AddContact()
        {
            frmAddRoster dlg = new frmAddRoster(XmppCon);
            dlg.ShowDialog(this);
        }

        private void mnuLookVCard_Click(object sender, System.EventArgs e)
        {
            // Works from the list view's selection, whose Tag holds the bare JID.
            ListViewItem i = GetSelectedListViewItem();
            if (i != null)
            {
                frmVcard dlg = new frmVcard(new agsXMPP.Jid(i.Tag.ToString()), XmppCon);
                dlg.Show();
            }
        }

        private void mnuAddContact_Click(object sender, System.EventArgs e)
        {
            AddContact();
        }

        private void mnuRemoveContact_Click(object sender, System.EventArgs e)
        {
            // Uses the bare JID in the selected list-view row's Tag for the removal request.
            ListViewItem i = GetSelectedListViewItem();
            if (i != null)
            {
                RosterIq riq = new RosterIq();
                riq.Type = IqType.set;

                XmppCon.RosterManager.RemoveRosterItem(new agsXMPP.Jid(i.Tag as string));
            }
        }

        private void mnuEditProfile_Click(object sender, System.EventArgs e)
        {
            // Opens the profile dialog for the signed-in account's own JID.
            frmProfile dlg = new frmProfile(XmppCon.MyJID, XmppCon);
            dlg.ShowDialog(this);
        }

        private void mnuPresenceAway_Click(object sender, System.EventArgs e)
        {
            setPresence(ShowType.away.ToString());
        }

        private void mnuPresenceDND_Click(object sender, System.EventArgs e)
        {
            setPresence(ShowType.dnd.ToString());
        }

        private void mnuPresenceXA_Click(object sender, System.EventArgs e)
        {
            setPresence(ShowType.xa.ToString());
        }

        private void mnuPresenceChat_Click(object sender, System.EventArgs e)
        {
            setPresence(ShowType.chat.ToString());
        }

        /// <summary>
        /// There is no ShowType for plain online, so the menu item passes the word that setPresence
        /// maps to ShowType.NONE.
        /// </summary>
        private void mnuPresenceOnline_Click(object sender, System.EventArgs e)
        {
            setPresence("online");
        }
        /// <summary>
        /// Sets the connection's show from a status word and sends presence. It then checks the one
        /// presence menu item whose text equals the word and selects that word in the combo. Does
        /// nothing while not signed in.
        /// </summary>
        private void setPresence(string presence)
        {
            if ((XmppCon != null) && XmppCon.Authenticated)
            {
                // "online" becomes ShowType.NONE, a presence with no show element. Any other word
                // must be a ShowType name, since Enum.Parse throws on an unknown name.
                if (presence == "online")
                    XmppCon.Show = agsXMPP.protocol.client.ShowType.NONE;

                else
                    XmppCon.Show = (ShowType)Enum.Parse(typeof(ShowType), presence);
                XmppCon.SendMyPresence();

                // Selecting the combo item can raise SelectedValueChanged, which calls setPresence
                // again with the same word. That inner call finds the item already selected, so no
                // further event fires and the chain stops.
                if (mnuPresenceAway.Text == presence)
                {
                    mnuPresenceAway.Checked = true;
                    cboStatus.SelectedItem = presence;
                }
                else
                {
                    mnuPresenceAway.Checked = false;
                }
                if (mnuPresenceDND.Text == presence)
                {
                    mnuPresenceDND.Checked = true;
                    cboStatus.SelectedItem = presence;
                }
                else
                {
                    mnuPresenceDND.Checked = false;
                }
                if (mnuPresenceXA.Text == presence)
                {
                    mnuPresenceXA.Checked = true;
                    cboStatus.SelectedItem = presence;
                }
                else
                {
                    mnuPresenceXA.Checked = false;
                }
                if (mnuPresenceChat.Text == presence)
                {
                    mnuPresenceChat.Checked = true;
                    cboStatus.SelectedItem = presence;
                }
                else
                {
                    mnuPresenceChat.Checked = false;
                }
                if (mnuPresenceOnline.Text == presence)
                {
                    mnuPresenceOnline.Checked = true;
                    cboStatus.SelectedItem = presence;
                }
                else
                {
                    mnuPresenceOnline.Checked = false;
                }
            }


        }

        private void mnuFileRegister_Click(object sender, System.EventArgs e)
        {
            // Register Account passes flagRegister to the login dialog and skips loading saved
            // settings.
            Connect(true, false, "");
        }

        private void mnuShowDbg_Click(object sender, System.EventArgs e)
        {
            if (objDebugXml == null)
            {
                objDebugXml = new frmDebugXml(XmppCon);
                // Disposed clears the field when the window goes away, so the next click opens a
                // new window instead of activating a disposed one.
                objDebugXml.Disposed += new System.EventHandler(this.objDebugXml_Disposed);
                objDebugXml.Show();
            }
            else
            {
                objDebugXml.Activate();
            }
        }

        private void objDebugXml_Disposed(object sender, System.EventArgs e)
        {
            objDebugXml = null;
        }

        private void mnuAboutACC_Click(object sender, System.EventArgs e)
        {
            frmAbout dlg = new frmAbout();
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Browses from the server's JID. On OK the dialog's Tag holds a param whose Action picks
        /// the user-search or service-registration dialog for the chosen service; any other action
        /// does nothing.
        /// </summary>
        private void mnuJBrowser_Click(object sender, System.EventArgs e)
        {
            frmJBrowser FrmJ = new frmJBrowser(XmppCon, new agsXMPP.Jid(XmppCon.Server), XmppCon.MyJID, agents);
            if (DialogResult.OK == FrmJ.ShowDialog(this))
            {
                param p = (param)FrmJ.Tag;
                if ((p.Action) == "search")
                {//user search action
                    frmUserSearch userSearch = new frmUserSearch(XmppCon, p.Instructions, new agsXMPP.Jid(p.ServiceName));
                    userSearch.ShowDialog(this);
                    return;

                }
                if ((p.Action) == "register")
                {
                    frmRegService regService = new frmRegService(XmppCon, p.Instructions, new agsXMPP.Jid(p.ServiceName));
                    regService.ShowDialog(this);

                }
            }
        }

        private void mnuRegService_Click(object sender, System.EventArgs e)
        {
            // Lets the user pick a service to register with, then opens its registration form with
            // the instructions carried in the returned param.
            frmJServ FrmService = new frmJServ(XmppCon, XmppCon.MyJID, "register");
            if (DialogResult.OK == FrmService.ShowDialog(this))
            {
                param p = (param)FrmService.Tag;
                frmRegService regService = new frmRegService(XmppCon, p.Instructions, new agsXMPP.Jid(p.ServiceName));
                regService.ShowDialog(this);
            }
        }

        private void mnuUserSearch_Click(object sender, System.EventArgs e)
        {
            // Lets the user pick a search service, then opens its search form with the
            // instructions carried in the returned param.
            frmJServ FrmService = new frmJServ(XmppCon, XmppCon.MyJID, "search");
            if (DialogResult.OK == FrmService.ShowDialog(this))
            {
                param p = (param)FrmService.Tag;
                frmUserSearch U_Search = new frmUserSearch(XmppCon, p.Instructions, new agsXMPP.Jid(p.ServiceName));
                U_Search.ShowDialog(this);
            }
        }

        private void mnuInstMess_Click(object sender, System.EventArgs e)
        {
            frmInstMess Frm = new frmInstMess(XmppCon);
            Frm.ShowDialog(this);
        }

        private void frmMain_Load(object sender, System.EventArgs e)
        {
            // Starts in the signed-out layout; resetForm also builds the list view columns.
            this.Text = App.Name;
            resetForm();

        }

        private void toolBar_ButtonClick_1(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Only the add button is handled.
            if (e.Button == tbbAdd)
                AddContact();
        }


        private void mnuSignonline_Click(object sender, System.EventArgs e)
        {
            // Each Sign in As entry connects with saved settings allowed and forces its status
            // word on the connection.
            this.Connect(false, true, "online");
        }

        private void mnuSignchat_Click(object sender, System.EventArgs e)
        {
            this.Connect(false, true, "chat");
        }

        private void mnuSigndnd_Click(object sender, System.EventArgs e)
        {
            this.Connect(false, true, "dnd");
        }

        private void mnuSignaway_Click(object sender, System.EventArgs e)
        {
            this.Connect(false, true, "away");
        }

        private void mnuSignxa_Click(object sender, System.EventArgs e)
        {
            this.Connect(false, true, "xa");
        }

        private void mnuAutoSign_Click(object sender, System.EventArgs e)
        {
            // Change Sign In Account skips loading saved settings, so autoconnect does not apply.
            this.Connect(false, false, "");
        }

        private void cmdSignin_Click(object sender, System.EventArgs e)
        {
            // The sign-in button signs in with the status "online".
            this.Connect(false, true, "online");
        }

        /// <summary>
        /// Intermediate layout between the login dialog and XmppCon_OnLogin: shows the progress
        /// picture and the signing-in text, and hides the sign-in button.
        /// </summary>
        private void interState()
        {
            lblSignin.Text = "Signing In as " + XmppCon.MyJID;
            startPic.Visible = true;
            cmdSignin.Visible = false;
        }
        /// <summary>
        /// Signed-in layout: enables the session menus and the toolbar, shows the roster tabs and
        /// disables the sign-in items.
        /// </summary>
        private void setForm()
        {
            mnuLookVCard.Enabled = true;
            mnuPresence.Enabled = true;
            mnuEditProfile.Enabled = true;
            mnuInstMess.Enabled = true;
            mnuStartChat.Enabled = true;
            mnuAddContact.Enabled = true;
            mnuRemoveContact.Enabled = true;
            mnuUserSearch.Enabled = true;
            mnuJBrowser.Enabled = true;
            mnuRegService.Enabled = true;
            mnuShowDbg.Enabled = true;
            mnuAddGroup.Enabled = true;
            mnuRemoveGroup.Enabled = true;
            mnuRosterManager.Enabled = true;
            mnuSchBot.Enabled = true;
            mnuBotService.Enabled = true;

            this.tbbAdd.Enabled = true;
            this.tabControl1.Visible = true;

            mnuSignIn.Enabled = false;
            mnuRegisterAcc.Enabled = false;
            mnuSignInAs.Enabled = false;
            mnuChangeSignIn.Enabled = false;
            mnuSignOut.Enabled = true;

            // Selecting the connection's status fires cboStatus_SelectedValueChanged. Now that the
            // connection is authenticated, that call sends the first presence.
            cboStatus.SelectedItem = "" + XmppCon.Status;
            cboStatus.Enabled = true;

            lblWelcome.Text = "Welcome " + XmppCon.MyJID;

            // The bot lists start empty for the new session.
            RunningBots = new System.Collections.ArrayList();
            Bots = new System.Collections.ArrayList();
            tabRoster.Hide();
        }
        /// <summary>
        /// Signed-out layout. Disables the session menus, hides the roster tabs, shows the sign-in
        /// button and switches service mode off. It also clears all roster, presence, chat-window
        /// and bot state.
        /// </summary>
        private void resetForm()
        {
            mnuLookVCard.Enabled = false;
            mnuPresence.Enabled = false;
            mnuEditProfile.Enabled = false;
            mnuInstMess.Enabled = false;
            mnuStartChat.Enabled = false;
            mnuAddContact.Enabled = false;
            mnuRemoveContact.Enabled = false;
            mnuUserSearch.Enabled = false;
            mnuJBrowser.Enabled = false;
            mnuRegService.Enabled = false;
            mnuShowDbg.Enabled = false;
            mnuAddGroup.Enabled = false;
            mnuRemoveGroup.Enabled = false;
            mnuRosterManager.Enabled = false;
            mnuSchBot.Enabled = false;
            mnuBotService.Enabled = false;

            tbbAdd.Enabled = false;
            tabControl1.Visible = false;
            startPic.Visible = false;


            lblSignin.BackColor = Color.Transparent;
            cmdSignin.Visible = true;
            cmdSignin.Focus();
            cboStatus.Text = "away";
            cboStatus.Enabled = false;
            mnuSignIn.Enabled = true;
            mnuRegisterAcc.Enabled = true;
            mnuSignOut.Enabled = false;
            lblSignin.Text = "Click here to Sign In";
            lblWelcome.Text = "Welcome ";
            // Service mode is unchecked, but serviceBot stays set, so service mode can be switched
            // on again after the next sign-in.
            mnuBotService.Checked = false;

            InitRosterListView();
            RosterTree.Nodes.Clear();
            // The next session's roster and presences fill these again, so no list shows the
            // last account's contacts.
            Contacts.Clear();
            Groups.Clear();
            OnlineContacts.Clear();
            // With Util.Forms cleared, XmppCon_OnMessage and startChat treat every sender as
            // having no open chat window.
            Util.Forms.Clear();
            RunningBots = new System.Collections.ArrayList();
            Bots = new System.Collections.ArrayList();
        }

        private void mnuBot_Click(object sender, System.EventArgs e)
        {

        }

        private void mnuSchBot_Click(object sender, System.EventArgs e)
        {
            // Opens the bot scheduler modelessly with the live Contacts table, not a copy.
            frmBot bot = new frmBot(XmppCon, Contacts);
            bot.Show();
        }

        private void mnuRosterManager_Click(object sender, System.EventArgs e)
        {
            // The manager dialog gets the live Contacts and Groups tables, so changes it makes are
            // visible here.
            frmRosterManager roster = new frmRosterManager(XmppCon, Contacts, Groups);
            roster.ShowDialog(this);
        }


        /// <summary>
        /// Clears the roster state and asks the server for the roster again. The answer arrives
        /// through the roster start, item and end handlers.
        /// </summary>
        private void InitRosters()
        {
            Contacts.Clear();
            Groups.Clear();
            RosterTree.Nodes.Clear();
            lvwRoster.Items.Clear();
            XmppCon.RequestRoster();
        }

        private void mnuAddGroup_Click(object sender, System.EventArgs e)
        {
            // The add-group dialog gets the live tables.
            frmAddGroup addGroup = new frmAddGroup(XmppCon, Contacts, Groups);
            addGroup.ShowDialog(this);
        }

        /// <summary>
        /// Commits a group rename made by inline editing. A null label means the edit was
        /// cancelled, and an unchanged name does nothing. An empty or already used name is refused,
        /// and cancelling the edit puts the old text back.
        /// </summary>
        private void RosterTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if (e.Label == null)
                return;
            string oldName = e.Node.Text;
            string newName = e.Label;
            if (newName == oldName)
                return;
            if (newName == "")
            {
                MessageBox.Show(this, "Groups name cannot be empty", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.CancelEdit = true;
                return;
            }
            // RenameGroup updates the tables and re-sends the members' roster items. When it
            // refuses, CancelEdit keeps the old label.
            if (!RenameGroup(oldName, newName))
                e.CancelEdit = true;
        }

        /// <summary>
        /// Only group nodes, those with children, can be edited; contact leaves are locked.
        /// </summary>
        private void RosterTree_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if (e.Node.Nodes.Count <= 0)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Renames the key in Groups and the group in each member's Contacts entry, whose roster
        /// item is re-sent as in RemoveGroup, and refuses a name that already exists. The member
        /// list object is carried over unchanged.
        /// </summary>
        private bool RenameGroup(string oldGroup, string newGroup)
        {
            // Example: renaming Work to Friends when Friends already exists shows an error and
            // changes nothing.
            if (Groups[newGroup] != null)
            {
                MessageBox.Show(this, "Group already exist.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            System.Collections.ArrayList list = (System.Collections.ArrayList)Groups[oldGroup];
            Groups.Remove(oldGroup);
            Groups.Add(newGroup, list);
            foreach (string jid in list)
            {
                System.Collections.ArrayList contactGroups = (System.Collections.ArrayList)Contacts[jid];
                // Replacing the name in place keeps the member's other groups, and their order, in
                // the item sent to the server.
                contactGroups[contactGroups.IndexOf(oldGroup)] = newGroup;
                // Each member's roster item is sent with its full updated group list and an empty
                // name.
                XmppCon.RosterManager.AddRosterItem(new agsXMPP.Jid(jid), "", (string[])contactGroups.ToArray(typeof(string)));
            }
            return true;
        }
        /// <summary>
        /// Removes the group named by the selected node from members' roster items and from Groups,
        /// then drops the node's children and the node from the tree.
        /// </summary>
        private void mnuRemoveGroup_Click(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode == null)
                return;
            TreeNode tnGroup = RosterTree.SelectedNode;
            RemoveGroup(tnGroup.Text);
            for (int i = 0; i < tnGroup.Nodes.Count; i++)
            {
                TreeNode jid = tnGroup.Nodes[i];
                jid.Remove();
            }
            tnGroup.Remove();
        }

        /// <summary>
        /// Does nothing for an empty name or an unknown group. Each member's group list loses this
        /// group, and its roster item is re-sent with the remaining groups and an empty name. Then
        /// the group leaves Groups.
        /// </summary>
        private void RemoveGroup(string groupName)
        {
            if (groupName == null || groupName == "")
                return;
            System.Collections.ArrayList list = (System.Collections.ArrayList)Groups[groupName];
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                string jid = list[i].ToString();
                System.Collections.ArrayList contactGroups = (System.Collections.ArrayList)Contacts[jid];
                // Example: a member of Work and Home is re-sent with [Home] when Work is removed.
                // A member of Work only is re-sent with no groups, which PopulateRosters files
                // under Others when that item comes back.
                contactGroups.Remove(groupName);
                string[] groups = (string[])contactGroups.ToArray(typeof(string));
                XmppCon.RosterManager.AddRosterItem(new agsXMPP.Jid(jid), "", groups);
            }
            Groups.Remove(groupName);
        }

        /// <summary>
        /// Acts only on a group node. Unlike mnuRemoveGroup_Click it leaves the tree alone; the
        /// tree changes when roster pushes for the re-sent items come back through
        /// XmppCon_OnRosterItem.
        /// </summary>
        private void ctxMnuGroupDelete_Click(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode != null)
            {
                if (RosterTree.SelectedNode.Nodes.Count <= 0)
                    return;
                RemoveGroup(RosterTree.SelectedNode.Text);
            }
        }

        /// <summary>
        /// Shows contact actions for a selected leaf, only the group action for a node with
        /// children, and no items when nothing is selected. Every item acts on
        /// RosterTree.SelectedNode.
        /// </summary>
        private void ctxMnuRoster_Popup(object sender, System.EventArgs e)
        {
            if (RosterTree.SelectedNode == null)
            {
                ctxMnuGroupDelete.Visible = false;
                ctxMnuRosterChat.Visible = false;
                ctxMnuRosterVcard.Visible = false;
                ctxMnuRosterDelete.Visible = false;
            }
            else
            {
                if (RosterTree.SelectedNode.Nodes.Count <= 0)
                {
                    ctxMnuGroupDelete.Visible = false;
                    ctxMnuRosterChat.Visible = true;
                    ctxMnuRosterVcard.Visible = true;
                    ctxMnuRosterDelete.Visible = true;
                }
                else
                {
                    ctxMnuRosterChat.Visible = false;
                    ctxMnuRosterVcard.Visible = false;
                    ctxMnuRosterDelete.Visible = false;
                    ctxMnuGroupDelete.Visible = true;
                }
            }
        }

        /// <summary>
        /// Toggles service mode. Switching it off also clears serviceBot, so a template must be set
        /// again before it can be switched back on.
        /// </summary>
        private void mnuBotService_Click(object sender, EventArgs e)
        {
            if (mnuBotService.Checked)
            {
                serviceBot = null;
                mnuBotService.Checked = false;
                return;
            }
            //start
            if (serviceBot == null)
            {
                MessageBox.Show(this, "No Bot is selected as Helper/Service bot. \n please select a bot as Helper before this opreation",
                    App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            mnuBotService.Checked = true;
            return;
        }

        private void mnuHelpTopics_Click(object sender, EventArgs e)
        {

        }

        private void RosterTree_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        private void RosterTree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {

        }

        private void cmnuShow_Click(object sender, EventArgs e)
        {
            // Brings the hidden window back. Bound to the tray menu's Show item and to a double
            // click on the tray icon.
            this.Visible = true;
        }

        /// <summary>
        /// A close by the user only hides the window, leaving the tray icon to bring it back.
        /// Closes for other reasons, such as Application.Exit from the Exit items, go ahead.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }
    }
}
