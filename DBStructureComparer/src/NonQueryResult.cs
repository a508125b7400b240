namespace DBStructureComparer;

/// <summary>What a creating statement did: nothing, created, failed, or changed an existing item.</summary>
public enum NonQueryResult
{
    NoAction,
    Success,
    Fail,
    Changed
}
