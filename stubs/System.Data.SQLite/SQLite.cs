// Stand-in for the System.Data.SQLite ADO.NET provider, written from this project's callers:
// only the members the library calls. Each class hands its work on to Mono.Data.Sqlite, the
// SQLite provider that Mono ships (over the system's libsqlite3).
using System.ComponentModel;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Unlike System.Data.SQLite, where SQLiteConnection derives from DbConnection, this class only
    /// implements IDisposable, so it cannot be passed where a DbConnection is expected.
    /// </summary>
    public class SQLiteConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SQLiteConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();

        public void Dispose() => Inner.Dispose();
    }

    public class SQLiteCommand : Component
    {
        private readonly SqliteCommand inner;

        public SQLiteCommand(string commandText, SQLiteConnection connection)
        {
            inner = new SqliteCommand(commandText, connection.Inner);
            Parameters = new SQLiteParameterCollection(inner);
        }

        public SQLiteParameterCollection Parameters { get; }

        public object ExecuteScalar() => inner.ExecuteScalar();

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        public SQLiteDataReader ExecuteReader() => new SQLiteDataReader(inner.ExecuteReader());

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SQLiteParameterCollection
    {
        private readonly SqliteCommand command;

        internal SQLiteParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// Returns nothing here, whereas System.Data.SQLite's AddWithValue returns the new
        /// SQLiteParameter.
        /// </summary>
        public void AddWithValue(string parameterName, object value) => command.Parameters.AddWithValue(parameterName, value);
    }

    public class SQLiteDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal SQLiteDataReader(SqliteDataReader reader)
        {
            inner = reader;
        }

        public object this[string name] => inner[name];

        public object this[int ordinal] => inner[ordinal];

        public bool Read() => inner.Read();

        public void Close() => inner.Close();

        public void Dispose() => inner.Dispose();
    }
}
