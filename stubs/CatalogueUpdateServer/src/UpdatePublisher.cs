// Stands in for the update server's publishing side: writes, with BinaryFormatter as the updaters
// read them, the program release file (CatalogueUpdateInformation.bin), the database update index
// (CatalogueDatabaseUpdateIndex.bin) and redirects, and copies the files they name into the served
// folder with their sizes and MD5 checksums.
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Dial.Catalogues.Update;
using Dial.Security.Cryptography;

namespace CatalogueUpdateServer;

public static class UpdatePublisher
{
    /// <summary>The program release file's name under the served folder.</summary>
    public const string ReleaseFileName = "CatalogueUpdateInformation.bin";

    /// <summary>The database update index's name under the served folder.</summary>
    public const string IndexFileName = "CatalogueDatabaseUpdateIndex.bin";

    /// <summary>
    /// Copies <paramref name="setupFile"/> into <paramref name="folder"/> and writes the release file
    /// announcing it as catalogue <paramref name="version"/>, to be loaded from <paramref name="baseUrl"/>.
    /// </summary>
    public static CatalogueUpdateReleaseInformation PublishRelease(string folder, string baseUrl, string version, string setupFile)
    {
        var name = Copy(setupFile, folder);
        var release = new CatalogueUpdateReleaseInformation
        {
            Url = baseUrl.TrimEnd('/'),
            FileName = name,
            Version = version,
            FileSize = new FileInfo(setupFile).Length,
            FileChecksum = MD5Hash.ComputeFileHash(setupFile),
        };
        Write(Path.Combine(folder, ReleaseFileName), release);
        return release;
    }

    /// <summary>
    /// Copies <paramref name="files"/> into <paramref name="folder"/> and adds to its index (a new one
    /// when there is none) the update "<paramref name="timestamp"/> <paramref name="catalogueVersion"/>"
    /// made of them. The checksum of a "database.zip" is that of the .dxb inside, as the updater checks it.
    /// </summary>
    public static CatalogueDatabaseUpdateInformation PublishDatabaseUpdate(string folder, string baseUrl, long timestamp, string catalogueVersion,
                                                                           IEnumerable<(CatalogueDatabaseUpdateFileType Type, string Path)> files)
    {
        var update = new CatalogueDatabaseUpdateInformation();
        foreach (var (type, path) in files)
        {
            var name = Copy(path, folder);
            update.UpdateFiles.Add(new CatalogueDatabaseUpdateFileInformation
            {
                UpdateFileType = type,
                DownloadUrl = baseUrl.TrimEnd('/') + "/" + name,
                OriginFileName = name,
                OriginFileSize = new FileInfo(path).Length,
                OriginFileChecksum = name.Equals("database.zip", StringComparison.OrdinalIgnoreCase) ? DxbChecksum(path) : MD5Hash.ComputeFileHash(path),
            });
        }

        var indexPath = Path.Combine(folder, IndexFileName);
        var index = File.Exists(indexPath) ? (CatalogueDatabaseUpdateIndex)Read(indexPath) : new CatalogueDatabaseUpdateIndex();
        index.DatabaseUpdates[timestamp + " " + catalogueVersion] = update;
        Write(indexPath, index);
        return update;
    }

    /// <summary>Writes <paramref name="fileName"/> in <paramref name="folder"/> as a redirect to <paramref name="url"/>.</summary>
    public static void PublishRedirect(string folder, string fileName, string url)
    {
        Write(Path.Combine(folder, fileName), new UrlRedirectInformation { Url = url, UrlCheckSum = MD5Hash.ComputeHash(url) });
    }

    private static string Copy(string file, string folder)
    {
        Directory.CreateDirectory(folder);
        var name = Path.GetFileName(file);
        var target = Path.Combine(folder, name);
        if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(target), StringComparison.Ordinal))
        {
            File.Copy(file, target, true);
        }

        return name;
    }

    private static string DxbChecksum(string zip)
    {
        using var archive = ZipFile.OpenRead(zip);
        var entry = archive.Entries.First(e => e.Name.EndsWith(".dxb", StringComparison.OrdinalIgnoreCase));
        using var stream = entry.Open();
        return MD5Hash.ComputeHash(stream);
    }

    private static void Write(string path, object value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var stream = File.Create(path);
        new BinaryFormatter().Serialize(stream, value);
    }

    private static object Read(string path)
    {
        using var stream = File.OpenRead(path);
        return new BinaryFormatter().Deserialize(stream);
    }
}
