// Stand-in for the Microsoft Access database engine (Jet/ACE OLE DB provider), which Mono does
// not have. It keeps only the members the log's database code calls and hands them on to SQLite
// through Debian's Mono.Data.Sqlite: the connection string's Data Source names the file, and the
// Access column type COUNTER becomes SQLite's auto-numbered INTEGER PRIMARY KEY.
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public OleDbConnection(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source=([^;]+)", RegexOptions.IgnoreCase);
            Inner = new SqliteConnection("Data Source=" + m.Groups[1].Value.Trim() + ";Version=3;");
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open() { Inner.Open(); }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command) { this.command = command; }

        public void AddWithValue(string name, object value)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }
    }

    public class OleDbCommand : IDisposable
    {
        private readonly SqliteCommand inner;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            inner = new SqliteCommand(Regex.Replace(sql, @"\bCOUNTER\b", "INTEGER", RegexOptions.IgnoreCase), connection.Inner);
            Parameters = new OleDbParameterCollection(inner);
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }

        public object ExecuteScalar() { return inner.ExecuteScalar(); }

        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(inner.ExecuteReader()); }

        public void Dispose() { inner.Dispose(); }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader inner) { this.inner = inner; }

        public object this[string name] { get { return inner[name]; } }

        public bool Read() { return inner.Read(); }

        public void Close() { inner.Close(); }

        public void Dispose() { inner.Dispose(); }
    }
}
