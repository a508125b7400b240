/*
 * Makes sure LampData has an IsReusableLed text column. It adds the column when absent; otherwise
 * it sets every value other than '1' to null. Neither step runs in a transaction.
 */
using Dial.Data.OleDatabases;

namespace Structure.FixTools;

class LampDataTableFixer : IIssueFixer
{
	private DBA _dba;

	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		_dba = new DBA(pathToDatabaseToUpdate, false);
		_dba.OpenDBConnection();
		if (!ColumnExistsWithinTable("IsReusableLed"))
		{
			_dba.ExecuteDBNonQuery("ALTER TABLE LampData ADD COLUMN `IsReusableLed` VarChar(255)", null, false);
		}
		else
		{
			// NULL values are not matched by <> '1', but they are already null and so end in the
			// same state.
			_dba.ExecuteDBNonQuery("UPDATE LampData SET IsReusableLed = null WHERE IsReusableLed <> '1'", null, false);
		}
		_dba.CloseDBConnection();
	}

	private bool ColumnExistsWithinTable(string columnName)
	{
		// Reads at most one row; only the returned column names matter.
		using var table = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM LampData", null, false);
		return table.Columns.Contains(columnName);
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.10.0");
	}

	#endregion
}
