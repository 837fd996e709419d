using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Mail;
using System.Threading;
using agsXMPP;
using agsXMPP.protocol.client;
using DorraRia.MyWebAssembly;

namespace DorraRia.MyMessenger
{
    /// <summary>
    /// A bot that chats with one contact. Run is the body of the bot's own thread: it waits until
    /// dtRun, signs in (or uses the messenger's connection), sends the bot's first message and
    /// answers each later message from the contact until the bot's last message.
    /// </summary>
    public class BotTask
    {
        public string BotPath;
        public string UserJid;
        public DateTime dtRun;
        /// <summary>
        /// The account the bot signs in with on its own connection; when empty the bot uses the
        /// messenger's connection.
        /// </summary>
        public string SigninJid;
        public string SigninPass;
        /// <summary>
        /// Helper mode: the contact's message that started the bot. The bot's answer to it is sent
        /// instead of the bot's first message.
        /// </summary>
        public string FirstResponse = null;

        private XmppClientConnection messengerCon;
        /// <summary>
        /// The connection the bot chats on: its own or the messenger's.
        /// </summary>
        private XmppClientConnection XmppCon = null;
        /// <summary>
        /// The contact's messages not answered yet. A null entry means the connection closed.
        /// </summary>
        private Queue replies = new Queue();
        private ManualResetEvent loginDone = new ManualResetEvent(false);

        public BotTask(string botPath, string userJid, DateTime dtRun, string signinJid, string signinPass, XmppClientConnection con)
        {
            this.BotPath = botPath;
            this.UserJid = userJid;
            this.dtRun = dtRun;
            this.SigninJid = signinJid;
            this.SigninPass = signinPass;
            this.messengerCon = con;
        }

        public void Run()
        {
            // A waiting or chatting bot does not keep the program running after Exit.
            Thread.CurrentThread.IsBackground = true;
            try
            {
                TimeSpan wait = dtRun - DateTime.Now;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);

                if (SigninJid != null && SigninJid != "")
                {
                    if (!SignIn())
                        return;
                }
                else
                {
                    XmppCon = messengerCon;
                }
                XmppCon.OnMessage += new XmppClientConnection.MessageHandler(XmppCon_OnMessage);
                XmppCon.OnClose += new ObjectHandler(XmppCon_OnClose);

                // Failure logging writes the replies the bot cannot answer to the bot's .blog,
                // where Bot Studio's log editor finds them.
                Bot bot = new Bot(BotPath);
                bot.EnableFailureLogging = true;
                bot.BotEvent += new Bot.botEvent(bot_BotEvent);
                bot.initialize();
                string message = bot.GetMessage();
                if (FirstResponse != null)
                    message = bot.GetMessage(FirstResponse);
                Send(message);
                while (!bot.LastMessage)
                {
                    string reply = NextReply();
                    if (reply == null)
                        break;
                    Send(bot.GetMessage(reply));
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                System.Console.WriteLine("Bot " + BotPath + " for " + UserJid + ": " + e.Message);
            }
            finally
            {
                if (XmppCon != null)
                {
                    XmppCon.OnMessage -= new XmppClientConnection.MessageHandler(XmppCon_OnMessage);
                    XmppCon.OnClose -= new ObjectHandler(XmppCon_OnClose);
                    if (XmppCon != messengerCon)
                        XmppCon.Close();
                }
                lock (frmMain.RunningBots.SyncRoot)
                {
                    frmMain.RunningBots.Remove(this);
                }
            }
        }

        /// <summary>
        /// Signs in with SigninJid and SigninPass on the bot's own connection, on the standard
        /// port of the JID's server.
        /// </summary>
        private bool SignIn()
        {
            Jid jid = new Jid(SigninJid);
            XmppCon = new XmppClientConnection();
            XmppCon.Username = jid.User;
            XmppCon.Server = jid.Server;
            XmppCon.Password = SigninPass;
            XmppCon.Port = 5222;
            XmppCon.Resource = (jid.Resource != null) ? jid.Resource : "bot_" + new Jid(UserJid).User;
            XmppCon.OnLogin += new ObjectHandler(XmppCon_OnLogin);
            XmppCon.OnError += new ErrorHandler(XmppCon_OnError);
            XmppCon.OnClose += new ObjectHandler(XmppCon_OnLogin);
            XmppCon.Open();
            loginDone.WaitOne(60000, false);
            if (!XmppCon.Authenticated)
            {
                System.Console.WriteLine("Bot " + BotPath + ": " + SigninJid + " could not sign in.");
                return false;
            }
            return true;
        }

        private void XmppCon_OnLogin(object sender)
        {
            loginDone.Set();
        }

        private void XmppCon_OnError(object sender, Exception ex)
        {
            System.Console.WriteLine("Bot " + BotPath + ": " + ex.Message);
            loginDone.Set();
        }

        private void XmppCon_OnMessage(object sender, Message msg)
        {
            if (msg.Body == null || msg.Type == agsXMPP.protocol.client.MessageType.error || msg.From == null)
                return;
            if (msg.From.Bare.ToLower() != new Jid(UserJid).Bare.ToLower())
                return;
            lock (replies)
            {
                replies.Enqueue(msg.Body);
                Monitor.Pulse(replies);
            }
        }

        private void XmppCon_OnClose(object sender)
        {
            lock (replies)
            {
                replies.Enqueue(null);
                Monitor.Pulse(replies);
            }
        }

        private string NextReply()
        {
            lock (replies)
            {
                while (replies.Count <= 0)
                    Monitor.Wait(replies);
                return (string)replies.Dequeue();
            }
        }

        private void Send(string text)
        {
            XmppCon.Send(new Message(new Jid(UserJid), agsXMPP.protocol.client.MessageType.chat, text));
        }

        /// <summary>
        /// The bot's events go out: instant messages to the event's address, e-mails by SMTP to
        /// the host and port of the program's settings (localhost and 25 by default).
        /// </summary>
        private void bot_BotEvent(List<Event> events)
        {
            foreach (Event ev in events)
            {
                try
                {
                    if (ev.MType == DorraRia.MyWebAssembly.MessageType.InstantMessage)
                    {
                        XmppCon.Send(new Message(new Jid(ev.email), agsXMPP.protocol.client.MessageType.chat, ev.message));
                    }
                    else
                    {
                        string host = ConfigurationManager.AppSettings["SmtpHost"];
                        string port = ConfigurationManager.AppSettings["SmtpPort"];
                        SmtpClient smtp = new SmtpClient((host == null || host == "") ? "localhost" : host,
                                                         (port == null || port == "") ? 25 : int.Parse(port));
                        smtp.Send(XmppCon.MyJID.Bare, ev.email, App.Name + " bot", ev.message);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                    System.Console.WriteLine("Bot " + BotPath + ": event to " + ev.email + " not sent: " + e.Message);
                }
            }
        }
    }
}
