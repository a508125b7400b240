namespace Dial.PlugInComponents.Model;

/// <summary>
/// The catalogue database a search table was made from.
/// </summary>
public class Database
{
    public string Label { get; set; }
    public string InternalName { get; set; }
    public string TimeStamp { get; set; }
}
