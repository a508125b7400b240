/*
 * Contract returning the directories for a root path as System.IO.Abstractions objects.
 */
using System.IO.Abstractions;

namespace Dial.PlugIns.Backend.PathFinding;

public interface IDataDirectoryLocator
{
    IEnumerable<IDirectoryInfo> GetDirectories(string rootPath);
}
