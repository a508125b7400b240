/*
 * Turns a catalogue Article into a ResultListArticle with display-ready text. Numbers are
 * formatted with the invariant culture and a translated unit. Missing values become "-". Colour
 * temperature and dimensions come from ArticleDetailsGenerator, and efficacy from its static
 * CalculateEfficacy. The emergency lighting property is worked out only when the article has Leos
 * entries. The source article is kept as BaseArticle.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Backend.Abstractions.ArticleDetails;
using Dial.PlugIns.Backend.ArticleDetails;
using Dial.PlugIns.Backend.ArticleSearch;
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;
using Lamp = Dial.PlugInComponents.Model.Lamp;

namespace Dial.PlugIns.Backend.ResultList
{
    public sealed class ArticleToResultListArticleConverter : IArticleToResultListArticleConverter
    {
        /// <summary>
        /// Shared text shown for every missing or zero value.
        /// </summary>
        private const string Placeholder = "-";
        private readonly ArticleDetailsGenerator _articleDetailsGenerator;

        /// <summary>
        /// Creates its own generator; the other constructor lets a caller supply one.
        /// </summary>
        public ArticleToResultListArticleConverter()
        {
            _articleDetailsGenerator = new ArticleDetailsGenerator();
        }

        public ArticleToResultListArticleConverter(ArticleDetailsGenerator articleDetailsGenerator)
        {
            _articleDetailsGenerator = articleDetailsGenerator;
        }

        /// <summary>
        /// The article, its Database and its Leos collection must all be non-null, because each is
        /// dereferenced or enumerated here.
        /// </summary>
        public ResultListArticle ConvertArticle(Article article)
        {
            return new ResultListArticle
            {
                UpdateGuid = article.UpdateGuid,
                DatabaseInternalName = article.Database.InternalName,
                NodeId = article.NodeId,

                ArticleName = article.Name,
                ArticleNumber = article.Number,

                PictureId = article.Picture,
                LdcId = article.Ldc,

                Power = GetPowerWithUnitOrPlaceholder(article.Power),
                LampPower = GetLampPowerWithUnitOrPlaceholder(article.Lamps),
                Flux = GetFluxWithUnitOrPlaceholder(article.TotalFlux),
                Cct = GetCctOrPlaceholder(article),
                Efficacy = GetEfficacyWithUnitOrPlaceholder(article.TotalFlux, article.Power),
                Dimensions = GetDimensionsOrPlaceholder(article),

                EmergencyLightingProperty = article.Leos.Any() ? EmergencyLightingPropertyDetector.GetEmergencyLightingProperty(article) : EmergencyLightingProperty.Undetermined,

                BaseArticle = article
            };
        }

        /// <summary>
        /// Only exactly 0 becomes the placeholder; negative values are still formatted. Example:
        /// 12.5 gives "12.5" plus the watts unit, with a dot whatever the UI culture.
        /// </summary>
        private static string GetPowerWithUnitOrPlaceholder(double power)
        {
            if (power == 0)
            {
                return Placeholder;
            }
            return power.ToString(CultureInfo.InvariantCulture) + " " + Translations.WattsUnit;
        }

        /// <summary>
        /// Sums the power of every lamp. A null or empty list gives the placeholder. Lamps that all
        /// have zero power still show "0" with the unit, not the placeholder.
        /// </summary>
        public static string GetLampPowerWithUnitOrPlaceholder(List<Lamp> lamps)
        {
            double sumlampPower = 0;

            if (lamps is not null && lamps.Count > 0)
            {
                foreach (var lamp in lamps)
                {
                    sumlampPower += lamp.Power;
                }

                return sumlampPower.ToString(CultureInfo.InvariantCulture) + " " + Translations.WattsUnit;
            }

            return Placeholder;
        }


        /// <summary>
        /// As with power, only exactly 0 becomes the placeholder.
        /// </summary>
        private static string GetFluxWithUnitOrPlaceholder(double flux)
        {
            if (flux == 0)
            {
                return Placeholder;
            }
            return flux.ToString(CultureInfo.InvariantCulture) + " " + Translations.LuminousFluxUnit;
        }

        /// <summary>
        /// Only the power is checked, so zero flux with positive power still produces a value.
        /// </summary>
        public static string GetEfficacyWithUnitOrPlaceholder(double flux, double power)
        {
            if (power > 0)
            {
                return ArticleDetailsGenerator.CalculateEfficacy(flux,power) + " " + Translations.LumenPerWattsUnit;
            }

            return Placeholder;
        }

        /// <summary>
        /// The colour-adjustable text is returned as it is, without the Kelvin unit. Empty or
        /// whitespace text becomes the placeholder. Any other value gets the Kelvin unit appended.
        /// </summary>
        public string GetCctOrPlaceholder(Article article)
        {
            var cct = _articleDetailsGenerator.GetCct(article);

            if (cct.Equals(Translations.ColourAdjustable))
            {
                return Translations.ColourAdjustable;
            }

            if (!string.IsNullOrWhiteSpace(cct))
            {
                return cct + " " + Translations.KelvinUnit;
            }

            return Placeholder;
        }

        /// <summary>
        /// Uses the generator's dimension text as it is and falls back to the placeholder when that
        /// text is empty or whitespace.
        /// </summary>
        public string GetDimensionsOrPlaceholder(Article article)
        {
            var dimension =  _articleDetailsGenerator.GetDimensions(article);

            if (!string.IsNullOrWhiteSpace(dimension))
            {
                return dimension;
            }

            return Placeholder;
        }
    }
}
