using System.Text;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Export.Public;

/// <summary>
/// Writes photometry data as an IES LM-63-2002 (.ies) file.
/// </summary>
public interface IIesExport
{
    /// <summary>
    /// The file text in the given encoding, without a byte order mark.
    /// </summary>
    byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding);
}
