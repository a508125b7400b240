/*
 * Tests the static ToolSettingsAccess store and the ToolLicense checks. Saved writes an empty
 * ToolSettings file, loads it, sets the given options and saves them back, so afterwards the
 * current settings are those of that file. Because the store is static, each test loads or saves
 * before asserting, and the order of Saved calls decides which file is current.
 */
using Structure;
using Xunit;

namespace Tests.StructureFiles {
   /// <summary>The host's settings file (ToolSettingsAccess) and the licence check (ToolLicense), which refuses every key.</summary>
   public sealed class SettingsTests : IDisposable {
      /// <summary>
      /// Created in the constructor and deleted with everything in it by Dispose.
      /// </summary>
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N"));

      public SettingsTests() => Directory.CreateDirectory(_folder);

      public void Dispose() => Directory.Delete(_folder, true);

      private string Saved(params (string Key, string Value)[] settings) {
         // A Guid name lets one test save several settings files side by side.
         var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".settings");
         // Starting from an empty settings file keeps keys from earlier tests out of this one.
         Helper.Serialize(new ToolSettings(), path);
         ToolSettingsAccess.LoadSettings(path);
         foreach (var (key, value) in settings) {
            ToolSettingsAccess.SetOption(key, value);
         }
         ToolSettingsAccess.SaveSettings(path);
         return path;
      }

      [Fact]
      public void A_settings_file_round_trips_its_keys() {
         var path = Saved(("DBPath", "/data/Catalogue.dxb"), ("LORtoleranceFactor", "5"));
         // Only the in-memory value changes; the reload must bring back the file's value.
         ToolSettingsAccess.SetOption("DBPath", "other");

         ToolSettingsAccess.LoadSettings(path);

         Assert.Equal(("/data/Catalogue.dxb", "5"), ((string)ToolSettingsAccess.GetOption("DBPath"), (string)ToolSettingsAccess.GetOption("LORtoleranceFactor")));
         // With "INVALID" as the first argument, the value of the second key is still returned.
         Assert.Equal("5", ToolSettingsAccess.GetOption("INVALID", "LORtoleranceFactor"));
      }

      [Fact]
      public void An_import_without_licence_leaves_the_key_and_a_brand_import_restores_as_that_brand() {
         var other = Saved(("LicenseKey", "Other-1-0-0-0-00"), ("UldFileNamePattern", "<Article_Number>"));
         // Saving the own file last makes it the current settings, holding no licence key.
         Saved(("DBPath", "own.dxb"));

         // The pattern is taken over, but the licence key stays unset.
         ToolSettingsAccess.ImportSettingsWithoutLicense(other);
         Assert.Equal("<Article_Number>", ToolSettingsAccess.GetOption("UldFileNamePattern"));
         Assert.Null(ToolSettingsAccess.GetLicenseKey());

         ToolSettingsAccess.ImportSettings(other, "Other");
         // A brand import alone still leaves the licence key unset; only restoring the brand sets
         // it and drops the own file's DBPath.
         Assert.Null(ToolSettingsAccess.GetLicenseKey());
         ToolSettingsAccess.ReStoreBrandSetting("Other");
         Assert.Equal("Other-1-0-0-0-00", ToolSettingsAccess.GetLicenseKey());
         Assert.Null(ToolSettingsAccess.GetOption("DBPath"));
         // A brand that was never imported is refused.
         Assert.Throws<ArgumentException>(() => ToolSettingsAccess.ReStoreBrandSetting("Unknown"));
      }

      [Fact]
      public void The_database_enumeration_version_is_read_from_the_database_the_settings_name() {
         var database = Path.Combine(_folder, "Catalogue.dxb");
         Helper.CreateNewDatabaseFromTemplate(database, false);
         // SetDatabaseVersions finds the database through the DBPath saved here.
         Saved(("DBPath", database));

         Helper.SetDatabaseVersions();

         Assert.Equal("29", Helper.DBEnumVersion);
      }

      [Fact]
      public void A_malformed_licence_key_is_refused_before_any_key_check_and_a_well_formed_one_by_the_check() {
         // The malformed keys have no parts, too few parts, too many parts, or a letter in place
         // of the fourth number.
         foreach (var malformed in new[] { "Example", "Example-1-2-3-ABCD", "Example-1-2-3-4-5-ABCD", "Example-1-2-3-G-ABCD" }) {
            Assert.False(ToolLicense.IsValidLicense(malformed));
            // A refused key gives "INVALID" as licensee and no languages.
            Assert.Equal("INVALID", ToolLicense.GetLicensee(malformed));
            Assert.Empty(ToolLicense.GetLicenseLanguages(malformed));
         }

         // Keys separated by dashes and by '#' both pass the format check and reach the key check,
         // which throws ArgumentNullException here.
         foreach (var wellFormed in new[] { "Example-1-2-3-4-ABCD", "Example#FF#0#0#0#00" }) {
            Assert.Throws<ArgumentNullException>(() => ToolLicense.IsValidLicense(wellFormed));
            Assert.Throws<ArgumentNullException>(() => ToolLicense.HasLicenseFeature(wellFormed, (LicenseFeatures1)1));
         }
      }
   }
}
