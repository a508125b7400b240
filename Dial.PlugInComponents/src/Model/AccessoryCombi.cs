namespace Dial.PlugInComponents.Model;

/// <summary>
/// A combination of accessories and what it changes on the article.
/// </summary>
public class AccessoryCombi
{
    public int NodeId { get; set; }
    public List<Accessory> Accessories { get; set; } = new();
    public List<Article> UsedInArticles { get; set; } = new();
    public List<ModifiedLdc> ModifiedLdcs { get; set; } = new();
    public string ModifiedName { get; set; }
    public string ModifiedNumber { get; set; }
    public string ModifiedDescription { get; set; }
    public int ModifiedPicture { get; set; }
}
