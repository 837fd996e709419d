/*
 * Edits one response in a modal dialog. At load it fills the node, variable, operator and
 * message-type lists from DataSource and DataSource enums, then copies in whatever Tag holds.
 * Statements and events are edited only in lstStats and lvEvents, each event row keeping its Event
 * in the row's Tag. On OK the text is checked, every field is written to the Response taken from
 * Tag (or a new one), its statement and event lists are replaced, and the result goes back into
 * Tag. Cancel writes nothing back.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Adds or edits a response. Tag coming in: nothing (new), a node ID (new, from that node), a
	/// BLog (new, from the logged node, with the logged reply as its text) or a Response (edit).
	/// OK leaves the Response in Tag; an edited Response is changed in place.
	/// </summary>
	public class frmResponse : System.Windows.Forms.Form
	{
		/// <summary>
		/// Listed first in both node lists; adjustLine turns it into a new node.
		/// </summary>
		private const string NewNodeItem = "New Node";
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.ComboBox cmbFrom;
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.ComboBox cmbTo;
		private System.Windows.Forms.Label lblResponse;
		private System.Windows.Forms.TextBox txtResponse;
		private System.Windows.Forms.Label lblHint;
		private System.Windows.Forms.Label lblOperator;
		private System.Windows.Forms.ComboBox cmbOperator;
		private System.Windows.Forms.Label lblPriority;
		private System.Windows.Forms.NumericUpDown nudPriority;
		private System.Windows.Forms.GroupBox grpStatements;
		private System.Windows.Forms.ComboBox cmbVar;
		private System.Windows.Forms.Label lblEquals;
		private System.Windows.Forms.TextBox txtStatValue;
		private System.Windows.Forms.Button cmdAddStat;
		private System.Windows.Forms.ListBox lstStats;
		private System.Windows.Forms.Button cmdRemStat;
		private System.Windows.Forms.GroupBox grpEvents;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.Button cmdAddEvent;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.TextBox txtEventMsg;
		private System.Windows.Forms.ListView lvEvents;
		private System.Windows.Forms.ColumnHeader cHeaderAddress;
		private System.Windows.Forms.ColumnHeader cHeaderType;
		private System.Windows.Forms.ColumnHeader cHeaderMessage;
		private System.Windows.Forms.Button cmdRemEvent;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmResponse()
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
			this.lblFrom = new System.Windows.Forms.Label();
			this.cmbFrom = new System.Windows.Forms.ComboBox();
			this.lblTo = new System.Windows.Forms.Label();
			this.cmbTo = new System.Windows.Forms.ComboBox();
			this.lblResponse = new System.Windows.Forms.Label();
			this.txtResponse = new System.Windows.Forms.TextBox();
			this.lblHint = new System.Windows.Forms.Label();
			this.lblOperator = new System.Windows.Forms.Label();
			this.cmbOperator = new System.Windows.Forms.ComboBox();
			this.lblPriority = new System.Windows.Forms.Label();
			this.nudPriority = new System.Windows.Forms.NumericUpDown();
			this.grpStatements = new System.Windows.Forms.GroupBox();
			this.cmbVar = new System.Windows.Forms.ComboBox();
			this.lblEquals = new System.Windows.Forms.Label();
			this.txtStatValue = new System.Windows.Forms.TextBox();
			this.cmdAddStat = new System.Windows.Forms.Button();
			this.lstStats = new System.Windows.Forms.ListBox();
			this.cmdRemStat = new System.Windows.Forms.Button();
			this.grpEvents = new System.Windows.Forms.GroupBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.cmdAddEvent = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.txtEventMsg = new System.Windows.Forms.TextBox();
			this.lvEvents = new System.Windows.Forms.ListView();
			this.cHeaderAddress = new System.Windows.Forms.ColumnHeader();
			this.cHeaderType = new System.Windows.Forms.ColumnHeader();
			this.cHeaderMessage = new System.Windows.Forms.ColumnHeader();
			this.cmdRemEvent = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudPriority)).BeginInit();
			this.grpStatements.SuspendLayout();
			this.grpEvents.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFrom
			// 
			this.lblFrom.Location = new System.Drawing.Point(12, 15);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(80, 16);
			this.lblFrom.TabIndex = 0;
			this.lblFrom.Text = "From Node";
			// 
			// cmbFrom
			// 
			this.cmbFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFrom.Location = new System.Drawing.Point(100, 12);
			this.cmbFrom.Name = "cmbFrom";
			this.cmbFrom.Size = new System.Drawing.Size(120, 21);
			this.cmbFrom.TabIndex = 1;
			// 
			// lblTo
			// 
			this.lblTo.Location = new System.Drawing.Point(236, 15);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(60, 16);
			this.lblTo.TabIndex = 2;
			this.lblTo.Text = "To Node";
			// 
			// cmbTo
			// 
			this.cmbTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTo.Location = new System.Drawing.Point(300, 12);
			this.cmbTo.Name = "cmbTo";
			this.cmbTo.Size = new System.Drawing.Size(120, 21);
			this.cmbTo.TabIndex = 3;
			// 
			// lblResponse
			// 
			this.lblResponse.Location = new System.Drawing.Point(12, 44);
			this.lblResponse.Name = "lblResponse";
			this.lblResponse.Size = new System.Drawing.Size(80, 16);
			this.lblResponse.TabIndex = 4;
			this.lblResponse.Text = "Response";
			// 
			// txtResponse
			// 
			this.txtResponse.Location = new System.Drawing.Point(100, 41);
			this.txtResponse.Name = "txtResponse";
			this.txtResponse.Size = new System.Drawing.Size(320, 20);
			this.txtResponse.TabIndex = 5;
			// 
			// lblHint
			// 
			this.lblHint.Location = new System.Drawing.Point(100, 64);
			this.lblHint.Name = "lblHint";
			this.lblHint.Size = new System.Drawing.Size(320, 16);
			this.lblHint.TabIndex = 6;
			this.lblHint.Text = "\'?\' matches any reply, \'-\' moves on at once.";
			// 
			// lblOperator
			// 
			this.lblOperator.Location = new System.Drawing.Point(12, 88);
			this.lblOperator.Name = "lblOperator";
			this.lblOperator.Size = new System.Drawing.Size(80, 16);
			this.lblOperator.TabIndex = 7;
			this.lblOperator.Text = "Operator";
			// 
			// cmbOperator
			// 
			this.cmbOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOperator.Location = new System.Drawing.Point(100, 85);
			this.cmbOperator.Name = "cmbOperator";
			this.cmbOperator.Size = new System.Drawing.Size(150, 21);
			this.cmbOperator.TabIndex = 8;
			// 
			// lblPriority
			// 
			this.lblPriority.Location = new System.Drawing.Point(270, 88);
			this.lblPriority.Name = "lblPriority";
			this.lblPriority.Size = new System.Drawing.Size(56, 16);
			this.lblPriority.TabIndex = 9;
			this.lblPriority.Text = "Priority";
			// 
			// nudPriority
			// 
			this.nudPriority.Location = new System.Drawing.Point(330, 85);
			this.nudPriority.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.nudPriority.Name = "nudPriority";
			this.nudPriority.Size = new System.Drawing.Size(90, 20);
			this.nudPriority.TabIndex = 10;
			this.nudPriority.Value = new decimal(new int[] {1, 0, 0, 0});
			// 
			// grpStatements
			// 
			this.grpStatements.Controls.Add(this.cmbVar);
			this.grpStatements.Controls.Add(this.lblEquals);
			this.grpStatements.Controls.Add(this.txtStatValue);
			this.grpStatements.Controls.Add(this.cmdAddStat);
			this.grpStatements.Controls.Add(this.lstStats);
			this.grpStatements.Controls.Add(this.cmdRemStat);
			this.grpStatements.Location = new System.Drawing.Point(12, 118);
			this.grpStatements.Name = "grpStatements";
			this.grpStatements.Size = new System.Drawing.Size(408, 120);
			this.grpStatements.TabIndex = 11;
			this.grpStatements.TabStop = false;
			this.grpStatements.Text = "Statements (variable = value)";
			// 
			// cmbVar
			// 
			this.cmbVar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbVar.Location = new System.Drawing.Point(8, 20);
			this.cmbVar.Name = "cmbVar";
			this.cmbVar.Size = new System.Drawing.Size(120, 21);
			this.cmbVar.TabIndex = 0;
			// 
			// lblEquals
			// 
			this.lblEquals.Location = new System.Drawing.Point(132, 23);
			this.lblEquals.Name = "lblEquals";
			this.lblEquals.Size = new System.Drawing.Size(12, 16);
			this.lblEquals.TabIndex = 1;
			this.lblEquals.Text = "=";
			// 
			// txtStatValue
			// 
			this.txtStatValue.Location = new System.Drawing.Point(148, 20);
			this.txtStatValue.Name = "txtStatValue";
			this.txtStatValue.Size = new System.Drawing.Size(170, 20);
			this.txtStatValue.TabIndex = 2;
			// 
			// cmdAddStat
			// 
			this.cmdAddStat.Location = new System.Drawing.Point(326, 19);
			this.cmdAddStat.Name = "cmdAddStat";
			this.cmdAddStat.Size = new System.Drawing.Size(75, 23);
			this.cmdAddStat.TabIndex = 3;
			this.cmdAddStat.Text = "Add";
			this.cmdAddStat.Click += new System.EventHandler(this.cmdAddStat_Click);
			// 
			// lstStats
			// 
			this.lstStats.Location = new System.Drawing.Point(8, 48);
			this.lstStats.Name = "lstStats";
			this.lstStats.Size = new System.Drawing.Size(310, 64);
			this.lstStats.TabIndex = 4;
			// 
			// cmdRemStat
			// 
			this.cmdRemStat.Location = new System.Drawing.Point(326, 48);
			this.cmdRemStat.Name = "cmdRemStat";
			this.cmdRemStat.Size = new System.Drawing.Size(75, 23);
			this.cmdRemStat.TabIndex = 5;
			this.cmdRemStat.Text = "Remove";
			this.cmdRemStat.Click += new System.EventHandler(this.cmdRemStat_Click);
			// 
			// grpEvents
			// 
			this.grpEvents.Controls.Add(this.lblAddress);
			this.grpEvents.Controls.Add(this.txtAddress);
			this.grpEvents.Controls.Add(this.cmbType);
			this.grpEvents.Controls.Add(this.cmdAddEvent);
			this.grpEvents.Controls.Add(this.lblMessage);
			this.grpEvents.Controls.Add(this.txtEventMsg);
			this.grpEvents.Controls.Add(this.lvEvents);
			this.grpEvents.Controls.Add(this.cmdRemEvent);
			this.grpEvents.Location = new System.Drawing.Point(12, 246);
			this.grpEvents.Name = "grpEvents";
			this.grpEvents.Size = new System.Drawing.Size(408, 170);
			this.grpEvents.TabIndex = 12;
			this.grpEvents.TabStop = false;
			this.grpEvents.Text = "Events";
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new System.Drawing.Point(8, 23);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(60, 16);
			this.lblAddress.TabIndex = 0;
			this.lblAddress.Text = "Address";
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(70, 20);
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(150, 20);
			this.txtAddress.TabIndex = 1;
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Location = new System.Drawing.Point(228, 20);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(90, 21);
			this.cmbType.TabIndex = 2;
			// 
			// cmdAddEvent
			// 
			this.cmdAddEvent.Location = new System.Drawing.Point(326, 19);
			this.cmdAddEvent.Name = "cmdAddEvent";
			this.cmdAddEvent.Size = new System.Drawing.Size(75, 23);
			this.cmdAddEvent.TabIndex = 5;
			this.cmdAddEvent.Text = "Add";
			this.cmdAddEvent.Click += new System.EventHandler(this.cmdAddEvent_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(8, 51);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(60, 16);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "Message";
			// 
			// txtEventMsg
			// 
			this.txtEventMsg.Location = new System.Drawing.Point(70, 48);
			this.txtEventMsg.Name = "txtEventMsg";
			this.txtEventMsg.Size = new System.Drawing.Size(248, 20);
			this.txtEventMsg.TabIndex = 4;
			// 
			// lvEvents
			// 
			this.lvEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.cHeaderAddress,
																						this.cHeaderType,
																						this.cHeaderMessage});
			this.lvEvents.FullRowSelect = true;
			this.lvEvents.GridLines = true;
			this.lvEvents.HideSelection = false;
			this.lvEvents.Location = new System.Drawing.Point(8, 76);
			this.lvEvents.MultiSelect = false;
			this.lvEvents.Name = "lvEvents";
			this.lvEvents.Size = new System.Drawing.Size(310, 84);
			this.lvEvents.TabIndex = 6;
			this.lvEvents.View = System.Windows.Forms.View.Details;
			// 
			// cHeaderAddress
			// 
			this.cHeaderAddress.Text = "Address";
			this.cHeaderAddress.Width = 100;
			// 
			// cHeaderType
			// 
			this.cHeaderType.Text = "Type";
			this.cHeaderType.Width = 90;
			// 
			// cHeaderMessage
			// 
			this.cHeaderMessage.Text = "Message";
			this.cHeaderMessage.Width = 110;
			// 
			// cmdRemEvent
			// 
			this.cmdRemEvent.Location = new System.Drawing.Point(326, 76);
			this.cmdRemEvent.Name = "cmdRemEvent";
			this.cmdRemEvent.Size = new System.Drawing.Size(75, 23);
			this.cmdRemEvent.TabIndex = 7;
			this.cmdRemEvent.Text = "Remove";
			this.cmdRemEvent.Click += new System.EventHandler(this.cmdRemEvent_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(264, 428);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 13;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(345, 428);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 14;
			this.cmdCancel.Text = "&Cancel";
			// 
			// frmResponse
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(432, 462);
			this.Controls.Add(this.lblFrom);
			this.Controls.Add(this.cmbFrom);
			this.Controls.Add(this.lblTo);
			this.Controls.Add(this.cmbTo);
			this.Controls.Add(this.lblResponse);
			this.Controls.Add(this.txtResponse);
			this.Controls.Add(this.lblHint);
			this.Controls.Add(this.lblOperator);
			this.Controls.Add(this.cmbOperator);
			this.Controls.Add(this.lblPriority);
			this.Controls.Add(this.nudPriority);
			this.Controls.Add(this.grpStatements);
			this.Controls.Add(this.grpEvents);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmResponse";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Response";
			this.Load += new System.EventHandler(this.frmResponse_Load);
			((System.ComponentModel.ISupportInitialize)(this.nudPriority)).EndInit();
			this.grpStatements.ResumeLayout(false);
			this.grpEvents.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Fills the lists from DataSource, then the fields from what Tag brought in. A new
		/// response starts from the first node, or from "New Node" when there is none.
		/// </summary>
		private void frmResponse_Load(object sender, System.EventArgs e)
		{
			// "New Node" sits at index 0 of both node lists, so every real node ID starts at index
			// 1.
			cmbFrom.Items.Add(NewNodeItem);
			cmbTo.Items.Add(NewNodeItem);
			foreach (string nodeID in DataSource.Nodes.Keys)
			{
				cmbFrom.Items.Add(nodeID);
				cmbTo.Items.Add(nodeID);
			}
			foreach (string varName in DataSource.Variables.Keys)
			{
				cmbVar.Items.Add(varName);
			}
			// Both lists hold enum names, so Enum.Parse on the combo's Text in cmdAddEvent_Click
			// and cmdOK_Click turns the choice back into the enum value. Selecting index 0 keeps
			// that Text from ever being empty.
			cmbOperator.Items.AddRange(Enum.GetNames(typeof(ResponseOperator)));
			cmbType.Items.AddRange(Enum.GetNames(typeof(MessageType)));
			cmbOperator.SelectedIndex = 0;
			cmbType.SelectedIndex = 0;
			// With at least one node, From starts on the first node at index 1. With none, only
			// "New Node" exists and index 0 is used. To always starts on "New Node".
			cmbFrom.SelectedIndex = cmbFrom.Items.Count > 1 ? 1 : 0;
			cmbTo.SelectedIndex = 0;

			if (this.Tag is Response)
			{
				Response rsp = (Response)this.Tag;
				this.Text = rsp.id + " Properties";
				cmbFrom.SelectedItem = rsp.FromNode;
				cmbTo.SelectedItem = rsp.ToNode;
				txtResponse.Text = rsp.ResponseText;
				cmbOperator.SelectedItem = rsp.rspOperator.ToString();
				// Setting Value outside Minimum (default 0) to Maximum (1000) throws, so the
				// stored priority is clamped first: 1500 shows as 1000 and -5 as 0.
				nudPriority.Value = Math.Max(nudPriority.Minimum, Math.Min(nudPriority.Maximum, rsp.priority));
				foreach (Statement stat in rsp.stats)
				{
					// New Statement and Event objects are built here, so edits made before Cancel
					// never touch the lists of the Response in Tag.
					lstStats.Items.Add(new Statement(stat.Var1, stat.Var2));
				}
				foreach (Event ev in rsp.events)
				{
					AddEventItem(new Event(ev.email, ev.message, ev.MType));
				}
			}
			else if (this.Tag is BLog)
			{
				BLog blog = (BLog)this.Tag;
				cmbFrom.SelectedItem = blog.FromNode;
				txtResponse.Text = blog.rspTxt;
			}
			else if (this.Tag is string)
			{
				cmbFrom.SelectedItem = (string)this.Tag;
			}
		}

		private void AddEventItem(Event ev)
		{
			// The cells follow the column order: address, then type, then message. The Event kept
			// in Tag is what cmdOK_Click collects.
			ListViewItem item = new ListViewItem(ev.email);
			item.SubItems.AddRange(new string[] {ev.MType.ToString(), ev.message});
			item.Tag = ev;
			lvEvents.Items.Add(item);
		}

		private void cmdAddStat_Click(object sender, System.EventArgs e)
		{
			// cmbVar is a drop-down list, so its Text names a variable only once one is selected.
			// Nothing stops the same variable from being added twice.
			if (cmbVar.SelectedIndex < 0)
			{
				MessageBox.Show(this, "Select a variable first.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			lstStats.Items.Add(new Statement(cmbVar.Text, txtStatValue.Text));
			txtStatValue.Text = "";
		}

		private void cmdRemStat_Click(object sender, System.EventArgs e)
		{
			if (lstStats.SelectedIndex >= 0)
				lstStats.Items.RemoveAt(lstStats.SelectedIndex);
		}

		private void cmdAddEvent_Click(object sender, System.EventArgs e)
		{
			// The address is checked and stored trimmed. The message may be empty.
			if (txtAddress.Text.Trim() == "")
			{
				MessageBox.Show(this, "Event address cannot be empty.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			AddEventItem(new Event(txtAddress.Text.Trim(), txtEventMsg.Text, (MessageType)Enum.Parse(typeof(MessageType), cmbType.Text)));
			txtAddress.Text = "";
			txtEventMsg.Text = "";
		}

		private void cmdRemEvent_Click(object sender, System.EventArgs e)
		{
			if (lvEvents.SelectedItems.Count > 0)
				lvEvents.Items.Remove(lvEvents.SelectedItems[0]);
		}

		/// <summary>
		/// An empty text is refused and the dialog stays open.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// A text made only of spaces also counts as empty.
			if (txtResponse.Text.Trim() == "")
			{
				MessageBox.Show(this, "Response text cannot be empty.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Response rsp = this.Tag as Response;
			if (rsp == null)
				rsp = new Response("", "", "", ResponseOperator.Exact, -1, 1, "", new List<Event>(), new List<Statement>());
			// When index 0 is chosen, this is the literal "New Node" text.
			rsp.FromNode = cmbFrom.Text;
			rsp.ToNode = cmbTo.Text;
			rsp.ResponseText = txtResponse.Text.Trim();
			rsp.rspOperator = (ResponseOperator)Enum.Parse(typeof(ResponseOperator), cmbOperator.Text);
			rsp.priority = (int)nudPriority.Value;
			// The lists are replaced rather than appended to, so an edited Response ends with
			// exactly the rows the dialog shows.
			rsp.stats = new List<Statement>();
			foreach (Statement stat in lstStats.Items)
			{
				rsp.stats.Add(stat);
			}
			rsp.events = new List<Event>();
			foreach (ListViewItem item in lvEvents.Items)
			{
				rsp.events.Add((Event)item.Tag);
			}
			this.Tag = rsp;
			// Setting DialogResult closes the modal dialog, and the caller then reads the Response
			// from Tag.
			this.DialogResult = DialogResult.OK;
		}
	}
}
