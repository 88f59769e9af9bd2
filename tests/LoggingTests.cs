/*
 * Drives the main form through a Harness on the UI thread and checks both the grid rows and the
 * shared static QSOList.QSOlist. The first test logs contacts, reopens the same folder to show
 * that they persist, and then breaks the log file; the second covers the checks made before a
 * contact is logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalleDor;

namespace ZalleDor.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void LoggedContactsAreListedStoredAndReloaded()
        {
            Harness.Ui(() =>
            {
                // Declared outside the using block so that a second Harness can reopen the same
                // files after the first has been disposed.
                string folder;
                using (Harness h = new Harness())
                {
                    folder = h.Folder;
                    h.Log("w1aw", "Alex", "CT");
                    h.Log("K1ABC", "Bob", "MA");
                    var rows = h.Rows();
                    Assert.Equal(2, rows.Count);
                    // Newest on top: key, band, call, date/time, name, SPC.
                    Assert.Equal(new[] { "2", "20", "K1ABC", "Bob", "MA" }, new[] { rows[0][0], rows[0][3], rows[0][4], rows[0][31], rows[0][59] });
                    Assert.Equal("W1AW", rows[1][4]);
                    // The date part of column 17 must match today's UTC date.
                    Assert.StartsWith(DateTime.UtcNow.ToString("yyyy/MM/dd"), rows[1][17]);
                    // The time part must equal the UTC clock label's text, so the stored time and
                    // the label share one format.
                    Assert.Equal(h.Get<Label>("lblTimeUTC").Text, rows[1][17].Split(' ').Last());
                    Harness.Pump(1200);
                }
                using (Harness h = new Harness(folder))
                {
                    // Both contacts reload newest first, and "w1aw", typed in lower case, comes
                    // back as W1AW.
                    Assert.Equal(new[] { "K1ABC", "W1AW" }, h.Rows().Select(r => r[4]));
                    h.Log("N5XX", "Ed", "TX");
                    // Numbering carries on after the reload, so the key is 3 rather than a restart
                    // at 1.
                    Assert.Equal("3", h.Rows()[0][0]);
                    Assert.Equal(3, QSOList.QSOlist.Count);
                    // A log file that takes no contact: the user is told, and the timer runs on.
                    File.WriteAllText(MainWorker.userPathFile, "not a log");
                    bool told = false;
                    DialogsTests.OnOpen("MessageBoxForm", f => told = true);
                    // The failed write must still leave fileTimer enabled and accessingDatabase
                    // false.
                    h.Log("K5ZD");
                    Assert.True(told && h.Get<Timer>("fileTimer").Enabled && !h.Form.accessingDatabase);
                }
            });
        }

        [Fact]
        public void PreLogCheckRefusesEmptyCallsAndDupes()
        {
            Harness.Ui(() =>
            {
                using (Harness h = new Harness())
                {
                    h.Log("", "Alex", "CT");
                    Assert.Empty(QSOList.QSOlist);
                    Assert.Contains("call sign", h.Get<Label>("lblDialogue").Text);

                    h.Log("W1AW", "Alex", "CT");
                    // The same call with the same details is refused as a dupe.
                    h.Log("W1AW", "Alex", "CT");
                    Assert.Single(QSOList.QSOlist);
                    Assert.Contains("dupe", h.Get<Label>("lblDialogue").Text);

                    // Another mode is a new contact.
                    h.Set("Mode", "SSB");
                    h.Log("W1AW", "Alex", "CT");
                    Assert.Equal(2, QSOList.QSOlist.Count);

                    // With duplicates allowed, the same call and mode is accepted again, so the
                    // count goes from 2 to 3.
                    h.Get<ToolStripMenuItem>("allowDuplicatesToolStripMenuItem").PerformClick();
                    h.Log("W1AW", "Alex", "CT");
                    Assert.Equal(3, QSOList.QSOlist.Count);
                }
            });
        }
    }
}
