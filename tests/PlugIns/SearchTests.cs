/*
 * Runs the search backend on the five indoor catalogue articles: the options offered, filtering by
 * SearchCriteria, text search, sort orders and conversion to result-list rows. A static list holds
 * the articles for most tests, and Filter returns the numbers of the articles that pass in list
 * order. The last test checks that every option or range offered finds exactly the articles that
 * carry it.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Backend.ArticleSearch;
using Dial.PlugIns.Backend.ArticleSearch.Filter;
using Dial.PlugIns.Backend.ArticleSearch.Queries;
using Dial.PlugIns.Backend.DataCorrection;
using Dial.PlugIns.Backend.ResultList;
using Dial.PlugIns.Models.Enums;
using Dial.PlugIns.Models.Filter;
using Dial.PlugIns.Models.Queries;
using Xunit;

namespace Tests.PlugIns {
   public class SearchTests {
      /// <summary>
      /// The list is read once and shared; a test that changes articles, as the data correction
      /// does, reads its own copy.
      /// </summary>
      private static readonly List<Article> Articles = Catalogue.Articles();

      private static string[] Filter(SearchCriteria criteria) => new FilterService().FilterArticles(Articles, criteria).Numbers();

      [Fact]
      public void A_search_offers_options_filters_searches_sorts_and_lists() {
         var articles = Catalogue.Articles();
         // Correction changes the articles in place, which is why it runs on this local copy and
         // not on the shared list.
         new DataCorrector().CorrectArticleInfos(articles);

         var options = new StandardProductInformationProvider().GetProductInformation(articles);
         // Empty criteria keep every article, and the text search then keeps only the downlights.
         var found = new TextSearch().SearchByText(new FilterService().FilterArticles(articles, new SearchCriteria()), "downlight");
         var rows = new ArticleSorter().SortArticles(found, new ArticleSortOrder().SortOrder[0]).Select(new ArticleToResultListArticleConverter().ConvertArticle).ToList();

         Assert.Equal(new[] { "G13", Translations.NoSocket }, options.Sockets);
         Assert.Equal(new[] { "Recessed", "Surface" }, options.MountingTypes);
         Assert.Equal((3000, 6500), (options.ColorTemperatures.Min, options.ColorTemperatures.Max));
         Assert.Equal(new[] { "DL-150-830", "DL-150-840-EM" }, rows.Select(r => r.ArticleNumber));
         // Efficacy is flux over power: 1850 lm divided by 18.5 W gives 100 lm/W.
         Assert.Equal(("18.5 W", "1850 lm", "3000 K", "100 lm/W", "170x170x90 mm"), (rows[0].Power, rows[0].Flux, rows[0].Cct, rows[0].Efficacy, rows[0].Dimensions));
         Assert.Equal(EmergencyLightingProperty.Combined, rows[1].EmergencyLightingProperty);
      }

      [Fact]
      public void A_range_filter_keeps_the_articles_within_its_bounds() {
         // The total power range 19 to 30 keeps two articles, in list order.
         Assert.Equal(new[] { "DL-150-840-EM", "AP-600-840" }, Filter(new SearchCriteria { TotalPower = new Range<double>(19, 30) }));
         // A bound left open is no bound: the lamp flux filter with its maximum left open keeps what a far maximum keeps.
         var farMaximum = Filter(new SearchCriteria { LampFlux = new Range<double>(1000, 1e9) });
         Assert.NotEmpty(farMaximum);
         // A null maximum must keep the same articles as the far maximum of 1e9.
         Assert.Equal(farMaximum, Filter(new SearchCriteria { LampFlux = new Range<double>(1000, null) }));
      }

      [Fact]
      public void A_list_filter_keeps_the_articles_with_one_selected_value() {
         // A list filter keeps an article matching any of the selected values, so Surface or
         // Pendant gives two articles.
         Assert.Equal(new[] { "EX-100-EM", "AP-600-840" }, Filter(new SearchCriteria { MountingType = ["Surface", "Pendant"] }));
      }

      [Fact]
      public void The_emergency_filter_counts_an_article_without_leos_as_no_emergency_lighting() {
         Assert.Equal(new[] { "DL-150-830", "AP-600-840", "LN-1500-865" }, Filter(new SearchCriteria { EmergencyLightingProperties = [EmergencyLightingProperty.NoEmergencyLighting] }));
         // Asking for Combined together with Emergency keeps the articles that have either
         // property.
         Assert.Equal(new[] { "DL-150-840-EM", "EX-100-EM" }, Filter(new SearchCriteria { EmergencyLightingProperties = [EmergencyLightingProperty.Combined, EmergencyLightingProperty.Emergency] }));
      }

      [Fact]
      public void The_light_colour_filter_keeps_the_articles_with_a_lamp_of_that_colour() {
         Assert.Equal(new[] { "EX-100-EM", "LN-1500-865" }, Filter(new SearchCriteria { CalculatedLightColour = [CalculatedLightColour.DaylightWhite] }));
      }

      [Theory]
      [InlineData("safe", "DL-150-840-EM")]
      [InlineData("ln-1500", "LN-1500-865")]
      [InlineData("Grid Ceilings", "AP-600-840")]
      public void Text_search_matches_name_number_or_description(string text, string number) {
         // Matching ignores case, so safe finds the article whose text contains Safety and ln-1500
         // finds number LN-1500-865.
         Assert.Equal(new[] { number }, new TextSearch().SearchByText(Articles, text).Numbers());
      }

      [Theory]
      [InlineData(0, "LN AP DL830 DL840 EX")]
      [InlineData(1, "DL830 DL840 EX LN AP")]
      [InlineData(2, "AP LN EX DL840 DL830")]
      [InlineData(3, "AP DL830 DL840 EX LN")]
      [InlineData(4, "LN EX DL840 DL830 AP")]
      [InlineData(5, "EX DL830 DL840 AP LN")]
      [InlineData(6, "LN AP DL840 DL830 EX")]
      [InlineData(7, "EX DL840 DL830 AP LN")]
      [InlineData(8, "LN AP DL830 DL840 EX")]
      [InlineData(9, "AP DL830 DL840 EX LN")]
      [InlineData(10, "LN EX DL840 DL830 AP")]
      [InlineData(11, "EX DL840 DL830 LN AP")]
      [InlineData(12, "AP LN DL830 DL840 EX")]
      public void Each_sort_order_sorts_by_its_value(int choice, string expected) {
         // The short names keep the expected orders readable; each string lists all five articles.
         var names = new Dictionary<string, string> { ["DL-150-830"] = "DL830", ["DL-150-840-EM"] = "DL840", ["EX-100-EM"] = "EX", ["AP-600-840"] = "AP", ["LN-1500-865"] = "LN" };

         // The choice indexes the list of sort orders, giving thirteen orders for 0 to 12.
         var sorted = new ArticleSorter().SortArticles(Articles, new ArticleSortOrder().SortOrder[choice]);

         Assert.Equal(expected, string.Join(" ", sorted.Select(a => names[a.Number])));
      }

      [Fact]
      public void Each_option_offered_finds_the_articles_that_carry_it() {
         var provider = new StandardProductInformationProvider();
         var all = provider.GetProductInformation(Articles);
         // Each article's own options come from running the provider on a one-element list.
         var own = Articles.ToDictionary(a => a, a => provider.GetProductInformation([a]));

         void Check<T>(Func<SearchPossibilities, IEnumerable<T>> offered, Func<T, SearchCriteria> criteria) {
            foreach (var option in offered(all)) {
               // The carriers of an option are the articles whose own options include it, kept in
               // list order so they can be compared with the filter's output.
               var carriers = Articles.Where(a => offered(own[a]).Contains(option)).Numbers();
               Assert.Equal(carriers, Filter(criteria(option)));
            }
         }

         Check(o => o.Regions, v => new SearchCriteria { Region = v });
         Check(o => o.Group1Names, v => new SearchCriteria { Group1 = [v] });
         Check(o => o.Group2Names, v => new SearchCriteria { Group2 = [v] });
         Check(o => o.ProductTypes, v => new SearchCriteria { ProductType = [v] });
         Check(o => o.Applications, v => new SearchCriteria { Application = [v] });
         Check(o => o.MountingTypes, v => new SearchCriteria { MountingType = [v] });
         Check(o => o.LampTypes, v => new SearchCriteria { LampType = [v] });
         Check(o => o.Sockets, v => new SearchCriteria { Socket = [v] });
         Check(o => o.LightColours, v => new SearchCriteria { LightColour = v });
         Check(o => o.CalculatedLightColours.Keys, v => new SearchCriteria { CalculatedLightColour = [v] });
         Check(o => o.LightDistributions, v => new SearchCriteria { DcLightDistribution = [v] });
         Check(o => o.LightDistributionTypes, v => new SearchCriteria { LightDistributionType = [v] });
         Check(o => o.Shapes, v => new SearchCriteria { Shape = [v] });
         Check(o => o.Ip, v => new SearchCriteria { Ip = v });
         Check(o => o.Labels, v => new SearchCriteria { Label = [v] });
         Check(o => o.EmergencyLighting.Keys, v => new SearchCriteria { EmergencyLightingProperties = [v] });
         Check(o => o.EmergencyPowerSupplies, v => new SearchCriteria { EmergencyPowerSupply = [v] });

         void CheckRange<T>(Func<SearchPossibilities, T> offered, Func<T, SearchCriteria> criteria) {
            // The range taken over all articles must keep every article, and each article's own
            // range must keep at least that article.
            Assert.Equal(Articles.Numbers(), Filter(criteria(offered(all))));
            foreach (var article in Articles) {
               Assert.Contains(article.Number, Filter(criteria(offered(own[article]))));
            }
         }

         CheckRange(o => o.TotalPower, v => new SearchCriteria { TotalPower = v });
         CheckRange(o => o.LampPower, v => new SearchCriteria { LampPower = v });
         CheckRange(o => o.TotalFlux, v => new SearchCriteria { TotalFlux = v });
         CheckRange(o => o.LampFlux, v => new SearchCriteria { LampFlux = v });
         CheckRange(o => o.Efficacy, v => new SearchCriteria { Efficacy = v });
         // Colour temperatures are offered with a Min and a Max and are passed to the filter as a
         // non-generic Range built from them.
         CheckRange(o => o.ColorTemperatures, v => new SearchCriteria { ColourTemperature = new Dial.PlugIns.Models.Filter.Range(v.Min, v.Max) });
      }
   }
}
