namespace Dial.PlugInComponents.Model;

/// <summary>
/// One element of a product group and the articles and lamps in it.
/// </summary>
public class GroupElement
{
    public int NodeId { get; set; }
    public Database Database { get; set; }
    /// <summary>
    /// The list and dictionaries start empty; Database and the strings stay null until set.
    /// </summary>
    public List<BaseArticle> UsedInArticles { get; set; } = new();
    public Dictionary<string, string> AdditionalInfos { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPictures { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPdfs { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalFiles { get; set; } = new();
    public string Name { get; set; }
    public string DescriptionText { get; set; }
    public int Picture { get; set; }
    public int Picture2 { get; set; }
    public int DescriptionId { get; set; }
    public int SortNo { get; set; }
}
