/*
 * Sets DialDefined to '1' on the Information rows whose InformationTypeID is 51, in a single
 * transaction on the given database. FixIssue opens the connection, begins the transaction and
 * runs the update. A failure is rolled back and added to the caller's error list rather than
 * rethrown. UpdateRequired limits the fix to a range of versions the database was last opened
 * with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
    /// <summary>
    /// Marks every Information row with InformationTypeID 51 as DialDefined.
    /// </summary>
    public class DialDefinedinfoFixer : IIssueFixer
    {
        /// <summary>
        /// Shared with the caller; a failed update adds one ErrorItem here and FixIssue still
        /// returns normally.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        private string _pathToDatabase;

        public DialDefinedinfoFixer(List<ErrorItem> errors)
        {
            this._errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // A missing file is skipped with no error recorded.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            this._pathToDatabase = pathToDatabaseToUpdate;

            var productDatabaseAccess = new DBA(this._pathToDatabase, false);
            try
            {
                productDatabaseAccess.OpenDBConnection();
                var sql = "UPDATE Information SET DialDefined = '1' WHERE (InformationTypeID)=51;";
                productDatabaseAccess.BeginTransaction();
                productDatabaseAccess.ExecuteDBNonQuery(sql, null, true);
            }
            catch (Exception ex)
            {
                // The rollback runs before the error is recorded; EndTransaction in finally then
                // runs after a rollback as well.
                productDatabaseAccess.RollBackTransaction();
                this._errors.Add(new ErrorItem(ex, "Exception occured in DialDefinedinfoFixer."));
            }
            finally
            {
                productDatabaseAccess.EndTransaction();
                // Closing is tied to the connection state, so a connection that never opened is
                // not closed.
                if (productDatabaseAccess.State == ConnectionState.Open)
                {
                    productDatabaseAccess.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0")
                   && !Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.7.2.1");
        }
    }
}
