using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// The low-level connection that DBA and the repositories share: one database file, its
    /// transaction, and the statements run on it with their "[Name:]" parameters.
    /// </summary>
    internal class DBI
    {
        private readonly OleDatabaseConnection _connection;
        private System.Data.Common.DbTransaction _transaction;

        /// <summary>
        /// The database system of every connection; set through DBA.DBMSType.
        /// </summary>
        public static DatabaseTypes DBType { get; set; } = DatabaseTypes.MSAccess2000;

        public DBI(string pathToDatabase)
        {
            _connection = new OleDatabaseConnection(pathToDatabase, string.Empty);
        }

        public ConnectionState State => _connection.State;

        public OleDbConnection OleDbConnection => _connection.Reference;

        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            using (var command = new OleDatabaseCommand(OleDbConnection, sqlQuery, parameters))
            {
                return command.Execute() as DataTable ?? new DataTable();
            }
        }

        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            using (var command = new OleDatabaseCommand(OleDbConnection, sqlQuery, parameters))
            {
                var result = command.Execute();
                return result is int count ? count : 0;
            }
        }

        /// <summary>
        /// A statement of the database system's own dialect, without parameters.
        /// </summary>
        public DataTable ExecuteDBQueryRaw(string sqlQuery, bool transaction)
        {
            return ExecuteDBQuery(sqlQuery, null, transaction);
        }

        public int ExecuteDBNonQueryRaw(string sqlQuery, bool transaction)
        {
            return ExecuteDBNonQuery(sqlQuery, null, transaction);
        }

        public void OpenDBConnection()
        {
            _connection.Open();
        }

        public void CloseDBConnection()
        {
            _transaction = null;
            _connection.Close();
        }

        public void BeginTransaction()
        {
            _transaction ??= _connection.Reference.BeginTransaction();
        }

        public void EndTransaction()
        {
            _transaction?.Commit();
            _transaction = null;
        }

        public void RollBackTransaction()
        {
            _transaction?.Rollback();
            _transaction = null;
        }
    }
}
