/*
 * Runs statements on one database, either through the OLE DB wrapper or, when DBType is PostgreSQL
 * at construction, through Npgsql; only one of the two connection fields is set, and every method
 * branches on which. Statements arrive in the Jet dialect with "[Name:]" placeholders; on
 * PostgreSQL, ToPostgreSql rewrites them and PostgreSqlCommand binds the parameters by position as
 * p0, p1 and so on. The transaction field is shared state: BeginTransaction starts at most one,
 * EndTransaction and RollBackTransaction finish and clear it, and CloseDBConnection clears it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using Dial.Data.OleDatabases;
using Npgsql;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// The low-level connection that DBA and the repositories share: one database file, its
    /// transaction, and the statements run on it with their "[Name:]" parameters. On PostgreSQL
    /// the path is a connection string (Helper.GenerateConnectionString), reached through Npgsql.
    /// </summary>
    internal class DBI
    {
        /// <summary>
        /// Null when the instance was built for PostgreSQL.
        /// </summary>
        private readonly OleDatabaseConnection _connection;
        /// <summary>
        /// Its being non-null is the test every method uses to take the PostgreSQL path.
        /// </summary>
        private readonly NpgsqlConnection _postgreSql;
        /// <summary>
        /// Holds at most one transaction, because BeginTransaction only starts one when this is
        /// null.
        /// </summary>
        private System.Data.Common.DbTransaction _transaction;

        /// <summary>
        /// The database system of every connection; set through DBA.DBMSType.
        /// </summary>
        public static DatabaseTypes DBType { get; set; } = DatabaseTypes.MSAccess2000;

        public DBI(string pathToDatabase)
        {
            // DBType is read only here, so changing it later does not switch an existing instance.
            if (DBType == DatabaseTypes.PostgreSQL)
            {
                _postgreSql = new NpgsqlConnection(pathToDatabase);
                return;
            }

            _connection = new OleDatabaseConnection(pathToDatabase, string.Empty);
        }

        /// <summary>
        /// Falls back to the OLE DB state when there is no Npgsql connection.
        /// </summary>
        public ConnectionState State => _postgreSql?.State ?? _connection.State;

        public OleDbConnection OleDbConnection => _connection?.Reference;

        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            if (_postgreSql != null)
            {
                return PostgreSqlQuery(ToPostgreSql(sqlQuery), parameters);
            }

            using (var command = new OleDatabaseCommand(OleDbConnection, sqlQuery, parameters))
            {
                // A result that is not a DataTable gives an empty table, so callers can read Rows
                // without a null check.
                return command.Execute() as DataTable ?? new DataTable();
            }
        }

        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            if (_postgreSql != null)
            {
                return PostgreSqlNonQuery(ToPostgreSql(sqlQuery), parameters);
            }

            using (var command = new OleDatabaseCommand(OleDbConnection, sqlQuery, parameters))
            {
                var result = command.Execute();
                // A result that is not an int counts as 0 affected rows.
                return result is int count ? count : 0;
            }
        }

        /// <summary>
        /// A statement of the database system's own dialect, without parameters.
        /// </summary>
        public DataTable ExecuteDBQueryRaw(string sqlQuery, bool transaction)
        {
            // Raw statements skip ToPostgreSql, so they must already be in PostgreSQL syntax.
            if (_postgreSql != null)
            {
                return PostgreSqlQuery(sqlQuery, null);
            }

            return ExecuteDBQuery(sqlQuery, null, transaction);
        }

        public int ExecuteDBNonQueryRaw(string sqlQuery, bool transaction)
        {
            if (_postgreSql != null)
            {
                return PostgreSqlNonQuery(sqlQuery, null);
            }

            return ExecuteDBNonQuery(sqlQuery, null, transaction);
        }

        public void OpenDBConnection()
        {
            if (_postgreSql != null)
            {
                // Npgsql throws when Open is called on an already open connection, hence the state
                // check.
                if (_postgreSql.State != ConnectionState.Open)
                {
                    _postgreSql.Open();
                }

                return;
            }

            _connection.Open();
        }

        public void CloseDBConnection()
        {
            // The reference is dropped without a commit or rollback.
            _transaction = null;
            if (_postgreSql != null)
            {
                _postgreSql.Close();
                return;
            }

            _connection.Close();
        }

        public void BeginTransaction()
        {
            if (_postgreSql != null)
            {
                _transaction ??= _postgreSql.BeginTransaction();
                return;
            }

            _transaction ??= _connection.Reference.BeginTransaction();
        }

        public void EndTransaction()
        {
            // Does nothing when no transaction was begun.
            _transaction?.Commit();
            _transaction = null;
        }

        public void RollBackTransaction()
        {
            _transaction?.Rollback();
            _transaction = null;
        }

        /// <summary>
        /// The Jet dialect of the given SQL in PostgreSQL's: "[Name:]" placeholders become
        /// positional parameters (distinct names in order of first appearance, bound by position as
        /// Jet binds them), other bracketed names quoted identifiers, "..." string literals.
        /// </summary>
        private static string ToPostgreSql(string sql)
        {
            var placeholders = new List<string>();
            // The alternatives match a single-quoted literal (with '' escapes), a double-quoted
            // literal (group 1) or a bracketed name (group 2); because whole single-quoted
            // literals are matched, brackets and quotes inside them stay untouched.
            return Regex.Replace(sql, @"'(?:[^']|'')*'|""((?:[^""]|"""")*)""|\[([^\]]*)\]", match =>
            {
                if (match.Groups[1].Success)
                {
                    // Example: "it's" becomes 'it''s', and "a""b" becomes 'a"b'.
                    return "'" + match.Groups[1].Value.Replace("\"\"", "\"").Replace("'", "''") + "'";
                }

                if (!match.Groups[2].Success)
                {
                    // A single-quoted literal is kept as it is.
                    return match.Value;
                }

                var name = match.Groups[2].Value;
                if (!name.EndsWith(":", StringComparison.Ordinal))
                {
                    // Example: [Order Date] becomes "Order Date".
                    return "\"" + name + "\"";
                }

                // Example: "[ID:] ... [Name:] ... [id:]" becomes @p0, @p1, @p0, since names
                // compare ignoring case.
                var index = placeholders.FindIndex(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    placeholders.Add(name);
                    index = placeholders.Count - 1;
                }

                return "@p" + index;
            });
        }

        private NpgsqlCommand PostgreSqlCommand(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters)
        {
            var command = new NpgsqlCommand(sql, _postgreSql);
            // Binding is by position in the collection, so its order must follow the first
            // appearance of each distinct placeholder, with one entry per distinct name.
            for (var i = 0; i < (parameters?.Count ?? 0); i++)
            {
                // Null values are sent as DBNull.Value, the ADO.NET marker for SQL NULL.
                command.Parameters.AddWithValue("p" + i, parameters[i].Value ?? DBNull.Value);
            }

            return command;
        }

        private int PostgreSqlNonQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters)
        {
            using (var command = PostgreSqlCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        private DataTable PostgreSqlQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters)
        {
            using (var command = PostgreSqlCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                // Load reads every row before the reader and command are disposed.
                table.Load(reader);
                return table;
            }
        }
    }
}
