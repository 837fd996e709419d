/*
 * A chat window that sends what the user types to a Bot loaded from botPath and shows both sides
 * of the conversation in a read-only rich text box. On Load the bot is initialized and its opening
 * line is shown. If that fails, an error box appears and the form closes. Each Send echoes the
 * user's text, shows the bot's reply, and closes the form once bot.LastMessage is set. Events the
 * bot raises are shown as information boxes.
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
	/// Summary description for frmChat.
	/// </summary>
	public class frmChat : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private DorraRia.MyWebAssembly.Bot bot;
		private System.Windows.Forms.Button cmdSend;
		private System.Windows.Forms.RichTextBox rtfSend;
		private System.Windows.Forms.RichTextBox rtfChat;
		private System.Windows.Forms.Label lblWelcome;
		/// <summary>
		/// Prefix used for each bot reply and in the window title. Nothing in this form reassigns
		/// it, so replies are headed "&lt;bot&gt;  said:".
		/// </summary>
		public string _nickname = "<bot> ";
		ArrayList NodeChanges = new ArrayList();
		public frmChat(string botPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			bot = new Bot(botPath);
			// This runs after InitializeComponent, so it replaces the designer's "Chat with Bot"
			// title.
			this.Text = "Chat with " + _nickname;
			bot.BotEvent += new MyWebAssembly.Bot.botEvent(BotEvent);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChat));
			this.cmdSend = new System.Windows.Forms.Button();
			this.rtfSend = new System.Windows.Forms.RichTextBox();
			this.rtfChat = new System.Windows.Forms.RichTextBox();
			this.lblWelcome = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmdSend
			// 
			this.cmdSend.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.cmdSend.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmdSend.BackgroundImage")));
			this.cmdSend.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cmdSend.Location = new System.Drawing.Point(332, 448);
			this.cmdSend.Name = "cmdSend";
			this.cmdSend.Size = new System.Drawing.Size(53, 51);
			this.cmdSend.TabIndex = 7;
			this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
			// 
			// rtfSend
			// 
			this.rtfSend.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtfSend.Location = new System.Drawing.Point(21, 453);
			this.rtfSend.Name = "rtfSend";
			this.rtfSend.Size = new System.Drawing.Size(303, 47);
			this.rtfSend.TabIndex = 8;
			this.rtfSend.Text = "";
			// 
			// rtfChat
			// 
			this.rtfChat.BackColor = System.Drawing.Color.White;
			this.rtfChat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtfChat.HideSelection = false;
			this.rtfChat.Location = new System.Drawing.Point(21, 96);
			this.rtfChat.Name = "rtfChat";
			this.rtfChat.ReadOnly = true;
			this.rtfChat.Size = new System.Drawing.Size(360, 298);
			this.rtfChat.TabIndex = 10;
			this.rtfChat.Text = "";
			// 
			// lblWelcome
			// 
			this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
			this.lblWelcome.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWelcome.Location = new System.Drawing.Point(56, 16);
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Size = new System.Drawing.Size(336, 23);
			this.lblWelcome.TabIndex = 11;
			this.lblWelcome.Text = "Welcome";
			// 
			// frmChat
			// 
			this.AcceptButton = this.cmdSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(403, 557);
			this.Controls.Add(this.lblWelcome);
			this.Controls.Add(this.rtfChat);
			this.Controls.Add(this.rtfSend);
			this.Controls.Add(this.cmdSend);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmChat";
			this.Text = "Chat with Bot";
			this.Load += new System.EventHandler(this.frmChat_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void OutgoingMessage(string msg)
		{
			// The colour is set just before each append, so the header comes out blue and the
			// indented body black.
			rtfChat.SelectionColor = System.Drawing.Color.Blue;
			rtfChat.AppendText("Me said: \r\n");
			rtfChat.SelectionColor = System.Drawing.Color.Black;
			rtfChat.AppendText("  " + msg);
			rtfChat.AppendText("\r\n");
		}

		public void IncomingMessage(string msg)
		{
			// Bot replies use the same layout as OutgoingMessage but with a red header.
			rtfChat.SelectionColor = System.Drawing.Color.Red;
			rtfChat.AppendText(_nickname + " said: \r\n");
			rtfChat.SelectionColor = System.Drawing.Color.Black;
			rtfChat.AppendText("  " + msg);
			rtfChat.AppendText("\r\n");
			// cmdSend_Click moves focus back to the input box right after this call, so the
			// transcript only keeps focus for the opening message shown on Load.
			rtfChat.Focus();
		}

		private void cmdSend_Click(object sender, EventArgs e)
		{
			// The trimmed input is echoed and then given to the bot, even when it is empty. The
			// box is cleared only after the reply has been shown.
			OutgoingMessage(rtfSend.Text.Trim());
			IncomingMessage(bot.GetMessage(rtfSend.Text.Trim()));
			rtfSend.Text = "";
			rtfSend.Focus();
			// This is checked after the reply is displayed, so the final answer is visible before
			// the end notice appears and the form closes.
			if(bot.LastMessage)
			{
				bot_ChatEnd();
			}
		}

		/// <summary>
		/// Shows one modal box per event, in list order. An empty list shows nothing.
		/// </summary>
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
			Close();
		}

		private void frmChat_Load(object sender, System.EventArgs e)
		{
			string initMessage = "";
			try
			{
				// initialize must run before the parameterless GetMessage that fetches the opening
				// line. Any exception shows an error and closes the form, and the return keeps
				// IncomingMessage from running.
				bot.initialize();
				initMessage = bot.GetMessage();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Error: " + ex.Message, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Close();
				return;
			}
			this.IncomingMessage(initMessage);
		}
	}
}
