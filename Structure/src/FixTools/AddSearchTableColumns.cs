/*
 * Adds ProductPart and SearchCategory, both VarChar(255), to DA_Attributes within one connection
 * scope. Each column is added only if the probe query's result lacks it, so repeated runs add
 * nothing twice.
 */
namespace Structure.FixTools;

internal class AddSearchTableColumns : IIssueFixer
{
    /// <summary>
    /// Set from the scope in FixIssue; the probe methods depend on that assignment.
    /// </summary>
    private DBA _dba;

    public void FixIssue(string pathToDatabaseToUpdate)
    {
        using (var scope= new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
        {
            _dba = scope.Dba;

            if (!IsProductPartColumnExists())
            {
                scope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Attributes ADD COLUMN `ProductPart` VarChar(255)");
            }

            if (!IsSearchCategoryColumnExists())
            {
                scope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Attributes ADD COLUMN `SearchCategory` VarChar(255)");
            }
        }
    }

    /// <summary>
    /// Version gate only; the per-column checks happen in FixIssue.
    /// </summary>
    public bool UpdateRequired()
    {
        return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
    }

    private bool IsProductPartColumnExists()
    {
        return IsColumnExistsWithinTable("ProductPart");
    }

    private bool IsSearchCategoryColumnExists()
    {
        return IsColumnExistsWithinTable("SearchCategory");
    }

    /// <summary>
    /// Looks at the result's columns, not its rows.
    /// </summary>
    private bool IsColumnExistsWithinTable(string columnName)
    {
        using (var dataTable = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM DA_Attributes"))
        {
            return dataTable.Columns.Contains(columnName);
        }
    }
}
