// Stands in for Dial.Net.Connection of the maker's library: whether an address can be reached.
using System.Net;

namespace Dial.Net;

public static class Connection
{
    private const int TimeoutMilliseconds = 10000;

    /// <summary>
    /// An address of a host alone ("http://host") is available when the host name resolves to an
    /// address; an address of a resource when its server answers a HEAD request for it with success.
    /// </summary>
    public static bool IsAvailable(string url)
    {
        try
        {
            var uri = new Uri(url);
            if (uri.AbsolutePath == "/" && uri.Query.Length == 0)
            {
                return Dns.GetHostAddresses(uri.DnsSafeHost).Length > 0;
            }

            var request = WebRequest.Create(uri);
            request.Method = "HEAD";
            request.Timeout = TimeoutMilliseconds;
            using var response = request.GetResponse();
            return response is not HttpWebResponse http || (int)http.StatusCode is >= 200 and < 300;
        }
        catch (Exception e) when (e is WebException or UriFormatException or System.Net.Sockets.SocketException or NotSupportedException)
        {
            return false;
        }
    }
}
