/*
 * Creates directories and finds a path's parent directory. A path with no parent, such as a root,
 * throws InvalidOperationException instead of returning null.
 */
using Dial.PhotometryExport.Import.Structure.Abstractions.System;

namespace Dial.PhotometryExport.Import.Structure.System;

internal class DirectoryProvider : IDirectoryProvider
{
    public void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    public string GetDirectoryNameThrows(string path)
    {
        return Path.GetDirectoryName(path)
               ?? throw new InvalidOperationException("Log file path is invalid.");
    }
}
