using System.Collections.Concurrent;

namespace Dial.PlugInComponents.Model;

/// <summary>
/// Common part of articles and lamps: identity, texts, additional data and group elements.
/// </summary>
public abstract class BaseArticle
{
    public int NodeId { get; set; }
    public int Ldc { get; set; }
    public int DescriptionId { get; set; }
    public string Name { get; set; }
    public string Number { get; set; }
    public string DescriptionText { get; set; }
    public string UserTimeStamp { get; set; }
    public string LastModifiedTimeStamp { get; set; }
    public Dictionary<string, string> AdditionalInfos { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPictures { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalPdfs { get; set; } = new();
    public Dictionary<int, AdditionalFile> AdditionalFiles { get; set; } = new();

    /// <summary>
    /// The group elements of this article, keyed by product part name ("Group1" … "Group20").
    /// </summary>
    public ConcurrentDictionary<string, Group> Groups { get; set; } = new();
}
