/*
 * Grants the current Windows user Modify rights on an existing folder or file by adding an Allow
 * rule to its access control list, when a check from the PermissionManager Functions class calls
 * for it. The folder method acts only when FolderWriteAccess returns false, and the file method
 * only when IsRunAsAdmin returns true. A missing path returns at once, and any exception is
 * swallowed, so callers get no signal of failure.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using PermissionManager;

namespace Dial.Catalogues.Update
{
    public static class PermissionTools
    {
        public static void SetFolderPermissionIfRequired(string targetFolderPath)
        {
            try
            {
                if (!Directory.Exists(targetFolderPath))
                {
                    return;
                }
                Functions functions = new Functions();
                if (!functions.FolderWriteAccess(targetFolderPath) )
                {
                    // Only the current user is given write access, inherited by what the folder holds.
                    var security = Directory.GetAccessControl(targetFolderPath);
                    security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.Modify,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                    // Until SetAccessControl writes it back, the added rule exists only in the
                    // in-memory security object.
                    Directory.SetAccessControl(targetFolderPath, security);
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
                    // The user who runs elevated keeps write access to the file when not elevated.
                    var security = File.GetAccessControl(targetFileName);
                    // This overload sets no inheritance flags, since a file has no children to
                    // pass the rule to.
                    security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.Modify, AccessControlType.Allow));
                    File.SetAccessControl(targetFileName, security);
                }
            }
            catch
            {}
        }
    } // PermissionTools
} // Dial.Catalogues.Update
