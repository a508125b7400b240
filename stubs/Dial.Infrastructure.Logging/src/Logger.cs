// Stands in for Dial.Infrastructure.Logging.Logger of the maker's logging library: a named logger
// that formats each message as one line ("time level name: message") for its sink.
using System.Globalization;

namespace Dial.Infrastructure.Logging;

public class Logger : ILogger
{
    private readonly Action<string>? _sink;

    /// <param name="name">Written on each line.</param>
    /// <param name="sink">Takes each formatted line; null drops them.</param>
    public Logger(string name, Action<string>? sink)
    {
        Name = name;
        _sink = sink;
    }

    public string Name { get; }

    public void Debug(string message) => Write("DEBUG", message, null);

    public void Info(string message) => Write("INFO", message, null);

    public void Warn(Exception exception, string message) => Write("WARN", message, exception);

    public void Error(string message) => Write("ERROR", message, null);

    public void Error(Exception exception) => Write("ERROR", exception.Message, exception);

    public void Error(Exception exception, string message) => Write("ERROR", message, exception);

    private void Write(string level, string message, Exception? exception)
    {
        if (_sink is null)
        {
            return;
        }

        var line = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)} {level} {Name}: {message}";
        _sink(exception is null ? line : line + Environment.NewLine + exception);
    }
}
