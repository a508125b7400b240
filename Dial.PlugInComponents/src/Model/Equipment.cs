namespace Dial.PlugInComponents.Model;

/// <summary>
/// One lamp equipment of an article.
/// </summary>
public class Equipment : LdcGeometry
{
    /// <summary>
    /// Lamps starts empty; Module and both tuples stay null until set.
    /// </summary>
    public List<Lamp> Lamps { get; set; } = new();
    public Module Module { get; set; }
    public double Power { get; set; }
    public double NrLamps { get; set; }
    public string NrLampsAndName { get; set; }
    public Tuple<string, double> NrLampsAndPower { get; set; }
    public Tuple<string, double> NrLampsAndNameAndPower { get; set; }
    public int LeoId { get; set; }
    public int SortNo { get; set; }
    public bool UseLampPhotometry { get; set; }
    public string Position { get; set; }
}
