using System.Windows.Forms;

namespace NAQP
{
    /// <summary>
    /// The multipliers other than sections, per band.
    /// </summary>
    public static class OtherMultiplierLists
    {
        public static void ClearMultiplierLists()
        {
        }

        public static void AddToList(string band, string spc)
        {
        }

        public static void AddSingleToList(string band, string spc, Form form, ListBox list)
        {
        }

        public static void RefreshListboxForCurrentBand(Form form, ListBox list, string band)
        {
        }
    }
}

namespace ZalleDor
{
    /// <summary>
    /// The sections as a grid of boxes, the worked ones colored.
    /// </summary>
    public class frmStateProvMap : Form
    {
    }
}
