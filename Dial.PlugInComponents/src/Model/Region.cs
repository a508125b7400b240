namespace Dial.PlugInComponents.Model;

/// <summary>
/// A sales region.
/// </summary>
public class Region
{
    public int NodeId { get; set; }
    public List<Article> UsedInArticles { get; set; } = new();
    public string Name { get; set; }
}
