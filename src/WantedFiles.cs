/*
 * Loads a watch list of callsigns and descriptions from a comma-delimited text file into a shared
 * static list, which the search methods then query. The file path comes from the user settings
 * path, with "NAQP" swapped for "ACLog" and WatchList.txt appended. Lookups need an exact,
 * case-sensitive callsign match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalleDor;

namespace ZalleDor
{
    public static class LoTWUsers
    {
        public static bool CheckIfInList(string call)
        {
            // Returns false for every callsign, so callers never see a match.
            return false;
        }
    }

    public static class WatchList
    {
        public static void OpenWatchListFile()
        {
            string path = MainWorker.userPathSettings;
            // Replace changes every occurrence; for example, a settings folder ending in \NAQP
            // becomes one ending in \ACLog.
            path = path.Replace("NAQP", "ACLog");

            // When the folder does not exist, the method returns without clearing the list, so
            // earlier records stay.
            if (ApplicationPath.DirectoryExists(path))
            {
                path = path + "\\WatchList.txt";

                try
                {
                    // Cleared before the file check, so a missing file leaves an empty list rather
                    // than stale records.
                    WatchListRecords.WatchlistRecords.Clear();
                    if (ApplicationPath.FileExists(path))
                    {
                        IEnumerable<string> data = FileFunctions.ReadAsciiFile(path, true);
                        foreach (string dataline in data)
                        {
                            VariablesWatchListRecords newSspot = new VariablesWatchListRecords();
                            // Field 0 is the callsign and field 1 the description, empty when the
                            // line has none.
                            List<string> xx = StringFunctions.ParseCommaDelimitedData(dataline);
                            newSspot.Call = xx[0];
                            newSspot.Description = xx.Count > 1 ? xx[1] : "";
                            WatchListRecords.WatchlistRecords.Add(newSspot);
                        }
                    }
                }
                catch (Exception e2)
                {
                    // Any failure ends the load partway, and records added before it stay in the
                    // list.
                    MessageBox.Show(e2.Message, "Error Opening Watch List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        public static string SearchWatchList(string Callsign)
        {
            // With duplicate callsigns the first loaded record wins. The empty string comes back
            // both for an unknown call and for a known call with no description.
            VariablesWatchListRecords call = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);
            if (call != null)
            {
                return call.Description;
            }
            return "";
        }

        public static bool SearchWatchListBool(string Callsign)
        {
            try
            {
                // Uses the same match as SearchWatchList, and any exception yields false.
                if (WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign) != null)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    public class WatchListRecords
    {
        public static List<VariablesWatchListRecords> WatchlistRecords = new List<VariablesWatchListRecords>();
    }

    public class VariablesWatchListRecords
    {
        public string Call;
        public string Description;
    }

    public class DXSpotsListACLog
    {
        public static List<VariablesWatchListRecords> DXSpotslist = new List<VariablesWatchListRecords>();
    }
}
