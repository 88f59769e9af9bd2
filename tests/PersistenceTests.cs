/*
 * Checks what survives a restart on the same folder, and how the log follows changes made to its
 * file. The first test changes column order and width, window bounds, a colour and a font,
 * disposes the harness and starts again. The others log contacts, sort by date in post-contest
 * mode, and write records straight into the log file through MainWorker as a second copy would,
 * then pump long enough for the form to react. Calls lists column 4 of the main list in display
 * order.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalleDor;

namespace ZalleDor.Tests
{
    public class PersistenceTests
    {
        static string Calls(Harness h) => string.Join(" ", h.Rows().Select(r => r[4]));

        [Fact]
        public void SettingsColumnsAndWindowSurviveARestart()
        {
            Harness.Ui(() =>
            {
                Harness h = new Harness();
                ListView lv = h.Get<ListView>("listView1");
                lv.Columns[4].DisplayIndex = 0;
                lv.Columns[31].Width = 222;
                // Calls the reorder handler as the list would after a drag, so the new order is
                // recorded.
                h.Call("listView1_ColumnReordered", null, null);
                Rectangle place = h.Form.Bounds = new Rectangle(120, 90, 1500, 800);
                Variables.LabelBackColor = Color.Gold;
                Font font = Variables.TextBoxFont = new Font(FontFamily.GenericSerif, 16F, FontStyle.Bold);
                // Disposing closes the form. The new harness resets every Saved field before
                // loading, so restored values can only come from what was written to the folder.
                h.Dispose();
                using (h = new Harness(h.Folder))
                {
                    lv = h.Get<ListView>("listView1");
                    Assert.Equal(new[] { 0, 222 }, new[] { lv.Columns[4].DisplayIndex, lv.Columns[31].Width });
                    Assert.Equal(place, h.Form.Bounds);
                    Assert.Equal(Color.Gold, h.Get<Label>("lblScore").BackColor);
                    Assert.Equal(font, h.Get<TextBox>("txtEntryNameR").Font);
                }
            });
        }

        [Fact]
        public void SortLogOnDateBacksUpAndSorts()
        {
            Harness.Ui(() =>
            {
                using (Harness h = new Harness(null, () => Variables.PostContestMode = true))
                {
                    foreach (string[] c in new[] { "K1ABC 10 1830", "W1AW 10 1805", "N5XX 09 2359" }.Select(c => c.Split(' ')))
                    {
                        h.Set("Date", "2024/02/" + c[1]);
                        h.Set("TimeOn", c[2]);
                        h.Log(c[0]);
                    }
                    // Queued first, so it confirms the sort's dialog from inside its modal loop.
                    Harness.Answer(DialogResult.OK);
                    h.Call("sortLogOnDateToolStripMenuItem_Click", null, null);
                    // Newest is on top, so sorting by date and time gives 02/10 18:30, 02/10
                    // 18:05, 02/09 23:59, where logging order had put the last entry first.
                    Assert.Equal("K1ABC W1AW N5XX", Calls(h));
                    // The sort leaves exactly one backup file.
                    Assert.Single(Directory.GetFiles(h.Folder + "/Backup"));
                }
            });
        }

        [Fact]
        public void AnotherCopysContactsAndSortArePickedUp()
        {
            Harness.Ui(() =>
            {
                using (Harness h = new Harness())
                {
                    h.Log("W1AW");
                    // Another copy logs a contact in the file...
                    MainWorker.AddRecord(new VariablesQSORecord { fldCall = "K1ABC" }, 0);
                    Harness.Pump(1500);
                    Assert.Equal("K1ABC W1AW", Calls(h));
                    // ...then sorts it another way and stamps it.
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                    MainWorker.AddRecord(QSOList.QSOlist[1], 1);
                    MainWorker.AddRecord(QSOList.QSOlist[0], 0);
                    MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                    Harness.Pump(1500);
                    Assert.Equal("W1AW K1ABC", Calls(h));
                }
            });
        }

        [Fact]
        public void ContactLoggedWhileAnotherCopysIsUnreadGetsTheFilesKey() => Harness.Ui(() =>
        {
            using (Harness h = new Harness())
            {
                // Another copy's contact, not read yet.
                MainWorker.AddRecord(new VariablesQSORecord { fldCall = "K1ABC" }, 0);
                h.Log("W1AW");
                // The unread file record took key 1, so the contact logged locally gets key 2
                // rather than repeating it.
                Assert.Equal(new[] { "2W1AW", "1K1ABC" }, h.Rows().Select(r => r[0] + r[4]));
            }
        });
    }
}
