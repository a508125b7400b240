/*
 * Updates one fixed LanguageDependentInfo row, ID 135 with language 1041, to info type 10. The
 * connection is closed even when the update throws, and the affected-row count is discarded.
 */
namespace Structure.FixTools
{
	internal class DcControllabilityFixer : IIssueFixer
	{
		public void FixIssue(string pathToDatabaseToUpdate)
		{
			var productDba = new DBA(pathToDatabaseToUpdate, false);

			try
			{
				productDba.OpenDBConnection();
				var sql =
					"UPDATE LanguageDependentInfo SET LanguageDependentInfoTypeID = 10 WHERE ID = 135 " +
					"   AND LanguageID = 1041";

				// ReSharper disable once UnusedVariable
				int num = productDba.ExecuteDBNonQuery(sql); // Returns the rows affected
			}
			finally
			{
				productDba.CloseDBConnection();
			}
		}

		public bool UpdateRequired()
		{
			return !Helper.IsSecondVersionBigger("3.8.6.1", Helper.LastOpenendWithDmsVersion);
		}
	}
}
