/*
 * Checks the article structure that the plug-in factories build from search-table rows.
 * Catalogue.Read returns articles, lamps, equipments, light-emitting objects, regions and groups
 * keyed by node id. The links between them run both ways: from an article to its lamps and
 * equipments, and back. The last test passes three rows straight to GroupFactory.ReadGroupElement,
 * without a catalogue, and reads the numbered slots they fill.
 */
using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Factories;
using Dial.PlugInComponents.Model;
using Optional;
using SearchTableWorksEnums;
using Xunit;

namespace Tests.PlugIns {
   public class ArticleStructureTests {
      [Fact]
      public void The_generator_builds_the_catalogue_of_a_search_table() {
         var structure = Catalogue.Read(Catalogue.Indoor);

         Assert.Equal("Indoor", structure.Database.InternalName);
         // Articles are ordered by NodeId, so the expected numbers follow node ids rather than
         // dictionary order.
         Assert.Equal(new[] { "DL-150-830", "DL-150-840-EM", "EX-100-EM", "AP-600-840", "LN-1500-865" }, structure.Articles.Values.OrderBy(a => a.NodeId).Numbers());
         Assert.Equal((6, 5, 4, 2), (structure.Lamps.Count, structure.Equipments.Count, structure.Leos.Count, structure.Regions.Count));
         Assert.Equal(new[] { "Downlights", "Emergency", "Linear", "Panels" }, structure.Groups["Group1"].Elements.Values.Select(e => e.Name).OrderBy(n => n));
         // Article 203 has exactly one mounting type, and 204 has two, in the order Recessed,
         // Surface.
         var exitSign = Assert.Single(structure.Articles[203].MountingTypes);
         Assert.Equal(("Surface", 12, 0.0, 2.2), (exitSign.MountingType, exitSign.MountingTypeId, exitSign.DefaultDistance, exitSign.MountingHeight));
         Assert.Equal(new[] { "Recessed", "Surface" }, structure.Articles[204].MountingTypes.Select(m => m.MountingType));
      }

      [Fact]
      public void Lamps_and_equipments_are_linked_to_their_articles() {
         var structure = Catalogue.Read(Catalogue.Indoor);
         var article = structure.Articles[202];

         Assert.Equal(new[] { 602, 603 }, article.Lamps.Select(l => l.NodeId));
         Assert.Equal(new[] { 702, 703 }, article.Equipments.Select(e => e.NodeId));
         var emergency = structure.Equipments[703];
         // The emergency equipment points back to its article, and lamp 603 points to both its
         // equipment and its article.
         Assert.Same(article, emergency.UsedInArticle);
         Assert.Same(structure.Lamps[603], Assert.Single(emergency.Lamps));
         Assert.Same(emergency, Assert.Single(structure.Lamps[603].UsedInEquipment));
         Assert.Same(article, Assert.Single(structure.Lamps[603].UsedInArticles));
         // The equipment's LeoId leads to a light-emitting object marked as emergency.
         Assert.True(structure.Leos[emergency.LeoId].IsEmergency);
         // A lamp row without equipment rows still belongs to its article.
         Assert.Equal(605, Assert.Single(structure.Articles[204].Lamps).NodeId);
         Assert.Empty(structure.Articles[204].Equipments);
      }

      [Fact]
      public void A_groups_picture_pdf_and_file_rows_fill_its_numbered_slots() {
         var groups = new ConcurrentDictionary<string, Group>();
         foreach (var (category, file) in new[] { (SearchCategories.AdditionalPicture1, "group.png"), (SearchCategories.AdditionalPDF2, "group.pdf"), (SearchCategories.AdditionalFile3, "group.zip") }) {
            // Each row targets Group1 with parent 11, so all three fill the same element, and the
            // category picks slot 1, 2 or 3.
            GroupFactory.ReadGroupElement(groups, new Article(), new SearchRow { ProductPart = ProductParts.Group1, Category = category, Value = Option.Some(file), NodeId = Option.Some(5), ParentId = 11 }, null);
         }

         var element = groups["Group1"].Elements[11];
         Assert.Equal(("group.png", "group.pdf", "group.zip"), (element.AdditionalPictures[1].Value, element.AdditionalPdfs[2].Value, element.AdditionalFiles[3].Value));
      }
   }
}
