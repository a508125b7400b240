/*
 * Serializable named value with a language id and a display name; all four properties are set by
 * the constructor.
 */
namespace Structure;

[Serializable]
public class UserProperty
{
    public string Name { get; set; }

    public short LangId { get; set; }

    public string DisplayName { get; set; }

    public object Value { get; set; }

    public UserProperty(string name, short langId, string displayName, object value)
    {
        Name = name;
        LangId = langId;
        DisplayName = displayName;
        Value = value;
    }
}
