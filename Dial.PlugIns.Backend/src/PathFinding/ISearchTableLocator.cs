/*
 * Shared file-name constants plus a contract that lists search table locations for a root path,
 * language identifier and file format, and reads an integer data version from a data path.
 */
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Backend.PathFinding;

internal static class SearchTableLocatorConstants
{
    public const string DefaultDatabaseLabel = "";
    public const string DataVersionFileName = "DataVersion";
    /// <summary>
    /// Composite format string with one placeholder, filled from a single argument.
    /// </summary>
    public const string SearchTableNamePattern = "SearchTable({0})";
    public const string DatabaseFileName = "Catalogue.dxb";
}

public interface ISearchTableLocator
{
    List<SearchTableLocationInformation> GetSearchTablePaths(
        string rootPath,
        int lcid,
        SearchTableFileFormats fileFormat);
    int GetDataVersionFromFile(string dataPath);
}
