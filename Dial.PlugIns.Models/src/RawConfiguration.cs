using System;
using System.Collections.Generic;

namespace Dial.PlugIns.Models
{
    /// <summary>
    /// Per-language form of the configuration, with each text keyed by language id. The ids are the
    /// same kind of value as those in SupportedLanguages. A language that is supported but absent
    /// from a dictionary has no entry at all, so a lookup by indexer throws KeyNotFoundException,
    /// and TryGetValue is needed where gaps are possible.
    /// </summary>
    public class RawConfiguration: CatalogueConfigurationBase
    { 
        /// <summary>
        /// The manufacturer name
        /// </summary>
        public Dictionary<int, String> ManufacturerDisplayName { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// Level 1 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group1Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 2 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group2Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 3 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group3Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 4 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group4Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 5 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group5Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 6 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group6Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 7 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group7Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 8 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group8Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 9 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group9Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 10 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group10Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 11 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group11Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 12 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group12Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 13 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group13Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 14 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group14Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 15 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group15Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 16 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group16Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 17 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group17Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 18 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group18Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 19 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group19Names { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Level 20 display name for iES mobile
        /// </summary>
        public Dictionary<int, String> Group20Names { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// Link to the manufactures website
        /// </summary>
        public Dictionary<int, String> WebsiteLinks { get; set; } = new Dictionary<int, String>();
        /// <summary>
        /// Link to the manufacturers about page
        /// </summary>
        public Dictionary<int, String> AboutPageLinks { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// Manufacturer name used for the ugly PDF
        /// </summary>
        public Dictionary<int, String> ManufacturerNamePdf { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// Manufacturer address
        /// </summary>
        public Dictionary<int, String> ManufacturerAddress { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// manufacturer mail
        /// </summary>
        public Dictionary<int, String> ManufacturerMail { get; set; } = new Dictionary<int, String>();

        /// <summary>
        /// Manufacturer phone number
        /// </summary>
        public Dictionary<int, String> ManufacturerPhone { get; set; } = new Dictionary<int, String>();
    }
}
