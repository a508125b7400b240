using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;


namespace Structure.FixTools
{
    /// <summary>
    /// Moves the color rendering index search attribute from a min/max range to a single value.
    /// </summary>
    internal class LumSearchColorRenderingIndexFixer : IIssueFixer
    {
        #region IIssueFixer Implementation

        /// <summary>
        /// Copies the minimum value of the color rendering index attribute into its single value and clears the range
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">Path to old database</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // A missing path is skipped without an error.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate)) return;

            var dba = new DBA(pathToDatabaseToUpdate, false);

            try
            {
                dba.OpenDBConnection();
                // write db values for attribute
                dba.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET  SingleValue = MinValue WHERE AttributeID = 1293 AND SingleValue IS NULL", null, false);
                // The range is cleared only after the copy above, otherwise the minimum would be
                // lost. This clears the range for every row of attribute 1293.
                dba.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET  MinValue = null,  MaxValue = null WHERE AttributeID = 1293", null, false);
            }
            finally
            {
                // No catch here, so errors reach the caller once the connection is closed.
                if (dba.State == ConnectionState.Open) dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            // Runs only for databases last opened with a version older than 3.9.0.0.
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
        }

        #endregion IIssueFixer Implementation
    }
}
