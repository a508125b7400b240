/*
 * Opens the database, asks DBA to set missing article update GUIDs and closes the connection even
 * on failure. UpdateRequired always returns true.
 */
namespace Structure.FixTools;

internal class MissingArticleUpdateGuidFixer : IIssueFixer
{
	private DBA _dba;

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		_dba = new DBA(pathToDatabaseToUpdate, syncWithDatafile: false);
		try
		{
			_dba.OpenDBConnection();
			_dba.SetMissingArticleUpdateGuids();
		}
		finally
		{
			_dba.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		return true;
	}
}
