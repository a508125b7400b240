/*
 * Plain data holder for one lighting module with no logic of its own: an id, a name, its channels,
 * a load, an LDC number, a size and a shape.
 */
namespace Dial.PlugInComponents.Model;

/// <summary>
/// A lighting module made of channels.
/// </summary>
public class Module
{
    public int NodeId { get; set; }
    /// <summary>
    /// Starts as an empty list, so reading it before any assignment gives no channels rather than
    /// null.
    /// </summary>
    public List<Channel> Channels { get; set; } = new();
    public string Name { get; set; }
    public double TotalLoad { get; set; }
    public int Ldc { get; set; }
    public double SizeX { get; set; }
    public double SizeY { get; set; }
    public int Shape { get; set; }
}
