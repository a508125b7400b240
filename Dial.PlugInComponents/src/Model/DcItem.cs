namespace Dial.PlugInComponents.Model;

/// <summary>
/// A value of a classification list (DC…) and its id.
/// </summary>
public class DcItem
{
    public DcItem(string value)
    {
        Value = value;
    }

    public DcItem(string value, int id)
    {
        Value = value;
        Id = id;
    }

    public string Value { get; }

    public int Id { get; }
}
