namespace Dial.PlugInComponents.Model;

/// <summary>
/// A mounting type of an article.
/// </summary>
public class Mounting
{
    public int NodeId { get; set; }
    public string MountingType { get; set; }
    public int MountingTypeId { get; set; }
    public double DefaultDistance { get; set; }
    public double MountingHeight { get; set; }
}
