/*
 * Collects static helpers used across the program: building export file names from a configured
 * placeholder pattern, creating and querying the database, building connection strings, filtering
 * DataGridView rows, converting between files, bytes, images and serialized objects, comparing
 * version strings and classifying luminaires. ExportLDT is the largest path: it walks every data
 * item and light-emitting object of an article, takes an LDT text from the surface, a lamp or an
 * equipment, rewrites its name, dimension and lamp-set entries, and writes it to disk. Static
 * state includes the version strings filled by SetDatabaseVersions, the placeholder, socket and
 * code tables, and the range table that InitPropertyCheck must fill before CheckProperties has
 * anything to compare. Members that touch the database read their settings through
 * ToolSettingsAccess and branch on DBA.DBMSType, so that type has to be set before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Dial.Graphics;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.M3DToolBox;
using Dial.Dialux.UnifiedLuminaireData;
using Dial.IO;
using Dial.PhotometrySuite.Charts.DataImpl;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Import;
using Dial.PhotometrySuite.Import.Public;
using Dial.Security.Cryptography;

namespace Structure
{
    public static class Helper
    {
        #region Properties

        /// <summary>
        /// Filled by SetDatabaseVersions from the "MinRequiredDMTVersion" status entry of the
        /// database at the DBPath setting; stays null until that call, and its public setter lets
        /// other code overwrite it.
        /// </summary>
        public static string LastOpenendWithDmsVersion { get; set; }

        /// <summary>
        /// Only this class can assign it; SetDatabaseVersions copies the "DatabaseVersion" status
        /// entry here, so it is null before that call.
        /// </summary>
        public static string DBEnumVersion { get; private set; }
        public static int PreviousDatabaseVersion { get; set; }

        // these patterns define the possible placeholders for ULD file names
        private static readonly string[] _uldFileNamePatterns = new[]
                                                                {
                                                                    "<Manufacturer_Name>",
                                                                    "<Article_ID>",
                                                                    "<Article_Name>",
                                                                    "<Article_Number>",
                                                                    "<Article_Identifier>",
                                                                    "<Article_EAN>",
                                                                    "<Equipment_Power>",
                                                                    "<Lamp_Name>",
                                                                    "<Lamp_Number>",
                                                                    "<Lamp_Flux>",
                                                                    "<Lamp_ColorTemperature>",
                                                                    "<Lamp_Power>",
                                                                };


        /// <summary>
        /// Returns the array field itself, so a caller that writes into it changes the placeholders
        /// every later substitution uses. CreateUldFileName and CreateDxLampFileName address the
        /// entries by index 0 to 11, so reordering or inserting entries changes which value
        /// replaces which placeholder.
        /// </summary>
        public static string[] UldFileNamePatterns
        {
            get { return _uldFileNamePatterns; }
        }

        /// <summary>
        /// Placeholder table for archive names; it holds more entries than the ULD table, in
        /// another order, and spells the colour temperature placeholder &lt;Lamp_CCT&gt; rather
        /// than &lt;Lamp_ColorTemperature&gt;, so its indices do not line up with
        /// UldFileNamePatterns.
        /// </summary>
        private static readonly string[] _uldZipArchiveFileNamePatterns = new[]
                                                                          {
                                                                              "<Manufacturer_Name>",
                                                                              "<Article_Name>",
                                                                              "<Article_ID>",
                                                                              "<Article_Identifier>",
                                                                              "<Article_Number>",
                                                                              "<Article_EAN>",
                                                                              "<Lamp_Name>",
                                                                              "<Lamp_Power>",
                                                                              "<Lamp_Number>",
                                                                              "<Lamp_Flux>",
                                                                              "<Lamp_CCT>",
                                                                              "<Lamp_Socket>",
                                                                              "<Lamp_LightColour>",
                                                                              "<Lamp_CRI>",
                                                                              "<Lamp_Type>"
                                                                          };

        /// <summary>
        /// Hands out the shared array, so writes through it affect every reader of this table.
        /// </summary>
        public static string[] UldZipArchiveFileNamePatterns
        {
            get { return _uldZipArchiveFileNamePatterns; }
        }

        /// <summary>
        /// Fixed list of socket designations in display order; some designations occur twice (G8.5,
        /// G9 and G13), so code that needs unique values has to remove duplicates itself.
        /// </summary>
        private static readonly string[] m_Sockets = new[]
                                                     {
                                                         "---", "2G7", "2G8", "2G10", "2G11", "2G13", "2GX13", "A01", "A02", "A03", "B14.5", "B15d",
                                                         "B15s", "B21s-4", "B22", "B22d", "B22d-3", "B24s-3", "B95", "BA7s", "BA9s", "BA15d", "BA15s", "BA20d",
                                                         "BA20s", "BAU15s", "BAW15d", "BAX15d", "BAY15d", "BAZ15d", "BY22d", "E5.5", "E10", "E11", "E12", "E14",
                                                         "E16", "E17", "E18", "E26", "E27", "E33", "E39", "E40", "EZ10", "Fa4", "Fa6", "Fa8", "FaX1.5", "Fc2",
                                                         "G3.9", "G4", "G5", "G5.3", "G5.3-4.8", "G8.5", "G9", "G13", "G6.35", "G6.35-15", "G6.35-20",
                                                         "G6.35-25", "G8.5", "G9", "G9.5", "G10q", "G12", "G13", "G22", "G23", "G24d-1", "G24d-2", "G24d-3",
                                                         "G24q-1", "G24q-2", "G24q-3", "G38", "G53", "GR8", "GR8 2p", "GR10", "GR10q 4p", "GR10q-3 4p",
                                                         "GU4", "GU5.3", "GU6.5", "GU8.5", "GU9", "GU10", "GU24", "GX10-q1", "GX3.5", "GX5.3", "GX6.35",
                                                         "GX6.35-15", "GX6.35-25", "GX8.5", "GX9.5", "GX10", "GX12", "GX12-1", "GX16d", "GX24d-1", "GX24d-2",
                                                         "GX24d-3", "GX24q-1", "GX24q-2", "GX24q-3", "GX24q-4", "GX24q-5", "GX24q-6", "GX38q", "GX53", "GX53-1",
                                                         "GY4", "GY5.3", "GY6.35", "GY9.5", "GY16", "GY17q", "GY22", "GY29.3", "GY29.3-1", "GZ4", "GZ6.35", "GZ9.5",
                                                         "GZ10", "GZX9.5", "GZY9.5", "GZZ9.5", "HPL", "K12s-64", "P13.5", "P28s", "P30s", "P32d", "PG12-1", "PG12-2",
                                                         "PG12-3", "PGJ5", "PGJ50", "PGX12-1", "PGX12-2", "PGZ12", "PK30d", "PX26d", "PX28s", "QyY29.3", "R7s",
                                                         "R7s-15", "R7s-18", "R7s-24", "R17d", "R18s", "Rx7s", "S14d", "S14s", "S15d", "S15s", "S19", "S20s",
                                                         "SFc10-4", "SX15s", "W4.3", "X515"
                                                     };

        /// <summary>
        /// Returns the same array instance on every call rather than a copy.
        /// </summary>
        public static string[] Sockets
        {
            get { return m_Sockets; }
        }

        /// <summary>
        /// Fixed list of lamp-type codes exposed through ILCOS; like the other tables it is shared,
        /// so callers must not modify it.
        /// </summary>
        private static readonly string[] m_ILCOS = new[] { "IA", "IB", "IN", "IR", "IPAR", "HS", "HD", "HR", "HM", "HA", "HP", "FD", "FS", "FB", "ST", "SE", "SC", "SD", "SR", "LS", "QT", "QE", "QC", "QR", "QB", "MT", "ME", "MC", "MD", "MN", "MR", "XX", "XIR", "XUV", "LED" };
        public static string[] ILCOS
        {
            get { return m_ILCOS; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns where the LumType2 luminaire-type data lives: for an MSAccess2000 setup a file
        /// of that name beside the executable, otherwise a server connection string for a database
        /// named LumType2 built from the stored server URL, user name and password, with the
        /// licensee prefix added to the user name. Any exception while reading settings or building
        /// the string yields an empty string, so callers must treat empty as unavailable.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static string LumDataPath
        {
            get
            {
                string lumDataPath;
                try
                {
                    if (DBA.DBMSType == StructureEnums.DatabaseTypes.MSAccess2000)
                    {
                        lumDataPath = Application.StartupPath + "\\LumType2.mdb";
                    }
                    else
                    {
                        // Each option is cast straight to string; an option holding another type
                        // throws InvalidCastException, which the catch below turns into an empty
                        // result.
                        var dbServerUrl = (string)ToolSettingsAccess.GetOption("DBServerURL");
                        var dbServerUsername = (string)ToolSettingsAccess.GetOption("DBServerUsername");
                        var dbServerPassword = (string)ToolSettingsAccess.GetOption("DBServerPassword");
                        lumDataPath = GenerateConnectionString(dbServerUrl, "LumType2", dbServerUsername, dbServerPassword, true);
                    }
                }
                catch
                {
                    lumDataPath = string.Empty;
                }
                return lumDataPath;
            }
        }

        /// <summary>
        /// Reads the UldFileNamePattern setting and replaces each placeholder from
        /// UldFileNamePatterns with the article's data; returns false with an empty name when the
        /// setting is empty or the article is null. Example: pattern
        /// "&lt;Manufacturer_Name&gt;_&lt;Article_Number&gt;" with manufacturer "Mfr" and number
        /// "A1" gives "Mfr_A1", invalid characters are then removed and ".uld" appended, giving
        /// "Mfr_A1.uld".
        /// </summary>
        public static bool CreateUldFileName(Article article, out string fileName)
        {
            fileName = string.Empty;
            var fileNamePattern = ToolSettingsAccess.GetOptionSave("UldFileNamePattern", string.Empty);
            if (string.IsNullOrEmpty(fileNamePattern) || article == null) return false;

            // The lamp is used through ?. below, so without a default lamp every lamp placeholder
            // is replaced by null, which string.Replace treats as removing the placeholder.
            Equipment activeLum = article.GetDefaultEquipment();
            LampGeometry lampGeo = article.GetDefaultLamp();

            // Replacements run in index order; since no placeholder text contains another, the
            // order only matters when a substituted value itself contains placeholder text, which
            // would then be replaced by a later step.
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[0], article.Manufacturer);
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[1], article.ID.ToString());
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[2],
                                                      article.GetName(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[3],
                                                      article.GetNumber(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[4], article.InternalIdentifier);
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[5],
                                                      article.Ean);
            // Numbers are formatted with the invariant culture so a point, not a locale-dependent
            // comma, ends up in the file name.
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[6],
                                                      activeLum.TotalLoad.ToString(CultureInfo.InvariantCulture));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[7],
                                                      lampGeo?.GetName(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[8],
                                                      lampGeo?.GetNumber(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[9],
                                                      lampGeo?.LampData?.Flux.ToString(CultureInfo.InvariantCulture));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[10],
                                                      lampGeo?.LampData?.ColorTemperature);
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[11],
                                                      lampGeo?.LampData?.Power.ToString(CultureInfo.InvariantCulture));

            // Invalid characters are removed rather than replaced, so a value such as "A/B"
            // contributes "AB" to the name.
            fileName = CreateProperFileName(fileNamePattern);

            // The lowered comparison keeps a pattern that already ends in ".ULD" or ".uld" from
            // getting a second extension.
            if (!fileName.ToLower().EndsWith(".uld"))
                fileName = string.Format("{0}.uld", fileName);

            return true;
        }

        /// <summary>
        /// Uses the same UldFileNamePattern setting as CreateUldFileName but fills only the first
        /// six placeholders from the lamp geometry: manufacturer from its lamp data (empty when
        /// there is none), ID, name, number, EAN, and an empty value for
        /// &lt;Article_Identifier&gt;. Placeholders 6 to 11 stay in the text as written, and on
        /// Windows, where &lt; and &gt; are invalid file-name characters, a leftover
        /// "&lt;Lamp_Name&gt;" ends up as "Lamp_Name".
        /// </summary>
        public static bool CreateDxLampFileName(LampGeometry lampGeometry, out string fileName)
        {
            fileName = string.Empty;
            var fileNamePattern = ToolSettingsAccess.GetOptionSave("UldFileNamePattern", string.Empty);
            if (string.IsNullOrEmpty(fileNamePattern) || lampGeometry == null) return false;

            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[0],
                                                      lampGeometry.LampData != null ? lampGeometry.LampData.Manufacturer : string.Empty);
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[1], lampGeometry.ID.ToString());
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[2],
                                                      lampGeometry.GetName(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[3],
                                                      lampGeometry.GetNumber(0));
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[4], string.Empty);
            fileNamePattern = fileNamePattern.Replace(UldFileNamePatterns[5], lampGeometry.EanGtin);
            // Trimming removes spaces left at either end where a placeholder was replaced by an
            // empty value, as <Article_Identifier> always is here.
            fileNamePattern = fileNamePattern.Trim();
            fileName = CreateProperFileName(fileNamePattern);

            if (!fileName.ToLower().EndsWith(".dxlamp"))
                fileName = string.Format("{0}.dxlamp", fileName);

            return true;
        }

        /// <summary>
        /// Creates a new empty DMS database
        /// </summary>
        /// <param name="pathToDxbFileToCreate"></param>
        /// <param name="overwriteExistingFile"></param>
        public static void CreateNewDatabaseFromTemplate(string pathToDxbFileToCreate, bool overwriteExistingFile)
        {
            // Passes catchException false, so every failure, including an existing file when
            // overwriting is off, reaches the caller.
            CreateNewDatabaseFromTemplate(pathToDxbFileToCreate, overwriteExistingFile, false);
        }

        /// <summary>
        /// Creates a new empty DMS database
        /// </summary>
        /// <param name="pathToDxbFileToCreate"></param>
        /// <param name="overwriteExistingFile"></param>
        /// <param name="catchException"></param>
        public static void CreateNewDatabaseFromTemplate(string pathToDxbFileToCreate, bool overwriteExistingFile, bool catchException)
        {
            try
            {
                // An existing file is deleted first when overwriting is allowed; otherwise an
                // IOException is raised before anything is written, so the existing database stays
                // as it was.
                if (System.IO.File.Exists(pathToDxbFileToCreate))
                    if (overwriteExistingFile)
                        System.IO.File.Delete(pathToDxbFileToCreate);
                    else
                        throw new IOException("File already exists.");

                // Writes the bytes of FileResource.TemplateDatabase to the target path, so the new
                // database is a copy of that template.
                Bytes2File(FileResource.TemplateDatabase, pathToDxbFileToCreate);
            }
            catch (Exception)
            {
                // With catchException true every failure, including the "File already exists."
                // IOException, is swallowed and the caller receives no signal; checking
                // File.Exists afterwards is the only way to tell.
                if (!catchException)
                    throw;
            }
        }

        /// <summary>
        /// Maps a property name to the type and range CheckProperties expects. It is empty until
        /// InitPropertyCheck runs and, being static, is shared by every CheckProperties call in the
        /// process.
        /// </summary>
        private static readonly Dictionary<string, PropertyCheckInformation> m_CheckInfos = new Dictionary<string, PropertyCheckInformation>();

        /// <summary>
        /// One range entry: Type is compared by full name with the reflected property type, and
        /// values below MinValue or above MaxValue trigger a message, so both bounds themselves are
        /// accepted.
        /// </summary>
        private class PropertyCheckInformation
        {
            public string Name { get; internal set; }
            public Type Type { get; internal set; }
            public double MinValue { get; internal set; }
            public double MaxValue { get; internal set; }
        }

        /// <summary>
        /// Registers four double properties, HeightC0, HeightC90, HeightC180 and HeightC270, each
        /// with the range 0 to 10. Dictionary.Add throws ArgumentException on a duplicate key, so a
        /// second call fails at the first entry; call it once per process.
        /// </summary>
        public static void InitPropertyCheck()
        {
            var heightC0CI = new PropertyCheckInformation { Name = "HeightC0", Type = typeof(Double), MinValue = 0, MaxValue = 10 };
            m_CheckInfos.Add(heightC0CI.Name, heightC0CI);
            var heightC90CI = new PropertyCheckInformation { Name = "HeightC90", Type = typeof(Double), MinValue = 0, MaxValue = 10 };
            m_CheckInfos.Add(heightC90CI.Name, heightC90CI);
            var heightC180CI = new PropertyCheckInformation { Name = "HeightC180", Type = typeof(Double), MinValue = 0, MaxValue = 10 };
            m_CheckInfos.Add(heightC180CI.Name, heightC180CI);
            var heightC270CI = new PropertyCheckInformation { Name = "HeightC270", Type = typeof(Double), MinValue = 0, MaxValue = 10 };
            m_CheckInfos.Add(heightC270CI.Name, heightC270CI);
        }

        /// <summary>
        /// Checks the extension against the patterns of every installed GDI+ image encoder. Encoder
        /// patterns come as lists such as "*.BMP;*.DIB", so the extension is lowered and prefixed
        /// with "*": "photo.JPG" becomes "*.jpg" and matches. Only formats that can be written
        /// count, not ones that can merely be read.
        /// </summary>
        public static bool IsRecognisedImageFile(string fileName)
        {
            var fileExtension = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(fileExtension))
                fileExtension = "*" + fileExtension.ToLowerInvariant();

            var formatExtensions = new List<string>();
            var imageEncoders = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo imageCodecInfo in imageEncoders)
                formatExtensions.AddRange(imageCodecInfo.FilenameExtension.ToLowerInvariant().Split(";".ToCharArray()));

            return formatExtensions.Contains(fileExtension);
        }

        /// <summary>
        /// NICHT UEBERSCHREIBEN!
        /// </summary>
        /// <param name="part"></param>
        public static void CheckProperties(object part)
        {
            // Walks an object's public properties recursively: value-type properties that appear
            // in m_CheckInfos with a matching type are compared with the range and a MessageBox is
            // shown below MinValue or above MaxValue, while reference-type properties are
            // descended into. A null object ends that branch, and exceptions from any single
            // property are swallowed so the walk continues with the next one.
            if (part == null)
                return;

            PropertyInfo[] propertyCollection = part.GetType().GetProperties();
            foreach (PropertyInfo propertyElement in propertyCollection)
            {
                try
                {
                    // Only value types are range-checked; everything else, strings included, is
                    // treated as a nested object and walked in turn.
                    if (propertyElement.PropertyType.IsValueType)
                    {
                        if (m_CheckInfos.ContainsKey(propertyElement.Name) &&
                            m_CheckInfos[propertyElement.Name].Type.FullName == propertyElement.PropertyType.FullName)
                            if (propertyElement.PropertyType == typeof(double) || propertyElement.PropertyType == typeof(int))
                                try
                                {
                                    // The value is fetched separately for each bound; a value
                                    // equal to MinValue or MaxValue passes without a message.
                                    if ((double)propertyElement.GetValue(part, null) < m_CheckInfos[propertyElement.Name].MinValue)
                                    {
                                        // The message starts with the object's ToString, so its
                                        // wording depends on the type being checked.
                                        MessageBox.Show(part + ": Value " + propertyElement.Name + " < minimum");
                                    }

                                    if ((double)propertyElement.GetValue(part, null) > m_CheckInfos[propertyElement.Name].MaxValue)
                                    {
                                        MessageBox.Show(part + ": Value " + propertyElement.Name + " > maximum");
                                    }
                                }
                                catch { }
                    }
                    else
                        CheckProperties(propertyElement.GetValue(part, null));
                }
                catch { }
            }
        }

        /// <summary>
        /// Opens the database named by the DBPath setting, copies two status entries into
        /// LastOpenendWithDmsVersion and DBEnumVersion, and closes it again. Call it before any
        /// code that reads those two properties, which are null until then.
        /// </summary>
        public static void SetDatabaseVersions()
        {
            var dba = new DBA((string)ToolSettingsAccess.GetOption("DBPath"));
            dba.OpenDBConnection();
            LastOpenendWithDmsVersion = dba.GetDatabaseStatus("MinRequiredDMTVersion", false);
            DBEnumVersion = dba.GetDatabaseStatus("DatabaseVersion", false);
            dba.CloseDBConnection();
        }

        /// <summary>
        /// Returns true when the query finds at least one node of type 33 that has a link to a
        /// parent other than 3; an empty result and every failure, including an unopenable
        /// database, give false.
        /// </summary>
        public static bool CheckRegionAssignments(string dbPath)
        {
            var dba = new DBA(dbPath);
            try
            {
                dba.OpenDBConnection();
                // DISTINCT collapses a node with several qualifying links to one row; only whether
                // any row exists is used.
                const string sql = @"SELECT DISTINCT Node.ID FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
                                                WHERE (((Node.NodeTypeID)=33) AND (Not (NodeLink.ParentID)=3));";
                using (var dt = dba.ExecuteDBQuery(sql, null, false))
                {
                    if (dt != null)
                    {
                        var rows = dt.Rows;
                        if (rows != null && rows.Count > 0)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                // The finally closes the connection on every path, including the early return from
                // inside the using block.
                dba.CloseDBConnection();
            }

            return false;
        }

        /// <summary>
        /// Wraps DatabaseStructureUpdater: a false result is reported as DBNoFile and true as
        /// Equal, so callers of this method never see any other CompareResult value.
        /// </summary>
        [Obsolete("Use DatabaseStructureUpdater.UpdateDatabase(string pathToDatabaseToUpdate) instead.")]
        public static DBStructureComparer.CompareResult CheckAndUpdateDBStructure(string pathCurrentDB)
        {
            var dbStructureUpdater = new DatabaseStructureUpdater();

            if (!dbStructureUpdater.UpdateDatabase(pathCurrentDB))
                return DBStructureComparer.CompareResult.DBNoFile;

            return DBStructureComparer.CompareResult.Equal;
        }

        /// <summary>
        /// Belirlenen Serverdaki Datenbank'a ulassmak icin bu fonksiyon kullanlr
        /// DMS'i internetten belirlenen serverdakni SQL Serversi gelmek icin gerekli fonksiyondur.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="addUserPrefix"></param>
        /// <returns></returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static string GenerateConnectionString(string server, string database, string userName, string password, bool addUserPrefix)
        {
            // With addUserPrefix the user name becomes the upper-cased licensee of the stored
            // license key joined by "_": licensee "abc" and user "u1" give "ABC_u1".
            if (addUserPrefix)
            {
                userName = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper() + "_" + userName;
            }
            // Stays empty when DBMSType is neither PostgreSQL nor MSSQLServer, for example
            // MSAccess2000.
            var dummy = string.Empty;
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                // PostgreSQL string in key=value form with the port fixed at 5432 and connection
                // pooling enabled; the values are inserted exactly as given.
                dummy = "User ID=" + userName + //Benutzer
                        ";Password=" + password + //Passwort
                        ";Host=" + server + //Servername
                        ";Port=5432" + //Port
                        ";Database=" + database + //Datenbankname
                        "; Pooling=true;"; //Verbindungspooling nutzen
            }
            // The SQL Server string uses integrated Windows authentication via Trusted_Connection,
            // so userName and password, including the prefix added above, do not appear in it.
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.MSSQLServer)
            {
                dummy = "Server=" + server + ";Database=" + database + ";Trusted_Connection=True;";
            }

            return dummy;
        }

        /// <summary>
        /// Gibt die DMSPath anhand der benutzerdefineirten einstellungne wieder
        /// Egal welche DMS-Version oder Datenbanktyp...
        /// </summary>
        /// <param name="addUserPrefix"></param>
        /// <returns></returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static string GenerateConnectionString(bool addUserPrefix)
        {
            // For the two server types reads server, database name, user and password from the
            // settings and delegates; for any other DBMSType it returns the DBPath setting itself,
            // which is a file path rather than a connection string.
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL || DBA.DBMSType == StructureEnums.DatabaseTypes.MSSQLServer)
            {
                var server = (string)ToolSettingsAccess.GetOption("DBServerURL");
                var database = (string)ToolSettingsAccess.GetOption("DBServerDB");
                var userName = (string)ToolSettingsAccess.GetOption("DBServerUsername");
                var password = (string)ToolSettingsAccess.GetOption("DBServerPassword");
                return GenerateConnectionString(server, database, userName, password, addUserPrefix);
            }
            return (string)ToolSettingsAccess.GetOption("DBPath");
        }
        /// <summary>
        /// Formats the minimum version into a plain message box and passes its result through
        /// unchanged.
        /// </summary>
        public static DialogResult ShowUpdateNeededMessage(string minRequiredVersion)
        {
            return MessageBox.Show(string.Format("You need at least version {0} to use this database", minRequiredVersion));
        }

        /// <summary>
        /// Splits the name at every character invalid in a file name or path and joins the pieces
        /// with nothing, which deletes those characters: on Windows "a:b?c.ldt" becomes "abc.ldt".
        /// Directory separators are among them, so the result cannot point into another folder; a
        /// null name throws.
        /// </summary>
        public static string CreateProperFileName(string fileName)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            var invalidPathChars = Path.GetInvalidPathChars();
            var invalidChars = invalidFileNameChars.Union(invalidPathChars).ToArray();
            return string.Join(string.Empty, fileName.Split(invalidChars));
        }

        /// <summary>
        /// Writes LDT photometry files for one article into directory and returns how many were
        /// written. For each light-emitting object of each data item it can write three kinds of
        /// file: one from the surface's own LDC when that is an .ldt, one per lamp whose own .ldt
        /// applies, and one per equipment whose .ldt applies. Each copies the source text and
        /// overwrites its name, dimension and lamp-set entries with the article's data.
        /// </summary>
        public static int ExportLDT(Article luminaire, int langID, string directory, string manufName)
        {
            var count = 0;
            // No data items means nothing is written and 0 is returned.
            var dataItems = ULDEngine.GetDataItems(luminaire);
            if (dataItems.Count > 0)
            {
                var hasCaseSizeY = false;
                // Mounting types 4 and 64 switch the dimension mapping used below: with the flag
                // set, SizeZ competes with SizeY for the length and SizeX is written as height;
                // without it SizeX competes and SizeZ is the height.
                if (luminaire.MountingNode != null)
                {
                    if ((luminaire.MountingNode.DialuxMountingType == 4) || (luminaire.MountingNode.DialuxMountingType == 64))
                    {
                        hasCaseSizeY = true;
                    }
                }
                foreach (var di in dataItems)
                {
                    foreach (var leo in di.LEOList)
                    {
                        //Check if there is at least one lamp with no photometry or LDT photometry and photometry override useable
                        var leoUsesLampPhotometry = false;

                        // A lamp counts as using lamp photometry when it has no photometry file or
                        // its equipment may not override photometry; one such lamp is enough to
                        // allow the surface-based file even when the surface itself allows
                        // overriding.
                        if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                        {
                            if (leo.LampData.Lamp.PhotometryFile == null || !leo.LampData.Equip.LampCanOverridePhotometry)
                            {
                                leoUsesLampPhotometry = true;
                            }
                        }

                        // Optional lamps are searched only when the main lamp did not already
                        // decide, and the break stops at the first qualifying one.
                        if (leo.LampDataOptionals != null && !leoUsesLampPhotometry)
                        {
                            foreach (var lampData in leo.LampDataOptionals)
                            {
                                if (lampData != null && (lampData.Lamp.PhotometryFile == null || !lampData.Equip.LampCanOverridePhotometry))
                                {
                                    leoUsesLampPhotometry = true;
                                    break;
                                }
                            }
                        }

                        // Everything below needs the surface and its LDC; without them this
                        // light-emitting object contributes no file at all, neither surface, lamp
                        // nor equipment ones.
                        if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                        {
                            //ldt inside ldc => primary light distribution
                            if ((leo.LightEmittingSurface.LDC.FileName.ToLower().EndsWith(".ldt")) && ((!leo.LightEmittingSurface.LampCanOverridePhotometry) || leoUsesLampPhotometry))
                            {
                                //got ldt file from ldc.
                                var fileBinaryContent = leo.LightEmittingSurface.LDC.BinaryContent;
                                // The text is decoded as ASCII and split after turning CRLF and CR
                                // into LF, so sLdt holds the LDT entries counted from 0; non-ASCII
                                // characters become "?" and are written back that way.
                                var sLdt = new ArrayList(Encoding.ASCII.GetString(fileBinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));
                                // Entry 0 gets the manufacturer (empty when manufName is null),
                                // entries 8 and 9 the article name and number in langID, and entry
                                // 10 a file-name-safe "<InternalIdentifier>-<surface ID>", the
                                // same name the file is saved under.
                                sLdt[0] = manufName ?? String.Empty;
                                sLdt[8] = luminaire.GetName(langID);
                                sLdt[9] = luminaire.GetNumber(langID);
                                sLdt[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + leo.LightEmittingSurface.ID);

                                // Length and width start as SizeY and SizeX with orientation "Y";
                                // without hasCaseSizeY, X takes over as length when larger than Y,
                                // with it Z does. Example: SizeX 1.2, SizeY 0.3, no flag gives
                                // length 1.2, width 0.3 and orientation "X", so entry 12 becomes
                                // "1200".
                                var caseSizeX = di.Geo.SizeY;
                                var caseSizeY = di.Geo.SizeX;
                                var caseSizeOrient = "Y";
                                if (!hasCaseSizeY)
                                {
                                    if (di.Geo.SizeX > caseSizeX)
                                    {
                                        caseSizeX = di.Geo.SizeX;
                                        caseSizeY = di.Geo.SizeY;
                                        caseSizeOrient = "X";
                                    }
                                }
                                else
                                {
                                    if (di.Geo.SizeZ > caseSizeX)
                                    {
                                        caseSizeX = di.Geo.SizeZ;
                                        caseSizeY = di.Geo.SizeY;
                                        caseSizeOrient = "Z";
                                    }
                                }
                                // Sizes are metres and are written as whole millimetres; a zero
                                // length leaves the source file's value in place.
                                if (caseSizeX != 0)
                                {
                                    sLdt[12] = (caseSizeX * 1000).ToString("0");
                                }

                                // Only Round, GemStone and Linear bodies get a width, other shapes
                                // write 0; a zero width for those three shapes keeps the source
                                // value.
                                if (di.Geo.Shape3D == geometricObject3dShape.Round || di.Geo.Shape3D == geometricObject3dShape.GemStone || di.Geo.Shape3D == geometricObject3dShape.Linear)
                                {
                                    if (caseSizeY != 0)
                                    {
                                        sLdt[13] = (caseSizeY * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    sLdt[13] = "0";
                                }

                                // Height is SizeZ normally and SizeX under hasCaseSizeY; zero
                                // keeps the source value.
                                if (!hasCaseSizeY)
                                {
                                    if (di.Geo.SizeZ != 0)
                                    {
                                        sLdt[14] = (di.Geo.SizeZ * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    if (di.Geo.SizeX != 0)
                                    {
                                        sLdt[14] = (di.Geo.SizeX * 1000).ToString("0");
                                    }
                                }

                                // Light-emitting length: the surface's Y size when the body
                                // orientation stayed "Y" and Y is non-zero, otherwise the first
                                // non-zero of X then Z; all zero keeps the source entry.
                                if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeY != 0)
                                {
                                    sLdt[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                }
                                else if (leo.LightEmittingSurface.SizeX != 0)
                                {
                                    sLdt[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                }
                                else if (leo.LightEmittingSurface.SizeZ != 0)
                                {
                                    sLdt[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                }

                                // The light-emitting width is written only for a Round surface,
                                // otherwise 0. For Round: X when orientation is "Y" and X is
                                // non-zero; else Z when X is zero, even if Z is zero too; else Y
                                // when non-zero; else Z.
                                if (leo.LightEmittingSurface.Shape2D == geometricObject2dShape.Round)
                                {
                                    if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeX != 0)
                                    {
                                        sLdt[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeX == 0)
                                    {
                                        sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeY != 0)
                                    {
                                        sLdt[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeZ != 0)
                                    {
                                        sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    sLdt[16] = "0";
                                }

                                // The four C-plane heights come from HeightC0 to HeightC270 in
                                // millimetres when CHeights is set; otherwise all four are 0.
                                if (leo.LightEmittingSurface.CHeights != null)
                                {
                                    sLdt[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                    sLdt[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                    sLdt[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                    sLdt[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                }
                                else
                                {
                                    sLdt[17] = "0";
                                    sLdt[18] = "0";
                                    sLdt[19] = "0";
                                    sLdt[20] = "0";
                                }

                                // sLdt[25] holds the number of lamp sets, each occupying six
                                // entries from index 26; the old sets are removed so the list
                                // built below can take their place. A non-numeric sLdt[25] throws
                                // FormatException here, which is not caught in this method and
                                // ends the whole export.
                                var lampsQty = Convert.ToInt32(((string)sLdt[25]).Trim());
                                sLdt.RemoveRange(26, lampsQty * 6);

                                //use leds also!
                                var lampDataList = new List<LampData>();
                                // Lamps for the surface file follow the same rule as
                                // leoUsesLampPhotometry: no own photometry, or equipment that may
                                // not override it.
                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                                {
                                    if (leo.LampData.Lamp.PhotometryFile == null || !leo.LampData.Equip.LampCanOverridePhotometry)
                                    {
                                        lampDataList.Add(leo.LampData);
                                    }
                                }

                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (var lampData in leo.LampDataOptionals)
                                    {
                                        if (lampData != null && (lampData.Lamp.PhotometryFile == null || !lampData.Equip.LampCanOverridePhotometry))
                                        {
                                            lampDataList.Add(lampData);
                                        }
                                    }
                                }

                                // The count is written first, then each lamp inserts its six
                                // entries at index 26, so the last lamp in lampDataList ends up
                                // first: lamps A then B produce B's set followed by A's. The file
                                // is then written as ASCII to "<directory>/<identifier>-<surface
                                // ID>.ldt", replacing any file of that name.
                                sLdt[25] = lampDataList.Count.ToString("0");
                                foreach (var lampData in lampDataList)
                                {

                                    // The six entries per set are lamp count, lamp name, total
                                    // flux, colour, colour index and the equipment's total load;
                                    // flux is FluxCorrectionFactor × NoLamps × lamp flux, e.g. 0.9
                                    // × 2 × 1000 = 1800.
                                    sLdt.Insert(26, lampData.Equip.NoLamps.ToString("0"));
                                    sLdt.Insert(27, lampData.Lamp.GetName(langID));
                                    sLdt.Insert(28, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * lampData.Lamp.LampData.Flux).ToString("0"));
                                    sLdt.Insert(29, lampData.Lamp.GetLampColor(langID));
                                    sLdt.Insert(30, lampData.Lamp.LampData.ColorIndex.ToString("0"));
                                    sLdt.Insert(31, lampData.Equip.TotalLoad.ToString("0"));
                                }

                                //write ldt file to given directory
                                System.IO.File.WriteAllLines(directory + Path.DirectorySeparatorChar + CreateProperFileName(luminaire.InternalIdentifier + "-" + leo.LightEmittingSurface.ID.ToString()) + ".ldt", (string[])sLdt.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                // Counted once per surface file written.
                                count++;
                            }

                            {//case of leds
                                // Per-lamp files: a lamp qualifies when its own photometry file is
                                // an .ldt, equipment and surface both allow overriding, and the
                                // equipment has no photometry of its own, since equipment
                                // photometry is handled in the next block. This block runs whether
                                // or not a surface file was written.
                                var lampDataList = new List<LampData>();
                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                                {
                                    if (leo.LampData.Lamp.PhotometryFile != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                                    {
                                        if (leo.LampData.Lamp.PhotometryFile.FileName.ToLower().EndsWith(".ldt") && leo.LampData.Equip.PhotometryFile == null)
                                        {
                                            lampDataList.Add(leo.LampData);
                                        }
                                    }
                                }

                                // Optional lamps are tested with the same conditions as the main
                                // lamp.
                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (var lampData in leo.LampDataOptionals)
                                    {
                                        if (lampData != null && lampData.Lamp.PhotometryFile != null && lampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                                        {
                                            if (lampData.Lamp.PhotometryFile.FileName.ToLower().EndsWith(".ldt") && lampData.Equip.PhotometryFile == null)
                                            {
                                                lampDataList.Add(lampData);
                                            }
                                        }
                                    }
                                }

                                foreach (var lampData in lampDataList)
                                {

                                    //got ldt file from lamp photometry.
                                    var fileBinaryContent = lampData.Lamp.PhotometryFile.BinaryContent;
                                    // Unlike the surface file, entry 0 keeps the lamp file's own
                                    // value; only entries 8 to 10 are replaced, and entry 10 and
                                    // the file name use the lamp ID.
                                    var sLdt = new ArrayList(Encoding.ASCII.GetString(fileBinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));
                                    sLdt[8] = luminaire.GetName(langID);
                                    sLdt[9] = luminaire.GetNumber(langID);
                                    sLdt[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Lamp.ID.ToString());

                                    var caseSizeX = di.Geo.SizeY;
                                    var caseSizeY = di.Geo.SizeX;
                                    var caseSizeOrient = "Y";
                                    if (!hasCaseSizeY)
                                    {
                                        if (di.Geo.SizeX > caseSizeX)
                                        {
                                            caseSizeX = di.Geo.SizeX;
                                            caseSizeY = di.Geo.SizeY;
                                            caseSizeOrient = "X";
                                        }
                                    }
                                    else
                                    {
                                        if (di.Geo.SizeZ > caseSizeX)
                                        {
                                            caseSizeX = di.Geo.SizeZ;
                                            caseSizeY = di.Geo.SizeY;
                                            caseSizeOrient = "Z";
                                        }
                                    }
                                    // Here length, width and height are written even when the size
                                    // is 0, whereas the surface file keeps the source value for
                                    // zero sizes.
                                    sLdt[12] = (caseSizeX * 1000).ToString("0");

                                    if (di.Geo.Shape3D == geometricObject3dShape.Round || di.Geo.Shape3D == geometricObject3dShape.GemStone || di.Geo.Shape3D == geometricObject3dShape.Linear)
                                    {
                                        sLdt[13] = (caseSizeY * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        sLdt[13] = "0";
                                    }

                                    if (!hasCaseSizeY)
                                    {
                                        sLdt[14] = (di.Geo.SizeZ * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        sLdt[14] = (di.Geo.SizeX * 1000).ToString("0");
                                    }

                                    // Same choice as for the surface file, except the last
                                    // fallback writes Z even when it is 0.
                                    if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeY != 0)
                                    {
                                        sLdt[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeX != 0)
                                    {
                                        sLdt[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        sLdt[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }

                                    if (leo.LightEmittingSurface.Shape2D == geometricObject2dShape.Round)
                                    {
                                        if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeX != 0)
                                        {
                                            sLdt[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeX == 0)
                                        {
                                            sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeY != 0)
                                        {
                                            sLdt[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }
                                    }
                                    else
                                    {
                                        sLdt[16] = "0";
                                    }

                                    if (leo.LightEmittingSurface.CHeights != null)
                                    {
                                        sLdt[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                        sLdt[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                        sLdt[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                        sLdt[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        sLdt[17] = "0";
                                        sLdt[18] = "0";
                                        sLdt[19] = "0";
                                        sLdt[20] = "0";
                                    }

                                    // The lamp file's own sets are dropped and replaced by exactly
                                    // one set describing this lamp.
                                    var lampsQty = Convert.ToInt32(((string)sLdt[25]).Trim());
                                    sLdt.RemoveRange(26, lampsQty * 6);

                                    sLdt[25] = "1"; //there is only the LED by itself!
                                    sLdt.Insert(26, lampData.Equip.NoLamps.ToString("0"));
                                    sLdt.Insert(27, lampData.Lamp.GetName(langID));
                                    sLdt.Insert(28, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * lampData.Lamp.LampData.Flux).ToString("0"));
                                    sLdt.Insert(29, lampData.Lamp.GetLampColor(langID));
                                    sLdt.Insert(30, lampData.Lamp.LampData.ColorIndex.ToString("0"));
                                    sLdt.Insert(31, lampData.Equip.TotalLoad.ToString("0"));

                                    //write ldt file to given directory
                                    System.IO.File.WriteAllLines(directory + Path.DirectorySeparatorChar + CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Lamp.ID.ToString()) + ".ldt", (string[])sLdt.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                    count++;
                                }
                            }

                            {//case of optionals
                                // Per-equipment files: a lamp entry qualifies when its equipment's
                                // photometry file is an .ldt and equipment and surface both allow
                                // overriding. The entries are then grouped by equipment ID so each
                                // equipment produces one file listing all lamps that use it.
                                var lampDataList = new List<LampData>();
                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                                {
                                    if (leo.LampData.Equip.PhotometryFile != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                                    {
                                        if (leo.LampData.Equip.PhotometryFile.FileName.ToLower().EndsWith(".ldt"))
                                        {
                                            lampDataList.Add(leo.LampData);
                                        }
                                    }
                                }

                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (var lampData in leo.LampDataOptionals)
                                    {
                                        if (lampData != null && lampData.Equip.PhotometryFile != null && lampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                                        {
                                            if (lampData.Equip.PhotometryFile.FileName.ToLower().EndsWith(".ldt"))
                                            {
                                                lampDataList.Add(lampData);
                                            }
                                        }
                                    }
                                }

                                // Maps equipment ID to its lamps; List.Contains keeps a lamp that
                                // equals one already listed from being added twice.
                                var leosGroupedBy = new Dictionary<int, List<LampGeometry>>();

                                foreach (var lampData in lampDataList)
                                {
                                    if (leosGroupedBy.ContainsKey(lampData.Equip.ID))
                                    {
                                        if (leosGroupedBy[lampData.Equip.ID] != null)
                                        {
                                            if (!leosGroupedBy[lampData.Equip.ID].Contains(lampData.Lamp))
                                            {
                                                leosGroupedBy[lampData.Equip.ID].Add(lampData.Lamp);
                                            }
                                        }
                                        else
                                        {
                                            leosGroupedBy[lampData.Equip.ID] = new List<LampGeometry>();
                                            leosGroupedBy[lampData.Equip.ID].Add(lampData.Lamp);
                                        }
                                    }
                                    else
                                    {
                                        var lampGeometryList = new List<LampGeometry>();
                                        lampGeometryList.Add(lampData.Lamp);
                                        leosGroupedBy.Add(lampData.Equip.ID, lampGeometryList);
                                    }
                                }

                                // Equipment IDs already written for this light-emitting object:
                                // the first entry of an equipment triggers its file, later entries
                                // with the same ID are skipped.
                                var usedPhotometries = new List<int>();

                                foreach (var lampData in lampDataList)
                                {
                                    if (!usedPhotometries.Contains(lampData.Equip.ID))
                                    {
                                        //got ldt file from equipment photometry.
                                        var fileBinaryContent = lampData.Equip.PhotometryFile.BinaryContent;
                                        // The text comes from the equipment's photometry, and
                                        // entry 10 and the file name carry the equipment ID.
                                        var sLdt = new ArrayList(Encoding.ASCII.GetString(fileBinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));
                                        sLdt[8] = luminaire.GetName(langID);
                                        sLdt[9] = luminaire.GetNumber(langID);
                                        sLdt[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Equip.ID.ToString());

                                        var caseSizeX = di.Geo.SizeY;
                                        var caseSizeY = di.Geo.SizeX;
                                        var caseSizeOrient = "Y";
                                        if (!hasCaseSizeY)
                                        {
                                            if (di.Geo.SizeX > caseSizeX)
                                            {
                                                caseSizeX = di.Geo.SizeX;
                                                caseSizeY = di.Geo.SizeY;
                                                caseSizeOrient = "X";
                                            }
                                        }
                                        else
                                        {
                                            if (di.Geo.SizeZ > caseSizeX)
                                            {
                                                caseSizeX = di.Geo.SizeZ;
                                                caseSizeY = di.Geo.SizeY;
                                                caseSizeOrient = "Z";
                                            }
                                        }
                                        sLdt[12] = (caseSizeX * 1000).ToString("0");

                                        if (di.Geo.Shape3D == geometricObject3dShape.Round || di.Geo.Shape3D == geometricObject3dShape.GemStone || di.Geo.Shape3D == geometricObject3dShape.Linear)
                                        {
                                            sLdt[13] = (caseSizeY * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            sLdt[13] = "0";
                                        }

                                        if (!hasCaseSizeY)
                                        {
                                            sLdt[14] = (di.Geo.SizeZ * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            sLdt[14] = (di.Geo.SizeX * 1000).ToString("0");
                                        }

                                        if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeY != 0)
                                        {
                                            sLdt[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeX != 0)
                                        {
                                            sLdt[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            sLdt[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }

                                        if (leo.LightEmittingSurface.Shape2D == geometricObject2dShape.Round)
                                        {
                                            if ((caseSizeOrient == "Y") && leo.LightEmittingSurface.SizeX != 0)
                                            {
                                                sLdt[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                            }
                                            else if (leo.LightEmittingSurface.SizeX == 0)
                                            {
                                                sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                            }
                                            else if (leo.LightEmittingSurface.SizeY != 0)
                                            {
                                                sLdt[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                            }
                                            else
                                            {
                                                sLdt[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                            }
                                        }
                                        else
                                        {
                                            sLdt[16] = "0";
                                        }

                                        if (leo.LightEmittingSurface.CHeights != null)
                                        {
                                            sLdt[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                            sLdt[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                            sLdt[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                            sLdt[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            sLdt[17] = "0";
                                            sLdt[18] = "0";
                                            sLdt[19] = "0";
                                            sLdt[20] = "0";
                                        }

                                        var lampsQty = Convert.ToInt32(((string)sLdt[25]).Trim());
                                        sLdt.RemoveRange(26, lampsQty * 6);

                                        // Every ID was added to leosGroupedBy above, so this holds
                                        // for each entry reached. Each lamp of the group gets a
                                        // set, with NoLamps, flux correction and load from the
                                        // current entry's equipment and flux, name and colour from
                                        // the lamp; two lamps give "2" in sLdt[25] and twelve
                                        // inserted entries, last lamp first.
                                        if (leosGroupedBy.ContainsKey(lampData.Equip.ID))
                                        {
                                            sLdt[25] = leosGroupedBy[lampData.Equip.ID].Count.ToString("0");
                                            foreach (var lamp in leosGroupedBy[lampData.Equip.ID])
                                            {
                                                sLdt.Insert(26, lampData.Equip.NoLamps.ToString("0"));
                                                sLdt.Insert(27, lamp.GetName(langID));
                                                sLdt.Insert(28, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * lamp.LampData.Flux).ToString("0"));
                                                sLdt.Insert(29, lamp.GetLampColor(langID));
                                                sLdt.Insert(30, lamp.LampData.ColorIndex.ToString("0"));
                                                sLdt.Insert(31, lampData.Equip.TotalLoad.ToString("0"));
                                            }

                                            //write ldt file to given directory
                                            System.IO.File.WriteAllLines(directory + Path.DirectorySeparatorChar + CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Equip.ID.ToString()) + ".ldt", (string[])sLdt.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                            count++;
                                            // usedPhotometries is created per light-emitting
                                            // object, so the same equipment under another object
                                            // is written again to the same file name, replacing it
                                            // and raising the count again.
                                            usedPhotometries.Add(lampData.Equip.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Resizes a bitmap using the given interpolation mode.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="DestinationWidth"></param>
        /// <param name="DestinationHeight"></param>
        /// <param name="interpolMode"></param>
        /// <returns></returns>
        public static Bitmap ResizeBitmap(Bitmap source, int DestinationWidth, int DestinationHeight, InterpolationMode interpolMode)
        {
            // Initialize a new Image object  
            // NOTE: this new bitmap is not prepared to take any properties out of the supplied bitmap!
            var destination = new Bitmap(DestinationWidth, DestinationHeight);
            // A null source returns the blank bitmap of the requested size instead of throwing; a
            // width or height of 0 or less already throws in the Bitmap constructor above.
            if (source == null)
            {
                return destination;
            }

            //copy properties from source bitmap to new destination bitmap
            if (source.RawFormat == ImageFormat.Jpeg)
            {
                // save the metadata of the source image
                // much more complicated: needs to change EXIF tags for image size,...
                PropertyItem[] pimg = source.PropertyItems;
                // Every property item of a JPEG source is copied unchanged, so tags describing the
                // pixel size still carry the source dimensions.
                foreach (PropertyItem item in pimg)
                    destination.SetPropertyItem(item);
            }

            // Create a graphics object to provide all the drawing functionality
            using (var grD = Graphics.FromImage(destination))
            {
                // Now draw our new image onto the graphics
                grD.InterpolationMode = interpolMode;
                // Maps the whole source onto the whole destination without keeping the aspect
                // ratio: 400×200 drawn into 100×100 is shrunk by 4 horizontally and 2 vertically.
                grD.DrawImage(source,
                              new Rectangle(0, 0, DestinationWidth, DestinationHeight),
                              new Rectangle(0, 0, source.Width, source.Height),
                              GraphicsUnit.Pixel);
            }

            return destination;
        }

        /// <summary>
        /// Makes every row visible again, undoing earlier FilterGrid calls. Binding is suspended on
        /// the parent's context and the grid's own context for the DataSource during the loop and
        /// resumed afterwards in reverse order. A null grid or one without rows is left alone; the
        /// grid must have a Parent.
        /// </summary>
        public static void ResetFilter(DataGridView dGV)
        {
            if (dGV != null)
                if (dGV.Rows.Count > 0)
                {
                    // Turn off event handling temporarily
                    dGV.SuspendLayout();
                    dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
                    dGV.BindingContext[dGV.DataSource].SuspendBinding();

                    foreach (DataGridViewRow row in dGV.Rows)
                        try
                        {
                            // A row whose visibility cannot be set is skipped so the remaining
                            // rows are still shown.
                            row.Visible = true;
                        }
                        catch { }

                    dGV.BindingContext[dGV.DataSource].ResumeBinding();
                    dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
                    dGV.ResumeLayout();
                }
        }

        /// <summary>
        /// Hides visible rows whose cell in criteriaColIndex does not match value; contains chooses
        /// substring or whole-value matching and casesensitive chooses exact or ignore-case
        /// comparison. Rows already hidden stay hidden, so successive calls narrow the result like
        /// an AND. An empty value changes nothing, and every visible row needs a non-null cell
        /// value in that column.
        /// </summary>
        public static void FilterGrid(string value, int criteriaColIndex, DataGridView dGV, bool contains, bool casesensitive)
        {
            if (string.IsNullOrEmpty(value))
                return;

            // Mono's grid can't hide the row at the currency manager's position: it goes to the first row that stays.
            var firstKept = dGV.Rows.Cast<DataGridViewRow>().FirstOrDefault(row => row.Visible && row.Cells[criteriaColIndex].Value.ToString() is var text
                && (contains ? (casesensitive ? text.Contains(value) : text.ToLower().Contains(value.ToLower()))
                    : (casesensitive ? text == value : string.Equals(text, value, StringComparison.CurrentCultureIgnoreCase))));
            // When no row matches, the currency position stays where it is.
            if (firstKept != null)
                dGV.BindingContext[dGV.DataSource].Position = firstKept.Index;

            // Turn off event handling temporarily
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            // Ignore-case contains lowers both sides with the current culture, while whole-value
            // matching uses CurrentCultureIgnoreCase: value "ab" keeps "xABy" with contains but
            // only "AB" or "ab" without.
            if (!casesensitive)
            {
                foreach (DataGridViewRow row in dGV.Rows)
                    //Do not bother filtering rows already hidden from view.
                    if (row.Visible)
                    {
                        if (contains)
                        {
                            if (!row.Cells[criteriaColIndex].Value.ToString().ToLower().Contains(value.ToLower()))
                                try
                                {
                                    row.Visible = false;
                                }
                                catch { }
                        }
                        else
                        {
                            if (!string.Equals(row.Cells[criteriaColIndex].Value.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                                try
                                {
                                    row.Visible = false;
                                }
                                catch { }
                        }
                    }
            }
            else
            {
                // Case-sensitive branch compares ordinally, so "AB" and "ab" are different here.
                foreach (DataGridViewRow row in dGV.Rows)
                    //Do not bother filtering rows already hidden from view.
                    if (row.Visible)
                    {
                        if (contains)
                        {
                            if (!row.Cells[criteriaColIndex].Value.ToString().Contains(value))
                                try
                                {
                                    row.Visible = false;
                                }
                                catch { }
                        }
                        else
                        {
                            if (row.Cells[criteriaColIndex].Value.ToString() != value)
                                try
                                {
                                    row.Visible = false;
                                }
                                catch { }
                        }
                    }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout();
        }

        /// <summary>
        /// Hides visible rows whose cell, converted with Convert.ToInt32, is not in values; a
        /// numeric string such as "12" matches 12, and an empty list hides every visible row.
        /// </summary>
        public static void FilterGrid(List<int> values, int criteriaColIndex, DataGridView dGV)
        {
            // Turn off event handling temporarily
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            foreach (DataGridViewRow row in dGV.Rows)
                //Do not bother filtering rows already hidden from view.
                if (row.Visible)
                {
                    if (!values.Contains(Convert.ToInt32(row.Cells[criteriaColIndex].Value)))
                        try
                        {
                            row.Visible = false;
                        }
                        catch { }
                }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout();
        }

        /// <summary>
        /// Applies several (text, column) criteria at once: a visible row is hidden as soon as one
        /// criterion with non-empty text fails, and the break moves on to the next row. A row stays
        /// only when all criteria match; criteria with empty text are ignored.
        /// </summary>
        public static void FilterGridExtended(List<KeyValuePair<string, int>> filterCrits, DataGridView dGV, bool contains, bool casesensitive)
        {
            // Turn off event handling temporarily
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            if (!casesensitive)
            {
                foreach (DataGridViewRow row in dGV.Rows)
                    //Do not bother filtering rows already hidden from view.
                    if (row.Visible)
                    {
                        foreach (KeyValuePair<string, int> crit in filterCrits)
                            if (!string.IsNullOrEmpty(crit.Key))
                            {
                                var value = crit.Key;
                                var criteriaColIndex = crit.Value;

                                if (contains)
                                {
                                    if (!row.Cells[criteriaColIndex].Value.ToString().ToLower().Contains(value.ToLower()))
                                        try
                                        {
                                            row.Visible = false;
                                            // The break sits inside the try, so it only runs when
                                            // hiding succeeded; if hiding throws, the remaining
                                            // criteria are still tested on that row.
                                            break;
                                        }
                                        catch { }
                                }
                                else
                                {
                                    if (!string.Equals(row.Cells[criteriaColIndex].Value.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                                        try
                                        {
                                            row.Visible = false;
                                            break;
                                        }
                                        catch { }
                                }
                            }
                    }
            }
            else
            {
                foreach (DataGridViewRow row in dGV.Rows)
                    //Do not bother filtering rows already hidden from view.
                    if (row.Visible)
                    {
                        foreach (KeyValuePair<string, int> crit in filterCrits)
                            if (!string.IsNullOrEmpty(crit.Key))
                            {
                                var value = crit.Key;
                                var criteriaColIndex = crit.Value;
                                if (contains)
                                {
                                    if (!row.Cells[criteriaColIndex].Value.ToString().Contains(value))
                                        try
                                        {
                                            row.Visible = false;
                                            break;
                                        }
                                        catch { }
                                }
                                else
                                {
                                    if (row.Cells[criteriaColIndex].Value.ToString() != value)
                                        try
                                        {
                                            row.Visible = false;
                                            break;
                                        }
                                        catch { }
                                }
                            }
                    }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout(true);
        }

        /// <summary>
        /// Filters on bit flags in the status column. A negative criterion value excludes rows
        /// having all bits of its key, a zero or positive value hides rows lacking any of them.
        /// Example: status 5 with (4, include) and (2, exclude): 5 &amp; 4 = 4 keeps it, 5 &amp; 2
        /// = 0 so it is not excluded, and the row stays. Rows whose status is DBNull are not
        /// touched.
        /// </summary>
        public static void FilterGridByStatus(List<KeyValuePair<StructureEnums.ArticleStatus, Int32>> status, int statusColIndex, DataGridView dGV)
        {
            // Turn off event handling temporarily
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            foreach (DataGridViewRow row in dGV.Rows)
                //Do not bother filtering rows already hidden from view.
                if (row.Cells[statusColIndex].Value != DBNull.Value)
                    if (row.Visible)
                    {
                        var statusOfRow = Convert.ToUInt64(row.Cells[statusColIndex].Value);
                        foreach (var criteria in status)
                        {
                            if (criteria.Value < 0) //exclude
                            {
                                if (((long)statusOfRow & (int)criteria.Key) == (int)criteria.Key)
                                    try
                                    {
                                        row.Visible = false;
                                        // continue only moves on to the next criterion, so later
                                        // criteria are still evaluated on a row already hidden;
                                        // nothing here makes a row visible again.
                                        continue;
                                    }
                                    catch { }
                            }
                            else //include
                            {
                                if (((long)statusOfRow & (int)criteria.Key) != (int)criteria.Key)
                                    try
                                    {
                                        row.Visible = false;
                                    }
                                    catch { }
                            }
                        }
                    }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout(true);
        }

        /// <summary>
        /// Produce a csv to open in excel
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataTable"></param>
        /// <param name="dataBaseFile"></param>
        /// <param name="useBOM"></param>
        public static void ExportCSV(string fileName, DataTable dataTable, string dataBaseFile, bool useBOM)
        {
            // Writes dataTable as a semicolon-separated file: a header of quoted captions and one
            // quoted line per row. int cells are written as numbers, DBNull as empty and other
            // cells cast to string; values longer than 250 characters are fetched again in full
            // from the database named by dataBaseFile.
            var db = new DBA(dataBaseFile);
            var lines = new List<string>();
            var columns = string.Empty;

            foreach (DataColumn column in dataTable.Columns)
                columns += "\"" + column.Caption.Replace("\"", "\"\"") + "\";";
            lines.Add(columns);

            // The connection stays open across all rows because any long cell needs a lookup; it
            // is closed after the loop.
            db.OpenDBConnection();

            foreach (DataRow row in dataTable.Rows)
            {
                string[] values;
                columns = string.Empty;
                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    // A cell that is neither int, DBNull nor string makes the string cast throw,
                    // so the table may only hold those three types.
                    if (row[c] is int)
                        values = new[] { ((int)row[c]).ToString() };
                    else
                    {
                        if (row[c] is DBNull)
                            values = new[] { String.Empty };
                        else
                            values = new[] { ((string)row[c]) ?? String.Empty };
                    }
                    // The lookup takes the row ID from column 0 as int and the language ID from
                    // the current column's caption; when it returns no content the shortened value
                    // is kept.
                    if (values[0].Length > 250)
                    {
                        //fetching long texts again
                        var test = db.GetLanguageDependentInformation((int)row[0], Convert.ToInt32(dataTable.Columns[c].Caption), false).Content;
                        if (test != null)
                            values[0] = test;
                    }
                    // Double quotes inside values become single quotes instead of being doubled,
                    // so a value a"b is written as "a'b".
                    values[0] = values[0].Replace("\"", "'");
                    columns += "\"" + values[0] + "\";";
                }
                lines.Add(columns);
            }
            db.CloseDBConnection();

            var data = new StringBuilder();
            foreach (string line in lines)
                data.AppendLine(line);

            // Gemäß dem Standard muss die csv aufgebaut sein
            var encode = new UTF8Encoding();

            var bByte = new List<Byte>();
            // 239, 187, 191 is the UTF-8 byte order mark, added only when useBOM is set, since
            // GetBytes never emits one itself.
            if (useBOM)
            {
                bByte.AddRange(new byte[] { 239, 187, 191 });
            }
            bByte.AddRange(encode.GetBytes(data.ToString()));

            // Im nächsten Schritt wird in die Datei geschrieben
            Bytes2File(bByte.ToArray(), fileName);
        }

        /// <summary>
        /// Delegates to Imaging.ScaleImage; ResizeImageToSave calls it at each shrinking step.
        /// </summary>
        public static Image ResizeImage(Image source, int width, int height)
        {
            return Imaging.ScaleImage(source, width, height);
        }

        /// <summary>
        /// Shrinks file.BinaryContent below maximumFileSize bytes by re-encoding it as JPEG and, if
        /// needed, by scaling down. Content already small enough is left untouched, name included.
        /// A trial encode at minimumQuality chooses the route: if it fits, quality is lowered step
        /// by step from 100; if not, the picture is scaled down at minimumQuality until it fits.
        /// </summary>
        public static void ResizeImageToSave(long maximumFileSize, long minimumQuality, ref File file)
        {
            if (file?.BinaryContent == null)
                return;
            var result = file.BinaryContent;
            if (result.Length > maximumFileSize) //file too large
            {
                var origSize = 100;
                var streamOut = new MemoryStream(result);
                var image = Image.FromStream(streamOut);

                MemoryStream msOut = new MemoryStream();
                var parameters = new EncoderParameters(1);
                // Encoder.Quality expects a long, so minimumQuality is passed unchanged; JPEG
                // quality values run from 0 to 100.
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, minimumQuality);
                image.Save(msOut, Helper.GetEncoderInfo("image/jpeg"), parameters);
                result = msOut.ToArray();
                if (result.Length < maximumFileSize)//minimum quality is fine!
                {
                    msOut = new MemoryStream();
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, origSize);
                    image.Save(msOut, Helper.GetEncoderInfo("image/jpeg"), parameters);
                    result = msOut.ToArray();
                    // Quality steps down one point per round until the encoded size fits or the
                    // counter reaches minimumQuality.
                    while ((result.Length > maximumFileSize) && (origSize > minimumQuality))
                    {
                        msOut = new MemoryStream();
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, origSize--);
                        image.Save(msOut, Helper.GetEncoderInfo("image/jpeg"), parameters);
                        result = msOut.ToArray();
                    }
                }
                else //size still too large => resizing
                {
                    // Size route: quality stays at minimumQuality while width and height are
                    // multiplied by 0.9 and truncated each round, 1000×800 → 900×720 → 810×648,
                    // until the JPEG fits. Each round scales the previous result; the final image
                    // is then made once from a clone of the original at the last dimensions so
                    // repeated scaling does not degrade it.
                    origSize = (int)minimumQuality;
                    var origWidth = image.Width;
                    var origHeight = image.Height;
                    var origImage = (Image)image.Clone();
                    while (result.Length > maximumFileSize)
                    {
                        msOut = new MemoryStream();
                        origWidth = (int)(origWidth * 0.9);
                        origHeight = (int)(origHeight * 0.9);
                        image = Helper.ResizeImage(image, origWidth, origHeight);
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, origSize);
                        image.Save(msOut, Helper.GetEncoderInfo("image/jpeg"), parameters);
                        result = msOut.ToArray();
                    }
                    //result = orig image - correct quality!
                    msOut = new MemoryStream();
                    image = Helper.ResizeImage(origImage, origWidth, origHeight);
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, origSize);
                    image.Save(msOut, Helper.GetEncoderInfo("image/jpeg"), parameters);
                    result = msOut.ToArray();
                }
                streamOut.Dispose();
                msOut.Dispose();
                image.Dispose();
                // The new bytes replace the content only on this path, and ".jpg" is appended to a
                // non-empty name that lacks it because the content is now JPEG whatever it was
                // before.
                file.BinaryContent = result;
                if (!string.IsNullOrEmpty(file.FileName))
                    if (!file.FileName.ToLower().EndsWith(".jpg"))
                        file.FileName += ".jpg";
            }
        }

        /// <summary>
        /// Linear search of the installed encoders for an exact MIME type such as "image/jpeg";
        /// returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Accepts comma or point as decimal separator by turning commas into points and parsing
        /// invariantly: "3,5" and "3.5" both give 3.5. A thousands separator breaks this, since
        /// "1,234.5" becomes "1.234.5" and fails. On failure, including null text, value is 0 and
        /// the result false.
        /// </summary>
        public static bool ParseToDouble(string text, out double value)
        {
            var boolValue = true;
            try
            {
                value = double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                value = 0;
                boolValue = false;
            }
            return boolValue;
        }

        /// <summary>
        /// Picks an encoding from the first four bytes: the standard UTF-8 and UTF-16 byte order
        /// marks plus the fixed prefixes listed below. A recognised prefix returns true; anything
        /// else gives Encoding.Default and false. An empty file leaves all four bytes 0 and so
        /// matches the first branch. A missing file throws from the FileStream constructor.
        /// </summary>
        public static bool DetectFileEncoding(string filepath, out Encoding enc)
        {
            var boolEncoding = true;
            using (var localStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (localStream.CanSeek)
                {
                    var bom = new Byte[4];
                    // Read may return fewer than four bytes; the unread slots keep their initial
                    // 0.
                    localStream.Read(bom, 0, 4);

                    // Analyze the byte order mark to determine encoding type
                    if (bom[0] == 0x00 && bom[1] == 0x00 && bom[2] == 0x00 && bom[3] == 0x00)
                    {
                        enc = Encoding.UTF7;
                    }
                    else if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                    {
                        enc = Encoding.UTF8;
                    }
                    else if (bom[0] == 0x2D && bom[1] == 0x20 && bom[2] == 0xC3 && bom[3] == 0xB6)
                    {
                        enc = Encoding.UTF8; //convert UTF8 Ansii --
                    }
                    else if (bom[0] == 0x22 && bom[1] == 0x49 && bom[2] == 0x44 && bom[3] == 0x22)
                    {
                        enc = Encoding.UTF8;
                    }
                    else if (bom[0] == 0x22 && bom[1] == 0xEF && bom[2] == 0xBB && bom[3] == 0xBF)
                    {
                        enc = Encoding.UTF8;
                    }
                    else if (bom[0] == 0x49 && bom[1] == 0x44 && bom[2] == 0x09 && bom[3] == 0x4C)
                    {
                        enc = Encoding.UTF7;
                    }
                    else if (bom[0] == 0xFE && bom[1] == 0xFF && bom[2] == 0x00 && bom[3] == 0x22)
                    {
                        enc = Encoding.BigEndianUnicode;
                    }
                    else if (bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0x22 && bom[3] == 0x00)
                    {
                        enc = Encoding.Unicode;
                    }
                    else
                    {
                        enc = Encoding.Default;
                        boolEncoding = false;
                    }
                    localStream.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    // A stream that cannot seek is not inspected at all.
                    enc = Encoding.Default;
                    boolEncoding = false;
                }
            }
            return boolEncoding;
        }

        /// <summary>
        /// Merges translated texts from a CSV file into dataTable and returns one TranslationChange
        /// per cell whose value changed. The text is decoded, separators outside quotes are
        /// replaced by the marker "&lt;SPLIT&gt;", then each table row is matched to a file line by
        /// ID (column 0) and timestamp (column 3), and language columns from index 6 are filled
        /// from the file column with the same header name. Empty cells are always filled, others
        /// only when overwriteExistingTexts is true.
        /// </summary>
        public static List<TranslationChange> ImportCSV(string fileName, DataTable dataTable, bool useUTF8, bool overwriteExistingTexts)
        {
            const string replaceString = "<SPLIT>";
            Encoding enc;
            if (useUTF8)
            {
                enc = Encoding.UTF8;
            }
            else
            {
                // The boolean result is ignored, so an unrecognised file is decoded with
                // Encoding.Default.
                DetectFileEncoding(fileName, out enc);
            }
            var s = new StringBuilder(enc.GetString(File2Bytes(fileName)).Replace("\r\n", "\n").Replace("\r", "\n"));
            var isInString = false;
            var closedChar = new char();
            var splitSign = new char();
            // One pass finds the quote and separator characters from their first occurrence and
            // tracks whether it is inside a quoted field: the first " or ' seen becomes the quote,
            // the first of ; tab , or space the separator. A header beginning "ID";"Type"
            // therefore picks " and ;.
            for (int index = 0; index < s.Length; index++)
            {
                //determine quote character
                if (closedChar == '\0')
                    if (s[index] == '"' || s[index] == '\'')
                        closedChar = s[index];

                if (splitSign == '\0')
                    if (s[index] == ';' || s[index] == '\t' || s[index] == ',' || s[index] == ' ')
                        splitSign = s[index];

                if (s[index] == closedChar)
                    isInString = !isInString;
                // Line breaks inside quotes become \r so the later split on \n keeps a multi-line
                // text in one field; they are turned back into \r\n when stored in the table.
                if (s[index] == '\n')
                    if (isInString)
                        s[index] = '\r'; //because within "", there is a linebreak
                // Separators outside quotes are replaced by the marker, so "1;2" becomes
                // "1<SPLIT>2", and the index skips over most of the inserted marker so its letters
                // are not tested as quote or separator characters.
                if (s[index] == splitSign)
                    if (!isInString)
                    {
                        //just ";" found. insert to replace string
                        s.Remove(index, 1);
                        s.Insert(index, replaceString);
                        index += 5;
                    }
            }
            //as array - done from another csv-file
            var lines = s.ToString().Split(new[] { "\n" }, StringSplitOptions.None);
            // Header names lose their surrounding double quotes and are mapped to their column
            // position; a repeated header name makes Dictionary.Add throw.
            var headers = lines[0].Split(new[] { replaceString }, StringSplitOptions.None);
            var headerMapping = new Dictionary<string, int>();
            for (var c = 0; c < headers.Length; c++)
            {
                headerMapping.Add(headers[c].Trim('"'), c);
            }
            var changes = new List<TranslationChange>();
            for (var r = 0; r < dataTable.Rows.Count; r++)
            {
                // Columns 0 to 5 hold fixed fields; from column 6 on, each column name is a
                // numeric language ID that is also looked up among the file headers.
                for (var c = 6; c < dataTable.Columns.Count; c++)
                {
                    var cellValue = dataTable.Rows[r][c];
                    if (cellValue is DBNull || cellValue is string)
                    {
                        if (cellValue == DBNull.Value)
                            cellValue = string.Empty;
                        // A cell qualifies when it is empty or overwriteExistingTexts is set.
                        if (string.IsNullOrEmpty((string)cellValue) | overwriteExistingTexts)
                        {
                            var articleId = (int)dataTable.Rows[r][0];
                            var timestamp = (int)dataTable.Rows[r][3];
                            // Every qualifying cell rescans the file from its second line, so the
                            // work grows with rows × language columns × file lines.
                            for (var l = 1; l < lines.Length; l++)
                                if (!string.IsNullOrEmpty(lines[l].Trim()))
                                {
                                    var cells = lines[l].Split(new[] { replaceString }, StringSplitOptions.None);
                                    // The first four fields, used as ID, translation type node,
                                    // content reference and timestamp, lose their quotes, then the
                                    // array is resized to the table's column count, padding short
                                    // lines with null.
                                    cells[0] = cells[0].Trim('"');
                                    cells[1] = cells[1].Trim('"');
                                    cells[2] = cells[2].Trim('"');
                                    cells[3] = cells[3].Trim('"');
                                    Array.Resize(ref cells, dataTable.Columns.Count);
                                    if (Convert.ToInt32(cells[0]) == articleId && Convert.ToInt32(cells[3]) == timestamp)
                                    {
                                        // A column missing from the file or read-only ends the
                                        // search for this cell, since the matching line has
                                        // already been found.
                                        if (!headerMapping.ContainsKey(dataTable.Columns[c].ColumnName))
                                            break; //not importable
                                        if (dataTable.Columns[c].ReadOnly)
                                            break; //not importable
                                        string oldValue = null;
                                        if (dataTable.Rows[r][c] != DBNull.Value)
                                            oldValue = (string)dataTable.Rows[r][c];
                                        var newValue = cells[headerMapping[dataTable.Columns[c].ColumnName]];
                                        // Null, empty or quote-only values from the file never
                                        // clear a cell; only non-empty text replaces the current
                                        // value.
                                        if (newValue != null && newValue.Replace("\r", "\r\n").Trim('"') != string.Empty)
                                            dataTable.Rows[r][c] = newValue.Replace("\r", "\r\n").Trim('"');
                                        var newValueRev = dataTable.Rows[r][c] == DBNull.Value ? (string)null : (string)dataTable.Rows[r][c];
                                        // A change is recorded only when the stored value really
                                        // differs, comparing strings with DBNull read as null;
                                        // "changed" is the only use value produced here.
                                        if (oldValue != newValueRev)
                                        {
                                            var articleID = articleId;
                                            var languageId = Convert.ToInt32(dataTable.Columns[c].ColumnName);
                                            var translationTypeNodeID = Convert.ToInt32(cells[1]);
                                            var timeStampRev = timestamp;
                                            var translationUse = "changed";
                                            var contentRef = cells[2];
                                            changes.Add(new TranslationChange(articleID, languageId, translationTypeNodeID, timeStampRev, oldValue, newValueRev, translationUse, contentRef));
                                        }
                                        break;
                                    }
                                }
                        }
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Sums Location from the control up through each parent, the top-level control
        /// contributing its own Location. Example: a button at (10, 20) in a panel at (5, 5) on a
        /// form at (100, 100) yields (115, 125).
        /// </summary>
        public static Point GetControlLocationInScreen(Control c)
        {
            // Find the actual location of the control on the screen
            var location = c.Location;
            if (c.Parent != null)
            {
                location = GetControlLocationInScreen(c.Parent);
                location.X += c.Location.X;
                location.Y += c.Location.Y;
            }

            return location;
        }

        /// <summary>
        /// Shows the new image and disposes the previous one only after the swap, so the box never
        /// displays a disposed image; callers must not keep using an image they assigned earlier.
        /// </summary>
        public static void FillPictureBox(PictureBox picBox, Image image)
        {
            if (picBox.Image == null)
                picBox.Image = image;
            else
            {
                var img = picBox.Image; //save obsolete
                picBox.Image = image;
                img.Dispose();
            }
        }

        /// <summary>
        /// Keeps the first maxLength characters: "abcdef" with 4 gives "abcd", shorter or equal
        /// input comes back unchanged, and a negative maxLength makes Substring throw.
        /// </summary>
        public static string ShortenString(string input, int maxLength)
        {
            if (input.Length > maxLength)
                return input.Substring(0, maxLength);
            return input;
        }

        /// <summary>
        /// Convenience overload that always uses HighQualityBicubic interpolation.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap source, int DestinationWidth, int DestinationHeight)
        {
            return ResizeBitmap(source, DestinationWidth, DestinationHeight, InterpolationMode.HighQualityBicubic);
        }

        /// <summary>
        /// Writes obj with BinaryFormatter, creating or truncating fileName first; serialization
        /// errors are swallowed, so a failure leaves an empty or partial file behind.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void Serialize(object obj, string fileName)
        {
            IFormatter bf = new BinaryFormatter();
            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    bf.Serialize(s, obj);
                }
                catch (Exception)
                {
                    //not really an error - evaluation for full function.
                }
            }
        }

        /// <summary>
        /// Same as Serialize but writes SOAP XML through SoapFormatter, which does not handle
        /// generic types; such failures are swallowed as well.
        /// </summary>
        [Obsolete("Uses the obsolete IFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void SerializeSOAP(object obj, string fileName)
        {
            IFormatter bf = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    bf.Serialize(s, obj);
                }
                catch (Exception)
                {
                    //not really an error - evaluation for full function.
                }
            }
        }

        /// <summary>
        /// Vector form of the byte-array overload; on failure both vectors hold zeros.
        /// </summary>
        public static bool GetSizesFromLdcData(byte[] binaryFileContent,
                                               out GeometricUtilities.Vector3D caseSize,
                                               out GeometricUtilities.Vector3D leoSize)
        {
            double lumSizeX, lumSizeY, lumSizeZ;
            double leoSizeX, leoSizeY, leoSizeZ;
            var boolSizes = GetSizesFromLdcData(binaryFileContent, out lumSizeX, out lumSizeY, out lumSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            caseSize = new GeometricUtilities.Vector3D(lumSizeX, lumSizeY, lumSizeZ);
            leoSize = new GeometricUtilities.Vector3D(leoSizeX, leoSizeY, leoSizeZ);
            return boolSizes;
        }

        /// <summary>
        /// Parses the bytes with ULDCreator into a Product and reads the sizes from it; any
        /// exception, including a parse failure, sets all six outputs to 0 and returns false.
        /// </summary>
        public static bool GetSizesFromLdcData(byte[] binaryFileContent, out double caseSizeX,
                                               out double caseSizeY, out double caseSizeZ,
                                               out double leoSizeX, out double leoSizeY, out double leoSizeZ)
        {
            var objULDCreator = new ULDCreator();
            try
            {
                object fileContent = binaryFileContent;

                return
                    GetSizesFromLdcData((Product)objULDCreator.CreateFromSafearray(fileContent), out caseSizeX, out caseSizeY, out caseSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;
                return false;
            }
        }

        /// <summary>
        /// File-path variant of the overload above, with the same all-zero result and false on any
        /// failure.
        /// </summary>
        public static bool GetSizesFromLdcData(string ldcPath, out double caseSizeX,
                                               out double caseSizeY, out double caseSizeZ,
                                               out double leoSizeX, out double leoSizeY, out double leoSizeZ)
        {
            var objULDCreator = new ULDCreator();
            try
            {
                return
                      GetSizesFromLdcData((Product)objULDCreator.CreateFromFile(ldcPath), out caseSizeX, out caseSizeY, out caseSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;
                return false;
            }
        }

        /// <summary>
        /// Reads the size of the first data item and of its first light-emitting object in the
        /// units ULDCreator delivers; GetLdcDataFromByteArray multiplies the same values by 1000 to
        /// get millimetres.
        /// </summary>
        private static bool GetSizesFromLdcData(Product uldProduct,
                                                out double caseSizeX,
                                                out double caseSizeY,
                                                out double caseSizeZ,
                                                out double leoSizeX,
                                                out double leoSizeY,
                                                out double leoSizeZ)
        {
            try
            {
                IDataItem activeDataItem = uldProduct.get_DataItem(0);
                caseSizeX = activeDataItem.Size.m_X;
                caseSizeY = activeDataItem.Size.m_Y;
                caseSizeZ = activeDataItem.Size.m_Z;
                var activeLightEmittingObject = (ILightEmittingObj3)activeDataItem.get_LightEmittingObj(0);
                leoSizeX = activeLightEmittingObject.Size.m_X;
                leoSizeY = activeLightEmittingObject.Size.m_Y;
                leoSizeZ = activeLightEmittingObject.Size.m_Z;
                return true;
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;
                return false;
            }
        }

        /// <summary>
        /// Deep copy by a BinaryFormatter round trip through memory; obj and everything it
        /// references must be serializable, otherwise SerializationException reaches the caller. No
        /// binder is set here, unlike the Deserialize methods.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static object CloneObject(object obj)
        {
            object clonedObj;
            using (var memStrea = new MemoryStream())
            {
                var binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStrea, obj);
                memStrea.Position = 0;
                clonedObj = binaryFormatter.Deserialize(memStrea);
                memStrea.Close();
            }
            return clonedObj;
        }

        /// <summary>
        /// Reads a SOAP-serialized object from a file, resolving types through
        /// ToCurrentAssemblySerializationBinder; a SerializationException is shown in a message box
        /// and null returned, while a missing file throws from FileStream.
        /// </summary>
        public static object DeserializeSOAP(string fileName)
        {
            object obj = null;
            using (Stream s = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    IFormatter bf = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    bf.Binder = new ToCurrentAssemblySerializationBinder();
                    obj = bf.Deserialize(s);
                }
                catch (SerializationException Ex)
                {
                    MessageBox.Show(Ex.Message);
                }
            }
            return obj;
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open; a
        /// SerializationException yields null without a message, other exceptions propagate.
        /// </summary>
        public static object DeserializeSOAP(MemoryStream stream)
        {
            object obj = null;
            try
            {
                IFormatter bf = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                bf.Binder = new ToCurrentAssemblySerializationBinder();
                obj = bf.Deserialize(stream);
            }
            catch (SerializationException)
            {
            }
            return obj;
        }

        /// <summary>
        /// The bytes are wrapped in a MemoryStream that is disposed once the call returns.
        /// </summary>
        public static object DeserializeSOAP(Byte[] input)
        {
            using (var ms = new MemoryStream(input))
            {
                return DeserializeSOAP(ms);
            }
        }

        public static void SetDropdownWidth(ComboBox comBox, int width)
        {
            comBox.DropDownWidth = width;
        }

        /// <summary>
        /// Widens the drop-down to the widest item text measured with the combo's font, adding the
        /// scroll bar width when there are more items than MaxDropDownItems; when every item fits,
        /// the combo's own width is used. Example: combo 120 px, widest item 150 px, 20 items,
        /// MaxDropDownItems 8, scroll bar 17 px gives 167.
        /// </summary>
        public static void SetDropdownWidth(ComboBox comBox)
        {
            try
            {
                var vertScrollBarWidth = 0;
                if (comBox.Items.Count > comBox.MaxDropDownItems)
                    vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

                int maxWidth = 0;
                foreach (object item in comBox.Items)
                {
                    var itemWidth = TextRenderer.MeasureText(comBox.GetItemText(item), comBox.Font).Width;
                    if (itemWidth > maxWidth)
                        maxWidth = (int)itemWidth;
                }
                if (maxWidth >= comBox.Width - vertScrollBarWidth)
                    comBox.DropDownWidth = maxWidth + vertScrollBarWidth;
                else
                    comBox.DropDownWidth = comBox.Width;
            }
            catch
            {

                //ignore
            }
        }

        /// <summary>
        /// Removes items whose Tag is an int array starting with HANGING or RESSES; a Tag of
        /// another type throws InvalidCastException. Matches are collected first and removed
        /// afterwards so the index loop is not disturbed.
        /// </summary>
        public static void FilterDialuxMountingTypes(List<Item> inputList)
        {
            var rMount = new List<Item>();
            for (var c = 0; c < inputList.Count; c++)
                if (((int[])inputList[c].Tag)[0] == StructureEnums.MountingObjectTypes.HANGING || ((int[])inputList[c].Tag)[0] == StructureEnums.MountingObjectTypes.RESSES)
                    rMount.Add(inputList[c]);
            foreach (var item in rMount)
                inputList.Remove(item);
        }

        /// <summary>
        /// Like FilterDialuxMountingTypes but compares Key and also removes SUSPENDED items.
        /// </summary>
        public static void FilterDialuxMountingTypes2(List<Item> inputList)
        {
            var rMount = new List<Item>();
            for (var c = 0; c < inputList.Count; c++)
                if (inputList[c].Key == StructureEnums.MountingObjectTypes.SUSPENDED || inputList[c].Key == StructureEnums.MountingObjectTypes.HANGING || inputList[c].Key == StructureEnums.MountingObjectTypes.RESSES)
                    rMount.Add(inputList[c]);
            foreach (var item in rMount)
                inputList.Remove(item);
        }

        /// <summary>
        /// Returns null when the file is missing or its content is not a valid serialized stream;
        /// other exceptions, such as access errors, propagate.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static object Deserialize(string fileName)
        {
            object obj = null;
            if (!System.IO.File.Exists(fileName))
                return null;
            using (Stream s = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    IFormatter bf = new BinaryFormatter();
                    bf.Binder = new ToCurrentAssemblySerializationBinder();
                    obj = bf.Deserialize(s);
                }
                catch (SerializationException)
                {
                }
            }
            return obj;
        }

        /// <summary>
        /// Byte-array variant with the same binder; a SerializationException gives null.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static object Deserialize(Byte[] fileContent)
        {
            object obj = null;
            using (var ms = new MemoryStream(fileContent))
            {
                try
                {
                    IFormatter bf = new BinaryFormatter();
                    bf.Binder = new ToCurrentAssemblySerializationBinder();
                    obj = bf.Deserialize(ms);
                }
                catch (SerializationException)
                {
                }
                return obj;
            }
        }

        public static int[] GetVersionArray(string versionString)
        {
            var startIndex = 0;
            var versionArray = new int[4];
            if (string.IsNullOrWhiteSpace(versionString))
                return versionArray;
            for (var i = 0; i < versionArray.Length; i++)
            {
                int lastDot;
                if (i != versionArray.Length - 1)
                    lastDot = versionString.IndexOf('.', startIndex);
                else
                    lastDot = versionString.Length;
                var subString = versionString.Substring(startIndex, lastDot - startIndex);
                versionArray[i] = Convert.ToInt32(subString);
                startIndex = lastDot + 1;
            }
            return versionArray;
        }

        public static bool IsSecondVersionBigger(string firstVersion, string secondVersion)
        {
            try
            {
                var firstArray = GetVersionArray(firstVersion);
                var secondArray = GetVersionArray(secondVersion);
                for (var i = 0; i < firstArray.Length; i++)
                {
                    if (secondArray[i] > firstArray[i]) return true;
                    if (secondArray[i] < firstArray[i]) return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get Version numbers", ex);
            }
        }

        public static bool HasMinRequiredVersion(string minRequiredVersion)
        {
            try
            {
                var firstArray = GetVersionArray(minRequiredVersion);
                var secondArray = GetVersionArray(Application.ProductVersion);
                for (var i = 0; i < firstArray.Length; i++)
                {
                    if (secondArray[i] > firstArray[i]) return true;
                    if (secondArray[i] < firstArray[i]) return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get Version numbers", ex);
            }
        }

        /// <summary>
        /// Imports File in Bytearray
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <returns></returns>
        public static byte[] File2Bytes(string fileName)
        {
            // Thin wrapper over FileUtilities.FileToBytes, kept so callers depend only on this
            // class.
            return FileUtilities.FileToBytes(fileName);
        }

        /// <summary>
        /// Converts a ByteArray to an Image
        /// </summary>
        /// <param name="byteInput">Bytearray with Imagecontent</param>
        /// <returns>Image</returns>
        public static Image Bytes2Image(byte[] byteInput)
        {
            return Imaging.ByteToImage(byteInput);
        }

        public static byte[] Image2Bytes(Image image)
        {
            return Imaging.ImageToByte(image);
        }

        /// <summary>
        /// Schreibt ein Bytearray in eine Datei
        /// </summary>
        /// <param name="byteInput">Inhalt als Bytearray</param>
        /// <param name="fileName">Dateiname der zu schreibenden Datei(überschrieben wenn vorhanden)</param>
        public static void Bytes2File(byte[] byteInput, string fileName)
        {
            FileUtilities.BytesToFile(byteInput, fileName);
        }

        /// <summary>
        /// Ermittelt die Leuchtentpye anhand der Struktur
        /// </summary>
        /// <param name="luminaire">zu ermittelnde Leuchte</param>
        /// <returns></returns>
        public static LuminaireType GetLuminaireType(Article luminaire)
        {
            // Classifies the article by its structure: any feature a simple single-body
            // description cannot carry returns Complex at once. Otherwise the result depends on
            // whether a 3D model is present, via M4D or an M3D geometry file, and on whether any
            // lamp entry carries a Module, which selects the LED variants. Most geometric checks
            // only apply when M4D is null.
            var hastLightEmittingSurfaceMods = false;
            var dataItems = ULDEngine.GetDataItems(luminaire);
            // A mounting-optionals node, or more than one data item without M4D, makes the
            // luminaire Complex.
            if (luminaire.MountingOptionalsNode != null)
                return LuminaireType.Complex;
            if (dataItems.Count > 1 && luminaire.M4D == null)
                return LuminaireType.Complex;
            foreach (var dataItem in dataItems)
            {
                if (luminaire.M4D == null)
                {
                    // Without M4D, a body rotated or displaced by 0.01 or more along any axis is
                    // Complex, except that a Y displacement is tolerated for mounting type 256.
                    if (dataItem.Geo.ModX != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModX.BasicAngle) >= 0.01)
                            return LuminaireType.Complex;
                        if (Math.Abs(dataItem.Geo.ModX.Displacement) >= 0.01)
                            return LuminaireType.Complex;
                    }
                    if (dataItem.Geo.ModY != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModY.BasicAngle) >= 0.01)
                            return LuminaireType.Complex;
                        if (Math.Abs(dataItem.Geo.ModY.Displacement) >= 0.01 && luminaire.MountingNode.DialuxMountingType != 256)
                            return LuminaireType.Complex;
                    }
                    if (dataItem.Geo.ModZ != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModZ.BasicAngle) >= 0.01)
                            return LuminaireType.Complex;
                        if (Math.Abs(dataItem.Geo.ModZ.Displacement) >= 0.01)
                            return LuminaireType.Complex;
                    }
                }
                // Cylindical, Linear and GemStone bodies are Complex even when a model is present.
                if (dataItem.Geo.Shape3D == geometricObject3dShape.Cylindical || dataItem.Geo.Shape3D == geometricObject3dShape.Linear || dataItem.Geo.Shape3D == geometricObject3dShape.GemStone)
                    return LuminaireType.Complex;
                // Without any model, more than two light-emitting objects is Complex, and exactly
                // two is allowed only when exactly one of them is an emergency surface.
                if (luminaire.M4D == null && dataItem.Geo.M3D == null)
                {
                    if (dataItem.LEOList.Count > 2) ////models are simple and have no LEO
                        return LuminaireType.Complex;
                    if (dataItem.LEOList.Count == 2)
                    {
                        var emergency = 0;
                        foreach (var item in dataItem.LEOList)
                        {
                            if (item.LightEmittingSurface.Emergency)
                                emergency++;
                        }
                        if (emergency != 1)
                            return LuminaireType.Complex;
                    }
                }
                foreach (var leo in dataItem.LEOList)
                {
                    // A lamp entry with a Module marks the luminaire for the LED result variants;
                    // the loop keeps going so later checks can still return Complex.
                    if (leo.LampData != null && leo.LampData.Module != null) //luminaire contains a converter
                    {
                        hastLightEmittingSurfaceMods = true;
                    }
                    if (luminaire.M4D == null && dataItem.Geo.M3D == null)
                    {
                        if (leo.LightEmittingSurface.ModX != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModX.BasicAngle) >= 0.01)
                                return LuminaireType.Complex;
                            // Surface displacement may reach the body size along that axis plus
                            // 0.001: with SizeX 0.6, an absolute X displacement of 0.601 or more
                            // is Complex.
                            if (Math.Abs(leo.LightEmittingSurface.ModX.Displacement) >= ((dataItem.Geo.SizeX) + 0.001))
                                return LuminaireType.Complex;
                        }
                        if (leo.LightEmittingSurface.ModY != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModY.BasicAngle) >= 0.01)
                                return LuminaireType.Complex;
                            if (Math.Abs(leo.LightEmittingSurface.ModY.Displacement) >= ((dataItem.Geo.SizeY) + 0.001))
                                return LuminaireType.Complex;
                        }
                        if (leo.LightEmittingSurface.ModZ != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModZ.BasicAngle) >= 0.01)
                                return LuminaireType.Complex;
                            if (Math.Abs(leo.LightEmittingSurface.ModZ.Displacement) >= ((dataItem.Geo.SizeZ) + 0.001))
                                return LuminaireType.Complex;
                        }
                    }
                    if (leo.LampDataOptionals != null)
                    {
                        // All optional lamps of one light-emitting object must share one equipment
                        // ID; -10 marks that none has been seen yet, and a second, different ID
                        // makes the luminaire Complex.
                        var tempModuleID = -10;
                        foreach (var item in leo.LampDataOptionals)
                        {
                            if (tempModuleID != -10)
                            {
                                if (tempModuleID != item.Equip.ID)
                                    return LuminaireType.Complex;
                            }
                            tempModuleID = item.Equip.ID;
                        }
                    }
                }
            }

            // M4D, or else an M3D geometry holding an M3D file, gives SimpleWithModel or
            // SimpleWithModelLED; otherwise Simple or SimpleLED, the LED form chosen by the Module
            // flag.
            if (luminaire.M4D != null)
            {
                if (!hastLightEmittingSurfaceMods)
                    return LuminaireType.SimpleWithModel;
                return LuminaireType.SimpleWithModelLED;
            }

            foreach (var geo in luminaire.Geometries)
            {
                if (geo.NodeSubType == StructureEnums.GeometryType.M3D)
                {
                    foreach (var file in geo.Files)
                        if (file.FileCategory == StructureEnums.M3DFileCategory.M3D)
                        {
                            if (!hastLightEmittingSurfaceMods)
                                return LuminaireType.SimpleWithModel;
                            return LuminaireType.SimpleWithModelLED;
                        }
                }
            }
            if (hastLightEmittingSurfaceMods)
                return LuminaireType.SimpleLED;
            return LuminaireType.Simple;
        }

        /// <summary>
        /// Adding Modelpreviews to collected things.
        /// </summary>
        /// <param name="FileContent"></param>
        [System.Obsolete("Please use the PreviewsBase overload")]
        public static List<Image> GetModelPreviews(object FileContent)
        {
            // Loads the model through M3DDescrClass and converts each preview picture to an Image;
            // any failure is swallowed and the previews collected so far, possibly none, are
            // returned.
            var modelPreviews = new List<Image>();
            try
            {
                var m3DDescr = new M3DDescrClass();
                m3DDescr.LoadSafeArray(ref FileContent);
                foreach (IPreview preview in (IStaticCollection)m3DDescr.Previews)
                {
                    modelPreviews.Add(Bytes2Image((byte[])preview.SavePictureToSafearray()));
                }
            }
            catch
            {

                //ignore
            }

            return modelPreviews;
        }

        /// <summary>
        /// Converts each preview's Picture bytes to an Image; any exception is swallowed and the
        /// list is returned as it stands.
        /// </summary>
        public static List<Image> GetModelPreviews(M3DToolBox.Impl.PreviewsBase modelBase)
        {
            var modelPreviews = new List<Image>();
            try
            {
                modelPreviews.AddRange(modelBase.Previews.Select(preview => Bytes2Image(preview.Picture)));
            }
            catch
            {

                //ignore
            }

            return modelPreviews;
        }

        /// <summary>
        /// Returns Image from modelBase.previews with largest size
        /// </summary>
        /// <returns></returns>
        [System.Obsolete("Please use the PreviewsBase overload")]
        public static Image GetLargestModelPreview(Byte[] fileContent)
        {
            // Picks the preview with the largest pixel area; a tie keeps the earlier one and an
            // empty list gives null. Example: 64×64 and 128×32 both have 4096 pixels, so the 64×64
            // preview is returned.
            var previews = GetModelPreviews(fileContent);
            long maxSize = 0;
            Image largestPreview = null;

            foreach (var preview in previews)
            {
                var size = preview.Width * preview.Height;
                if (size > maxSize)
                {
                    largestPreview = preview;
                    maxSize = size;
                }
            }

            return largestPreview;
        }

        /// <summary>
        /// Same area-based choice as the overload above, applied to the PreviewsBase previews.
        /// </summary>
        public static Image GetLargestModelPreview(M3DToolBox.Impl.PreviewsBase modelBase)
        {
            var previews = GetModelPreviews(modelBase);
            long maxSize = 0;
            Image largestPreview = null;

            foreach (var preview in previews)
            {
                var size = preview.Width * preview.Height;
                if (size > maxSize)
                {
                    largestPreview = preview;
                    maxSize = size;
                }
            }

            return largestPreview;
        }

        /// <summary>
        /// Parses the LDC bytes and packs body and surface sizes and C-plane heights in
        /// millimetres, the surface shape, lamp data and a polar chart image into an LdcData. On
        /// failure the values read so far stay, the rest keep their zero defaults and hasErr is
        /// true; an LdcData is returned either way.
        /// </summary>
        public static LdcData GetLdcDataFromByteArray(byte[] ldcContent)
        {
            //converting binary data to ldc
            object fileContent = ldcContent;
            double sizeX = 0;
            double sizeY = 0;
            double sizeZ = 0;
            double leoSizeX = 0;
            double leoSizeY = 0;
            double leoSizeZ = 0;
            int shape2D = 0;
            var oKBom = 0;
            var lampPower = 0;
            var lampPowerSum = 0.000;
            double heightC0 = 0;
            double heightC90 = 0;
            double heightC180 = 0;
            double heightC270 = 0;
            string lampName = String.Empty;
            Image imgLdc = null;
            bool hasErr;
            try
            {
                var uldCreator = new ULDCreator();
                var uldProduct = (Product)uldCreator.CreateFromSafearray(fileContent);
                var activeDataItem = uldProduct.get_DataItem(0);

                sizeX = activeDataItem.Size.m_X * 1000;
                sizeY = activeDataItem.Size.m_Y * 1000;
                sizeZ = activeDataItem.Size.m_Z * 1000;

                var activeLightEmittingObject = (ILightEmittingObj3)activeDataItem.get_LightEmittingObj(0);
                leoSizeX = activeLightEmittingObject.Size.m_X * 1000;
                leoSizeY = activeLightEmittingObject.Size.m_Y * 1000;
                leoSizeZ = activeLightEmittingObject.Size.m_Z * 1000;

                shape2D = activeLightEmittingObject.Shape2D;
                var xx = activeLightEmittingObject.PhotometricObj.EtaA / 100;
                // EtaA / 100 is bucketed: below 0.1 gives 1, above 0.9 gives 2, anything else 4;
                // EtaA 50 gives 0.5 and so 4.
                oKBom = xx < 0.1 ? 1 : xx > 0.9 ? 2 : 4;

                heightC0 = activeLightEmittingObject.HeightC0 * 1000;
                heightC90 = activeLightEmittingObject.HeightC90 * 1000;
                heightC180 = activeLightEmittingObject.HeightC180 * 1000;
                heightC270 = activeLightEmittingObject.HeightC270 * 1000;

                lampName = activeLightEmittingObject.get_LampData(0).get_Name(0);
                // lampPower receives NoLamps and lampPowerSum the TotalLoad of the first lamp
                // data; they are passed to LdcData in that order.
                lampPower = activeLightEmittingObject.get_LampData(0).NoLamps;
                lampPowerSum = activeLightEmittingObject.get_LampData(0).TotalLoad;

                // A null chart image from GetLdcImage does not set hasErr; only an exception in
                // the steps above does.
                imgLdc = GetLdcImage(ldcContent, Photometry.DefaultPhotometrySize);
                hasErr = false;
            }
            catch //ldc error? - reading ldc is not absolutly reliable
            {
                hasErr = true;
            }
            return new LdcData(sizeX, sizeY, sizeZ, leoSizeX, leoSizeY, leoSizeZ, shape2D, heightC0, heightC90, heightC180, heightC270, lampPower, lampPowerSum, hasErr, imgLdc, oKBom, lampName);
        }

        /// <summary>
        /// Renders a square polar light-distribution chart of width × width pixels from photometry
        /// bytes and returns it as a PNG-backed Image, or null on any failure.
        /// </summary>
        public static Image GetLdcImage(byte[] ldcContent, int width)
        {
            try
            {
                IPolarLdcChart chart;

                IPolarLdcSettings ldcSettings = new PolarLdcSettings { Dimensions = new CanvasSize(width, width) };

                using (var memoryStream = new MemoryStream(ldcContent))
                {
                    //create photometry parser
                    var factory = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.CIE70_2004);

                    //create photometry from stream
                    IPhotometryData photo;
                    try
                    {
                        photo = factory.Parse(memoryStream, false);
                    }
                    catch (ParserException)
                    {
                        // When the parser rejects the data, an empty photometry is used and empty
                        // charts are allowed, so unreadable input still gives a blank chart rather
                        // than null.
                        ldcSettings.DoCreateEmptyChartWhenLuminaireFluxIsZero = true;
                        photo = Dial.PhotometrySuite.Core.Module.CreatePhotometryData(LorReturnMode.Perfect100);
                    }

                    //create chart from photometry
                    chart = Dial.PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(photo, ldcSettings);
                }

                var gfxExportFactory = new GfxFactory(GfxFormat.Png);
                // The stream stays open for the life of the image, which GDI+ may read from later.
                return Image.FromStream(new MemoryStream(gfxExportFactory.SaveToByteArray(chart.Create(GfxFormat.Png))));
            }
            catch
            {

                //ignore
            }
            return null;
        }

        #region Drag and Drop
        /// <summary>
        /// Handle Drag and Drop for TextBoxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static Object HandleDragDrop(Object sender, DragEventArgs e)
        {
            // Returns what to drop into a TextBox: for a file drop, the first file's content
            // decoded as UTF-8 when it starts with the UTF-8 byte order mark, else with
            // Encoding.Default; for text data, the text itself, which wins when both are present
            // because it is checked second. Other senders and any failure give null.
            Object retVal = null;
            try
            {
                if ((sender is TextBox) && e.Data.GetDataPresent(DataFormats.FileDrop, false))
                {
                    Encoding enc;
                    var bytes = File2Bytes(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);

                    // A file shorter than three bytes throws here and ends in the catch, returning
                    // null.
                    if (bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
                    {
                        enc = new UTF8Encoding();
                    }
                    else
                    {
                        enc = Encoding.Default;
                    }
                    retVal = enc.GetString(bytes);
                }

                if ((sender is TextBox) && e.Data.GetDataPresent(DataFormats.Text, false))
                {
                    retVal = e.Data.GetData(DataFormats.Text);
                }
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// Imports the text of a file into a control
        /// </summary>
        /// <param name="target"></param>
        /// <param name="fileName"></param>
        public static void ImportText(Control target, string fileName)
        {
            // Decodes the whole file with the encoding DetectFileEncoding picks, Encoding.Default
            // when unrecognised, into target.Text; any error leaves the text unchanged.
            try
            {
                Encoding enc;
                DetectFileEncoding(fileName, out enc);
                var bytes = File2Bytes(fileName);
                target.Text = enc.GetString(bytes);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Offers every drop effect to a TextBox when file or text data is present, the two formats
        /// HandleDragDrop can consume; everything else gets None.
        /// </summary>
        public static DragDropEffects HandleDragEnter(Object sender, DragEventArgs e)
        {
            if (sender is TextBox && e.Data != null)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                {
                    return DragDropEffects.All;
                }
                if (e.Data.GetDataPresent(DataFormats.Text, false))
                {
                    return DragDropEffects.All;
                }
            }
            return DragDropEffects.None;
        }
        #endregion

        /// <summary>
        /// Feet in one metre; FeetToMeters divides by it and MetersToFeet multiplies, so 10 m gives
        /// about 32.808 ft.
        /// </summary>
        private const double FeetPerMeter = 3.2808398950131235;
        public static double FeetToMeters(double x)
        {
            return x / FeetPerMeter;
        }
        /// <summary>
        /// The decimal overloads use the same factor as a shorter decimal literal, so their results
        /// can differ from the double versions in the last digits.
        /// </summary>
        public static decimal FeetToMeters(decimal x)
        {
            return  x / 3.28083989501312M;
        }

        public static double MetersToFeet(double x)
        {
            return x * FeetPerMeter;
        }
        public static decimal MetersToFeet(decimal x)
        {
            return x * 3.28083989501312M;
        }

        /// <summary>
        /// Opens the file with FileMode.Open and default sharing; an IOException is taken to mean
        /// another process holds it. A missing file is not reported as free: FileNotFoundException
        /// is rethrown, and because it derives from IOException, C# requires its catch to stay
        /// before the IOException one.
        /// </summary>
        public static bool IsFileInUse(string path)
        {
            /*
             * FileStream: Wenn eine Datei schon im Zugriff ist, wird diese Exception ausgelöst!
             */
            try
            {
                var fileStream = new FileStream(path, FileMode.Open);
                fileStream.Dispose();
                // Datei ist nicht im Zugriff - von keinem Programm geöffnet
                return false;
            }
            catch (FileNotFoundException ex)
            {
                throw ex;
            }
            catch (IOException)
            {
                // Datei ist geöffnet bzw. im Zugriff - es wurde ein Stream erstellt
                return true;
            }
        }

        /// <summary>
        /// Lazily yields one dynamic object per row whose geometry has Shape2DID 0, carrying the
        /// photometry node, file, file-name, content and geometry IDs plus the file label. The
        /// query runs on first enumeration, not when the method is called, and the DataTable is
        /// disposed when enumeration ends or is abandoned, so dba must still be usable at that
        /// point.
        /// </summary>
        public static IEnumerable<dynamic> GetLeosWithMissingShapeId(DBA dba)
        {
            using var geometries = dba.ExecuteDBQuery("SELECT Node.ID AS GeometryPhotometryId, Node_1.ID AS FilePhotometryId, FileName.ID AS FileNameId, FileName.Label, FileContent.ID AS FileContentId, Geometry.ID AS GeometryId, Geometry.Shape2DID AS Shape2DId FROM (((((Node AS Node_1 INNER JOIN (Node INNER JOIN NodeLink ON (Node.ID = NodeLink.ParentID) AND (Node.ID = NodeLink.ParentID) AND (Node.ID = NodeLink.ParentID)) ON Node_1.ID = NodeLink.ChildID) INNER JOIN Link ON Node_1.ID = Link.ParentID) INNER JOIN FileName ON Link.ChildID = FileName.ID) INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) INNER JOIN Link AS Link_1 ON Node.ID = Link_1.ParentID) INNER JOIN Geometry ON Link_1.ChildID = Geometry.ID WHERE (((Geometry.Shape2DID)=0) AND ((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=3) AND ((Node_1.NodeTypeID)=5) AND ((Node_1.NodeSubTypeID)=3) AND ((Link.ChildTableNameID)=26) AND ((Link_1.ChildTableNameID)=13));", null, false);

            foreach (DataRow row in geometries.Rows)
            {
                dynamic geometry = new System.Dynamic.ExpandoObject();
                geometry.GeometryPhotometryId = row["GeometryPhotometryId"];
                geometry.FilePhotometryId = row["FilePhotometryId"];
                geometry.PhotometryFileNameId = row["FileNameId"];
                geometry.PhotometryFileName = row["Label"];
                geometry.PhotometryFileContentId = row["FileContentId"];
                geometry.GeometryId = row["GeometryId"];
                geometry.Shape2DId = row["Shape2DId"];
                // Rows whose label is exactly "empty" are left out.
                if (geometry.PhotometryFileName != "empty")
                    yield return geometry;
            }
        }
        #endregion
    }
}
