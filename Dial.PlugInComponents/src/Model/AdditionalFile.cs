namespace Dial.PlugInComponents.Model;

/// <summary>
/// An additional picture, PDF or file of an article: its name and its node id.
/// </summary>
public class AdditionalFile
{
    public AdditionalFile(string value, int nodeId)
    {
        Value = value;
        NodeId = nodeId;
    }

    public string Value { get; }

    public int NodeId { get; }
}
