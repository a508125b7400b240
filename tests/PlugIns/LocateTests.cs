/*
 * Finds the search table of each database folder below the catalogue root for a given language and
 * file format, checking the label and path returned and the failure when a folder has neither the
 * language nor a fallback for it.
 */
using Dial.PlugIns.Backend.PathFinding;
using Dial.PlugIns.Models.Enums;
using Xunit;

namespace Tests.PlugIns {
   public class LocateTests {
      [Fact]
      public void The_locator_finds_one_search_table_per_database_folder() {
         // The results are sorted by internal name so the assertions do not depend on the order in
         // which the locator returns them.
         var tables = new SearchTableLocator().GetSearchTablePaths(Catalogue.Root, 1033, SearchTableFileFormats.Xml).OrderBy(t => t.DatabaseInternalName).ToList();

         Assert.Equal(new[] { "Indoor", "Outdoor" }, tables.Select(t => t.DatabaseInternalName));
         // The Indoor folder has the language asked for; Outdoor is versioned (DataVersion 2) and
         // has only the 2057 table and the neutral label.
         Assert.Equal(("Indoor luminaires", Path.Combine(Catalogue.Root, "Indoor", "SearchTable(1033).xml")), (tables[0].DatabaseLabel, tables[0].SearchTablePath));
         // The Outdoor path goes through its 2 subfolder and uses the 2057 table, because that
         // folder has no 1033 table.
         Assert.Equal(("Outdoor luminaires", Path.Combine(Catalogue.Root, "Outdoor", "2", "SearchTable(2057).xml")), (tables[1].DatabaseLabel, tables[1].SearchTablePath));
      }

      [Fact]
      public void A_folder_without_the_language_or_its_fallbacks_fails_the_whole_search() {
         // With 1031 one folder has no usable table, and the whole call throws instead of leaving
         // that folder out.
         Assert.Throws<FileNotFoundException>(() => new SearchTableLocator().GetSearchTablePaths(Catalogue.Root, 1031, SearchTableFileFormats.Xml));
      }
   }
}
