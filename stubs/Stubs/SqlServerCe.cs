// Stand-in for System.Data.SqlServerCe (SQL Server Compact), a Windows-only engine that no
// registry serves. The work is handed on to SQLite through Mono.Data.Sqlite; the command turns
// the SQL Server Compact forms that SQLite lacks into SQLite's.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        private string connectionString;
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Only the Data Source is passed on; Password and Encrypt Database are dropped.
        /// </summary>
        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                Inner.ConnectionString = "Data Source=" + DataFile(value);
            }
        }

        internal static string DataFile(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            return ((string)builder["Data Source"]).Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The path of the data file.
        /// </summary>
        public override string Database { get { return DataFile(connectionString); } }
        public override string DataSource { get { return Database; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Hands back SQLite's own transaction object, where SQL Server Compact returns a
            // SqlCeTransaction.
            return Inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = this;
            return cmd;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;

        public SqlCeCommand() { }

        public SqlCeCommand(string commandText)
        {
            CommandText = commandText;
        }

        /// <summary>
        /// Takes SQL Server Compact's dialect and keeps SQLite's form of it.
        /// </summary>
        public override string CommandText
        {
            // Gives back the text as rewritten by ToSqlite, not the text that was set, unlike SQL
            // Server Compact, which returns the command text as given.
            get { return inner.CommandText; }
            set { inner.CommandText = ToSqlite(value); }
        }

        internal static string ToSqlite(string sql)
        {
            if (sql == null) return null;
            // delete T where ... / delete [T]
            sql = Regex.Replace(sql, @"^\s*delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"getdate\(\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", RegexOptions.IgnoreCase);
            // An identity column becomes SQLite's row id, read back through an int column.
            return Regex.Replace(sql, @"(\w+)\s+int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+PRIMARY\s+KEY)?",
                "$1_rowid INTEGER PRIMARY KEY, $1 int GENERATED ALWAYS AS ($1_rowid)", RegexOptions.IgnoreCase);
        }

        public new SqlCeConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.Inner;
            }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }
        public override void Cancel() { inner.Cancel(); }
        public override void Prepare() { inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }
        public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return inner.ExecuteScalar(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Creates the empty data file.
        /// </summary>
        public void CreateDatabase()
        {
            // No check for an existing data file is made here, unlike SQL Server Compact, whose
            // CreateDatabase throws when the file already exists.
            SqliteConnection.CreateFile(SqlCeConnection.DataFile(connectionString));
        }

        public void Dispose() { }
    }
}
