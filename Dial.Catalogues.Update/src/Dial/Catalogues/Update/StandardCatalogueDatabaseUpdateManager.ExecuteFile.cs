using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dial.WindowsProcessing;

namespace Dial.Catalogues.Update
{
    // The half of the database update manager that the first commit lacks: the update files of type
    // Executable, and where each backup came from (for putting it back when a part fails).
    public partial class StandardCatalogueDatabaseUpdateManager
    {
        private readonly Dictionary<string, string> m_BackupOrigins = new Dictionary<string, string>();

        /// <summary>
        /// Runs a downloaded update program in the update folder with the catalogue database as its
        /// argument and waits for its end; the database is backed up first (once per update).
        /// </summary>
        /// <returns>true when the program could not run or ended with a code other than 0.</returns>
        private bool ExecuteFile(CatalogueDatabaseUpdateFileInformation updateFileInformation, long globalBackupTimestamp, string catalogueUpdatePath,
                                 string catalogueDatabaseFileName)
        {
            try
            {
                string backupFileName = Path.Combine(catalogueUpdatePath, "Backup", globalBackupTimestamp + "_" + Path.GetFileName(catalogueDatabaseFileName));
                if (File.Exists(catalogueDatabaseFileName) && !File.Exists(backupFileName))
                {
                    m_BackupFileNames.Add(CreateFileBackup(globalBackupTimestamp, catalogueDatabaseFileName, catalogueUpdatePath));
                }

                string file = Path.Combine(catalogueUpdatePath, Path.GetFileName(updateFileInformation.DownloadUrl));
                using (Process process = Processing.StartProcess(file, ProcessWindowStyle.Hidden, "\"" + catalogueDatabaseFileName + "\"", true))
                {
                    return process.ExitCode != 0;
                }
            }
            catch
            {
                return true;
            }
        }
    }
}
