using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FENVIDEXLibrary;
using static ZalleDor.Frequency;

namespace ZalleDor
{
    // The DX cluster connection: its raw lines go to a hidden window, its spots to the DX list.
    public static class telnetWorker
    {
        [Saved] public static bool DXClusterEnabled;
        [Saved] public static string ClusterHost = "localhost";
        [Saved] public static int ClusterPort = 7300;
        [Saved] public static string ClusterLogin = "";
        public static frmDXSpotting formDXSpotting;
        private static TcpClient client;
        private static StreamWriter writer;
        private static readonly Regex Spot = new Regex(@"DX de \S+:\s+(\S+)\s+(\S+)\s+(.*?)\s*(\d{4}Z)\s*$");

        public static bool TelnetEnabled()
        {
            return DXClusterEnabled;
        }

        public static void StartDXSpottingFormInvisibly()
        {
            formDXSpotting = new frmDXSpotting();
            if (DXClusterEnabled) { OpenTelnet(); }
        }

        public static void OpenTelnet()
        {
            CloseTelnet();
            try
            {
                client = new TcpClient(ClusterHost, ClusterPort);
            }
            catch (SocketException e)
            {
                Received(ClusterHost + ":" + ClusterPort + ": " + e.Message);
                return;
            }
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            // The login goes ahead of the cluster's prompt.
            Send(ClusterLogin);
            new Thread(Read) { IsBackground = true }.Start(client);
        }

        public static void CloseTelnet()
        {
            if (client == null) { return; }
            client.Close();
            client = null;
            writer = null;
        }

        public static void Send(string line)
        {
            if (writer != null) { writer.WriteLine(line); }
        }

        // A spot of a contact: "DX <kHz> <call> <comment>".
        public static void SpotOnEntry(VariablesQSORecord qso)
        {
            Send(("DX " + FrequencyKhz(qso.fldFrequency).ToString("0.0", CultureInfo.InvariantCulture) + " " + qso.fldCall + " " + qso.fldComments).Trim());
        }

        private static void Read(object o)
        {
            try
            {
                StreamReader reader = new StreamReader(((TcpClient)o).GetStream());
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string text = line;
                    ResizeDXSpotting.f.BeginInvoke(new Action(() => Received(text)));
                }
            }
            catch (Exception)
            {
                // The connection or the window was closed.
            }
        }

        private static void Received(string line)
        {
            formDXSpotting.Lines.AppendText(line + "\r\n");
            Match m = Spot.Match(line);
            if (!m.Success) { return; }
            FrequencyDisplaySort.InsertByFrequency(new ListViewItem(new[] { "", m.Groups[2].Value.ToUpper(), m.Groups[1].Value, "", "", m.Groups[3].Value, "", m.Groups[4].Value, "", "", "" }));
            DXFiltering.MarkDupes();
        }
    }

    public class frmDXSpotting : Form
    {
        public TextBox Lines = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public frmDXSpotting()
        {
            Text = "DX Spotting";
            Controls.Add(Lines);
        }
    }

    public static class ResizeDXSpotting
    {
        public static Form f;
        public static ListView c;

        public static void ResizeForDXSpotting()
        {
            // The columns a spot fills share the list's width; the others take no room.
            int[] filled = { 1, 2, 4, 5, 7 };
            double scale = (double)(c.ClientSize.Width - SystemInformation.VerticalScrollBarWidth) / filled.Sum(i => c.Columns[i].Width);
            foreach (ColumnHeader h in c.Columns) { h.Width = filled.Contains(h.Index) ? (int)(h.Width * scale) : 0; }
        }
    }

    public static class DXFiltering
    {
        [Saved] public static bool JumpToNextDXSpotOnEntry;

        public static ListViewItem[] Spots()
        {
            return ResizeDXSpotting.c.Items.Cast<ListViewItem>().ToArray();
        }

        // A spot is a dupe once its call is worked on its band.
        public static void MarkDupes()
        {
            lock (QSOList.QSOlist)
            {
                foreach (ListViewItem i in Spots())
                {
                    string band = BandOfFrequency(i.SubItems[2].Text);
                    i.SubItems[4].Text = QSOList.QSOlist.Any(q => q.fldCall == i.SubItems[1].Text && q.fldBand == band) ? "Dupe" : "Needed";
                }
            }
        }

        // Puts up the next spot not worked above the one worked on the band, or the lowest.
        public static void JumpToNextSpot(TextBox call, TextBox frequency, string worked)
        {
            var open = Spots().Where(i => i.SubItems[4].Text != "Dupe" && BandOfFrequency(i.SubItems[2].Text) == Variables.currentBand);
            ListViewItem next = open.FirstOrDefault(i => FrequencyKhz(i.SubItems[2].Text) > FrequencyKhz(worked)) ?? open.FirstOrDefault();
            if (next == null) { return; }
            call.Text = next.SubItems[1].Text;
            frequency.Text = next.SubItems[2].Text;
        }
    }

    public static class Frequency
    {
        // Lowest kHz, highest kHz and name of each contest band.
        private static readonly int[] Bands = { 1800, 2000, 160, 3500, 4000, 80, 7000, 7300, 40, 14000, 14350, 20, 21000, 21450, 15, 28000, 29700, 10 };

        // kHz of a frequency typed in kHz or MHz; 0 when it is no number.
        public static double FrequencyKhz(string text)
        {
            double f;
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
            return f < 1000 ? f * 1000 : f;
        }

        // The contest band of a frequency, or "" outside them.
        public static string BandOfFrequency(string text)
        {
            double k = FrequencyKhz(text);
            for (int i = 0; i < Bands.Length; i += 3)
            {
                if (k >= Bands[i] && k <= Bands[i + 1]) { return Bands[i + 2].ToString(); }
            }
            return "";
        }
    }

    public static class FrequencyDisplaySort
    {
        public static void InsertByFrequency(ListViewItem spot)
        {
            double khz = FrequencyKhz(spot.SubItems[2].Text);
            ResizeDXSpotting.c.Items.Insert(DXFiltering.Spots().Count(i => FrequencyKhz(i.SubItems[2].Text) <= khz), spot);
        }
    }

    // The radio on a serial port (CAT): "FA;" polls its frequency, answered "FA" and 11 digits of Hz.
    public class RigInterface
    {
        public static RigInterface RFI = new RigInterface();
        public static bool PollingRig;
        [Saved] public static string RigPort = "COM1";
        [Saved] public static int RigBaud = 9600;
        [Saved] public static int RigPollInterval = 500;
        // Set by the window that shows the frequency; kHz.
        public Action<string> FrequencyPolled;
        private Stream input, output;

        public bool OpenPort()
        {
            try
            {
                if (RigPort.StartsWith("/"))
                {
                    // A Unix device, set up by stty: Mono's SerialPort needs modem lines a pty lacks,
                    // and one FileStream reads back what it wrote.
                    input = new FileStream(RigPort, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    output = new FileStream(RigPort, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                }
                else
                {
                    SerialPort serial = new SerialPort(RigPort, RigBaud);
                    serial.Open();
                    input = output = serial.BaseStream;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            PollingRig = true;
            new Thread(Poll) { IsBackground = true }.Start(input);
            return true;
        }

        public void ClosePort()
        {
            PollingRig = false;
            if (input == null) { return; }
            input.Close();
            output.Close();
            input = output = null;
        }

        private void Poll(object o)
        {
            Stream s = (Stream)o;
            try
            {
                while (s == input)
                {
                    output.Write(Encoding.ASCII.GetBytes("FA;"), 0, 3);
                    output.Flush();
                    string a = "";
                    for (int b; (b = s.ReadByte()) != ';';)
                    {
                        if (b < 0) { return; }
                        a += (char)b;
                    }
                    if (a.StartsWith("FA") && a.Length == 13)
                    {
                        FrequencyPolled((long.Parse(a.Substring(2)) / 1000.0).ToString("0.0", CultureInfo.InvariantCulture));
                    }
                    Thread.Sleep(RigPollInterval);
                }
            }
            catch (Exception)
            {
                // The port was closed, or the radio stopped answering.
            }
        }
    }

    // The keyboard CW state; no keyer is attached, so sending ends when stopped.
    public static class CW
    {
        public static bool processingCWBuffer;
        public static bool keyboardSending;
        public static Action SendingComplete;

        public static void StopSendingNow()
        {
            processingCWBuffer = false;
            keyboardSending = false;
            SendingComplete();
        }
    }

    public static class Winkey
    {
        public static bool WinkeyOpen;
        public static SerialPort Port;

        public static void CloseWinkey()
        {
            // Host close (0, 3) hands the keyer back to standalone use.
            Port.Write(new byte[] { 0, 3 }, 0, 2);
            Port.Close();
            WinkeyOpen = false;
        }
    }

    // Score lines for the web scoreboard, which is never uploaded to; those not shown keep the
    // value in the uploader's preferences file.
    public static class WebContestStatusUploader
    {
        public static string LabelScore1 = "", LabelScore2 = "", LabelScore3 = "", LabelScore4 = "";

        public static void LoadPreferences()
        {
            string path = MainWorker.userPathSettings + "\\WebContestStatusUploader.xml";
            if (!ApplicationPath.FileExists(path)) { return; }
            UserPreferencesGeneric up = new UserPreferencesGeneric();
            up.LoadSettingsFile(path);
            foreach (FieldInfo f in typeof(WebContestStatusUploader).GetFields())
            {
                f.SetValue(null, up.GetUserPerferences(f.Name, (string)f.GetValue(null)));
            }
        }
    }
}
