using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    // The countries of Countries.txt, shipped beside the program: one line each of name,
    // continent and prefixes.
    public static class CountryList
    {
        public static List<string[]> Countries = new List<string[]>();
        public static List<string> countryNameUnique = new List<string>();
        public static List<int> countryCounterUnique = new List<int>();

        static CountryList()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(CountryList).Assembly.Location), "Countries.txt");
            Countries.AddRange(FileFunctions.ReadAsciiFile(path, true).Select(l => l.Split(',')));
            foreach (string[] c in Countries)
            {
                countryNameUnique.Add(c[0]);
                // One character more than the longest start the name shares with another.
                countryCounterUnique.Add(Countries.Where(o => o != c).Max(o => Shared(c[0], o[0])) + 1);
            }
        }

        private static int Shared(string a, string b)
        {
            int n = 0;
            while (n < a.Length && n < b.Length && char.ToUpper(a[n]) == char.ToUpper(b[n])) { n++; }
            return n;
        }
    }

    public class frmCountryList : Form
    {
        public frmCountryList()
        {
            Text = "Country List";
            Size = new Size(700, 800);
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            ListviewManager.SetHeaders(list, new[] { "Country", "Continent", "Prefixes", "Worked" }, true);
            ListviewManager.SetHeaderWidths(list, new[] { 220, 90, 260, 90 });
            lock (QSOList.QSOlist)
            {
                foreach (string[] c in CountryList.Countries)
                {
                    bool worked = QSOList.QSOlist.Any(q => q.fldCountryWorked == c[0]);
                    list.Items.Add(new ListViewItem(new[] { c[0], c[1], c[2], worked ? "Worked" : "" }));
                }
            }
            Controls.Add(list);
        }
    }

    public static class Lookups
    {
        // The country (name, continent, prefixes) with the longest prefix that starts the call;
        // null when none does.
        public static string[] LookupCountry(string call)
        {
            string[] found = null;
            int longest = 0;
            foreach (string[] c in CountryList.Countries)
            {
                foreach (string p in c[2].Split(' '))
                {
                    // A '?' stands for any character, and a prefix with one fits calls of its own
                    // length only (KG4 and two letters is Guantanamo Bay, KG4 and three the USA).
                    if (p.Length > longest && call.Length >= p.Length && (!p.Contains('?') || call.Length == p.Length)
                        && p.Select((ch, i) => ch == '?' || ch == call[i]).All(same => same))
                    {
                        found = c;
                        longest = p.Length;
                    }
                }
            }
            return found;
        }

        // The call up to and including its first digit after the first character.
        public static string CallPrefix(string call)
        {
            int i = call.IndexOfAny("0123456789".ToCharArray(), 1);
            return i < 0 ? call : call.Substring(0, i + 1);
        }
    }

    public static class Radio
    {
        // The contest mode group of a mode: CW, PH or DIG.
        public static string PH_CWorDig(string mode)
        {
            switch ((mode ?? "").ToUpper())
            {
                case "CW":
                    return "CW";
                case "PH":
                case "SSB":
                case "USB":
                case "LSB":
                case "AM":
                case "FM":
                    return "PH";
                default:
                    return "DIG";
            }
        }

        // A typed mode is logged in the menu's spelling, so dupes and statistics see one mode.
        public static void OverrideMode(TextBox mode)
        {
            mode.Text = mode.Text.Trim().ToUpper();
        }
    }

    // Name and SPC of every call worked, kept from contest to contest in History.txt.
    public static class HistoryFile
    {
        public static Dictionary<string, string[]> Calls = new Dictionary<string, string[]>();

        private static string FilePath
        {
            get { return MainWorker.userPathSettings + "\\History.txt"; }
        }

        // Adds the log's calls to the history read at start and writes it all, so the calls of
        // earlier contests stay.
        public static void CreateHistoryFile()
        {
            foreach (VariablesQSORecord q in QSOList.QSOlist)
            {
                if (q.fldNameR.Length + q.fldSPCNum.Length > 0) { Calls[q.fldCall] = new[] { q.fldNameR, q.fldSPCNum }; }
            }
            File.WriteAllLines(FilePath, Calls.Select(c => c.Key + "," + c.Value[0] + "," + c.Value[1]));
        }

        public static void OpenHistoryFile()
        {
            Calls.Clear();
            if (!ApplicationPath.FileExists(FilePath)) { return; }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                List<string> f = StringFunctions.ParseCommaDelimitedData(line);
                Calls[f[0]] = new[] { f[1], f[2] };
            }
        }
    }

    public static partial class StringFunctions
    {
        // Once the text before the caret and this key start one name only, the box takes the
        // whole name and the key becomes a handled space, which tabs on.
        public static void InStringKeyPressLookup(KeyPressEventArgs e, TextBox box, List<string> names, List<int> counters)
        {
            if (e.Handled || e.KeyChar < 32) { return; }
            string typed = box.Text.Substring(0, box.SelectionStart) + e.KeyChar;
            for (int i = 0; i < names.Count; i++)
            {
                if (typed.Length >= counters[i] && names[i].StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                {
                    box.Text = names[i];
                    box.SelectionStart = box.TextLength;
                    e.KeyChar = (char)32;
                    e.Handled = true;
                    return;
                }
            }
        }

        public static bool SeeIfTabRequiredForInStringKeypressLookup(KeyPressEventArgs e, TextBox box)
        {
            // Only a completed name leaves a handled space behind; a typed one is passed on.
            return e.Handled && e.KeyChar == 32;
        }
    }
}
