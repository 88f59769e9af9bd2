using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    // TCP API for outside programs, on N3FJPTCP.Address:Port while Variables.N3FJPTCPEnabled is
    // set. One command a line, each answered by one line "OK ..." or "ERROR ...":
    // SET control text   sets a handed control (e.g. txtEntryCall) to the rest of the line
    // LOG                logs the contact as Enter does
    // CLEAR              empties the entry boxes
    // LIST [count]       relists the main list (the last count contacts, or all)
    // TIMER ON|OFF       resumes or pauses the file timer
    // Every change of a handed control goes to every connected program as "CHANGE control text".
    public static class N3FJPTCP
    {
        [Saved] public static string Address = "127.0.0.1";
        [Saved] public static int Port = 1100;
        private static Form1 form;
        private static Dictionary<string, Control> controls;
        private static Label dialogue;
        private static TcpListener listener;
        internal static readonly List<StreamWriter> clients = new List<StreamWriter>();
        // One thread writes every line in order, so a program that stops reading never holds up
        // the window.
        private static readonly BlockingCollection<Action> outbox = new BlockingCollection<Action>();

        static N3FJPTCP()
        {
            new Thread(() => { foreach (Action a in outbox.GetConsumingEnumerable()) { a(); } }) { IsBackground = true }.Start();
        }

        public static void Initialize(Form1 f, List<Control> list, Label d, RigInterface rig)
        {
            form = f;
            controls = list.ToDictionary(c => c.Name);
            dialogue = d;
        }

        public static void Open()
        {
            try
            {
                listener = new TcpListener(IPAddress.Parse(Address), Port);
                listener.Start();
            }
            catch (Exception ex)
            {
                listener = null;
                dialogue.Text = "The API could not listen on " + Address + ":" + Port + ". " + ex.Message;
                return;
            }
            TcpListener l = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = l.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // Close stopped the listener.
                }
            }) { IsBackground = true }.Start();
        }

        public static void Close()
        {
            if (listener != null) { listener.Stop(); listener = null; }
        }

        public static void UpdateAllTextboxChanges(object sender, EventArgs e)
        {
            Control c = (Control)sender;
            string line = "CHANGE " + c.Name + " " + c.Text.Replace("\r", "").Replace('\n', ' ');
            lock (clients)
            {
                foreach (StreamWriter w in clients) { Send(w, line); }
            }
        }

        private static void Send(StreamWriter w, string line)
        {
            outbox.Add(() =>
            {
                try { w.WriteLine(line); }
                catch (Exception)
                {
                    // The program went away; its reader drops it.
                }
            });
        }

        private static void Serve(TcpClient c)
        {
            StreamReader r = new StreamReader(c.GetStream());
            StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
            lock (clients) { clients.Add(w); }
            try
            {
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    Send(w, (string)form.Invoke(new Func<string>(() => Run(line))));
                }
            }
            catch (Exception)
            {
                // The connection or the window was closed.
            }
            lock (clients) { clients.Remove(w); }
            c.Close();
        }

        private static string Run(string line)
        {
            string[] p = line.Split(new[] { ' ' }, 3);
            string cmd = p[0].ToUpperInvariant();
            string arg = p.Length > 1 ? p[1].ToUpperInvariant() : "";
            Control c;
            int n = -1;
            if (cmd == "SET" && p.Length > 1)
            {
                if (!controls.TryGetValue(p[1], out c)) { return "ERROR no control " + p[1]; }
                c.Text = p.Length > 2 ? p[2] : "";
                return "OK SET " + c.Name;
            }
            if (cmd == "LOG")
            {
                // A logged contact clears the call box; a refused one keeps it.
                c = controls["txtEntryCall"];
                bool typed = c.Text.Length > 0;
                form.LogTheContact();
                return typed && c.Text.Length == 0 ? "OK LOG" : "ERROR LOG " + dialogue.Text;
            }
            if (cmd == "CLEAR")
            {
                form.ClearLocalAllEntryTextBoxes();
                return "OK CLEAR";
            }
            if (cmd == "LIST" && (p.Length == 1 || int.TryParse(p[1], out n)))
            {
                form.ListCallsAPI(n);
                return "OK LIST";
            }
            if (cmd == "TIMER" && (arg == "ON" || arg == "OFF"))
            {
                form.SetFileTimerAPI(arg == "ON");
                return "OK TIMER " + arg;
            }
            return "ERROR unknown command " + line;
        }
    }

    public static class N3FJPAPIClient
    {
        public static void CloseClient()
        {
            lock (N3FJPTCP.clients)
            {
                foreach (StreamWriter w in N3FJPTCP.clients) { w.BaseStream.Close(); }
            }
        }
    }
}
