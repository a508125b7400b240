/*
 * Bit flags that the comparison ORs into one result: identity, success, what differs or was
 * created, creations that did nothing, a missing file, and one error bit per stage.
 */
namespace DBStructureComparer;

/// <summary>
/// Outcome flags of <see cref="DBStructureCompare.Compare"/>. Every error flag lies at or above
/// 2^19 (524288), which Compare reads as failure.
/// </summary>
[Flags]
public enum CompareResult
{
    Undefined = 0,
    Identical = 1 << 0,
    /// <summary>
    /// Equal shares bit 0 with Identical, so a test for either name checks the same bit.
    /// </summary>
    Equal = Identical,
    Success = 1 << 1,
    Fail = 1 << 2,
    DifferentTables = 1 << 3,
    DifferentFields = 1 << 4,
    DifferentQueries = 1 << 5,
    DifferentRelations = 1 << 6,
    CreatedTables = 1 << 7,
    CreatedFields = 1 << 8,
    CreatedQueries = 1 << 9,
    CreatedRelations = 1 << 10,
    NoActionDuringTableCreation = 1 << 11,
    NoActionDuringFieldCreation = 1 << 12,
    NoActionDuringQueryCreation = 1 << 13,
    NoActionDuringRelationCreation = 1 << 14,
    /// <summary>
    /// Bit 15 stays under the 2^19 error threshold, so a missing file alone is not read as failure.
    /// </summary>
    DBNoFile = 1 << 15,
    ErrorDuringConnection = 1 << 19,
    ErrorDuringTableCompare = 1 << 20,
    ErrorDuringFieldCompare = 1 << 21,
    ErrorDuringQueryCompare = 1 << 22,
    ErrorDuringRelationCompare = 1 << 23,
    ErrorDuringTableCreation = 1 << 24,
    ErrorDuringFieldCreation = 1 << 25,
    ErrorDuringQueryCreation = 1 << 26,
    ErrorDuringRelationCreation = 1 << 27
}
