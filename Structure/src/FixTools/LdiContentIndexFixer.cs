/*
 * Drops the Content index on LanguageDependentInfo when it exists. One DBA made in the constructor
 * is reused, so UpdateRequired and FixIssue each open and close the same connection. A failed drop
 * is swallowed, and a failed lookup counts as no update needed.
 */
namespace Structure.FixTools
{
	public class LdiContentIndexFixer : IIssueFixer
	{
		private readonly DBA _dba;

		public LdiContentIndexFixer(string pathToDatabaseToUpdate)
		{
			_dba = new DBA(pathToDatabaseToUpdate, false);
		}

		#region IIssueFixer Implementation

		public void FixIssue(string pathToDatabaseToUpdate)
		{
			try
			{
				_dba.OpenDBConnection();
				_dba.ExecuteDBNonQuery("DROP INDEX Content ON LanguageDependentInfo;", null, false);
			}
			catch
			{
			}
			finally
			{
				_dba.CloseDBConnection();
			}
		}

		public bool UpdateRequired()
		{
			try
			{
				return CheckIfIndexExists("Content", "LanguageDependentInfo");
			}
			catch
			{
				return false;
			}
		}

		private bool CheckIfIndexExists(string indexName, string tableName)
		{
			// The filters follow the OLE DB Indexes restriction order: catalog, schema, index
			// name, type, table name. A null entry means no filter.
			var filters = new[]
			{
				null,
				null,
				indexName,
				null,
				tableName
			};

			_dba.OpenDBConnection();
			var schema = _dba.OleDbConnection.GetSchema("Indexes", filters);
			_dba.CloseDBConnection();

			return schema.Rows.Count > 0;
		}

		#endregion IIssueFixer Implementation
	}
}
