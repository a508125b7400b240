/*
 * Renumbers the LUMsearchPDF labels stored in Information rows with InformationTypeID 19 down by
 * one, so 1 becomes 0 and so on up to 5 becoming 4. The connection is always closed afterwards.
 */
using Structure;

namespace Structure.FixTools;

internal class LumSearchPdfTypeFixer : IIssueFixer
{
	public void FixIssue(string pathToDatabaseToUpdate)
	{
		DBA dBA = new DBA(pathToDatabaseToUpdate, syncWithDatafile: false);
		try
		{
			dBA.OpenDBConnection();
			// The order matters, because each update frees a label before the next one renames
			// into it. Run from 5 down instead, every row would end up as LUMsearchPDF0.
			dBA.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF0' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF1'");
			dBA.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF1' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF2'");
			dBA.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF2' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF3'");
			dBA.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF3' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF4'");
			dBA.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF4' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF5'");
		}
		finally
		{
			dBA.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
	}
}
