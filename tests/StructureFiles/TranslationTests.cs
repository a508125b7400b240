/*
 * Tests the translation CSV and LdiTableHelper on the shared luminaire database. An export writes
 * a grid from TranslationTable to CSV, and the test edits the file as text. Import then passes the
 * file and a grid to Helper.ImportCSV and saves each returned TranslationChange. Texts() taken
 * before and after shows exactly which database texts changed, and the grid's language columns
 * decide which CSV languages the import considers.
 */
using Structure;
using StructureEnums;
using Xunit;
using File = System.IO.File;

namespace Tests.StructureFiles {
   /// <summary>The translation CSV (Helper.ExportCSV / ImportCSV) and LdiTableHelper over a database's texts.</summary>
   public sealed class TranslationTests : LuminaireDatabase {
      [Fact]
      public void A_csv_export_then_import_with_one_changed_text_changes_that_text_only() {
         var csv = Path.Combine(Folder, "texts.csv");
         Helper.ExportCSV(csv, TranslationTable(), Database, true);
         var before = Texts();
         // Values are quoted, so only a cell whose whole content is "Downlight 200" is replaced.
         File.WriteAllText(csv, File.ReadAllText(csv).Replace("\"Downlight 200\"", "\"Downlight 200 LED\""));

         var changes = Import(csv, TranslationTable(), true);

         Assert.Equal("Downlight 200 LED", Assert.Single(changes).NewValue);
         // Every text ending in "=Downlight 200" gains " LED"; all others keep their content and
         // order.
         Assert.Equal(before.Select(t => t.EndsWith("=Downlight 200") ? t + " LED" : t), Texts());
      }

      [Fact]
      public void Without_overwrite_only_empty_texts_are_taken_and_new_language_columns_need_the_language_in_the_grid() {
         var csv = Path.Combine(Folder, "texts.csv");
         // Language 7 added to the grid gives the CSV an empty column for it.
         Helper.ExportCSV(csv, TranslationTable(7), Database, false);
         var lines = File.ReadAllLines(csv);
         // Targets the name cell followed by an empty language-7 cell: the existing name becomes
         // "Downlight 2" and language 7 is filled.
         File.WriteAllLines(csv, lines.Select(l => l.Replace("\"Downlight 200\";\"\";", "\"Downlight 2\";\"Einbauleuchte\";")));

         // Without language 7 in the grid its column is not taken, and without overwrite the
         // changed name isn't either, so nothing changes.
         Assert.Empty(Import(csv, TranslationTable(), false));
         var change = Assert.Single(Import(csv, TranslationTable(7), false));

         // The one change fills the empty cell: no old value, the new text in language 7.
         Assert.Equal((7, null, "Einbauleuchte"), (change.LanguageId, change.OldValue, change.NewValue));
         Assert.Equal("Downlight 200", Luminaire().GetName(0));
         Assert.Equal("Einbauleuchte", Luminaire().GetName(7));
      }

      [Fact]
      public void Missing_and_empty_translations_are_found_per_language_deleted_and_filled_from_the_template() {
         var name = Luminaire().LangDepInfos.First(t => t.Content == "Downlight 200");
         // Stores an empty language-7 translation of the luminaire name, so language 7 counts as
         // both incomplete and empty.
         Dba.SaveLanguageDependentInformation(new LanguageDependentInformation { ID = name.ID, LangID = 7, DialDefined = 1, InformationTypeID = name.InformationTypeID, Content = "" });
         var languages = new List<int> { 7, 9 };

         LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.LanguageDependentInformation, languages, Dba, out var missing);
         LdiTableHelper.HasTableEmptyTranslations(languages, Dba, out var empty);
         Assert.Equal(new[] { 7, 9 }, missing);
         Assert.Equal(new[] { 7, 9 }, empty);
         // The one empty text is deleted; filling from language 0 then returns 8 for this
         // database.
         Assert.Equal(1, LdiTableHelper.DeleteEmptyTranslations(languages, Dba));
         Assert.Equal(8, LdiTableHelper.FillLanguageDependentInfos(languages, 0, Dba));

         Assert.Equal(0, LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.LanguageDependentInformation, languages, Dba, out _));
         // Language 9 now carries the language-0 name.
         Assert.Equal("Downlight 200", Luminaire().GetName(9));
      }

      [Fact]
      public void A_search_criteria_line_translates_the_value_it_names_and_lines_without_translation_or_language_are_refused() {
         var criterion = Dba.CreateNewNode((int)NodeTypes.DesignCategory, (int)NodeSubTypes.DCIP, "IP");
         // The new criterion node is linked under node 2, and its value text below it.
         Dba.CreateLink(2, TableNames.Node, criterion, TableNames.Node);
         var value = new LanguageDependentInformation { ID = Dba.GetNextFreeID("LanguageDependentInfo"), DialDefined = 1, InformationTypeID = (int)InformationTypes.DialuxID, Content = "IP65" };
         Dba.SaveLanguageDependentInformation(value);
         Dba.CreateLink(criterion, TableNames.Node, value.ID, TableNames.LanguageDependentInfo);

         // Four lines: a lowercase value, a value with no stored text, a line without translation
         // and one whose language isn't a number.
         var updated = LdiTableHelper.UpdateSearchCriteriaFromText(string.Join("\n", "DCIP;ip65;7;IP65 (de)", "DCIP;IP20;7;IP20 (de)", "DCIP;IP65;7", "DCIP;IP65;x;IP65"), Dba);

         // The count is 2; only IP65 gets a language-7 text, matched though written "ip65", and no
         // IP20 text is created.
         Assert.Equal(2, updated);
         Assert.Equal("IP65 (de)", Dba.GetLanguageDependentInformation(value.ID, 7).Content);
         Assert.DoesNotContain(Texts(), t => t.Contains("IP20"));
         // A criterion name that doesn't exist is refused with ArgumentException.
         Assert.Throws<ArgumentException>(() => LdiTableHelper.UpdateSearchCriteriaFromText("NoCriterion;IP65;7;x", Dba));
      }

      /// <summary>ImportCSV, then the changes saved as the example's translations-import saves them.</summary>
      private List<TranslationChange> Import(string csv, System.Data.DataTable table, bool overwrite) {
         var changes = Helper.ImportCSV(csv, table, false, overwrite);
         foreach (var change in changes) {
            var text = new LanguageDependentInformation { ID = change.Id, LangID = change.LanguageId, DialDefined = change.DialDefined, InformationTypeID = change.TypeId, Content = change.NewValue };
            // When no text exists for that id and language, the update returns false and the text
            // is saved as new, as for a first language-7 translation.
            if (!Dba.UpdateLanguageDependentInfo(text)) {
               Dba.SaveLanguageDependentInformation(text);
            }
         }
         return changes;
      }
   }
}
