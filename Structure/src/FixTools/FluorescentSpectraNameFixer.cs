/*
 * Corrects the spelling "Flourescent" to "Fluorescent" in the labels of Spectrum rows with an ID
 * below 27, all inside one transaction that is rolled back and rethrown on any failure.
 */
using Dial.Data.OleDatabases;
using System.Data;

namespace Structure.FixTools;

class FluorescentSpectraNameFixer : IIssueFixer
{
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		var dba = new DBA(pathToDatabaseToUpdate);
		try
		{
			dba.OpenDBConnection();
			dba.BeginTransaction();
			using (var spectraTable = dba.ExecuteDBQuery("SELECT * FROM Spectrum WHERE ID < 27;", null, true))
			{
				foreach (var row in spectraTable.AsEnumerable())
				{
					// Column 1 is read as the label and column 0 as the integer ID; single quotes
					// are doubled so the label stays a valid SQL string literal.
					var fixedLabel = row.ItemArray[1].ToString().Replace("Flourescent", "Fluorescent");
					var sql = $"UPDATE Spectrum SET Label = '{fixedLabel.Replace("'", "''")}' WHERE ID = {(int)row.ItemArray[0]};";
					dba.ExecuteDBNonQuery(sql, null, true);
				}
				dba.EndTransaction();
			}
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
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.0.0");
	}

	#endregion
}
