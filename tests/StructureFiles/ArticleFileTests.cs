/*
 * Tests article files and modifications on the luminaire that LuminaireDatabase saves. A luminaire
 * is written by ArticleDeSerializer, then read back both by it and by Helper.Deserialize. An
 * Information is round-tripped through SOAP. A saved modification is applied to a freshly read
 * luminaire, and DuplicateFakeLamps is run before and after the lamp is marked absolute. Each
 * luminaire copy comes from Luminaire(), a read through a new connection.
 */
using Structure;
using StructureEnums;
using Xunit;

namespace Tests.StructureFiles {
   /// <summary>Article files (ArticleDeSerializer, Helper's formatters) and modifications of a luminaire.</summary>
   public sealed class ArticleFileTests : LuminaireDatabase {
      [Fact]
      public void An_article_file_reads_back_the_luminaire_with_and_without_the_binder() {
         var path = Path.Combine(Folder, "article.bin");
         var article = Luminaire();

         ArticleDeSerializer.Write(article, path);
         var read = ArticleDeSerializer.Read(path);
         // The same file is read a second way; both results must agree with the original on ID,
         // number, name and flux.
         var bound = (Article)Helper.Deserialize(path);

         foreach (var copy in new[] { read, bound }) {
            Assert.Equal((article.ID, "DL-200", "Downlight 200"), (copy.ID, copy.GetNumber(), copy.GetName()));
            Assert.Equal(article.GetLuminaireLuminousFlux(), copy.GetLuminaireLuminousFlux());
         }
         // A file that doesn't exist gives null rather than an exception.
         Assert.Null(Helper.Deserialize(Path.Combine(Folder, "none.bin")));
      }

      [Fact]
      public void Soap_round_trips_an_information() {
         var path = Path.Combine(Folder, "information.soap");
         Helper.SerializeSOAP(new Information("Example") { ID = 5, NumericContent = 2.5 }, path);
         var read = (Information)Helper.DeserializeSOAP(System.IO.File.ReadAllBytes(path));

         Assert.Equal((5, "Example", 2.5), (read.ID, read.Content, read.NumericContent));
      }

      [Fact]
      public void A_saved_modification_renames_the_node_it_refers_to_and_no_other() {
         var modification = new Modification { ReferenceNodeId = LampId };
         modification.LangDepInfos.Add(Text(LanguageDependentInfoTypes.Name, "LED module 840"));
         // The id returned here is used to read both the modification and its combi form back.
         var id = Dba.SaveModification(modification, false);
         var article = Luminaire();

         Dba.GetModification(id, false).ModifyArticle(article);
         // The combi read under the same id is applied to the same article after the plain one,
         // and the names must still match.
         Dba.GetModificationCombi(id, false).ModifyArticle(article);

         Assert.Equal(("LED module 840", "Downlight 200"), (article.GetDefaultLamp().GetName(0), article.GetName()));
         Assert.Equal(LuminaireType.Simple, Helper.GetLuminaireType(article));
         // Id 999 matches no node of this luminaire, so applying this modification must leave both
         // names as they are.
         var unmatched = new Modification { ReferenceNodeId = 999 };
         unmatched.LangDepInfos.Add(Text(LanguageDependentInfoTypes.Name, "Other"));
         unmatched.ModifyArticle(article);
         Assert.Equal(("LED module 840", "Downlight 200"), (article.GetDefaultLamp().GetName(0), article.GetName()));
      }

      [Fact]
      public void Only_lamps_of_absolute_photometry_are_saved_again_as_lamps_of_their_own() {
         var article = Luminaire();
         // While the lamp's photometry is relative, the call keeps the saved lamp: its id stays
         // LampId.
         article.DuplicateFakeLamps(Dba);
         Assert.Equal(LampId, article.GetDefaultLamp().ID);

         // Only this in-memory copy is marked absolute; the next call then saves the lamp anew,
         // and the new id reads back with the original name.
         article.GetDefaultLamp().LampData.IsAbsolutePhotometry = true;
         article.DuplicateFakeLamps(Dba);

         Assert.NotEqual(LampId, article.GetDefaultLamp().ID);
         Assert.Equal("LED module 830", Dba.GetLampUsingFileCache(article.GetDefaultLamp().ID).GetName(0));
      }
   }
}
