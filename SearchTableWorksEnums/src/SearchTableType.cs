namespace SearchTableWorksEnums;

/// <summary>The two search tables of a catalogue: the luminaire table (SearchTable) and the lamp table (LampSearchTable).</summary>
public enum SearchTableType
{
    Search,
    LampSearch
}
