namespace SearchTableWorksModel;

/// <summary>
/// The contents of a database folder's DatabaseInfo.json: its label per language id and its
/// internal name.
/// </summary>
public class DatabaseInfo
{
    public Dictionary<int, string> DatabaseLabel { get; set; }

    public string InternalName { get; set; }
}
