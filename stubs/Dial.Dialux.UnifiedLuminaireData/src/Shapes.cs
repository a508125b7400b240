// Stands in for the host library's shape enumerations; the ids are those of the database's Shape2DID/Shape3DID columns.
namespace Dial.Dialux.UnifiedLuminaireData;

public enum Shape2D
{
    RECTANGLE = 1
}

/// <summary>
/// Compared with the int shape ids of geometries. Photometry.GetLeoShapeSize reads 1 as a
/// rectangle and 2 as round.
/// </summary>
public static class geometricObject2dShape
{
    public const int Round = 2;
}

/// <summary>
/// Ids as GeometryFixer treats them: 2 has X = Y, 4 has Z = X, 8 has all sizes equal, 32 has Z = Y.
/// </summary>
public static class geometricObject3dShape
{
    public const int Round = 2;
    public const int Cylindical = 4;
    public const int GemStone = 8;
    public const int Linear = 32;
}
