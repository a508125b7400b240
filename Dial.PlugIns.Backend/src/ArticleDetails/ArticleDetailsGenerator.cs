/*
 * Builds a dictionary that maps translated labels to display text for one article, using its
 * group, mounting, size, technical, lamp, distribution, safety and emergency data.
 * GetArticleDetails creates the dictionary and passes it through seven loaders in a fixed order.
 * Each loader writes only through AddDetail, which keeps the first value stored under a label.
 * Sizes are scaled by 1000 for the millimetre unit and ratios by 100 for percent. GetCct is
 * virtual, so a subclass can change the colour temperature text that LoadLampInfos shows.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Backend.Abstractions.ArticleDetails;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Backend.ArticleDetails
{
    /// <summary>
    /// Handles Article Details
    /// </summary>
    public class ArticleDetailsGenerator : IArticleDetailsGenerator
    {
        /// <summary>
        /// Gets all article details from an article
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <param name="config">The configuration</param>
        /// <returns>A dictionary of the Article details</returns>
        public Dictionary<string, string> GetArticleDetails(Article article, LocalizedConfiguration config)
        {
            // One dictionary is shared by every loader. Its entries follow the order in which the
            // loaders add them.
            var details = new Dictionary<string, string>();

            // The call order decides which value is kept. If a configured group display name
            // equals a translated label used later, the group entry stays and the later value is
            // dropped.
            LoadGroupInfos(details, article, config);
            LoadMountingAndCaseInformation(details, article);
            LoadTechnicalInfos(details, article);
            LoadLampInfos(details, article);
            LoadAdditionalDcs(details, article);
            LoadSafetyInfo(details, article);
            LoadEmergencyInfo(details, article);

            return details;
        }

        /// <summary>
        /// Loads Group information based on the configuration.
        /// </summary>
        private static void LoadGroupInfos(Dictionary<string, string> details, Article article, LocalizedConfiguration config)
        {
            // Twenty fixed slots pair each configured display name with the article group key
            // "Group1" to "Group20". The config decides which groups are shown and under what
            // label.
            var activeGroups = new[]
            {
                new { DisplayName = config.Group1DisplayName, GroupKey = "Group1" },
                new { DisplayName = config.Group2DisplayName, GroupKey = "Group2" },
                new { DisplayName = config.Group3DisplayName, GroupKey = "Group3" },
                new { DisplayName = config.Group4DisplayName, GroupKey = "Group4" },
                new { DisplayName = config.Group5DisplayName, GroupKey = "Group5" },
                new { DisplayName = config.Group6DisplayName, GroupKey = "Group6" },
                new { DisplayName = config.Group7DisplayName, GroupKey = "Group7" },
                new { DisplayName = config.Group8DisplayName, GroupKey = "Group8" },
                new { DisplayName = config.Group9DisplayName, GroupKey = "Group9" },
                new { DisplayName = config.Group10DisplayName, GroupKey = "Group10" },
                new { DisplayName = config.Group11DisplayName, GroupKey = "Group11" },
                new { DisplayName = config.Group12DisplayName, GroupKey = "Group12" },
                new { DisplayName = config.Group13DisplayName, GroupKey = "Group13" },
                new { DisplayName = config.Group14DisplayName, GroupKey = "Group14" },
                new { DisplayName = config.Group15DisplayName, GroupKey = "Group15" },
                new { DisplayName = config.Group16DisplayName, GroupKey = "Group16" },
                new { DisplayName = config.Group17DisplayName, GroupKey = "Group17" },
                new { DisplayName = config.Group18DisplayName, GroupKey = "Group18" },
                new { DisplayName = config.Group19DisplayName, GroupKey = "Group19" },
                new { DisplayName = config.Group20DisplayName, GroupKey = "Group20" },
            };

            foreach (var grp in activeGroups)
            {
                // A slot is skipped if its display name is blank, the article has no group under
                // that key, or the group has no elements.
                if (!string.IsNullOrWhiteSpace(grp.DisplayName) && article.Groups.TryGetValue(grp.GroupKey, out var group) && group.Elements.Any())
                {
                    // Repeated element names appear once. For elements named A, B and A, the value
                    // is "A, B".
                    AddDetail(details, grp.DisplayName, string.Join(", ", group.Elements.Select(e => e.Value.Name).Distinct()));
                }
            }
        }

        /// <summary>
        /// Loads Mounting and Case information of the article
        /// </summary>
        private void LoadMountingAndCaseInformation(Dictionary<string, string> details, Article article)
        {
            if (article.DCMountingPlace.Any())
            {
                // All mounting place values are joined, and repeats are not removed.
                AddDetail(details, Translations.MountingPlace, string.Join(", ", article.DCMountingPlace.Select(x => x.Value)));
            }

            // Only the first mounting type is shown, and only when it is not blank.
            if (article.MountingTypes.Any() && !string.IsNullOrWhiteSpace(article.MountingTypes[0].MountingType))
            {
                AddDetail(details, Translations.MountingType, article.MountingTypes[0].MountingType);
            }

            // GetDimensions returns an empty string when neither computed nor preformatted
            // dimensions are available, so the entry is skipped.
            var dimensions = GetDimensions(article);
            if (!string.IsNullOrWhiteSpace(dimensions))
            {
                AddDetail(details, Translations.Dimensions, dimensions);
            }

            var installationDimension = GetInstallationDimensions(article);
            if (!string.IsNullOrWhiteSpace(installationDimension))
            {
                AddDetail(details, Translations.InstallationDimensions, installationDimension);
            }

            if (article.Weight > 0)
            {
                // The "0.##" format keeps at most two decimals and drops trailing zeros: 2.50
                // gives "2.5" and 1.456 gives "1.46".
                AddDetail(details, Translations.Weight, $"{article.Weight:0.##} {Translations.KilogramUnit}");
            }

            if (article.DCShape.Any())
            {
                // Only the first shape value is shown.
                AddDetail(details, Translations.Shape, article.DCShape[0].Value);
            }

            // Tilt is shown only when the flag is set and the angle is positive. An angle of 30
            // gives "30°".
            if (article.Tiltable && article.MaxTiltAngle > 0)
            {
                AddDetail(details, Translations.Tiltable, $"{article.MaxTiltAngle:0.##}°");
            }

            if (article.DCAdjustability.Any())
            {
                AddDetail(details, Translations.Adjustability, string.Join(", ", article.DCAdjustability.Select(x => x.Value)));
            }
        }

        /// <summary>
        /// Loads technical information of the article
        /// </summary>
        private void LoadTechnicalInfos(Dictionary<string, string> details, Article article)
        {
            if (article.TotalFlux > 0)
            {
                // F0 rounds to a whole number, so 1234.6 gives "1235".
                AddDetail(details, Translations.LuminousFlux, $"{article.TotalFlux:F0} {Translations.LuminousFluxUnit}");
            }

            if (article.Power > 0)
            {
                AddDetail(details, Translations.Power, $"{article.Power:0.##} {Translations.WattsUnit}");
            }

            // Efficacy divides article.Flux, not the TotalFlux shown above, by Power. The Power >
            // 0 guard keeps the division finite.
            if (article.Power > 0)
            {
                AddDetail(details, Translations.LuminousEfficacy, CalculateEfficacy(article.Flux, article.Power) + " " + Translations.LumenPerWattsUnit);
            }

            // The check lowercases the text, removes every "v" and trims it, so "0V" and "0 v" are
            // both treated as zero and skipped.
            if (!string.IsNullOrWhiteSpace(article.NominalVoltage) && !article.NominalVoltage.ToLower().Replace("v", string.Empty).Trim().Equals("0"))
            {
                AddDetail(details, Translations.NominalVoltage, article.NominalVoltage.ToLower().Replace("v", string.Empty) + " " + Translations.VoltUnit);
            }

            if (article.Lor.Any())
            {
                // A light output ratio is shown only when every value in the list is the same.
                // Different values produce no entry at all.
                if (article.Lor.Count == 1 || article.Lor.Distinct().Count() == 1)
                {
                    // The stored value is a fraction: 0.85 gives "85%".
                    AddDetail(details, Translations.LightOutputRatio, $"{article.Lor[0] * 100:0.##}%");
                }
            }
        }

        /// <summary>
        /// Loads lamp information of the article
        /// </summary>
        private void LoadLampInfos(Dictionary<string, string> details, Article article)
        {
            // An article without lamps gets none of the lamp entries, including the number of
            // lamps.
            if (!article.Lamps.Any())
            {
                return;
            }

            var lamps = article.Lamps;
            // The default lamp is the first lamp of the default equipment. It is null when there
            // is no equipment or that equipment has no lamps.
            var defaultLampFromDefaultEquipment = article.Equipments.Any() ? GetLampFromEquipment(GetDefaultEquipment(article)) : null;

            if (defaultLampFromDefaultEquipment != null && defaultLampFromDefaultEquipment.ColorIndex > 0)
            {
                AddDetail(details, Translations.ColourRenderingIndex, defaultLampFromDefaultEquipment.ColorIndex.ToString());
            }

            // GetCct returns the translated adjustable text, a positive integer string, or an
            // empty string.
            var defaultCct = GetCct(article);

            // The adjustable text is checked first so it is not followed by the Kelvin unit.
            if (defaultCct.Equals(Translations.ColourAdjustable))
            {
                AddDetail(details, Translations.ColourTemperature, Translations.ColourAdjustable);
            }
            else if (!string.IsNullOrWhiteSpace(defaultCct))
            {
                AddDetail(details, Translations.ColourTemperature, defaultCct + " " + Translations.KelvinUnit);
            }

            // Lamps is not empty at this point, so this condition always holds. Null lamp types
            // become empty segments in the joined text.
            if (lamps.Select(l => l.DCLampType).Any())
            {
                AddDetail(details, Translations.LightSource, string.Join(", ", lamps.Select(l => l.DCLampType).Distinct()));
            }

            // The entry needs at least one non-null socket, but null sockets still show as empty
            // segments in the joined list.
            if (lamps.Select(l => l.Socket).Any(s => s != null))
            {
                AddDetail(details, Translations.Socket, string.Join(", ", lamps.Select(l => l.Socket).Distinct()));
            }

            // The lamp count comes from article.NrLamps, not from the number of lamp records, and
            // it is added even when zero.
            AddDetail(details, Translations.NumberOfLamps, article.NrLamps.ToString());
        }

        /// <summary>
        /// Gets the default equipment of the article
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <returns>The default equipment</returns>
        private static Equipment GetDefaultEquipment(Article article)
        {
            // The caller must pass an article with at least one equipment; otherwise TrueForAll is
            // true on the empty list and First throws. When every SortNo is 0, the first equipment
            // is chosen.
            if (article.Equipments.TrueForAll(e => e.SortNo == 0))
            {
                return article.Equipments.First(e => e.SortNo == 0);
            }

            // When there are several equipments, the first one whose LEO is not marked as
            // emergency is preferred. Otherwise, including with a single equipment, the first
            // equipment is used.
            if (article.Equipments.Count > 1 && article.Equipments.Exists(e => !IsEmergency(e, article)))
            {
                return article.Equipments.First(e => !IsEmergency(e, article));
            }

            return article.Equipments[0];
        }

        /// <summary>
        /// Checks if the given equipment is emergency equipement
        /// </summary>
        /// <param name="equipment">The Equipment processed</param>
        /// <param name="article">The Article processed</param>
        /// <returns>True if the equipment is emergency equipement, false otherwise</returns>
        private static bool IsEmergency(Equipment equipment, Article article)
        {
            // Returns false when the article has no LEOs. Otherwise a LEO whose NodeId equals the
            // equipment's LeoId must exist, because First throws when none matches.
            return article.Leos.Any() && article.Leos.First(l => l.NodeId == equipment.LeoId).IsEmergency;
        }

        /// <summary>
        /// Gets the lamp from the equipment
        /// </summary>
        /// <param name="equipment">The Equipment processed</param>
        /// <returns>The Lamp from the Equipment</returns>
        private static Lamp? GetLampFromEquipment(Equipment equipment)
        {
            // Only the first lamp of the equipment is used, and null is returned when it has none.
            return equipment.Lamps.Any()
                ? equipment.Lamps[0]
                : null;
        }

        /// <summary>
        /// Loads additional dcs of the article
        /// </summary>
        private void LoadAdditionalDcs(Dictionary<string, string> details, Article article)
        {
            // The entry needs at least one non-null distribution, and then the values of all
            // entries are joined.
            if (article.DCLightDistribution.Exists(l => l is not null))
            {
                AddDetail(details, Translations.LightDistribution, string.Join(", ", article.DCLightDistribution.Select(x => x.Value)));
            }

            if (article.DCControlable.Any())
            {
                AddDetail(details, Translations.Controllability, string.Join(", ", article.DCControlable.Select(x => x.Value)));
            }
        }

        /// <summary>
        /// Loads safety infos of an article
        /// </summary>
        private void LoadSafetyInfo(Dictionary<string, string> details, Article article)
        {
            if (article.DCProtection.Any())
            {
                // The protection text is normalised before the prefix is added: "IP65" or "ip 65"
                // becomes "65" and is then prefixed with the translated Ip text.
                AddDetail(details, Translations.IpCode, Translations.Ip + article.DCProtection[0].Value.ToLower().Replace("ip", string.Empty).Trim());
            }

            if (!string.IsNullOrWhiteSpace(article.IkRating))
            {
                // IK ratings get the same treatment: "IK08" becomes "08" before the translated Ik
                // prefix is added.
                AddDetail(details, Translations.IkImpactProtectionRating, Translations.Ik + article.IkRating.ToLower().Replace("ik", string.Empty).Trim());
            }

            if (article.LSLabel.Any())
            {
                AddDetail(details, Translations.Labelling, string.Join(", ", article.LSLabel.Select(l => l.Value)));
            }
        }

        /// <summary>
        /// Loads emergency information of the article
        /// </summary>
        private void LoadEmergencyInfo(Dictionary<string, string> details, Article article)
        {
            // Any() is needed because TrueForAll is true on an empty list. Without it, an article
            // with no LEOs would be labelled emergency-only.
            if (article.Leos.Any() && article.Leos.TrueForAll(l => l.IsEmergency))
            {
                AddDetail(details, Translations.EmergencyLighting, Translations.EmergencyLightingOnly);
            }
            else if (article.Leos.Exists(l => l.IsEmergency))
            {
                // At least one emergency LEO mixed with non-emergency ones counts as combined. An
                // article with no LEOs or no emergency LEOs falls through to "no emergency
                // lighting".
                AddDetail(details, Translations.EmergencyLighting, Translations.EmergencyLightingCombined);
            }
            else
            {
                AddDetail(details, Translations.EmergencyLighting, Translations.NoEmergencyLighting);
            }

            // The power supply is listed only when some LEO is marked emergency.
            if (article.Leos.Exists(l => l.IsEmergency) && article.EmergencyPowerSupply.Any())
            {
                AddDetail(details, Translations.EmergencyPowerSupply, string.Join(", ", article.EmergencyPowerSupply));
            }
        }

        /// <summary>
        /// Adds detail to the given Dictionary if not already present
        /// </summary>
        /// <param name="details">the details Dictionary</param>
        /// <param name="key">the detail key</param>
        /// <param name="value">the detail value</param>
        private static void AddDetail(Dictionary<string, string> details, string key, string value)
        {
            // The first value stored under a key wins, and later duplicates are ignored silently
            // instead of throwing.
            if (!details.ContainsKey(key))
            {
                details.Add(key, value);
            }
        }

        /// <summary>
        /// Gets the dimension of the given article
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <returns>A string containing dimensions</returns>
        internal string GetDimensions(Article article)
        {
            // prioritize to calculate dimensions on our own, if the matching article data are available, as the are more reliable
            var isCylinder = article.Height * article.Diameter > 0;
            // Each product is positive only when every factor is nonzero, so a missing (zero)
            // measure disables that shape.
            var isBox = article.Height * article.Length * article.Width > 0;

            // The cylinder format takes precedence over the box format. Preformatted text is used
            // only when neither shape has complete measures.
            return isCylinder || isBox ? FormatDimensions(article, isCylinder) : GetPreformatedDimensions(article);
        }

        /// <summary>
        /// Formats the dimensions based on the given article
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <param name="isCylinder">If true, the Article is a cylinder else it is a box</param>
        /// <returns>A string of the formatted dimensions</returns>
        private static string FormatDimensions(Article article, bool isCylinder)
        {
            string dimension;
            if (isCylinder)
            {
                // For a cylinder, the diameter fills both of the first two positions: diameter
                // 0.15 and height 0.08 give "150x150x80" plus the unit.
                dimension = $"{article.Diameter * 1000:F0}x{article.Diameter * 1000:F0}x{article.Height * 1000:F0} {Translations.MillimeterUnit}";
            }
            else
            {
                dimension = $"{article.Length * 1000:F0}x{article.Width * 1000:F0}x{article.Height * 1000:F0} {Translations.MillimeterUnit}";
            }

            return dimension;
        }

        /// <summary>
        /// Generates dimensions based on the article's data item when it's size is provided as a text
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <returns>A string containing the dimensions</returns>
        private static string GetPreformatedDimensions(Article article)
        {
            var firstDataItemInMillimeterAvailable = !string.IsNullOrWhiteSpace(article.FirstDataItemWithLeoSizeInMillimeter);
            // The non-short-circuit & evaluates both sides. The text is used only when the article
            // has exactly one data item and that text is not blank.
            if (article.NrDataItems == 1 & firstDataItemInMillimeterAvailable)
            {
                return article.FirstDataItemWithLeoSizeInMillimeter + " " + Translations.MillimeterUnit;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the installation dimensions of the given article
        /// </summary>
        /// <param name="article">The Article processed</param>
        /// <returns>A string containing the installation dimensions</returns>
        private static string GetInstallationDimensions(Article article)
        {
            // Round installation measures (diameter and depth) take precedence over rectangular
            // ones, and depth is required in both cases.
            if (article.InstallationDiameter > 0 && article.InstallationDepth > 0)
            {
                return $"{article.InstallationDiameter * 1000:F0}x{article.InstallationDiameter * 1000:F0}x{article.InstallationDepth * 1000:F0} {Translations.MillimeterUnit}";
            }
            else if (article.InstallationLength > 0 && article.InstallationWidth > 0 && article.InstallationDepth > 0)
            {
                return $"{article.InstallationLength * 1000:F0}x{article.InstallationWidth * 1000:F0}x{article.InstallationDepth * 1000:F0} {Translations.MillimeterUnit}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Calculates lamp efficacy
        /// </summary>
        /// <param name="flux">The flux</param>
        /// <param name="power">The power</param>
        /// <returns>A string containing the efficacy</returns>
        internal static string CalculateEfficacy(double flux, double power)
        {
            // Rounds to one decimal using Math.Round's default to-even midpoint rule, and the
            // invariant culture always prints "." as separator: 1000 / 12 gives "83.3".
            return Math.Round(flux / power, 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// get the CCT of an article
        /// </summary>
        /// <param name="article">the article to get the CCT from</param>
        /// <returns>returns the CCT as a string</returns>
        public virtual string GetCct(Article article)
        {
            // Any module makes the colour temperature "adjustable", whatever the lamps say.
            if (article?.Modules != null && article.Modules.Any())
            {
                return Translations.ColourAdjustable;
            }

            // This guard checks the first equipment's lamps, but the value is read from the
            // default equipment, which may differ. If that one has no lamps, cct is null and
            // parsing fails.
            if (article?.Equipments?.FirstOrDefault()?.Lamps?.Any() == true)
            {
                var cct = GetLampFromEquipment(GetDefaultEquipment(article))?.ColorTemperature;
                // The temperature must be plain integer text: "3000" passes, while "3000K" or null
                // fails and yields an empty string.
                var cctSucces = int.TryParse(cct, out int cctValue);
                // Zero or negative values are rejected even when they parse.
                var cctValid = cctValue > 0;

                if (cctSucces && cctValid)
                {
                    // The original text is returned unchanged, not the parsed number reformatted.
                    return cct;
                }
            }

            return string.Empty;
        }
    }
}
