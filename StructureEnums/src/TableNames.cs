namespace StructureEnums;

/// <summary>
/// Ids of the TableName table: Link.ChildTableNameID/ParentTableNameID name the table a linked id
/// belongs to; aliases share the id of the table they name. The code passes ToString() of
/// Information, eInformation and LanguageDependentInfo as table names: Enum.ToString finds an id by
/// binary search, so the names of each id are ordered for the search to hit the table name (checked
/// under Mono); adding, removing or reordering members can change what ToString() gives.
/// </summary>
public enum TableNames
{
    Article = 0,
    NODE = 1,
    Nodes = 1,
    NodeBase = 1,
    eNode3Q = 1,
    Attributes = 1,
    Product = 1,
    Node = 1,
    Region = 1,
    Information = 2,
    eInformation = 2,
    /// <summary>Node 3: the code links mounting-type texts under this id as a parent node.</summary>
    Enumeration = 3,
    LANG_DEPENDENT_INFO = 4,
    LanguageDependentInfo = 4,
    LanguageDependentInformation = 4,
    LanguageDependentInfos = 4,
    PhotometryData = 5,
    /// <summary>The photometric geometries' PhotometryData rows are linked under this name.</summary>
    Luminaire = 5,
    eSpectrum = 6,
    /// <summary>A filter's spectrum link.</summary>
    Node_Filter = 6,
    Spectrum = 6,
    GeometryModification = 7,
    GeometryHeightLightEmittingObject = 8,
    /// <summary>Also used as the node type of mounting nodes (9).</summary>
    LuminaireMounting = 9,
    LightEmittingObjectMF = 10,
    /// <summary>Also used as the node type of mounting-optional nodes (11).</summary>
    LuminaireMountingOptional = 11,
    LampData = 12,
    eLampData = 12,
    Geometry = 13,
    LampMF = 14,
    MountingInformation = 15,
    HierarchyNode = 16,
    FileName = 26
}

/// <summary>Table name ids in upper case, as one fixer writes them.</summary>
public enum TableNameId
{
    FILE = TableNames.FileName
}
