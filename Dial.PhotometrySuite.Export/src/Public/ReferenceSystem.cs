namespace Dial.PhotometrySuite.Export.Public;

/// <summary>
/// Photometric reference system of an IES export; the value is the LM-63 photometric type code.
/// Only type C is written.
/// </summary>
public enum ReferenceSystem
{
    Type_C = 1
}
