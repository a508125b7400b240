namespace Structure.FixTools
{
	/// <summary>
	/// Copies attribute categories, sections, types and section nodes from the template database
	/// into the product database when rows are missing.
	/// </summary>
	internal class CreateAttributeEntries : DbSetSyncFixer
	{
		private readonly string _pathToTemplateDatabase;

		public CreateAttributeEntries(string pathToTemplateDatabase)
		{
			this._pathToTemplateDatabase = pathToTemplateDatabase;
		}

		public override void FixIssue(string pathToDatabaseToUpdate)
		{
			using (var productDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
			using (var templateDbaConnectionScope = new DbaConnectionScope(new DBA(this._pathToTemplateDatabase)))
			{
				DBA productDba = productDbaConnectionScope.Dba;
				// Sections come after categories and types come after sections; all four tables go
				// through one transaction on the product database.
				DBA templateDba = templateDbaConnectionScope.Dba;

				// Transaction to ensure ID equality, because SQL statement uses column ids
				productDba.BeginTransaction();

				// Create DA_Category entries if missing
				this.SyncTableIfDbSetsAreMissing(
					productDba,
					templateDba,
					"DA_Category",
					new[] {"ID", "Name", "SectionId"});

				// Create DA_Section entries if missing
				this.SyncTableIfDbSetsAreMissing(
					productDba,
					templateDba,
					"DA_Section",
					new[] {"ID", "Name", "NodeType", "NodeSubType"});

				// Create DA_Type entries if missing
				this.SyncTableIfDbSetsAreMissing(
					productDba,
					templateDba,
					"DA_Type",
					new[] {"ID", "Name"});

				// Create DA_SectionNodes entries that are missing
				this.SyncTableIfDbSetsAreMissing(
					productDba,
					templateDba,
					"DA_SectionNodes",
					idColumnn: "SectionId", // SectionId is not unique, but this combination is
					new[] {"SectionId", "NodeTypeId", "NodeSubTypeId"});

				// EndTransaction is reached only when no sync throws; an exception leaves the
				// transaction open until the scope is disposed.
				productDba.EndTransaction();
			}
		}

		public override bool UpdateRequired()
		{
			// Runs for databases last opened with a version older than 3.9.1.0.
			return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
		}
	}
}
