using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DorraRia.BotStudio;
using DorraRia.MyWebAssembly;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BotStudio.Tests
{
    /// <summary>DataSource is static, so every Bot Studio test runs in this one collection.</summary>
    [CollectionDefinition("BotStudio")]
    public class BotStudioCollection { }

    /// <summary>Runs all WinForms work on one long-lived STA thread, as the program does.</summary>
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        /// <summary>Exceptions the message loop caught in the program's handlers.</summary>
        public static readonly List<Exception> LoopErrors = new List<Exception>();

        static Ui()
        {
            Thread t = new Thread(() =>
            {
                System.Windows.Forms.Application.ThreadException += (s, e) => LoopErrors.Add(e.Exception);
                foreach (Action a in work.GetConsumingEnumerable()) a();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() => { try { body(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("UI thread hung");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>Reflection access to the program's private controls and handlers.</summary>
    internal static class R
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Get<T>(object o, string field)
        {
            FieldInfo f = null;
            for (Type t = o.GetType(); f == null; t = t.BaseType) f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
            return (T)f.GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            MethodInfo m = null;
            for (Type t = o.GetType(); m == null; t = t.BaseType)
                m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(o, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Runs an (object sender, EventArgs e) handler.</summary>
        public static void Click(object o, string handler) => Call(o, handler, null, EventArgs.Empty);

        public static string Text(object o, string field) => Get<Control>(o, field).Text;
        public static void Type(object o, string field, string text) => Get<Control>(o, field).Text = text;
        public static void Pick(object o, string combo, string item) => Get<ComboBox>(o, combo).SelectedItem = item;
        public static void Select(object o, string list, string text) =>
            Get<ListView>(o, list).Items.Cast<ListViewItem>().First(i => i.Text == text).Selected = true;
    }

    /// <summary>
    /// Answers the dialogs the program opens, in the order they appear, as a user would. A timer
    /// finds the next expected form and runs its answer from the message loop, so an answer may
    /// itself open a nested dialog.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Queue<Tuple<Func<Form, bool>, Action<Form>>> steps = new Queue<Tuple<Func<Form, bool>, Action<Form>>>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private Exception error;
        public readonly List<string> Messages = new List<string>();

        public Dialogs()
        {
            timer.Tick += (s, e) => Tick();
            timer.Start();
        }

        public Dialogs On<T>(Action<T> answer) where T : Form
        {
            steps.Enqueue(Tuple.Create<Func<Form, bool>, Action<Form>>(f => f is T, f => answer((T)f)));
            return this;
        }

        /// <summary>Answers a message box and keeps its text.</summary>
        public Dialogs Message(DialogResult result)
        {
            steps.Enqueue(Tuple.Create<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm",
                f => { Messages.Add(R.Get<string>(f, "msgbox_text")); f.DialogResult = result; }));
            return this;
        }

        /// <summary>
        /// Types a path into Mono's open/save file dialog and presses its Open/Save button. The
        /// dialog starts in the path's folder, since Mono otherwise reopens the last folder used
        /// (maybe a deleted temp folder) and warns about it.
        /// </summary>
        public Dialogs File(FileDialog dialog, string path)
        {
            dialog.InitialDirectory = System.IO.Path.GetDirectoryName(path);
            steps.Enqueue(Tuple.Create<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "DialogForm", f =>
            {
                R.Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
                R.Get<Button>(dialog, "openSaveButton").PerformClick();
            }));
            return this;
        }

        private void Tick()
        {
            Form[] open = System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
            if (error != null)
            {
                // An answer failed: close every dialog that still comes, so the test ends.
                foreach (Form f in open.Where(f => f.Modal)) f.Close();
                return;
            }
            Form form = steps.Count == 0 ? null : open.LastOrDefault(steps.Peek().Item1);
            if (form == null)
            {
                // A message box nobody expected would block the test: fail it instead.
                Form box = open.LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null) { error = error ?? new InvalidOperationException("Unexpected message: " + R.Get<string>(box, "msgbox_text")); box.Close(); }
                return;
            }
            Action<Form> answer = steps.Dequeue().Item2;
            form.BeginInvoke((MethodInvoker)(() =>
            {
                try { answer(form); }
                catch (Exception e) { error = error ?? e; form.Close(); }
            }));
        }

        public void Dispose()
        {
            timer.Dispose();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            Assert.Empty(steps);
        }
    }

    /// <summary>Fresh DataSource, a temp folder and the main form for each test.</summary>
    [Collection("BotStudio")]
    public abstract class StudioTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "botstudio_" + Guid.NewGuid().ToString("N"));
        protected frmMain Main;

        protected StudioTest()
        {
            Directory.CreateDirectory(Dir);
            Ui.Run(() =>
            {
                DataSource.Nodes.Clear();
                DataSource.Responses.Clear();
                DataSource.Variables.Clear();
                DataSource.botOptions = new BotOptions();
                DataSource.BotChanged = false;
            });
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                DataSource.BotChanged = false;
                foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray()) { f.Close(); f.Dispose(); }
            });
            Directory.Delete(Dir, true);
            Exception[] errors = Ui.LoopErrors.ToArray();
            Ui.LoopErrors.Clear();
            if (errors.Length > 0) throw new AggregateException(errors);
        }

        /// <summary>Starts the program's main form as Application.Main does, and shows it.</summary>
        protected frmMain Start(string botPath)
        {
            Main = new frmMain(botPath);
            Main.Show();
            return Main;
        }

        /// <summary>
        /// Node_1 "What is your name?" -?-> Node_2 "Hello $name, ..." -yes-> Node_3, and Node_2
        /// -no-> Node_1. The first response stores the reply in $name and raises an e-mail event.
        /// </summary>
        protected string SampleBot()
        {
            BotFile bf = new BotFile();
            bf.Variables.Add(new Variable("Response", ""));
            bf.Variables.Add(new Variable("name", ""));
            bf.Nodes.Add(new Node("Node_1", "What is your name?", new Point(60, 40)));
            bf.Nodes.Add(new Node("Node_2", "Hello $name, do you like bots?", new Point(300, 220)));
            bf.Nodes.Add(new Node("Node_3", "Great, bye.", new Point(60, 380)));
            Response r1 = new Response("Node_1", "Node_2", "?", ResponseOperator.Exact, 0.5, 1, "Response_1", new List<Event>(), new List<Statement>());
            r1.stats.Add(new Statement("name", "$Response"));
            r1.events.Add(new Event("boss@example.org", "new user", MessageType.Email));
            Response r2 = new Response("Node_2", "Node_3", "yes", ResponseOperator.Contains, 0.5, 1, "Response_2", new List<Event>(), new List<Statement>());
            bf.Responses.Add(r1);
            bf.Responses.Add(r2);
            bf.Responses.Add(new Response("Node_2", "Node_1", "no", ResponseOperator.Exact, 0.5, 1, "Response_3", new List<Event>(), new List<Statement>()));
            bf.Nodes[0].OutLines.Add("Response_1");
            bf.Nodes[0].InLines.Add("Response_3");
            bf.Nodes[1].InLines.Add("Response_1");
            bf.Nodes[1].OutLines.AddRange(new[] { "Response_2", "Response_3" });
            bf.Nodes[2].InLines.Add("Response_2");
            string path = Path.Combine(Dir, "sample.bot");
            bf.Write(path);
            return path;
        }

        /// <summary>Writes the log beside the bot the way a bot run with failure logging does.</summary>
        protected static void LogFailures(string botPath, params string[] replies)
        {
            Bot bot = new Bot(botPath) { EnableFailureLogging = true };
            bot.initialize();
            bot.GetMessage();
            foreach (string reply in replies) bot.GetMessage(reply);
        }

        protected void Do(string handler) => R.Click(Main, handler);

        protected void Toolbar(string button) =>
            R.Call(Main, "tBar_ButtonClick", null, new ToolBarButtonClickEventArgs(R.Get<ToolBarButton>(Main, button)));

        protected static CtlNode Node(string id) => DataSource.Nodes[id];

        protected static T Open<T>() where T : Form => System.Windows.Forms.Application.OpenForms.OfType<T>().Last();

        protected static CtlLine[] Segments(Line line) => R.Get<CtlLine[]>(line, "segments");

        /// <summary>True when a segment or the arrow head of the line, on the panel, touches the area.</summary>
        protected static bool Drawn(Line line, Rectangle area) =>
            Segments(line).Cast<Control>().Concat(new[] { R.Get<PictureBox>(line, "arrow") })
                .Any(c => { Rectangle r = c.Bounds; r.Inflate(1, 1); return c.Parent != null && r.IntersectsWith(area); });

        protected static bool Drawn(Line line, Point p) => Drawn(line, new Rectangle(p, new Size(1, 1)));

        /// <summary>Answers frmResponse with the given ends (null keeps what it offers) and text.</summary>
        protected static Action<frmResponse> Answer(string from, string to, string text) => f =>
        {
            if (from != null) R.Pick(f, "cmbFrom", from);
            if (to != null) R.Pick(f, "cmbTo", to);
            R.Type(f, "txtResponse", text);
            R.Click(f, "cmdOK_Click");
        };

        protected static Line Response(string text) => DataSource.Responses.Values.Single(l => l.RspTxt == text);

        /// <summary>The line is on the panel and listed by both of its nodes.</summary>
        protected static void AssertWired(Line line, string from, string to)
        {
            Assert.Equal(from, line.response.FromNode);
            Assert.Equal(to, line.response.ToNode);
            Assert.Contains(line.ID, Node(from).OutLines);
            Assert.Contains(line.ID, Node(to).InLines);
            Assert.True(Drawn(line, Node(from).Bounds) && Drawn(line, Node(to).Bounds));
        }
    }
}
