/*
 * A debugging chat window that runs the same send-and-reply loop as the plain chat form and also
 * highlights the bot's path on the designer's graph. The graph elements are looked up through
 * DataSource. Each NodeChangeEvent paints the reached node, or a response line and its target
 * node, in the debug colour and records the item in both CurrTrans and NodeChanges. Before each
 * send, ResetBotDebugging repaints every item recorded in CurrTrans with its normal colour and
 * keeps only the most recent node highlighted. When the chat ends or the window closes,
 * ReverseNodeChangeEvents resets every item in NodeChanges and the start node.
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
	/// Summary description for frmDebug.
	/// </summary>
	public class frmDebug : System.Windows.Forms.Form
	{
		private DorraRia.MyWebAssembly.Bot bot;
		private System.Windows.Forms.TextBox txtSend;
		private System.Windows.Forms.RichTextBox rtfChat;
		private System.Windows.Forms.Button cmdSend;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor overwrites this with the bot's file name, which then heads every reply
		/// and the window title.
		/// </summary>
		public string _nickname = "<bot> ";

		// To keep track of the node color Changes
		ArrayList NodeChanges	= new ArrayList();
		/// <summary>
		/// Holds the same Response and Node objects as NodeChanges, in arrival order.
		/// ResetBotDebugging repaints from this list and ReverseNodeChangeEvents uses the other.
		/// </summary>
		ArrayList CurrTrans		= new ArrayList();
		public frmDebug(string botPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			bot = new Bot(botPath);
			// Takes the text after the last backslash and drops the last four characters (a dot
			// and a three-letter extension). For example, "C:\bots\Greeter.bot" gives start 8 and
			// length 19-7-5 = 7, which is "Greeter". With no backslash, LastIndexOf returns -1, so
			// the whole name minus four characters is used. A path under four characters makes
			// Substring throw.
			string name		= botPath.Substring(botPath.LastIndexOf(@"\")+1,botPath.Length - botPath.LastIndexOf(@"\") - 5);
			_nickname	= name;
			this.Text = "Debugging " + _nickname;

			bot.BotEvent			+= new MyWebAssembly.Bot.botEvent(BotEvent);
			// Both handlers must be attached before Load calls initialize and GetMessage, so
			// highlighting starts with the first message.
			bot.NodeChangeEvent		+= new DorraRia.MyWebAssembly.Bot.nodeChangeEvent(bot_NodeChangeEvent);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDebug));
			this.txtSend = new System.Windows.Forms.TextBox();
			this.rtfChat = new System.Windows.Forms.RichTextBox();
			this.cmdSend = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtSend
			// 
			this.txtSend.Location = new System.Drawing.Point(8, 145);
			this.txtSend.Name = "txtSend";
			this.txtSend.Size = new System.Drawing.Size(200, 20);
			this.txtSend.TabIndex = 0;
			// 
			// rtfChat
			// 
			this.rtfChat.BackColor = System.Drawing.Color.White;
			this.rtfChat.HideSelection = false;
			this.rtfChat.Location = new System.Drawing.Point(8, 32);
			this.rtfChat.Name = "rtfChat";
			this.rtfChat.ReadOnly = true;
			this.rtfChat.Size = new System.Drawing.Size(280, 104);
			this.rtfChat.TabIndex = 1;
			this.rtfChat.Text = "";
			// 
			// cmdSend
			// 
			this.cmdSend.Location = new System.Drawing.Point(213, 144);
			this.cmdSend.Name = "cmdSend";
			this.cmdSend.Size = new System.Drawing.Size(75, 23);
			this.cmdSend.TabIndex = 2;
			this.cmdSend.Text = "Send";
			this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Messages";
			// 
			// frmDebug
			// 
			this.AcceptButton = this.cmdSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 173);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmdSend);
			this.Controls.Add(this.rtfChat);
			this.Controls.Add(this.txtSend);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmDebug";
			this.Text = "Debug Bot";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDebug_Closing);
			this.Load += new System.EventHandler(this.frmDebug_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OutgoingMessage(string msg)
		{
			rtfChat.SelectionColor = System.Drawing.Color.Blue;
			rtfChat.AppendText("Me said: \r\n");
			rtfChat.SelectionColor = System.Drawing.Color.Black;
			rtfChat.AppendText("  " + msg);
			rtfChat.AppendText("\r\n");
		}
		public void IncomingMessage(string msg)
		{
			rtfChat.SelectionColor = System.Drawing.Color.Red;
			rtfChat.AppendText(_nickname + " said: \r\n");
			rtfChat.SelectionColor = System.Drawing.Color.Black;
			rtfChat.AppendText("  " + msg);
			rtfChat.AppendText("\r\n");
			rtfChat.Focus();
		}

		private void cmdSend_Click(object sender, System.EventArgs e)
		{
			// Highlights left by the previous exchange are repainted before the bot is asked for
			// its next reply.
			ResetBotDebugging();
			OutgoingMessage(txtSend.Text.Trim());
			IncomingMessage(bot.GetMessage(txtSend.Text.Trim()));
			txtSend.Text = "";
			txtSend.Focus();
			if(bot.LastMessage)
			{
				bot_ChatEnd();
			}
		}
		private void ResetBotDebugging()
		{
			// After the loop this holds the node looked up for the last CurrTrans entry. That is a
			// Response's ToNode or a Node's own control, or null if that lookup failed or the list
			// is empty.
			CtlNode ctl = null;

			for(int i =0;i<this.CurrTrans.Count;i++)
			{
				// The exact type comparison means subclasses and any other object types are
				// skipped.
				if(this.CurrTrans[i].GetType() == typeof(MyWebAssembly.Response))
				{
					MyWebAssembly.Response rsp = (MyWebAssembly.Response)CurrTrans[i];
					
					ctl = DataSource.GetNode(rsp.ToNode);
					if(ctl != null)
					{
						ctl.setColor();
					}
					Line ln = DataSource.GetResponse(rsp.id);
					if(ln != null)
					{
						ln.setColor();
					}
				}
				else if(this.CurrTrans[i].GetType() == typeof(MyWebAssembly.Node))
				{
					MyWebAssembly.Node node = (MyWebAssembly.Node)this.CurrTrans[i];
					ctl = DataSource.GetNode(node.ID);
					if(ctl != null)
					{
						ctl.setColor();
					}
				}
			}
			// The latest node gets the debug colour back so the current position stays marked
			// after its neighbours are repainted.
			if(ctl != null)
				ctl.setDebugColor();
			// The start node was given the debug colour on Load. It is repainted normally unless
			// it is also the current node, which is a reference comparison.
			CtlNode n = DataSource.GetNode(this.bot.botOptions.botStartNode);
			if(n != null && ctl != n)
				n.setColor();

		}
		private void BotEvent(System.Collections.Generic.List<DorraRia.MyWebAssembly.Event> events)
		{
			for(int i =0;i<events.Count;i++)
			{
				DorraRia.MyWebAssembly.Event ev = events[i]; 
				MessageBox.Show(this, "To: " + ev.email + "\r\n Type: " + ev.MType + "\r\n Message: " + ev.message, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		private void bot_ChatEnd()
		{
			MessageBox.Show(this, "Chat with the bot ended.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
			// The colours are restored before Close. frmDebug_Closing calls
			// ReverseNodeChangeEvents again while the form closes.
			this.ReverseNodeChangeEvents();
			Close();
		}

		private void frmDebug_Load(object sender, System.EventArgs e)
		{
			string initMessage = "";
			try
			{
				bot.initialize();
				initMessage = bot.GetMessage();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Error: " + ex.Message, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Close();
				return;
			}
			// botOptions is read only after a successful initialize, so the start node is marked
			// in the debug colour only when the bot loaded.
			CtlNode n = DataSource.GetNode(this.bot.botOptions.botStartNode);
			if(n != null)
				n.setDebugColor();
			this.IncomingMessage(initMessage);
		}

		/// <summary>
		/// Rsp arrives as an object. A Response highlights both its target node and its line, a
		/// Node highlights just itself, and anything else is neither painted nor recorded. Missing
		/// controls are skipped, but the item is still recorded.
		/// </summary>
		private void bot_NodeChangeEvent(object Rsp)
		{
			if(Rsp.GetType() == typeof(MyWebAssembly.Response))
			{
				MyWebAssembly.Response rsp = (MyWebAssembly.Response)Rsp;
				CtlNode n = DataSource.GetNode(rsp.ToNode);
				if(n != null)
					n.setDebugColor();
				Line ln = DataSource.GetResponse(rsp.id);
				if(ln != null)
					ln.setDebugColor();
				CurrTrans.Add(rsp);
				NodeChanges.Add(rsp);
			}
			else if(Rsp.GetType() == typeof(MyWebAssembly.Node))
			{
				MyWebAssembly.Node node = (MyWebAssembly.Node)Rsp;
				CtlNode n = DataSource.GetNode(node.ID);
				if(n != null)
					n.setDebugColor();
				CurrTrans.Add(node);				
				NodeChanges.Add(node);
			}
		}

		/// <summary>
		/// Unlike ResetBotDebugging, which uses setColor, this calls resetColor on every recorded
		/// item in order and then on the start node.
		/// </summary>
		private void ReverseNodeChangeEvents()
		{

			for(int i =0;i<NodeChanges.Count;i++)
			{
				if(NodeChanges[i].GetType() == typeof(MyWebAssembly.Response))
				{
					MyWebAssembly.Response rsp = (MyWebAssembly.Response)NodeChanges[i];
					
					CtlNode n = DataSource.GetNode(rsp.ToNode);
					if(n != null)
						n.resetColor();
					Line ln = DataSource.GetResponse(rsp.id);
					if(ln != null)
						ln.resetColor();
				}
				else if(NodeChanges[i].GetType() == typeof(MyWebAssembly.Node))
				{
					MyWebAssembly.Node node = (MyWebAssembly.Node)NodeChanges[i];
					CtlNode n = DataSource.GetNode(node.ID);
					if(n != null)
						n.resetColor();
				}
			}
			CtlNode mn = DataSource.GetNode(this.bot.botOptions.botStartNode);
			if(mn != null)
				mn.resetColor();
		}

		private void frmDebug_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// This runs on every close, including the window's close box, so the graph does not
			// keep debug colours.
			this.ReverseNodeChangeEvents();
		}
	}
}
