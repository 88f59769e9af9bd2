/*
 * Checks the entry boxes on their own: what fills in when focus leaves the call box, section
 * completion from typed letters, name and section recalled from earlier logs in the same folder,
 * and reading a watch list. Run wraps each body in a harness on the UI thread, optionally reusing
 * a folder and changing settings before the form loads. Leave types a call, fires the call box's
 * leave handler directly by reflection, and returns the named boxes' text in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class EntryTests
    {
        static void Run(Action<Harness> body, string folder = null, Action beforeLoad = null) =>
            Harness.Ui(() => { using (Harness h = new Harness(folder, beforeLoad)) { body(h); } });

        /// <summary>
        /// boxes is a space-separated list of suffixes after "txtEntry", so "NameR SpcNum" reads
        /// txtEntryNameR and then txtEntrySpcNum.
        /// </summary>
        static string[] Leave(Harness h, string call, string boxes)
        {
            h.Set("Call", call);
            h.Call("txtEntryCall_Leave", null, EventArgs.Empty);
            return boxes.Split(' ').Select(n => h.Get<TextBox>("txtEntry" + n).Text).ToArray();
        }

        [Fact]
        public void TabbingFromCallFillsCountryAndDefaults() => Run(h =>
        {
            // Each case gives mode, call, country, continent, prefix, expected section and
            // expected report. The section is empty where none should be filled.
            foreach (string c in new[] { "CW,KH6ABC,Hawaii,OC,KH6,,579", "SSB,KG4ABC,USA,NA,KG4,,57", "RTTY,XE1ABC,Mexico,NA,XE1,Mexico,599",
                "CW,KG4AB,Guantanamo Bay,NA,KG4,Guantanamo Bay,579", "CW,6Y5AB,Jamaica,NA,6Y5,Jamaica,579" })
            {
                Variables.currentMode = c.Split(',')[0];
                // Index 1, the call, is dropped from the expected list, and band 20, today's UTC
                // date and the clock label's time are appended. For the SSB case that gives SSB,
                // USA, NA, KG4, "", 57, 20, date, time, where 57 is the phone default set before
                // load.
                Assert.Equal(c.Split(',').Where((x, i) => i != 1).Concat(new[] { "20", DateTime.UtcNow.ToString("yyyy/MM/dd"), h.Get<Label>("lblTimeUTC").Text }),
                    Leave(h, c.Split(',')[1], "Mode CountryWorked Continent Prefix SpcNum RSTR Band Date TimeOn"));
            }
            // Only the boxes left by the last case are logged, so the country list must show
            // exactly one row marked Worked in its fourth column.
            h.Form.LogTheContact();
            h.WaitIdle();
            h.Call("countryListToolStripMenuItem_Click", null, EventArgs.Empty);
            var f = Application.OpenForms.OfType<frmCountryList>().Single();
            Assert.Equal(new[] { "Jamaica" }, ((ListView)f.Controls[0]).Items.Cast<ListViewItem>().Where(r => r.SubItems[3].Text == "Worked").Select(r => r.Text));
            f.Close();
        }, null, () => { Variables.FillFieldsWhenTabbingFromCall = true; Variables.RSTDefaultCW = "579"; Variables.RSTDefaultPH = "57"; });

        [Fact]
        public void SpcCompletesAUniqueCountry() => Run(h =>
        {
            TextBox spc = h.Get<TextBox>("txtEntrySpcNum");
            foreach (string c in new[] { "Mexi>Mexico", "st. pa>St. Paul I." })
            {
                spc.Text = "";
                spc.Focus();
                // Each character goes through the KeyPress handler first and is inserted at the
                // caret only if the handler leaves it unhandled, as the text box itself would do.
                foreach (char k in c.Split('>')[0])
                {
                    KeyPressEventArgs e = new KeyPressEventArgs(k);
                    h.Call("txtEntrySpcNum_KeyPress", spc, e);
                    if (!e.Handled) { spc.SelectedText = e.KeyChar + ""; }
                }
                // A unique match replaces the typed letters with the full name in the list's own
                // capitals, and focus has moved off the box.
                Assert.Equal(c.Split('>')[1], spc.Text);
                Assert.NotSame(spc, h.Form.ActiveControl);
            }
        });

        [Fact]
        public void HistoryOfEarlierContestsFillsNameAndSpc()
        {
            // Three starts share one folder. newLog deletes the log file before each later form
            // loads, so those starts begin with an empty log and any recalled name must come from
            // what earlier runs left in the folder.
            string folder = Harness.NewFolder();
            Action newLog = () => File.Delete(MainWorker.userPathFile);
            Run(h => h.Log("W1AW", "Alex", "CT"), folder);
            Run(h =>
            {
                Assert.Equal(new[] { "Alex", "CT" }, Leave(h, "W1AW", "NameR SpcNum"));
                h.Log("K1ABC", "Bob", "MA");
            }, folder, newLog);
            // Both contests' calls are known; a typed name stays.
            Run(h =>
            {
                Assert.Equal(new[] { "Bob", "MA" }, Leave(h, "K1ABC", "NameR SpcNum"));
                h.Form.ClearLocalAllEntryTextBoxes();
                // The boxes are cleared and a name is typed before leaving the call box, so the
                // recall must fill only the empty section and keep "Al".
                h.Set("NameR", "Al");
                Assert.Equal(new[] { "Al", "CT" }, Leave(h, "W1AW", "NameR SpcNum"));
            }, folder, newLog);
        }

        [Fact]
        public void WatchListIsReadFromTheCompanionFolder()
        {
            string root = Harness.NewFolder();
            Directory.CreateDirectory(root + "/ACLog");
            File.WriteAllText(root + "/ACLog/WatchList.txt", "W1AW,HQ");
            // The settings path points at a sibling of ACLog; the watch list must be found under
            // that same parent.
            MainWorker.userPathSettings = root + "/NAQP";
            WatchList.OpenWatchListFile();
            // The lookup matches the call exactly as written, so the lower-case call gets an empty
            // string.
            Assert.Equal(new[] { "HQ", "" }, new[] { "W1AW", "w1aw" }.Select(WatchList.SearchWatchList));
        }
    }
}
