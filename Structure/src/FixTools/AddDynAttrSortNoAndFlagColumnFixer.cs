/*
 * Adds a Flag BIT column and a SortNo INTEGER column to DA_Category inside one connection scope.
 * Each column is added only when the probe does not find it, so on a partly updated database only
 * the missing one is added.
 */
namespace Structure.FixTools
{
    internal class AddDynAttrSortNoAndFlagColumnFixer : IIssueFixer
    {
        /// <summary>
        /// Assigned inside FixIssue from the scope. The probe methods read it, so they work only
        /// after that assignment.
        /// </summary>
        private DBA _dba;

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                _dba = dbaDbaConnectionScope.Dba;
                if (!IsFlagColumnExists())
                {
                    dbaDbaConnectionScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Category ADD COLUMN `Flag` BIT"); 
                }

                if (!IsSortNumberColumnExists())
                {
                    dbaDbaConnectionScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Category ADD COLUMN `SortNo` INTEGER");
                }
            }
        }

        /// <summary>
        /// Gated only by version; FixIssue itself checks each column before altering the table.
        /// </summary>
        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
        }

        private bool IsFlagColumnExists()
        {
            return IsColumnExistsWithinTable("Flag");
        }

        private bool IsSortNumberColumnExists()
        {
            return IsColumnExistsWithinTable("SortNo");
        }

        /// <summary>
        /// Decides by the column names of the returned DataTable.
        /// </summary>
        private bool IsColumnExistsWithinTable(string columnName)
        {
            using (var dataTable = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM DA_Category"))
            {
                return dataTable.Columns.Contains(columnName);
            }
        }
    }
}
