/*
 * Copies the content of each type-8 LanguageDependentInfo row with language 2057 onto the
 * language-0 row that shares its ID, in one join update with no transaction. IDs without a 2057
 * row keep their language-0 text.
 */
namespace Structure.FixTools;

class LdiMountingTypeFixer : IIssueFixer
{
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		using var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate));
		dbaScope.Dba.ExecuteDBNonQuery(@$"UPDATE LanguageDependentInfo AS LDI
                    INNER JOIN LanguageDependentInfo AS NewLDI
                    ON LDI.ID = NewLDI.ID
                    SET LDI.Content = NewLDI.Content
                    WHERE LDI.LanguageID = 0
                    AND NewLDI.LanguageID = 2057
                    AND LDI.LanguageDependentInfoTypeID = 8
                    AND NewLDI.LanguageDependentInfoTypeID = 8", null, false);
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.0.0");
	}

	#endregion
}
