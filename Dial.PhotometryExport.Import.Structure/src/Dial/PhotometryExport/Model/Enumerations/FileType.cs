namespace Dial.PhotometryExport.Model.Enumerations;

/// <summary>
/// The photometry file formats to export; both may be set.
/// </summary>
[Flags]
public enum FileType
{
    None = 0,
    Ldt = 1,
    Ies = 2
}
