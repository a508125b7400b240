namespace SearchTableWorksEnums;

/// <summary>
/// The part of a product that a search-table row describes. The readers parse the table's
/// ProductPart text by member name; group rows are keyed by the member's name (Group1 ... Group20),
/// and 018's filters build the same key as "Group" + number.
/// </summary>
public enum ProductParts
{
    Article,
    Equipment,
    Lamp,
    Region,
    Leo,
    Accessory,
    AccessoryCombi,
    Module,
    Channel,
    DatabaseInfo,
    Manufacturer,
    Group1,
    Group2,
    Group3,
    Group4,
    Group5,
    Group6,
    Group7,
    Group8,
    Group9,
    Group10,
    Group11,
    Group12,
    Group13,
    Group14,
    Group15,
    Group16,
    Group17,
    Group18,
    Group19,
    Group20
}
