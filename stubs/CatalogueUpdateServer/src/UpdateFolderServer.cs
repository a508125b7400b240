// Stands in for the catalogue update web server: serves the files of one folder over HTTP (GET and
// HEAD) on 127.0.0.1, ignoring query strings as the updaters expect; anything else is 404.
using System.Net;
using System.Net.Sockets;

namespace CatalogueUpdateServer;

public sealed class UpdateFolderServer : IDisposable
{
    private HttpListener _listener = new();
    private readonly string _root;
    private readonly List<string> _requests = new();

    /// <summary>Serves <paramref name="folder"/> on 127.0.0.1:<paramref name="port"/>, a free port when 0.</summary>
    public UpdateFolderServer(string folder, int port = 0)
    {
        _root = Path.GetFullPath(folder);
        // A free port can be taken by another socket before the listener binds it: try another.
        for (var attempt = 1; ; attempt++)
        {
            Port = port != 0 ? port : FreePort();
            BaseUrl = $"http://127.0.0.1:{Port}/";
            _listener.Prefixes.Add(BaseUrl);
            try
            {
                _listener.Start();
                break;
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                _listener.Close();
                _listener = new HttpListener();
            }
        }
        new Thread(Serve) { IsBackground = true, Name = "UpdateFolderServer " + Port }.Start();
    }

    public int Port { get; }

    /// <summary>"http://127.0.0.1:port/".</summary>
    public string BaseUrl { get; }

    /// <summary>"METHOD /path?query" of each request so far.</summary>
    public IReadOnlyList<string> Requests
    {
        get
        {
            lock (_requests)
            {
                return _requests.ToArray();
            }
        }
    }

    public void Dispose() => _listener.Close();

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        lock (_requests)
        {
            _requests.Add(request.HttpMethod + " " + request.RawUrl);
        }

        try
        {
            var relative = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            var path = Path.GetFullPath(Path.Combine(_root, relative));
            var inside = path.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (!inside || !File.Exists(path) || request.HttpMethod is not ("GET" or "HEAD"))
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                return;
            }

            var bytes = File.ReadAllBytes(path);
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            if (request.HttpMethod == "GET")
            {
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception e) when (e is IOException or HttpListenerException or UnauthorizedAccessException)
        {
            // the client went away, or the file could not be read
        }
        finally
        {
            try
            {
                response.Close();
            }
            catch (Exception e) when (e is IOException or HttpListenerException or ObjectDisposedException)
            {
            }
        }
    }
}
