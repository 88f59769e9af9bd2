/*
 * Carries band status and chat between one server instance and its clients over TCP, and shows
 * them in a window. A line typed in frmNetworkDisplay is wrapped by Message, queued by
 * SendFromServerToClients or SendFromClientToServer, and written by the sender thread to every
 * peer. On the other side, Read splits the stream at "<EOR>" and hands each record to Received, so
 * Received must be set before StartService or any send. The peers list is shared by the sender,
 * connector and reader threads under its lock. StopService swaps in a fresh token and queue so
 * StartService can run again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZalleDor
{
    // The server listens on ServerName:ServerPort, clients connect there. One thread sends, so
    // the UI never waits on a socket.
    public class NetworkBandAndChat
    {
        [Saved] public static bool NetworkFunctionsEnabled;
        [Saved] public static string ServerName = "localhost";
        [Saved] public static int ServerPort = 17730;
        /// <summary>
        /// Sent in the FROM element of every message built by Message.
        /// </summary>
        [Saved] public static string thisClientName = Dns.GetHostName();

        // Each message, and whether it is the server's own.
        public Action<string, bool> Received;
        /// <summary>
        /// On the server, each accepted client; on a client, its one link to the server.
        /// </summary>
        private readonly List<TcpClient> peers = new List<TcpClient>();
        /// <summary>
        /// StopService replaces this and stop, so StartService copies both into locals and the
        /// threads of one run keep their own queue and token.
        /// </summary>
        private BlockingCollection<string> outgoing = new BlockingCollection<string>();
        private CancellationTokenSource stop = new CancellationTokenSource();
        private TcpListener listener;

        public bool Connected
        {
            get { lock (peers) { return peers.Count > 0; } }
        }

        public void StartService(bool client)
        {
            CancellationToken token = stop.Token;
            BlockingCollection<string> queue = outgoing;
            // The server binds to the first IPv4 address ServerName resolves to; First throws on
            // the caller's thread when there is none.
            TcpListener server = client ? null : listener = new TcpListener(Dns.GetHostAddresses(ServerName).First(a => a.AddressFamily == AddressFamily.InterNetwork), ServerPort);
            server?.Start();
            Run(() =>
            {
                // This blocks until a message arrives; a cancel throws here, and Run then ends the
                // thread because the token is cancelled.
                foreach (string message in queue.GetConsumingEnumerable(token))
                {
                    byte[] data = Encoding.UTF8.GetBytes(message);
                    // A client keeps what it sends until it reaches the server.
                    while (client && !Connected) { token.ThrowIfCancellationRequested(); Thread.Sleep(200); }
                    TcpClient[] to;
                    lock (peers) { to = peers.ToArray(); }
                    foreach (TcpClient c in to)
                    {
                        // A failed write to one peer is ignored; that peer leaves the list when
                        // its Read ends.
                        try { c.GetStream().Write(data, 0, data.Length); } catch (Exception) { }
                    }
                }
            });
            Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    // A client's connect throws while the server is away, and Run retries. The
                    // client reads on this same thread, so it holds one link at a time and
                    // reconnects when Read returns. The server reads each accepted client on a
                    // thread of its own.
                    TcpClient c = client ? new TcpClient(ServerName, ServerPort) : server.AcceptTcpClient();
                    lock (peers) { peers.Add(c); }
                    if (client) { Read(c); } else { Run(() => Read(c)); }
                }
            });
        }

        // A loop on a background thread, run again two seconds after it fails (a client's
        // connect while the server is away) until the service stops.
        private void Run(Action loop)
        {
            CancellationToken token = stop.Token;
            new Thread(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    // A loop that returns ends the thread; one that throws is restarted, and
                    // WaitOne returns early on a cancel.
                    try { loop(); return; } catch (Exception) { }
                    token.WaitHandle.WaitOne(2000);
                }
            }) { IsBackground = true }.Start();
        }

        private void Read(TcpClient c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.GetStream(), Encoding.UTF8);
                char[] chunk = new char[8192];
                string text = "";
                int n, end;
                while ((n = reader.Read(chunk, 0, chunk.Length)) > 0)
                {
                    text += new string(chunk, 0, n);
                    // IndexOf gives -1 when the marker is absent, making end 4, so a value over 4
                    // means a full record. For example, "a<EOR>b" gives end 6: "a<EOR>" goes to
                    // Received and "b" waits for the next chunk.
                    while ((end = text.IndexOf("<EOR>") + 5) > 4)
                    {
                        Received(text.Substring(0, end), false);
                        text = text.Substring(end);
                    }
                }
            }
            catch (Exception) { }
            // This runs at end of stream or on any error, so Connected and the sender stop
            // counting this peer.
            lock (peers) { peers.Remove(c); }
            c.Close();
        }

        public void SendFromServerToClients(string message)
        {
            outgoing.Add(message);
            // The server's own message is not read back from a socket, so it is passed to Received
            // here, flagged true.
            Received(message, true);
        }

        public void SendFromClientToServer(string message)
        {
            outgoing.Add(message);
        }

        public void StopService()
        {
            // Cancelling before the swap lets the old threads see it. Messages still queued are
            // dropped with the old queue. Closing the listener and peers unblocks pending accepts
            // and reads.
            stop.Cancel();
            stop = new CancellationTokenSource();
            outgoing = new BlockingCollection<string>();
            listener?.Stop();
            lock (peers) { peers.ForEach(c => c.Close()); }
        }
    }

    public static class NetworkLogging
    {
        [Saved] public static bool TCPNetworkLogging;
        [Saved] public static bool TCPNetworkClient;
        public static bool TCPEntryVerified = true;
        public static NetworkBandAndChat NBaC = new NetworkBandAndChat();
        public static frmNetworkDisplay formNetworkDisplay = new frmNetworkDisplay();

        public static string CreateStringRecord(VariablesQSORecord qso)
        {
            // One unformatted QSO element, with a child per field of MainWorker.RecordFields named
            // after that field.
            return new XElement("QSO", MainWorker.RecordFields.Select(f => new XElement(f.Name, f.GetValue(qso)))).ToString(SaveOptions.DisableFormatting);
        }

        // The reverse of CreateStringRecord, for one record or several in a row.
        public static List<VariablesQSORecord> ReadStringRecords(string xml)
        {
            // The LOG wrapper lets several concatenated QSO elements parse as one document; each
            // field is converted back with the invariant culture.
            return XElement.Parse("<LOG>" + xml + "</LOG>").Elements().Select(e =>
            {
                VariablesQSORecord qso = new VariablesQSORecord();
                foreach (FieldInfo f in MainWorker.RecordFields)
                {
                    f.SetValue(qso, Convert.ChangeType((string)e.Element(f.Name), f.FieldType, CultureInfo.InvariantCulture));
                }
                return qso;
            }).ToList();
        }

        public static string Message(string transaction, string data)
        {
            // The data goes in as given, so callers escape it first, as the chat box does with
            // XText.
            return "<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>" + transaction + "</TRANSACTION><XMLDATA>" + data + "</XMLDATA><EOR>";
        }

        // Values inside are XML-escaped, so the first closing tag is the element's own.
        public static string Tag(string message, string name)
        {
            // A missing tag gives -1 + length + 2, below the test, so "" is returned. For name
            // "FROM" found at 0, start is 6.
            int start = message.IndexOf("<" + name + ">") + name.Length + 2;
            return start < name.Length + 2 ? "" : message.Substring(start, message.IndexOf("</" + name + ">") - start);
        }
    }

    // Band status (each station's band and mode from its last contact) and chat.
    public class frmNetworkDisplay : Form
    {
        /// <summary>
        /// Rows are keyed by station name (see ShowContact) and kept sorted.
        /// </summary>
        private ListView stations = new ListView { Dock = DockStyle.Fill, View = View.Details, Sorting = SortOrder.Ascending };
        private ListBox chat = new ListBox { Dock = DockStyle.Bottom, Height = 160 };
        private TextBox line = new TextBox { Dock = DockStyle.Bottom };

        public frmNetworkDisplay()
        {
            Text = "Band Status and Chat";
            Width = 480;
            Height = 400;
            ListviewManager.SetHeaders(stations, new[] { "Station", "Band", "Mode", "Last call", "Time" }, true);
            Controls.AddRange(new Control[] { stations, chat, line });
            line.KeyDown += (s, e) =>
            {
                // Only Enter with text sends; suppressing the key press keeps it out of the box.
                if (e.KeyCode != Keys.Enter || line.TextLength == 0) { return; }
                e.SuppressKeyPress = true;
                // XText escapes & and <, so the chat text cannot close the message's tags;
                // ShowChat unescapes it.
                string message = NetworkLogging.Message("CHAT", new XText(line.Text).ToString());
                if (NetworkLogging.TCPNetworkClient) { NetworkLogging.NBaC.SendFromClientToServer(message); }
                else { NetworkLogging.NBaC.SendFromServerToClients(message); }
                line.Clear();
            };
        }

        // Mono re-creates the window when OnStart sets ShowInTaskbar: it maps the new one though
        // the form is hidden (an empty box on screen), and the list shows no header until its
        // view is set again.
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (!Visible) { cp.Style &= ~0x10000000; } // WS_VISIBLE
                return cp;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            stations.View = View.List;
            stations.View = View.Details;
        }

        // The one instance is shown again from the View menu.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user's close is cancelled; other reasons such as application exit still close
            // the form.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
            Hide();
        }

        public void ShowContact(VariablesQSORecord qso)
        {
            // Removing by key first leaves one row per station, holding its latest contact.
            stations.Items.RemoveByKey(qso.fldStation);
            stations.Items.Add(new ListViewItem(new[] { qso.fldStation, qso.fldBand, qso.fldMode, qso.fldCall, qso.fldTimeOnStr }) { Name = qso.fldStation });
        }

        public void ShowChat(string from, string xml)
        {
            // Setting TopIndex to the new item's index scrolls to the newest line; Value turns the
            // escaped text back into plain text.
            chat.TopIndex = chat.Items.Add(DateTime.UtcNow.ToString("HHmm") + " " + from + ": " + XElement.Parse("<c>" + xml + "</c>").Value);
        }
    }
}
