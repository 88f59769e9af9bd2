/*
 * Checks the score summary, the worked-country list and the section colouring on the main form and
 * on the map. It also checks that these follow a band change and survive a restart from the same
 * folder. Log sets the continent box and logs each contact given as "call section continent".
 * Shown joins a fixed set of labels, the worked-country items and the sections painted in the
 * map's Worked colour into one string, so a whole screen state is compared at once. The second
 * test checks the summary under another contest setting, before and after a reload.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class MultipliersTests
    {
        // "call SPC continent"
        private static void Log(Harness h, params string[] contacts)
        {
            foreach (string[] c in contacts.Select(c => c.Split(' ')))
            {
                h.Set("Continent", c[2]);
                h.Log(c[0], "", c[1]);
            }
        }

        // Labels, NA DX list, sections marked.
        private static string Shown(Harness h)
        {
            // Field order is DX list label, the three count labels, points, next serial, then each
            // worked-country item, and last the worked section names.
            return string.Join("|", "lblDXList label10 label11 label12 lblScorePoints lblSerialNext".Split(' ').Select(l => h.Get<Label>(l).Text)
                .Concat(h.Get<ListBox>("lstCountryWorked").Items.Cast<string>())) + "|" + Worked(h.Form);
        }

        private static string Worked(Form f)
        {
            // Only direct child controls count, in control order; the same check serves Form1 and
            // the map form.
            return string.Join(" ", f.Controls.Cast<Control>().Where(c => c.BackColor == frmStateProvMap.Worked).Select(c => c.Text));
        }

        [Fact]
        public void ScoreSectionsAndMapFollowLogBandAndRestart()
        {
            Harness.Ui(() =>
            {
                string folder, shown, time;
                using (Harness h = new Harness())
                {
                    folder = h.Folder;
                    Log(h, "W1AW CT NA", "VE3ABC ON NA", "XE1ABC Mexico NA", "W1XYZ CT NA", "G3ABC England EU");
                    // Five contacts give three multipliers, matching CT, ON and Mexico shown after
                    // them; the repeated CT and the EU contact add none. Points 5 × mults 3 = 15,
                    // and the next serial is 6.
                    Assert.Equal("NA DX 20 - 1|5 Contacts|3 Mults|5 Points|Score: 15|6|Mexico|CT ON", Shown(h));
                    h.Call("mnuBand_Click", new ToolStripMenuItem("40"), null);
                    // On 40 m the band DX count and the marks clear, while the contest totals
                    // stay.
                    Assert.Equal("NA DX 40 - 0|5 Contacts|3 Mults|5 Points|Score: 15|6|", Shown(h));
                    Log(h, "XE2AA Mexico NA", "K1ABC MA NA");
                    shown = Shown(h);
                    // On 40 m, Mexico again and MA are new multipliers, giving 5 mults × 7 points
                    // = 35.
                    Assert.Equal("NA DX 40 - 1|7 Contacts|5 Mults|7 Points|Score: 35|8|Mexico|MA", shown);
                    h.Call("mapToolStripMenuItem1_Click", null, null);
                    Form map = Application.OpenForms.OfType<frmStateProvMap>().Single();
                    Assert.Equal("CT MA ON", Worked(map));
                    map.Close();
                    // Logging started op time; Stop holds it.
                    Button op = h.Get<Button>("btnOpTime");
                    time = op.Text;
                    Harness.Pump(2200);
                    Assert.NotEqual(time, op.Text);
                    op.PerformClick();
                    Harness.Pump(1100);
                    time = op.Text;
                    Harness.Pump(1100);
                }
                using (Harness h = new Harness(folder))
                {
                    // A reload from the folder must rebuild the same screen state as before the
                    // close.
                    Assert.Equal(shown, Shown(h));
                    Assert.Equal(time, h.Get<Button>("btnOpTime").Text);
                }
            });
        }

        [Fact]
        public void SstCountsEveryContinentLoggedAndReloaded()
        {
            Harness.Ui(() =>
            {
                // Under this setting the EU contact counts: 1 contact, 1 mult, 1 point, score 1.
                string folder, sst = "DX 20 - 1|1 Contacts|1 Mults|1 Points|Score: 1|2|England|";
                using (Harness h = new Harness())
                {
                    folder = h.Folder;
                    // Set after the form is built, and not set again for the reload below, yet the
                    // reloaded summary must still match.
                    Variables.userOther1 = "K1USN SST";
                    Log(h, "G3ABC England EU");
                    Assert.Equal(sst, Shown(h));
                }
                using (Harness h = new Harness(folder))
                {
                    Assert.Equal(sst, Shown(h));
                }
            });
        }
    }
}
