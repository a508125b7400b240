/*
 * Sets DisplayName of the LS_AttributeText row for attribute 1299 and language 2057 to "Dimmable
 * 1..10V" inside a transaction. A missing or empty path returns without work. An exception rolls
 * the transaction back and is recorded in the caller's error list. Finally ends the transaction
 * and closes the connection if it is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
    internal class Dimmable1_10LSFixer : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        private string _pathToDatabase;

        public Dimmable1_10LSFixer(List<ErrorItem> errors)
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

            DBA productDatabaseAccess = null;
            try
            {
                productDatabaseAccess = new DBA(this._pathToDatabase, false);
                productDatabaseAccess.OpenDBConnection();

                var sql = "UPDATE LS_AttributeText SET DisplayName = 'Dimmable 1..10V' WHERE (AttributeID)=1299 AND (LanguageID)=2057;";
                productDatabaseAccess.BeginTransaction();
                productDatabaseAccess.ExecuteDBNonQuery(sql, null, true);
            }
            catch (Exception ex)
            {
                productDatabaseAccess?.RollBackTransaction();
                this._errors.Add(new ErrorItem(ex, "Exception occured in Dimmable1_10LSFixer."));
            }
            finally
            {
                // EndTransaction runs after a rollback as well; the null check covers a DBA
                // constructor that threw.
                if (productDatabaseAccess != null)
                {
                    productDatabaseAccess.EndTransaction();
                    if (productDatabaseAccess.State == ConnectionState.Open)
                    {
                        productDatabaseAccess.CloseDBConnection();
                    }
                }
            }
        }

        public bool UpdateRequired()
        {
            if (!Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.2.2"))
            {
                return false;
            }

            return true;
        }
    }
}
