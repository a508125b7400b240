namespace SearchTableWorksEnums;

/// <summary>Which value of a search-table row holds its content: Value (text), NumericValue or Id.</summary>
public enum CategoryType
{
    Text,
    Value,
    NodeId
}
