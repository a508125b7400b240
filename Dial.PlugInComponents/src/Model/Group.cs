using System.Collections.Concurrent;

namespace Dial.PlugInComponents.Model;

/// <summary>
/// The elements of one product group (Group1 … Group20), by node id.
/// </summary>
public class Group
{
    public ConcurrentDictionary<int, GroupElement> Elements { get; set; } = new();
}
