/*
 * Writes the current UTC date into Article.LastModified wherever it is null, using the connection
 * owned by a DbaConnectionScope that is disposed when FixIssue ends.
 */
using Dial.Data.OleDatabases;
using System;
using System.Data.OleDb;

namespace Structure.FixTools;

class LastModifiedSetFixer : IIssueFixer
{
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		using var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate));
		// The date is passed as a named OLE DB parameter, which the SQL text refers to as
		// [ModifiedData:].
		var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
		{
			new OleDatabaseCommandParameter("ModifiedData:", OleDbType.DBDate, DateTime.UtcNow)
		};

		dbaScope.Dba.ExecuteDBNonQuery("UPDATE Article SET LastModified = [ModifiedData:] WHERE LastModified is null", parameters, false);
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
	}

	#endregion
}
