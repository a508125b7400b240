/*
 * Finds the SearchTable file of each catalogue database under a root folder.
 * TryGetSearchTablePaths asks the directory locator for database subdirectories. For each one it
 * reads the version number from its "DataVersion" file and reads the database info, from the
 * version subfolder when there is one. It then looks for
 * root/internalName/version/SearchTable(lcid).ext, trying fallback language ids if that file is
 * missing. If no database subdirectories exist, the root is treated as one unnamed database.
 * GetSearchTablePaths wraps this and throws when nothing is found.
 */
using Dial.PlugIns.Models.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Backend.PathFinding
{
    public class SearchTableLocator : ISearchTableLocator
    {
        /// <summary>
        /// Means no usable "DataVersion" file; paths are then built without a version folder.
        /// </summary>
        private const int DataVersionNotApplicable = 0;
        private const int DataVersionNotRead = -1;

        /// <summary>
        /// Used as the out target of int.TryParse, so each GetDataVersionFromFile call overwrites
        /// it. A failed parse leaves 0, which equals DataVersionNotApplicable.
        /// </summary>
        private int _dataVersion;

        private readonly IDataDirectoryLocator _directoryLocator;
        private readonly IFileSystem _fileSystem;

        public SearchTableLocator()
        {
            _fileSystem = new FileSystem();
            _directoryLocator = new MultipleDatabasesDataDirectoryLocator(_fileSystem);
            _dataVersion = DataVersionNotRead;
        }

        /// <summary>
        /// Allows a substitute locator and file system to be passed in, for example an in-memory
        /// file system.
        /// </summary>
        public SearchTableLocator(IDataDirectoryLocator directoryLocator, IFileSystem fileSystem)
        {
            _directoryLocator = directoryLocator;
            _fileSystem = fileSystem;
        }

        public List<SearchTableLocationInformation> GetSearchTablePaths(string rootPath, int lcid, SearchTableFileFormats fileFormat)
        {
            // Turns any failed lookup, including a single database with no search table, into a
            // FileNotFoundException.
            if (!TryGetSearchTablePaths(rootPath, lcid, out var dataInformation, fileFormat))
            {
                throw new FileNotFoundException("Could not locate SearchTable file");
            }

            return dataInformation;
        }

        /// <summary>
        /// Throws ArgumentException for a null or whitespace root instead of returning false.
        /// Returns false as soon as any one database lacks a search table; dataInformation then
        /// holds only the entries added before that point.
        /// </summary>
        public bool TryGetSearchTablePaths(string rootPath, int lcid, out List<SearchTableLocationInformation> dataInformation, SearchTableFileFormats fileFormat)
        {
            if (string.IsNullOrWhiteSpace(rootPath))
            {
                throw new ArgumentException("rootPath ist not allowed to be null or empty");
            }

            dataInformation = new List<SearchTableLocationInformation>();

            var directories = _directoryLocator.GetDirectories(rootPath);

            if (directories.Any())
            {
                foreach (var directory in directories)
                {
                    // Example: directory Root/CatA whose DataVersion file contains "7", with
                    // internal name CatA, lcid 1031 and Zip format. The info is read from
                    // Root/CatA/7 and the search table is expected at
                    // Root/CatA/7/SearchTable(1031).zip.
                    var dataVersion = GetDataVersionFromFile(directory.FullName);
                    var directoryPath = directory;

                    if (dataVersion != DataVersionNotApplicable)
                    {
                        directoryPath = _fileSystem.DirectoryInfo.New(_fileSystem.Path.Combine(directory.FullName, dataVersion.ToString()));
                    }

                    var databaseInfoReader = new DatabaseInfoReader.DatabaseInfoReader();
                    var databaseInfo = databaseInfoReader.ReadDatabaseinfo(directoryPath);
                    
                    // The path is built from the internal name read from the info file, not from
                    // the directory name.
                    if (!TryGetSearchTablePath(rootPath, databaseInfo.InternalName, dataVersion, lcid,
                        out var searchTablePath, fileFormat))
                    {
                        return false;
                    }

                    var internalName = databaseInfo.InternalName;

                    // Uses the label for the requested lcid and otherwise the entry stored under
                    // key 0.
                    var foundDatabaseLabel = databaseInfo.DatabaseLabel.ContainsKey(lcid) ? databaseInfo.DatabaseLabel[lcid] : databaseInfo.DatabaseLabel[0];
                    // When two directories report the same internal name, the first one wins.
                    // Later ones are still checked for a search table but are not added.
                    if (!dataInformation.Exists(di => di.DatabaseInternalName == internalName))
                    {
                        dataInformation.Add(new SearchTableLocationInformation
                        {
                            DatabaseInternalName = internalName,
                            DatabaseLabel = foundDatabaseLabel,
                            SearchTablePath = searchTablePath
                        });
                    }
                }
            }
            else
            {
                // Single-database layout: the version is read from the root, and the empty
                // database name drops out of the combined path, giving
                // root/version/SearchTable(lcid).ext.
                var dataVersion = GetDataVersionFromFile(rootPath);
                
                if (!TryGetSearchTablePath(rootPath, "", dataVersion, lcid, out var searchTablePath, fileFormat))
                {
                    return false;
                }
                dataInformation.Add(new SearchTableLocationInformation
                {
                    DatabaseInternalName = "",
                    DatabaseLabel = "",
                    SearchTablePath = searchTablePath
                });
            }

            return true;
        }

        /// <summary>
        /// The databaseLabel parameter receives the internal name. The lookup tries the requested
        /// lcid, then the fixed id 2057, then 0, and the first file that exists wins. Example: if
        /// SearchTable(1031).xml is missing but SearchTable(2057).xml exists, the latter is
        /// returned. On failure, output stays empty.
        /// </summary>
        public bool TryGetSearchTablePath(string rootPath, string databaseLabel, int dataVersion, int lcid, out string output, SearchTableFileFormats fileFormat)
        {
            var searchTablePath = string.Empty;
            output = string.Empty;

            searchTablePath = BuildPathToSearchTableFile(rootPath, databaseLabel, dataVersion, lcid, fileFormat);

            if (!_fileSystem.File.Exists(searchTablePath))
            {
                searchTablePath = BuildPathToSearchTableFile(rootPath, databaseLabel, dataVersion, 2057, fileFormat);

                if (!_fileSystem.File.Exists(searchTablePath))
                {
                    searchTablePath = BuildPathToSearchTableFile(rootPath, databaseLabel, dataVersion, 0, fileFormat);

                    if (!_fileSystem.File.Exists(searchTablePath))
                    {
                        return false;
                    }
                }
            }

            output = searchTablePath;
            return true;
        }

        /// <summary>
        /// Returns the integer text of dataPath/DataVersion. Surrounding whitespace is accepted by
        /// int.TryParse, so "7" followed by a newline gives 7. A missing file or non-integer text
        /// gives 0.
        /// </summary>
        public int GetDataVersionFromFile(string dataPath)
        {
            var dataVersionFilePath = _fileSystem.Path.Combine(dataPath, "DataVersion");

            if (_fileSystem.File.Exists(dataVersionFilePath) && int.TryParse(_fileSystem.File.ReadAllText(dataVersionFilePath), out _dataVersion))
            {
                return _dataVersion;
            }

            return DataVersionNotApplicable;
        }

        internal string BuildPathToSearchTableFile(string rootPath, string dataBaseLabel, int dataVersion, int lcid, SearchTableFileFormats fileFormat)
        {
            // A version of 0 adds no folder; any other value, including negative ones, becomes a
            // folder name.
            var versionDirectory = dataVersion.ToString();

            if (dataVersion == DataVersionNotApplicable)
            {
                versionDirectory = string.Empty;
            }

            var searchTableFileExtension = string.Empty;

            // Any format other than Zip and Xml leaves the extension empty, giving a file name
            // such as "SearchTable(1031)".
            switch (fileFormat)
            {
                case SearchTableFileFormats.Zip:
                    searchTableFileExtension = ".zip";
                    break;
                case SearchTableFileFormats.Xml:
                    searchTableFileExtension = ".xml";
                    break;
            }

            var searchTableFileName = string.Format("SearchTable({0})" + searchTableFileExtension, lcid);

            return _fileSystem.Path.Combine(rootPath, dataBaseLabel, versionDirectory, searchTableFileName);
        }
    }
}
