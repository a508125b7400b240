/*
 * Carries one search request from the caller to the filtering code: lists of accepted texts per
 * catalogue attribute and per group, ranges for sizes and photometric values, emergency and
 * light-colour choices, and single values for Cri, Ik, Ip, light colour and region. No property is
 * initialised, so each list and range is null until the caller sets it.
 */
using System.Collections.Generic;
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Models.Filter
{
    /// <summary>
    /// What the user asked for in the search; a null or empty criterion accepts every article.
    /// </summary>
    public class SearchCriteria
    {
        public List<string> Application { get; set; }
        public List<string> EmergencyPowerSupply { get; set; }
        /// <summary>
        /// Group1 to Group20 hold one list per catalogue group; their names match the ProductParts
        /// members Group1 to Group20.
        /// </summary>
        public List<string> Group1 { get; set; }
        public List<string> Group2 { get; set; }
        public List<string> Group3 { get; set; }
        public List<string> Group4 { get; set; }
        public List<string> Group5 { get; set; }
        public List<string> Group6 { get; set; }
        public List<string> Group7 { get; set; }
        public List<string> Group8 { get; set; }
        public List<string> Group9 { get; set; }
        public List<string> Group10 { get; set; }
        public List<string> Group11 { get; set; }
        public List<string> Group12 { get; set; }
        public List<string> Group13 { get; set; }
        public List<string> Group14 { get; set; }
        public List<string> Group15 { get; set; }
        public List<string> Group16 { get; set; }
        public List<string> Group17 { get; set; }
        public List<string> Group18 { get; set; }
        public List<string> Group19 { get; set; }
        public List<string> Group20 { get; set; }
        public List<string> Label { get; set; }
        public List<string> LampType { get; set; }
        public List<string> DcLightDistribution { get; set; }
        public List<string> LightDistributionType { get; set; }
        public List<string> MountingType { get; set; }
        public List<string> ProductType { get; set; }
        public List<string> Shape { get; set; }
        public List<string> Socket { get; set; }
        /// <summary>
        /// The dimension criteria use the non-generic Range, while flux, power and efficacy use
        /// Range&lt;double&gt;, so the two kinds are not interchangeable.
        /// </summary>
        public Range ColourTemperature { get; set; }
        public Range Height { get; set; }
        public Range Length { get; set; }
        public Range Width { get; set; }
        public Range InstallationDepth { get; set; }
        public Range InstallationLength { get; set; }
        public Range InstallationWidth { get; set; }
        public Range<double> LampFlux { get; set; }
        public Range<double> LampPower { get; set; }
        public Range<double> TotalFlux { get; set; }
        public Range<double> TotalPower { get; set; }
        public Range<double> Efficacy { get; set; }
        public List<EmergencyLightingProperty> EmergencyLightingProperties { get; set; }
        public List<CalculatedLightColour> CalculatedLightColour { get; set; }
        /// <summary>
        /// A plain int: unlike the lists and ranges it cannot be null and reads 0 when not set.
        /// </summary>
        public int Cri { get; set; }
        public string Ik { get; set; }
        public string Ip { get; set; }
        public string LightColour { get; set; }
        public string Region { get; set; }
        /// <summary>
        /// Ambient temperatures come as two separate lists of doubles, not as a Range.
        /// </summary>
        public List<double> AmbientTemperatureMin { get; set; }
        public List<double> AmbientTemperatureMax { get; set; }
    }
}
