// Stands in for an HTTP proxy between the program and the web: takes proxy requests ("GET
// http://any.host/path HTTP/1.1") on 127.0.0.1 and relays each to a served folder, whatever host it names.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CatalogueUpdateServer;

public sealed class HttpProxy : IDisposable
{
    private readonly TcpListener _listener;
    private readonly int _target;
    private readonly List<string> _requests = new();

    /// <summary>A proxy on 127.0.0.1:<paramref name="port"/> (a free port when 0) in front of <paramref name="target"/>.</summary>
    public HttpProxy(UpdateFolderServer target, int port = 0)
    {
        _target = target.Port;
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true, Name = "HttpProxy " + Port }.Start();
    }

    public int Port { get; }

    /// <summary>"METHOD absolute-url" of each request so far, as the client sent it.</summary>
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

    public void Dispose() => _listener.Stop();

    private void Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = _listener.AcceptTcpClient();
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException or InvalidOperationException)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(_ => Relay(client));
        }
    }

    /// <summary>One request per connection: the head goes on in origin form with the folder's host, the answer comes back as it is.</summary>
    private void Relay(TcpClient client)
    {
        try
        {
            using (client)
            using (var origin = new TcpClient())
            {
                var stream = client.GetStream();
                var lines = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var requestLine = lines[0].Split(' ');
                lock (_requests)
                {
                    _requests.Add(requestLine[0] + " " + requestLine[1]);
                }

                var head = new StringBuilder($"{requestLine[0]} {new Uri(requestLine[1]).PathAndQuery} {requestLine[2]}\r\n");
                foreach (var line in lines.Skip(1).Where(l => !l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase) &&
                                                              !l.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase) &&
                                                              !l.StartsWith("Connection:", StringComparison.OrdinalIgnoreCase)))
                {
                    head.Append(line).Append("\r\n");
                }

                head.Append($"Host: 127.0.0.1:{_target}\r\nConnection: close\r\n\r\n");
                origin.Connect(IPAddress.Loopback, _target);
                var originStream = origin.GetStream();
                var bytes = Encoding.ASCII.GetBytes(head.ToString());
                originStream.Write(bytes, 0, bytes.Length);
                originStream.CopyTo(stream);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or UriFormatException or IndexOutOfRangeException)
        {
            // the client went away or sent no proxy request
        }
    }

    private static string ReadHead(Stream stream)
    {
        var head = new StringBuilder();
        while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
        {
            var b = stream.ReadByte();
            if (b < 0)
            {
                break;
            }

            head.Append((char)b);
        }

        return head.ToString();
    }
}
