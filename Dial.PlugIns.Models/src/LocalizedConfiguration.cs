using System;

namespace Dial.PlugIns.Models
{
    /// <summary>
    /// Configuration already resolved for one language. Every text field holds a single string in
    /// place of the per-language dictionary that RawConfiguration keeps under a matching name. A
    /// value missing for the chosen language stays an empty string unless the resolving code fills
    /// it.
    /// </summary>
    public class LocalizedConfiguration : CatalogueConfigurationBase
    {
        /// <summary>
        /// The manufacturer display name.
        /// Used in the iES mobile interface
        /// </summary>
        public string ManufacturerDisplayName { get; set; } = String.Empty;

        /// <summary>
        /// Level 1 display name for iES mobile
        /// </summary>
        public string Group1DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 2 display name for iES mobile
        /// </summary>
        public string Group2DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 3 display name for iES mobile
        /// </summary>
        public string Group3DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 4 display name for iES mobile
        /// </summary>
        public string Group4DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 5 display name for iES mobile
        /// </summary>
        public string Group5DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 6 display name for iES mobile
        /// </summary>
        public string Group6DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 7 display name for iES mobile
        /// </summary>
        public string Group7DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 8 display name for iES mobile
        /// </summary>
        public string Group8DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 9 display name for iES mobile
        /// </summary>
        public string Group9DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 10 display name for iES mobile
        /// </summary>
        public string Group10DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 11 display name for iES mobile
        /// </summary>
        public string Group11DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 12 display name for iES mobile
        /// </summary>
        public string Group12DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 13 display name for iES mobile
        /// </summary>
        public string Group13DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 14 display name for iES mobile
        /// </summary>
        public string Group14DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 15 display name for iES mobile
        /// </summary>
        public string Group15DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 16 display name for iES mobile
        /// </summary>
        public string Group16DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 17 display name for iES mobile
        /// </summary>
        public string Group17DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 18 display name for iES mobile
        /// </summary>
        public string Group18DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 19 display name for iES mobile
        /// </summary>
        public string Group19DisplayName { get; set; } = String.Empty;
        /// <summary>
        /// Level 20 display name for iES mobile
        /// </summary>
        public string Group20DisplayName { get; set; } = String.Empty;

        /// <summary>
        /// Link to the manufactures website
        /// </summary>
        public string WebsiteLink { get; set; } = String.Empty;
        /// <summary>
        /// Link to the manufacturers about page
        /// </summary>
        public string AboutPageLink { get; set; } = String.Empty;

        /// <summary>
        /// Manufacturer name used for the ugly PDF
        /// </summary>
        public string ManufacturerNamePdf { get; set; } = String.Empty;

        /// <summary>
        /// Manufacturer address
        /// </summary>
        public string ManufacturerAddress { get; set; } = String.Empty;

        /// <summary>
        /// manufacturer mail
        /// </summary>
        public string ManufacturerMail { get; set; } = String.Empty;

        /// <summary>
        /// Manufacturer phone number
        /// </summary>
        public string ManufacturerPhone { get; set; } = String.Empty;
    }
}
