/*
 * Picks out the immediate subdirectories of a root folder that hold catalogue data. A subdirectory
 * qualifies if it contains a "DataVersion" file, or if it contains both the database info file and
 * "Catalogue.dxb". File names are compared ignoring case. Only one level is scanned, so the root
 * itself and deeper folders are never returned.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Dial.PlugIns.Backend.DatabaseInfoReader;

namespace Dial.PlugIns.Backend.PathFinding
{
    public sealed class MultipleDatabasesDataDirectoryLocator : IDataDirectoryLocator
    {
        private readonly IFileSystem _fileSystem;

        public MultipleDatabasesDataDirectoryLocator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Result order follows the order in which the file system lists the subdirectories. An
        /// empty list means no subdirectory qualified; SearchTableLocator then treats the root as a
        /// single database.
        /// </summary>
        public IEnumerable<IDirectoryInfo> GetDirectories(string rootPath)
        {
            var directoryInfo = _fileSystem.DirectoryInfo.New(rootPath);

            var databaseDirectories = new List<IDirectoryInfo>();

            foreach (var subDirectory in directoryInfo.GetDirectories())
            {
                databaseDirectories = AddDirectoryIfContainsDataForCatalogue(subDirectory, databaseDirectories);
            }

            return databaseDirectories;
        }

        /// <summary>
        /// Adds to the list it receives and returns that same list; it does not make a copy.
        /// </summary>
        private List<IDirectoryInfo> AddDirectoryIfContainsDataForCatalogue(IDirectoryInfo subDirectory, List<IDirectoryInfo> databaseDirectories)
        {
            var filesWithinSubDirectory = subDirectory.GetFiles();

            var isOfflineData = IsOfflineData(filesWithinSubDirectory);
            var isOnlineData = IsOnlineData(filesWithinSubDirectory);

            if (isOfflineData || isOnlineData)
            {
                databaseDirectories.Add(subDirectory);
            }

            return databaseDirectories;
        }

        private bool IsOnlineData(IFileInfo[] filesWithinSubDirectory)
        {
            return filesWithinSubDirectory.Any(IsDataVersionFile);
        }

        /// <summary>
        /// Both files must be present; a folder with only the info file or only "Catalogue.dxb"
        /// does not qualify this way.
        /// </summary>
        private bool IsOfflineData(IFileInfo[] filesWithinSubDirectory)
        {
            var hasDatabaseInfo = filesWithinSubDirectory.Any(IsDatabaseInfoFile);
            var hasDatabase = filesWithinSubDirectory.Any(IsDatabaseFile);

            return hasDatabase && hasDatabaseInfo;
        }

        private static bool IsDataVersionFile(IFileInfo file)
        {
            return file.Name.Equals("DataVersion", StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsDatabaseInfoFile(IFileInfo file)
        {
            // Uses the file name that DatabaseInfoReader itself reads, so the two classes agree on
            // which file marks a database.
            return file.Name.Equals(DatabaseInfoReader.DatabaseInfoReader.DatabaseInfoFileName, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsDatabaseFile(IFileInfo file)
        {
            return file.Name.Equals("Catalogue.dxb", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
