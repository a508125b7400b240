/*
 * Extracts each file entry of a zip into the zip's own folder and remembers the written paths.
 * Dispose, or the finalizer if Dispose was never called, deletes those files again. Deletion
 * failures are ignored and the list is cleared afterwards, so a second Dispose does nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Dial.Catalogues.SearchTableRx;

internal class ZipTempDecompressor : IDisposable
{
    public List<string>? DecompressedFiles { get; set; }

    public List<string> DecompressToDirectory(string zipFilePath)
    {
        if (!File.Exists(zipFilePath))
        {
            throw new ArgumentException("File not found");
        }

        List<string> decompressedFiles = [];
        string directoryName = new FileInfo(zipFilePath).DirectoryName ?? throw new InvalidOperationException("Invalid directory");

        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                // Skips folder entries. File entries are written flat under their bare name, so
                // entries with the same name in different folders overwrite each other, the last
                // one winning, and any existing file of that name is overwritten too.
                if (entry.FullName.EndsWith("/") || string.IsNullOrEmpty(entry.Name))
                {
                    continue;
                }

                string destinationPath = Path.Combine(directoryName, entry.Name);

                decompressedFiles.Add(destinationPath);
                entry.ExtractToFile(destinationPath, true);
            }
        }

        DecompressedFiles = decompressedFiles;

        return decompressedFiles;
    }

    public void Dispose()
    {
        if (DecompressedFiles is null)
        {
            return;
        }

        foreach (string file in DecompressedFiles)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        DecompressedFiles = null;
    }

    ~ZipTempDecompressor() => Dispose();
}
