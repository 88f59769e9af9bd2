/*
 * Builds the program's small windows: a timed title card, a registration prompt that never accepts
 * a password, a voice-announcement chooser, and read-only tables and a bar chart computed from the
 * shared contact list. frmTable takes its headers and rows as constructor arguments, so
 * frmStatistics and frmFrequencyPrivileges only supply them through base(...). frmStatistics and
 * frmGraph read QSOList.QSOlist when they are built or painted, so they show the log as it stands
 * at that moment. The voice dialog writes Variables.VoiceNavigationEnabled as soon as a button is
 * checked, with no separate apply step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Borderless title card that closes itself about 1.2 seconds after it appears.
    /// </summary>
    public class frmFENVIDEXLogo : Form
    {
        public frmFENVIDEXLogo()
        {
            Text = Constants.FullTitle;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(520, 160);
            BackColor = Color.FromArgb(0, 128, 128);
            Controls.Add(new Label { Text = Constants.FullTitle, Dock = DockStyle.Fill, ForeColor = Color.White, Font = new Font("Microsoft Sans Serif", 16F), TextAlign = ContentAlignment.MiddleCenter });
            // The countdown starts on Shown, not here, so the 1200 ms is measured from when the
            // card is visible; Stop comes before Close so the tick cannot fire a second time while
            // the form is closing.
            Timer close = new Timer { Interval = 1200 };
            close.Tick += (s, e) => { close.Stop(); Close(); };
            Shown += (s, e) => close.Start();
        }
    }

    // Registration: takes a callsign and a password. The code holds no key scheme, so no
    // password is accepted and the registration status is never changed here.
    public class frmSplash : Form
    {
        public frmSplash()
        {
            Text = "Register " + Constants.FullTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(440, 230);
            TextBox call = new TextBox { Bounds = new Rectangle(100, 80, 150, 20), CharacterCasing = CharacterCasing.Upper };
            TextBox password = new TextBox { Bounds = new Rectangle(100, 110, 150, 20), UseSystemPasswordChar = true };
            Label message = new Label { Bounds = new Rectangle(12, 145, 416, 36), ForeColor = Color.DarkRed };
            Button register = new Button { Text = "Register", Bounds = new Rectangle(252, 190, 85, 28) };
            Button close = new Button { Text = "Close", Bounds = new Rectangle(343, 190, 85, 28), DialogResult = DialogResult.Cancel };
            // Every click is refused: the handler only reports the failure, clears the password
            // and puts focus back for another try. A blank or all-space callsign is reported as
            // "this callsign".
            register.Click += (s, e) =>
            {
                message.Text = "That password is not valid for " + (call.Text.Trim().Length > 0 ? call.Text.Trim() : "this callsign") + ". This copy stays unregistered.";
                password.Clear();
                password.Focus();
            };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "This copy is not registered. An unregistered copy logs 30 contacts; past that, the program ends when this window closes. To register, enter your callsign and the password you received.", Bounds = new Rectangle(12, 12, 416, 56) },
                new Label { Text = "Callsign", Bounds = new Rectangle(12, 83, 85, 20) }, call,
                new Label { Text = "Password", Bounds = new Rectangle(12, 113, 85, 20) }, password,
                message, register, close
            });
            // Enter triggers Register and Escape triggers Close, whose Cancel result ends a
            // ShowDialog call.
            AcceptButton = register;
            CancelButton = close;
        }
    }

    // Sets VoiceNavigationEnabled: 0 off, 1 the call box only, 2 every box with a wave file.
    public class frmVoiceNavigation : Form
    {
        public frmVoiceNavigation()
        {
            Text = "Voice Navigation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 170);
            string[] choices = { "Off", "Announce the call box only (Call.wav)", "Announce each box that has a wave file named after it (Call.wav, NameR.wav, SpcNum.wav ...)" };
            for (int i = 0; i < choices.Length; i++)
            {
                // The per-iteration copy is required because the lambda would otherwise capture
                // the shared loop variable i, which is 3 once the loop ends, so every button would
                // store 3.
                int choice = i;
                // Starts checked only when the stored setting equals this index; a stored value
                // outside 0 to 2 leaves all three unchecked.
                RadioButton rb = new RadioButton { Text = choices[i], Checked = Variables.VoiceNavigationEnabled == i, Bounds = new Rectangle(12, 12 + 30 * i, 436, 28) };
                // CheckedChanged fires on the button losing its check as well as on the one
                // gaining it, so only the newly checked button writes the setting.
                rb.CheckedChanged += (s, e) => { if (rb.Checked) { Variables.VoiceNavigationEnabled = choice; } };
                Controls.Add(rb);
            }
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(363, 130, 85, 28), DialogResult = DialogResult.OK };
            Controls.Add(new Label { Text = "Wave files are read from " + MainWorker.userPathShared, Bounds = new Rectangle(12, 105, 436, 20) });
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }

    /// <summary>
    /// Resizable list view of string rows; each row array fills the first column, then sub-items in
    /// header order.
    /// </summary>
    public class frmTable : Form
    {
        public frmTable(string title, int width, string[] headers, IEnumerable<string[]> rows)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(width, 300);
            ListView lv = new ListView { View = View.Details, Dock = DockStyle.Fill, GridLines = true, FullRowSelect = true };
            ListviewManager.SetHeaders(lv, headers, true);
            foreach (string[] row in rows) { lv.Items.Add(new ListViewItem(row)); }
            lv.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            Controls.Add(lv);
        }
    }

    public class frmStatistics : frmTable
    {
        /// <summary>
        /// The base constructor runs before any instance exists, so headers and rows come from
        /// static helpers; Rows is lazy and is enumerated by frmTable's loop.
        /// </summary>
        public frmStatistics() : base("Statistics", 460, Headers(), Rows())
        {
        }

        /// <summary>
        /// Distinct modes in the log, sorted; Headers and every row call this separately, each
        /// recomputing it from the current log.
        /// </summary>
        private static List<string> Modes()
        {
            return QSOList.QSOlist.Select(q => q.fldMode).Distinct().OrderBy(m => m).ToList();
        }

        private static string[] Headers()
        {
            return new[] { "Band" }.Concat(Modes()).Concat(new[] { "Total" }).ToArray();
        }

        private static IEnumerable<string[]> Rows()
        {
            // Longer, then higher band names first: 160, 80, 40, 20, 15, 10.
            List<string> bands = QSOList.QSOlist.Select(q => q.fldBand).Distinct().OrderByDescending(b => b.Length).ThenByDescending(b => b, StringComparer.Ordinal).ToList();
            foreach (string band in bands.Concat(new[] { "Total" }))
            {
                // The Total pass matches every contact, so its cells are the per-mode column sums
                // and its last cell is the whole log count.
                List<VariablesQSORecord> qsos = QSOList.QSOlist.Where(q => band == "Total" || q.fldBand == band).ToList();
                // Example: with contacts 20 m CW, 160 m CW and 40 m SSB, the modes are CW and SSB
                // and the rows read 160 1 0 1, 40 0 1 1, 20 1 0 1, Total 2 1 3.
                yield return new[] { band }.Concat(Modes().Select(m => qsos.Count(q => q.fldMode == m).ToString())).Concat(new[] { qsos.Count.ToString() }).ToArray();
            }
        }
    }

    // US amateur license privileges (FCC Part 97) on the contest bands, in kHz.
    public class frmFrequencyPrivileges : frmTable
    {
        /// <summary>
        /// Fixed text only: one row per band, with a column per license class.
        /// </summary>
        public frmFrequencyPrivileges() : base("US Frequency Privileges (kHz)", 1060, new[] { "Band", "Extra", "Advanced", "General", "Technician" }, new[]
        {
            new[] { "160", "1800-2000 all modes", "1800-2000 all modes", "1800-2000 all modes", "none" },
            new[] { "80", "CW/data 3500-3600, phone 3600-4000", "CW/data 3525-3600, phone 3700-4000", "CW/data 3525-3600, phone 3800-4000", "CW 3525-3600" },
            new[] { "40", "CW/data 7000-7125, phone 7125-7300", "CW/data 7025-7125, phone 7125-7300", "CW/data 7025-7125, phone 7175-7300", "CW 7025-7125" },
            new[] { "20", "CW/data 14000-14150, phone 14150-14350", "CW/data 14025-14150, phone 14175-14350", "CW/data 14025-14150, phone 14225-14350", "none" },
            new[] { "15", "CW/data 21000-21200, phone 21200-21450", "CW/data 21025-21200, phone 21225-21450", "CW/data 21025-21200, phone 21275-21450", "CW 21025-21200" },
            new[] { "10", "CW/data 28000-28300, phone 28300-29700", "CW/data 28000-28300, phone 28300-29700", "CW/data 28000-28300, phone 28300-29700", "CW/data 28000-28300, phone 28300-28500" }
        })
        {
        }
    }

    // Bars of contacts per UTC hour, from the first contact's hour to the last's.
    public class frmGraph : Form
    {
        public frmGraph()
        {
            Text = "Contacts Per Hour (UTC)";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(800, 400);
            BackColor = Color.White;
            // DoubleBuffered prevents flicker and ResizeRedraw repaints the whole client area on
            // resize, because bar widths and heights depend on the client size.
            DoubleBuffered = true;
            ResizeRedraw = true;
            Paint += DrawGraph;
        }

        private void DrawGraph(object sender, PaintEventArgs e)
        {
            List<DateTime> hours = new List<DateTime>();
            foreach (VariablesQSORecord q in QSOList.QSOlist)
            {
                DateTime hour;
                // Builds an hour key from the date plus the first two digits of the time padded to
                // four: a time of 905 becomes 0905 and gives hour 09, and a null time becomes
                // 0000. Contacts whose text does not parse are left out of the chart.
                if (DateTime.TryParseExact(q.fldDateStr + (q.fldTimeOnStr ?? "").PadLeft(4, '0').Substring(0, 2), "yyyy/MM/ddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out hour))
                {
                    hours.Add(hour);
                }
            }
            if (hours.Count == 0)
            {
                e.Graphics.DrawString("No contacts logged yet.", Font, Brushes.Black, 20, 20);
                return;
            }
            DateTime first = hours.Min();
            // Both ends are included, so contacts at 14:05 and 16:10 give 3 hourly slots; hours
            // with no contacts keep an empty slot, and because the keys carry the date, a log
            // crossing midnight continues into the next day's hours.
            int span = (int)(hours.Max() - first).TotalHours + 1;
            int[] counts = new int[span];
            foreach (DateTime h in hours) { counts[(int)(h - first).TotalHours]++; }
            // Each slot is at most 60 pixels wide, narrower when the slots would not fit between
            // the 20-pixel margins.
            float width = Math.Min(60f, (ClientSize.Width - 40f) / span);
            float height = ClientSize.Height - 60f;
            e.Graphics.DrawLine(Pens.Black, 20, 20 + height, ClientSize.Width - 20, 20 + height);
            for (int i = 0; i < span; i++)
            {
                float x = 20 + i * width;
                // Bars scale to the busiest hour, which fills the full height: with counts 2, 0, 1
                // the third bar is half as tall as the first and the middle one is empty.
                // counts.Max() is at least 1 here because hours is not empty.
                float bar = height * counts[i] / counts.Max();
                e.Graphics.FillRectangle(Brushes.SteelBlue, x + 2, 20 + height - bar, width - 4, bar);
                // The count sits just above its bar and the two-digit hour just below the axis.
                e.Graphics.DrawString(counts[i].ToString(), Font, Brushes.Black, x + 2, 5 + height - bar);
                e.Graphics.DrawString(first.AddHours(i).ToString("HH"), Font, Brushes.Black, x + 2, 25 + height);
            }
        }
    }

    public static class MiscellaneousFunctions
    {
        public static void DisplayHelpAbout()
        {
            MessageBox.Show("FENVIDEX's NAQP Contest Log\r\nVersion " + Constants.ProgramVersion + "\r\n\r\nA contest log for the North American QSO Party.", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
