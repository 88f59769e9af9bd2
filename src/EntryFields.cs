using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class CountryList
    {
        public static List<string> countryNameUnique = new List<string>();
        public static List<int> countryCounterUnique = new List<int>();
    }

    /// <summary>
    /// The country data with the countries worked marked.
    /// </summary>
    public class frmCountryList : Form
    {
    }

    public static class Lookups
    {
    }

    public static class Radio
    {
        /// <summary>
        /// The contest mode group of a mode: CW, PH or DIG.
        /// </summary>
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

        public static void OverrideMode(TextBox mode)
        {
        }
    }

    public static class HistoryFile
    {
        public static void CreateHistoryFile()
        {
        }

        public static void OpenHistoryFile()
        {
        }
    }

    public static partial class StringFunctions
    {
        public static void InStringKeyPressLookup(KeyPressEventArgs e, TextBox box, List<string> names, List<int> counters)
        {
        }

        public static bool SeeIfTabRequiredForInStringKeypressLookup(KeyPressEventArgs e, TextBox box)
        {
            return false;
        }
    }
}
