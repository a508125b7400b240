using System.IO;

using PermissionManager;

namespace Dial.Catalogues.Update
{
    public static class PermissionTools
    {
        public static void SetFolderPermissionIfRequired(string targetFolderPath)
        {
            // Every exception is swallowed, so callers cannot tell whether permissions were
            // changed.
            try
            {
                if (!Directory.Exists(targetFolderPath))
                {
                    return;
                }
                Functions functions = new Functions();
                // A folder is widened only when it is not writable. A file is widened whenever the
                // process runs as admin, whatever its current access.
                if (!functions.FolderWriteAccess(targetFolderPath) )
                {
                    functions.SetPermissionToEveryoneFullAccess(targetFolderPath);
                }
            }
            catch
            {}
        }

        public static void SetFilePermissionIfRequired(string targetFileName)
        {
            try
            {
                if(!File.Exists(targetFileName))
                {
                    return;
                }
                Functions functions = new Functions();
                if(functions.IsRunAsAdmin())
                {
                    functions.SetFilePermissionToEveryoneFullDirect(targetFileName);
                }
            }
            catch
            {}
        }
    } // PermissionTools
} // Dial.Catalogues.Update
