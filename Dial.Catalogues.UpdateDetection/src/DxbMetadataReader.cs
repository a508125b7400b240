/*
 * Reads a database timestamp from a dxb file. It opens an OLE database connection on the path and
 * queries the _DatabaseStatus table for the row whose Property is DBTimestamp, with the name
 * passed as a parameter. That row's Value is parsed as a long.
 */
using System.Data;
using Dial.Data.OleDatabases;

namespace Dial.Catalogues.UpdateDetection
{
    /// <summary>
    /// Metadatareader implementation to read metadata from dxb files
    /// </summary>
    public class DxbMetadataReader : IDatabaseMetadataReader
    {
        private readonly string _path;
        public DxbMetadataReader(string path)
        {
            _path = path;
        }

        public long GetTimestamp()
        {
            long result = 0;
            var oledbConnection = new OleDatabaseConnection(_path, "");
            try
            {
                oledbConnection.Open();
                var parameterCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameterCollection.Add(new OleDatabaseCommandParameter("PropertyName:", System.Data.OleDb.OleDbType.VarChar, "DBTimestamp"));
                var sqlCommand = new OleDatabaseCommand(oledbConnection.Reference, @"SELECT [Value] FROM [_DatabaseStatus] WHERE ([_DatabaseStatus].[Property] = [PropertyName:]);", parameterCollection);
                using (sqlCommand)
                {
                    DataTable retDataTable = (DataTable)sqlCommand.Execute();
                    // Zero or several matching rows leave the result at 0.
                    if (retDataTable.Rows.Count == 1)
                    {
                        // A Value that is not a whole number makes long.Parse throw, and the
                        // exception leaves the method after the finally block has run.
                        result = long.Parse(retDataTable.Rows[0]["Value"].ToString());
                    }
                }
            }
            finally
            {
                // The check also covers the case where Open itself threw, so Close is only called
                // on a connection that is not already closed.
                if (oledbConnection.State != ConnectionState.Closed)
                {
                    oledbConnection.Close();
                }
            }
            return result;
        }
    }
}
