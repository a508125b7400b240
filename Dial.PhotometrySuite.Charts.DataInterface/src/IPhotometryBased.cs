/*
 * Header settings for photometry-based charts: a user-defined header, whether to use the article
 * number, and the product description font size.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IPhotometryBased
{
    string UserDefinedHeader { get; set; }
    bool UseArticleNumberInHeader { get; set; }
    double FontSizeProductDescriptionInPt { get; set; }
}
