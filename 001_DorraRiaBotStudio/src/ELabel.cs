/*
 * A node caption that can turn into an in-place text box for renaming. Rename hides the label and
 * shows the box filled with the current name. When focus leaves the box, a changed name is applied
 * unless DataSource already has a node of that name, and the label comes back in either case.
 * Applying a name updates each incoming and outgoing line, the node's ID and Name and its key in
 * DataSource.Nodes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Summary description for ELabel.
	/// </summary>
	public class ELabel : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox txtCaption;
		private System.Windows.Forms.Label lblCaption;


		public ELabel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		public Label InnerLabel
		{
			get
			{
				return lblCaption;
			}
		}
		public override string Text
		{
			get
			{
				return lblCaption.Text;
			}
			set
			{
				lblCaption.Text = value;
			}
		}
		/// <summary>
		/// The label text must be a key in DataSource.Nodes, because RenameNode looks the node up
		/// by that text.
		/// </summary>
		internal void Rename()
		{
			lblCaption.Visible = false;
			txtCaption.Visible = true;
			txtCaption.Text = lblCaption.Text;
			txtCaption.Focus();
		}

		private void txtCaption_Leave(object sender, System.EventArgs e)
		{
			// If the text is unchanged, nothing is written and BotChanged stays as it was.
			if(lblCaption.Text != txtCaption.Text)
			{
				if(DataSource.GetNode(txtCaption.Text) != null)//exists
				{
					MessageBox.Show("Node already exist.", Application.Name, MessageBoxButtons.OK);
				}
				else
				{
					RenameNode(lblCaption.Text,txtCaption.Text);
				}
			}
			lblCaption.Visible = true;
			txtCaption.Visible = false;
			
		}
		private void RenameNode(string oldName,string newName)
		{
			// The lines are updated first; the node is then moved to its new key by Remove
			// followed by Add, because a dictionary key can't be changed in place. Add can't
			// clash, because the caller has already checked that no node has the new name.
			CtlNode node = DataSource.Nodes[oldName];
			for(int i=0;i<node.InLines.Count;i++)
			{
				Line line = DataSource.Responses[node.InLines[i].ToString()];
				// Incoming lines get false and outgoing lines get true.
				line.RenameNode(newName,false);
			}
			for(int j=0;j<node.OutLines.Count;j++)
			{
				Line line = DataSource.Responses[node.OutLines[j].ToString()];
				line.RenameNode(newName,true);
			}
			node.ID = newName;
			node.Name = newName;
			DataSource.Nodes.Remove(oldName);
			DataSource.Nodes.Add(newName,node);
			DataSource.BotChanged = true;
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtCaption = new System.Windows.Forms.TextBox();
			this.lblCaption = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtCaption
			// 
			this.txtCaption.BackColor = System.Drawing.Color.White;
			this.txtCaption.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtCaption.Location = new System.Drawing.Point(2, 1);
			this.txtCaption.Name = "txtCaption";
			this.txtCaption.Size = new System.Drawing.Size(94, 20);
			this.txtCaption.TabIndex = 0;
			this.txtCaption.Visible = false;
			this.txtCaption.Leave += new System.EventHandler(this.txtCaption_Leave);
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(2, 3);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(33, 13);
			this.lblCaption.TabIndex = 1;
			this.lblCaption.Text = "Node";
			// 
			// ELabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.txtCaption);
			this.Name = "ELabel";
			this.Size = new System.Drawing.Size(121, 20);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		//	end class
	}
}
