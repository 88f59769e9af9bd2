/*
 * Drives the main form through a Harness to check the statistics table, the hourly chart, and the
 * registration prompt with its 30-contact limit. OnOpen polls for modal windows, so a test can act
 * on them while the menu handler that opened them is still blocked in ShowDialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class DialogsTests
    {
        /// <summary>
        /// Each test gets a new Harness, disposed when the body returns, all inside Harness.Ui.
        /// </summary>
        static void Run(Action<Harness> body) => Harness.Ui(() => { using (Harness h = new Harness()) { body(h); } });

        // Runs act on the first open window of that type, inside its modal loop, and closes it.
        internal static void OnOpen(string type, Action<Form> act)
        {
            // A timer is used because a modal dialog blocks the caller while its ticks still run
            // inside the dialog's message loop. It polls every 100 ms until a matching window
            // appears, then disposes itself before acting, so act runs once.
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().Name == type);
                if (f == null) { return; }
                t.Dispose();
                act(f);
                f.Close();
            };
            t.Start();
        }

        [Fact]
        public void StatisticsCountTheLogByBandAndMode() => Run(h =>
        {
            h.Log("W1AW");
            Variables.currentBand = "160";
            h.Log("K1ABC");
            Variables.currentBand = "40";
            h.Set("Mode", "SSB");
            h.Log("N5XX");
            // The 20 row comes from the first contact, logged before any band change; bands are
            // listed 160, 40, 20 and modes CW then SSB.
            string[] rows = { };
            OnOpen("frmStatistics", f => rows = f.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
            h.Call("statisticsToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "160 1 0 1", "40 0 1 1", "20 1 0 1", "Total 2 1 3" }, rows);
        });

        [Fact]
        public void GraphDrawsContactsPerHour() => Run(h =>
        {
            foreach (string time in new[] { "1405", "1459", "1610" })
            {
                h.Log("K" + time);
                QSOList.QSOlist.Last().fldTimeOnStr = time;
            }
            h.Call("graphToolStripMenuItem1_Click", null, EventArgs.Empty);
            Form g = Application.OpenForms.OfType<frmGraph>().Single();
            Bitmap b = new Bitmap(g.Width, g.Height);
            g.DrawToBitmap(b, new Rectangle(Point.Empty, g.Size));
            g.Close();
            // For each pixel column, the number of SteelBlue pixels, which is the height of any
            // bar crossing it.
            var bars = Enumerable.Range(0, b.Width).Select(x => Enumerable.Range(0, b.Height).Count(y => b.GetPixel(x, y).ToArgb() == Color.SteelBlue.ToArgb())).ToList();
            // a is the first bar column, gap the first empty column after it, and c the column
            // where the next bar starts.
            int a = bars.FindIndex(n => n > 0), gap = bars.FindIndex(a, n => n == 0), c = bars.FindIndex(gap, n => n > 0);
            // Hour 14 twice hour 16; empty hour 15 keeps its place; no more bars.
            Assert.InRange(bars[a] - 2 * bars[c], -2, 2);
            // The space before the next bar is wider than the first bar because an empty hour slot
            // lies between them.
            Assert.True(c - gap > gap - a);
            Assert.Equal(0, bars.Skip(c).SkipWhile(n => n > 0).Sum());
        });

        [Fact]
        public void RegistrationRefusesPasswordsAndEndsAfterThree() => Run(h =>
        {
            for (int i = 1; i <= 3; i++)
            {
                string said = null;
                OnOpen("frmSplash", f =>
                {
                    // The password box is the last TextBox added, after the callsign box.
                    f.Controls.OfType<TextBox>().Last().Text = "pw" + i;
                    f.AcceptButton.PerformClick();
                    said = string.Join("|", f.Controls.OfType<Label>().Select(l => l.Text));
                });
                // The third attempt also expects a message box, which this closes unchanged.
                if (i == 3) { OnOpen("MessageBoxForm", f => { }); }
                h.Call("registerToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Contains("not valid", said);
                Assert.Equal("", Variables.userPasswordStatus + Variables.RegistrationCall);
                // The main form is disposed only after the third refusal.
                Assert.Equal(i == 3, h.Form.IsDisposed);
            }
        });

        [Fact]
        public void The31stContactOpensRegistrationThenEnds() => Run(Limit);

        [Fact]
        public void The31stContactOnATCPServerToo() => Harness.Ui(() =>
        {
            // The same limit, with NetworkLogging.TCPNetworkLogging set by the harness's setup
            // action.
            using (Harness h = new Harness(null, () => NetworkLogging.TCPNetworkLogging = true)) { Limit(h); }
        });

        static void Limit(Harness h)
        {
            bool opened = false;
            OnOpen("frmSplash", f => opened = true);
            // Thirty contacts pass with no prompt; the 31st opens registration and the main form
            // ends.
            for (int i = 0; i < 30; i++) { h.Log("K" + i + "AB"); }
            Assert.False(opened || h.Form.IsDisposed);
            h.Log("W1AW");
            Assert.True(opened && h.Form.IsDisposed);
        }
    }
}
