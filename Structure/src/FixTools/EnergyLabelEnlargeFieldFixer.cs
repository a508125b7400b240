/*
 * Widens the EnergyLabel column of LampData to TEXT(255) with a single ALTER statement inside a
 * transaction. FixIssue returns without doing anything when the path is empty or names no existing
 * file. Otherwise it opens the connection, begins the transaction and runs the statement. A
 * failure rolls back and is added to the caller's error list. The finally block ends the
 * transaction and closes an open connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
    /// <summary>
    /// Widens LampData.EnergyLabel to TEXT(255).
    /// </summary>
    public class EnergyLabelEnlargeFieldFixer : IIssueFixer
    {
        /// <summary>
        /// Shared with the caller; this fixer reports failures only by adding to it.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        private string _pathToDatabase;

        public EnergyLabelEnlargeFieldFixer(List<ErrorItem> errors)
        {
            this._errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            this._pathToDatabase = pathToDatabaseToUpdate;

            var productDatabaseAccess = new DBA(this._pathToDatabase, false);
            try
            {
                productDatabaseAccess.OpenDBConnection();
                // ALTER COLUMN keeps the data while changing the size; a failure is recorded in
                // _errors and is not rethrown.
                var sql = "ALTER TABLE LampData ALTER COLUMN EnergyLabel TEXT(255);";
                productDatabaseAccess.BeginTransaction();
                productDatabaseAccess.ExecuteDBNonQuery(sql, null, true);
            }
            catch (Exception ex)
            {
                productDatabaseAccess.RollBackTransaction();
                this._errors.Add(new ErrorItem(ex, "Exception occured in EnergyLabelEnlargeFieldFixer"));
            }
            finally
            {
                productDatabaseAccess.EndTransaction();
                // Closing is tied to the connection state, so a connection that failed to open is
                // left alone.
                if (productDatabaseAccess.State == ConnectionState.Open)
                {
                    productDatabaseAccess.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.0")
                   && !Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0");
        }
    }
}
