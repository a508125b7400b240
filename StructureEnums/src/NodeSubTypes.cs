namespace StructureEnums;

/// <summary>
/// Ids of the NodeSubType table (Node.NodeSubTypeID), one list for all node types. The first name
/// of an id is its label. Ids the code writes as numbers: 27 template, 48 accessory-combination
/// template, 60 additional product pictures, 61 additional PDFs, 77 database label.
/// </summary>
public enum NodeSubTypes
{
    Equipment = 1,
    Lamp = 2,
    PhotometricGeometry = 3,
    /// <summary>The LDC file of a photometric geometry or lamp.</summary>
    PhotometryFile = PhotometricGeometry,
    LuminaireCase = 4,
    Filter = 5,
    PictureFile = 6,
    CADFile = 7,
    Catalogue2D = 8,
    LumsearchApplication = 17,
    PartnumberLUMsearchApplication = 18,
    // Design criteria (node type 20).
    LampType = 22,
    DCShape = 23,
    MountingPlace = 24,
    DCIP = 25,
    DCIK = 26,
    DCPowerSupply = 28,
    DCApplication = 29,
    DCCertification = 30,
    DCDaylighting = 31,
    DCEnergyEfficiency = 32,
    LightDistributionCurve = 33,
    AdjustmentType = 34
}

/// <summary>Sub type ids compared with the int BasicObject.NodeSubType (020) or used as node types (021).</summary>
public static class NodeSubType
{
    public const int None = 0;
    /// <summary>Node type of mounting nodes.</summary>
    public const int Mounting = (int)TableNames.LuminaireMounting;
    /// <summary>Node type of mounting-optional nodes.</summary>
    public const int MountingOptionals = (int)TableNames.LuminaireMountingOptional;
    public const int File = (int)NodeSubTypes.PhotometryFile;
    public const int Ip = (int)NodeSubTypes.DCIP;
    public const int LedModule = 20;
    public const int LedEngine = 21;
    public const int Group1 = 35;
    public const int Group2 = 36;
}

public enum CommonNodeSubTypes
{
    LampType = NodeSubTypes.LampType
}

/// <summary>Sub types of a manufacturer's files.</summary>
public enum NodeSubTypesFile
{
    BinaryData = 11,
    Screenshot = 12,
    Screenshot2 = 13,
    Screenshot3 = 14,
    Screenshot4 = 15,
    Screenshot5 = 16
}

public enum NodeSubTypesManufacturer
{
    Default = 0
}

public enum NodeSubTypesModification
{
    Default = 0,
    Lamp = NodeSubTypes.Lamp
}

public enum NodeSubTypesModificationCombi
{
    Default = 0
}

/// <summary>Sub types of geometry nodes, as the ULD engine names them.</summary>
public enum GeometrySubType
{
    Equipment = NodeSubTypes.Equipment,
    Lamp = NodeSubTypes.Lamp,
    /// <summary>The photometric geometry (light emitting surface).</summary>
    Geometry = NodeSubTypes.PhotometricGeometry,
    LuminaireCase = NodeSubTypes.LuminaireCase,
    /// <summary>The luminaire case, which gives a data item its geometry.</summary>
    DataItem = LuminaireCase,
    Filter = NodeSubTypes.Filter
}

public enum EquipmentTypes
{
    LampPosition = NodeSubTypes.Equipment,
    Filter = NodeSubTypes.Filter
}

public enum FilterSubTypes
{
    Filter = NodeSubTypes.Filter
}

/// <summary>Sub types of the files of equipments and filters.</summary>
public enum FileAttachmentTypes
{
    Image = NodeSubTypes.PictureFile,
    Photometry = NodeSubTypes.PhotometryFile
}

/// <summary>Sub types of the files of geometries and groups.</summary>
public enum FilesSubType
{
    M3DGeometry = 9,
    PictureGroup = 10
}

/// <summary>Sub types of module nodes.</summary>
public enum ModuleTypes
{
    DownLight = 19
}
