// Stands in for Dial.Common.NetDownloaderCompletedEventArgs of the maker's library: what a
// downloader (Dial.Net.IDownloader) reports when a download has ended.
namespace Dial.Common;

public class NetDownloaderCompletedEventArgs : EventArgs
{
    public NetDownloaderCompletedEventArgs(Exception? error, byte[]? streamResult)
    {
        Error = error;
        StreamResult = streamResult;
    }

    /// <summary>Why the download failed or was cancelled; null when it succeeded.</summary>
    public Exception? Error { get; }

    /// <summary>The bytes of a stream download; null for a download to a file or on error.</summary>
    public byte[]? StreamResult { get; }
}
