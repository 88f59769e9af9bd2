using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The title shown at start; it closes itself.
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
            Timer close = new Timer { Interval = 1200 };
            close.Tick += (s, e) => { close.Stop(); Close(); };
            Shown += (s, e) => close.Start();
        }
    }

    public class frmSplash : Form
    {
    }

    public class frmVoiceNavigation : Form
    {
    }

    public class frmStatistics : Form
    {
    }

    public class frmFrequencyPrivileges : Form
    {
    }

    public class frmGraph : Form
    {
    }

    public static class MiscellaneousFunctions
    {
        public static void DisplayHelpAbout()
        {
        }
    }
}
