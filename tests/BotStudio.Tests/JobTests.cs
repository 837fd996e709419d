/*
 * Drives each job of the bot studio through the forms' own handlers. The StudioTest base starts
 * the main form on a bot, reaches private members through R, and answers dialogs through Dialogs.
 * Each body runs through Ui.Run and then checks DataSource, the node controls and the drawn lines.
 * Handlers in a Dialogs scope are listed in the order the calls inside it are expected to open
 * those dialogs, and message box answers are queued the same way. Most tests start from SampleBot,
 * whose three nodes and three responses the assertions name directly.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorraRia.BotStudio;
using DorraRia.MyWebAssembly;
using Xunit;

namespace BotStudio.Tests
{
    /// <summary>One test per job of issue 3, each run through the program's own forms.</summary>
    public class JobTests : StudioTest
    {
        [Fact]
        public void Job1_StartsWithAnEmptyBotOrDrawsTheBotGivenAsArgument() => Ui.Run(() =>
        {
            // With an empty argument the studio opens an empty bot, where only the built-in
            // Response variable exists and nothing counts as changed.
            Start("");
            Assert.Empty(DataSource.Nodes);
            Assert.Equal(new[] { "Response" }, DataSource.Variables.Keys);
            Assert.False(DataSource.BotChanged);
            Main.Close();

            // The sample bot wires Node_1 to Node_2 by Response_1, Node_2 to Node_3 by Response_2,
            // and Node_2 back to Node_1 by Response_3. Loading it must leave BotChanged false.
            Start(SampleBot());
            Assert.Equal(new[] { "Node_1", "Node_2", "Node_3" }, DataSource.Nodes.Keys);
            Assert.Equal(new Point(300, 220), Node("Node_2").Location);
            Assert.Equal("Hello $name, do you like bots?", Node("Node_2").Question);
            Assert.Equal(new[] { "Response_1" }, Node("Node_1").OutLines);
            AssertWired(DataSource.Responses["Response_1"], "Node_1", "Node_2");
            AssertWired(DataSource.Responses["Response_2"], "Node_2", "Node_3");
            AssertWired(DataSource.Responses["Response_3"], "Node_2", "Node_1");
            // Response_1 leaves Node_1 from its lower out port, so its drawn segments must touch
            // that port.
            Assert.True(Drawn(DataSource.Responses["Response_1"], Node("Node_1").OutDownPort));
            Assert.False(DataSource.BotChanged);
        });

        [Fact]
        public void Job2_NodesAreAddedDraggedMinimisedRenamedEditedAndRemovedWithTheirLines() => Ui.Run(() =>
        {
            Start(SampleBot());
            // A right click at (500, 60) sets where the next new nodes go, so all three ways of
            // adding a node below place Node_4, Node_5 and Node_6 there.
            R.Call(Main, "Form1_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 500, 60, 0));
            Do("mnuNewButton_Click");
            Toolbar("btnNewNode");
            Do("mnuAddNode_Click");
            Assert.All(new[] { "Node_4", "Node_5", "Node_6" }, id => Assert.Equal(new Point(500, 60), Node(id).Location));

            CtlNode n2 = Node("Node_2");
            Line into = DataSource.Responses["Response_1"], outOf = DataSource.Responses["Response_2"];
            // Pressing at (10, 5) and releasing at (50, 45) moves the node by (40, 40), from (300,
            // 220) to (340, 260). The incoming line must then be redrawn to the moved in port.
            R.Call(n2, "Node_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
            R.Call(n2, "CButton_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 50, 45, 0));
            R.Call(n2, "Node_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 50, 45, 0));
            Assert.Equal(new Point(340, 260), n2.NodeLocation);
            Assert.True(Drawn(into, n2.InUpPort));

            // The restore button toggles. First it minimises the node to 18 pixels high and
            // redraws its out line to the minimised port, then it restores it to 111.
            R.Click(n2, "cmdRestore_Click");
            Assert.Equal(18, n2.Height);
            Assert.True(Drawn(outOf, n2.OutDownPort));
            R.Click(n2, "cmdRestore_Click");
            Assert.Equal(111, n2.Height);

            ELabel caption = R.Get<ELabel>(n2, "lblCaption");
            // Renaming goes through the caption's own text box, and leaving it commits the name.
            // That re-keys DataSource.Nodes and rewrites the FromNode and ToNode of every line
            // that touched the node.
            R.Call(caption, "Rename");
            R.Type(caption, "txtCaption", "Ask");
            R.Click(caption, "txtCaption_Leave");
            Assert.Same(n2, Node("Ask"));
            Assert.False(DataSource.Nodes.ContainsKey("Node_2"));
            Assert.Equal("Ask", into.response.ToNode);
            Assert.Equal("Ask", outOf.response.FromNode);

            // The edit dialog sets the question, ticks move-to-base and opens the random question
            // list, which adds a second question through frmAddMsg. The first RandomQ entry is
            // then the edited main question.
            using (new Dialogs()
                .On<frmEditNode>(f =>
                {
                    R.Type(f, "txtQ", "Do you like bots, $name?");
                    R.Get<CheckBox>(f, "chkMoveToBase").Checked = true;
                    R.Click(f, "cmdRandomQ_Click");
                    R.Click(f, "cmdOK_Click");
                })
                .On<frmRandomQ>(f => { R.Click(f, "cmdAdd_Click"); R.Click(f, "cmdOK_Click"); })
                .On<frmAddMsg>(f => { R.Type(f, "txtMsg", "Bots, $name?"); R.Click(f, "cmdOK_Click"); }))
                R.Click(n2, "cmnuEditNode_Click");
            Assert.Equal(new[] { "Do you like bots, $name?", "Bots, $name?" }, n2.node.RandomQ);
            Assert.True(n2.MoveToBase);

            // Removing Ask removes all three sample lines, since each starts or ends at it. Their
            // controls leave the main panel and their ids leave the remaining nodes.
            Main.NodeSelected("Ask");
            Do("mnuRemNode_Click");
            Assert.False(DataSource.Nodes.ContainsKey("Ask"));
            Assert.Empty(DataSource.Responses);
            Assert.Empty(Node("Node_1").OutLines);
            Assert.Empty(Node("Node_3").InLines);
            Assert.Empty(R.Get<Panel>(Main, "MainPanel").Controls.OfType<CtlLine>());
        });

        [Fact]
        public void Job3_ResponsesAreAddedFromEveryEntryEditedSelectedAndRemoved() => Ui.Run(() =>
        {
            // Six responses are added, one from each entry point: the main context menu, the
            // toolbar, the main menu, a node's own add item, the response manager and the detail
            // list of an edit dialog. Answer's first argument is the from node, and null keeps the
            // one the caller preset.
            Start(SampleBot());
            using (new Dialogs()
                .On<frmResponse>(Answer("Node_3", "Node_1", "again"))
                .On<frmResponse>(Answer("Node_1", "Node_3", "skip"))
                .On<frmResponse>(Answer("Node_2", "New Node", "nope"))
                .On<frmResponse>(Answer(null, "Node_3", "loop"))
                .On<frmResponseMgr>(f => { R.Get<ListView>(f, "lvResponses").ContextMenu.MenuItems[0].PerformClick(); R.Click(f, "cmdOK_Click"); })
                .On<frmResponse>(Answer("Node_2", "Node_2", "what?"))
                .On<frmEditNode>(f => { R.Click(f, "cmdOutEdges_Click"); R.Click(f, "cmdOK_Click"); })
                .On<frmDetailNode>(f => { f.ContextMenu.MenuItems[0].PerformClick(); f.Close(); })
                .On<frmResponse>(Answer(null, "Node_2", "back")))
            {
                Do("cmnuNewResponse_Click");
                Toolbar("btnNewRsp");
                Do("mnuAddResponse_Click");
                R.Click(Node("Node_3"), "cmnuAddRsp_Click");
                Do("mnuResponseMgr_Click");
                R.Call(Main, "EditNode", "Node_3");
            }
            AssertWired(Response("again"), "Node_3", "Node_1");
            AssertWired(Response("skip"), "Node_1", "Node_3");
            AssertWired(Response("nope"), "Node_2", "Node_4");
            AssertWired(Response("loop"), "Node_3", "Node_3");
            AssertWired(Response("what?"), "Node_2", "Node_2");
            AssertWired(Response("back"), "Node_3", "Node_2");
            // Three sample responses plus the six added make nine.
            Assert.Equal(9, DataSource.Responses.Count);

            Line skip = Response("skip");
            // Clicking any segment of a line selects the whole line. Its id goes into selLine and
            // the segments turn yellow, checked here on the first.
            R.Call(Segments(skip)[1], "OnClick", System.EventArgs.Empty);
            Assert.Equal(skip.ID, R.Get<string>(Main, "selLine"));
            Assert.Equal(Color.Yellow, Segments(skip)[0].BackColor);
            using (new Dialogs().On<frmResponse>(Answer(null, "Node_2", "skip it")))
                Toolbar("btnEditRsp");
            AssertWired(skip, "Node_1", "Node_2");
            Assert.DoesNotContain(skip.ID, Node("Node_3").InLines);

            using (new Dialogs().On<frmResponse>(Answer(null, "Node_3", "skip")))
                R.Click(Segments(skip)[2], "cmnuEditResponse_Click");
            AssertWired(skip, "Node_1", "Node_3");

            // Removing a line from a segment's menu deletes it from DataSource and from its from
            // node, erases it from the canvas and clears the selection.
            R.Click(Segments(skip)[0], "cmnuRemoveResponse_Click");
            Assert.False(DataSource.Responses.ContainsKey(skip.ID));
            Assert.DoesNotContain(skip.ID, Node("Node_1").OutLines);
            Assert.False(Drawn(skip, Node("Node_3").Bounds));
            Assert.Equal("", R.Get<string>(Main, "selLine"));
        });

        [Fact]
        public void Job4_VariablesBotOptionsManagersAndAbout() => Ui.Run(() =>
        {
            // The dialogs open in this order: add variable, then the variables list, which sets
            // name, removes age and adds city through a second add dialog. Then come bot options,
            // the nodes manager with its properties dialog, the response manager and about.
            Start(SampleBot());
            ListViewItem[] nodeRows = null, responseRows = null;
            string editedNode = null;
            using (new Dialogs()
                .On<frmAddVar>(f => { R.Type(f, "txtName", "age"); R.Type(f, "txtValue", "30"); R.Click(f, "cmdOK_Click"); })
                .On<frmVariables>(f =>
                {
                    R.Select(f, "lvVars", "name");
                    R.Type(f, "txtValue", "Ann");
                    R.Click(f, "cmdSet_Click");
                    R.Select(f, "lvVars", "age");
                    R.Click(f, "cmdRemove_Click");
                    R.Click(f, "cmdAdd_Click");
                    f.Close();
                })
                .On<frmAddVar>(f => { R.Type(f, "txtName", "city"); R.Click(f, "cmdOK_Click"); })
                .On<frmBotOptions>(f =>
                {
                    R.Type(f, "txtError", "Pardon?");
                    R.Pick(f, "cmbStart", "Node_2");
                    R.Pick(f, "cmbType", "HelperBot");
                    R.Click(f, "cmdOK_Click");
                })
                .On<frmNodesMgr>(f =>
                {
                    nodeRows = R.Get<ListView>(f, "lvNodes").Items.Cast<ListViewItem>().ToArray();
                    R.Select(f, "lvNodes", "Node_2");
                    R.Click(f, "cmdProp_Click");
                    f.Close();
                })
                .On<frmEditNode>(f => { editedNode = f.Text; R.Click(f, "cmdOK_Click"); })
                .On<frmResponseMgr>(f => { responseRows = R.Get<ListView>(f, "lvResponses").Items.Cast<ListViewItem>().ToArray(); f.Close(); })
                .On<frmAbout>(f => f.Close()))
            {
                Do("mnuAddVar_Click");
                Do("mnuVariables_Click");
                Do("mnuOptions_Click");
                Do("mnuNodesMgr_Click");
                Do("mnuResponseMgr_Click");
                Do("mnuAboutStudio_Click");
            }
            // Ordinal order puts the capital R of Response ahead of the lower-case names.
            Assert.Equal(new[] { "Response", "city", "name" }, DataSource.Variables.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
            Assert.Equal("Ann", DataSource.Variables["name"]);
            Assert.Equal("Pardon?", DataSource.botOptions.error);
            Assert.Equal("Node_2", DataSource.botOptions.botStartNode);
            Assert.Equal(BotOptions.BotType.HelperBot, DataSource.botOptions.botType);
            // The nodes manager row for Node_2 holds its id and question. It also holds, from the
            // sample wiring, one line in (Response_1) and two out (Response_2 and Response_3).
            Assert.Equal(new[] { "Node_2", "Hello $name, do you like bots?", "1", "2" },
                nodeRows.Single(r => r.Text == "Node_2").SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.Equal("Node_2 Properties", editedNode);
            Assert.Equal(new[] { "Response_1", "Response_2", "Response_3" }, responseRows.Select(r => r.Text));
        });

        [Fact]
        public void Job5_FileNewOpenSaveAndExitAskToSaveAndASavedBotReopensTheSame() => Ui.Run(() =>
        {
            string sample = SampleBot(), saved = Path.Combine(Dir, "saved.bot");
            Start(sample);
            Do("mnuAddNode_Click");
            // The added node marks the bot changed, so New asks to save. No discards the change
            // and empties the bot.
            using (Dialogs d = new Dialogs().Message(DialogResult.No))
            {
                Do("mnuNew_Click");
                Assert.Equal("Do you want to save the changes made to BOT", d.Messages.Single());
            }
            Assert.Empty(DataSource.Nodes);

            // The open dialog's result is preset to the sample file.
            using (new Dialogs().File(R.Get<OpenFileDialog>(Main, "openFD"), sample))
                Do("mnuOpen_Click");
            Assert.Equal(3, DataSource.Nodes.Count);
            Assert.Equal(3, DataSource.Responses.Count);

            // After a fresh open nothing has changed, so this New needs no answer. The right click
            // at (70, 80) places both new nodes there.
            Do("mnuNew_Click");
            R.Call(Main, "Form1_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 70, 80, 0));
            Do("mnuAddNode_Click");
            Do("mnuAddNode_Click");
            using (new Dialogs().On<frmResponse>(Answer("Node_1", "Node_2", "hi")))
                Do("mnuAddResponse_Click");
            Node("Node_1").Question = "Hello?";
            // The first save has no path yet and goes through the save dialog, clearing
            // BotChanged. The second save writes to the same path without a dialog.
            using (new Dialogs().File(R.Get<SaveFileDialog>(Main, "saveFD"), saved))
                Do("mnuSave_Click");
            Assert.False(DataSource.BotChanged);
            Do("mnuSave_Click");

            // Saving the reopened bot must write the same ids, questions, locations and out lines
            // as the first save.
            BotFile before = BotFile.Read(saved);
            using (new Dialogs().File(R.Get<OpenFileDialog>(Main, "openFD"), saved))
                Toolbar("btnOpenProj");
            Assert.Equal(new[] { "Node_1", "Node_2" }, DataSource.Nodes.Keys);
            Assert.Equal("Hello?", Node("Node_1").Question);
            Assert.Equal(new Point(70, 80), Node("Node_1").Location);
            AssertWired(Response("hi"), "Node_1", "Node_2");
            Do("mnuSave_Click");
            BotFile after = BotFile.Read(saved);
            Assert.Equal(before.Nodes.Select(n => n.ID + n.txtQ + n.Location + string.Join(",", n.OutLines)),
                after.Nodes.Select(n => n.ID + n.txtQ + n.Location + string.Join(",", n.OutLines)));

            Do("mnuAddNode_Click");
            // Exit on a changed bot asks to save. Cancel keeps the main form open, and No lets it
            // close.
            using (new Dialogs().Message(DialogResult.Cancel))
                Do("mnuExit_Click");
            Assert.True(Main.Visible);
            using (new Dialogs().Message(DialogResult.No))
                Do("mnuExit_Click");
            Assert.True(Main.IsDisposed || !Main.Visible);
        });

        [Fact]
        public void Job6_ChatAndDebugRunTheSavedBotAndDebugHighlightsThePath() => Ui.Run(() =>
        {
            // Chat runs the bot, and the typed name fills $name in Node_2's question. The one
            // message box shown on the way is answered OK and must carry a To: line.
            Start(SampleBot());
            frmChat chat;
            using (Dialogs d = new Dialogs().Message(DialogResult.OK))
            {
                Do("mnuBotChat_Click");
                chat = Open<frmChat>();
                R.Type(chat, "rtfSend", "Alice");
                R.Click(chat, "cmdSend_Click");
                Assert.Contains("To: boss@example.org", d.Messages.Single());
            }
            Assert.Contains("Hello Alice, do you like bots?", R.Text(chat, "rtfChat"));
            chat.Close();

            Line taken = DataSource.Responses["Response_1"];
            using (new Dialogs().Message(DialogResult.OK))
            {
                // Debug marks the current node's caption red, starting at Node_1. After one reply,
                // Node_2 and every segment of the line taken, Response_1, are red. Closing debug
                // turns them back to black.
                Toolbar("btnDebug");
                frmDebug debug = Open<frmDebug>();
                Assert.Equal(Color.Red, R.Get<ELabel>(Node("Node_1"), "lblCaption").ForeColor);
                R.Type(debug, "txtSend", "Bob");
                R.Click(debug, "cmdSend_Click");
                Assert.Contains("Hello Bob, do you like bots?", R.Text(debug, "rtfChat"));
                Assert.Equal(Color.Red, R.Get<ELabel>(Node("Node_2"), "lblCaption").ForeColor);
                Assert.All(Segments(taken), s => Assert.Equal(Color.Red, s.BackColor));
                debug.Close();
            }
            Assert.Equal(Color.Black, R.Get<ELabel>(Node("Node_2"), "lblCaption").ForeColor);
            Assert.All(Segments(taken), s => Assert.Equal(Color.Black, s.BackColor));
        });

        [Fact]
        public void Job7_LogEditorListsLoggedRepliesSelectsTheirNodeAndAddsAResponseFromOne() => Ui.Run(() =>
        {
            string bot = SampleBot();
            // LogFailures records two unmatched replies for the bot before it opens. The log
            // editor lists them with the question they answered in column 1 and the reply in
            // column 2.
            LogFailures(bot, "Carol", "maybe", "not sure");
            Start(bot);
            Do("mnuLogger_Click");
            frmBLog log = Open<frmBLog>();
            ListView rows = R.Get<ListView>(log, "lvLogs");
            Assert.Equal(new[] { "maybe", "not sure" }, rows.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
            Assert.Equal("Hello $name, do you like bots?", rows.Items[0].SubItems[1].Text);

            // Selecting a log row selects the node whose question it answered. Editing it opens a
            // response from that node with the logged text.
            rows.Items[0].Selected = true;
            Assert.Equal("Node_2", R.Get<string>(Main, "selNode"));
            using (new Dialogs().On<frmResponse>(Answer(null, "Node_1", "maybe")))
                R.Click(log, "mnuEditLog_Click");
            AssertWired(Response("maybe"), "Node_2", "Node_1");
        });

        [Fact]
        public void Job8_OwnerDrawnMenuItemsShowTheirIconAndText() => Ui.Run(() =>
        {
            // Measuring the owner-drawn Open item must give a width over 42 pixels and a height of
            // at least 20.
            Start(SampleBot());
            MenuItem open = R.Get<MenuItem>(Main, "mnuOpen");
            Assert.True(open.OwnerDraw);
            using (Bitmap bmp = new Bitmap(120, 22))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                MeasureItemEventArgs size = new MeasureItemEventArgs(g, open.Index);
                R.Call(open, "OnMeasureItem", size);
                Assert.True(size.ItemWidth > 22 + 20 && size.ItemHeight >= 20);

                // Drawn as selected into a 120 by 22 bitmap, the item fills to its right edge with
                // the highlight colour. It paints image 4 of the main image list with its corner
                // at (3, 3), so that image's pixel (8, 8) lands at (11, 11). Text must appear
                // somewhere in columns 24 to 83.
                R.Call(open, "OnDrawItem", new DrawItemEventArgs(g, SystemInformation.MenuFont, new Rectangle(0, 0, 120, 22), open.Index, DrawItemState.Selected));
                Color highlight = SystemColors.Highlight;
                Assert.Equal(highlight.ToArgb(), bmp.GetPixel(110, 2).ToArgb());
                Assert.Equal(((Bitmap)Main.imgList.Images[4]).GetPixel(8, 8).ToArgb(), bmp.GetPixel(3 + 8, 3 + 8).ToArgb());
                Assert.Contains(Enumerable.Range(24, 60).SelectMany(x => Enumerable.Range(0, 22).Select(y => bmp.GetPixel(x, y))),
                    c => c.ToArgb() != highlight.ToArgb());
            }
        });
    }
}
