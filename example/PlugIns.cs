/*
 * Turns a search table into articles and runs the host's lookups on them from the command line.
 * BuildStructure reads the table and blocks until the generator signals completion or error;
 * Articles, Search and Details all start from its result. Search and Details pass the list through
 * DataCorrector before anything else reads it. Search then narrows the list with criteria that
 * Criteria fills by reflection, optionally narrows it again by text, and orders it with the
 * definition SortDefinition picks. CatalogueConfig and Locate work on files alone.
 */
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using Dial.PlugInComponents;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Backend.ArticleDetails;
using Dial.PlugIns.Backend.ArticleSearch;
using Dial.PlugIns.Backend.ArticleSearch.Filter;
using Dial.PlugIns.Backend.ArticleSearch.Queries;
using Dial.PlugIns.Backend.Configuration;
using Dial.PlugIns.Backend.DataCorrection;
using Dial.PlugIns.Backend.PathFinding;
using Dial.PlugIns.Backend.ResultList;
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;
using Dial.PlugIns.Models.Exceptions;
using Dial.PlugIns.Models.Filter;
using Dial.PlugIns.Models.Queries;
using CriteriaRange = Dial.PlugIns.Models.Filter.Range;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Builds the article structure of a search table (017) and prints what it holds: the counts
      /// of every collection and, per article, its number, name, lamps and mounting types.
      /// </summary>
      private static void Articles(string[] args) {
         // Blocks until the table is fully read; a read error surfaces here as the original
         // exception.
         var structure = BuildStructure(args[0]);
         Console.WriteLine($"Database:         {structure.Database.Label} ({structure.Database.InternalName})");
         Console.WriteLine($"Manufacturer:     {structure.ManufacturerInfos.Url}");
         Console.WriteLine($"Articles:         {structure.Articles.Count}");
         Console.WriteLine($"Lamps:            {structure.Lamps.Count}");
         Console.WriteLine($"Equipments:       {structure.Equipments.Count}");
         Console.WriteLine($"Leos:             {structure.Leos.Count} ({structure.Leos.Values.Count(l => l.IsEmergency)} emergency)");
         Console.WriteLine($"Regions:          {structure.Regions.Count}");
         // Elements are summed across all groups, so the figure in parentheses is a total, not a
         // per-group count.
         Console.WriteLine($"Groups:           {structure.Groups.Count} ({structure.Groups.Values.Sum(g => g.Elements.Count)} elements)");
         Console.WriteLine($"Modules:          {structure.Modules.Count}, channels: {structure.Channels.Count}");
         Console.WriteLine($"Accessories:      {structure.Accessories.Count}, combinations: {structure.AccessoryCombis.Count}");
         // Ordering by NodeId gives the same listing on each run, whatever order the dictionary
         // enumerates in.
         foreach (var article in structure.Articles.Values.OrderBy(a => a.NodeId)) {
            Console.WriteLine($"{article.Number,-16}{article.Name}");
            // Power is formatted with the invariant culture, so a value such as 35.5 always prints
            // with a point.
            Console.WriteLine($"   lamps:    {string.Join("; ", article.Lamps.Select(l => $"{l.Name} ({l.ColorTemperature} K, {l.Power.ToString(CultureInfo.InvariantCulture)} W)"))}");
            Console.WriteLine($"   mounting: {string.Join("; ", article.MountingTypes.Select(m => m.MountingType))}");
         }
      }

      /// <summary>
      /// Reads a catalogue configuration (018) and prints it localized for a language id (default
      /// 1033); a missing mandatory field prints its exception's message.
      /// </summary>
      private static void CatalogueConfig(string[] args) {
         var lcid = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 1033;
         var reader = new ConfigurationReader();
         LocalizedConfiguration configuration;
         try {
            // Reading and localizing both sit inside the try, so a missing field or a missing
            // language from either step ends in the same printed message.
            configuration = reader.LocalizeConfiguration(reader.ReadConfiguration(args[0]), lcid);
         }
         catch (Exception e) when (e is ConfigurationFieldMissingException or LanguageMissingException) {
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            return;
         }
         Console.WriteLine($"Language:         {lcid}");
         // Every public property of LocalizedConfiguration is printed by reflection, so a property
         // added there appears here with no change.
         foreach (var property in typeof(LocalizedConfiguration).GetProperties()) {
            var value = property.GetValue(configuration);
            // Strings are IEnumerable of char and are excluded, or a name would print as its
            // letters joined by commas; a list of "A" and "B" prints as "A, B".
            var text = value is IEnumerable list and not string ? string.Join(", ", list.Cast<object>()) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(text)) {
               Console.WriteLine($"{property.Name + ":",-34}{text}");
            }
         }
      }

      /// <summary>
      /// Finds the search tables under a data root (018): one per database folder, in a language
      /// (default 1033, else 2057, else 0) and format (xml or zip).
      /// </summary>
      private static void Locate(string[] args) {
         var lcid = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 1033;
         // The format name is matched ignoring case, so "xml" selects Xml; an unknown name makes
         // Enum.Parse throw before any folder is searched.
         var format = args.Length > 2 ? (SearchTableFileFormats)Enum.Parse(typeof(SearchTableFileFormats), args[2], true) : SearchTableFileFormats.Xml;
         List<SearchTableLocationInformation> tables;
         try {
            tables = new SearchTableLocator().GetSearchTablePaths(args[0], lcid, format);
         }
         catch (FileNotFoundException e) {
            Console.WriteLine($"{e.Message} ({lcid}, 2057 or 0, {format}) in every database folder of {args[0]}");
            return;
         }
         foreach (var table in tables) {
            Console.WriteLine($"{table.DatabaseInternalName,-12}{table.DatabaseLabel,-24}{table.SearchTablePath}");
         }
         Console.WriteLine($"Search tables:    {tables.Count}");
      }

      /// <summary>
      /// The search a host runs (017, 018): structure, data correction, the search options offered,
      /// then filter, text search, sort order and result rows. Filters are SearchCriteria property
      /// names: a list takes one value per --filter, a range takes min..max (either side may be
      /// empty), enums take member names. The sort order is a SortValue name with :asc or :desc.
      /// </summary>
      private static void Search(string[] args) {
         var filters = new List<string>();
         string text = null, sort = null;
         // args[0] is the table path, so options start at 1; each option takes the next argument
         // as its value by advancing i, so that value is never read as an option.
         for (var i = 1; i < args.Length; i++) {
            switch (args[i]) {
               case "--text": text = args[++i]; break;
               case "--filter": filters.Add(args[++i]); break;
               case "--sort": sort = args[++i]; break;
               // An unknown argument stops the command before the table is read.
               default: throw new ArgumentException($"unknown argument {args[i]}");
            }
         }

         // Ordering by NodeId fixes the order in which the filter, text search and sorter receive
         // the articles.
         var articles = BuildStructure(args[0]).Articles.Values.OrderBy(a => a.NodeId).ToList();
         // Correction runs before the options are gathered and the filter is applied, so both work
         // on the list as it stands after correction.
         new DataCorrector().CorrectArticleInfos(articles);
         // Options are gathered from the whole list, not from the filtered result.
         PrintSearchOptions(new StandardProductInformationProvider().GetProductInformation(articles));

         var found = new FilterService().FilterArticles(articles, Criteria(filters));
         if (text != null) {
            // Text search only narrows what the filter kept.
            found = new TextSearch().SearchByText(found, text);
         }
         var order = SortDefinition(sort);
         found = new ArticleSorter().SortArticles(found, order);

         Console.WriteLine($"Sorted by:        {order.DisplayText} ({order.SortValue}, {order.Order})");
         Console.WriteLine($"Found:            {found.Count} of {articles.Count}");
         var converter = new ArticleToResultListArticleConverter();
         foreach (var row in found.Select(converter.ConvertArticle)) {
            Console.WriteLine($"{row.ArticleNumber,-16}{row.ArticleName,-22}{row.Power,-9}{row.Flux,-10}{row.Cct,-9}{row.Efficacy,-13}{row.Dimensions,-18}{row.EmergencyLightingProperty}");
         }
      }

      /// <summary>
      /// Prints the details of one article (018) as label and value; with a configuration the
      /// configured group names are shown too. The language is the one in the table's file name.
      /// </summary>
      private static void Details(string[] args) {
         // No ordering here: with duplicate numbers, FirstOrDefault takes whichever one the
         // dictionary yields first.
         var articles = BuildStructure(args[0]).Articles.Values.ToList();
         new DataCorrector().CorrectArticleInfos(articles);
         var article = articles.FirstOrDefault(a => a.Number == args[1]);
         if (article == null) {
            Console.WriteLine($"No article {args[1]} in {args[0]}");
            return;
         }
         // Without a configuration file, an empty LocalizedConfiguration is passed instead of
         // null.
         var configuration = new LocalizedConfiguration();
         if (args.Length > 2) {
            var reader = new ConfigurationReader();
            // The language is the digits in parentheses in the file name: a table named
            // "Search(2057).xml" gives 2057, while a name without them gives an empty group and
            // int.Parse throws FormatException.
            var lcid = int.Parse(Regex.Match(Path.GetFileName(args[0]), @"\((\d+)\)").Groups[1].Value, CultureInfo.InvariantCulture);
            configuration = reader.LocalizeConfiguration(reader.ReadConfiguration(args[2]), lcid);
         }
         Console.WriteLine($"{article.Number}  {article.Name}");
         foreach (var detail in new ArticleDetailsGenerator().GetArticleDetails(article, configuration)) {
            Console.WriteLine($"   {detail.Key + ":",-30}{detail.Value}");
         }
      }

      /// <summary>Reads a search table into the article structure and waits for the generator to finish.</summary>
      private static ArticleStructureGenerator BuildStructure(string path) {
         var structure = new ArticleStructureGenerator(path);
         using var finished = new ManualResetEventSlim();
         Exception error = null;
         structure.StructureCreated += finished.Set;
         // The error handler also sets the event; otherwise the wait below would never return
         // after a failure.
         structure.OnError += e => {
            error = e;
            finished.Set();
         };
         // Reading starts only after both handlers are attached, so an event raised at once is not
         // missed.
         structure.ReadArticles();
         // The wait has no timeout; it ends only when one of the two events fires.
         finished.Wait();
         if (error != null) {
            // Capture and Throw rethrow the generator's exception with its original stack trace
            // instead of wrapping it.
            ExceptionDispatchInfo.Capture(error).Throw();
         }
         return structure;
      }

      /// <summary>
      /// Each filter is "Property=value", split at the first '=' only, so "Name=a=b" sets Name to
      /// "a=b"; the property name is matched ignoring case, and a filter with no '=' gets an empty
      /// value.
      /// </summary>
      private static SearchCriteria Criteria(IEnumerable<string> filters) {
         var criteria = new SearchCriteria();
         foreach (var filter in filters) {
            var parts = filter.Split(new[] { '=' }, 2);
            var property = typeof(SearchCriteria).GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
               ?? throw new ArgumentException($"unknown filter {parts[0]}");
            var type = property.PropertyType;
            var value = parts.Length > 1 ? parts[1] : string.Empty;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
               // An existing list is reused, so repeating --filter for one list property adds
               // values rather than replacing them; a null list is created first.
               var list = (IList)(property.GetValue(criteria) ?? Activator.CreateInstance(type));
               list.Add(Parse(type.GetGenericArguments()[0], value));
               property.SetValue(criteria, list);
            }
            else if (type == typeof(CriteriaRange) || type == typeof(Range<double>)) {
               // Ranges split at "..": "10..20" gives 10 and 20, "..20" gives no minimum and 20,
               // "10.." gives 10 and no maximum, and a single "15" is used for both bounds.
               var bounds = value.Split(new[] { ".." }, StringSplitOptions.None);
               double? Bound(string t) => string.IsNullOrEmpty(t) ? null : double.Parse(t, CultureInfo.InvariantCulture);
               var (min, max) = (Bound(bounds[0]), Bound(bounds.Length > 1 ? bounds[1] : bounds[0]));
               // CriteriaRange takes int? bounds, so the cast truncates a fractional bound: "2.7"
               // becomes 2.
               property.SetValue(criteria, type == typeof(CriteriaRange)
                  ? new CriteriaRange((int?)min, (int?)max)
                  : new Range<double>(min, max));
            }
            else {
               // Any other property takes a single parsed value, which replaces an earlier one.
               property.SetValue(criteria, Parse(type, value));
            }
         }
         return criteria;
      }

      /// <summary>
      /// Enum values are matched by member name ignoring case; other types go through
      /// Convert.ChangeType with the invariant culture, so decimals use a point.
      /// </summary>
      private static object Parse(Type type, string text) =>
         type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

      /// <summary>The sort choice the host offers (ArticleSortOrder) for "Value[:asc|:desc]"; none gives the first, the default.</summary>
      private static SortDefinition SortDefinition(string sort) {
         var choices = new ArticleSortOrder().SortOrder;
         if (sort == null) {
            return choices[0];
         }
         // "Value:desc" splits into a SortValue name and an order; any suffix starting with "desc"
         // is descending, anything else ascending.
         var parts = sort.Split(':');
         var value = (SortValue)Enum.Parse(typeof(SortValue), parts[0], true);
         var order = parts.Length > 1 && parts[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase) ? SortOrder.Descending : SortOrder.Ascending;
         // Without a suffix the order is ignored and the first offered choice for that value wins;
         // a combination that is not offered throws, listing the choices.
         return choices.FirstOrDefault(c => c.SortValue == value && (parts.Length == 1 || c.Order == order))
            ?? throw new ArgumentException($"no sort order {sort}; offered: {string.Join(", ", choices.Select(c => $"{c.SortValue}:{c.Order}"))}");
      }

      private static void PrintSearchOptions(SearchPossibilities options) {
         static string RangeText<T>(Range<T> r) where T : struct => Invariant($"{r.Min}..{r.Max}");
         // A line is printed only when the joined text is not empty, so options with no values are
         // left out.
         void Line(string label, IEnumerable values) {
            var text = string.Join(" | ", values.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            if (text.Length > 0) {
               Console.WriteLine($"{label + ":",-29}{text}");
            }
         }
         Console.WriteLine("Search options (by filter name)");
         Line("Region", options.Regions);
         // Group name lists are found by reflection on names such as Group1Names and are labelled
         // without "Names", for example Group1.
         foreach (var property in typeof(SearchPossibilities).GetProperties().Where(p => Regex.IsMatch(p.Name, @"^Group\d+Names$"))) {
            Line(property.Name.Replace("Names", string.Empty), (IEnumerable)property.GetValue(options));
         }
         Line("ProductType", options.ProductTypes);
         Line("Application", options.Applications);
         Line("MountingType", options.MountingTypes);
         Line("LampType", options.LampTypes);
         Line("Socket", options.Sockets);
         Line("LightColour", options.LightColours);
         Line("CalculatedLightColour", options.CalculatedLightColours.Select(c => $"{c.Key} ({c.Value})"));
         Line("ColourTemperature", new[] { RangeText(options.ColorTemperatures) });
         Line("Cri", new[] { options.ColorRenderingIndex });
         Line("TotalPower", new[] { RangeText(options.TotalPower) });
         Line("LampPower", new[] { RangeText(options.LampPower) });
         Line("TotalFlux", new[] { RangeText(options.TotalFlux) });
         Line("LampFlux", new[] { RangeText(options.LampFlux) });
         Line("Efficacy", new[] { RangeText(options.Efficacy) });
         Line("Length (m)", new[] { RangeText(options.Length) });
         Line("Width (m)", new[] { RangeText(options.Width) });
         Line("Height (m)", new[] { RangeText(options.Height) });
         Line("DcLightDistribution", options.LightDistributions);
         Line("LightDistributionType", options.LightDistributionTypes);
         Line("Shape", options.Shapes);
         Line("Ip", options.Ip);
         Line("Ik", options.Ik);
         Line("Label", options.Labels);
         Line("EmergencyLightingProperties", options.EmergencyLighting.Select(e => $"{e.Key} ({e.Value})"));
         Line("EmergencyPowerSupply", options.EmergencyPowerSupplies);
      }
   }
}
