using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Import.Public;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// Reads the whole stream and picks the reader by content. Errors are sent to MsgHandler as well as
/// thrown.
/// </summary>
internal sealed class PhotometryParser : IPhotometryParser
{
    private readonly LorReturnMode _lorReturnMode;

    public PhotometryParser(LorReturnMode lorReturnMode)
    {
        _lorReturnMode = lorReturnMode;
    }

    public IMessageHandler MsgHandler { get; } = ErrorHandling.Module.CreateMessageHandler();

    /// <summary>
    /// Leaves the stream open.
    /// </summary>
    public IPhotometryData Parse(Stream stream) => Parse(stream, true);

    public IPhotometryData Parse(Stream stream, bool leaveOpen)
    {
        if (stream == null) throw new ArgumentNullException(nameof(stream));
        byte[] bytes;
        try
        {
            bytes = FileTypeDetector.ReadToEnd(stream);
        }
        finally
        {
            // With leaveOpen false the stream is disposed even when reading fails.
            if (!leaveOpen) stream.Dispose();
        }

        var lines = SourceText.Decode(bytes);
        var src = new SourceText(lines, MsgHandler);
        // An empty stream gets its own message instead of the unknown-format one.
        var raw = FileTypeDetector.Classify(lines) switch
        {
            PhotometryFileType.Ldt => LdtReader.Read(src),
            PhotometryFileType.Ies => IesReader.Read(src),
            _ => throw Unknown(bytes.Length == 0 ? "The photometry file is empty" : "Unknown photometry format: neither EULUMDAT nor IES LM-63")
        };
        return PhotometryBuilder.Build(raw, _lorReturnMode, MsgHandler);
    }

    /// <summary>
    /// Reports the error with row 0 and returns the exception for the caller to throw.
    /// </summary>
    private ParserException Unknown(string description)
    {
        MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.Error, new ParsingError(0, string.Empty, description)));
        return new ParserException(description + ".");
    }
}
