// Stands in for PermissionManager.Functions of the maker's library. Access control lists are
// Windows': where the platform has none (Mono on Linux), the grants throw
// PlatformNotSupportedException or NotSupportedException and change nothing.
using System.Security.AccessControl;
using System.Security.Principal;

namespace PermissionManager;

public class Functions
{
    private static SecurityIdentifier Everyone => new(WellKnownSidType.WorldSid, null);

    /// <summary>Whether a file can be created (and is then removed) in <paramref name="folder"/>.</summary>
    public bool FolderWriteAccess(string folder)
    {
        var probe = Path.Combine(folder, "~write-access-" + Guid.NewGuid().ToString("N") + ".tmp");
        try
        {
            File.WriteAllBytes(probe, new byte[0]);
            File.Delete(probe);
            return true;
        }
        catch (Exception e) when (e is UnauthorizedAccessException or IOException)
        {
            return false;
        }
    }

    /// <summary>Gives Everyone full control of <paramref name="folder"/>, inherited by what it holds.</summary>
    public void SetPermissionToEveryoneFullAccess(string folder)
    {
        var security = Directory.GetAccessControl(folder);
        security.AddAccessRule(new FileSystemAccessRule(Everyone, FileSystemRights.FullControl,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
        Directory.SetAccessControl(folder, security);
    }

    /// <summary>Gives Everyone full control of <paramref name="file"/>.</summary>
    public void SetFilePermissionToEveryoneFullDirect(string file)
    {
        var security = File.GetAccessControl(file);
        security.AddAccessRule(new FileSystemAccessRule(Everyone, FileSystemRights.FullControl, AccessControlType.Allow));
        File.SetAccessControl(file, security);
    }

    /// <summary>Whether the current user acts as an administrator.</summary>
    public bool IsRunAsAdmin()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }
}
