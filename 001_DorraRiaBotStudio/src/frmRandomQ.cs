/*
 * Edits the list of alternative bot messages stored on a single node. Load reads the node id from
 * the form's Tag, so the caller must set Tag before showing the form. The list rows stay in the
 * same order as node.node.RandomQ, so a selected index refers to the same entry in both. Entry 0
 * is the default message: it cannot be removed, and editing it also updates the node's Question.
 */
namespace DorraRia.BotStudio
{
    using DorraRia;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmRandomQ : Form
    {
        private IContainer components;
        private Button cmdAdd;
        private Button cmdEdit;
        private Button cmdOK;
        private Button cmdRemove;
        private ColumnHeader columnQuestion;
        private Label label1;
        private ListView lstQuestions;
        /// <summary>
        /// Not set until Load runs, so the button handlers depend on the form having loaded.
        /// </summary>
        private CtlNode node;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lstQuestions = new ListView();
            this.columnQuestion = new ColumnHeader();
            this.label1 = new Label();
            this.cmdAdd = new Button();
            this.cmdEdit = new Button();
            this.cmdRemove = new Button();
            this.cmdOK = new Button();
            base.SuspendLayout();
            this.lstQuestions.Columns.AddRange(new ColumnHeader[] { this.columnQuestion });
            this.lstQuestions.FullRowSelect = true;
            this.lstQuestions.GridLines = true;
            this.lstQuestions.HideSelection = false;
            this.lstQuestions.LabelEdit = true;
            this.lstQuestions.Location = new Point(12, 0x19);
            this.lstQuestions.MultiSelect = false;
            this.lstQuestions.Name = "lstQuestions";
            this.lstQuestions.Size = new Size(0x13e, 200);
            this.lstQuestions.TabIndex = 0;
            this.lstQuestions.UseCompatibleStateImageBehavior = false;
            this.lstQuestions.View = View.Details;
            this.lstQuestions.AfterLabelEdit += new LabelEditEventHandler(this.lstQuestions_AfterLabelEdit);
            this.columnQuestion.Text = "Messages";
            this.columnQuestion.Width = 0x135;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(12, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x56, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Bot Messages";
            this.cmdAdd.Location = new Point(12, 0xe7);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new Size(0x4b, 0x17);
            this.cmdAdd.TabIndex = 2;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new EventHandler(this.cmdAdd_Click);
            this.cmdEdit.Location = new Point(0x5d, 0xe7);
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new Size(0x4b, 0x17);
            this.cmdEdit.TabIndex = 3;
            this.cmdEdit.Text = "Edit";
            this.cmdEdit.UseVisualStyleBackColor = true;
            this.cmdEdit.Click += new EventHandler(this.cmdEdit_Click);
            this.cmdRemove.Location = new Point(0xae, 0xe7);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new Size(0x4b, 0x17);
            this.cmdRemove.TabIndex = 4;
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.UseVisualStyleBackColor = true;
            this.cmdRemove.Click += new EventHandler(this.cmdRemove_Click);
            this.cmdOK.Location = new Point(0xff, 0xe7);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new Size(0x4b, 0x17);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.Text = "Done";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x156, 0x10a);
            base.Controls.Add(this.cmdOK);
            base.Controls.Add(this.cmdRemove);
            base.Controls.Add(this.cmdEdit);
            base.Controls.Add(this.cmdAdd);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.lstQuestions);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "frmRandomQ";
            this.Text = "Random Bot Messages";
            base.Load += new EventHandler(this.frmRandomQ_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public frmRandomQ()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// frmAddMsg returns the entered text in its Tag; the text is added to the node and to the
        /// list, keeping both in the same order.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            frmAddMsg msg = new frmAddMsg();
            if (msg.ShowDialog() == DialogResult.OK)
            {
                string q = msg.Tag.ToString();
                this.node.node.RandomQ.Add(q);
                this.lstQuestions.Items.Add(q);
            }
        }

        private void cmdEdit_Click(object sender, EventArgs e)
        {
            if (this.lstQuestions.SelectedIndices.Count > 0)
            {
                int selectedIndex = this.lstQuestions.SelectedIndices[0];
                // Putting the current text in Tag lets the dialog start with the existing message.
                frmAddMsg msg = new frmAddMsg {
                    Tag = this.node.node.RandomQ[selectedIndex]
                };
                if (msg.ShowDialog() == DialogResult.OK)
                {
                    string str = msg.Tag.ToString();
                    this.node.node.RandomQ[selectedIndex] = str;
                    this.lstQuestions.Items[selectedIndex].Text = str;
                    // Index 0 is the default message, so its new text is also copied to the node's
                    // Question.
                    if (selectedIndex == 0)
                    {
                        this.node.Question = str;
                    }
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            if (this.lstQuestions.SelectedIndices.Count > 0)
            {
                int selectedIndex = this.lstQuestions.SelectedIndices[0];
                // The default message at index 0 is protected; removing any other entry shifts the
                // later entries down one place in both the node's list and the on-screen list.
                if (selectedIndex == 0)
                {
                    MessageBox.Show(this, "Default Message connot be deleted.", Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    this.node.node.RandomQ.RemoveAt(selectedIndex);
                    this.lstQuestions.Items.RemoveAt(selectedIndex);
                }
            }
        }

        private void frmRandomQ_Load(object sender, EventArgs e)
        {
            // For example, if Tag holds a node id whose RandomQ has three strings, three rows are
            // added in that order.
            this.node = DataSource.GetNode(this.Tag.ToString());
            for (int i = 0; i < this.node.node.RandomQ.Count; i++)
            {
                this.lstQuestions.Items.Add(this.node.node.RandomQ[i]);
            }
        }

        private void lstQuestions_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null Label means the in-place edit was cancelled, so nothing is stored.
            if (e.Label == null)
            {
                return;
            }
            // An in-place edit of row 0 updates only the node's Question; edits of other rows
            // update the matching RandomQ entry.
            if (e.Item == 0)
            {
                this.node.Question = e.Label;
            }
            else
            {
                this.node.node.RandomQ[e.Item] = e.Label;
            }
        }
    }
}
