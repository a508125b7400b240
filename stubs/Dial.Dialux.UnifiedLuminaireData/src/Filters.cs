// Stands in for the filter part of the host's luminaire-data library: filters with their spectra and their relations to light-emitting objects.
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

/// <summary>
/// The database's spectrum types: 2 is a filter.
/// </summary>
public enum tagSpectrumType
{
    SPECTRUM_TYPE_FILTER = 2
}

public struct _SPECTRUM
{
    /// <summary>
    /// Values from 380 nm to 780 nm in 5 nm steps.
    /// </summary>
    public double[] Values;

    public tagSpectrumType Type;
}

[JsonObject(MemberSerialization.OptIn)]
public class FilterObj
{
    [JsonProperty("ArticleName")]
    private IndexedString _articleName = new();

    [JsonProperty("ArticleNo")]
    private IndexedString _articleNo = new();

    [JsonProperty("Spectrum")]
    private _SPECTRUM _spectrum;

    [JsonProperty]
    public int ID { get; set; }

    [JsonProperty]
    public string SpectrumName { get; set; }

    public void set_ArticleName(short language, string name) => _articleName[language] = name;

    public void set_ArticleNo(short language, string number) => _articleNo[language] = number;

    public void put_Spectrum(_SPECTRUM spectrum) => _spectrum = spectrum;
}

public interface IFilterRelationObjDisp
{
    int ID { get; set; }

    int LeoID { get; set; }

    void AddFilterObjID(int filterObjId);
}

/// <summary>
/// Ties the filters (by FilterObj ID) to one light-emitting object (by its ID).
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class FilterRelationObjClass : IFilterRelationObjDisp
{
    [JsonProperty("FilterObjIDs")]
    private List<int> _filterObjIds = new();

    [JsonProperty]
    public int ID { get; set; }

    [JsonProperty]
    public int LeoID { get; set; }

    public void AddFilterObjID(int filterObjId) => _filterObjIds.Add(filterObjId);
}

public interface IFilterControllerDisp
{
    int NrFilterObj { get; }

    object get_FilterObj(int index);

    void AddFilterObj(object filterObj);

    int NrFilterRelationObj { get; }

    object get_FilterRelationObj(int index);

    void AddFilterRelationObj(object filterRelationObj);
}

[JsonObject(MemberSerialization.OptIn)]
public class FilterController : IFilterControllerDisp
{
    [JsonProperty("FilterObjs")]
    private List<FilterObj> _filterObjs = new();

    [JsonProperty("FilterRelationObjs")]
    private List<FilterRelationObjClass> _filterRelationObjs = new();

    public int NrFilterObj => _filterObjs.Count;

    public int NrFilterRelationObj => _filterRelationObjs.Count;

    public object get_FilterObj(int index) => _filterObjs[index];

    public void AddFilterObj(object filterObj) => _filterObjs.Add((FilterObj)filterObj);

    public object get_FilterRelationObj(int index) => _filterRelationObjs[index];

    public void AddFilterRelationObj(object filterRelationObj) => _filterRelationObjs.Add((FilterRelationObjClass)filterRelationObj);
}
