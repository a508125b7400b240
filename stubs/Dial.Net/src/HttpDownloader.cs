// Stands in for the default downloader of the maker's Dial.Net library: HTTP(S) downloads through
// System.Net.WebClient, one download per instance, errors reported through DownloadCompleted.
using System.ComponentModel;
using System.Net;
using Dial.Common;

namespace Dial.Net;

public class HttpDownloader : IDownloader
{
    private readonly WebClient _client = new();

    public HttpDownloader()
    {
        _client.DownloadProgressChanged += (_, e) =>
            DownloadProgressChanged?.Invoke(this, new NetDownloaderProgressEventArgs(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage));
        _client.DownloadDataCompleted += (_, e) => Complete(e, () => e.Result);
        _client.DownloadFileCompleted += (_, e) => Complete(e, () => null);
    }

    public event EventHandler<NetDownloaderCompletedEventArgs>? DownloadCompleted;

    public event EventHandler<NetDownloaderProgressEventArgs>? DownloadProgressChanged;

    public void DownloadStreamAsync(string url) => Start(() => _client.DownloadDataAsync(new Uri(url)));

    public void DownloadFileAsync(string url, string localPath) => Start(() => _client.DownloadFileAsync(new Uri(url), localPath));

    public void CancelDownloadAsync() => _client.CancelAsync();

    private void Start(Action start)
    {
        try
        {
            start();
        }
        catch (Exception e)
        {
            // A download that cannot start (bad address, busy client) ends like a failed one.
            ThreadPool.QueueUserWorkItem(_ => Raise(new NetDownloaderCompletedEventArgs(e, null)));
        }
    }

    private void Complete(AsyncCompletedEventArgs e, Func<byte[]?> result)
    {
        var error = e.Error ?? (e.Cancelled ? new OperationCanceledException("The download was cancelled.") : null);
        Raise(new NetDownloaderCompletedEventArgs(error, error == null ? result() : null));
    }

    private void Raise(NetDownloaderCompletedEventArgs e) => DownloadCompleted?.Invoke(this, e);
}
