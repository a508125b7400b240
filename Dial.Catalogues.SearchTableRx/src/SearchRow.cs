/*
 * Holds one search-table entry: an article, its product part and category, and a value kept in one
 * of three optional slots chosen by CategoryType. StringValue, ToString and CompareTo read the
 * value through GetStringValue, so only the slot that matches CategoryType counts there. SetValue
 * writes to that same slot, and ResetValue clears all three. The readers in this project create
 * these rows and set CategoryType from whichever value column or element is present.
 */
using Optional;
using SearchTableWorksEnums;

namespace Dial.Catalogues.SearchTableRx;

[Serializable]
public class SearchRow : IComparable
{
    public int ArticleNodeId { get; set; }

    public ProductParts ProductPart { get; set; }

    public SearchCategories Category { get; set; }

    public string CategoryString { get; set; }

    public CategoryType CategoryType { get; set; }

    public Option<string> Value { get; set; }

    public Option<double> Numeric { get; set; }

    public Option<int> NodeId { get; set; }

    public int ParentId { get; set; }

    public string StringValue => GetStringValue();

    public SearchRow()
    {
        ArticleNodeId = -1;
        Value = Option.None<string>();
        Numeric = Option.None<double>();
        NodeId = Option.None<int>();
    }

    /// <summary>
    /// Reads only the slot named by CategoryType and formats it with the invariant culture. For
    /// example, CategoryType.Value with Numeric Some(2.5) gives "2.5", while an empty slot or an
    /// unlisted type gives an empty string.
    /// </summary>
    public string GetStringValue() => CategoryType switch
    {
        CategoryType.Text => Value.ValueOr(string.Empty),
        CategoryType.Value => Numeric.Match(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                            () => string.Empty),
        CategoryType.NodeId => NodeId.Match(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                           () => string.Empty),
        _ => string.Empty
    };

    public override string ToString() => $"{ProductPart}_{Category}: {StringValue}";

    /// <summary>
    /// Only tests equality. It returns 0 when product part, category, category string, category
    /// type, StringValue and NodeId all match, 1 on the first difference, and -1 when obj is not a
    /// SearchRow. ArticleNodeId and ParentId are not compared, and Value and Numeric count only
    /// through StringValue.
    /// </summary>
    public int CompareTo(object? obj)
    {
        SearchRow? other = obj as SearchRow;
        if (other is null)
        {
            return -1;
        }

        if (ProductPart != other.ProductPart)
        {
            return 1;
        }

        if (Category != other.Category)
        {
            return 1;
        }

        if (CategoryString != other.CategoryString)
        {
            return 1;
        }

        if (CategoryType != other.CategoryType)
        {
            return 1;
        }

        if (StringValue != other.StringValue)
        {
            return 1;
        }

        if (NodeId != other.NodeId)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Copies all nine properties. SetValue and ResetValue replace properties rather than change
    /// them in place, so using them on the clone leaves the original as it was.
    /// </summary>
    public SearchRow Clone() => new()
    {
        ArticleNodeId = ArticleNodeId,
        ProductPart = ProductPart,
        Category = Category,
        CategoryString = CategoryString,
        CategoryType = CategoryType,
        Value = Value,
        Numeric = Numeric,
        NodeId = NodeId,
        ParentId = ParentId
    };

    /// <summary>
    /// Copies only the slot that matches this row's CategoryType; the other slots and all other
    /// properties keep their values.
    /// </summary>
    public void SetValue(SearchRow updatedSearchRow)
    {
        if (CategoryType == CategoryType.Text)
        {
            Value = updatedSearchRow.Value;
        }

        if (CategoryType == CategoryType.Value)
        {
            Numeric = updatedSearchRow.Numeric;
        }

        if (CategoryType == CategoryType.NodeId)
        {
            NodeId = updatedSearchRow.NodeId;
        }
    }

    public void SetValue(string newValue)
    {
        if (CategoryType == CategoryType.Text)
        {
            Value = Option.Some(newValue);
        }

        if (CategoryType == CategoryType.Value)
        {
            // Parsing uses the invariant culture, matching GetStringValue; a failed parse clears
            // the value instead of keeping the old one.
            bool isParsable = double.TryParse(newValue,
                                              System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                              System.Globalization.CultureInfo.InvariantCulture,
                                              out double valueNumeric);
            Numeric = isParsable ? Option.Some(valueNumeric) : Option.None<double>();
        }

        if (CategoryType == CategoryType.NodeId)
        {
            // Unlike the numeric branch, this parse uses the current culture and the default
            // integer style; for example, "42" gives Some(42) and "4.2" gives None.
            bool isParsable = int.TryParse(newValue, out int valueInt);
            NodeId = isParsable ? Option.Some(valueInt) : Option.None<int>();
        }
    }

    /// <summary>
    /// Restores the constructor's defaults for the article id and all three value slots, leaving
    /// category and product part data in place.
    /// </summary>
    public void ResetValue()
    {
        ArticleNodeId = -1;
        Value = Option.None<string>();
        Numeric = Option.None<double>();
        NodeId = Option.None<int>();
    }
}
