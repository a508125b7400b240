namespace Dial.PlugInComponents.Model;

/// <summary>
/// One channel of a module and its lamp.
/// </summary>
public class Channel
{
    public int NodeId { get; set; }
    public Lamp Lamp { get; set; }
    public double NrLamps { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public int Ldc { get; set; }
}
