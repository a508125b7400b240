/*
 * Base class for the repositories: it wraps a DBI instance with query helpers that check the
 * connection state, and it passes connection and transaction calls straight through. When a query
 * fails, the helpers write the exception message to the console and rethrow. Derived classes call
 * Locator to resolve other repositories, so it has to be set before they are used.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    internal abstract class DataRepository
    {
        protected DBI _dbi;

        public RepositoryLocator Locator { get; set; }

        /// <summary>
        /// Static and read from DBI rather than from the instance, so every repository reports the
        /// same database type.
        /// </summary>
        public static DatabaseTypes DBMSType => (DatabaseTypes)DBI.DBType;

        public OleDbConnection OleDbConnection => _dbi.OleDbConnection;

        protected DataRepository(DBI dbi)
        {
            _dbi = dbi;
        }

        /// <summary>
        /// Requires the connection to be exactly Open. The bare throw keeps the original stack
        /// trace after the message is logged.
        /// </summary>
        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            if (_dbi.State != ConnectionState.Open)
            {
                throw new DatabaseIsClosedExeption();
            }

            try
            {
                return _dbi.ExecuteDBQuery(sqlQuery, parameters, transaction);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Rejects only a Closed connection, so unlike ExecuteDBQuery it lets other non-open states
        /// through to DBI.
        /// </summary>
        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            if (_dbi.State == ConnectionState.Closed)
            {
                throw new DatabaseIsClosedExeption();
            }

            try
            {
                return _dbi.ExecuteDBNonQuery(sqlQuery, parameters, transaction);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public void OpenDBConnection()
        {
            _dbi.OpenDBConnection();
        }

        public void BeginTransaction()
        {
            _dbi.BeginTransaction();
        }

        public void EndTransaction()
        {
            _dbi.EndTransaction();
        }

        public void RollBackTransaction()
        {
            _dbi.RollBackTransaction();
        }

        public void CloseDBConnection()
        {
            _dbi.CloseDBConnection();
        }

        protected void OnOperationDebug(DBAEventArgs e)
        {
        }
    }
}
