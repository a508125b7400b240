/*
 * Reads a plugin configuration from JSON with Newtonsoft.Json, given a file path or raw bytes, and
 * turns it into a configuration for one language. Both read overloads store their result in
 * RawConfiguration and reject a configuration without supported languages. LocalizeConfiguration
 * then copies the plain settings and resolves each per-language dictionary through
 * TryGetLocalizedValue, which falls back from the requested lcid to EnglishLcid and then to key 0.
 * Optional fields fall back to an empty string, while a missing manufacturer display name throws.
 */
using System.IO.Abstractions;
using Newtonsoft.Json;
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Exceptions;

namespace Dial.PlugIns.Backend.Configuration;

public class ConfigurationReader
{
    #region Fields and properties

    /// <summary>
    /// Second key tried by TryGetLocalizedValue when the requested lcid has no entry.
    /// </summary>
    private const int EnglishLcid = 2057;

    /// <summary>
    /// Only the path overload of ReadConfiguration reads through this file system, so tests can
    /// supply an in-memory one.
    /// </summary>
    private readonly IFileSystem _filesystem;
    /// <summary>
    /// Every ReadConfiguration call replaces this, and it is assigned before the SupportedLanguages
    /// check. After a failed check it therefore still holds the rejected configuration.
    /// </summary>
    public RawConfiguration RawConfiguration { get; set; } = new RawConfiguration();

    #endregion

    #region Constructors

    public ConfigurationReader(IFileSystem fileSystem)
    {
        _filesystem = fileSystem;
    }

    /// <summary>
    /// Uses the real disk through System.IO.Abstractions.
    /// </summary>
    public ConfigurationReader() : this(new FileSystem())
    { }

    #endregion

    #region Methods

    public RawConfiguration ReadConfiguration(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            // Empty and whitespace-only paths also raise ArgumentNullException, not
            // ArgumentException.
            throw new ArgumentNullException(nameof(filePath), @"filePath must not be null, empty or only white space");
        }

        if (!_filesystem.File.Exists(filePath))
        {
            throw new FileNotFoundException(@"Could not find configuration file under file path " + filePath);
        }

        var fileContent = _filesystem.File.ReadAllText(filePath);
        // JSON that is the literal null deserializes to null. The empty fallback then fails the
        // SupportedLanguages check below, so the caller gets ConfigurationFieldMissingException
        // rather than a null result.
        RawConfiguration = JsonConvert.DeserializeObject<RawConfiguration>(fileContent) ?? new RawConfiguration();

        if (RawConfiguration.SupportedLanguages == null || !RawConfiguration.SupportedLanguages.Any())
        {
            throw new ConfigurationFieldMissingException(nameof(RawConfiguration.SupportedLanguages));
        }

        return RawConfiguration;
    }

    public RawConfiguration ReadConfiguration(byte[] fileContent)
    {
        if (fileContent == null)
        {
            throw new ArgumentNullException(nameof(fileContent), @"fileContent was null");
        }

        // A non-null array of zero length is rejected separately with ArgumentException.
        if (!fileContent.Any())
        {
            throw new ArgumentException(@"Filecontent must not be empty!");
        }

        var serializer = new JsonSerializer();
        // Disposing the StreamReader also closes the MemoryStream. The reader honours a byte order
        // mark and otherwise decodes UTF-8.
        using (var streamReader = new StreamReader(new MemoryStream(fileContent)))
        {
            var jsonTextReader = new JsonTextReader(streamReader);
            // Same null fallback and the same following check as the path overload.
            RawConfiguration = serializer.Deserialize<RawConfiguration>(jsonTextReader) ?? new RawConfiguration();
        }

        if (RawConfiguration.SupportedLanguages == null || !RawConfiguration.SupportedLanguages.Any())
        {
            throw new ConfigurationFieldMissingException(nameof(RawConfiguration.SupportedLanguages));
        }

        return RawConfiguration;
    }

    /// <summary>
    /// Builds a new LocalizedConfiguration without writing to rawConfig. It throws
    /// LanguageMissingException when ManufacturerDisplayName has no entry for lcid, English or key
    /// 0.
    /// </summary>
    public LocalizedConfiguration LocalizeConfiguration(RawConfiguration rawConfig,int lcid)
    {
        var configuration = new LocalizedConfiguration();

        configuration.ManufacturerOpkName = rawConfig.ManufacturerOpkName;
        configuration.DcfGuid = rawConfig.DcfGuid;
        configuration.SetupGuid = rawConfig.SetupGuid;
        configuration.IsUsingUniXmlExport = rawConfig.IsUsingUniXmlExport;
        configuration.PhotometryExportDisabled = rawConfig.PhotometryExportDisabled;
        configuration.PdfExportDisabled = rawConfig.PdfExportDisabled;
        configuration.ComprehensiveSearch = rawConfig.ComprehensiveSearch;
        configuration.DatabaseForManufacturerInfo = rawConfig.DatabaseForManufacturerInfo;

        //Localized values
        configuration.ManufacturerDisplayName = GetMandatoryLocalizedValue(rawConfig.ManufacturerDisplayName, lcid);

        // Group names, links and manufacturer contact fields are optional. Without a matching
        // entry they become an empty string, never null.
        configuration.Group1DisplayName = GetOptionalLocalizedValue(rawConfig.Group1Names, lcid);
        configuration.Group2DisplayName = GetOptionalLocalizedValue(rawConfig.Group2Names, lcid);
        configuration.Group3DisplayName = GetOptionalLocalizedValue(rawConfig.Group3Names, lcid);
        configuration.Group4DisplayName = GetOptionalLocalizedValue(rawConfig.Group4Names, lcid);
        configuration.Group5DisplayName = GetOptionalLocalizedValue(rawConfig.Group5Names, lcid);
        configuration.Group6DisplayName = GetOptionalLocalizedValue(rawConfig.Group6Names, lcid);
        configuration.Group7DisplayName = GetOptionalLocalizedValue(rawConfig.Group7Names, lcid);
        configuration.Group8DisplayName = GetOptionalLocalizedValue(rawConfig.Group8Names, lcid);
        configuration.Group9DisplayName = GetOptionalLocalizedValue(rawConfig.Group9Names, lcid);
        configuration.Group10DisplayName = GetOptionalLocalizedValue(rawConfig.Group10Names, lcid);
        configuration.Group11DisplayName = GetOptionalLocalizedValue(rawConfig.Group11Names, lcid);
        configuration.Group12DisplayName = GetOptionalLocalizedValue(rawConfig.Group12Names, lcid);
        configuration.Group13DisplayName = GetOptionalLocalizedValue(rawConfig.Group13Names, lcid);
        configuration.Group14DisplayName = GetOptionalLocalizedValue(rawConfig.Group14Names, lcid);
        configuration.Group15DisplayName = GetOptionalLocalizedValue(rawConfig.Group15Names, lcid);
        configuration.Group16DisplayName = GetOptionalLocalizedValue(rawConfig.Group16Names, lcid);
        configuration.Group17DisplayName = GetOptionalLocalizedValue(rawConfig.Group17Names, lcid);
        configuration.Group18DisplayName = GetOptionalLocalizedValue(rawConfig.Group18Names, lcid);
        configuration.Group19DisplayName = GetOptionalLocalizedValue(rawConfig.Group19Names, lcid);
        configuration.Group20DisplayName = GetOptionalLocalizedValue(rawConfig.Group20Names, lcid);

        configuration.ManufacturerDisplayName = GetMandatoryLocalizedValue(rawConfig.ManufacturerDisplayName, lcid);
        configuration.WebsiteLink = GetOptionalLocalizedValue(rawConfig.WebsiteLinks, lcid);
        configuration.AboutPageLink = GetOptionalLocalizedValue(rawConfig.AboutPageLinks, lcid);
        configuration.ManufacturerNamePdf = GetOptionalLocalizedValue(rawConfig.ManufacturerNamePdf, lcid);
        configuration.ManufacturerAddress = GetOptionalLocalizedValue(rawConfig.ManufacturerAddress, lcid);
        configuration.ManufacturerMail = GetOptionalLocalizedValue(rawConfig.ManufacturerMail, lcid);
        configuration.ManufacturerPhone = GetOptionalLocalizedValue(rawConfig.ManufacturerPhone, lcid);

        configuration.HeaderColor= rawConfig.HeaderColor;
        configuration.Foreground = rawConfig.Foreground;
        configuration.HoverButtonForeground = rawConfig.HoverButtonForeground;
        configuration.Background = rawConfig.Background;
        configuration.HoverButtonBackground = rawConfig.HoverButtonBackground;
        configuration.LinkTextColor = rawConfig.LinkTextColor;
        configuration.HeaderHeight = rawConfig.HeaderHeight;
        configuration.LogoHeight = rawConfig.LogoHeight;
        configuration.LogoMarginLeft = rawConfig.LogoMarginLeft;
        configuration.LogoMarginTop = rawConfig.LogoMarginTop;

        // Repeats the check from ReadConfiguration, so a RawConfiguration built some other way is
        // validated here too.
        if (rawConfig.SupportedLanguages != null && rawConfig.SupportedLanguages.Any())
        {
            configuration.SupportedLanguages = rawConfig.SupportedLanguages;
        }
        else
        {
            throw new ConfigurationFieldMissingException(nameof(rawConfig.SupportedLanguages));
        }

        configuration.PictureSearchLevel1GroupKey = rawConfig.PictureSearchLevel1GroupKey;
        configuration.PictureSearchLevel2GroupKey = rawConfig.PictureSearchLevel2GroupKey;
        configuration.ShowStartPage = rawConfig.ShowStartPage;
        configuration.ShowStartPageInMenu = rawConfig.ShowStartPageInMenu;

        configuration.MenuBackground = rawConfig.MenuBackground;
        configuration.MenuButtonForeground = rawConfig.MenuButtonForeground;
        configuration.MenuButtonBackground = rawConfig.MenuButtonBackground;
        configuration.MenuButtonForegroundSelected = rawConfig.MenuButtonForegroundSelected;
        configuration.MenuButtonBackgroundSelected = rawConfig.MenuButtonBackgroundSelected;
        configuration.PictureSearchItemBorder = rawConfig.PictureSearchItemBorder;
        configuration.PictureSearchItemForeground = rawConfig.PictureSearchItemForeground;
        configuration.PictureSearchItemBackground = rawConfig.PictureSearchItemBackground;
        configuration.PictureSearchItemForegroundHover = rawConfig.PictureSearchItemForegroundHover;
        configuration.PictureSearchItemBackgroundHover = rawConfig.PictureSearchItemBackgroundHover;


        return configuration;
    }

    /// <summary>
    /// Turns a failed fallback lookup into string.Empty.
    /// </summary>
    public string GetOptionalLocalizedValue(Dictionary<int, string> values, int lcid)
    {
        if (!TryGetLocalizedValue(values, lcid, out var value))
        {
            return string.Empty; 
        }

        return value;
    }

    /// <summary>
    /// For fields that must have a value: a failed fallback lookup throws LanguageMissingException.
    /// </summary>
    public string GetMandatoryLocalizedValue(Dictionary<int, string> values, int lcid)
    {
        if (!TryGetLocalizedValue(values, lcid, out var value))
        {
            throw new LanguageMissingException(
                "Field in configuration is not entered in needed language or one of the fallbacks!");
        }

        return value;
    }

    /// <summary>
    /// Lookup order is lcid, then EnglishLcid, then key 0. Example: with entries for 0 and 2057 and
    /// lcid 1031, the 2057 value is returned; with only 0 present, that value is returned. values
    /// must not be null, because ContainsKey is called on it directly.
    /// </summary>
    private static bool TryGetLocalizedValue(Dictionary<int, string> values, int lcid, out string value)
    {
        if (values.ContainsKey(lcid))
        {
            value = values[lcid];
            return true;
        }

        if (values.ContainsKey(EnglishLcid))
        {
            value = values[EnglishLcid];
            return true;
        }

        if (values.ContainsKey(0))
        {
            value = values[0];
            return true;
        }

        value = string.Empty;
        return false;
    }

    #endregion
}
