using System.Drawing;
using System.Text;

namespace DBStructureComparer;

/// <summary>
/// The comparison log: plain lines, paragraph headings and indented sub-paragraphs, saved as RTF
/// (coloured lines, errors red) or as plain text.
/// </summary>
public class Log
{
    private const string Indent = "    ";

    private readonly List<Entry> _entries = [];

    private int _level;

    /// <summary>Text as given, unindented, without its trailing line break.</summary>
    public void AddPlain(string text) => _entries.Add(new Entry(text.TrimEnd('\r', '\n'), 0, Color.Empty, false));

    /// <summary>A heading that starts a new paragraph and ends every open sub-paragraph.</summary>
    public void AddParagraph(string text)
    {
        _level = 0;
        _entries.Add(new Entry(text, 0, Color.Empty, true));
    }

    /// <summary>A sub-heading; the lines after it are indented one level more.</summary>
    public void AddSubParagraphBegin(string text)
    {
        _entries.Add(new Entry(text, _level, Color.Empty, true));
        _level++;
    }

    /// <summary>Ends the sub-paragraph that <see cref="AddSubParagraphBegin"/> opened with this text.</summary>
    public void AddSubParagraphEnd(string text)
    {
        if (_level > 0)
            _level--;
    }

    public void Add(string text) => Add(text, Color.Empty);

    public void Add(string text, bool isError) => Add(text, isError ? Color.Red : Color.Empty);

    public void Add(string text, Color color) => _entries.Add(new Entry(text, _level, color, false));

    /// <summary>
    /// Writes the log as RTF. An existing file is replaced only when <paramref name="overwrite"/>;
    /// otherwise <paramref name="path"/> becomes the first free name "name (n).ext".
    /// </summary>
    public bool SaveToRtfFile(ref string path, bool overwrite)
    {
        var colors = new List<int>();
        var body = new StringBuilder();
        foreach (var entry in _entries)
        {
            var color = 0;
            if (!entry.Color.IsEmpty)
            {
                if (!colors.Contains(entry.Color.ToArgb()))
                    colors.Add(entry.Color.ToArgb());
                color = colors.IndexOf(entry.Color.ToArgb()) + 1;
            }

            body.Append(@"\pard\li").Append(entry.Level * 360);
            if (entry.IsHeading)
                body.Append(@"\sb120\b");
            body.Append(@"\cf").Append(color).Append(' ');
            AppendRtfText(body, entry.Text);
            body.AppendLine(entry.IsHeading ? @"\b0\par" : @"\par");
        }

        var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}{\colortbl ;");
        foreach (var argb in colors)
        {
            var c = Color.FromArgb(argb);
            rtf.Append(@"\red").Append(c.R).Append(@"\green").Append(c.G).Append(@"\blue").Append(c.B).Append(';');
        }

        rtf.AppendLine(@"}\f0\fs20");
        rtf.Append(body).Append('}');
        return Write(ref path, overwrite, rtf.ToString(), Encoding.ASCII);
    }

    /// <summary>Writes the log as UTF-8 text, sub-paragraphs indented; the path as in <see cref="SaveToRtfFile"/>.</summary>
    public bool SaveToTextFile(ref string path, bool overwrite)
    {
        var text = new StringBuilder();
        foreach (var entry in _entries)
        {
            if (entry.IsHeading && entry.Level == 0 && text.Length > 0)
                text.AppendLine();
            var indent = new StringBuilder().Insert(0, Indent, entry.Level).ToString();
            foreach (var line in entry.Text.Split(["\r\n", "\n"], StringSplitOptions.None))
                text.Append(indent).AppendLine(line);
        }

        return Write(ref path, overwrite, text.ToString(), Encoding.UTF8);
    }

    private static bool Write(ref string path, bool overwrite, string content, Encoding encoding)
    {
        if (!overwrite && File.Exists(path))
        {
            var stem = Path.Combine(Path.GetDirectoryName(path) ?? "", Path.GetFileNameWithoutExtension(path));
            var extension = Path.GetExtension(path);
            var n = 1;
            while (File.Exists($"{stem} ({n}){extension}"))
                n++;
            path = $"{stem} ({n}){extension}";
        }

        try
        {
            File.WriteAllText(path, content, encoding);
            return true;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    private static void AppendRtfText(StringBuilder rtf, string text)
    {
        foreach (var ch in text)
        {
            if (ch is '\\' or '{' or '}')
                rtf.Append('\\').Append(ch);
            else if (ch == '\t')
                rtf.Append(@"\tab ");
            else if (ch == '\n')
                rtf.Append(@"\line ");
            else if (ch > 127)
                rtf.Append(@"\u").Append((short)ch).Append('?');
            else if (ch >= 32)
                rtf.Append(ch);
        }
    }

    private sealed class Entry(string text, int level, Color color, bool isHeading)
    {
        public string Text { get; } = text;

        public int Level { get; } = level;

        public Color Color { get; } = color;

        public bool IsHeading { get; } = isHeading;
    }
}
