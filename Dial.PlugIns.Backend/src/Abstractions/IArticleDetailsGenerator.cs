using System.Collections.Generic;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Backend.Abstractions.ArticleDetails
{
    /// <summary>
    /// The details of one article as translated label and value.
    /// </summary>
    public interface IArticleDetailsGenerator
    {
        Dictionary<string, string> GetArticleDetails(Article article, LocalizedConfiguration config);

        string GetCct(Article article);
    }
}
