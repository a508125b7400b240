namespace Dial.PhotometrySuite.Import.Public;

/// <summary>
/// Tells the photometry format from the file content, not from the file name.
/// </summary>
public interface IFileTypeDetector
{
    /// <summary>
    /// Reads from the current position to the end. A seekable stream is put back to where it was,
    /// so a parser can read the same stream afterwards.
    /// </summary>
    PhotometryFileType GetPhotometryTypeByContent(Stream stream);
}
