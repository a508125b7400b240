/*
 * Parses and verifies license keys, and keeps the program's settings in memory, on disk and per
 * brand. A key is split into a licensee name, four hexadecimal feature words and a hex signature.
 * ToolLicense checks that signature with an RSA public key before it trusts the licensee or any
 * feature bit. ToolSettingsAccess holds one persisted and one session-only ToolSettings in static
 * fields that every caller shares, and the parameterless load and save calls use the path last set
 * through Path or LoadSettings(path). Brand snapshots live in the persisted settings under
 * "BrandSettings", keyed by the licensee of the current key, and TranslationChange is a separate
 * record of one edited translation value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Win32;


namespace Structure
{
    /// <summary>
    /// Static helpers that parse a license key and check its RSA signature. Every public check
    /// parses the key again from scratch, so no parsed state is kept between calls.
    /// </summary>
    public static class ToolLicense
    {
        /// <summary>
        /// Separators GetLicense tries, in this order. The first one that splits the key into
        /// exactly six fields with valid hex feature words wins.
        /// </summary>
        public static IEnumerable<string> ValidSeparators
        {
            get
            {
                // A new array is built on each read, so callers cannot change the list that later
                // parses see.
                return new string[] { "-", "#", "~", " " };
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static string GetLicensee(string licenseKey)
        {
            // The key is parsed here and then parsed again inside IsValidLicense. A key that fails
            // either step gives the same "INVALID" result.
            License license = GetLicense(licenseKey);
            if (license != null)
            {
                if (IsValidLicense(licenseKey))
                {
                    // The licensee name is returned only after the signature over the name and
                    // feature words has been verified.
                    return license.Manufacturer;
                }
                else
                {
                    return "INVALID";

                }
            }
            else
            {
                return "INVALID";
            }
        }

        public static string GetLicenseeDisplayName(string licenseKey)
        {
            // Always throws, so any caller gets an exception instead of a name.
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Splits a key of the form name, sep, hex, sep, hex, sep, hex, sep, hex, sep, checksum
        /// into a License, or returns null when no separator fits. For example,
        /// "Acme-1F-0-0-0-AB12" gives Manufacturer "Acme", Features1 31, the other three feature
        /// words 0, and CheckSum "AB12".
        /// </summary>
        private static License GetLicense(string licenseKey)
        {
            // One License object is reused for every separator attempt. A failed attempt can leave
            // some fields set, but the method returns null unless a later attempt fills them all.
            License license = new License();
            string dummyString = licenseKey;
            bool ok = false;

            // Exceptions inside the loop, including a null key or a non-hex or empty feature
            // field, are caught, and the next separator is tried.
            foreach (var separator in ValidSeparators)
            {
                try
                {
                    //Getting Licensee ----------------------------------------------------------
                    int ix = dummyString.IndexOf(separator, 0, StringComparison.CurrentCulture);
                    // When the separator is absent, ix is -1, so this search starts at 0, also
                    // finds nothing, and the attempt is skipped by the check below.
                    int ix2 = dummyString.IndexOf(separator, ix + 1, StringComparison.CurrentCulture);
                    int ix3 = dummyString.IndexOf(separator, ix2 + 1, StringComparison.CurrentCulture);
                    int ix4 = dummyString.IndexOf(separator, ix3 + 1, StringComparison.CurrentCulture);
                    int ix5 = dummyString.IndexOf(separator, ix4 + 1, StringComparison.CurrentCulture);

                    // Needs exactly five separators. A sixth one after ix5 skips this separator,
                    // so a name that contains "-" can still parse with "#", "~" or a space.
                    if (ix2 < 0 | ix3 < 0 | ix4 < 0 | ix5 < 0 | dummyString.IndexOf(separator, ix5 + 1, StringComparison.CurrentCulture) > 0)
                    {
                        continue;
                    }

                    int n = dummyString.Length;
                    license.Manufacturer = dummyString.Substring(0, ix);
                    string feat1String = dummyString.Substring(ix + 1, ix2 - ix - 1);
                    string feat2String = dummyString.Substring(ix2 + 1, ix3 - ix2 - 1);
                    string feat3String = dummyString.Substring(ix3 + 1, ix4 - ix3 - 1);
                    string feat4String = dummyString.Substring(ix4 + 1, ix5 - ix4 - 1);
                    // The checksum is everything after the fifth separator, up to the end of the
                    // key, and may be empty.
                    license.CheckSum = dummyString.Substring(ix5 + 1, n - ix5 - 1);

                    // Base-16 parsing throws on empty or non-hex text and on values above 64 bits.
                    // The catch below turns that into a failed attempt.
                    license.Features1 = Convert.ToUInt64(feat1String, 16);
                    license.Features2 = Convert.ToUInt64(feat2String, 16);
                    license.Features3 = Convert.ToUInt64(feat3String, 16);
                    license.Features4 = Convert.ToUInt64(feat4String, 16);
                    ok = true;
                    break;
                }
                catch
                {
                    ok = false;
                }
            }


            if (!ok)
            {
                return null;
            }

            return license;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static bool HasLicenseFeature(string licenseKey, object feature)
        {
            License license = GetLicense(licenseKey);
            if (license == null)
            {
                return false;
            }

            // The signed message is the licensee name followed by the four feature words as
            // uppercase hex without leading zeros. For example, "Acme" with words 31, 0, 0, 0
            // becomes "Acme1F000". It is hashed with SHA-1 over its UTF-16 bytes, so the signer
            // must build exactly the same text.
            string dummy = license.Manufacturer + license.Features1.ToString("X") + license.Features2.ToString("X") + license.Features3.ToString("X") + license.Features4.ToString("X");
            byte[] message = SHA1.HashData(Encoding.Unicode.GetBytes(dummy));
            // The public key comes from a program resource and is imported as a CryptoAPI key
            // blob.
            byte[] publicKey = (byte[])Helper.Deserialize(Structure.FileResource.PublicKey);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(publicKey);

            RSAPKCS1SignatureDeformatter verifier = new RSAPKCS1SignatureDeformatter(rsa);
            verifier.SetHashAlgorithm("SHA1");
            // The hex checksum is decoded pairwise into a fixed 512-byte buffer. A shorter
            // checksum leaves trailing zero bytes, and an odd length or more than 1024 hex digits
            // throws, which the catch turns into false.
            byte[] signature = new byte[512];
            try
            {
                for (int i = 0; i < license.CheckSum.Length; i += 2)
                {
                    string temp = license.CheckSum.Substring(i, 2);
                    int val = i / 2;
                    signature[val] = Convert.ToByte(temp, 16);
                }

            }
            catch
            {
                return false;
            }

            if (!verifier.VerifySignature(message, signature))
            {
                return false;
            }

            if (feature is LicenseFeatures1)
            {
                LicenseFeatures1 l = (LicenseFeatures1)feature;
                // Every bit of the requested flag must be present. A flag value of 0 therefore
                // passes for any key whose signature verifies.
                if (((ulong)l & license.Features1) == (ulong)l)
                {
                    return true;
                }
            }

            if (feature is LicenseFeatures2)
            {
                LicenseFeatures2 l = (LicenseFeatures2)feature;
                if (((ulong)l & license.Features2) == (ulong)l)
                {
                    return true;
                }
            }

            if (feature is LicenseFeatures3)
            {
                LicenseFeatures3 l = (LicenseFeatures3)feature;
                if (((ulong)l & license.Features3) == (ulong)l)
                {
                    return true;
                }
            }

            if (feature is LicenseFeatures4)
            {
                LicenseFeatures4 l = (LicenseFeatures4)feature;
                if (((ulong)l & license.Features4) == (ulong)l)
                {
                    return true;
                }
            }
            return false;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static List<int> GetLicenseLanguages(string licenseKey)
        {
            List<int> values = new List<int>();
            // Tests bits 0 to 62, one at a time. The loop ends when i doubles to 2^63, so the top
            // bit is never checked. Each test parses the key and verifies the signature again.
            for (ulong i = 1; i < 9223372036854775808ul; i *= 2)
            {
                if (HasLicenseFeature(licenseKey, (LicenseFeatures4)i))
                {
                    values.Add(Convert.ToInt32(((LicenseFeatures4)i).ToString().TrimStart('L')));
                }
            }
            return values;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static bool IsValidLicense(string licenseKey)
        {
            License license = GetLicense(licenseKey);
            if (license == null)
            {
                return false;
            }

            string dummy = license.Manufacturer + license.Features1.ToString("X") + license.Features2.ToString("X") + license.Features3.ToString("X") + license.Features4.ToString("X");
            byte[] message = SHA1.HashData(Encoding.Unicode.GetBytes(dummy)); ;
            byte[] publicKey = (byte[])Helper.Deserialize(Structure.FileResource.PublicKey);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(publicKey);

            RSAPKCS1SignatureDeformatter verifier = new RSAPKCS1SignatureDeformatter(rsa);

            verifier.SetHashAlgorithm("SHA1");
            byte[] signature = new byte[512];
            try
            {
                for (int i = 0; i < license.CheckSum.Length; i += 2)
                {
                    string temp = license.CheckSum.Substring(i, 2);
                    int val = i / 2;
                    signature[val] = Convert.ToByte(temp, 16);
                }
            }
            catch
            {
                return false;
            }

            return verifier.VerifySignature(message, signature);
        }
    }

    /// <summary>
    /// Plain holder for the six fields GetLicense splits out of a key. It has no checks of its own.
    /// </summary>
    public class License
    {
        public License()
        {
        }
        public string Manufacturer { get; set; }
        public string CheckSum { get; set; }
        public ulong Features1 { get; set; }
        public ulong Features2 { get; set; }
        public ulong Features3 { get; set; }
        public ulong Features4 { get; set; }
    }

    /// <summary>
    /// Serializable bag of options that ToolSettingsAccess saves and loads as a whole. Both
    /// dictionaries have public setters and may be replaced or set to null.
    /// </summary>
    [Serializable()]
   public class ToolSettings
    {
        /// <summary>
        /// Maps a database label to its own option dictionary. Brand snapshots use it to keep one
        /// option set per label.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _databaseSettings = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// General options keyed by name. Values are untyped, so readers cast them and a wrong type
        /// throws at the cast.
        /// </summary>
        private Dictionary<string, object> m_Content = new Dictionary<string, object>();

        public Dictionary<string, object> Content
        {
            get
            {
                return m_Content;
            }
            set
            {
                m_Content = value;
            }
        }

        public Dictionary<string, Dictionary<string, object>> DatabaseSettings { get => _databaseSettings; set => _databaseSettings = value; }
    }

    /// <summary>
    /// Process-wide settings store. _settings is what gets saved and loaded, _tempSettings holds
    /// session values that no save method writes, and the brand methods keep per-licensee copies
    /// inside _settings under "BrandSettings".
    /// </summary>
    public static class ToolSettingsAccess
    {
        private static ToolSettings _settings = new ToolSettings();
        private static ToolSettings _tempSettings = new ToolSettings();

        private static string _path = string.Empty;
        public static string Path { get => _path; set => _path = value; }

        /// <summary>
        /// Returns defaultValue when the key is missing or holds null. Otherwise it casts, so a
        /// stored value of another type throws InvalidCastException.
        /// </summary>
        public static T GetOptionSave<T>(string key, T defaultValue)
        {
            var value = GetOption(key);
            return value == null ? defaultValue : (T)value;
        }

        public static void SetOption(string key, object value)
        {
            SetOption(_settings, key, value);
        }

        public static void SetOption(ToolSettings settings, string key, object value)
        {
            settings.Content[key] = value;
        }

        public static string? GetLicenseKey()
        {
            // A stored value that is not a string throws on this cast. A missing key gives null.
            return (string)GetOption("LicenseKey");
        }

        public static object? GetOption(string key)
        {
            return GetOption(_settings, key);
        }

        /// <summary>
        /// Reads the labels of the live settings only, not those stored inside any brand snapshot.
        /// </summary>
        public static List<string> GetPossibleDatabaseLabels()
        {
            if (_settings.DatabaseSettings == null)
                return new List<string>();

            return _settings.DatabaseSettings.Keys.ToList();
        }

        /// <summary>
        /// A missing key and a key stored with a null value both return null, so callers cannot
        /// tell them apart.
        /// </summary>
        public static object GetOption(ToolSettings settings, string key)
        {
            if (!settings.Content.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return settings.Content[key];
            }
        }

        public static void SetSessionOption(string key, object value)
        {
            _tempSettings.Content[key] = value;
        }

        public static object GetSessionOption(string key)
        {
            return _tempSettings.Content.GetValueOrDefault(key);
        }

        /// <summary>
        /// Replaces the session bag instead of clearing it. A dictionary a caller got earlier from
        /// GetSessionOption's source is not emptied.
        /// </summary>
        public static void ClearSessionSettings()
        {
            _tempSettings = new ToolSettings();
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void LoadSettings(string path)
        {
            // _path is updated only after deserializing succeeds, so a failed load keeps the
            // previous path.
            _settings = (ToolSettings)Helper.Deserialize(path);
            _path = path;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void ImportSettings(string path)
        {
            bool noLogo = false;

            ToolSettings settings = (ToolSettings)Helper.Deserialize(path);

            foreach (var key in settings.Content.Keys)
            {
                SetOption(key, settings.Content[key]);
                if (key == "ManufLogo")
                {
                    noLogo = true;
                }
            }

            // noLogo is true when the import has a ManufLogo key. Without one, the logo is set to
            // null so a previous brand's logo does not stay behind.
            if (!noLogo)
            {
                SetOption("ManufLogo", null);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void ImportSettings(string path, string brand)
        {
            var brandSettings = GetOption("BrandSettings");
            var brandDictionary = brandSettings == null ? new Dictionary<string, ToolSettings>() : (Dictionary<string, ToolSettings>)brandSettings;
            // toolSettingExists is true when the brand has no entry yet. In that case a new
            // ToolSettings is created below, and the imported options are always copied into it.
            bool toolSettingExists = !brandDictionary.ContainsKey(brand);
            var bSettings = toolSettingExists ? new ToolSettings() : brandDictionary[brand];
            bSettings.DatabaseSettings = bSettings.DatabaseSettings ?? new Dictionary<string, Dictionary<string, object>>();

            ToolSettings settings = (ToolSettings)Helper.Deserialize(path);
            if (!settings.Content.ContainsKey("ManufLogo"))
            {
                SetOption(bSettings, "ManufLogo", null);
            }

            string? settingBrand = null;
            if (settings.Content.ContainsKey("DatabaseLabel"))
            {
                var dbLabel = (string)settings.Content["DatabaseLabel"];
                // The imported Content dictionary itself is stored under its label, not a copy, so
                // it holds every imported key, including any BrandSettings key.
                bSettings.DatabaseSettings[dbLabel] = settings.Content;
                settingBrand = dbLabel;
            }

            var currentLicense = GetLicenseKey();
            // GetLicensee returns "INVALID" for a key that does not verify. currentSettingsBrand
            // is therefore null only when no license key is stored.
            var currentSettingsBrand = currentLicense == null ? null : ToolLicense.GetLicensee(currentLicense);
            // Compares the live DatabaseLabel with the imported one. Both absent counts as equal,
            // because null == null.
            var otherBrandIsToolSettingsBrand = GetOptionSave<string>("DatabaseLabel", null) == settingBrand;

            // The brand entry's own options are overwritten when the brand is new, when no license
            // key is set, or when brand and label both match the live ones. In any other case only
            // the label entry and the ManufLogo reset reach the brand.
            if (toolSettingExists || currentSettingsBrand == null || ((brand == currentSettingsBrand) && otherBrandIsToolSettingsBrand))
            {
                foreach (var key in settings.Content.Keys.Where(key => key != "BrandSettings"))
                {
                    SetOption(bSettings, key, settings.Content[key]);
                }
            }

            if ((brand == currentSettingsBrand) && otherBrandIsToolSettingsBrand)
            {
                foreach (var key in settings.Content.Keys.Where(key => key != "BrandSettings"))
                {
                    SetOption(key, settings.Content[key]);
                }
            }

            // Writing the dictionary back is needed when it or the brand entry was newly created.
            // Existing ones are changed in place.
            brandDictionary[brand] = bSettings;
            SetOption("BrandSettings", brandDictionary);
        }

        /// <summary>
        /// Sets one option in a brand's snapshot, creating the brand entry and the BrandSettings
        /// dictionary when they are missing.
        /// </summary>
        public static void SetOption(string brand, string key, object value)
        {
            Dictionary<string, ToolSettings> brandDictionary;
            if (GetOption("BrandSettings") == null)
            {
                brandDictionary = new Dictionary<string, ToolSettings>();
            }
            else
            {
                brandDictionary = (Dictionary<string, ToolSettings>)GetOption("BrandSettings");
            }

            ToolSettings bSettings = brandDictionary.ContainsKey(brand) ? brandDictionary[brand] : new ToolSettings();
            SetOption(bSettings, key, value);

            brandDictionary[brand] = bSettings;
            SetOption("BrandSettings", brandDictionary);
        }

        /// <summary>
        /// Reads one option from a brand's snapshot. An unknown brand or a missing key both give
        /// null.
        /// </summary>
        public static object GetOption(string brand, string key)
        {
            Dictionary<string, ToolSettings> brandDictionary;
            if (GetOption("BrandSettings") == null)
            {
                brandDictionary = new Dictionary<string, ToolSettings>();
            }
            else
            {
                brandDictionary = (Dictionary<string, ToolSettings>)GetOption("BrandSettings");
            }
            return GetOption(brandDictionary.ContainsKey(brand) ? brandDictionary[brand] : new ToolSettings(), key);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void ImportSettingsWithoutLicense(string path)
        {
            bool noLogo = false;

            ToolSettings settings = (ToolSettings)Helper.Deserialize(path);

            foreach (var key in settings.Content.Keys)
            {
                if (key != "LicenseKey")
                {
                    SetOption(key, settings.Content[key]);
                }
                if (key == "ManufLogo")
                {
                    noLogo = true;
                }
            }

            if (!noLogo)
            {
                SetOption("ManufLogo", null);
            }
        }

        public static void ImportSettings(ToolSettings settings)
        {
            ImportSettings(settings, null);
        }

        /// <summary>
        /// Merges either the top-level options, when databaseLabel is null, or one label's option
        /// set into the live settings. An unknown label throws KeyNotFoundException from the
        /// dictionary indexer.
        /// </summary>
        public static void ImportSettings(ToolSettings settings, string? databaseLabel)
        {
            bool noLogo = false;

            var newSettings = settings;

            var settingSet = databaseLabel == null ? newSettings.Content : newSettings.DatabaseSettings[databaseLabel];

            foreach (var key in settingSet.Keys)
            {
                SetOption(key, settingSet[key]);
                if (key == "ManufLogo")
                {
                    noLogo = true;
                }
            }

            if (!noLogo)
            {
                SetOption("ManufLogo", null);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void StoreBrandSetting()
        {
            string manufacturer;
            try
            {
                manufacturer = ToolLicense.GetLicensee((string)GetOption("LicenseKey"));
            }
            catch
            {
                return;
            }

            Dictionary<string, ToolSettings> brandDictionary;
            if (GetOption("BrandSettings") == null)
            {
                brandDictionary = new Dictionary<string, ToolSettings>();
            }
            else
            {
                brandDictionary = (Dictionary<string, ToolSettings>)GetOption("BrandSettings");
            }

            ToolSettings settings = new ToolSettings();
            if (brandDictionary.ContainsKey(manufacturer))
            {
                // The brand's existing label dictionary is carried over, so option sets saved
                // earlier for other labels are kept.
                settings.DatabaseSettings = brandDictionary[manufacturer].DatabaseSettings;
            }

            // A blank or whitespace label counts as no label. Then only the top-level snapshot is
            // written.
            bool hasDatabaseLabel = _settings.Content.ContainsKey("DatabaseLabel") && !string.IsNullOrWhiteSpace((string)_settings.Content["DatabaseLabel"]);
            string? databaseLabel = null;
            if (hasDatabaseLabel)
            {
                databaseLabel = (string)_settings.Content["DatabaseLabel"];
            }

            if (hasDatabaseLabel && !settings.DatabaseSettings.ContainsKey(databaseLabel))
            {
                settings.DatabaseSettings.Add(databaseLabel, new Dictionary<string, object>());
            }

            // BrandSettings is left out so a snapshot never contains the brand dictionary itself.
            // With a label, each option is also copied into that label's set.
            foreach (var key in _settings.Content.Keys.Where(key => key != "BrandSettings"))
            {
                settings.Content[key] = _settings.Content[key];
                if (hasDatabaseLabel)
                {
                    settings.DatabaseSettings[databaseLabel][key] = _settings.Content[key];
                }
            }

            brandDictionary[manufacturer] = settings;
            SetOption("BrandSettings", brandDictionary);
        }

        public static void ReStoreBrandSetting(string brand)
        {
            Dictionary<string, ToolSettings> brandDictionary = (Dictionary<string, ToolSettings>)GetOption("BrandSettings");

            string brandManufacturer = brand;
            string? databaseLabel = null;
            if (brand.Contains(" - "))
            {
                // Only the first two parts are used, so "A - B - C" gives label "B".
                var split = brand.Split(new string[] { " - " }, StringSplitOptions.None);
                if (brandDictionary != null && brandDictionary.ContainsKey(split[0].Trim()))
                {
                    brandManufacturer = split[0].Trim();
                    databaseLabel = split[1].Trim();
                }
            }

            if (brandDictionary == null || !brandDictionary.ContainsKey(brandManufacturer))
            {
                // Also thrown when no brand dictionary exists at all.
                throw new ArgumentException("Brand not found");
            }

            // Clearing first drops keys the restored brand lacks. BrandSettings is then put back,
            // because Clear removed it too, before the brand's options are merged in.
            _settings.Content.Clear();
            SetOption("BrandSettings", brandDictionary);
            ImportSettings(brandDictionary[brandManufacturer], databaseLabel);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void SaveSettingsWithoutBrands()
        {
            Helper.Serialize(_settings, _path);

            // Any exception while reading or writing the file's security is swallowed, so the save
            // completes even when the rule is not applied.
            try
            {
                FileSecurity fSecurity = new FileSecurity(_path, AccessControlSections.All);
                fSecurity.SetAccessRule(new FileSystemAccessRule("Jeder", FileSystemRights.FullControl, AccessControlType.Allow));
                FileInfo fd = new FileInfo(_path);
                fd.SetAccessControl(fSecurity);
            }
            catch
            {
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void SaveSettingsWithoutBrands(string path)
        {
            Helper.Serialize(_settings, path);

            try
            {
                FileSecurity fSecurity = new FileSecurity(path, AccessControlSections.All);
                fSecurity.SetAccessRule(new FileSystemAccessRule("Jeder", FileSystemRights.FullControl, AccessControlType.Allow));
                FileInfo fd = new FileInfo(path);
                fd.SetAccessControl(fSecurity);
            }
            catch
            {
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void SaveSettings(string path)
        {
            StoreBrandSetting();
            Helper.Serialize(_settings, path);
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void LoadSettings()
        {
            // Deserializes the file twice, once to test for null and once to keep the result. A
            // null result throws and leaves the previous settings in place.
            if (Helper.Deserialize(_path) != null)
            {
                _settings = (ToolSettings)Helper.Deserialize(_path);
            }
            else
            {
                throw new Exception("Failed to load settings");
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called")]
        public static void SaveSettings()
        {
            StoreBrandSetting();
            Helper.Serialize(_settings, _path);
        }
    }

    /// <summary>
    /// Records one edited translation value with its ids, the old and new text, and an untyped tag
    /// object.
    /// </summary>
    public class TranslationChange
    {
        /// <summary>
        /// Short form that passes an empty string as the type name.
        /// </summary>
        public TranslationChange(int id, int languageId, int typeId, int dialDefined, string oldValue, string newValue, object cellTag) : this(id, languageId, typeId, dialDefined, oldValue, newValue, cellTag, string.Empty)
        {
        }

        public TranslationChange(int id, int languageId, int typeId, int dialDefined, string oldValue, string newValue, object cellTag, string typeName)
        {
            this.Id = id;
            this.LanguageId = languageId;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.TypeId = typeId;
            this.DialDefined = dialDefined;
            this.CellTag = cellTag;
            this.TypeName = typeName;
        }

        public int Id { get; set; }
        public int LanguageId { get; set; }
        public int TypeId { get; set; }
        public int DialDefined { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }

        public object CellTag { get; set; }

        public string TypeName { get; set; }
    }
}
