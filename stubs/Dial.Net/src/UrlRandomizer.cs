// Stands in for Dial.Net.UrlRandomizer of the maker's library: a query string that differs on
// each call, appended to addresses so that no cache answers in the server's place.
namespace Dial.Net;

public static class UrlRandomizer
{
    private static readonly Random Random = new();

    /// <summary>"?rnd=" and a new random number.</summary>
    public static string RandomGetParam
    {
        get
        {
            lock (Random)
            {
                return "?rnd=" + Random.Next(1, int.MaxValue);
            }
        }
    }
}
