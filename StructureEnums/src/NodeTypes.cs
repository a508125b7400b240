namespace StructureEnums;

/// <summary>Ids of the NodeType table (Node.NodeTypeID). The first name of an id is its label.</summary>
public enum NodeTypes
{
    Article = 0,
    /// <summary>Module of a supplier's product: an article node (its _ArticleStatus is read).</summary>
    Submodul = Article,
    /// <summary>Label "Geometry"; sub types: equipment, lamp, photometric geometry, case, filter.</summary>
    Geometry = 1,
    BaseGeometry = Geometry,
    GeometryCombination = 2,
    GeometryOptional = 3,
    GeometryOptionalCombination = 4,
    FileSystemNode = 5,
    File = FileSystemNode,
    /// <summary>Also the id of the node under which LUMsearch applications hang.</summary>
    Structure = 6,
    CountryDefinition = 7,
    Country = CountryDefinition,
    Language = CountryDefinition,
    Manufacturer = 8,
    ManufacturerInformation = Manufacturer,
    Group = 12,
    Hierarchy = 13,
    HierarchyItemInfoNode = 14,
    FaceGroup = 15,
    LUMsearchApplication = 16,
    Partnumber = 17,
    DatabaseLabel = 18,
    DesignCategory = 20,
    Template = 21,
    Module = 22,
    SupplierModule = Module,
    Channel = 24,
    ModificationCombi = 29,
    Modification = 30,
    /// <summary>Regions in the pool (node 3); the template database's regions have this type too.</summary>
    RegionDefinition = 33,
    Region = RegionDefinition,
    RegionTemplate = RegionDefinition,
    /// <summary>Copies of the template regions made for the project.</summary>
    RegionProject = 34
}

/// <summary>Node type ids under the names the article repository uses.</summary>
public enum NodeType
{
    Article = NodeTypes.Article,
    /// <summary>The article's assigned regions are the child nodes of this type.</summary>
    ConfOptionalGeom = NodeTypes.Region
}

/// <summary>Node types and nodes the filter repository uses.</summary>
public enum NodeMainTypes
{
    /// <summary>Node 0, under which the filters hang.</summary>
    Root = 0,
    Filter = NodeTypes.Geometry
}

/// <summary>Ids of the fixed top nodes (ids up to 10 are reserved).</summary>
public static class TopNode
{
    public const int NotAssigned = 0;
    public const int Assigned = 1;
    /// <summary>Parent of modules, groups, templates, accessories, regions, countries and labels.</summary>
    public const int Pool = 3;
    /// <summary>Parent of the dynamic attributes.</summary>
    public const int TranslatableObject = 4;
}

/// <summary>Ids of fixed nodes.</summary>
public enum NodeIds
{
    /// <summary>Reserved node 5: every lamp hangs under it; a lamp with no other parent is unused.</summary>
    RootNodeLampsID = 5
}

/// <summary>Ids of the design-criterion nodes that the fixers link to articles (reserved nodes, at most 10).</summary>
public enum CommonDataTypeIds
{
    DcLampType = 7,
    DcRotatable = 8,
    DcAdjustabilityAngle = 9,
    DcAdjustabilityDirection = 10
}

/// <summary>Node types of the BasicObject kinds.</summary>
public enum BasicObjectType
{
    Geometry = NodeTypes.Geometry,
    GeometryCombi = NodeTypes.GeometryCombination,
    GeometryOptional = NodeTypes.GeometryOptional,
    GeometryCombiOptional = NodeTypes.GeometryOptionalCombination
}

/// <summary>Node types of light objects, files and dynamic attributes.</summary>
public enum TreeStructureTypes
{
    ObjectLight = NodeTypes.Geometry,
    ObjectFile = NodeTypes.FileSystemNode,
    ObjectDynamicAttribute = 19
}

/// <summary>Node type and sub type numbers the ULD engine and Helper compare geometries with.</summary>
public static class GeometryType
{
    public const int Equipment = (int)NodeTypes.Geometry;
    public const int Module = (int)NodeTypes.Module;
    /// <summary>Sub type of the geometry holding the M3D model (the luminaire case).</summary>
    public const int M3D = (int)NodeSubTypes.LuminaireCase;
}
