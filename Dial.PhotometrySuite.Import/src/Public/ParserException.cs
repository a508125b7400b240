namespace Dial.PhotometrySuite.Import.Public;

/// <summary>
/// A photometry file that cannot be read. Line is 1-based; 0 means the problem has no single line
/// (an empty or unknown file).
/// </summary>
[Serializable]
public class ParserException : Exception
{
    public ParserException(string message) : base(message) { }

    public ParserException(string message, Exception inner) : base(message, inner) { }

    public ParserException(string message, int line, string lineContent) : base(message)
    {
        Line = line;
        LineContent = lineContent;
    }

    public int Line { get; }

    public string LineContent { get; } = string.Empty;
}
