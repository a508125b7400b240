// Stands in for Dial.Infrastructure.Logging.Impl of the maker's logging library: the logger and
// factories the project creates (console, text file, background text file, none).
using System.Collections.Concurrent;
using System.Text;

namespace Dial.Infrastructure.Logging.Impl;

/// <summary>Drops every message.</summary>
public class DevNullLogger : Logger
{
    public DevNullLogger(string name) : base(name, null)
    {
    }
}

/// <summary>Loggers writing to standard error.</summary>
public class ConsoleLoggerFactory : ILoggerFactory
{
    private static readonly object Gate = new();

    public ILogger Create(string name) => new Logger(name, line =>
    {
        lock (Gate)
        {
            Console.Error.WriteLine(line);
        }
    });

    public ILogger CreateForType<T>() => Create(typeof(T).FullName!);
}

/// <summary>
/// Loggers appending to one text file; the file is created with the first line. A relative path
/// is taken in the temporary folder.
/// </summary>
public class SimpleTextLoggerFactory : ILoggerFactory
{
    private readonly object _gate = new();

    public SimpleTextLoggerFactory(string filePath)
    {
        FilePath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(Path.GetTempPath(), filePath);
    }

    public string FilePath { get; }

    public ILogger Create(string name) => new Logger(name, Append);

    public ILogger CreateForType<T>() => Create(typeof(T).FullName!);

    private void Append(string line)
    {
        lock (_gate)
        {
            File.AppendAllText(FilePath, line + Environment.NewLine, Encoding.UTF8);
        }
    }
}

/// <summary>
/// Loggers appending to one text file from a background thread, so logging never waits for the
/// disk; the file is created with the first line. A relative path is taken in the temporary folder.
/// </summary>
public class AsyncLoggerTextFactory : ILoggerFactory
{
    private readonly BlockingCollection<string> _lines = new();

    public AsyncLoggerTextFactory(string filePath)
    {
        FilePath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(Path.GetTempPath(), filePath);
        var writer = new Thread(Write) { IsBackground = true, Name = "AsyncLoggerText " + Path.GetFileName(FilePath) };
        writer.Start();
    }

    public string FilePath { get; }

    public ILogger Create(string name) => new Logger(name, _lines.Add);

    public ILogger CreateForType<T>() => Create(typeof(T).FullName!);

    private void Write()
    {
        foreach (var line in _lines.GetConsumingEnumerable())
        {
            try
            {
                File.AppendAllText(FilePath, line + Environment.NewLine, Encoding.UTF8);
            }
            catch (IOException)
            {
                // A line that cannot be written is lost; logging never stops the caller.
            }
        }
    }
}
