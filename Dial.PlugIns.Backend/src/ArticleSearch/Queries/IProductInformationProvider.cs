/*
 * Contract that turns any sequence of articles into one SearchPossibilities result for the caller.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Queries;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries;

public interface IProductInformationProvider
{
    SearchPossibilities GetProductInformation(IEnumerable<Dial.PlugInComponents.Model.Article> articles);
}
