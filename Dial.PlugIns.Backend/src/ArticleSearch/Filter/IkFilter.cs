/*
 * Matches an article whose IK rating is at least the selected one, comparing the numbers left
 * after removing the ik prefix in any letter case.
 */
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class IkFilter : IFilter
{
    private readonly string _selectedIk;

    public IkFilter(string selectedIk)
    {
        _selectedIk = selectedIk;
    }

    public bool IsMatch(Article article)
    {
        if (_selectedIk == null || string.IsNullOrWhiteSpace(_selectedIk) || _selectedIk.Equals("-"))
            return true;

        // For example, IK08 gives 8, so an article rated IK10 matches, while an empty or
        // non-numeric rating does not.
        var searchedNumber = Convert.ToInt32(_selectedIk.ToLower().Replace("ik", "").Trim());

        return !string.IsNullOrEmpty(article.IkRating) &&
               int.TryParse(article.IkRating.ToLower().Replace("ik", "").Trim(), out var result) &&
               result >= searchedNumber;
    }
}
