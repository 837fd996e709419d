/*
 * Runs the messenger's main form, its dialogs and its bot scheduler against a local XMPP server,
 * with plain agsXMPP connections playing the other accounts. A WinForms timer started in the
 * constructor checks the open forms every 100 ms. It records and closes each message box and hands
 * each dialog to the action queued for its type through When. So modal dialogs opened by handler
 * calls get answered while Until pumps messages. Private fields and handlers are reached by
 * reflection through F, Call and Click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.roster;
using agsXMPP.Xml.Dom;
using DorraRia.MyMessenger;
using DorraRia.MyWebAssembly;
using Xunit;

namespace MyMessenger.Tests
{
    /// <summary>
    /// Parallel runs are off because the tests share frmMain's static collections, the
    /// application's open forms and the alice and bob accounts on the server.
    /// </summary>
    [CollectionDefinition("messenger", DisableParallelization = true)]
    public class MessengerCollection { }

    /// <summary>
    /// Drives the messenger against the local server (xmpp/prosody.sh start): frmMain and its
    /// handlers, the dialogs it opens, and plain connections as the other parties.
    /// </summary>
    [Collection("messenger")]
    public class MessengerTests : IDisposable
    {
        /// <summary>
        /// Fixed accounts the server must already have. Other accounts are registered per test
        /// under random names.
        /// </summary>
        const string Alice = "alice@localhost", Bob = "bob@localhost";
        /// <summary>
        /// Binding flags for reflecting on any field or method, public or private, instance or
        /// static.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// A fresh directory per test instance, used as the config home and for bot files, and
        /// deleted in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "mm_" + Guid.NewGuid().ToString("N"));
        readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer();
        /// <summary>Texts of the message boxes shown (each is closed at once).</summary>
        readonly List<string> boxes = new List<string>();
        /// <summary>What to do with the next dialog of a type; an action returning false is tried again.</summary>
        readonly List<KeyValuePair<Type, Func<Form, bool>>> actions = new List<KeyValuePair<Type, Func<Form, bool>>>();
        /// <summary>
        /// Every connection opened by Other, closed in Dispose.
        /// </summary>
        readonly List<XmppClientConnection> others = new List<XmppClientConnection>();
        frmMain main;
        /// <summary>
        /// Time after which a modal dialog still open while actions remain is closed. Each When
        /// moves it to 20 seconds after its own call.
        /// </summary>
        DateTime deadline;

        public MessengerTests()
        {
            Directory.CreateDirectory(dir);
            // Keeps the sign-in settings of the tests out of the user's own application data.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            // Without this reset, frmMain's statics would carry contacts and the service bot from
            // one test into the next.
            frmMain.OnlineContacts.Clear();
            frmMain.serviceBot = null;
            watcher.Interval = 100;
            watcher.Tick += Watch;
            watcher.Start();
        }

        public void Dispose()
        {
            watcher.Stop();
            // Failures while closing are ignored so cleanup goes on to the forms and the
            // directory.
            foreach (XmppClientConnection c in others)
                try { c.Close(); } catch (Exception) { }
            if (main != null && Con != null)
                try { Con.Close(); } catch (Exception) { }
            // ToList takes a copy, since disposing a form removes it from OpenForms while that
            // collection is being walked.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Dispose();
            // Also when never shown: an undisposed tray icon is finalized off the UI thread,
            // which Mono's X11 driver does not survive.
            if (main != null)
                main.Dispose();
            // Lets pending messages of the disposed forms run before the directory is removed.
            Application.DoEvents();
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }

        #region helpers
        /// <summary>
        /// Runs on each timer tick on the UI thread, also while a modal dialog runs its own message
        /// loop, since that loop dispatches the timer's messages too.
        /// </summary>
        void Watch(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                // Message boxes are found by the type name of their form, and their text is read
                // from a private field. A test can then assert on the text after the box is gone.
                if (f.GetType().Name == "MessageBoxForm")
                {
                    boxes.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
                    f.Close();
                    continue;
                }
                // Once the deadline passes with actions still waiting, all of them are dropped and
                // the modal dialog is closed. The blocked handler call then returns, and the test
                // fails on its own assertions instead of hanging.
                if (actions.Count > 0 && DateTime.Now > deadline && f.Modal)
                {
                    // A dialog that never got what it waited for must not block the test run.
                    actions.Clear();
                    f.Close();
                    continue;
                }
                // The first queued action of the exact form type wins, so several actions for one
                // dialog type run in the order When queued them. Hidden forms wait.
                int i = actions.FindIndex(a => a.Key == f.GetType());
                if (i < 0 || !f.Visible)
                    continue;
                Func<Form, bool> act = actions[i].Value;
                // Run outside the tick, so a message box the action opens is closed by the next one.
                actions.RemoveAt(i);
                // An action that returns false goes back to the front of the queue and is tried on
                // a later tick. This lets it wait until the dialog is ready, such as when a button
                // becomes enabled.
                f.BeginInvoke(new MethodInvoker(() => { if (!act(f)) actions.Insert(0, new KeyValuePair<Type, Func<Form, bool>>(f.GetType(), act)); }));
            }
        }

        /// <summary>
        /// Runs a test body with the WinForms context, so the connections raise their events on
        /// this thread while it pumps; xunit's own context is back before anything is thrown.
        /// </summary>
        static void Run(Action body)
        {
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try { body(); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        /// <summary>
        /// Queues an action for the next visible dialog of type T and restarts the 20 second
        /// deadline. For a modal dialog it must be queued before the call that opens it, since that
        /// call does not return until the dialog closes.
        /// </summary>
        void When<T>(Func<T, bool> act) where T : Form
        {
            deadline = DateTime.Now.AddSeconds(20);
            actions.Add(new KeyValuePair<Type, Func<Form, bool>>(typeof(T), f => act((T)f)));
        }

        /// <summary>
        /// Polls the condition every 20 ms while pumping messages, so timer ticks and connection
        /// events keep running. Past the limit, 15 seconds unless given, the assertion fails with
        /// text naming what was awaited.
        /// </summary>
        static void Until(Func<bool> done, string what, int ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting: " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        static object Call(object o, string method, params object[] args)
        {
            // The exception thrown inside the invoked member is rethrown in place of the
            // reflection wrapper. Assertion and handler failures then reach xunit as themselves.
            try { return o.GetType().GetMethod(method, Any).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        static void Click(object o, string handler)
        {
            // Handlers get the form or control itself as sender, with empty event arguments.
            Call(o, handler, o, EventArgs.Empty);
        }

        static void Text(Form f, string box, string text)
        {
            F<Control>(f, box).Text = text;
        }

        /// <summary>
        /// The main form's connection, read from its private field on each use.
        /// </summary>
        XmppClientConnection Con { get { return F<XmppClientConnection>(main, "XmppCon"); } }
        TreeView Tree { get { return F<TreeView>(main, "RosterTree"); } }

        /// <summary>
        /// Looks two levels deep only, at group nodes on top and their contacts below, so a contact
        /// in two groups has one node per group.
        /// </summary>
        TreeNode Node(string group, string jid)
        {
            foreach (TreeNode g in Tree.Nodes)
                if (g.Text == group)
                    foreach (TreeNode c in g.Nodes)
                        if (c.Text == jid)
                            return c;
            return null;
        }

        /// <summary>
        /// Fills the sign-in dialog and presses OK. The port defaults to 5222, and auto sets the
        /// sign-in-automatically box.
        /// </summary>
        void FillLogin(frmLogin f, string jid, string password, bool auto = false, string port = "5222")
        {
            Text(f, "txtJid", jid);
            Text(f, "txtPassword", password);
            Text(f, "txtPort", port);
            F<CheckBox>(f, "chkAutoLogin").Checked = auto;
            Click(f, "cmdOK_Click");
        }

        /// <summary>Starts the messenger and signs in through the sign-in dialog.</summary>
        void SignIn(string user, string password, string status = "online")
        {
            // The login action is queued before Connect so the sign-in dialog it opens gets
            // answered. Sign-in counts as done once the connection is authenticated and the
            // welcome label names the user.
            main = new frmMain();
            main.Show();
            When<frmLogin>(f => { FillLogin(f, user + "@localhost", password); return true; });
            main.Connect(false, false, status);
            Until(() => Con.Authenticated && F<Label>(main, "lblWelcome").Text.Contains(user), "sign in " + user);
        }

        /// <summary>A plain connection: the other party.</summary>
        XmppClientConnection Other(string user, string password, bool register = false)
        {
            // With register set, opening the connection first creates the account on the server,
            // which is how tests get fresh accounts.
            XmppClientConnection c = new XmppClientConnection();
            c.Username = user;
            c.Server = "localhost";
            c.Password = password;
            c.Resource = "test";
            c.Port = 5222;
            c.RegisterAccount = register;
            others.Add(c);
            c.Open();
            Until(() => c.Authenticated, "other party " + user);
            return c;
        }

        static string NewUser()
        {
            // The prefix and ten hex digits of a new GUID give an 11-character account name.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Collects the messages a connection receives.</summary>
        static List<agsXMPP.protocol.client.Message> Inbox(XmppClientConnection c)
        {
            List<agsXMPP.protocol.client.Message> got = new List<agsXMPP.protocol.client.Message>();
            // Messages without a body are skipped, so tests see only text lines.
            c.OnMessage += (s, m) => { if (m.Body != null) got.Add(m); };
            return got;
        }

        /// <summary>A bot: "Your name?"; "Ann" leads to the last node and raises the events.</summary>
        string WriteBot(params Event[] events)
        {
            // Node_1 asks the question, and its only line, Response_1, leads to Node_2 when the
            // reply matches "Ann" exactly. The line carries the given events and no statements,
            // and the file is written into the test directory.
            BotFile bf = new BotFile();
            Node n1 = new Node("Node_1", "Your name?", new Point(10, 10));
            Node n2 = new Node("Node_2", "Hello Ann", new Point(10, 200));
            Response r = new Response("Node_1", "Node_2", "Ann", ResponseOperator.Exact, 0.5, 1, "Response_1", new List<Event>(events), new List<Statement>());
            n1.OutLines.Add("Response_1");
            n2.InLines.Add("Response_1");
            bf.Nodes.Add(n1);
            bf.Nodes.Add(n2);
            bf.Responses.Add(r);
            string path = Path.Combine(dir, "greeter.bot");
            bf.Write(path);
            return path;
        }

        /// <summary>Opens the "Schedule BOT" window with a bot for bob.</summary>
        frmBot OpenBotForm(string path)
        {
            // The menu item opens the bot window without blocking, so exactly one frmBot must be
            // open afterwards. The bot path and bob as the contact are then filled in.
            Click(main, "mnuSchBot_Click");
            frmBot form = Application.OpenForms.OfType<frmBot>().Single();
            Text(form, "txtBotPath", path);
            Text(form, "cboContact", Bob);
            return form;
        }

        void Send(XmppClientConnection c, string to, string body)
        {
            // Sends a chat-type message from a helper connection to the given address.
            c.Send(new agsXMPP.protocol.client.Message(new Jid(to), agsXMPP.protocol.client.MessageType.chat, body));
        }
        #endregion

        #region jobs
        [Fact]
        public void Job1_RegisterSignOutSignInAsAndChangeAccountToAServerThatIsDown()
        {
            Run(() =>
            {
                // Registering signs the new account in with auto sign-in ticked. That disables the
                // sign-in menu item and shows the tabs.
                string user = NewUser();
                main = new frmMain();
                main.Show();
                When<frmLogin>(f => { FillLogin(f, user + "@localhost", "secret", auto: true); return true; });
                Click(main, "mnuFileRegister_Click");
                Until(() => Con.Authenticated && F<Control>(main, "tabControl1").Visible, "the registered account signs in");
                Assert.False(F<MenuItem>(main, "mnuSignIn").Enabled);

                // Signing out re-enables sign-in and hides the tabs.
                Click(main, "mnuFileDisconnect_Click");
                Assert.True(F<MenuItem>(main, "mnuSignIn").Enabled);
                Assert.False(F<Control>(main, "tabControl1").Visible);

                // Signed out, the status box shows xa; signing in as xa must still send xa. The
                // saved "sign in automatically" flag means no dialog action is needed.
                Until(() => F<ComboBox>(main, "cboStatus").Text == "xa", "the signed-out status");
                Click(main, "mnuSignxa_Click");
                Until(() => Con.Authenticated && Con.Show == ShowType.xa, "signed in again as xa");
                Assert.True(F<MenuItem>(main, "mnuPresenceXA").Checked);
                Click(main, "mnuFileDisconnect_Click");

                // Nothing answers on port 5299, so the connection error appears as a message box.
                // The form then goes back to its sign-in state with the sign-in button visible.
                When<frmLogin>(f => { FillLogin(f, user + "@localhost", "secret", port: "5299"); return true; });
                Click(main, "mnuAutoSign_Click");
                Until(() => boxes.Count > 0, "the connection error");
                Until(() => F<MenuItem>(main, "mnuSignIn").Enabled && F<Control>(main, "cmdSignin").Visible, "back to the sign-in state");
            });
        }

        [Fact]
        public void Job2_AddContactAnswersSubscriptionShowsPresenceThenGroupsAndContactsManager()
        {
            Run(() =>
            {
                string user = NewUser(), jid = user + "@localhost";
                // The new account approves alice's subscription request and subscribes back, which
                // the frmSubscribe action below accepts.
                XmppClientConnection other = Other(user, "pw", register: true);
                // The other party accepts and asks back.
                other.OnPresence += (s, p) =>
                {
                    if (p.Type != PresenceType.subscribe) return;
                    other.PresenceManager.ApproveSubscriptionRequest(p.From);
                    other.PresenceManager.Subscribe(p.From);
                };
                SignIn("alice", "alice123");

                // Adding the contact under Friends and accepting the request back must put the
                // contact under Friends with image 1, which the wait calls online, and show the
                // presence popup.
                When<frmAddRoster>(f => { Text(f, "txtJid", jid); Text(f, "txtGroup", "Friends"); Click(f, "cmdAdd_Click"); return true; });
                bool asked = false;
                When<frmSubscribe>(f => { asked = true; Click(f, "cmdAccept_Click"); return true; });
                Click(main, "mnuAddContact_Click");
                Until(() => asked && Node("Friends", jid) != null && Node("Friends", jid).ImageIndex == 1, "contact online under Friends");
                Until(() => Application.OpenForms.OfType<PrsenceNotifier>().Any(), "online popup");

                // A new group, Work, gets the contact ticked in its list, so the contact then
                // appears under both groups.
                When<frmAddGroup>(f =>
                {
                    Text(f, "txtName", "Work");
                    CheckedListBox list = F<CheckedListBox>(f, "clbContacts");
                    list.SetItemChecked(list.Items.IndexOf(jid), true);
                    Click(f, "cmdOK_Click");
                    return true;
                });
                Click(main, "mnuAddGroup_Click");
                Until(() => Node("Work", jid) != null && Node("Friends", jid) != null, "contact in Friends and Work");

                // Renaming in the tree (the label is applied after the handler) reaches the server.
                TreeNode work = Node("Work", jid).Parent;
                Call(main, "RosterTree_AfterLabelEdit", Tree, new NodeLabelEditEventArgs(work, "Office"));
                work.Text = "Office";
                List<string> stored = new List<string>();
                // A second connection as alice reads the stored roster, asking again every 500 ms
                // until the contact's groups hold Office and no longer Work.
                XmppClientConnection mine = Other("alice", "alice123");
                mine.OnRosterItem += (s, i) => { if (i.Jid.Bare == jid) { stored.Clear(); stored.AddRange(i.GetGroups().Cast<Element>().Select(g => g.Value)); } };
                DateTime ask = DateTime.MinValue;
                Until(() =>
                {
                    if (DateTime.Now > ask) { mine.RequestRoster(); ask = DateTime.Now.AddMilliseconds(500); }
                    return stored.Contains("Office") && !stored.Contains("Work");
                }, "renamed on the server");
                // Removing the selected group takes it out of the tree and out of the contact's
                // group list in the Contacts table.
                Tree.SelectedNode = work;
                Click(main, "mnuRemoveGroup_Click");
                Assert.Null(Node("Office", jid));
                Assert.False(((ArrayList)F<Hashtable>(main, "Contacts")[jid]).Contains("Office"));

                bool removed = false;
                // Removal in the roster manager must reach the server: the other account sees
                // alice's item with subscription none, and Contacts drops the entry.
                other.OnRosterItem += (s, i) => { if (i.Jid.Bare == Alice && i.Subscription == SubscriptionType.none) removed = true; };
                When<frmRosterManager>(f =>
                {
                    F<ListView>(f, "lvwContacts").Items.Cast<ListViewItem>().First(i => i.Text == jid).Selected = true;
                    Click(f, "cmdRemove_Click");
                    f.Close();
                    return true;
                });
                Click(main, "mnuRosterManager_Click");
                Until(() => removed, "the contact's subscription is gone");
                Assert.Null(F<Hashtable>(main, "Contacts")[jid]);
            });
        }

        [Fact]
        public void Job3_PresenceFromTheMenuAndTheStatusBox()
        {
            Run(() =>
            {
                string user = NewUser();
                // The other account subscribes to alice before she signs in and keeps her last
                // available presence, so each status change can be awaited on it.
                XmppClientConnection other = Other(user, "pw", register: true);
                Presence last = null;
                other.OnPresence += (s, p) =>
                {
                    if (p.Type == PresenceType.subscribe) other.PresenceManager.ApproveSubscriptionRequest(p.From);
                    if (p.From.Bare == Alice && p.Type == PresenceType.available) last = p;
                };
                other.PresenceManager.Subscribe(new Jid(Alice));
                SignIn("alice", "alice123");
                When<frmSubscribe>(f => { Click(f, "cmdAccept_Click"); return true; });
                Until(() => last != null, "the contact sees alice");

                // The menu and the status box must both send the new show value. Picking dnd in
                // the box also checks the matching menu item.
                Click(main, "mnuPresenceAway_Click");
                Until(() => last.Show == ShowType.away, "away from the menu");
                F<ComboBox>(main, "cboStatus").SelectedItem = "dnd";
                Until(() => last.Show == ShowType.dnd, "dnd from the status box");
                Assert.True(F<MenuItem>(main, "mnuPresenceDND").Checked);
            });
        }

        [Fact]
        public void Job4_ChatWindowsBothWaysAndAnInstantMessage()
        {
            Run(() =>
            {
                XmppClientConnection bob = Other("bob", "bob123");
                List<agsXMPP.protocol.client.Message> got = Inbox(bob);
                SignIn("alice", "alice123");

                // startChat registers its window in Util.Forms under the contact's address.
                // Closing the window removes that entry, and an incoming message from the same
                // contact opens a new one.
                main.startChat(Bob);
                frmChat chat = (frmChat)Util.Forms[Bob];
                Text(chat, "txtSend", "hello bob");
                Click(chat, "cmdSend_Click");
                Until(() => got.Any(m => m.Body == "hello bob"), "bob gets the chat line");
                Send(bob, Alice, "hello alice");
                Until(() => F<RichTextBox>(chat, "rtfChat").Text.Contains("hello alice"), "the window shows the answer");
                Assert.Contains("hello bob", F<RichTextBox>(chat, "rtfChat").Text);

                chat.Close();
                Assert.False(Util.Forms.ContainsKey(Bob));
                Send(bob, Alice, "are you there?");
                Until(() => Util.Forms.ContainsKey(Bob), "an incoming message opens a window");
                Until(() => F<RichTextBox>((Form)Util.Forms[Bob], "rtfChat").Text.Contains("are you there?"), "it shows the message");

                // The instant message must arrive as a normal-type message with a subject, not as
                // a chat line.
                When<frmInstMess>(f => { Text(f, "txtTo", Bob); Text(f, "txtSubject", "memo"); Text(f, "txtBody", "one line"); Click(f, "cmdSend_Click"); return true; });
                Click(main, "mnuInstMess_Click");
                Until(() => got.Any(m => m.Body == "one line" && m.Subject == "memo" && m.Type == agsXMPP.protocol.client.MessageType.normal), "the instant message");
            });
        }

        [Fact]
        public void Job5_WhatIsSavedInMyVcardIsWhatTheOtherAccountSees()
        {
            Run(() =>
            {
                string nick = "Ally" + NewUser();
                SignIn("alice", "alice123");
                When<frmProfile>(f =>
                {
                    // Until the save button is enabled, the action returns false and is retried.
                    if (!F<Button>(f, "cmdSave").Enabled) return false;
                    Text(f, "txtNickname", nick);
                    Text(f, "txtEmail", "alice@example.org");
                    Click(f, "cmdSave_Click");
                    return true;
                });
                Click(main, "mnuEditProfile_Click");

                // A vCard window driven by bob's own connection loads alice's published card. Its
                // nickname and email must match what was saved.
                frmVcard card = new frmVcard(new Jid(Alice), Other("bob", "bob123"));
                card.Show();
                Until(() => F<TextBox>(card, "txtNickname").Text == nick, "bob sees the nickname");
                Assert.Equal("alice@example.org", F<TextBox>(card, "txtEmail").Text);
            });
        }

        [Fact]
        public void Job6_BrowserSearchAndRegisterOnTheServersServices()
        {
            Run(() =>
            {
                string user = NewUser(), nick = "Nick" + user;
                XmppClientConnection other = Other(user, "pw", register: true);
                // A raw vcard-temp set request publishes a nickname for the new account so the
                // user search can find it.
                IQ set = new IQ(IqType.set);
                Element vcard = new Element("vCard");
                vcard.Namespace = "vcard-temp";
                vcard.SetTag("NICKNAME", nick);
                set.Query = vcard;
                bool published = false;
                other.IqGrabber.SendIq(set, (s, iq, d) => published = iq.Type == IqType.result, null);
                Until(() => published, "the other party publishes a vCard");
                SignIn("alice", "alice123");

                bool browsed = false;
                // The browser action waits until the search service is listed with yes in its
                // third column. The test then checks that the action ran.
                When<frmJBrowser>(f =>
                {
                    ListViewItem search = F<ListView>(f, "lvwServices").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == "search.localhost");
                    if (search == null || search.SubItems[2].Text != "yes") return false;
                    browsed = true;
                    f.Close();
                    return true;
                });
                Click(main, "mnuJBrowser_Click");
                Assert.True(browsed);

                // Builds a chooser action for one service name. It waits until the name is listed,
                // selects it and presses OK.
                Func<string, Func<frmJServ, bool>> choose = service => f =>
                {
                    ListViewItem item = F<ListView>(f, "lvwServices").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == service);
                    if (item == null) return false;
                    item.Selected = true;
                    Click(f, "cmdOK_Click");
                    return true;
                };
                List<string> found = new List<string>();
                When(choose("search.localhost"));
                // Two actions serve one search dialog. The first fills the nick field once
                // searching is enabled and searches, and the second waits for results and records
                // them. Since the first leaves the queue only after it succeeds, they run in this
                // order.
                When<frmUserSearch>(f =>
                {
                    if (!F<Button>(f, "cmdSearch").Enabled) return false;
                    F<ArrayList>(f, "fields").Cast<TextBox>().First(b => (string)b.Tag == "nick").Text = nick;
                    Click(f, "cmdSearch_Click");
                    return true;
                });
                When<frmUserSearch>(f =>
                {
                    found.AddRange(F<ListView>(f, "lvwResults").Items.Cast<ListViewItem>().Select(i => i.Text));
                    if (found.Count == 0) return false;
                    f.Close();
                    return true;
                });
                Click(main, "mnuUserSearch_Click");
                Assert.Equal(new[] { user + "@localhost" }, found);

                // Registering on the server itself with alice's password must end in the
                // acceptance message box.
                When(choose("localhost"));
                When<frmRegService>(f =>
                {
                    if (!F<Button>(f, "cmdRegister").Enabled) return false;
                    F<ArrayList>(f, "fields").Cast<TextBox>().First(b => (string)b.Tag == "password").Text = "alice123";
                    Click(f, "cmdRegister_Click");
                    return true;
                });
                // PerformClick raises the menu item's Click, so its handler runs as if chosen from
                // the menu.
                F<MenuItem>(main, "mnuRegService").PerformClick();
                Assert.Contains("localhost accepted the registration.", boxes);
            });
        }

        [Fact]
        public void Job7_DebugXmlAboutAndTheTrayIcon()
        {
            Run(() =>
            {
                SignIn("alice", "alice123");
                // The debug window logs outgoing stanzas, so the presence sent for the chat status
                // must appear with the SEND prefix.
                Click(main, "mnuShowDbg_Click");
                frmDebugXml debug = Application.OpenForms.OfType<frmDebugXml>().Single();
                Click(main, "mnuPresenceChat_Click");
                Until(() => F<RichTextBox>(debug, "rtfDebug").Text.Contains("SEND: <presence"), "the sent presence is shown");

                string about = null;
                When<frmAbout>(f => { about = F<Label>(f, "lblProduct").Text + " " + F<Label>(f, "lblVersion").Text; f.Close(); return true; });
                Click(main, "mnuAboutACC_Click");
                Assert.StartsWith(App.Name + " Version ", about);

                // Closing the window only hides it in the tray; the tray's Show brings it back.
                main.Close();
                // DoEvents lets the close be processed before checking that the form is hidden but
                // not disposed.
                Application.DoEvents();
                Assert.False(main.Visible);
                Assert.False(main.IsDisposed);
                Click(main, "cmnuShow_Click");
                Assert.True(main.Visible);
            });
        }

        [Fact]
        public void Job8_ScheduledBotsChatAtTheirTimeOnBothConnectionsAndSendTheirEvent()
        {
            Run(() =>
            {
                string botUser = NewUser();
                // The bot's own account is registered and closed at once, so it exists for the
                // second schedule.
                Other(botUser, "botpw", register: true).Close();
                XmppClientConnection bob = Other("bob", "bob123");
                List<agsXMPP.protocol.client.Message> got = Inbox(bob);
                SignIn("alice", "alice123");
                string path = WriteBot(new Event(Bob, "Ann arrived", DorraRia.MyWebAssembly.MessageType.InstantMessage));

                frmBot form = OpenBotForm(path);
                // The start time is two seconds ahead in the form's date format. The first message
                // must not arrive before it, and it must come from alice's connection.
                string start = DateTime.Now.AddSeconds(2).ToString("yyyy-MM-dd HH:mm:ss");
                Text(form, "txtStart", start);
                Click(form, "cmdSchedule_Click");
                Until(() => got.Any(m => m.Body == "Your name?"), "the bot's first message");
                Assert.True(DateTime.Now >= DateTime.Parse(start));
                Assert.Equal(Alice, got.Single().From.Bare);

                // "Ann" matches Response_1, so bob gets Node_2's text and the event's instant
                // message. Reaching the last node ends the bot.
                Send(bob, Alice, "Ann");
                Until(() => got.Any(m => m.Body == "Hello Ann") && got.Any(m => m.Body == "Ann arrived"), "the answer and the event");
                Until(() => frmMain.RunningBots.Count == 0, "the bot ends at its last message");

                got.Clear();
                // With the sign-in fields filled, the second schedule starts now on a connection
                // of its own, so the question comes from the bot account. Both schedules stay in
                // Bots.
                Text(form, "txtSigninJid", botUser + "@localhost");
                Text(form, "txtSigninPass", "botpw");
                Text(form, "txtStart", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                Click(form, "cmdSchedule_Click");
                Until(() => got.Any(m => m.Body == "Your name?" && m.From.Bare == botUser + "@localhost"), "the bot signed in as its own account");
                Assert.Equal(2, frmMain.Bots.Count);
                Send(bob, botUser + "@localhost", "Ann");
                Until(() => frmMain.RunningBots.Count == 0, "the bot signs out at its last message");
            });
        }

        #endregion

        #region rules and error paths the jobs rest on
        [Fact]
        public void WrongPasswordShowsTheErrorAndReturnsToTheSignInState()
        {
            Run(() =>
            {
                main = new frmMain();
                main.Show();
                // A wrong password must show the refusal text and leave sign-in enabled and
                // sign-out disabled.
                When<frmLogin>(f => { FillLogin(f, Alice, "wrong"); return true; });
                main.Connect(false, false, "");
                Until(() => boxes.Contains("User name or password is not valid"), "the error");
                Until(() => F<MenuItem>(main, "mnuSignIn").Enabled && !F<MenuItem>(main, "mnuSignOut").Enabled, "sign-in state");
                Assert.False(F<Control>(main, "tabControl1").Visible);
            });
        }

        [Fact]
        public void SignInRefusesAnEmptyJid()
        {
            Run(() =>
            {
                // The dialog is shown on its own with a fresh connection. An empty address must
                // show a message and leave DialogResult at None.
                frmLogin login = new frmLogin(new XmppClientConnection(), false);
                login.Show();
                FillLogin(login, "", "pw");
                Until(() => boxes.Count > 0, "the refusal");
                Assert.Equal(DialogResult.None, login.DialogResult);
            });
        }

        [Fact]
        public void TreeContainsSearchesOnlyTheGivenGroup()
        {
            Run(() =>
            {
                main = new frmMain();
                TreeNode friends = new TreeNode("Friends", new[] { new TreeNode(Bob) });
                TreeNode work = new TreeNode("Work");
                Tree.Nodes.AddRange(new[] { friends, work });
                // TreeContains looks only among the given group's children, so Bob, found under
                // Friends, is not found under Work.
                Assert.True((bool)Call(main, "TreeContains", friends, Bob));
                Assert.False((bool)Call(main, "TreeContains", work, Bob));
            });
        }

        [Fact]
        public void AContactInTwoGroupsIsShownUnderBoth_AndLeavesTheTreeWhenMovedOrRemoved()
        {
            Run(() =>
            {
                string jid = NewUser() + "@localhost";
                SignIn("alice", "alice123");
                // Updating the item to Family alone must take it out of Club and drop Club from
                // Groups. Removing the item takes it out of the tree and Contacts.
                Con.RosterManager.AddRosterItem(new Jid(jid), null, new[] { "Family", "Club" });
                Until(() => Node("Family", jid) != null && Node("Club", jid) != null, "both groups");
                Con.RosterManager.AddRosterItem(new Jid(jid), null, new[] { "Family" });
                Until(() => Node("Club", jid) == null && F<Hashtable>(main, "Groups")["Club"] == null, "out of Club");
                Con.RosterManager.RemoveRosterItem(new Jid(jid));
                Until(() => Node("Family", jid) == null && F<Hashtable>(main, "Contacts")[jid] == null, "out of the tree");
            });
        }

        [Fact]
        public void ARemovedGroupCanBeAddedAgainAndSignOutForgetsTheContacts()
        {
            Run(() =>
            {
                string jid = NewUser() + "@localhost";
                SignIn("alice", "alice123");
                Con.RosterManager.AddRosterItem(new Jid(jid), null, new[] { "Team" });
                Until(() => Node("Team", jid) != null, "the group");
                Tree.SelectedNode = Node("Team", jid).Parent;
                // A group removed from the menu is gone from Groups, and a new group for the same
                // contact still works. Deleting Crew from its context menu moves the contact to
                // Others.
                Click(main, "mnuRemoveGroup_Click");
                Assert.Null(F<Hashtable>(main, "Groups")["Team"]);
                Con.RosterManager.AddRosterItem(new Jid(jid), null, new[] { "Crew" });
                Until(() => Node("Crew", jid) != null, "the second group");
                Tree.SelectedNode = Node("Crew", jid).Parent;
                Click(main, "ctxMnuGroupDelete_Click");
                Until(() => Node("Crew", jid) == null && Node("Others", jid) != null && F<Hashtable>(main, "Groups")["Crew"] == null, "the group deleted from its menu");
                Con.RosterManager.RemoveRosterItem(new Jid(jid));
                // Signing out empties both the Contacts and Groups tables.
                Click(main, "mnuFileDisconnect_Click");
                Assert.Empty(F<Hashtable>(main, "Contacts"));
                Assert.Empty(F<Hashtable>(main, "Groups"));
            });
        }

        [Fact]
        public void HelperBotAnswersANewSendersFirstMessageAndOnlyThatBotAnswersTheRest()
        {
            Run(() =>
            {
                XmppClientConnection bob = Other("bob", "bob123");
                List<agsXMPP.protocol.client.Message> got = Inbox(bob);
                SignIn("alice", "alice123");
                frmBot form = OpenBotForm(WriteBot());
                // The chosen bot becomes the helper, and the menu item turns the bot service on
                // and checks it.
                Click(form, "cmdHelper_Click");
                Click(main, "mnuBotService_Click");
                Assert.True(F<MenuItem>(main, "mnuBotService").Checked);

                // A new sender's first message matches nothing, so it gets the default error text
                // instead of the start question. The next message goes to that same running bot,
                // which answers and ends.
                Send(bob, Alice, "Zorro");
                Until(() => got.Any(m => m.Body == new BotOptions().error), "the helper bot answers the first message");
                Send(bob, Alice, "Ann");
                Until(() => got.Any(m => m.Body == "Hello Ann") && frmMain.RunningBots.Count == 0, "the same bot answers the next one");
                // After a short wait, any second answer would have arrived. Exactly one greeting,
                // no start question and no chat window must be seen.
                Thread.Sleep(500);
                Application.DoEvents();
                Assert.Single(got, m => m.Body == "Hello Ann");
                Assert.DoesNotContain(got, m => m.Body == "Your name?");
                Assert.Empty(Util.Forms);
            });
        }

        [Fact]
        public void UnknownRepliesLandInTheBotsLog()
        {
            Run(() =>
            {
                XmppClientConnection bob = Other("bob", "bob123");
                List<agsXMPP.protocol.client.Message> got = Inbox(bob);
                SignIn("alice", "alice123");
                string path = WriteBot();
                Click(OpenBotForm(path), "cmdSchedule_Click");
                Until(() => got.Any(m => m.Body == "Your name?"), "the bot starts");

                Send(bob, Alice, "Zorro");
                Until(() => got.Any(m => m.Body == new BotOptions().error), "the bot says it does not understand");
                // The unmatched reply is written to a .blog file next to the bot as an rspTxt
                // element.
                Assert.Contains("<rspTxt>Zorro</rspTxt>", File.ReadAllText(Path.ChangeExtension(path, ".blog")));
                Send(bob, Alice, "Ann");
                Until(() => frmMain.RunningBots.Count == 0, "the bot ends");
            });
        }
        #endregion
    }
}
