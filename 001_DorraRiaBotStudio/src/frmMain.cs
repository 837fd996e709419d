/*
 * Hosts the bot editor's main window, where nodes are CtlNode controls and responses are Line
 * objects drawn on a scrolling panel, each registered by ID in the shared DataSource tables. Menu
 * items, toolbar buttons, the panel's context menu and events raised by nodes and lines all lead
 * into a few methods (NewNode, adjustLine/NewLine, EditResponse, RemoveNode, RemoveResponse,
 * AddVar) that change DataSource and set DataSource.BotChanged. Selection is kept as the IDs in
 * selNode and selLine, and at most one of them is non-empty at a time. New, Open and window
 * closing go through applyChanges, which can offer to save first. OpenProj rebuilds the panel from
 * a BotFile and SaveProj writes DataSource back into one. The debug, chat and log windows open
 * only after a successful save.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Main editor form. It owns the drawing panel and the current selection, while node, response
	/// and variable data lives in the static DataSource.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private ContextMenu cMnu;
		MenuImage _menuImages;
		private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem cmnuNewResponse;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mnuVariables;
		private System.Windows.Forms.MainMenu mainMnu;
		private System.Windows.Forms.ToolBar tBar;
		public System.Windows.Forms.ImageList imgList;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem24;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem menuItem26;
        private System.Windows.Forms.MenuItem mnuNew;
        private System.Windows.Forms.MenuItem mnuOpen;
		private System.Windows.Forms.OpenFileDialog openFD;
		private System.Windows.Forms.SaveFileDialog saveFD;
	    private System.Windows.Forms.MenuItem mnuSave;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuNodesMgr;
        private System.Windows.Forms.MenuItem mnuResponseMgr;
		private System.Windows.Forms.ToolBarButton sep1;
        private System.Windows.Forms.ToolBarButton btnNewProj;
		private System.Windows.Forms.ToolBarButton btnOpenProj;
	    private System.Windows.Forms.ToolBarButton btnSaveProj;
		private System.Windows.Forms.ToolBarButton btnNewNode;
	    private System.Windows.Forms.ToolBarButton btnEditNode;
        private System.Windows.Forms.ToolBarButton btnRemNode;
		private System.Windows.Forms.ToolBarButton sep2;
	    private System.Windows.Forms.ToolBarButton btnNewRsp;
        private System.Windows.Forms.ToolBarButton btnEditRsp;
        private System.Windows.Forms.ToolBarButton btnRemRsp;
		private System.Windows.Forms.ToolBarButton sep3;
        private System.Windows.Forms.ToolBarButton btnAddVar;
		private System.Windows.Forms.ToolBarButton sep4;
		private System.Windows.Forms.ToolBarButton btnHelp;
        private System.Windows.Forms.MenuItem mnuAddResponse;
        private System.Windows.Forms.MenuItem mnuEditResponse;
		private System.Windows.Forms.MenuItem mnuRemResponse;
		private System.Windows.Forms.MenuItem mnuAddNode;
		private System.Windows.Forms.MenuItem mnuEditNode;
		private System.Windows.Forms.MenuItem mnuRemNode;
		private System.Windows.Forms.MenuItem mnuAddVar;
		private System.Windows.Forms.MenuItem mnuNewVar;
        private System.Windows.Forms.ToolBarButton btnDebug;
		private System.Windows.Forms.ToolBarButton sep5;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuDebug;
        private System.Windows.Forms.MenuItem mnuOptions;
		private System.Windows.Forms.MenuItem mnuAboutStudio;
		private System.Windows.Forms.MenuItem mnuHelpContents;
		private System.Windows.Forms.Panel MainPanel;
		public System.Windows.Forms.ImageList imgLine;
        private System.Windows.Forms.ToolBarButton btnChat;
        private System.Windows.Forms.MenuItem mnuBotChat;
		private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem mnuLogger;
		private System.Windows.Forms.MenuItem mnuActionResponse;
		private System.Windows.Forms.MenuItem mnuActionNode;
		private System.Windows.Forms.MenuItem mnuActionVariable;
		private frmStartUp fStartUp;
		/// <summary>
		/// Panel coordinates of the last right-click in MainPanel. Every "new node" command without
		/// an explicit position places the node here, so the default of 150,150 is used until the
		/// user right-clicks.
		/// </summary>
		private Point right_click_Point = new Point(150,150);
		private Point left_click_Point = new Point(150, 150);
		private System.Windows.Forms.MenuItem mnuNewButton;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// ID of the selected node, or "" when no node is selected.
		/// </summary>
		string selNode = "";
		/// <summary>
		/// ID of the selected response line, or "" when none is selected. The click handlers keep
		/// at most one of selNode and selLine set.
		/// </summary>
		string selLine ="";
		/// <summary>
		/// Path of the .bot file being edited. "" means the bot has no file yet, so SaveProj will
		/// ask for one.
		/// </summary>
		string botPath = "";
		
		public frmMain(string botPath)
		{		
			// The startup form is shown before the components are built and stays open until the
			// project has been created or loaded.
			fStartUp =  new frmStartUp();
			fStartUp.Show();
			
			InitializeComponent();
			SetMenuIcons();
			this.botPath = botPath;
					
			// A non-empty path loads that file straight away, because the empty panel lets
			// OpenProj skip its dialog. An empty path starts a blank project instead.
			if (botPath!="") //Open Project
			{
				OpenProj();				
			}
			else
			{
				NewProj();			
				// On this branch the constructor blocks for three seconds, so the startup form
				// stays visible for at least that long before it closes.
				System.Threading.Thread.Sleep(3000);
			}
			
			fStartUp.Close();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.cMnu = new System.Windows.Forms.ContextMenu();
			this.mnuNewButton = new System.Windows.Forms.MenuItem();
			this.cmnuNewResponse = new System.Windows.Forms.MenuItem();
			this.mnuNewVar = new System.Windows.Forms.MenuItem();
			this.mainMnu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuNew = new System.Windows.Forms.MenuItem();
			this.mnuOpen = new System.Windows.Forms.MenuItem();
			this.mnuSave = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuResponseMgr = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.mnuNodesMgr = new System.Windows.Forms.MenuItem();
			this.menuItem26 = new System.Windows.Forms.MenuItem();
			this.mnuVariables = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuLogger = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.mnuActionResponse = new System.Windows.Forms.MenuItem();
			this.mnuAddResponse = new System.Windows.Forms.MenuItem();
			this.mnuEditResponse = new System.Windows.Forms.MenuItem();
			this.mnuRemResponse = new System.Windows.Forms.MenuItem();
			this.menuItem24 = new System.Windows.Forms.MenuItem();
			this.mnuActionNode = new System.Windows.Forms.MenuItem();
			this.mnuAddNode = new System.Windows.Forms.MenuItem();
			this.mnuEditNode = new System.Windows.Forms.MenuItem();
			this.mnuRemNode = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.mnuActionVariable = new System.Windows.Forms.MenuItem();
			this.mnuAddVar = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuBotChat = new System.Windows.Forms.MenuItem();
			this.mnuDebug = new System.Windows.Forms.MenuItem();
			this.mnuOptions = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.mnuHelpContents = new System.Windows.Forms.MenuItem();
			this.mnuAboutStudio = new System.Windows.Forms.MenuItem();
			this.tBar = new System.Windows.Forms.ToolBar();
			this.btnNewProj = new System.Windows.Forms.ToolBarButton();
			this.btnOpenProj = new System.Windows.Forms.ToolBarButton();
			this.btnSaveProj = new System.Windows.Forms.ToolBarButton();
			this.sep1 = new System.Windows.Forms.ToolBarButton();
			this.btnNewNode = new System.Windows.Forms.ToolBarButton();
			this.btnEditNode = new System.Windows.Forms.ToolBarButton();
			this.btnRemNode = new System.Windows.Forms.ToolBarButton();
			this.sep2 = new System.Windows.Forms.ToolBarButton();
			this.btnNewRsp = new System.Windows.Forms.ToolBarButton();
			this.btnEditRsp = new System.Windows.Forms.ToolBarButton();
			this.btnRemRsp = new System.Windows.Forms.ToolBarButton();
			this.sep3 = new System.Windows.Forms.ToolBarButton();
			this.btnAddVar = new System.Windows.Forms.ToolBarButton();
			this.sep4 = new System.Windows.Forms.ToolBarButton();
			this.btnDebug = new System.Windows.Forms.ToolBarButton();
			this.btnChat = new System.Windows.Forms.ToolBarButton();
			this.sep5 = new System.Windows.Forms.ToolBarButton();
			this.btnHelp = new System.Windows.Forms.ToolBarButton();
			this.imgList = new System.Windows.Forms.ImageList(this.components);
			this.openFD = new System.Windows.Forms.OpenFileDialog();
			this.saveFD = new System.Windows.Forms.SaveFileDialog();
			this.imgLine = new System.Windows.Forms.ImageList(this.components);
			this.MainPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// cMnu
			// 
			this.cMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.mnuNewButton,
																				 this.cmnuNewResponse,
																				 this.mnuNewVar});
			// 
			// mnuNewButton
			// 
			this.mnuNewButton.Index = 0;
			this.mnuNewButton.OwnerDraw = true;
			this.mnuNewButton.Text = "New Node";
			this.mnuNewButton.Click += new System.EventHandler(this.mnuNewButton_Click);
			// 
			// cmnuNewResponse
			// 
			this.cmnuNewResponse.Index = 1;
			this.cmnuNewResponse.OwnerDraw = true;
			this.cmnuNewResponse.Text = "New Response";
			this.cmnuNewResponse.Click += new System.EventHandler(this.cmnuNewResponse_Click);
			// 
			// mnuNewVar
			// 
			this.mnuNewVar.Index = 2;
			this.mnuNewVar.OwnerDraw = true;
			this.mnuNewVar.Text = "New Variable";
			this.mnuNewVar.Click += new System.EventHandler(this.mnuNewVar_Click);
			// 
			// mainMnu
			// 
			this.mainMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.menuItem1,
																					this.menuItem7,
																					this.menuItem12,
																					this.menuItem2,
																					this.menuItem20});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuNew,
																					  this.mnuOpen,
																					  this.mnuSave,
																					  this.menuItem11,
																					  this.mnuExit});
			this.menuItem1.Text = "&File";
			// 
			// mnuNew
			// 
			this.mnuNew.Index = 0;
			this.mnuNew.OwnerDraw = true;
			this.mnuNew.Text = "New";
			this.mnuNew.Click += new System.EventHandler(this.mnuNew_Click);
			// 
			// mnuOpen
			// 
			this.mnuOpen.Index = 1;
			this.mnuOpen.OwnerDraw = true;
			this.mnuOpen.Text = "Open";
			this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
			// 
			// mnuSave
			// 
			this.mnuSave.Index = 2;
			this.mnuSave.OwnerDraw = true;
			this.mnuSave.Text = "Save";
			this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 3;
			this.menuItem11.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 4;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuResponseMgr,
																					  this.menuItem25,
																					  this.mnuNodesMgr,
																					  this.menuItem26,
																					  this.mnuVariables,
																					  this.menuItem3,
																					  this.mnuLogger});
			this.menuItem7.Text = "&Tools";
			// 
			// mnuResponseMgr
			// 
			this.mnuResponseMgr.Index = 0;
			this.mnuResponseMgr.OwnerDraw = true;
			this.mnuResponseMgr.Text = "Response Manger";
			this.mnuResponseMgr.Click += new System.EventHandler(this.mnuResponseMgr_Click);
			// 
			// menuItem25
			// 
			this.menuItem25.Index = 1;
			this.menuItem25.Text = "-";
			// 
			// mnuNodesMgr
			// 
			this.mnuNodesMgr.Index = 2;
			this.mnuNodesMgr.OwnerDraw = true;
			this.mnuNodesMgr.Text = "Nodes Manager";
			this.mnuNodesMgr.Click += new System.EventHandler(this.mnuNodesMgr_Click);
			// 
			// menuItem26
			// 
			this.menuItem26.Index = 3;
			this.menuItem26.Text = "-";
			// 
			// mnuVariables
			// 
			this.mnuVariables.Index = 4;
			this.mnuVariables.OwnerDraw = true;
			this.mnuVariables.Text = "Variable Manager";
			this.mnuVariables.Click += new System.EventHandler(this.mnuVariables_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "-";
			// 
			// mnuLogger
			// 
			this.mnuLogger.Index = 6;
			this.mnuLogger.Text = "Log editor";
			this.mnuLogger.Click += new System.EventHandler(this.mnuLogger_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 2;
			this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuActionResponse,
																					   this.menuItem24,
																					   this.mnuActionNode,
																					   this.menuItem15,
																					   this.mnuActionVariable});
			this.menuItem12.Text = "&Action";
			// 
			// mnuActionResponse
			// 
			this.mnuActionResponse.Index = 0;
			this.mnuActionResponse.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.mnuAddResponse,
																							  this.mnuEditResponse,
																							  this.mnuRemResponse});
			this.mnuActionResponse.Text = "Response";
			// 
			// mnuAddResponse
			// 
			this.mnuAddResponse.Index = 0;
			this.mnuAddResponse.OwnerDraw = true;
			this.mnuAddResponse.Text = "Add Response";
			this.mnuAddResponse.Click += new System.EventHandler(this.mnuAddResponse_Click);
			// 
			// mnuEditResponse
			// 
			this.mnuEditResponse.Index = 1;
			this.mnuEditResponse.OwnerDraw = true;
			this.mnuEditResponse.Text = "Edit Response";
			this.mnuEditResponse.Click += new System.EventHandler(this.mnuEditResponse_Click);
			// 
			// mnuRemResponse
			// 
			this.mnuRemResponse.Index = 2;
			this.mnuRemResponse.OwnerDraw = true;
			this.mnuRemResponse.Text = "Remove Response";
			this.mnuRemResponse.Click += new System.EventHandler(this.mnuRemResponse_Click);
			// 
			// menuItem24
			// 
			this.menuItem24.Index = 1;
			this.menuItem24.Text = "-";
			// 
			// mnuActionNode
			// 
			this.mnuActionNode.Index = 2;
			this.mnuActionNode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mnuAddNode,
																						  this.mnuEditNode,
																						  this.mnuRemNode});
			this.mnuActionNode.Text = "Node";
			// 
			// mnuAddNode
			// 
			this.mnuAddNode.Index = 0;
			this.mnuAddNode.OwnerDraw = true;
			this.mnuAddNode.Text = "Add Node";
			this.mnuAddNode.Click += new System.EventHandler(this.mnuAddNode_Click);
			// 
			// mnuEditNode
			// 
			this.mnuEditNode.Index = 1;
			this.mnuEditNode.OwnerDraw = true;
			this.mnuEditNode.Text = "Edit Node";
			this.mnuEditNode.Click += new System.EventHandler(this.mnuEditNode_Click);
			// 
			// mnuRemNode
			// 
			this.mnuRemNode.Index = 2;
			this.mnuRemNode.OwnerDraw = true;
			this.mnuRemNode.Text = "Remove Node";
			this.mnuRemNode.Click += new System.EventHandler(this.mnuRemNode_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 3;
			this.menuItem15.Text = "-";
			// 
			// mnuActionVariable
			// 
			this.mnuActionVariable.Index = 4;
			this.mnuActionVariable.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.mnuAddVar});
			this.mnuActionVariable.Text = "Variable";
			// 
			// mnuAddVar
			// 
			this.mnuAddVar.Index = 0;
			this.mnuAddVar.OwnerDraw = true;
			this.mnuAddVar.Text = "Add Variable";
			this.mnuAddVar.Click += new System.EventHandler(this.mnuAddVar_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuBotChat,
																					  this.mnuDebug,
																					  this.mnuOptions});
			this.menuItem2.Text = "Bot";
			// 
			// mnuBotChat
			// 
			this.mnuBotChat.Index = 0;
			this.mnuBotChat.OwnerDraw = true;
			this.mnuBotChat.Text = "Chat with Bot";
			this.mnuBotChat.Click += new System.EventHandler(this.mnuBotChat_Click);
			// 
			// mnuDebug
			// 
			this.mnuDebug.Index = 1;
			this.mnuDebug.OwnerDraw = true;
			this.mnuDebug.Text = "&Debug Bot";
			this.mnuDebug.Click += new System.EventHandler(this.mnuDebug_Click);
			// 
			// mnuOptions
			// 
			this.mnuOptions.Index = 2;
			this.mnuOptions.OwnerDraw = true;
			this.mnuOptions.Text = "Bot Options";
			this.mnuOptions.Click += new System.EventHandler(this.mnuOptions_Click);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 4;
			this.menuItem20.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuHelpContents,
																					   this.mnuAboutStudio});
			this.menuItem20.Text = "&Help";
			// 
			// mnuHelpContents
			// 
			this.mnuHelpContents.Index = 0;
			this.mnuHelpContents.OwnerDraw = true;
			this.mnuHelpContents.Text = "Help contents";
			// 
			// mnuAboutStudio
			// 
			this.mnuAboutStudio.Index = 1;
			this.mnuAboutStudio.Text = "About Bot Studio";
			this.mnuAboutStudio.Click += new System.EventHandler(this.mnuAboutStudio_Click);
			// 
			// tBar
			// 
			this.tBar.AutoSize = false;
			this.tBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					this.btnNewProj,
																					this.btnOpenProj,
																					this.btnSaveProj,
																					this.sep1,
																					this.btnNewNode,
																					this.btnEditNode,
																					this.btnRemNode,
																					this.sep2,
																					this.btnNewRsp,
																					this.btnEditRsp,
																					this.btnRemRsp,
																					this.sep3,
																					this.btnAddVar,
																					this.sep4,
																					this.btnDebug,
																					this.btnChat,
																					this.sep5,
																					this.btnHelp});
			this.tBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.tBar.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tBar.DropDownArrows = true;
			this.tBar.ImageList = this.imgList;
			this.tBar.Location = new System.Drawing.Point(0, 0);
			this.tBar.Name = "tBar";
			this.tBar.ShowToolTips = true;
			this.tBar.Size = new System.Drawing.Size(406, 28);
			this.tBar.TabIndex = 1;
			this.tBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tBar_ButtonClick);
			// 
			// btnNewProj
			// 
			this.btnNewProj.ImageIndex = 16;
			this.btnNewProj.Name = "btnNewProj";
			this.btnNewProj.ToolTipText = "New Bot";
			// 
			// btnOpenProj
			// 
			this.btnOpenProj.ImageIndex = 4;
			this.btnOpenProj.Name = "btnOpenProj";
			this.btnOpenProj.ToolTipText = "Open Bot";
			// 
			// btnSaveProj
			// 
			this.btnSaveProj.ImageIndex = 2;
			this.btnSaveProj.Name = "btnSaveProj";
			this.btnSaveProj.ToolTipText = "Save Bot";
			// 
			// sep1
			// 
			this.sep1.Name = "sep1";
			this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnNewNode
			// 
			this.btnNewNode.ImageIndex = 15;
			this.btnNewNode.Name = "btnNewNode";
			this.btnNewNode.ToolTipText = "New Node";
			// 
			// btnEditNode
			// 
			this.btnEditNode.ImageIndex = 19;
			this.btnEditNode.Name = "btnEditNode";
			this.btnEditNode.ToolTipText = "Node Properties";
			// 
			// btnRemNode
			// 
			this.btnRemNode.ImageIndex = 6;
			this.btnRemNode.Name = "btnRemNode";
			this.btnRemNode.ToolTipText = "Remove Node";
			// 
			// sep2
			// 
			this.sep2.Name = "sep2";
			this.sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnNewRsp
			// 
			this.btnNewRsp.ImageIndex = 20;
			this.btnNewRsp.Name = "btnNewRsp";
			this.btnNewRsp.ToolTipText = "New Response";
			// 
			// btnEditRsp
			// 
			this.btnEditRsp.ImageIndex = 31;
			this.btnEditRsp.Name = "btnEditRsp";
			this.btnEditRsp.ToolTipText = "Response Properties";
			// 
			// btnRemRsp
			// 
			this.btnRemRsp.ImageIndex = 10;
			this.btnRemRsp.Name = "btnRemRsp";
			this.btnRemRsp.ToolTipText = "Remove Response";
			// 
			// sep3
			// 
			this.sep3.Name = "sep3";
			this.sep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnAddVar
			// 
			this.btnAddVar.ImageIndex = 5;
			this.btnAddVar.Name = "btnAddVar";
			this.btnAddVar.ToolTipText = "Add Variable";
			// 
			// sep4
			// 
			this.sep4.Name = "sep4";
			this.sep4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnDebug
			// 
			this.btnDebug.ImageIndex = 28;
			this.btnDebug.Name = "btnDebug";
			this.btnDebug.ToolTipText = "Test/Debug Bot";
			// 
			// btnChat
			// 
			this.btnChat.ImageIndex = 0;
			this.btnChat.Name = "btnChat";
			this.btnChat.ToolTipText = "Chat with Bot";
			// 
			// sep5
			// 
			this.sep5.Name = "sep5";
			this.sep5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnHelp
			// 
			this.btnHelp.ImageIndex = 13;
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.ToolTipText = "Help";
			this.btnHelp.Visible = false;
			// 
			// imgList
			// 
			this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
			this.imgList.TransparentColor = System.Drawing.Color.Transparent;
			this.imgList.Images.SetKeyName(0, "");
			this.imgList.Images.SetKeyName(1, "");
			this.imgList.Images.SetKeyName(2, "");
			this.imgList.Images.SetKeyName(3, "");
			this.imgList.Images.SetKeyName(4, "");
			this.imgList.Images.SetKeyName(5, "");
			this.imgList.Images.SetKeyName(6, "");
			this.imgList.Images.SetKeyName(7, "");
			this.imgList.Images.SetKeyName(8, "");
			this.imgList.Images.SetKeyName(9, "");
			this.imgList.Images.SetKeyName(10, "");
			this.imgList.Images.SetKeyName(11, "");
			this.imgList.Images.SetKeyName(12, "");
			this.imgList.Images.SetKeyName(13, "");
			this.imgList.Images.SetKeyName(14, "");
			this.imgList.Images.SetKeyName(15, "");
			this.imgList.Images.SetKeyName(16, "");
			this.imgList.Images.SetKeyName(17, "");
			this.imgList.Images.SetKeyName(18, "");
			this.imgList.Images.SetKeyName(19, "");
			this.imgList.Images.SetKeyName(20, "");
			this.imgList.Images.SetKeyName(21, "");
			this.imgList.Images.SetKeyName(22, "");
			this.imgList.Images.SetKeyName(23, "");
			this.imgList.Images.SetKeyName(24, "");
			this.imgList.Images.SetKeyName(25, "");
			this.imgList.Images.SetKeyName(26, "");
			this.imgList.Images.SetKeyName(27, "");
			this.imgList.Images.SetKeyName(28, "");
			this.imgList.Images.SetKeyName(29, "");
			this.imgList.Images.SetKeyName(30, "");
			this.imgList.Images.SetKeyName(31, "");
			this.imgList.Images.SetKeyName(32, "");
			this.imgList.Images.SetKeyName(33, "");
			this.imgList.Images.SetKeyName(34, "left.bmp");
			// 
			// imgLine
			// 
			this.imgLine.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLine.ImageStream")));
			this.imgLine.TransparentColor = System.Drawing.Color.Transparent;
			this.imgLine.Images.SetKeyName(0, "");
			this.imgLine.Images.SetKeyName(1, "");
			this.imgLine.Images.SetKeyName(2, "");
			this.imgLine.Images.SetKeyName(3, "");
			this.imgLine.Images.SetKeyName(4, "left.bmp");
			// 
			// MainPanel
			// 
			this.MainPanel.AutoScroll = true;
			this.MainPanel.AutoScrollMargin = new System.Drawing.Size(100, 100);
			this.MainPanel.AutoScrollMinSize = new System.Drawing.Size(100, 100);
			this.MainPanel.BackColor = System.Drawing.Color.RoyalBlue;
			this.MainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MainPanel.ContextMenu = this.cMnu;
			this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainPanel.Location = new System.Drawing.Point(0, 28);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(406, 357);
			this.MainPanel.TabIndex = 2;
			this.MainPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
			// 
			// frmMain
			// 
			this.AllowDrop = true;
			this.AutoScrollMargin = new System.Drawing.Size(10, 10);
			this.ClientSize = new System.Drawing.Size(406, 385);
			this.Controls.Add(this.MainPanel);
			this.Controls.Add(this.tBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMnu;
			this.Name = "frmMain";
			this.Text = "Bot Studio";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Gives each owner-drawn menu item an image from imgList, selected by index string. Each
		/// item uses the same index as its toolbar button, so mnuNew and btnNewProj both use 16,
		/// and mnuAddNode, the context item mnuNewButton and btnNewNode all use 15.
		/// </summary>
		private void SetMenuIcons()
		{
			this._menuImages = new MenuImage(this.components);
			this._menuImages.ImageList = this.imgList;
			this._menuImages.SetMenuImage(this.mnuNew,"16");			
			this._menuImages.SetMenuImage(this.mnuOpen,"4");					
			this._menuImages.SetMenuImage(this.mnuSave,"2");								
			this._menuImages.SetMenuImage(this.mnuResponseMgr,"26");		
			this._menuImages.SetMenuImage(this.mnuNodesMgr,"32");		
			this._menuImages.SetMenuImage(this.mnuVariables,"33");				
			this._menuImages.SetMenuImage(this.mnuLogger,"29");											
			this._menuImages.SetMenuImage(this.mnuAddResponse,"20");		
			this._menuImages.SetMenuImage(this.mnuEditResponse,"31");		
			this._menuImages.SetMenuImage(this.mnuRemResponse,"10");													
			this._menuImages.SetMenuImage(this.mnuAddNode,"15");			
			this._menuImages.SetMenuImage(this.mnuEditNode,"19");			
			this._menuImages.SetMenuImage(this.mnuRemNode,"6");																
			this._menuImages.SetMenuImage(this.mnuAddVar,"5");																			
			this._menuImages.SetMenuImage(this.mnuBotChat,"0");			
			this._menuImages.SetMenuImage(this.mnuDebug,"28");				
			this._menuImages.SetMenuImage(this.mnuOptions,"30");																											
			this._menuImages.SetMenuImage(this.mnuHelpContents,"11");																											
			this._menuImages.SetMenuImage(this.mnuNewButton,"15");																											
			this._menuImages.SetMenuImage(this.cmnuNewResponse,"20");																											
			this._menuImages.SetMenuImage(this.mnuNewVar,"5");																											


		}
		
		//Custom Button with image 
		private void customBtn_ExMouseUp(object sender, System.Windows.Forms.MouseEventArgs e, string ID)
		{
		}

		private void customBtn_ExMouseDown(object sender, System.Windows.Forms.MouseEventArgs e, string ID)
		{
		}

		/// <summary>
		/// Runs while a node is dragged. NodeLocation is stored relative to the unscrolled panel
		/// origin, so it stays valid whatever the scroll position.
		/// </summary>
		private void customBtn_ExMouseMove(object sender, System.Windows.Forms.MouseEventArgs e, string ID)
		{
			CtlNode n = DataSource.GetNode(ID);
			if (n != null)
				n.NodeLocation = new System.Drawing.Point(n.Location.X - MainPanel.AutoScrollPosition.X,n.Location.Y-MainPanel.AutoScrollPosition.Y);
		}
		
		

		/// <summary>
		/// Any mouse press on the empty panel clears the selection. A right press also records the
		/// point where the context menu's New Node will place its node.
		/// </summary>
		private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				this.right_click_Point = new Point(e.X,e.Y);
			unselectAll();
		}
		
		
		/// <summary>
		/// Builds the drawn line for a response and registers it. A response with an empty id gets
		/// a fresh one from DataSource.NewResponse, while one loaded from a file keeps its id. The
		/// stored line is the one the click, remove and edit handlers identify by ID.
		/// </summary>
		private Line NewLine(Response response)
		{			
			Line l = new Line(response, MainPanel);
			
			string strID = response.id;
			
			if (strID == "")
			  strID = DataSource.NewResponse();
			
			l.ID = strID;

			l.draw(this.MainPanel);
			DataSource.Responses[strID] = l;
			
			l.Click += new Line.LineClick(Line_Click);
			l.Remove += new Line.removeResponse(Line_Remove);
			l.Edit += new Line.editResponse(Line_Edit);
			DataSource.BotChanged = true;
			return l;
		}

		private void mnuNewButton_Click(object sender, System.EventArgs e)
		{
			this.NewNode(new Node("","", this.right_click_Point));
		}

		/// <summary>
		/// Creates the node control, adds it to DataSource.Nodes and to the panel, and wires its
		/// events to this form. Name and ID are both set to the same ID, and adjustLine relies on
		/// that when it copies n.Name into a response.
		/// </summary>
		private CtlNode NewNode(Node node)
		{
			//create new node
			CtlNode n = new CtlNode(node);

			n.Location = node.Location;

			string strID = node.ID;
						
			// Only brand-new nodes get an ID here and have their MoveToRoot/MoveToBase flags set
			// from the bot type: false for QABot, true otherwise. Nodes read from a file keep the
			// ID and flags they were saved with.
			if (strID == "")
			{
				strID = DataSource.NewNode();
                if (DataSource.botOptions.botType == BotOptions.BotType.QABot) //user bots
                {
                    node.MoveToRoot = false;
                    node.MoveToBase = false;
                }
                else
                {
                    node.MoveToRoot = true;
                    node.MoveToBase = true;
                }
			}

			n.Name = strID;
			n.ID = strID;

			// The ID must not already be in Nodes; a duplicate key would make this Add fail before
			// the control reaches the panel.
			DataSource.Nodes.Add(strID,n);		
			
			n.ExClick +=new CtlNode.exClick(customBtn_ExClick);
			n.ExMouseMove +=new CtlNode.exMouseMove(customBtn_ExMouseMove);
			n.ExMouseDown +=new CtlNode.exMouseDown(customBtn_ExMouseDown);
			n.ExMouseUp +=new CtlNode.exMouseUp(customBtn_ExMouseUp);			
			n.RemoveNode +=new CtlNode.removeNode(customBtn_RemoveNode);
			n.EditNode += new CtlNode.editNode(customBtn_EditNode);
			n.AddResponse +=new CtlNode.addResponse(customBtn_AddResponse);
			
			MainPanel.Controls.Add(n);
			DataSource.BotChanged = true;
			// Same scroll correction as customBtn_ExMouseMove, so a node created while the panel
			// is scrolled stores its unscrolled position.
			n.NodeLocation = new Point(n.Location.X - MainPanel.AutoScrollPosition.X, n.Location.Y - MainPanel.AutoScrollPosition.Y);
			return n;
		}
		
		/// <summary>
		/// Restores the normal colour of whichever node or line is selected and clears both
		/// selection IDs. A selected ID that is no longer in DataSource is simply dropped.
		/// </summary>
		public void unselectAll()
		{	
			if (selNode != "")
			{
				CtlNode n = DataSource.GetNode(selNode);
				if (n != null)
				  n.resetColor();
				selNode = "";
			}
			if(selLine != "")
			{
				Line l = DataSource.Responses[selLine] as Line;
				if (l!= null)
				  l.resetColor();
				selLine = "";
			}
		}


		private void Line_Click(object sender, System.EventArgs e, string ID)
		{
			// When no line was selected, any selected node is deselected. When a line was
			// selected, selNode is already empty, so only the old line is recoloured before the
			// new ID is stored.
			if (selLine == "")
			{
				if (selNode!="")
				{
					CtlNode n = DataSource.GetNode(selNode);
					if (n != null)
					  n.resetColor();
					selNode = "";
				}
			}
			else
			{
				Line l1 = DataSource.Responses[selLine] as Line;
				l1.resetColor();
			}
			selLine = ID;
		}
		
		private void customBtn_ExClick(object sender, System.EventArgs e, string ID)
		{
			NodeSelected(ID);
		}
	
		/// <summary>
		/// Mirror of Line_Click for nodes. Clicking the node that is already selected leaves its
		/// colour alone, while any previously selected line or other node is recoloured.
		/// </summary>
		public void NodeSelected(string ID)
		{
			if (selNode == "")
			{
				if (selLine != "")
				{
					Line l = DataSource.GetResponse(selLine) as Line;
					if ( l!= null)
					  l.resetColor();
					selLine = "";				
				}
			}
			else
			{
				if (selNode!= ID) 
				{
					CtlNode n = DataSource.GetNode(selNode);
					if (n!= null)
						n.resetColor();
				}
			}
			selNode = ID;
		}

		private void cmnuNewResponse_Click(object sender, System.EventArgs e)
		{
			NewResponse();
		}
		
		/// <summary>
		/// frmResponse reads its input from Tag: nothing here, a node ID in customBtn_AddResponse,
		/// a BLog in AddResponse and the current Response in EditResponse. When it returns OK, its
		/// Tag holds the resulting Response.
		/// </summary>
		public void NewResponse()
		{
			frmResponse f = new frmResponse();
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				Response r = (Response)f.Tag;	
				adjustLine(r,null);
			}			
		}
		
		/// <summary>
		/// Resolves a response's endpoints before it is drawn. The literal "New Node" in FromNode
		/// or ToNode creates a node: the source at the last right-click point, the target 150
		/// pixels right and down from the source. With the default point 150,150 the target lands
		/// at 300,300.
		/// </summary>
		private void adjustLine(Response response,Line line)
		{
			CtlNode n1;
			if (response.FromNode == "New Node")
			{
				n1 = NewNode(new Node("","", this.right_click_Point));
			}
			else
				n1 = DataSource.GetNode(response.FromNode);

			CtlNode n2;
			if (response.ToNode == "New Node")
			{
				n2 = NewNode(new Node("","",new Point(n1.Location.X + 150, n1.Location.Y + 150)));
			}
			else
				n2 = DataSource.Nodes[response.ToNode];
			
			// The endpoint names are replaced with real node IDs, so the "New Node" marker never
			// stays in a stored response.
			response.FromNode = n1.Name;
			response.ToNode = n2.Name;
			// A null line means a new response, which gets a new line. Otherwise the existing line
			// is redrawn from its updated response.
			if (line == null)
			{
				NewLine(response);
			}
			else
			{
				line.reset();
			}
			DataSource.BotChanged = true;
		}

		private void Line_Edit(string lineID)
		{
			//edit response
			EditResponse(lineID);
		}

		/// <summary>
		/// The edited Response is written back onto the same line, and adjustLine then runs with
		/// that line, so editing never creates a second line.
		/// </summary>
		public void EditResponse(string lineID)
		{
			frmResponse f = new frmResponse();
			Line l = DataSource.Responses[lineID];
			f.Tag = l.response;
			
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				l.response = (Response)f.Tag;
				adjustLine(l.response,l); 				
				DataSource.BotChanged = true;
			}
		}

		private void mnuVariables_Click(object sender, System.EventArgs e)
		{
			frmVariables v = new frmVariables();
			v.ShowDialog(this);
			DataSource.BotChanged = true;
		}

		/// <summary>
		/// Only takes the ID out of the response table and selection. It also handles the Line's
		/// own Remove event, which is raised from the line object itself.
		/// </summary>
		private void Line_Remove(string ID)
		{
			DataSource.Responses.Remove(ID);
			if (selLine == ID)
				selLine = "";
			DataSource.BotChanged = true;
		}

		/// <summary>
		/// RemoveLine is called on the line object first, and then its ID is removed from
		/// DataSource.Responses and the selection.
		/// </summary>
		public void RemoveResponse(string ID)
		{
			Line l = DataSource.Responses[ID] as Line;
			l.RemoveLine();
			Line_Remove(ID);
			DataSource.BotChanged = true;
		}

		private void customBtn_RemoveNode(string ID)
		{
			RemoveNode(ID);
		}

		/// <summary>
		/// Tears down the node control, takes it off the panel and drops its ID from
		/// DataSource.Nodes and from the selection.
		/// </summary>
		private void RemoveNode(string ID)
		{
			CtlNode n = DataSource.Nodes[ID] as CtlNode;
			n.Remove();
			MainPanel.Controls.Remove(n);
			DataSource.Nodes.Remove(ID);
			if (selNode == ID)
				selNode = "";
			DataSource.BotChanged = true;
		}



		/// <summary>
		/// Returns false without changing anything when the user cancels the save prompt or the
		/// save fails. On success it empties all DataSource tables, leaving one variable named
		/// Response with an empty value, and resets the options, the file path and the changed
		/// flag.
		/// </summary>
		private bool NewProj()
		{
			if (applyChanges())
			{
				DataSource.Variables.Clear();
				DataSource.Variables.Add("Response","");
				DataSource.Nodes.Clear();
				DataSource.Responses.Clear();
				selLine = string.Empty;
				selNode = string.Empty;
							
				// Disposing a node or line control also takes it off the panel.
				while (MainPanel.Controls.Count>0)
				{
					MainPanel.Controls[0].Dispose();
				}
				DataSource.botOptions = new BotOptions();
				this.botPath = "";
				DataSource.BotChanged = false;
				return true;
			}
			else
				return false;

		}
		
		
		/// <summary>
		/// Returns true when it is fine to discard the current bot: nothing changed, the user
		/// answered No, or Yes and the save succeeded. Cancel, or a Yes whose save fails or is
		/// cancelled, returns false.
		/// </summary>
		private bool applyChanges()
		{
			if (DataSource.BotChanged)
			{
				DialogResult dr = MessageBox.Show(this, "Do you want to save the changes made to BOT", Application.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (dr == DialogResult.Yes)
					return SaveProj();
				else
				{
					if (dr == DialogResult.Cancel)
						return false;
					else
						return true;
				}
			}
			else
				return true;
		}


		private void OpenProj()
		{            
            // Shortcut taken when the constructor is given a path: the panel is still empty, so
            // the file is read without a prompt or dialog.
            if (this.botPath != "" && MainPanel.Controls.Count < 1)
            {                
                this._open();
                return;
            }
			// A normal open first clears the current project, which may ask to save it. If the
			// user cancels there or in the file dialog, nothing more happens.
			if (NewProj())
			{
				openFD.Filter = "Bot Files (*.bot)|*.bot";
			
				if (openFD.ShowDialog(this) == DialogResult.OK)
				{
					this.botPath = openFD.FileName;				
					this._open();
				}
			}
		}

        private void _open()
        {
            try
            {
                // Loads the file into DataSource: settings, then variables, then nodes, then
                // response lines.
                BotFile bf = BotFile.Read(this.botPath);
                DataSource.botOptions = bf.BotSettings;
                //bind all variables
                for (int i = 0; i < bf.Variables.Count; i++)
                {
                    // Written through the indexer, so a name already present, such as the Response
                    // entry NewProj adds, is overwritten rather than added twice.
                    DataSource.Variables[bf.Variables[i].varName] = bf.Variables[i].varValue;
                }

                //draw all the nodes				
                MainPanel.SuspendLayout();
                for (int i = 0; i < bf.Nodes.Count; i++)
                {
                    NewNode(bf.Nodes[i]);
                }

                // Lines are created after every node, so each node a response names is already in
                // DataSource.Nodes when its line is built.
                for (int i = 0; i < bf.Responses.Count; i++)
                {
                    NewLine(bf.Responses[i]);
                }
                // Building the nodes and lines set BotChanged, so it is cleared here; a freshly
                // opened bot counts as unchanged.
                DataSource.BotChanged = false;
                MainPanel.ResumeLayout();
            }
            catch (Exception ex)
            {
                // On failure the full exception text is shown, and the path is cleared so the next
                // save asks for a new file.
                MessageBox.Show(this, "Error opening file. " + ex, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.botPath = string.Empty;
            }
        }

		private bool SaveProj()
		{
			// With no path yet, a save dialog asks for one. If it is cancelled, botPath stays ""
			// and the method returns false without writing.
			if (botPath == "")
			{
				saveFD.Filter = "Bot Files (*.bot)|*.bot";
			
				if (saveFD.ShowDialog(this) == DialogResult.OK)
				{
					botPath = saveFD.FileName;
				}
			}

			if (botPath != "")
			{
				try
				{
					BotFile bf = new BotFile();
					
					//put all the nodes
					IDictionaryEnumerator en = DataSource.Nodes.GetEnumerator();
					
					while(en.MoveNext())
					{
						
						CtlNode n =(CtlNode) en.Value;
						// sortOutLines is called on every node just before its node data is copied
						// into the file.
						n.sortOutLines();
						bf.Nodes.Add(n.node);				
					}	
					
					en = DataSource.Responses.GetEnumerator();
					while (en.MoveNext())
						bf.Responses.Add(((Line)en.Value).response);
					
					en = DataSource.Variables.GetEnumerator();
					while (en.MoveNext())
						bf.Variables.Add(new Variable(en.Key.ToString(), en.Value.ToString()));
					
					bf.BotSettings = DataSource.botOptions;
					
					bf.Write(botPath);
					DataSource.BotChanged = false;
					return true;
				}
				catch (Exception ex)
				{
					// A write error shows only the message and returns false. BotChanged stays
					// set, so closing the window will prompt again.
					MessageBox.Show(this, "Error saving file. " + ex.Message, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			else
				return false;
		}
		
		private void mnuNew_Click(object sender, System.EventArgs e)
		{
			NewProj();
		}

		private void mnuOpen_Click(object sender, System.EventArgs e)
		{
			OpenProj();
		}
		

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuSave_Click(object sender, System.EventArgs e)
		{
			SaveProj();
		}

		private void mnuNodesMgr_Click(object sender, System.EventArgs e)
		{
			frmNodesMgr n = new frmNodesMgr();
			n.ShowDialog(this);
		}

		private void mnuResponseMgr_Click(object sender, System.EventArgs e)
		{
			frmResponseMgr  f = new frmResponseMgr(this);
			f.ShowDialog(this);
		}

		/// <summary>
		/// Toolbar dispatch compares the clicked button object. Edit and remove buttons do nothing
		/// while nothing of their kind is selected, and separators and the hidden Help button match
		/// no branch.
		/// </summary>
		private void tBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == this.btnNewProj)
				NewProj();
			else
				if (e.Button == this.btnOpenProj)
				OpenProj();
			else
				if (e.Button == this.btnSaveProj)
				SaveProj();
			else
				if (e.Button == this.btnNewNode)
					NewNode(new Node("","",this.right_click_Point));
			else
				if (e.Button == this.btnEditNode)
			{
				if (selNode != "")
					EditNode(this.selNode);
			}
			else
				if (e.Button == this.btnRemNode)
			{
				if (selNode != "")
				  	RemoveNode(selNode);
			}
			else
				if (e.Button == this.btnNewRsp)
				NewResponse();
			else
				if (e.Button == this.btnEditRsp)
			{
				if (selLine != "")
					EditResponse(this.selLine);
			}
			else
				if (e.Button == this.btnRemRsp)
			{
				if (selLine != "")
					RemoveResponse(selLine);
			}
			else 
				if (e.Button == this.btnAddVar)
        		    AddVar();
        	else
                if (e.Button == btnDebug)
                    Debug();
                else
                    if (e.Button == btnChat)
                        BotChat();
		}

		/// <summary>
		/// BotChanged is set whatever way the dialog is closed.
		/// </summary>
		private void EditNode(string ID)
		{
			frmEditNode f = new frmEditNode(ID, this);
			f.ShowDialog(this);
			DataSource.BotChanged = true;
		}

		private void AddVar()
		{	
			frmAddVar f = new frmAddVar();
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				string sVarName = ((Variable)f.Tag).varName;
				string sVarValue = ((Variable)f.Tag).varValue;
				// Goes through Add rather than the indexer, so adding a name that already exists
				// goes wherever the table's Add sends a duplicate key.
				DataSource.Variables.Add(sVarName,sVarValue);
				DataSource.BotChanged = true;
			}
		}

		private void mnuAddResponse_Click(object sender, System.EventArgs e)
		{
			NewResponse();
		}


		private void mnuEditResponse_Click(object sender, System.EventArgs e)
		{
			if (selLine != "")
				EditResponse(selLine);
		}

		private void mnuRemResponse_Click(object sender, System.EventArgs e)
		{
			if (selLine != "")
				RemoveResponse(selLine);
		}

		private void mnuAddNode_Click(object sender, System.EventArgs e)
		{
			this.NewNode(new Node("","",this.right_click_Point));
		}

		private void mnuEditNode_Click(object sender, System.EventArgs e)
		{
			if (this.selNode != "")
				EditNode(this.selNode);
		}

		private void mnuRemNode_Click(object sender, System.EventArgs e)
		{
			if (this.selNode != "")
				RemoveNode(this.selNode); 
		}

		private void mnuAddVar_Click(object sender, System.EventArgs e)
		{
			AddVar();	
		}

		private void mnuNewVar_Click(object sender, System.EventArgs e)
		{
			AddVar();
		}

		private void customBtn_EditNode(string ID)
		{
			EditNode(ID);
		}		
							
		/// <summary>
		/// The bot is saved first so that frmDebug gets the file just written. A cancelled or
		/// failed save opens nothing.
		/// </summary>
		private void Debug()
		{
			//run it in debug mode
			if (SaveProj()) 
			{
				if (botPath != "")
				{
					frmDebug d = new frmDebug(botPath);
					d.Show();
				}
			}									
		}

        /// <summary>
        /// Same save-first rule as Debug, but it opens frmChat on the saved file.
        /// </summary>
        private void BotChat()
        {
            //run it in chat mode
            if (SaveProj())
            {
                if (botPath != "")
                {
                    frmChat c = new frmChat(botPath);
                    c.Show();
                }
            }
        }

		private void mnuDebug_Click(object sender, System.EventArgs e)
		{
			Debug();
		}

		private void mnuOptions_Click(object sender, System.EventArgs e)
		{
			frmBotOptions bo = new frmBotOptions();
			bo.ShowDialog(this);
		}
		
		/// <summary>
		/// Closing is cancelled exactly when applyChanges returns false, so a cancelled prompt or a
		/// failed save keeps the editor open.
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!applyChanges())
				e.Cancel = true;
			else
				e.Cancel = false;
		}

		private void mnuAboutStudio_Click(object sender, System.EventArgs e)
		{
			MainPanel.AutoScroll = true;
			frmAbout f = new frmAbout();
			f.ShowDialog(this);
		}

		/// <summary>
		/// Raised by a node control. The node ID passed to frmResponse in Tag presumably becomes
		/// the start node of the new response.
		/// </summary>
		public void customBtn_AddResponse(string ID)
		{
			frmResponse f = new frmResponse();
			f.Tag = ID;

			if (f.ShowDialog(this) == DialogResult.OK)
			{
				Response r = (Response)f.Tag;	
				adjustLine(r,null);
				DataSource.BotChanged = true;
			}		
		}

        /// <summary>
        /// Public entry point that gives frmResponse a BLog in Tag. Any response created from it
        /// goes through adjustLine like other new responses.
        /// </summary>
        public void AddResponse(BLog blog)
        {
            frmResponse f = new frmResponse();         
            f.Tag = blog;
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                Response r = (Response)f.Tag;               
                adjustLine(r, null);
                DataSource.BotChanged = true;
            }
        }

        private void mnuBotChat_Click(object sender, EventArgs e)
        {
            BotChat();
        }

        private void mnuLogger_Click(object sender, EventArgs e)
        {
            // The log editor gets this form and the path of the bot just saved. If the save is
            // cancelled or fails, it does not open.
            if (SaveProj()) //make sure file is saved before we start
            {
                    frmBLog bl = new frmBLog(this,this.botPath);
                    bl.Show();              
            }           
        }
	}
}
