/*
 * Copies Spectrum rows from the template database into the target when the inherited
 * DbSetSyncFixer helper reports them missing. Rows are keyed by Label and the Label, Content and
 * Type columns are copied. Both databases open through connection scopes, and the sync runs inside
 * one transaction on the target.
 */
namespace Structure.FixTools;

internal class MissingSpectrumFixer : DbSetSyncFixer
{
	private readonly string _pathToTemplateDatabase;

	public MissingSpectrumFixer(string pathToTemplateDatabase)
	{
		_pathToTemplateDatabase = pathToTemplateDatabase;
	}

	public override void FixIssue(string pathToDatabaseToUpdate)
	{
		using DbaConnectionScope dbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate));
		using DbaConnectionScope dbaConnectionScope2 = new DbaConnectionScope(new DBA(_pathToTemplateDatabase));
		dbaConnectionScope.Dba.BeginTransaction();
		SyncTableIfDbSetsAreMissing(dbaConnectionScope.Dba, dbaConnectionScope2.Dba, "Spectrum", new string[1] { "Label" }, new string[3] { "Label", "Content", "Type" });
		dbaConnectionScope.Dba.EndTransaction();
	}

	public override bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.1");
	}
}
