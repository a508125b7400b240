/*
 * Defines the sort options offered for article result lists. Each option pairs translated display
 * text with a sort key and a direction, in the shape ArticleSorter.SortArticles consumes. The
 * first entry sorts by SortNo descending under the "order by" text. The rest come in
 * ascending/descending pairs for name, number, power, luminous flux, colour temperature and
 * luminous efficacy.
 */
using System.Collections.Generic;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;
using SortDirection = Dial.PlugIns.Models.Enums.SortOrder;

namespace Dial.PlugIns.Backend.ResultList
{
    public class ArticleSortOrder : IArticleSortOrder
    {
        /// <summary>
        /// Built once per instance. The list order is the order callers receive through SortOrder,
        /// and the first entry is the SortNo option.
        /// </summary>
        private readonly List<SortDefinition> _sortOrder = new List<SortDefinition>
        {
            new SortDefinition { DisplayText = Translations.OrderBy, SortValue = SortValue.SortNo, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.ArticleNameAscending, SortValue = SortValue.Name, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.ArticleNameDescending, SortValue = SortValue.Name, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.ArticleNumberAscending, SortValue = SortValue.Number, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.ArticleNumberDescending, SortValue = SortValue.Number, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.PowerAscending, SortValue = SortValue.Power, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.PowerDescending, SortValue = SortValue.Power, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.LuminousFluxAscending, SortValue = SortValue.Flux, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.LuminousFluxDescending, SortValue = SortValue.Flux, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.ColourTemperatureAscending, SortValue = SortValue.Cct, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.ColourTemperatureDescending, SortValue = SortValue.Cct, Order = SortDirection.Descending },
            new SortDefinition { DisplayText = Translations.LuminousEfficacyAscending, SortValue = SortValue.Efficiency, Order = SortDirection.Ascending },
            new SortDefinition { DisplayText = Translations.LuminousEfficacyDescending, SortValue = SortValue.Efficiency, Order = SortDirection.Descending }
        };

        /// <summary>
        /// Returns the instance's own list rather than a copy, so a caller that changes it changes
        /// the options for everyone holding this instance.
        /// </summary>
        public List<SortDefinition> SortOrder => _sortOrder;
    }
}
