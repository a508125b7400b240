/*
 * Contract exposing an ordered list of sort definitions for result lists.
 */
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Backend.ResultList;

public interface IArticleSortOrder
{
    List<SortDefinition> SortOrder { get; }
}
