/*
 * Creates an index named Checksum on FileContent.Checksum when the OLE DB schema shows none. One
 * DBA built in the constructor serves both the check and the creation, and failures in either step
 * are swallowed.
 */
namespace Structure.FixTools
{
    public class FileContentChecksumIndexFixer : IIssueFixer
    {
        private readonly DBA _dba;

        public FileContentChecksumIndexFixer(string pathToDatabaseToUpdate)
        {
            this._dba = new DBA(pathToDatabaseToUpdate, false);
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            try
            {
                this._dba.OpenDBConnection();
                string sql = "CREATE INDEX Checksum ON FileContent (Checksum);";
                this._dba.ExecuteDBNonQuery(sql);
            }
            catch
            {
                return;
            }
            finally
            {
                this._dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            try
            {
                // A failing schema lookup reports that no update is needed.
                return !this.CheckIfIndexExists("Checksum", "FileContent");
            }
            catch
            {
                return false;
            }
        }

        private bool CheckIfIndexExists(string indexName, string tableName)
        {
            this._dba.OpenDBConnection();
            // The five restrictions of the OLE DB Indexes schema are catalog, schema, index name,
            // type and table name, so only slots 2 and 4 are set.
            var restrictions = new string[5];
            restrictions[2] = indexName;
            restrictions[4] = tableName;
            var indexSchema = this._dba.OleDbConnection.GetSchema("Indexes", restrictions);
            this._dba.CloseDBConnection();

            return indexSchema.Rows.Count > 0;
        }
    }
}
