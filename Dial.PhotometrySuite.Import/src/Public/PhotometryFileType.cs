namespace Dial.PhotometrySuite.Import.Public;

public enum PhotometryFileType
{
    /// <summary>
    /// Zero, so a default value means no format was recognised.
    /// </summary>
    Unknown = 0,
    Ldt = 1,
    Ies = 2
}
