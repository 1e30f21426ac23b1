// Stand-in for SQL Server (which cannot run here): a small ADO.NET provider, reached through the
// config file's providerName, that hands each command on to SQLite (Mono.Data.Sqlite). It accepts the
// T-SQL that this project sends and no more: with(nolock) hints, the cdn. schema, IDENTITY(1,1) keys,
// a batch of statements with no ';' between them; and, as SQL Server, it gives integers as Int32.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() { return new StandInConnection(); }
    }

    public sealed class StandInConnection : DbConnection
    {
        private readonly SqliteConnection _inner = new SqliteConnection();

        // |DataDirectory| stands for the folder AppDomain's DataDirectory names, else the program's own.
        public override string ConnectionString
        {
            get { return _inner.ConnectionString; }
            set
            {
                string folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string
                                ?? AppDomain.CurrentDomain.BaseDirectory;
                _inner.ConnectionString = value.Replace("|DataDirectory|", folder.TrimEnd('/', '\\') + "/");
            }
        }

        public override string Database { get { return _inner.Database; } }
        public override string DataSource { get { return _inner.DataSource; } }
        public override string ServerVersion { get { return _inner.ServerVersion; } }
        public override ConnectionState State { get { return _inner.State; } }
        public override void ChangeDatabase(string databaseName) { _inner.ChangeDatabase(databaseName); }
        public override void Open() { _inner.Open(); }
        public override void Close() { _inner.Close(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand() { return new StandInCommand(this, _inner.CreateCommand()); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private static readonly Regex Literal = new Regex("('(?:[^']|'')*')");
        private readonly SqliteCommand _inner;
        private DbConnection _connection;

        internal StandInCommand(DbConnection connection, SqliteCommand inner)
        {
            _connection = connection;
            _inner = inner;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return _connection; } set { _connection = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return _inner.Transaction; } set { _inner.Transaction = (SqliteTransaction)value; } }

        public override void Cancel() { _inner.Cancel(); }
        /// <summary>
        /// Prepare does nothing in this stub, while SqlClient prepares the command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }

        public override int ExecuteNonQuery()
        {
            _inner.CommandText = ToSqlite(CommandText);
            return _inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            _inner.CommandText = ToSqlite(CommandText);
            return ToInt32(_inner.ExecuteScalar());
        }

        /// <summary>
        /// The behavior argument is ignored and every row is read into memory first, so
        /// CommandBehavior.CloseConnection and the like have no effect, unlike SqlClient, which
        /// honours them.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _inner.CommandText = ToSqlite(CommandText);
            var table = new DataTable();
            using (SqliteDataReader reader = _inner.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    Type type = reader.GetFieldType(i);
                    table.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
                }
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(Array.ConvertAll(values, ToInt32));
                }
            }
            return table.CreateDataReader();
        }

        private static object ToInt32(object value)
        {
            // SqlClient gives SQL Server's bigint as Int64, but here every integer becomes Int32,
            // and one outside that range throws OverflowException.
            return value is long number ? (object)checked((int)number) : value;
        }

        // Rewrites the T-SQL that SQLite does not take, outside the string literals.
        private static string ToSqlite(string sql)
        {
            string[] parts = Literal.Split(sql);
            for (int i = 0; i < parts.Length; i += 2)
            {
                string part = Regex.Replace(parts[i], @"\s*with\s*\(\s*nolock\s*\)", " ", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bcdn\.(\w+)", "\"cdn.$1\"", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY\b",
                    "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
                parts[i] = Regex.Replace(part, @"(?<=[^\s;]\s*)\b(?=(INSERT|UPDATE|DELETE)\b)", ";", RegexOptions.IgnoreCase);
            }
            return string.Concat(parts);
        }
    }
}
