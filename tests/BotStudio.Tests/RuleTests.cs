/*
 * Checks the rules the jobs depend on, using the same StudioTest helpers as the job tests. These
 * are refused renames and empty names, node removal carried into the saved file, log removal that
 * persists, and BotChanged marking. Where a refusal shows a message box, the Dialogs scope answers
 * it. The test then checks its exact text and that the form or data stayed as it was.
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
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests : StudioTest
    {
        [Fact]
        public void RenamingANodeToATakenNameIsRefused() => Ui.Run(() =>
        {
            Start(SampleBot());
            ELabel caption = R.Get<ELabel>(Node("Node_2"), "lblCaption");
            R.Call(caption, "Rename");
            R.Type(caption, "txtCaption", "Node_3");
            using (Dialogs d = new Dialogs().Message(DialogResult.OK))
            {
                // Leaving the text box commits the name. A taken name shows one message and leaves
                // the node's key, caption and lines under Node_2.
                R.Click(caption, "txtCaption_Leave");
                Assert.Equal("Node already exist.", d.Messages.Single());
            }
            Assert.Equal(new[] { "Node_1", "Node_2", "Node_3" }, DataSource.Nodes.Keys);
            Assert.Equal("Node_2", caption.Text);
            Assert.Equal("Node_2", DataSource.Responses["Response_2"].response.FromNode);
        });

        [Fact]
        public void AnEmptyResponseTextIsRefused() => Ui.Run(() =>
        {
            Start(SampleBot());
            bool stayedOpen = false;
            using (Dialogs d = new Dialogs()
                .On<frmResponse>(f =>
                {
                    // Whitespace alone counts as empty. OK shows the message and keeps the dialog
                    // open with no result, so the test closes it and no fourth response is added.
                    R.Type(f, "txtResponse", "  ");
                    R.Click(f, "cmdOK_Click");
                    stayedOpen = f.Visible && f.DialogResult == DialogResult.None;
                    f.Close();
                })
                .Message(DialogResult.OK))
            {
                Do("cmnuNewResponse_Click");
                Assert.Equal("Response text cannot be empty.", d.Messages.Single());
            }
            Assert.True(stayedOpen);
            Assert.Equal(3, DataSource.Responses.Count);
        });

        [Fact]
        public void AnEmptyOrExistingVariableNameIsRefused() => Ui.Run(() =>
        {
            Start(SampleBot());
            bool stayedOpen = false;
            using (Dialogs d = new Dialogs()
                .On<frmAddVar>(f =>
                {
                    // OK with no name and OK with the existing name each show a box, so two OK
                    // answers are queued in that order. The dialog stays open, and name keeps its
                    // value from the sample bot.
                    R.Click(f, "cmdOK_Click");
                    R.Type(f, "txtName", "name");
                    R.Type(f, "txtValue", "Bob");
                    R.Click(f, "cmdOK_Click");
                    stayedOpen = f.DialogResult == DialogResult.None;
                    f.Close();
                })
                .Message(DialogResult.OK)
                .Message(DialogResult.OK))
            {
                Toolbar("btnAddVar");
                Assert.Equal(new[] { "Variable name cannot be empty.", "Variable already exists." }, d.Messages);
            }
            Assert.True(stayedOpen);
            Assert.Equal(new[] { "Response", "name" }, DataSource.Variables.Keys);
            Assert.Equal("", DataSource.Variables["name"]);
        });

        [Fact]
        public void RemovingANodeRemovesItsLinesFromDataSourceAndFromTheSavedFile() => Ui.Run(() =>
        {
            string bot = SampleBot();
            Start(bot);
            // Each sample response touches Node_2, so removing it leaves no responses. Saving back
            // to the bot's own path must drop them from the file and from the remaining nodes'
            // line lists.
            R.Click(Node("Node_2"), "cMnuRemoveNode_Click");
            Assert.Empty(DataSource.Responses);
            Do("mnuSave_Click");
            BotFile saved = BotFile.Read(bot);
            Assert.Empty(saved.Responses);
            Assert.Equal(new[] { "Node_1", "Node_3" }, saved.Nodes.Select(n => n.ID));
            Assert.All(saved.Nodes, n => Assert.Empty(n.InLines.Concat(n.OutLines)));
        });

        [Fact]
        public void RemoveLogRewritesTheLogSoTheEntryStaysRemoved() => Ui.Run(() =>
        {
            string bot = SampleBot();
            LogFailures(bot, "Carol", "maybe", "not sure");
            Start(bot);
            Do("mnuLogger_Click");
            frmBLog log = Open<frmBLog>();
            // Removing the first entry must rewrite the log file, so a fresh editor and a fresh
            // BLogReader both see only the second reply.
            R.Get<ListView>(log, "lvLogs").Items[0].Selected = true;
            R.Click(log, "mnuRemoveLog_Click");
            log.Close();

            Do("mnuLogger_Click");
            ListView rows = R.Get<ListView>(Open<frmBLog>(), "lvLogs");
            Assert.Equal(new[] { "not sure" }, rows.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
            BLogReader reader = new BLogReader(bot);
            reader.Read();
            Assert.Equal("not sure", ((BLog)reader.BLogs.Cast<object>().Single()).rspTxt);
        });

        [Fact]
        public void RenamingOrMinimisingANodeMarksTheBotChanged() => Ui.Run(() =>
        {
            Start(SampleBot());
            ELabel caption = R.Get<ELabel>(Node("Node_2"), "lblCaption");
            R.Call(caption, "Rename");
            R.Type(caption, "txtCaption", "Ask");
            R.Click(caption, "txtCaption_Leave");
            Assert.True(DataSource.BotChanged);
            // BotChanged is reset between the two steps so the minimise is checked on its own.
            DataSource.BotChanged = false;
            R.Click(Node("Ask"), "cmdRestore_Click");
            Assert.True(DataSource.BotChanged);
        });

        [Fact]
        public void ATickSurvivesTheEdgeDialogsAndAnEditedDefaultMessageShows() => Ui.Run(() =>
        {
            Start(SampleBot());
            string shown = null;
            using (new Dialogs()
                .On<frmEditNode>(f =>
                {
                    // Opening the in-edge list and the random question list must not lose the
                    // tick. Editing the first random question through frmAddMsg must show the new
                    // text in the question box.
                    R.Get<CheckBox>(f, "chkMoveToBase").Checked = true;
                    R.Click(f, "cmdInEdges_Click");
                    R.Click(f, "cmdRandomQ_Click");
                    shown = R.Text(f, "txtQ");
                    R.Click(f, "cmdOK_Click");
                })
                .On<frmDetailNode>(f => f.Close())
                .On<frmRandomQ>(f =>
                {
                    R.Get<ListView>(f, "lstQuestions").Items[0].Selected = true;
                    R.Click(f, "cmdEdit_Click");
                    R.Click(f, "cmdOK_Click");
                })
                .On<frmAddMsg>(f => { R.Type(f, "txtMsg", "Your name?"); R.Click(f, "cmdOK_Click"); }))
                R.Click(Node("Node_1"), "cmnuEditNode_Click");
            Assert.True(Node("Node_1").MoveToBase);
            Assert.Equal("Your name?", shown);
        });

        [Fact]
        public void DebugClosesAfterTheLineItTookIsRemoved() => Ui.Run(() =>
        {
            Start(SampleBot());
            using (new Dialogs().Message(DialogResult.OK))
            {
                Toolbar("btnDebug");
                frmDebug debug = Open<frmDebug>();
                R.Type(debug, "txtSend", "Bob");
                R.Click(debug, "cmdSend_Click");
                // The line the debug run took is removed while debug is open, and closing debug
                // must still reset Node_2's caption.
                Main.RemoveResponse("Response_1");
                debug.Close();
            }
            Assert.Equal(Color.Black, R.Get<ELabel>(Node("Node_2"), "lblCaption").ForeColor);
        });

        [Fact]
        public void TheLogEditorOpensEmptyWhenNoLogIsBesideTheBot() => Ui.Run(() =>
        {
            Start(SampleBot());
            // With no log file next to the bot, the editor opens with no rows.
            Do("mnuLogger_Click");
            Assert.Empty(R.Get<ListView>(Open<frmBLog>(), "lvLogs").Items);
        });
    }
}
