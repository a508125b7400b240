/*
 * Sets LifeTime to 50 on every LampData row flagged IsAbsolutePhotometry = 1, inside a transaction
 * that is rolled back and rethrown on failure, and only when the previous database version is 21
 * or lower.
 */
using Dial.Data.OleDatabases;

namespace Structure.FixTools;

class LEDLifeTimeFixer : IIssueFixer
{
	private DBA _dba;

	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		try
		{
			_dba = new DBA(pathToDatabaseToUpdate);
			_dba.OpenDBConnection();
			_dba.BeginTransaction();
			var updateCommand = "UPDATE LampData SET LifeTime = 50 WHERE IsAbsolutePhotometry = 1;";
			_dba.ExecuteDBNonQuery(updateCommand, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(), true);

			_dba.EndTransaction();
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

	public bool UpdateRequired()
	{
		return 21 >= Helper.PreviousDatabaseVersion;
	}

	#endregion
}
