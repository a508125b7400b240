// Stands in for the product (one luminaire, the root of a ULD) of the host's luminaire-data library.
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

public interface IProduct
{
    void AddDataItem(IDataItem dataItem);

    IDataItem get_DataItem(int index);
}

public interface IProduct5 : IProduct
{
    int ArticleID { get; set; }
}

public interface Product : IProduct5
{
}

public interface IProductDisp6
{
    int ArticleID { get; set; }

    int NrDataItems { get; }

    object[] DataItem { get; }

    /// <summary>
    /// Null until a filter controller is set.
    /// </summary>
    object FilterController { get; set; }

    /// <summary>
    /// The luminaire's name and number by language.
    /// </summary>
    IndexedString ArticleName { get; }

    IndexedString ArticleNo { get; }

    /// <summary>
    /// The UserDefinedProperty entries.
    /// </summary>
    object[] UserDefinedProperty { get; }

    void AddUserDefinedProperty(string name, short languageId, string displayName, string value);

    /// <summary>
    /// The product as the bytes of a ULD file (byte[]).
    /// </summary>
    object SaveSafeArray();
}

[JsonObject(MemberSerialization.OptIn)]
public class ProductClass : Product, IProductDisp6
{
    [JsonProperty("DataItems")]
    private List<DataItemClass> _dataItems = new();

    [JsonProperty("FilterController")]
    private FilterController _filterController;

    [JsonProperty("UserDefinedProperties")]
    private List<UserDefinedProperty> _userDefinedProperties = new();

    [JsonProperty]
    public int ArticleID { get; set; }

    [JsonProperty]
    public IndexedString ArticleName { get; private set; } = new();

    [JsonProperty]
    public IndexedString ArticleNo { get; private set; } = new();

    public int NrDataItems => _dataItems.Count;

    object[] IProductDisp6.UserDefinedProperty => _userDefinedProperties.ToArray<object>();

    object[] IProductDisp6.DataItem => _dataItems.ToArray<object>();

    object IProductDisp6.FilterController
    {
        get => _filterController;
        set => _filterController = (FilterController)value;
    }

    public void AddDataItem(IDataItem dataItem) => _dataItems.Add((DataItemClass)dataItem);

    public IDataItem get_DataItem(int index) => _dataItems[index];

    public void AddUserDefinedProperty(string name, short languageId, string displayName, string value) =>
        _userDefinedProperties.Add(new UserDefinedProperty { Name = name, LanguageId = languageId, DisplayName = displayName, Value = value });

    public object SaveSafeArray() => UldFile.Write(this);
}

/// <summary>
/// A named text of the product in one language, e.g. a search attribute or the accessories (JSON).
/// </summary>
public class UserDefinedProperty
{
    public string Name { get; set; }

    public short LanguageId { get; set; }

    public string DisplayName { get; set; }

    public string Value { get; set; }
}
