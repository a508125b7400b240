using System;
using System.Collections.Generic;

namespace Dial.PlugIns.Models
{
    /// <summary>
    /// Shared settings for a catalogue, inherited by the per-language form and the resolved
    /// single-language form. Colour strings default to empty, so a consumer must treat empty as
    /// unset rather than as a valid hex value.
    /// </summary>
    public class CatalogueConfigurationBase
    {
        /// <summary>
        /// Whether or not the old "DIAL XML" or the newer "Uni-DIAL XML" export is used.<br/>
        /// The data is identical between both XML versions.<br/>
        /// The difference between them is whether or not the unit information (cd, lm, lx, W) are included in the XML.
        /// <br/>
        /// The legacy export is sufficient for Website-Catalogues, since they may be localized. iES catalogues should use the newer export.
        /// </summary>
        public bool IsUsingUniXmlExport { get; set; }

        /// <summary>
        /// If the photometry export should be disabled for this catalogue.<br/>
        /// There are some catalogues, where <b>hiding</b> the photometry export options is not sufficient enough, thus the "disabled" option was created.
        /// </summary>
        public bool PhotometryExportDisabled { get; set; } = false;

        /// <summary>
        /// If the catalogue should not include the PDF export.
        /// </summary>
        public bool PdfExportDisabled { get; set; } = false;

        /// <summary>
        /// Should the catalogue search table be optimised to be more comprehensive<br/>
        /// Manufacturers, that do not have data in multiple databases should have their search table comprehensive search disabled.<br/>
        /// This saves a few kilobytes per article in the search table, which twice as many kilobytes on iES mobile.
        /// </summary>
        public bool ComprehensiveSearch { get; set; }

        /// <summary>
        /// The height of the website catalogue heading
        /// </summary>
        public int HeaderHeight { get; set; }

        /// <summary>
        /// Logo height on website
        /// </summary>
        public int LogoHeight { get; set; }
        /// <summary>
        /// Logo margin left on website
        /// </summary>
        public int LogoMarginLeft { get; set; }
        /// <summary>
        /// Logo margin top on website
        /// </summary>
        public int LogoMarginTop { get; set; }

        /// <summary>
        /// The KeyValueOneWordOne group name for the picture search on the startpage.<br/>
        /// Is used to pick the pictures.
        /// </summary>
        public int PictureSearchLevel1GroupKey { get; set; }
        /// <summary>
        /// The KeyValueOneWordTwo group name for the picture search on the startpage.<br/>
        /// Is used to pick the pictures.
        /// </summary>
        public int PictureSearchLevel2GroupKey { get; set; }

        /// <summary>
        /// Whether the iES mobile app should show a dedicated start page.
        /// </summary>
        public bool ShowStartPage { get; set; } = false;
        /// <summary>
        /// If the iES start page should be accessible through the menu
        /// </summary>
        public bool ShowStartPageInMenu { get; set; } = false;

        /// <summary>
        /// The OPK name of the manufacturer or "LIGHTWIN" for catalogues containing multiple manufacturers.
        /// Name used for iES mobile. Replaces the manufacturer guid previously used.
        /// </summary>
        public string ManufacturerOpkName { get; set; } = String.Empty;

        /// <summary>
        /// DCF GUID ID used for iES mobile.
        /// </summary> 
        public string DcfGuid { get; set; } = String.Empty;

        /// <summary>
        /// Setup GUID ID used for iES mobile.
        /// </summary> 
        public string SetupGuid { get; set; } = String.Empty;

        /// <summary>
        /// The database, where the manufacturer information (name, tel, address, etc.) is located
        /// </summary>
        public string DatabaseForManufacturerInfo { get; set; } = String.Empty;

        /// <summary>
        /// Header colour for iES website
        /// </summary>
        public string HeaderColor { get; set; } = String.Empty;

        /// <summary>
        /// Link text colour for the iES website
        /// </summary>
        public string LinkTextColor { get; set; } = String.Empty;

        /// <summary>
        /// Website background as hex code for iES website
        /// </summary>
        public string Background { get; set; } = String.Empty;

        /// <summary>
        /// Hover Foreground/Text as hex code for the iES website
        /// </summary>
        public string HoverButtonForeground { get; set; } = String.Empty;

        /// <summary>
        /// Hover background as hex code for iES website
        /// </summary>
        public string HoverButtonBackground { get; set; } = String.Empty;

        /// <summary>
        /// Foreground/Text as hex code for the iES website
        /// </summary>
        public string Foreground { get; set; } = String.Empty;

        /// <summary>
        /// List of supported language ids
        /// </summary>
        public List<int> SupportedLanguages { get; set; } = new List<int>();

        /// <summary>
        /// Menu background as hex code for the iES website.
        /// </summary>
        public string MenuBackground { get; set; } = String.Empty;

        /// <summary>
        /// Menu Button Foreground (Text) as hex code for iES website
        /// </summary>
        public string MenuButtonForeground { get; set; } = String.Empty;

        /// <summary>
        /// Menu Button Background as hex code for iES website
        /// </summary>
        public string MenuButtonBackground { get; set; } = String.Empty;

        /// <summary>
        /// Selected Menu Button Foreground (Text) as hex code for iES website
        /// </summary>
        public string MenuButtonForegroundSelected { get; set; } = String.Empty;

        /// <summary>
        /// Selected Menu Button Background as hex code for iES website
        /// </summary>
        public string MenuButtonBackgroundSelected { get; set; } = String.Empty;

        /// <summary>
        /// Border color for the picture search on the website startpage as hex code for iES website
        /// </summary>
        public string PictureSearchItemBorder { get; set; } = String.Empty;

        /// <summary>
        /// Foreground color for the pictures on the website startpage picture search on the iES website
        /// </summary>
        public string PictureSearchItemForeground { get; set; } = String.Empty;
        /// <summary>
        /// Background color for the pictures on the website startpage picture search on the iES website
        /// </summary>
        public string PictureSearchItemBackground { get; set; } = String.Empty;

        /// <summary>
        /// Hover foreground color for the pictures on the website startpage picture search on the iES website
        /// </summary>
        public string PictureSearchItemForegroundHover { get; set; } = String.Empty;

        /// <summary>
        /// Hover background color for the pictures on the website startpage picture search on the iES website
        /// </summary>
        public string PictureSearchItemBackgroundHover { get; set; } = String.Empty;
    }
}
