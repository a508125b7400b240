/*
 * Makes sure the ProductType table holds three labelled rows, with IDs 0 to 2, for language 1033.
 * For each ID it builds the matching insert, runs a select for that ID and language, and runs the
 * insert only when the select returns nothing. Existing rows and their labels are therefore never
 * changed. The connection is kept in a field and is opened and closed within FixIssue.
 */
using System.Collections.Generic;
using System.Data;

namespace Structure.FixTools
{
    public class ProductTypeFixer : IIssueFixer
    {
        private DBA _dba;

        private const string Label0 = "-";
        private const string Label1 = "Indoor";
        private const string Label2 = "Outdoor";
        private const string DataTable = "ProductType";
        private const int LanguageId = 1033;

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            _dba = new DBA(pathToDatabaseToUpdate, false);
            _dba.OpenDBConnection();
            var query = string.Empty;

            for (var i = 0; i < 3; i++)
            {
                var selectStatement = $"Select * from  {DataTable} where ID = {i} and LanguageID = {LanguageId}";

                // Exactly one branch matches on each pass, so the insert carries Label0, Label1 or
                // Label2 for i = 0, 1 or 2.
                if (i == 0)
                    query = $"Insert into {DataTable} (ID, LanguageID, Label) values ({i}, {LanguageId}, '{Label0}') ";
                if (i == 1)
                    query = $"Insert into {DataTable} (ID, LanguageID, Label) values ({i}, {LanguageId}, '{Label1}') ";
                if (i == 2)
                    query = $"Insert into {DataTable} (ID, LanguageID, Label) values ({i}, {LanguageId}, '{Label2}') ";

                using (var data = _dba.ExecuteDBQuery(selectStatement))
                {
                    var list = new List<string>();

                    // The collected values are not inspected; only whether the list stays empty
                    // matters.
                    foreach (DataRow row in data.Rows)
                    {
                        foreach (DataColumn column in data.Columns)
                            list.Add(row[column].ToString());
                    }

                    // An empty list means the select returned no rows for this ID and language,
                    // which is the only case that inserts.
                    if (list.Count == 0)
                        _dba.ExecuteDBNonQuery(query);
                }
            }
            _dba.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            // True while the previous database version is below 29; for example, 28 runs the fix
            // and 29 does not.
            return 29 > Helper.PreviousDatabaseVersion;
        }
    }
}
