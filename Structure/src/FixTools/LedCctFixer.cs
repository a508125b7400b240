/*
 * Sets ColorTemp to 3000 on every LampData row where it is null, inside a transaction that is
 * rolled back and rethrown on failure.
 */
namespace Structure.FixTools;

class LedCctFixer : IIssueFixer
{
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		var dba = new DBA(pathToDatabaseToUpdate);
		try
		{
			dba.OpenDBConnection();
			dba.BeginTransaction();
			dba.ExecuteDBNonQuery("UPDATE LampData SET ColorTemp = 3000 WHERE ColorTemp IS NULL;", null, true);
			dba.EndTransaction();
		}
		catch
		{
			dba.RollBackTransaction();
			throw;
		}
		finally
		{
			dba.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.2.0");
	}

	#endregion
}
