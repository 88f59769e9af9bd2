/*
 * Keeps, per band, the multipliers that are not one of the 64 sections, and draws the sections as
 * an 8 by 8 grid of labels colored by whether any contact has worked them. The band lists are
 * static, shared by the whole program and emptied only by ClearMultiplierLists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalleDor;

namespace NAQP
{
    // The multipliers other than sections, per band.
    public static class OtherMultiplierLists
    {
        // The sections: US states with DC, then the Canadian provinces and territories.
        public static readonly string[] Sections = ("AK AL AR AZ CA CO CT DC DE FL GA HI IA ID IL IN KS KY LA MA MD ME MI MN MO MS MT NC ND NE NH NJ NM NV NY OH OK OR PA RI SC SD TN TX UT VA VT WA WI WV WY"
            + " AB BC MB NB NL NS NT NU ON PE QC SK YT").Split(' ');

        /// <summary>
        /// Maps a band name to the non-section multipliers seen on it, in the order they were first
        /// added.
        /// </summary>
        private static readonly Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();

        public static int Count
        {
            // Sums across bands, so a multiplier worked on two bands counts twice.
            get { return lists.Values.Sum(l => l.Count); }
        }

        public static void ClearMultiplierLists()
        {
            lists.Clear();
        }

        public static void AddToList(string band, string spc)
        {
            // A section counts among the sections, not here.
            if (Sections.Contains(spc.ToUpper())) { return; }
            if (!lists.ContainsKey(band)) { lists[band] = new List<string>(); }
            // Duplicates are found ignoring case, and the first spelling added is the one kept.
            if (!lists[band].Contains(spc, StringComparer.OrdinalIgnoreCase)) { lists[band].Add(spc); }
        }

        public static void AddSingleToList(string band, string spc, Form form, ListBox list)
        {
            AddToList(band, spc);
            RefreshListboxForCurrentBand(form, list, band);
        }

        public static void RefreshListboxForCurrentBand(Form form, ListBox list, string band)
        {
            // A call from another thread is run again on the UI thread through Invoke before the
            // list box is touched.
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(() => RefreshListboxForCurrentBand(form, list, band)));
                return;
            }
            list.Items.Clear();
            // A band with nothing recorded leaves the box empty.
            if (lists.ContainsKey(band)) { list.Items.AddRange(lists[band].OrderBy(s => s).ToArray()); }
        }
    }
}

namespace ZalleDor
{
    // The sections as a grid of boxes, the ones worked on any band colored.
    public class frmStateProvMap : Form
    {
        public static readonly Color Worked = Color.Gold;

        public frmStateProvMap()
        {
            Text = "Sections Worked";
            ClientSize = new Size(480, 320);
            HashSet<string> worked;
            lock (QSOList.QSOlist)
            {
                // A null section number counts as an empty string, which matches no box.
                worked = new HashSet<string>(QSOList.QSOlist.Select(q => (q.fldSPCNum ?? "").ToUpper()));
            }
            foreach (var box in Boxes(this, ClientRectangle))
            {
                box.Value.BackColor = worked.Contains(box.Key) ? Worked : Color.White;
            }
        }

        // One box a section, in rows of eight filling the area.
        public static Dictionary<string, Label> Boxes(Control parent, Rectangle area)
        {
            Dictionary<string, Label> boxes = new Dictionary<string, Label>();
            // The 64 sections fill eight rows of eight exactly. In the 480 by 320 map each cell is
            // 60 by 40 and each box 58 by 38 after a 2-pixel gap, so section index 9 lands in
            // column 1, row 1, at (60, 40).
            int w = area.Width / 8, h = area.Height / 8, i = 0;
            foreach (string s in NAQP.OtherMultiplierLists.Sections)
            {
                Label l = new Label { Name = "lblSection" + s, Text = s, TextAlign = ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.FixedSingle, Font = new Font("Microsoft Sans Serif", 11F) };
                l.SetBounds(area.X + i % 8 * w, area.Y + i / 8 * h, w - 2, h - 2);
                parent.Controls.Add(l);
                boxes[s] = l;
                i++;
            }
            return boxes;
        }
    }
}
