// Stands in for the data item (a luminaire body holding light-emitting objects and further data items) of the host's luminaire-data library.
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

public interface IDataItem
{
    Dimension3D Size { get; }

    ILightEmittingObj get_LightEmittingObj(int index);

    void AddLightEmittingObj(ILightEmittingObj leo);

    void AddEmergencyLightEmittingObj(ILightEmittingObj leo);

    void AddDataItem(IDataItem dataItem);
}

public interface IDataItemDisp8
{
    int NrLightEmittingObj { get; }

    object[] LightEmittingObj { get; }

    int NrEmergencyLightEmittingObj { get; }

    object[] EmergencyLightEmittingObj { get; }

    int NrDataItems { get; }

    object[] DataItem { get; }

    int Shape3D { get; set; }

    /// <summary>
    /// X, Y and Z in metres as an object[] of doubles.
    /// </summary>
    object Size { get; set; }
}

[JsonObject(MemberSerialization.OptIn)]
public class DataItemClass : IDataItem, IDataItemDisp8
{
    [JsonProperty("LightEmittingObjs")]
    private List<LightEmittingObjClass> _leos = new();

    [JsonProperty("EmergencyLightEmittingObjs")]
    private List<LightEmittingObjClass> _emergencyLeos = new();

    [JsonProperty("DataItems")]
    private List<DataItemClass> _dataItems = new();

    [JsonProperty]
    public Dimension3D Size { get; private set; } = new();

    [JsonProperty]
    public int Shape3D { get; set; }

    public int NrLightEmittingObj => _leos.Count;

    public int NrEmergencyLightEmittingObj => _emergencyLeos.Count;

    public int NrDataItems => _dataItems.Count;

    object[] IDataItemDisp8.LightEmittingObj => _leos.ToArray<object>();

    object[] IDataItemDisp8.EmergencyLightEmittingObj => _emergencyLeos.ToArray<object>();

    object[] IDataItemDisp8.DataItem => _dataItems.ToArray<object>();

    object IDataItemDisp8.Size
    {
        get => (object[])Size;
        set => Size.SetFrom(value);
    }

    public ILightEmittingObj get_LightEmittingObj(int index) => _leos[index];

    public void AddLightEmittingObj(ILightEmittingObj leo) => _leos.Add((LightEmittingObjClass)leo);

    public void AddEmergencyLightEmittingObj(ILightEmittingObj leo) => _emergencyLeos.Add((LightEmittingObjClass)leo);

    public void AddDataItem(IDataItem dataItem) => _dataItems.Add((DataItemClass)dataItem);
}
