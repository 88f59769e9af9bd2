/*
 * Exercises network logging with the test process acting as the other station over a raw socket;
 * the program keeps this state in statics, so only one copy can run in a process. Run turns
 * network logging on as server or client on a port before the form loads. Talk sends raw text and
 * collects replies until a marker arrives. The program's own Message, CreateStringRecord,
 * ReadStringRecords and Tag build and read the wire records, and the tests check that contacts,
 * chat and new-contest actions pass both ways.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.NetworkLogging;

namespace ZalleDor.Tests
{
    // One copy a process (static state): a socket is the other.
    public class NetworkTests
    {
        static void Run(bool client, int port, Action<Harness> body)
        {
            // Applied as the before-load action, so mode and port are set before the form starts
            // networking.
            Action setup = () => { TCPNetworkLogging = true; TCPNetworkClient = client; NetworkBandAndChat.ServerPort = port; };
            Harness.Ui(() => { using (var h = new Harness(null, setup)) { body(h); } });
        }

        // Sends, then reads to a text (or half a second).
        static string Talk(TcpClient c, string send, string end)
        {
            c.Client.Send(Encoding.UTF8.GetBytes(send));
            var text = "";
            // With end empty it only listens for 21 pumps, about half a second. Otherwise it stops
            // once the marker is seen or after 200 pumps of 25 ms, returning whatever arrived.
            for (int i = 0; i < 200 && !(end == "" ? i > 20 : text.Contains(end)); i++)
            {
                // Reads only bytes already available, so the loop never blocks and the pumps keep
                // the program running.
                if (c.Available > 0) { var b = new byte[c.Available]; text += Encoding.UTF8.GetString(b, 0, c.Client.Receive(b)); }
                Harness.Pump(25);
            }
            return text;
        }

        [Fact]
        public void ServerStoresAndRelaysContacts()
        {
            Run(false, 17731, h =>
            {
                var c = new TcpClient("localhost", 17731);
                var q = new VariablesQSORecord { fldCall = "K1ABC" };
                Assert.Contains("K1ABC", Talk(c, Message("ADD", CreateStringRecord(q)), "<EOR>"));
                h.Log("W1AW", "Alex", "CT");
                Assert.Contains("W1AW", Talk(c, "", "<EOR>"));
                // Column 0 holds the key and column 4 the call. The local contact is on top with
                // key 2, and the one received first has key 1.
                Assert.Equal(new[] { "2W1AW", "1K1ABC" }, h.Rows().Select(r => r[0] + r[4]));
                // Reads the database file back to check that both contacts were stored, in key
                // order.
                MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblContacts");
                Assert.Equal(new[] { "K1ABC", "W1AW" }, QSOListTemp.QSOlistTemp.Select(r => r.fldCall));
                // The REQUEST reply carries the whole log in its XMLDATA tag, so it holds two
                // records.
                Assert.Equal(2, ReadStringRecords(Tag(Talk(c, Message("REQUEST", ""), "<EOR>"), "XMLDATA")).Count);

                // The chat text is sent escaped as &lt;40 and must be shown unescaped as <40.
                Talk(c, Message("CHAT", "&lt;40"), "CHAT");
                Assert.EndsWith(": <40", formNetworkDisplay.Controls.OfType<ListBox>().Single().Items.Cast<string>().Last());

                // A new contest empties the clients' logs too.
                Harness.Answer(DialogResult.OK);
                h.Call("mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click", null, null);
                Assert.Empty(h.Rows());
                // The peer is sent a LOG transaction with empty data.
                Assert.EndsWith("LOG</TRANSACTION><XMLDATA></XMLDATA><EOR>", Talk(c, "", "<EOR>"));
            });
        }

        [Fact]
        public void ClientTakesTheLogAndItsContactBack()
        {
            Run(true, 17732, h =>
            {
                var l = new TcpListener(System.Net.IPAddress.Loopback, 17732);
                l.Start();
                // Waits up to 99 pumps of 50 ms for the program to connect as a client, failing
                // after that.
                for (int i = 0; !l.Pending(); i++) { Assert.True(i < 99); Harness.Pump(50); }
                var c = l.AcceptTcpClient();
                Assert.Contains("REQUEST", Talk(c, "", "<EOR>"));

                // Every field set.
                var q = new VariablesQSORecord { fldPrimaryKey = 7, fldPoints = 2.5 };
                var fs = typeof(VariablesQSORecord).GetFields();
                foreach (var f in fs.Where(f => f.FieldType == typeof(string))) { f.SetValue(q, f.Name + "&<"); }
                Talk(c, Message("LOG", CreateStringRecord(q)), "");
                // The client's list then holds exactly that record, equal in every public field.
                Assert.All(fs, f => Assert.Equal(f.GetValue(q), f.GetValue(QSOList.QSOlist.Single())));

                h.Log("N5XX", "Ed", "TX");
                var add = Talk(c, "", "<EOR>");
                // The client only sends its new contact as an ADD; it is not in the local list
                // until the server echoes it.
                Assert.Single(QSOList.QSOlist);
                Talk(c, add, "");
                Assert.True(TCPEntryVerified);
                // Echoing the ADD back adds the contact with key 8, one above the record keyed 7,
                // and marks the entry verified.
                Assert.Equal("8N5XX", h.Rows()[0][0] + h.Rows()[0][4]);
                Harness.Answer(DialogResult.OK);
                h.Call("mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click", null, null);
                // On a client the new-contest command leaves both rows in place.
                Assert.Equal(2, h.Rows().Count);
                l.Stop();
            });
        }
    }
}
