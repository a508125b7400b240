/*
 * Reads the sample catalogue configuration and localizes it for different language IDs, checking
 * values that fall back to another language and the exceptions raised when required fields or
 * languages are missing.
 */
using System.Text;
using Dial.PlugIns.Backend.Configuration;
using Dial.PlugIns.Models.Exceptions;
using Xunit;

namespace Tests.PlugIns {
   public class ConfigurationTests {
      [Fact]
      public void A_configuration_is_read_and_localized_with_its_fallbacks() {
         var reader = new ConfigurationReader();
         var raw = reader.ReadConfiguration(Catalogue.Configuration);

         var german = reader.LocalizeConfiguration(raw, 1031);
         // 1031 is one of the supported languages, while 1036 is not, so the French result has to
         // come from a fallback.
         var french = reader.LocalizeConfiguration(raw, 1036);

         Assert.Equal(new[] { 1033, 1031, 2057 }, german.SupportedLanguages);
         Assert.Equal(("Beispiel Leuchten", "Produktfamilie"), (german.ManufacturerDisplayName, german.Group1DisplayName));
         // The German values are translated, while the French ones fall back to the English text.
         Assert.Equal(("Example Lighting", "Product family"), (french.ManufacturerDisplayName, french.Group1DisplayName));
         Assert.Equal("https://lighting.example", french.WebsiteLink);
         // An unset group name localizes to an empty string, not to null.
         Assert.Equal(string.Empty, french.Group3DisplayName);
      }

      [Fact]
      public void A_configuration_without_supported_languages_is_refused() {
         var json = Encoding.UTF8.GetBytes("{ \"ManufacturerDisplayName\": { \"0\": \"Example Lighting\" } }");

         var e = Assert.Throws<ConfigurationFieldMissingException>(() => new ConfigurationReader().ReadConfiguration(json));
         // The exception message is just the name of the field that is missing.
         Assert.Equal("SupportedLanguages", e.Message);
      }

      [Fact]
      public void A_configuration_without_the_manufacturer_name_cannot_be_localized() {
         var reader = new ConfigurationReader();
         // The manufacturer name is given only for 1031, so localizing to the supported 1033 has
         // no value to use.
         var raw = reader.ReadConfiguration(Encoding.UTF8.GetBytes("{ \"SupportedLanguages\": [1033], \"ManufacturerDisplayName\": { \"1031\": \"Beispiel\" } }"));

         Assert.Throws<LanguageMissingException>(() => reader.LocalizeConfiguration(raw, 1033));
      }
   }
}
