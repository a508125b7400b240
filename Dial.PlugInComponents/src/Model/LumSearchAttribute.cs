namespace Dial.PlugInComponents.Model;

/// <summary>
/// A value of a search attribute and its id.
/// </summary>
public class LumSearchAttribute
{
    public LumSearchAttribute(string value)
    {
        Value = value;
    }

    public LumSearchAttribute(string value, int id)
    {
        Value = value;
        Id = id;
    }

    public string Value { get; }

    public int Id { get; }
}
