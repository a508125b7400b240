/*
 * Adds an INTEGER MaintenanceType column to LampData when the column is absent. DbaConnectionScope
 * owns the connection for the length of FixIssue. _dba must be set from the scope before the
 * column check, because that check reads it.
 */
using System.Data;

namespace Structure.FixTools;

internal class MaintenanceTypeFixer : IIssueFixer
{
	private DBA _dba;

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		using DbaConnectionScope dbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate));
		_dba = dbaConnectionScope.Dba;
		if (!IsMaintainanceTypeColumnExists())
		{
			dbaConnectionScope.Dba.ExecuteDBNonQuery("ALTER TABLE LampData ADD COLUMN `MaintenanceType` INTEGER");
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
	}

	private bool IsMaintainanceTypeColumnExists()
	{
		return IsColumnExistsWithinTable("MaintenanceType");
	}

	/// <summary>
	/// Decides from the column list of the query result, not from its rows.
	/// </summary>
	private bool IsColumnExistsWithinTable(string columnName)
	{
		using DataTable dataTable = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM LampData");
		return dataTable.Columns.Contains(columnName);
	}
}
