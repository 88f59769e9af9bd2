/*
 * Stores contacts in a Jet/OLE DB table and keeps the in-memory QSOList.QSOlist in step with it,
 * then renders that list into the main list view. Every database call holds
 * AccessDatabaseManager.DbLock around one shared connection, which GetConnection opens on demand
 * and reopens when the file path changes; callers choose whether it stays open afterwards. The
 * table columns, the insert statement, the record reader and the list rows are all derived by
 * reflection from VariablesQSORecord's public fields, so adding or reordering a field changes all
 * of them together. Loading is incremental: UpdateLogFile reads again from the highest key seen,
 * and OpenLogFile resets that key to reload everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class AccessDatabaseManager
    {
        /// <summary>
        /// One connection for the whole program, shared by every caller and guarded by DbLock.
        /// </summary>
        private static OleDbConnection connection;
        private static string connectedPath;
        internal static readonly object DbLock = new object();

        /// <summary>
        /// Callers hold DbLock around this call and the command that uses it; this method takes no
        /// lock itself.
        /// </summary>
        public static OleDbConnection GetConnection(string path)
        {
            // Asking for a different file closes the current connection first, so this class keeps
            // only one file open at a time.
            if (connection != null && connectedPath != path) { CloseMDBConnection(); }
            if (connection == null)
            {
                connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path);
                connectedPath = path;
            }
            if (connection.State != ConnectionState.Open) { connection.Open(); }
            return connection;
        }

        public static void CloseMDBConnection()
        {
            // C# locks are reentrant, so callers that already hold DbLock, such as Execute and
            // AddRecord, can call this without blocking.
            lock (DbLock)
            {
                if (connection == null) { return; }
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }
    }

    public static class ADIF
    {
        /// <summary>
        /// Replaces every null string field with an empty string before the call is normalized, so
        /// the Trim below cannot meet a null and no text parameter is bound as null.
        /// </summary>
        public static void FinalCheckBeforeAdding(ref VariablesQSORecord qso)
        {
            foreach (FieldInfo f in MainWorker.RecordFields)
            {
                if (f.FieldType == typeof(string) && f.GetValue(qso) == null) { f.SetValue(qso, ""); }
            }
            // Stored calls are upper case with no surrounding spaces, which is the form
            // ListCallsInMainList compares against.
            qso.fldCall = qso.fldCall.Trim().ToUpper();
        }
    }

    public static class MainWorker
    {
        public static string userPathSettings = "";
        public static string userPathShared = "";
        [Saved] public static string userPathFile = "";
        /// <summary>
        /// Highest primary key read so far; UpdateLogFile reads from here onward and OpenLogFile
        /// resets it to 0.
        /// </summary>
        public static int LastLoadedPrimaryKeyNumberIncrement;
        public static int CCounter;

        // The record's fields in column order; every one but the key is a table column.
        internal static readonly FieldInfo[] RecordFields = typeof(VariablesQSORecord).GetFields();
        /// <summary>
        /// Everything but fldPrimaryKey, which the database assigns as a COUNTER; this is the
        /// column order used by CREATE TABLE, INSERT and BuildRow.
        /// </summary>
        private static readonly FieldInfo[] DataFields = RecordFields.Where(f => f.Name != "fldPrimaryKey").ToArray();

        private static int Execute(string path, string sql, bool keepOpen)
        {
            lock (AccessDatabaseManager.DbLock)
            {
                using (OleDbCommand cmd = new OleDbCommand(sql, AccessDatabaseManager.GetConnection(path)))
                {
                    int n = cmd.ExecuteNonQuery();
                    // keepOpen false closes the shared connection right after the statement, still
                    // inside the lock.
                    if (!keepOpen) { AccessDatabaseManager.CloseMDBConnection(); }
                    return n;
                }
            }
        }

        public static void CreateNewAccessDatabase(string path)
        {
            AccessDatabaseManager.CloseMDBConnection();
            if (File.Exists(path)) { File.Delete(path); }
            // Double fields (fldPoints) map to DOUBLE and every other data field to TEXT(255).
            string columns = string.Join(", ", DataFields.Select(f => f.Name + (f.FieldType == typeof(double) ? " DOUBLE" : " TEXT(255)")));
            Execute(path, "CREATE TABLE tblContacts (fldPrimaryKey COUNTER PRIMARY KEY, " + columns + ")", false);
        }

        private static VariablesQSORecord ReadRecord(OleDbDataReader reader)
        {
            VariablesQSORecord qso = new VariablesQSORecord();
            foreach (FieldInfo f in RecordFields)
            {
                object value = reader[f.Name];
                // A null column becomes an empty string for text fields and the type's default, 0,
                // for the key and points; other values are converted to the field's type, for
                // example a DOUBLE read into fldPoints.
                f.SetValue(qso, value is DBNull ? (f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType)) : Convert.ChangeType(value, f.FieldType));
            }
            return qso;
        }

        private static List<VariablesQSORecord> Query(string path, string sql, int aboveKey)
        {
            List<VariablesQSORecord> records = new List<VariablesQSORecord>();
            lock (AccessDatabaseManager.DbLock)
            {
                using (OleDbCommand cmd = new OleDbCommand(sql, AccessDatabaseManager.GetConnection(path)))
                {
                    cmd.Parameters.AddWithValue("@key", aboveKey);
                    using (OleDbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) { records.Add(ReadRecord(reader)); }
                    }
                }
            }
            return records;
        }

        public static void OpenLogFile(string path)
        {
            // A missing file is created empty first, so opening a new path starts a new log.
            if (!File.Exists(path)) { CreateNewAccessDatabase(path); }
            lock (QSOList.QSOlist)
            {
                QSOList.QSOlist.Clear();
                // Resetting the mark to 0 makes the following update read every row.
                LastLoadedPrimaryKeyNumberIncrement = 0;
            }
            UpdateLogFile(path);
        }

        // Reads again from the last key loaded: after this copy's own save that is the key it
        // predicted, which the file may have given another copy's contact.
        public static void UpdateLogFile(string path)
        {
            // Using >= rather than > reads the last key seen a second time. Example: with keys up
            // to 17 loaded, the query returns 17 to 20, the local 17 and anything above it are
            // dropped, rows 17 to 20 are added, and the mark moves to 20.
            var records = Query(path, "SELECT * FROM tblContacts WHERE fldPrimaryKey >= @key ORDER BY fldPrimaryKey", LastLoadedPrimaryKeyNumberIncrement);
            lock (QSOList.QSOlist)
            {
                // Dropping local entries at or above the mark before adding the fresh rows keeps
                // each key in the list once, and replaces an entry this copy holds under a
                // predicted key with what the file actually stores.
                QSOList.QSOlist.RemoveAll(q => q.fldPrimaryKey >= LastLoadedPrimaryKeyNumberIncrement);
                QSOList.QSOlist.AddRange(records);
                // An empty result leaves the mark where it was.
                if (records.Count > 0) { LastLoadedPrimaryKeyNumberIncrement = records[records.Count - 1].fldPrimaryKey; }
            }
        }

        // Stores one record; keepOpen 1 leaves the connection open for the next record.
        public static void AddRecord(VariablesQSORecord qso, int keepOpen)
        {
            lock (AccessDatabaseManager.DbLock)
            {
                string sql = "INSERT INTO tblContacts (" + string.Join(", ", DataFields.Select(f => f.Name)) + ") VALUES ("
                    + string.Join(", ", DataFields.Select(f => "@" + f.Name)) + ")";
                using (OleDbCommand cmd = new OleDbCommand(sql, AccessDatabaseManager.GetConnection(userPathFile)))
                {
                    // OLE DB binds these parameters by position, not by name, so the values are
                    // added in the same DataFields order as the column list.
                    foreach (FieldInfo f in DataFields) { cmd.Parameters.AddWithValue("@" + f.Name, f.GetValue(qso)); }
                    cmd.ExecuteNonQuery();
                }
                // keepOpen 0 closes the connection; any other value leaves it open for the next
                // call.
                if (keepOpen == 0) { AccessDatabaseManager.CloseMDBConnection(); }
            }
        }

        /// <summary>
        /// Returns the highest key stored for that call, date and time, or 0 when no row matches,
        /// since MAX over no rows yields DBNull; the connection is closed afterwards in every case
        /// that returns.
        /// </summary>
        public static int DetermineLastIndexNumberEntered(string path, string call, string date, string time)
        {
            lock (AccessDatabaseManager.DbLock)
            {
                using (OleDbCommand cmd = new OleDbCommand("SELECT MAX(fldPrimaryKey) FROM tblContacts WHERE fldCall = @call AND fldDateStr = @date AND fldTimeOnStr = @time", AccessDatabaseManager.GetConnection(path)))
                {
                    cmd.Parameters.AddWithValue("@call", call);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@time", time);
                    object key = cmd.ExecuteScalar();
                    AccessDatabaseManager.CloseMDBConnection();
                    return key is DBNull || key == null ? 0 : Convert.ToInt32(key);
                }
            }
        }

        public static void RetrieveTempRecordsQuery(string path, string sql)
        {
            // Replaces the temporary list wholesale with the query's result.
            QSOListTemp.QSOlistTemp.Clear();
            QSOListTemp.QSOlistTemp.AddRange(Query(path, sql, 0));
        }

        // Stamps a file beside the log, which other copies sharing the log watch: records were
        // edited in place (true) or the log was rebuilt (false).
        public static void WriteEditDeleteFile(string path, bool edited)
        {
            // The stamp holds UTC ticks, this machine's host name and the edited flag,
            // comma-separated, and is written whole each time.
            File.WriteAllText(path + ".stamp", DateTime.UtcNow.Ticks + "," + System.Net.Dns.GetHostName() + "," + edited);
        }

        // Fills the list newest first: the whole log, or with ListPreviousMatchesOnCallTab only the
        // contacts of the call being entered. A count of -1 lists them all.
        public static void ListCallsInMainList(Form form, ListView lv, int count)
        {
            string call = form.Controls["txtEntryCall"].Text.Trim().ToUpper();
            lv.BeginUpdate();
            lv.Items.Clear();
            lock (QSOList.QSOlist)
            {
                // Walks from the newest contact back and stops once count rows are shown; count 0
                // shows none and any negative count shows every match.
                for (int i = QSOList.QSOlist.Count - 1; i >= 0 && (count < 0 || lv.Items.Count < count); i--)
                {
                    // With the option off every contact is listed; with it on, only contacts whose
                    // stored call exactly equals the trimmed, upper-cased entry.
                    if (!Variables.ListPreviousMatchesOnCallTab || QSOList.QSOlist[i].fldCall == call)
                    {
                        lv.Items.Add(BuildRow(QSOList.QSOlist[i]));
                    }
                }
            }
            lv.EndUpdate();
        }

        public static void InsertCallInMainList(Form form, ListView lv, int index, VariablesQSORecord qso)
        {
            // A negative index puts the row at the top, where the newest contact goes.
            lv.Items.Insert(index < 0 ? 0 : index, BuildRow(qso));
        }

        // One row of the main list, its 65 columns in the header order of Form1_Load.
        private static ListViewItem BuildRow(VariablesQSORecord qso)
        {
            // The key fills the first column; each remaining data field adds one sub-item.
            ListViewItem item = new ListViewItem(qso.fldPrimaryKey.ToString());
            foreach (FieldInfo f in DataFields)
            {
                if (f.Name == "fldTimeOnStr") { continue; }
                string text = Convert.ToString(f.GetValue(qso));
                // The time gets no column of its own: it is skipped above and appended to the
                // date, separated by three spaces.
                if (f.Name == "fldDateStr") { text = qso.fldDateStr + "   " + qso.fldTimeOnStr; }
                item.SubItems.Add(text);
            }
            return item;
        }

        // After a contact is saved, from the worker thread: spot on entry and jump to next spot.
        public static void PostEnterProcessing(Form form, TextBox call, TextBox frequency)
        {
            VariablesQSORecord qso;
            // The newest contact is read under the list lock; the spot is sent from the calling
            // thread, and only the dupe marking and spot jump run on the UI thread through Invoke,
            // which waits for them to finish.
            lock (QSOList.QSOlist) { qso = QSOList.QSOlist.Last(); }
            if (Variables.SpotStationsOnEntry && qso.fldFrequency.Length > 0) { telnetWorker.SpotOnEntry(qso); }
            form.Invoke(new Action(() =>
            {
                DXFiltering.MarkDupes();
                if (DXFiltering.JumpToNextDXSpotOnEntry) { DXFiltering.JumpToNextSpot(call, frequency, qso.fldFrequency); }
            }));
        }

        public static void CheckStatusOfSavingThread(BackgroundWorker worker, Label label)
        {
            if (!worker.IsBusy) { return; }
            string before = label.Text;
            label.Text = "Waiting for the previous contact to be saved...";
            // Messages are pumped every 10 ms so the window stays responsive, which means other UI
            // events can run during the wait; the label's earlier text is restored afterwards.
            while (worker.IsBusy)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            label.Text = before;
        }
    }
}
