// Stands in for the lamp data (one equipment of a light-emitting object) of the host's luminaire-data library.
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

public interface ILampData
{
    string get_Name(int language);

    int NoLamps { get; set; }

    double TotalLoad { get; set; }
}

public interface ILampDataDisp5
{
    IndexedString Name { get; }

    IndexedString ArticleNo { get; }

    IndexedString Color { get; }

    double LampLoad { get; set; }

    double TotalFlux { get; set; }

    int ColorTemperature { get; set; }

    int ColorIndex { get; set; }

    string Socket { get; set; }

    string LampType { get; set; }
}

[JsonObject(MemberSerialization.OptIn)]
public class LampDataClass : ILampData, ILampDataDisp5
{
    [JsonProperty]
    public IndexedString Name { get; private set; } = new();

    [JsonProperty]
    public IndexedString ArticleNo { get; private set; } = new();

    [JsonProperty]
    public IndexedString Color { get; private set; } = new();

    [JsonProperty]
    public int NoLamps { get; set; }

    /// <summary>
    /// Watts of one lamp.
    /// </summary>
    [JsonProperty]
    public double LampLoad { get; set; }

    /// <summary>
    /// Watts of the whole equipment.
    /// </summary>
    [JsonProperty]
    public double TotalLoad { get; set; }

    [JsonProperty]
    public double TotalFlux { get; set; }

    [JsonProperty]
    public int ColorTemperature { get; set; }

    [JsonProperty]
    public int ColorIndex { get; set; }

    [JsonProperty]
    public string Socket { get; set; }

    [JsonProperty]
    public string LampType { get; set; }

    public string get_Name(int language) => Name[language];
}
