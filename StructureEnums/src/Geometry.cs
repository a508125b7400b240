namespace StructureEnums;

/// <summary>
/// Where a light emitting surface takes its geometry from in the ULD (information type 69). The
/// numbers continue the old yes/no information 32: 0 = no override, 1 = override.
/// </summary>
public enum OverrideModelGeometryEnum
{
    None = 0,
    LuDaT = None,
    OverridesTheModel = 1,
    LuRis = OverridesTheModel,
    /// <summary>Size from the M3D model file.</summary>
    BasedOnExistingModelFile = 2,
    Geometry = BasedOnExistingModelFile
}

/// <summary>
/// Ids of Geometry.Shape3DID. As in the host's shape ids, 2 is round in plan (X = Y) and 8 has all
/// sizes equal; 4 and 32 are left to the host's other shapes.
/// </summary>
public enum Shape3D : short
{
    Cuboid = 1,
    Cylinder = 2,
    Cube = 8,
    Sphere = 16,
    Cone = 64,
    TruncatedCone = 128,
    Pyramid = 256,
    TriangularPrism = 512
}

/// <summary>Ids of the LumDistType table (PhotometryData.LumDistTypeID).</summary>
public enum LumDistType
{
    Omnidirectional = 5
}

/// <summary>Absolute, relative or unknown photometry.</summary>
public enum PhotometryMeasurementType
{
    A,
    R,
    U
}

/// <summary>Dialux mounting type ids, compared with int ids.</summary>
public static class MountingObjectTypes
{
    public const int RESSES = 2;
    public const int SUSPENDED = 8;
    public const int HANGING = 16;
}

/// <summary>Values of FileContent.FileCategory; the code writes 1 (picture) and 7 (ULD) as numbers.</summary>
public enum FileCategories
{
    CompanyLogo = 3
}

public static class M3DFileCategory
{
    public const int M3D = 2;
}
