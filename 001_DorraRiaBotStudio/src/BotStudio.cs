/*
 * Draws one question node of the bot graph as a draggable box on the canvas, and starts the
 * program. CtlNode wraps a Node model: edits to the question text, size and position go into that
 * model, and each change sets DataSource.BotChanged. Clicks, drags and context-menu choices are
 * reported to the host through events that carry the control's Name. Connected response lines are
 * looked up by ID in DataSource.Responses so they can be redrawn after a move or resize, or
 * detached before the node is removed. Application.Main opens frmMain with an optional home path
 * taken from the command line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;

using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
    /// <summary>
    /// Canvas box for one question node. It mirrors its DorraRia.MyWebAssembly.Node and reports user
    /// actions to its host through the events below.
    /// </summary>
    public class CtlNode : System.Windows.Forms.UserControl, IComparer<string>
    {
        //constructor.
        public CtlNode(DorraRia.MyWebAssembly.Node node)
        {
            InitializeComponent();
            // The designer-built text box is filled from this node only after InitializeComponent
            // has run; false means no line lookup happens during construction.
            _node = node;

            //Register transparanet events for all the component.
            this.lblCaption.Click += new EventHandler(CButton_Click);
            this.lblCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CButton_MouseMove);
            this.lblCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(Node_MouseDown);
            this.lblCaption.MouseUp += new System.Windows.Forms.MouseEventHandler(Node_MouseUp);

            // The label and its inner label each get the same handlers, so the box can be dragged
            // and selected from either surface.
            this.lblCaption.InnerLabel.Click += new EventHandler(CButton_Click);
            this.lblCaption.InnerLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CButton_MouseMove);
            this.lblCaption.InnerLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(Node_MouseDown);
            this.lblCaption.InnerLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(Node_MouseUp);

            this.txtQ.Text = node.txtQ;
            SetMinState(false);
        }

        //events.
        public event editNode EditNode;
        /// <summary>
        /// Each of these events passes the control's Name, not the node ID, so the host must name
        /// the control so it can find it again.
        /// </summary>
        public delegate void editNode(string ID);
        public event exClick ExClick;
        public delegate void exClick(object sender, EventArgs e, string ID);
        public delegate void exMouseMove(object sender, MouseEventArgs e, string ID);
        public event exMouseMove ExMouseMove;
        public delegate void exMouseDown(object sender, MouseEventArgs e, string ID);
        public event exMouseDown ExMouseDown;
        public event exMouseUp ExMouseUp;
        public delegate void exMouseUp(object sender, MouseEventArgs e, string ID);
        public delegate void removeNode(string ID);
        public event removeNode RemoveNode;
        public delegate void addResponse(string ID);
        public event addResponse AddResponse;

        //members.
        private DorraRia.MyWebAssembly.Node _node = new DorraRia.MyWebAssembly.Node();
        private System.Windows.Forms.TextBox txtQ;
        private System.Windows.Forms.ContextMenu cMnu;
        private System.Windows.Forms.MenuItem cMnuRemoveNode;
        private ELabel lblCaption;
        private bool btnIsDown;
        private System.Windows.Forms.MenuItem cmnuEditNode;
        private System.Windows.Forms.MenuItem cmnuAddRsp;
        private Point left_click_Point;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.Button cmdRestore;
        private System.Windows.Forms.MenuItem cmnuRename;
        private System.ComponentModel.IContainer components;
        
        //properties.
        public string ID
        {
            get { return node.ID; }
            // Sets the model ID and shows it as the caption, so the two stay the same.
            set { node.ID = value; this.lblCaption.Text = value; }
        }
        public string Question
        {
            get { return node.txtQ; }
            // Writes the text box only; the model gets the new text through txtQ_TextChanged.
            set { this.txtQ.Text = value; }
        }
        void CButton_Click(object sender, EventArgs e)
        {
            setColor();
            if (ExClick != null)
                ExClick(sender, e, Name);  
        }

        void CButton_MouseMove(object sender, MouseEventArgs e)
        {
            if (btnIsDown)
            {                
                Point temp = new Point();
                Point tempFirstPt = this.Location;
                // New position = old position + cursor offset − offset where the button was
                // pressed. Example: box at (100,50), grabbed at (10,5), cursor now at (14,9) gives
                // (104,54), so the grabbed point stays under the cursor.
                temp.X = (tempFirstPt.X + e.X) - left_click_Point.X;
                temp.Y = (e.Y + this.Location.Y) - left_click_Point.Y;
                this.Location = temp;
                // Attached lines follow their end ports, so they are recomputed on every move
                // step.
                RefreshLines();
                DataSource.BotChanged = true;
                if (ExMouseMove != null)
                    ExMouseMove(sender, e, Name);       
            }
        }

        public Point NodeLocation
        {
            get { return node.Location; }
            set { node.Location = value; }
        }

        void Node_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                btnIsDown = true;
                // Stores the grab offset used by CButton_MouseMove; dragging happens only while
                // btnIsDown is true.
                left_click_Point = new Point(e.X, e.Y);
                this.Text = ("X = " + e.X) +( "Y = " + e.Y);
            }
            setColor();
        }

        void Node_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag, including buttons other than the left one.
            btnIsDown = false;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlNode));
            this.txtQ = new System.Windows.Forms.TextBox();
            this.lblCaption = new ELabel();
            this.cMnu = new System.Windows.Forms.ContextMenu();
            this.cmnuAddRsp = new System.Windows.Forms.MenuItem();
            this.cmnuEditNode = new System.Windows.Forms.MenuItem();
            this.cMnuRemoveNode = new System.Windows.Forms.MenuItem();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.cmdRestore = new System.Windows.Forms.Button();
            this.cmnuRename = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // txtQ
            // 
            this.txtQ.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.txtQ.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtQ.Location = new System.Drawing.Point(7, 17);
            this.txtQ.Multiline = true;
            this.txtQ.Name = "txtQ";
            this.txtQ.Size = new System.Drawing.Size(98, 88);
            this.txtQ.TabIndex = 0;
            this.txtQ.TextChanged += new System.EventHandler(this.txtQ_TextChanged);
            // 
            // lblCaption
            // 
            this.lblCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblCaption.ContextMenu = this.cMnu;
            this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(94, 18);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.DoubleClick += new System.EventHandler(this.cmnuEditNode_Click);
            // 
            // cMnu
            // 
            this.cMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmnuAddRsp,
            this.cmnuEditNode,
            this.cmnuRename,
            this.cMnuRemoveNode});
            // 
            // cmnuAddRsp
            // 
            this.cmnuAddRsp.Index = 0;
            this.cmnuAddRsp.Text = "Add Response";
            this.cmnuAddRsp.Click += new System.EventHandler(this.cmnuAddRsp_Click);
            // 
            // cmnuEditNode
            // 
            this.cmnuEditNode.DefaultItem = true;
            this.cmnuEditNode.Index = 1;
            this.cmnuEditNode.Text = "Properties";
            this.cmnuEditNode.Click += new System.EventHandler(this.cmnuEditNode_Click);
            // 
            // cMnuRemoveNode
            // 
            this.cMnuRemoveNode.Index = 3;
            this.cMnuRemoveNode.Text = "Remove";
            this.cMnuRemoveNode.Click += new System.EventHandler(this.cMnuRemoveNode_Click);
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "");
            this.imgList.Images.SetKeyName(1, "");
            this.imgList.Images.SetKeyName(2, "");
            // 
            // cmdRestore
            // 
            this.cmdRestore.BackgroundImage = global::DorraRia.BotStudio.Properties.Resources.min;
            this.cmdRestore.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cmdRestore.Location = new System.Drawing.Point(91, 0);
            this.cmdRestore.Name = "cmdRestore";
            this.cmdRestore.Size = new System.Drawing.Size(18, 18);
            this.cmdRestore.TabIndex = 2;
            this.cmdRestore.UseVisualStyleBackColor = true;
            this.cmdRestore.Click += new System.EventHandler(this.cmdRestore_Click);
            // 
            // cmnuRename
            // 
            this.cmnuRename.Index = 2;
            this.cmnuRename.Text = "Rename";
            this.cmnuRename.Click += new System.EventHandler(this.cmnuRename_Click);
            // 
            // CtlNode
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.cmdRestore);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.txtQ);
            this.Name = "CtlNode";
            this.Size = new System.Drawing.Size(111, 111);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //method to refresth lines associated with this node.
        public void RefreshLines()
        {
            for (int i = 0; i < node.InLines.Count; i++)
            {
                // Each ID in the node's line lists must be a key in DataSource.Responses; a
                // missing key makes the indexer throw.
                Line line = DataSource.Responses[node.InLines[i].ToString()];
                line.reset();
            }

            for (int i = 0; i < node.OutLines.Count; i++)
            {
                Line line = DataSource.Responses[node.OutLines[i].ToString()];
                line.reset();
            }
        }
        public void setColor()
        {
            this.BackgroundImage = imgList.Images[1];
            this.lblCaption.ForeColor = System.Drawing.Color.Yellow;
        }
        public void setDebugColor()
        {
            this.BackgroundImage = imgList.Images[2];
            this.lblCaption.ForeColor = System.Drawing.Color.Red;
            this.txtQ.Focus();
        }
        public void resetColor()
        {
            this.BackgroundImage = imgList.Images[0];
            this.lblCaption.ForeColor = System.Drawing.Color.Black;
        }

        public void Remove()
        {

            // Walks backward, which keeps the indexes valid if RemoveLine removes entries from
            // this same list.
            for (int i = node.InLines.Count - 1; i >= 0; i--)
            {
                Line line = DataSource.Responses[node.InLines[i].ToString()];
                line.RemoveLine();
            }

            for (int i = node.OutLines.Count - 1; i >= 0; i--)
            {
                Line line = DataSource.Responses[node.OutLines[i].ToString()];
                line.RemoveLine();
            }
            DataSource.BotChanged = true;
        }

        private void cMnuRemoveNode_Click(object sender, EventArgs e)
        {
            // Lines are detached before the host is told, so the host removes a node that has no
            // connections left.
            Remove();
            if (this.RemoveNode != null)
            {
                this.RemoveNode(this.Name);
            }
            DataSource.BotChanged = true;
        }

        private void cmnuEditNode_Click(object sender, EventArgs e)
        {
            if (this.EditNode != null)
            {
                this.EditNode(this.Name);
            }
            DataSource.BotChanged = true;
        }

        private void txtQ_TextChanged(object sender, EventArgs e)
        {
            // Keeps the model's question text matched to the text box on every keystroke.
            node.txtQ = this.txtQ.Text;
            DataSource.BotChanged = true;
        }

        private void cmnuAddRsp_Click(object sender, EventArgs e)
        {
            if (this.AddResponse != null)
            {
                this.AddResponse(this.Name);
            }
            DataSource.BotChanged = true;
        }

        public DorraRia.MyWebAssembly.Node node
        {
            get { return this._node; }
        }


        //Is converted node to root.
        public bool MoveToRoot
        {
            get { return this._node.MoveToRoot; }
            set { this._node.MoveToRoot = value; }
        }

        //Is converted node to Base.
        public bool MoveToBase
        {
            get { return this._node.MoveToBase; }
            set { this._node.MoveToBase = value; }
        }

        public List<string> InLines
        {
            get { return node.InLines; }
        }
        
        public List<string> OutLines
        {
            get { return node.OutLines; }
        }


        #region Sorting
        public void sortOutLines()
        {
            // Sorts the outgoing line IDs using the Compare method below, ordered by their
            // responses' priority.
            node.OutLines.Sort(this);
        }
        public int Compare(string x, string y)
        {
            Line line_1 = DataSource.Responses[x.ToString()];
            Line line_2 = DataSource.Responses[y.ToString()];

            // Lower priority numbers sort first. List.Sort is not stable, so lines of equal
            // priority may change places.
            if (line_1.response.priority < line_2.response.priority)
            {
                return -1;
            }
            if (line_1.response.priority > line_2.response.priority)
            {
                return 1;
            }
            return 0;
        }
        #endregion
        #region ports
        public int Gap
        {
            // Inset in pixels that separates incoming ports from outgoing ports on the same side.
            get { return 15; }
        }
        public Point InUpPort
        {
            // Incoming ports sit Gap from the right or bottom edge and outgoing ports sit Gap from
            // the left or top edge. Example: a 111×111 box at (100,50) has InUpPort (196,50) and
            // OutUpPort (115,50).
            get { Point Loc = this.Location; return new Point(Loc.X + this.Width - Gap, this.Location.Y); }
        }
        public Point InDownPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X + this.Width - Gap, this.Location.Y + this.Height); }
        }
        public Point InRightPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X + this.Width, this.Location.Y + this.Height - Gap); }
        }
        public Point InLeftPort
        {
            // All ports come from the current Location, Width and Height, so they move with drags
            // and with the minimized height.
            get { Point Loc = this.Location; return new Point(Loc.X, this.Location.Y + this.Height - Gap); }
        }
        public Point OutUpPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X + Gap, this.Location.Y); }
        }
        public Point OutDownPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X + Gap, this.Location.Y + this.Height); }
        }
        public Point OutRightPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X + this.Width, this.Location.Y + Gap); }
        }
        public Point OutLeftPort
        {
            get { Point Loc = this.Location; return new Point(Loc.X, this.Location.Y + Gap); }
        }
        #endregion


        private void cmdRestore_Click(object sender, EventArgs e)
        {
            // Toggles the saved state, then resizes and redraws lines, because port positions
            // depend on Height.
            _node.IsMinimized = !_node.IsMinimized;
            SetMinState(true);
            DataSource.BotChanged = true;
        }
        private void SetMinState(bool refreshLines)
        {
            if (_node.IsMinimized)
            {
                this.cmdRestore.BackgroundImage = global::DorraRia.BotStudio.Properties.Resources.restore;
                // Minimized shows only the 18-pixel caption row; 111 is the full size set in
                // InitializeComponent.
                this.Height = 18;
            }
            else
            {
                this.cmdRestore.BackgroundImage = global::DorraRia.BotStudio.Properties.Resources.min;
                this.Height = 111;
            }
            if (refreshLines)
                RefreshLines();
        }

        private void cmnuRename_Click(object sender, EventArgs e)
        {
            // Renaming is done inside the label's own Rename method.
            this.lblCaption.Rename();
        }

    }

    public class Application
    {
        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.DoEvents();
            string home = "";
            // Only the last argument is kept; with no arguments home stays empty.
            for (int i = 0; i < args.Length; i++)
            {
                 home =  args[i];
            }

            System.Windows.Forms.Application.Run(new frmMain(home));

        }

        /// <summary>
        /// Static display name of the program.
        /// </summary>
        public static string Name = "Bot Studio";
    }

}
