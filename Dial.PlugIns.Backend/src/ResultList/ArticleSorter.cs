/*
 * Sorts articles in two passes. The first pass is a fixed standard order: name, number, power,
 * flux, colour temperature and efficacy, all ascending. The second pass re-sorts by the chosen key
 * and direction. LINQ ordering is stable, so articles that tie on the chosen key keep their
 * standard order.
 */
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;
using System.Collections.Generic;
using System.Linq;
using Article = Dial.PlugInComponents.Model.Article;

namespace Dial.PlugIns.Backend.ResultList
{
    public class ArticleSorter
    {
        /// <summary>
        /// Always returns a new list and leaves the input list unchanged. Any direction other than
        /// Ascending is treated as descending.
        /// </summary>
        public List<Article> SortArticles(List<Article> articles, SortDefinition sortDefinition)
        {
            var sortValue = sortDefinition.SortValue;
            var sortOrder = sortDefinition.Order;
            articles = PerformStandardSorting(articles);
            if (sortOrder == SortOrder.Ascending)
            {
                return SortAscending(articles, sortValue);
            }

            return SortDescending(articles, sortValue);
        }

        private List<Article> SortAscending(List<Article> articles, SortValue sortValue)
        {
            switch (sortValue)
            {
                case SortValue.Name:
                    // The standard pass already orders by name ascending, so the list is returned
                    // as it is.
                    return articles;
                case SortValue.Number:
                    return articles.OrderBy(a => a.Number).ToList();
                case SortValue.Power:
                    return articles.OrderBy(a => a.Power).ToList();
                case SortValue.Flux:
                    return articles.OrderBy(a => a.Flux).ToList();
                case SortValue.Cct:
                    return articles.OrderBy(a => GetCct(a)).ToList();
                case SortValue.Efficiency:
                    return articles.OrderBy(a => GetEfficacy(a)).ToList();
                case SortValue.SortNo:
                    return articles.OrderBy(a => a.SortNo).ToList();
                // Keys without a case keep only the standard order.
                default:
                    return articles;
            }
        }

        private List<Article> SortDescending(List<Article> articles, SortValue sortValue)
        {
            switch (sortValue)
            {
                case SortValue.Name:
                    // Only the name is reversed; articles with the same name stay in ascending
                    // number, power and later keys from the standard pass.
                    return articles.OrderByDescending(a => a.Name).ToList();
                case SortValue.Number:
                    return articles.OrderByDescending(a => a.Number).ToList();
                case SortValue.Power:
                    return articles.OrderByDescending(a => a.Power).ToList();
                case SortValue.Flux:
                    return articles.OrderByDescending(a => a.Flux).ToList();
                case SortValue.Cct:
                    return articles.OrderByDescending(a => GetCct(a)).ToList();
                case SortValue.Efficiency:
                    return articles.OrderByDescending(a => GetEfficacy(a)).ToList();
                case SortValue.SortNo:
                    return articles.OrderByDescending(a => a.SortNo).ToList();
                default:
                    return articles;
            }
        }

        private static List<Article> PerformStandardSorting(List<Article> articles)
        {
            return articles
                .OrderBy(a => a.Name)
                .ThenBy(a => a.Number)
                .ThenBy(a => a.Power)
                .ThenBy(a => a.Flux)
                .ThenBy(GetCct)
                .ThenBy(GetEfficacy)
                .ToList();
        }

        /// <summary>
        /// Takes the colour temperature of the first lamp of the first equipment. Missing equipment
        /// or lamps, non-integer text (for example a range such as "2700-6500") or a value of 0 or
        /// less all give 0, so those articles sort first when ascending.
        /// </summary>
        private static double GetCct(Article article)
        {
            // The comparison with true also covers null anywhere in the chain.
            var articleEquipments = article?.Equipments?.FirstOrDefault()?.Lamps?.Any() == true;

            if (articleEquipments)
            {
                var isValidColourTemperature = int.TryParse(article.Equipments[0].Lamps[0].ColorTemperature, out var parsedColourTemperature) && parsedColourTemperature > 0;

                if (isValidColourTemperature)
                {
                    return parsedColourTemperature;
                }
            }

            return 0;
        }

        /// <summary>
        /// Flux per watt rounded to one decimal place, for example 1200 over 10 gives 120. Power of
        /// 0 or less gives 0. Values that differ only past the first decimal tie and keep the
        /// standard order.
        /// </summary>
        private static double GetEfficacy(Article article)
        {
            if (article.Power > 0)
            {
                return System.Math.Round(article.Flux / article.Power, 1);
            }

            return 0;
        }
    }
}
