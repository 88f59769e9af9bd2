/*
 * Drives the program's line-based TCP command channel from a test client. Run starts the program
 * with that channel on a given port, connects a socket, and a background task copies every
 * received line into the got queue, adding "EOF" when the server closes. Ask writes through the
 * shared writer w and waits for a reply, skipping lines that begin with a prefix so that
 * unsolicited change notices are not taken as answers. The tests cover SET, LOG, error replies and
 * the timer switch, and check that the listener is gone once the program closes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace ZalleDor.Tests
{
    public class ApiTests
    {
        BlockingCollection<string> got = new BlockingCollection<string>();
        StreamWriter w;

        /// <summary>
        /// The port is set in the harness's before-load action, and the client connects only after
        /// the harness has started the program.
        /// </summary>
        void Run(int port, Action<Harness> body)
        {
            Harness.Ui(() =>
            {
                using (var h = new Harness(null, () => { Variables.N3FJPTCPEnabled = true; N3FJPTCP.Port = port; }))
                {
                    var s = new TcpClient("127.0.0.1", port).GetStream();
                    w = new StreamWriter(s) { AutoFlush = true };
                    var r = new StreamReader(s);
                    // The reader runs off the UI thread, so a blocking ReadLine never stalls the
                    // message pumping; a null line means the server closed the socket, which is
                    // marked by "EOF".
                    Task.Run(() => { string l; while ((l = r.ReadLine()) != null) { got.Add(l); } got.Add("EOF"); });
                    body(h);
                }
            });
        }

        // The next line not starting with skip.
        string Ask(string cmd, string skip = "CHANGE")
        {
            if (cmd != null) { w.WriteLine(cmd); }
            string l = null;
            // Polls up to 300 times with a 10 ms pump each, so the UI thread keeps serving the
            // channel. A taken line that starts with skip is dropped and polling goes on. On
            // timeout it returns what the last TryTake left in l, which is null when that take
            // failed.
            for (int i = 0; i < 300 && !(got.TryTake(out l) && !l.StartsWith(skip)); i++) { Harness.Pump(10); }
            return l;
        }

        [Fact]
        public void ProgramSetsBoxesLogsAndHearsChanges()
        {
            Run(18421, h =>
            {
                Ask("SET txtEntryCall W1AW");
                Ask("SET txtEntryNameR Alex Jr");
                Ask("SET txtEntrySpcNum CT");
                Assert.Equal("OK LOG", Ask("LOG"));
                h.WaitIdle();
                Assert.Equal("Alex Jr", h.Rows()[0][31]);
                h.Set("Call", "K1ABC");
                // Ask(null) sends nothing and only waits. The default skip would also drop this
                // text-box notice, so only label notices are passed over.
                Assert.Equal("CHANGE txtEntryCall K1ABC", Ask(null, "CHANGE lbl"));
            });
            // After Run disposes the harness the server closes the socket, so the reader's final
            // "EOF" is the next line that does not start with CHANGE.
            Assert.Equal("EOF", Ask(null));
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 18421));
        }

        [Fact]
        public void ErrorsAnswerAndChangeNothing()
        {
            Run(18422, h =>
            {
                Assert.Contains("call sign", Ask("LOG"));
                var t = h.Get<System.Windows.Forms.Timer>("fileTimer");
                // Each of the four malformed commands must get a reply starting with ERROR.
                foreach (string bad in new[] { "SET txtNope x", "FOO", "LIST ten", "TIMER MAYBE" }) { Assert.StartsWith("ERROR", Ask(bad)); }
                // The timer is still on after the bad TIMER argument, so the later TIMER OFF alone
                // accounts for the change.
                Assert.True(t.Enabled);
                Ask("TIMER OFF");
                Assert.False(t.Enabled);
            });
        }
    }
}
