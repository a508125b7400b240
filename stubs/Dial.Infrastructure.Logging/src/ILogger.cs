// Stands in for Dial.Infrastructure.Logging.ILogger of the maker's logging library.
namespace Dial.Infrastructure.Logging;

public interface ILogger
{
    void Debug(string message);

    void Info(string message);

    void Warn(Exception exception, string message);

    void Error(string message);

    void Error(Exception exception);

    void Error(Exception exception, string message);
}
