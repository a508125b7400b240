/*
 * Builds the labelled detail dictionary of single articles from the indoor sample catalogue and
 * checks which labels appear and what values they have. The configuration supplies some labels,
 * for example the display names of the product groups, and an empty LocalizedConfiguration is used
 * when a test passes none.
 */
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Backend.ArticleDetails;
using Dial.PlugIns.Backend.Configuration;
using Dial.PlugIns.Models;
using Xunit;

namespace Tests.PlugIns {
   public class DetailsTests {
      /// <summary>
      /// Catalogue.Articles reads the catalogue again on each call, so every detail lookup works on
      /// a fresh article.
      /// </summary>
      private static Dictionary<string, string> Details(string number, LocalizedConfiguration configuration = null) =>
         new ArticleDetailsGenerator().GetArticleDetails(Catalogue.Articles().Article(number), configuration ?? new LocalizedConfiguration());

      [Fact]
      public void The_details_of_an_article_are_labelled_values() {
         var reader = new ConfigurationReader();
         // The English configuration turns the group display names into keys such as Product
         // family, which the other keys, taken from Translations, do not depend on.
         var details = Details("DL-150-840-EM", reader.LocalizeConfiguration(reader.ReadConfiguration(Catalogue.Configuration), 1033));

         Assert.Equal("Downlights", details["Product family"]);
         Assert.Equal("Safety line", details["Product line"]);
         Assert.Equal("Recessed", details[Translations.MountingType]);
         // The dimensions are joined with x and given in millimetres.
         Assert.Equal("170x170x110 mm", details[Translations.Dimensions]);
         // The default equipment is the first one that is not emergency lighting.
         Assert.Equal("90", details[Translations.ColourRenderingIndex]);
         Assert.Equal("4000 K", details[Translations.ColourTemperature]);
         Assert.Equal(Translations.EmergencyLightingCombined, details[Translations.EmergencyLighting]);
         Assert.Equal("Self-contained 3 h", details[Translations.EmergencyPowerSupply]);
      }

      [Fact]
      public void An_article_with_lamps_but_no_equipment_has_details_without_the_equipment_lamp() {
         var details = Details("AP-600-840");

         // Without equipment there is no colour rendering key at all, not an empty value.
         Assert.False(details.ContainsKey(Translations.ColourRenderingIndex));
         Assert.Equal("1", details[Translations.NumberOfLamps]);
         Assert.Equal(Translations.NoEmergencyLighting, details[Translations.EmergencyLighting]);
      }

      [Fact]
      public void An_article_without_mounting_types_has_details_without_a_mounting_type() {
         var details = Details("LN-1500-865");

         // Where an article has no mounting type the key is left out, while the other details are
         // still filled in.
         Assert.False(details.ContainsKey(Translations.MountingType));
         Assert.Equal("6500 K", details[Translations.ColourTemperature]);
      }
   }
}
