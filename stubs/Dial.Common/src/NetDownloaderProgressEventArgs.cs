// Stands in for Dial.Common.NetDownloaderProgressEventArgs of the maker's library: the progress a
// downloader (Dial.Net.IDownloader) reports while it receives.
namespace Dial.Common;

public class NetDownloaderProgressEventArgs : EventArgs
{
    public NetDownloaderProgressEventArgs(long bytesReceived, long totalBytesToReceive, int progressPercentage)
    {
        BytesReceived = bytesReceived;
        TotalBytesToReceive = totalBytesToReceive;
        ProgressPercentage = progressPercentage;
    }

    public long BytesReceived { get; }

    /// <summary>-1 when the server did not say.</summary>
    public long TotalBytesToReceive { get; }

    public int ProgressPercentage { get; }

    /// <summary>Whatever a receiver of the event attaches (the catalogue updaters set the file being loaded).</summary>
    public object? Optional { get; set; }
}
