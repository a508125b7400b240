/*
 * Collects the rows that share one ArticleNodeId; SearchTableDbReader fills one per run of equal
 * ids.
 */
namespace Dial.Catalogues.SearchTableRx;

public class SearchRowGroup
{
    public int ArticleNodeId { get; set; }

    public List<SearchRow> ArticleSearchRows { get; set; }

    public SearchRowGroup()
    {
        ArticleNodeId = -1;
        ArticleSearchRows = [];
    }
}
