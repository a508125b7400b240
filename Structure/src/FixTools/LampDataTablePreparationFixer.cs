/*
 * When LampData has an IsReusableLed column, sets it to null on every row in one transaction; when
 * the column is absent, nothing changes. Failures roll back and are rethrown.
 */
using System;

namespace Structure.FixTools;

class LampDataTablePreparationFixer : IIssueFixer
{
	#region Private DataMembers

	private DBA _dba;

	#endregion

	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		_dba = new DBA(pathToDatabaseToUpdate, false);
		try
		{
			_dba.OpenDBConnection();
			if (ColumnExistsWithinTable("IsReusableLed"))
			{
				_dba.BeginTransaction();
				_dba.ExecuteDBNonQuery("UPDATE LampData SET IsReusableLed = null;", null, true);
				_dba.EndTransaction();
			}
		}
		catch
		{
			_dba.RollBackTransaction();
			throw;
		}
		finally
		{
			_dba.CloseDBConnection();
		}
	}

	private bool ColumnExistsWithinTable(string columnName)
	{
		// Reads at most one row just to see which column names LampData returns.
		using var table = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM LampData", null, false);
		return table.Columns.Contains(columnName);
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.0.0");
	}

	#endregion
}
