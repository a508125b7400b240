// Stands in for Dial.Net.NetDownloaderType of the maker's library: the downloader types callers
// pass where an IDownloader type is asked for.
namespace Dial.Net;

public static class NetDownloaderType
{
    /// <summary>The HTTP downloader.</summary>
    public static readonly Type Default = typeof(HttpDownloader);
}
