using System;
using System.Collections.Generic;
using System.IO;
using Structure.FixTools;
using Structure.Repositories;

namespace Structure
{
    /// <summary>
    /// Brings a product database up to the template's structure: runs every fixer whose gate the
    /// database's _DatabaseStatus meets, then records the template's versions in it.
    /// </summary>
    public class DatabaseStructureUpdater
    {
        private const string ProgramVersionProperty = "MinRequiredDMTVersion";
        private const string DatabaseVersionProperty = "DatabaseVersion";

        /// <summary>
        /// What the fixers reported and what they threw; each failure is kept here and the next
        /// fixer still runs.
        /// </summary>
        public List<ErrorItem> Errors { get; } = new List<ErrorItem>();

        /// <summary>
        /// Raised after each fixer that was needed has run, with its class name.
        /// </summary>
        public event Action<string> FixApplied;

        /// <summary>
        /// False when the database file does not exist. The template is the embedded template
        /// database unless another one is named. The versions are recorded only when no fixer
        /// failed, so a failed step is tried again next time.
        /// </summary>
        public bool UpdateDatabase(string pathToDatabaseToUpdate, string pathToTemplateDatabase = null)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return false;
            }

            var ownTemplate = pathToTemplateDatabase == null;
            if (ownTemplate)
            {
                pathToTemplateDatabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dxb");
                Helper.CreateNewDatabaseFromTemplate(pathToTemplateDatabase, true);
            }

            try
            {
                var productDba = new DBA(pathToDatabaseToUpdate, false);
                using (var scope = new DbaConnectionScope(productDba))
                {
                    Helper.LastOpenendWithDmsVersion = scope.Dba.GetDatabaseStatus(ProgramVersionProperty, false) ?? "0.0.0.0";
                    int.TryParse(scope.Dba.GetDatabaseStatus(DatabaseVersionProperty, false), out var databaseVersion);
                    Helper.PreviousDatabaseVersion = databaseVersion;
                }

                foreach (var fixer in CreateFixers(pathToDatabaseToUpdate, pathToTemplateDatabase))
                {
                    try
                    {
                        if (fixer.UpdateRequired())
                        {
                            fixer.FixIssue(pathToDatabaseToUpdate);
                            FixApplied?.Invoke(fixer.GetType().Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(new ErrorItem(ex, fixer.GetType().Name + " failed: " + ex.Message));
                    }
                }

                if (Errors.Count == 0)
                {
                    RecordTemplateVersions(productDba, pathToTemplateDatabase);
                }
            }
            finally
            {
                if (ownTemplate)
                {
                    System.IO.File.Delete(pathToTemplateDatabase);
                }
            }

            return true;
        }

        /// <summary>
        /// Structure steps (tables, columns, indexes) come first, so that the content steps read
        /// and write through today's repositories; within each part the fixers follow their gates,
        /// the database version before the program version, and the steps of every run come last.
        /// </summary>
        private IEnumerable<IIssueFixer> CreateFixers(string path, string template)
        {
            return new IIssueFixer[]
            {
                new UpdateLumsearchTables(template, Errors),
                new EnergyLabelEnlargeFieldFixer(Errors),
                new AddDynAttrSortNoAndFlagColumnFixer(),
                new AddSearchTableColumns(),
                new MaintenanceTypeFixer(),
                new LampDataTableFixer(),
                new LampDataTablePreparationFixer(),
                new AddArticleImportTypeColumnFixer(path),
                new FileContentChecksumIndexFixer(path),
                new LdiContentIndexFixer(path),
                new NodeTypeIdIndexFixer(path),
                new TableNameContentIndexFixer(path),

                new LEDLifeTimeFixer(),
                new MissingDcAndMountingTypeTranslationFixer(template),
                new SwedishTranslationsFixer(Errors),
                new FrenchTranslationsFixer(Errors),
                new LumDistTypeFixer(path),
                new ProductTypeFixer(),

                new EquipmentFixer(),
                new DialDefinedinfoFixer(Errors),
                new LampColorTemperatureSetter(Errors),
                new MultipleUsedFakelampFixer(Errors),
                new LUMsearchInfoToStructureFixer(),
                new Dimmable1_10LSFixer(Errors),
                new LumSearchElectricTranslationFixer(),
                new CleanUpLumSearchAttributes(),
                new DcAdjustabilityFixer(),
                new DcLampTypesFixer(template),
                new DeleteLsMountingTypeAttributes(),
                new CorrectLampPowerForAbsolutePhotometries(Errors),
                new CorrectNoLampsForAbsoluteLuminaires(Errors),
                new DcControllabilityFixer(),
                new WrongDcLdisFixer(),
                new CreateRegionalisationEntries(template),
                new CleanLampTableFixer(),
                new DcLampTypeDuplicatesFixer(),
                new LastModifiedSetFixer(),
                new LumSearchColorRenderingIndexFixer(),
                new RegionalizationParentNodeFixer(),
                new MissingSpectrumFixer(template),
                new OverrideModelGeometryEnumFixer(),
                new CreateAttributeEntries(template),
                new LumSearchPdfTypeFixer(),
                new AfricanRegionTemplateFixer(Errors),
                new ChineseTranslationFixer(Errors),
                new CountryToRegionAssignmentFixer(Errors),
                new AbsPhotometryITableFixer(Errors),
                new LumSearchAttributeAddDiameterFixer(Errors),
                new FluorescentSpectraNameFixer(),
                new LdiMountingTypeFixer(),
                new GeometryFixer(),
                new LedCctFixer(),

                new MissingArticleUpdateGuidFixer(),
                new OrphansFixer(),
            };
        }

        private static void RecordTemplateVersions(DBA productDba, string template)
        {
            string programVersion;
            string databaseVersion;
            using (var scope = new DbaConnectionScope(new DBA(template, false)))
            {
                programVersion = scope.Dba.GetDatabaseStatus(ProgramVersionProperty, false);
                databaseVersion = scope.Dba.GetDatabaseStatus(DatabaseVersionProperty, false);
            }

            using (var scope = new DbaConnectionScope(productDba))
            {
                var repository = scope.Dba.Locator.Resolve<DatabaseRepository>();
                repository.SetDataBaseStatus(ProgramVersionProperty, programVersion, false);
                repository.SetDataBaseStatus(DatabaseVersionProperty, databaseVersion, false);
            }
        }
    }
}
