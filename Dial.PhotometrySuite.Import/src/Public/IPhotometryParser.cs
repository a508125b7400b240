using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Import.Public;

/// <summary>
/// Reads an EULUMDAT (.ldt) or IES LM-63 (.ies) photometry from a stream, from its current position
/// to the end. The format is told from the content. Every problem in the file throws a
/// ParserException and is also sent as a ParsingError through MsgHandler.
/// </summary>
public interface IPhotometryParser : IMessageable
{
    /// <summary>
    /// Same as Parse(stream, true): the stream stays open for the caller.
    /// </summary>
    IPhotometryData Parse(Stream stream);

    /// <summary>
    /// With leaveOpen false the parser disposes the stream once it has read it, also when parsing
    /// fails.
    /// </summary>
    IPhotometryData Parse(Stream stream, bool leaveOpen);
}
