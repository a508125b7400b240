/*
 * Creates a unique index named Content on the Content column of TableName when that index does not
 * exist yet. The DBA is built once in the constructor and shared by UpdateRequired, which reads
 * the schema to look for the index, and FixIssue, which runs the CREATE statement. FixIssue
 * therefore works on the database given to the constructor.
 */
namespace Structure.FixTools
{
    public class TableNameContentIndexFixer : IIssueFixer
    {
        private readonly DBA _dba;

        public TableNameContentIndexFixer(string pathToDatabaseToUpdate)
        {
            _dba = new DBA(pathToDatabaseToUpdate, false);
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            try
            {
                _dba.OpenDBConnection();
                // A unique index cannot be built while duplicate Content values exist; that
                // failure, like any other, ends in the empty catch, while finally still closes the
                // connection.
                _dba.ExecuteDBNonQuery("CREATE UNIQUE INDEX Content ON TableName (Content);");
            }
            catch
            {
                return;
            }
            finally
            {
                _dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            try
            {
                // If reading the schema throws, false is returned and the fix is skipped.
                return !CheckIfIndexExists("Content", "TableName");
            }
            catch
            {
                return false;
            }
        }

        private bool CheckIfIndexExists(string indexName, string tableName)
        {
            // For the OLE DB Indexes schema, slot 2 restricts the index name and slot 4 the table
            // name; the null slots match anything.
            var restrictions = new string[5];
            restrictions[2] = indexName;
            restrictions[4] = tableName;
            _dba.OpenDBConnection();
            var allIndexes = _dba.OleDbConnection.GetSchema("Indexes", restrictions);
            _dba.CloseDBConnection();
            return allIndexes.Rows.Count > 0;
        }
    }
}
