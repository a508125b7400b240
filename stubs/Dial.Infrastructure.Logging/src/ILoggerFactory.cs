// Stands in for Dial.Infrastructure.Logging.ILoggerFactory of the maker's logging library.
namespace Dial.Infrastructure.Logging;

public interface ILoggerFactory
{
    /// <summary>A logger whose lines carry <paramref name="name"/>.</summary>
    ILogger Create(string name);

    /// <summary>A logger named after <typeparamref name="T"/>.</summary>
    ILogger CreateForType<T>();
}
