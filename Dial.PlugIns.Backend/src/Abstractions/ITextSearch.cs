using System.Collections.Generic;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.Abstractions.ArticleSearch
{
    /// <summary>
    /// Finds the articles whose texts contain a search value.
    /// </summary>
    public interface ITextSearch
    {
        List<Article> SearchByText(List<Article> articles, string searchValue);
    }
}
