using System.Data;
using System.IO;
using Structure;

namespace Structure.FixTools;

internal class LumSearchElectricTranslationFixer : IIssueFixer
{
	private string _pathToDatabase;

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
		{
			return;
		}
		_pathToDatabase = pathToDatabaseToUpdate;
		DBA dBA = new DBA(_pathToDatabase, syncWithDatafile: false);
		try
		{
			dBA.OpenDBConnection();
			dBA.ExecuteDBNonQuery("UPDATE LS_AttributeText SET DisplayName = 'Dimmable 1..10V' WHERE AttributeID = 1299 AND LanguageID = 2057");
		}
		finally
		{
			// The check lets the finally block skip closing when OpenDBConnection threw before the
			// connection opened.
			if (dBA.State == ConnectionState.Open)
			{
				dBA.CloseDBConnection();
			}
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.0");
	}
}
