/*
 * Matches an article when one of its DCProtection values equals the selected IP string exactly,
 * including letter case.
 */
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class IpFilter : IFilter
{
    private readonly string _selectedIp;

    public IpFilter(string selectedIp)
    {
        _selectedIp = selectedIp;
    }

    public bool IsMatch(Article article)
    {
        // A null, blank or "-" selection passes every article.
        if (_selectedIp == null || string.IsNullOrWhiteSpace(_selectedIp) || _selectedIp.Equals("-"))
            return true;

        return article.DCProtection.Select(dc => dc.Value).Contains(_selectedIp);
    }
}
