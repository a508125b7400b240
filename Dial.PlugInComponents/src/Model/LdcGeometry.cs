namespace Dial.PlugInComponents.Model;

/// <summary>
/// A part of an article that carries a light distribution (LDC) and its modifications: a light-emitting object or an equipment.
/// </summary>
public abstract class LdcGeometry
{
    public int NodeId { get; set; }
    public Article UsedInArticle { get; set; }
    public List<ModifiedLdc> LdcModifications { get; set; } = new();
    public int Ldc { get; set; }
}
