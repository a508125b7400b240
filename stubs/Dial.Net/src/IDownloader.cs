// Stands in for Dial.Net.IDownloader of the maker's library: an asynchronous downloader whose
// implementations are created by type (public parameterless constructor).
using Dial.Common;

namespace Dial.Net;

public interface IDownloader
{
    /// <summary>Raised once per download, on a background thread, also when it failed or was cancelled.</summary>
    event EventHandler<NetDownloaderCompletedEventArgs> DownloadCompleted;

    event EventHandler<NetDownloaderProgressEventArgs> DownloadProgressChanged;

    /// <summary>Loads <paramref name="url"/> into memory (<see cref="NetDownloaderCompletedEventArgs.StreamResult"/>).</summary>
    void DownloadStreamAsync(string url);

    /// <summary>Loads <paramref name="url"/> into the file <paramref name="localPath"/>.</summary>
    void DownloadFileAsync(string url, string localPath);

    void CancelDownloadAsync();
}
