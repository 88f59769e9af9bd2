/*
 * Checks spotting from two polled sources: a telnet cluster played by a TcpListener in the test,
 * and a radio played by a pseudo-terminal running a shell loop. The cluster test logs in, feeds
 * three spot lines, then checks sorting, dupe marking after logging, the spot the program sends
 * back and the jump to the next needed spot. The radio test changes the frequency the fake radio
 * reports and checks the frequency box and band label. Shown joins two controls' text with a
 * space.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class SpottingTests
    {
        static string Shown(Harness h, string a, string b)
        {
            return h.Get<Control>(a).Text + " " + h.Get<Control>(b).Text;
        }

        [Fact]
        public void ClusterSpotsDupesSpotOnEntryAndJump()
        {
            // A random port from 19000 to 19999. The listener starts before the harness, so the
            // program's connection during start-up is queued for the accept below.
            var cluster = new TcpListener(IPAddress.Loopback, new Random().Next(19000, 20000));
            cluster.Start();
            Harness.Ui(() =>
            {
                using (Harness h = new Harness(null, () =>
                {
                    telnetWorker.DXClusterEnabled = Variables.SpotStationsOnEntry = DXFiltering.JumpToNextDXSpotOnEntry = true;
                    telnetWorker.ClusterPort = ((IPEndPoint)cluster.LocalEndpoint).Port;
                    telnetWorker.ClusterLogin = "K9ME";
                }))
                {
                    var s = cluster.AcceptTcpClient().GetStream();
                    // A missing reply makes ReadLine throw after five seconds instead of hanging.
                    s.ReadTimeout = 5000;
                    var r = new StreamReader(s);
                    var w = new StreamWriter(s) { AutoFlush = true };
                    // The prompt has no newline; the program must answer with the login as a whole
                    // line.
                    w.Write("login: ");
                    Assert.Equal("K9ME", r.ReadLine());
                    w.Write("DX de W9Z: 14040.5 N5XX up 1235Z\nDX de W9Z: 14030 K1ABC CQ 1234Z\nDX de W9Z: 7025 K1ABC 1236Z\n");
                    Harness.Pump(500);
                    // By kHz.
                    Assert.Equal(new[] { "K1ABC 7025 Needed  1236Z", "K1ABC 14030 Needed CQ 1234Z", "N5XX 14040.5 Needed up 1235Z" },
                        h.Rows("lvDXSpot").Select(c => string.Join(" ", c[1], c[2], c[4], c[5], c[7])));
                    h.Set("Frequency", "14.03");
                    h.Set("Comments", "tnx");
                    h.Log("K1ABC");
                    // Logging sends a DX line with the kHz to one decimal (14.03 MHz gives
                    // 14030.0) and the comment box text.
                    Assert.Equal("DX 14030.0 K1ABC tnx", r.ReadLine());
                    // Only the 14030 spot of the logged call becomes Dupe; its 7025 spot is on
                    // another band and stays Needed.
                    Assert.Equal("Needed Dupe Needed", string.Join(" ", h.Rows("lvDXSpot").Select(c => c[4])));
                    // Up the band to the next spot not worked.
                    Assert.Equal("N5XX 14040.5", Shown(h, "txtEntryCall", "txtEntryFrequency"));
                }
            });
            cluster.Stop();
        }

        [Fact]
        public void BoxAndBandFollowPolledRadio()
        {
            // A radio on a pty: answers "FA;" with the Hz in the file.
            string rig = Harness.NewFolder() + "/rig";
            // The Hz as 11 digits: 7025000 Hz is 7025.0 kHz, on 40 m.
            File.WriteAllText(rig + ".hz", "00007025000");
            // Answers every ';'-terminated command with FA plus the file's current contents,
            // whatever the command was.
            File.WriteAllText(rig + ".sh", "while read -r -d ';' c; do printf 'FA%s;' $(cat " + rig + ".hz); done");
            // -T 15 ends the link after 15 idle seconds; link= creates the path later set as
            // RigPort.
            System.Diagnostics.Process.Start("socat", "-T 15 pty,raw,echo=0,link=" + rig + " \"SYSTEM:bash " + rig + ".sh\"");
            Harness.Ui(() =>
            {
                using (Harness h = new Harness(null, () => { RigInterface.RigPort = rig; Variables.RigName = "K3"; }))
                {
                    // Allows time for at least one poll of the radio.
                    Harness.Pump(1000);
                    Assert.Equal("7025.0 40 m", Shown(h, "txtEntryFrequency", "lblBand"));
                    // 30 m: no contest band.
                    File.WriteAllText(rig + ".hz", "00010120000");
                    Harness.Pump(1000);
                    // The box follows the radio to 10120.0, but the band label keeps 40 m because
                    // 30 m is not a contest band.
                    Assert.Equal("10120.0 40 m", Shown(h, "txtEntryFrequency", "lblBand"));
                }
            });
        }
    }
}
