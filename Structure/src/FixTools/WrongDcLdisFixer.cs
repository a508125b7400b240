/*
 * Removes LanguageDependentInfo rows of type 10 wherever the same ID also has rows of another
 * type. For each distinct ID it counts the distinct LanguageDependentInfoTypeIDs. When there is
 * more than one, every type-10 row of that ID is deleted, while an ID whose only type is 10 keeps
 * its rows. The connection is closed in finally, but exceptions are not caught and reach the
 * caller.
 */
using System;
using System.Data;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class WrongDcLdisFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                dba.OpenDBConnection();
                var queryLdiTypeIds = "SELECT DISTINCT LanguageDependentInfoTypeID FROM LanguageDependentInfo WHERE ID = [Id:]";
                var queryDeleteWrongEntries = "DELETE FROM LanguageDependentInfo WHERE ID = [Id:] AND LanguageDependentInfoTypeID = 10";

                using (var dt = dba.ExecuteDBQuery("SELECT DISTINCT ID FROM LanguageDependentInfo"))
                {
                    foreach (var row in dt.Rows)
                    {
                        var id = Convert.ToInt32(((DataRow)row)[0]);
                        // The same parameter collection serves both the select and the delete,
                        // since each binds only the ID.
                        var qParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>()
                        {
                            new OleDatabaseCommandParameter("[Id:]", System.Data.OleDb.OleDbType.Integer, id)
                        };
                        using (var dtLdis = dba.ExecuteDBQuery(queryLdiTypeIds, qParams))
                        {
                            // Example: ID 42 with types 10 and 4 yields two rows, so its type-10
                            // rows are deleted; an ID with only type 4, or only type 10, yields
                            // one row and is left as is.
                            if (dtLdis.Rows.Count > 1)
                            {
                                dba.ExecuteDBNonQuery(queryDeleteWrongEntries, qParams);
                            }
                        }
                    }
                }
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.8.6.1", Helper.LastOpenendWithDmsVersion);
        }
    }
}
