/*
 * Tests the database upgrade and the structure comparison against throwaway databases that are
 * built from the template inside a temporary folder owned by each test instance. Database creates
 * a file from the template and alters it with Jet statements, and OldDatabase feeds it a script to
 * make it old. The tests then run DatabaseStructureUpdater or DBStructureCompare on that file.
 * Scalar reads single values back through a fresh connection. Each helper opens and closes its own
 * connection scope, so no connection stays open while the updater or comparer works on the file.
 */
using System.Globalization;
using DBStructureComparer;
using Structure;
using StructureEnums;
using Xunit;
using File = System.IO.File;

namespace Tests.Upgrade {
   /// <summary>The database upgrade (021's fixers through DatabaseStructureUpdater) and the structure comparison (006).</summary>
   public class UpgradeTests : IDisposable {
      /// <summary>
      /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder,
      /// and files such as check.dxb or template.dxb never collide between tests.
      /// </summary>
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));

      public UpgradeTests() => Directory.CreateDirectory(_folder);

      /// <summary>
      /// Deletes recursively, taking every database the test created with the folder.
      /// </summary>
      public void Dispose() => Directory.Delete(_folder, true);

      [Fact]
      public void An_old_database_is_upgraded_and_records_the_template_versions() {
         var path = OldDatabase();
         var updater = new DatabaseStructureUpdater();

         Assert.True(updater.UpdateDatabase(path));

         Assert.Empty(updater.Errors);
         // Both values are read from static members of Helper after the update, and comparing them
         // as one tuple checks both in a single assertion.
         Assert.Equal(("3.8.0.0", 21), (Helper.LastOpenendWithDmsVersion, Helper.PreviousDatabaseVersion));
         Assert.Equal("3.11.2.0", Scalar(path, "SELECT [Value] FROM _DatabaseStatus WHERE [Property] = 'MinRequiredDMTVersion'"));
         Assert.Equal("29", Scalar(path, "SELECT [Value] FROM _DatabaseStatus WHERE [Property] = 'DatabaseVersion'"));
      }

      [Fact]
      public void A_schema_change_a_data_correction_and_a_translation_fix_change_what_they_should() {
         var path = OldDatabase();
         new DatabaseStructureUpdater().UpdateDatabase(path);

         // MaintenanceTypeFixer, UpdateLumsearchTables, GeometryFixer, FrenchTranslationsFixer and LdiMountingTypeFixer.
         Assert.Equal("0", Scalar(path, "SELECT Count(MaintenanceType) FROM LampData"));
         Assert.Equal("0", Scalar(path, "SELECT Count(*) FROM LS_AttributeTemplate"));
         Assert.Equal("0.3", Scalar(path, "SELECT SizeZ FROM Geometry WHERE ID = 11"));
         Assert.Equal("0.5", Scalar(path, "SELECT SizeX FROM Geometry WHERE ID = 12"));
         Assert.Equal("Encastré", Scalar(path, "SELECT Content FROM LanguageDependentInfo WHERE ID = 140 AND LanguageID = 1036"));
         Assert.Equal("Ceiling", Scalar(path, "SELECT Content FROM LanguageDependentInfo WHERE ID = 137 AND LanguageID = 0"));
      }

      [Fact]
      public void Only_the_fixers_whose_version_gate_the_database_meets_run_and_an_unused_lamp_stays() {
         var path = Database("gate.dxb", "UPDATE _DatabaseStatus SET [Value] = '3.11.0.0' WHERE [Property] = 'MinRequiredDMTVersion'",
            "INSERT INTO LampData (ID, Load, Flux) VALUES (11, 10, 1000)",
            "INSERT INTO Spectrum (ID, [Label], [Type]) VALUES (1, 'Flourescent 840', 0)");
         // This lamp is saved through DBA rather than inserted by SQL, and the last assertion
         // checks that the upgrade leaves it in the lamp list.
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20, ColorTemperature = "4000" } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, Content = "Spare LED" });
         using (var scope = new DbaConnectionScope(new DBA(path, false))) {
            lamp.ID = scope.Dba.SaveLamp(lamp, true);
         }
         var updater = new DatabaseStructureUpdater();
         var applied = new List<string>();
         // FixApplied reports each fixer's name as it runs, which lets the test tell a skipped
         // fixer from one that ran and changed nothing.
         updater.FixApplied += applied.Add;

         updater.UpdateDatabase(path);

         Assert.Contains("LedCctFixer", applied);
         // Row 11 was inserted without a colour temperature, so the 3000 here can only come from
         // LedCctFixer.
         Assert.Equal("3000", Scalar(path, "SELECT ColorTemp FROM LampData WHERE ID = 11"));
         Assert.DoesNotContain("FluorescentSpectraNameFixer", applied);
         Assert.Equal("Flourescent 840", Scalar(path, "SELECT [Label] FROM Spectrum"));
         using var upgraded = new DbaConnectionScope(new DBA(path, false));
         Assert.Contains(upgraded.Dba.GetLampList(0, false, false).Rows.Cast<System.Data.DataRow>(), row => Convert.ToInt32(row["ID"]) == lamp.ID);
      }

      [Fact]
      public void Lamp_types_whose_names_differ_in_case_are_merged_and_the_reserved_nodes_stay() {
         // Two lamp-type nodes whose labels differ only in case are given their own language info
         // and links, so the merge has a duplicate to remove; the check on node 0 shows that the
         // merge keeps the reserved node.
         var path = Database("lamptypes.dxb", "UPDATE _DatabaseStatus SET [Value] = '3.8.5.0' WHERE [Property] = 'MinRequiredDMTVersion'",
            "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, [Label]) VALUES (20, 20, 22, 'LED')",
            "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, [Label]) VALUES (21, 20, 22, 'led')",
            "INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content) VALUES (20, 0, 1, 10, 'LED')",
            "INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content) VALUES (21, 0, 1, 10, 'led')",
            "INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (20, 20)",
            "INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (21, 21)");

         new DatabaseStructureUpdater().UpdateDatabase(path);

         Assert.Equal("0", Scalar(path, "SELECT Count(*) FROM Node WHERE ID = 21"));
         Assert.Equal("1", Scalar(path, "SELECT Count(*) FROM Node WHERE ID = 0"));
      }

      [Fact]
      public void A_failing_fixer_is_reported_the_others_run_and_the_versions_stay_for_the_next_run() {
         var path = Database("failing.dxb", "UPDATE _DatabaseStatus SET [Value] = '3.10.0.0' WHERE [Property] = 'MinRequiredDMTVersion'",
            "DROP TABLE Spectrum");
         var updater = new DatabaseStructureUpdater();
         var applied = new List<string>();
         updater.FixApplied += applied.Add;

         // The update as a whole still returns true even though one fixer failed.
         Assert.True(updater.UpdateDatabase(path));

         Assert.StartsWith("FluorescentSpectraNameFixer failed", Assert.Single(updater.Errors).UserMessage);
         Assert.Contains("LedCctFixer", applied);
         // The stored version stays at its old value after the failure, so the fixers are tried
         // again on the next run.
         Assert.Equal("3.10.0.0", Scalar(path, "SELECT [Value] FROM _DatabaseStatus WHERE [Property] = 'MinRequiredDMTVersion'"));
         // A path with no database behind it makes UpdateDatabase return false instead of
         // throwing.
         Assert.False(new DatabaseStructureUpdater().UpdateDatabase(Path.Combine(_folder, "none.dxb")));
      }

      [Fact]
      public void Compare_reports_a_missing_table_and_column_and_with_add_missing_creates_them() {
         var template = Database("template.dxb");
         var path = Database("check.dxb", "DROP TABLE SearchTable", "ALTER TABLE Logging DROP COLUMN Company");
         // The bytes are taken before comparing so the next assertion can show that a compare
         // without add-missing writes nothing to the file.
         var bytes = File.ReadAllBytes(path);
         using var compare = new DBStructureCompare();

         Assert.Equal(CompareResult.Success | CompareResult.DifferentTables | CompareResult.DifferentFields,
            compare.Compare(template, string.Empty, path, string.Empty, false));
         Assert.Equal(bytes, File.ReadAllBytes(path));
         // With add-missing set, the Created flags join the Different flags, and the third compare
         // finds the two databases identical.
         Assert.Equal(CompareResult.Success | CompareResult.DifferentTables | CompareResult.DifferentFields | CompareResult.CreatedTables | CompareResult.CreatedFields,
            compare.Compare(template, string.Empty, path, string.Empty, true));
         Assert.Equal(CompareResult.Success | CompareResult.Identical, compare.Compare(template, string.Empty, path, string.Empty, false));
      }

      [Fact]
      public void Compare_with_add_missing_changes_a_column_of_another_type_to_the_templates() {
         var template = Database("template.dxb");
         // Only the column type differs here, so no DifferentTables flag is expected.
         var path = Database("check.dxb", "ALTER TABLE Logging ALTER COLUMN [Text] VARCHAR(255)");
         using var compare = new DBStructureCompare();

         var result = compare.Compare(template, string.Empty, path, string.Empty, true);

         Assert.Equal(CompareResult.Success | CompareResult.DifferentFields | CompareResult.CreatedFields, result);
         Assert.Equal(CompareResult.Success | CompareResult.Identical, compare.Compare(template, string.Empty, path, string.Empty, false));
      }

      [Fact]
      public void Add_missing_creates_a_date_column_and_gives_the_rows_there_the_templates_text_and_true_defaults_where_they_have_none() {
         var template = Database("template.dxb", "ALTER TABLE Logging ADD COLUMN Flag BIT DEFAULT -1");
         // Company's type is changed, a row is inserted so defaults have something to fill, and
         // Created is dropped; the template also gains Flag with a BIT default of -1, which reads
         // back as True.
         var path = Database("check.dxb", "ALTER TABLE Logging ALTER COLUMN Company LONG", "INSERT INTO Logging (EventID) VALUES (1)", "ALTER TABLE Logging DROP COLUMN Created");
         using var compare = new DBStructureCompare();

         Assert.Equal(CompareResult.Success | CompareResult.DifferentFields | CompareResult.CreatedFields, compare.Compare(template, string.Empty, path, string.Empty, true));
         Assert.Equal(("", "True"), (Scalar(path, "SELECT Company FROM Logging"), Scalar(path, "SELECT Flag FROM Logging")));
         Assert.Equal(CompareResult.Success | CompareResult.Identical, compare.Compare(template, string.Empty, path, string.Empty, false));
      }

      [Fact]
      public void Add_missing_under_a_decimal_comma_culture_gives_a_double_column_the_templates_fractional_default() {
         var template = Database("template.dxb", "ALTER TABLE Logging ADD COLUMN Ratio DOUBLE DEFAULT 0.5");
         var path = Database("check.dxb", "INSERT INTO Logging (EventID) VALUES (1)");
         var culture = CultureInfo.CurrentCulture;
         // Under de-DE, the template's default 0.5 is formatted with a decimal comma, and the test
         // checks that the default still arrives as 0.5; the finally block restores the thread's
         // culture even when the assertion fails.
         CultureInfo.CurrentCulture = new CultureInfo("de-DE");
         try {
            using var compare = new DBStructureCompare();
            Assert.Equal(CompareResult.Success | CompareResult.DifferentFields | CompareResult.CreatedFields, compare.Compare(template, string.Empty, path, string.Empty, true));
         } finally {
            CultureInfo.CurrentCulture = culture;
         }
         // Scalar formats with the invariant culture, so this reads 0.5 whatever culture the test
         // runs under.
         Assert.Equal("0.5", Scalar(path, "SELECT Ratio FROM Logging"));
      }

      [Fact]
      public void A_table_whose_columns_cannot_be_read_gives_the_error_flag_and_fail() {
         var template = Database("template.dxb");
         // A LONG column given a text default makes the columns of Logging unreadable to the
         // comparer.
         var path = Database("check.dxb", "ALTER TABLE Logging ADD COLUMN Extra LONG DEFAULT 'n/a'");
         using var compare = new DBStructureCompare();

         var result = compare.Compare(template, string.Empty, path, string.Empty, false);

         // HasFlag with the combined value requires both ErrorDuringFieldCompare and Fail, and
         // result.ToString() shows the actual flags when it fails.
         Assert.True(result.HasFlag(CompareResult.ErrorDuringFieldCompare | CompareResult.Fail), result.ToString());
         Assert.False(result.HasFlag(CompareResult.Success));
      }

      /// <summary>The old database of example/data/upgrade-old.sql: a new one, made old by that script.</summary>
      private string OldDatabase() {
         // Lines starting with -- are dropped first, and since ReadAllLines strips either line
         // ending, joining with \n lets the split below find every statement that ends a line with
         // a semicolon.
         var script = string.Join("\n", File.ReadAllLines(TestData.PathOf("upgrade-old.sql")).Where(l => !l.StartsWith("--")));
         // Blank pieces left between statements are filtered out so that no empty command reaches
         // ExecuteDBNonQuery.
         return Database("old.dxb", script.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.Trim().Length > 0).ToArray());
      }

      /// <summary>A new database from the template, changed by the given Jet statements.</summary>
      private string Database(string name, params string[] statements) {
         var path = Path.Combine(_folder, name);
         Helper.CreateNewDatabaseFromTemplate(path, true);
         // The using declaration closes the connection when the method returns, so the file is
         // released before the caller hands it to the updater or comparer.
         using var scope = new DbaConnectionScope(new DBA(path, false));
         foreach (var statement in statements) {
            scope.Dba.ExecuteDBNonQuery(statement);
         }
         return path;
      }

      private static string Scalar(string path, string sql) {
         using var scope = new DbaConnectionScope(new DBA(path, false));
         using var table = scope.Dba.ExecuteDBQuery(sql);
         // Invariant formatting makes doubles read as 0.3 and booleans as True in every culture,
         // which the string assertions depend on.
         return Convert.ToString(table.Rows[0][0], CultureInfo.InvariantCulture);
      }
   }
}
