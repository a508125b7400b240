namespace Dial.PlugInComponents.Model;

/// <summary>
/// An accessory of articles.
/// </summary>
public class Accessory
{
    public int NodeId { get; set; }
    /// <summary>
    /// The collections start empty, never null; the strings stay null until set.
    /// </summary>
    public List<AccessoryCombi> UsedInCombis { get; set; } = new();
    public List<Article> UsedInArticles { get; set; } = new();
    public Dictionary<string, string> AdditionalInfos { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPictures { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPdfs { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalFiles { get; set; } = new();
    public string Name { get; set; }
    public string Number { get; set; }
    public string Description { get; set; }
    public string Ean { get; set; }
    public string AccessoryType { get; set; }
    /// <summary>
    /// 0 until set.
    /// </summary>
    public double FluxCorrectionFactor { get; set; }
    public int Picture { get; set; }
    public int Picture2 { get; set; }
}
