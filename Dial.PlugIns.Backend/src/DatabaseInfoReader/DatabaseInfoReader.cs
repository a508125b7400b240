/*
 * Loads DatabaseInfo.json from a directory and picks the database label for a language. Reading
 * throws FileNotFoundException when the file is absent, and JsonInvalidException when the JSON
 * yields no object or an empty label dictionary. The label lookup tries the requested lcid, then
 * 2057, then key 0.
 */
using Dial.PlugIns.Models.Exceptions;
using Newtonsoft.Json;
using SearchTableWorksModel;
using System.IO.Abstractions;

namespace Dial.PlugIns.Backend.DatabaseInfoReader;

public class DatabaseInfoReader
{
    #region Fields and properties

    public static readonly string DatabaseInfoFileName = @"DatabaseInfo.json";

    #endregion

    #region Methods

    public DatabaseInfo ReadDatabaseinfo(IDirectoryInfo directory)
    {
        // The == comparison is ordinal and case-sensitive, so a file named with different casing
        // is not found.
        IFileInfo? databaseInfoFile = directory.GetFiles().FirstOrDefault(f => f.Name == DatabaseInfoFileName);
        if (databaseInfoFile == null)
        {
            throw new FileNotFoundException($"Could not find {DatabaseInfoFileName} in directory {directory.FullName}");
        }

        using StreamReader file = databaseInfoFile.OpenText();
        var jsonText = file.ReadToEnd();
        DatabaseInfo? info = JsonConvert.DeserializeObject<DatabaseInfo>(jsonText);
        if (info?.DatabaseLabel != null && info.DatabaseLabel.Any())
        {
            return info;
        }
        throw new JsonInvalidException($"The database info file in {directory.FullName} contains no valid database info");
    }

    public string GetTranslatedDatabaseLabel(DatabaseInfo info, int lcid)
    {
        if (info.DatabaseLabel.ContainsKey(lcid))
        {
            return info.DatabaseLabel[lcid];
        }

        if (info.DatabaseLabel.ContainsKey(2057))
        {
            return info.DatabaseLabel[2057];
        }

        // There is no further fallback: if key 0 is also absent, the indexer throws
        // KeyNotFoundException.
        return info.DatabaseLabel[0];
    }

    #endregion
}
