/*
 * Adds a TEXT column named ImportType to the Article table. The fix runs only when a probe query's
 * result does not already contain that column.
 */
namespace Structure.FixTools
{
    internal class AddArticleImportTypeColumnFixer : IIssueFixer
    {
        /// <summary>
        /// Created from the constructor's path; FixIssue and UpdateRequired both open and close
        /// this same instance.
        /// </summary>
        private DBA _dba;

        public AddArticleImportTypeColumnFixer(string pathToDatabaseToUpdate)
        {
            _dba = new DBA(pathToDatabaseToUpdate);
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            _dba.OpenDBConnection();
            _dba.ExecuteDBNonQuery("ALTER TABLE Article ADD COLUMN `ImportType` TEXT");
            _dba.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            _dba.OpenDBConnection();
            // True means the column is missing, so the fix must run.
            var result = !DoesColumnExistWithinTable("ImportType");
            _dba.CloseDBConnection();

            return result;
        }

        /// <summary>
        /// Checks the result's column names, not its rows.
        /// </summary>
        private bool DoesColumnExistWithinTable(string columnName)
        {
            using (var dataTable = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM Article"))
            {
                return dataTable.Columns.Contains(columnName);
            }
        }
    }
}
