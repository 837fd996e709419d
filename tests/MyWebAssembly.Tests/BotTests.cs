/*
 * Tests for a chat bot engine that build bot definitions in memory or on disk, drive a
 * conversation through `GetMessage` and assert on the text returned, the current node, the
 * variables and the raised events. The helpers `N` and `R` wire nodes and responses into a
 * `BotFile` so that node link lists and the response list agree, and `Start` brings a bot to the
 * point where it waits for its first reply. Further tests write, reread and rewrite bot files with
 * `BotFile`, `BotWriter`/`BotReader` and `BLogReader`/`BLogWriter`. Each test instance works in
 * its own temporary directory, created in the constructor and deleted in `Dispose`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using DorraRia.MyWebAssembly;
using Xunit;

namespace MyWebAssembly.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test method and disposes it afterwards, so each test
    /// gets a fresh directory and leaves no files behind.
    /// </summary>
    public class BotTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) keeps directories from separate
        /// instances running in parallel from colliding.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "botengine_" + Guid.NewGuid().ToString("N"));

        public BotTests() { Directory.CreateDirectory(dir); }
        /// <summary>
        /// The recursive delete also removes the files the tests write, such as `chat.bot` and
        /// `logged.blog`.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// The first message becomes the node's main text and any further ones go to `RandomQ`;
        /// calling with no messages throws on `messages[0]`. Every node is placed at (10, 20),
        /// which the round-trip tests check after reading back.
        /// </summary>
        private static Node N(BotFile bf, string id, params string[] messages)
        {
            Node n = new Node(id, messages[0], new Point(10, 20));
            for (int i = 1; i < messages.Length; i++) n.RandomQ.Add(messages[i]);
            bf.Nodes.Add(n);
            return n;
        }

        /// <summary>
        /// Besides adding the response, this records its id in the source node's `OutLines` and the
        /// target node's `InLines`, so both nodes must already be in `bf.Nodes`; otherwise `Find`
        /// returns null and the `Add` throws.
        /// </summary>
        private static Response R(BotFile bf, string id, string from, string to, string text,
            ResponseOperator op = ResponseOperator.Exact, int priority = 1)
        {
            Response r = new Response(from, to, text, op, 0.5, priority, id, new List<Event>(), new List<Statement>());
            bf.Responses.Add(r);
            bf.Nodes.Find(n => n.ID == from).OutLines.Add(id);
            bf.Nodes.Find(n => n.ID == to).InLines.Add(id);
            return r;
        }

        /// <summary>
        /// The first `GetMessage` with no reply returns the start node's text, so the next
        /// `GetMessage(reply)` is matched against the responses leaving the start node.
        /// </summary>
        private static Bot Start(BotFile bf)
        {
            Bot bot = new Bot(bf);
            bot.initialize();
            bot.GetMessage();
            return bot;
        }

        [Fact]
        public void ChatJob_LoadsFileFollowsResponseRunsStatementsAndRaisesEvents()
        {
            // The "Response" variable is the one the statement below reads as `$Response`; the
            // test expects it to hold the user's reply, here "Ann".
            BotFile bf = new BotFile();
            bf.Variables.Add(new Variable("Response", ""));
            bf.Variables.Add(new Variable("name", ""));
            N(bf, "Node_1", "Your name?");
            N(bf, "Node_2", "Hello $name, welcome");
            // The response text "?" is expected to accept any reply, since "Ann" has to follow it
            // to `Node_2`.
            Response r = R(bf, "Response_1", "Node_1", "Node_2", "?");
            r.stats.Add(new Statement("name", "$Response"));
            r.events.Add(new Event("boss@example.org", "new user", MessageType.Email));
            string path = Path.Combine(dir, "chat.bot");
            bf.Write(path);

            // Loading from the path instead of the in-memory `BotFile` makes this test also cover
            // `Write` followed by a load.
            Bot bot = new Bot(path);
            bot.initialize();
            List<Event> raised = null;
            object passed = null;
            // Each handler keeps only the last value it receives, which is enough because a single
            // response is followed.
            bot.BotEvent += evs => raised = evs;
            bot.NodeChangeEvent += o => passed = o;

            Assert.Equal("Your name?", bot.GetMessage());
            // `Node_1` still has an outgoing response, so the chat is not at its end; `Node_2` has
            // none, and the last assertion expects `LastMessage` to be true there.
            Assert.False(bot.LastMessage);
            // `$name` in the node text is replaced with the value the statement just stored,
            // giving "Hello Ann, welcome".
            Assert.Equal("Hello Ann, welcome", bot.GetMessage("Ann"));
            Assert.Equal("Node_2", bot.CurrentNode);
            Assert.Equal("Ann", bot.Variables["name"]);
            Assert.Equal("new user", Assert.Single(raised).message);
            Assert.Equal("Response_1", ((Response)passed).id);
            Assert.True(bot.LastMessage);
        }

        [Fact]
        public void Initialize_RefusesMissingStartOrBaseNode()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "hi");
            bf.BotSettings.botStartNode = "Nowhere";
            // The bot can be constructed with a bad start node; the check only happens in
            // `initialize`, which throws a plain `Exception` with this exact message.
            Assert.Equal("Bot's Start Node not found.", Assert.Throws<Exception>(() => new Bot(bf).initialize()).Message);

            // Fresh settings reset the start node, so only the base node is wrong in the second
            // check.
            bf.BotSettings = new BotOptions();
            bf.BotSettings.botBaseNode = "Nowhere";
            Assert.Equal("Bot's Base Node not found.", Assert.Throws<Exception>(() => new Bot(bf).initialize()).Message);
        }

        /// <summary>
        /// The rows show that matching ignores case ("YES" matches "yes"), and that `DoesntContain`
        /// tests substrings, so "hotdog" contains "dog". The double space in "red  blue" must not
        /// produce an empty word that matches every reply. `ContainWords` needs all the words in
        /// any order, and `DoesnotContainWords` fails as soon as one of them appears ("a big box").
        /// </summary>
        [Theory]
        [InlineData(ResponseOperator.Exact, "yes", "YES", true)]
        [InlineData(ResponseOperator.Exact, "yes", "yes please", false)]
        [InlineData(ResponseOperator.Contains, "dog", "I have a Dog", true)]
        [InlineData(ResponseOperator.DoesntContain, "dog", "I have a cat", true)]
        [InlineData(ResponseOperator.DoesntContain, "dog", "hotdog", false)]
        [InlineData(ResponseOperator.BeginWith, "my name", "My name is Ann", true)]
        [InlineData(ResponseOperator.BeginWith, "name", "My name is Ann", false)]
        [InlineData(ResponseOperator.EndWith, "thanks", "ok thanks", true)]
        [InlineData(ResponseOperator.AnyOfTheWords, "red  blue", "I like blue", true)]
        [InlineData(ResponseOperator.AnyOfTheWords, "red  blue", "I like green", false)]
        [InlineData(ResponseOperator.NotAnyOfTheWords, "red blue", "green", true)]
        [InlineData(ResponseOperator.NotAnyOfTheWords, "red blue", "blue", false)]
        [InlineData(ResponseOperator.ContainWords, "big red", "a red big box", true)]
        [InlineData(ResponseOperator.ContainWords, "big red", "a red box", false)]
        [InlineData(ResponseOperator.DoesnotContainWords, "big red", "a blue box", true)]
        [InlineData(ResponseOperator.DoesnotContainWords, "big red", "a big box", false)]
        public void Operators_MatchTheReplyAsNamed(ResponseOperator op, string text, string reply, bool matches)
        {
            BotFile bf = new BotFile();
            // A distinct error text lets a failed match be told apart from the node text
            // "matched".
            bf.BotSettings.error = "??";
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "matched");
            R(bf, "Response_1", "Node_1", "Node_2", text, op);
            Assert.Equal(matches ? "matched" : "??", Start(bf).GetMessage(reply));
        }

        [Fact]
        public void Responses_AreTriedHighestPriorityFirst_AndUnmatchedGivesError()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "low");
            N(bf, "Node_3", "high");
            // Both responses match any reply containing "a"; only the priority decides which one
            // is followed.
            R(bf, "Response_1", "Node_1", "Node_2", "a", ResponseOperator.Contains, 1);
            R(bf, "Response_2", "Node_1", "Node_3", "a", ResponseOperator.Contains, 5);
            Bot bot = Start(bf);
            // An unmatched reply returns the error text and leaves the bot on `Node_1`, so the
            // following reply is still tried there.
            Assert.Equal(bf.BotSettings.error, bot.GetMessage("zzz"));
            Assert.Equal("Node_1", bot.CurrentNode);
            // Priority 5 beats priority 1, so `Response_2` to `Node_3` wins.
            Assert.Equal("high", bot.GetMessage("a"));
        }

        [Fact]
        public void Dash_MovesOnAtOnceAndMatchesTheReplyThere()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "menu");
            N(bf, "Node_3", "bye");
            // A "-" response is followed at once without consuming the reply, so "quit" is matched
            // at `Node_2` instead.
            R(bf, "Response_1", "Node_1", "Node_2", "-");
            R(bf, "Response_2", "Node_2", "Node_3", "quit");
            Assert.Equal("bye", Start(bf).GetMessage("quit"));
        }

        /// <summary>Fails instead of hanging the test run.</summary>
        private static T Within<T>(Func<T> job)
        {
            // If the job does not finish within 5000 ms, the assertion fails with "hangs". The
            // task is not cancelled and keeps running in the background.
            Task<T> t = Task.Run(job);
            Assert.True(t.Wait(5000), "hangs");
            return t.Result;
        }

        [Fact]
        public void EmptyMovesThatCannotGoOn_EndWithTheError()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "menu");
            // These two "-" responses form a cycle between `Node_1` and `Node_2`; the test expects
            // the error text instead of an endless loop.
            R(bf, "Response_1", "Node_1", "Node_2", "-");
            R(bf, "Response_2", "Node_2", "Node_1", "-");
            Bot bot = Start(bf);
            Assert.Equal(bf.BotSettings.error, Within(() => bot.GetMessage("hi")));

            // The start node was left for the base once already when the chat restarts there.
            bf = new BotFile();
            N(bf, "Node_1", "start").MoveToBase = true;
            N(bf, "Node_2", "base");
            R(bf, "Response_1", "Node_1", "Node_2", "x");
            bf.BotSettings.botBaseNode = "Node_2";
            bot = Start(bf);
            Assert.Equal(bf.BotSettings.error, bot.GetMessage("zzz"));
            // Reading the message again without a reply sets up a second unmatched reply from the
            // same state.
            bot.GetMessage();
            Assert.Equal(bf.BotSettings.error, Within(() => bot.GetMessage("zzz")));
        }

        [Fact]
        public void MoveToBase_ReturnsToBaseNodeWhenNothingMatches()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "base");
            // `Node_2` leads only on "more". A reply it cannot match sends the bot back to the
            // base node (`Node_1` under the default settings), where `Response_3` matches "help"
            // and reaches `Node_3`.
            N(bf, "Node_2", "second").MoveToBase = true;
            N(bf, "Node_3", "help");
            R(bf, "Response_1", "Node_1", "Node_2", "go");
            R(bf, "Response_2", "Node_2", "Node_3", "more");
            R(bf, "Response_3", "Node_1", "Node_3", "help");
            Bot bot = Start(bf);
            bot.GetMessage("go");
            Assert.Equal("help", bot.GetMessage("help"));
            Assert.Equal("Node_3", bot.CurrentNode);
        }

        [Fact]
        public void MoveToRoot_FollowsFurtherMatchesWithTheSameReply()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "middle").MoveToRoot = true;
            N(bf, "Node_3", "deep");
            // "large pizza" contains "pizza" and reaches `Node_2`. Because `MoveToRoot` is set
            // there, the same reply is matched again and contains "large", so the bot ends at
            // `Node_3` with "deep".
            R(bf, "Response_1", "Node_1", "Node_2", "pizza", ResponseOperator.Contains);
            R(bf, "Response_2", "Node_2", "Node_3", "large", ResponseOperator.Contains);
            Bot bot = Start(bf);
            Assert.Equal("deep", bot.GetMessage("large pizza"));
            Assert.Equal("Node_3", bot.CurrentNode);
        }

        [Fact]
        public void HelperBot_LeavesADeadEndForTheBaseNode_WhereAQABotStays()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "how can I help");
            // `Node_2` has no outgoing responses but has `MoveToBase`, so the bot type decides
            // whether the chat ends there.
            N(bf, "Node_2", "price is 5").MoveToBase = true;
            N(bf, "Node_3", "open at 9");
            R(bf, "Response_1", "Node_1", "Node_2", "price", ResponseOperator.Contains);
            R(bf, "Response_2", "Node_1", "Node_3", "hours", ResponseOperator.Contains);
            bf.BotSettings.botType = BotOptions.BotType.HelperBot;
            Bot bot = Start(bf);
            bot.GetMessage("price?");
            // Under `HelperBot` the dead end does not count as the last message, and "and hours?"
            // is matched at the base node, reaching `Node_3`.
            Assert.False(bot.LastMessage);
            Assert.Equal("open at 9", bot.GetMessage("and hours?"));

            // The same `bf` is reused with only the type changed; `Start` builds a new bot from
            // it. As a `QABot` the bot stays at `Node_2`, so the reply yields the error.
            bf.BotSettings.botType = BotOptions.BotType.QABot;
            bot = Start(bf);
            bot.GetMessage("price?");
            Assert.Equal(bf.BotSettings.error, bot.GetMessage("and hours?"));
        }

        [Fact]
        public void VariableInResponseText_IsComparedWithItsCurrentValue()
        {
            BotFile bf = new BotFile();
            bf.Variables.Add(new Variable("pw", ""));
            N(bf, "Node_1", "pick a word");
            N(bf, "Node_2", "repeat it").MoveToBase = true;
            N(bf, "Node_3", "well done");
            // The first reply, "apple", is stored in `pw` and the bot moves to `Node_2`.
            R(bf, "Response_1", "Node_1", "Node_2", "?").stats.Add(new Statement("pw", "$Response"));
            R(bf, "Response_2", "Node_2", "Node_3", "$pw");
            Bot bot = Start(bf);
            bot.GetMessage("apple");
            // "pear" is compared with the current value "apple" and fails. `MoveToBase` sends it
            // to `Node_1`, where "?" matches, `pw` becomes "pear" and `Node_2` answers again.
            Assert.Equal("repeat it", bot.GetMessage("pear"));
            // Now `$pw` holds "pear", so the same reply matches and reaches `Node_3`.
            Assert.Equal("well done", bot.GetMessage("pear"));
        }

        [Fact]
        public void BotFile_RoundTripKeepsTheWholeBot()
        {
            BotFile bf = new BotFile();
            bf.Variables.Add(new Variable("age", "5"));
            N(bf, "Node_1", "Hello", "Hi").MoveToRoot = true;
            N(bf, "Node_2", "Bye").IsMinimized = true;
            Response r = R(bf, "Response_1", "Node_1", "Node_2", "x", ResponseOperator.ContainWords, 3);
            r.stats.Add(new Statement("age", "6"));
            r.events.Add(new Event("a@b", "m", MessageType.InstantMessage));
            // The `BotOptions` arguments are the error text, the start node, the base node and the
            // type; the assertions below read "Node_2" back as the base node.
            bf.BotSettings = new BotOptions("err", "Node_1", "Node_2", BotOptions.BotType.HelperBot);
            string path = Path.Combine(dir, "round.bot");
            bf.Write(path);
            // Writing what was just read and reading it again checks that a read file carries
            // everything needed to be written unchanged.
            BotFile.Read(path).Write(path);

            BotFile back = BotFile.Read(path);
            Assert.Equal(new[] { "Hello", "Hi" }, back.Nodes[0].RandomQ);
            Assert.Equal(new Point(10, 20), back.Nodes[0].Location);
            Assert.True(back.Nodes[0].MoveToRoot);
            Assert.True(back.Nodes[1].IsMinimized);
            Assert.Equal(new[] { "Response_1" }, back.Nodes[0].OutLines);
            Assert.Equal(new[] { "Response_1" }, back.Nodes[1].InLines);
            Response br = Assert.Single(back.Responses);
            Assert.Equal(ResponseOperator.ContainWords, br.rspOperator);
            Assert.Equal(3, br.priority);
            // `Statement.ToString` renders as "name = value", so "age = 6" confirms both parts
            // survived.
            Assert.Equal("age = 6", Assert.Single(br.stats).ToString());
            Assert.Equal(MessageType.InstantMessage, Assert.Single(br.events).MType);
            Assert.Equal("5", Assert.Single(back.Variables).varValue);
            Assert.Equal("err", back.BotSettings.error);
            Assert.Equal("Node_2", back.BotSettings.botBaseNode);
            Assert.Equal(BotOptions.BotType.HelperBot, back.BotSettings.botType);
        }

        [Fact]
        public void BotWriterAndReader_RoundTrip_AndRefuseOtherShapes()
        {
            BotFile bf = new BotFile();
            Node n1 = N(bf, "Node_1", "Hello");
            n1.MoveToBase = true;
            N(bf, "Node_2", "Bye");
            Response r = R(bf, "Response_1", "Node_1", "Node_2", "yes", ResponseOperator.BeginWith, 2);
            r.stats.Add(new Statement("v", "1"));
            r.events.Add(new Event("a@b", "m", MessageType.Email));
            string path = Path.Combine(dir, "hand.bot");
            BotWriter w = new BotWriter(path);
            // `BotWriter` takes nodes, responses and variables in maps keyed by id or name rather
            // than in lists.
            foreach (Node n in bf.Nodes) w.Nodes[n.ID] = n;
            w.Responses[r.id] = r;
            w.Variables["v"] = "0";
            // Here the start node is "Node_2" (second argument), which
            // `rd.botOptions.botStartNode` reads back.
            w.botOptions = new BotOptions("err", "Node_2", "Node_1", BotOptions.BotType.HelperBot);
            // The two queues are written out and expected back with their items in the same order.
            Queue rn = new Queue(new[] { "Node_9" }), rr = new Queue(new[] { "Response_7", "Response_8" });
            w.remNodes = rn;
            w.remResponses = rr;
            w.Write();

            BotReader rd = new BotReader(path);
            rd.Read();
            Node back = (Node)rd.Nodes["Node_1"];
            Assert.Equal("Hello", back.txtQ);
            Assert.True(back.MoveToBase);
            Assert.Equal(new Point(10, 20), back.Location);
            Assert.Equal(new[] { "Response_1" }, back.OutLines);
            Assert.Equal(new[] { "Response_1" }, ((Node)rd.Nodes["Node_2"]).InLines);
            Response br = (Response)rd.Responses["Response_1"];
            Assert.Equal("yes", br.ResponseText);
            Assert.Equal(ResponseOperator.BeginWith, br.rspOperator);
            Assert.Equal(2, br.priority);
            Assert.Equal("v = 1", Assert.Single(br.stats).ToString());
            Assert.Equal("a@b", Assert.Single(br.events).email);
            Assert.Equal("0", rd.Variables["v"]);
            Assert.Equal("Node_2", rd.botOptions.botStartNode);
            Assert.Equal(BotOptions.BotType.HelperBot, rd.botOptions.botType);
            Assert.Equal(new object[] { "Node_9" }, rd.remNodes.ToArray());
            Assert.Equal(new object[] { "Response_7", "Response_8" }, rd.remResponses.ToArray());

            // Simple fields may follow the sections of a node or a response.
            File.WriteAllText(path, "<BOT><Responses><Response><FromNode>Node_1</FromNode><ToNode>Node_2</ToNode>"
                + "<Statements /><Events /><id>Response_1</id><rspTxt>yes</rspTxt></Response></Responses><Nodes>"
                + "<Node><Location><X>1</X><Y>2</Y></Location><ID>Node_1</ID><txtQ>q</txtQ></Node></Nodes></BOT>");
            rd = new BotReader(path);
            // Running the read in `Within` turns an endless loop on the unusual element order into
            // a failure instead of a stuck test run.
            Within(() => { rd.Read(); return true; });
            Assert.Equal("yes", ((Response)rd.Responses["Response_1"]).ResponseText);
            Assert.Equal("q", ((Node)rd.Nodes["Node_1"]).txtQ);

            string other = Path.Combine(dir, "other.bot");
            // An unknown element under `BOT` must make `Read` throw a plain `Exception` with this
            // message.
            File.WriteAllText(other, "<BOT><Stuff/></BOT>");
            Assert.Equal("Unknown data format or corrupt file.",
                Assert.Throws<Exception>(() => new BotReader(other).Read()).Message);
        }

        [Fact]
        public void FailureLog_AppendsUnknownRepliesBesideTheBot_AndWriteRewritesIt()
        {
            BotFile bf = new BotFile();
            N(bf, "Node_1", "q");
            N(bf, "Node_2", "a");
            R(bf, "Response_1", "Node_1", "Node_2", "yes");
            string path = Path.Combine(dir, "logged.bot");
            bf.Write(path);
            // Logging is switched on before `initialize`; unmatched replies are then appended to a
            // file with the `.blog` extension beside the bot file.
            Bot bot = new Bot(path) { EnableFailureLogging = true };
            bot.initialize();
            bot.GetMessage();
            // The angle brackets in this reply must survive the log file and come back unchanged.
            bot.GetMessage("what <now>");
            // A matched reply is not logged, so only two entries appear: the failure at `Node_1`
            // and then "still here?" at `Node_2`, which has no responses.
            bot.GetMessage("yes");
            bot.GetMessage("still here?");

            Assert.True(File.Exists(Path.Combine(dir, "logged.blog")));
            BLogReader rd = new BLogReader(path);
            rd.Read();
            Assert.Equal(2, rd.BLogs.Count);
            Assert.Equal("what <now>", ((BLog)rd.BLogs[0]).rspTxt);
            Assert.Equal("Node_1", ((BLog)rd.BLogs[0]).FromNode);
            Assert.Equal("Node_2", ((BLog)rd.BLogs[1]).FromNode);

            // `BLogWriter` rewrites the log from its list rather than appending, so after the
            // first entry is removed, only "still here?" remains when the log is read again.
            BLogWriter w = new BLogWriter(path);
            rd.BLogs.RemoveAt(0);
            w.BLogs = rd.BLogs;
            w.Write();
            BLogReader again = new BLogReader(path);
            again.Read();
            Assert.Equal("still here?", ((BLog)Assert.Single(again.BLogs)).rspTxt);
        }
    }
}
