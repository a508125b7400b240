// Stands in for PermissionManager.Functions of the maker's library: the write probe and the
// administrator check.
using System.Security.Principal;

namespace PermissionManager;

public class Functions
{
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

    /// <summary>Whether the current user acts as an administrator.</summary>
    public bool IsRunAsAdmin()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }
}
