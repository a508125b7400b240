// Stands in for Stimulsoft.Report.StiReport of the Stimulsoft Reports.Net engine: one page from a
// plain text template, written as PDF through SkiaSharp.
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SkiaSharp;
using Stimulsoft.Report.Export;
using Svg.Skia;

namespace Stimulsoft.Report;

/// <summary>
/// The template has one element a line, in points from the top left ('#' starts a comment):
/// <c>page W H</c>, <c>font FAMILY</c>, <c>text X Y WIDTH SIZE [bold] CONTENT</c> (wrapped to the
/// width), <c>image X Y WIDTH HEIGHT CONTENT</c> (base64 PNG/JPEG or SVG text, fitted to the box),
/// and <c>band SOURCE.FIELD Y ROWHEIGHT</c> ... <c>end</c>: the lines between repeat for each row of
/// that nested table, their y relative to the row. In a line, {Source.Field} is a field of the
/// first row of a registered data source, {Field} a field of the band's row or else a variable.
/// No licence key is valid here, so every page carries the engine's unlicensed notice.
/// </summary>
public class StiReport : IDisposable
{
    private readonly Dictionary<string, DataSet> _dataSources = new();
    private readonly Dictionary<string, object> _variables = new();
    private string[] _template;
    private string _font;
    private SKPicture _page;
    private SKRect _pageSize;
    private bool _disposed;

    /// <summary>Sets a variable of the template.</summary>
    public object this[string name]
    {
        set
        {
            CheckDisposed();
            _variables[name] = value;
        }
    }

    public void Load(byte[] template)
    {
        CheckDisposed();
        _template = Encoding.UTF8.GetString(template).Split('\n').Select(l => l.Trim()).ToArray();
    }

    public void RegData(string name, DataSet data)
    {
        CheckDisposed();
        _dataSources[name] = data;
    }

    /// <summary>Lays the page out with the registered data; the stand-in shows no progress.</summary>
    public void Render(bool showProgress)
    {
        CheckDisposed();
        using var recorder = new SKPictureRecorder();
        SKCanvas canvas = null;
        for (int i = 0; i < _template.Length; i++)
        {
            var parts = _template[i].Split(' ');
            if (parts[0] == "page")
            {
                _pageSize = new SKRect(0, 0, Number(parts[1]), Number(parts[2]));
                canvas = recorder.BeginRecording(_pageSize);
            }
            else if (parts[0] == "band")
            {
                var lines = _template.Skip(i + 1).TakeWhile(l => l != "end").ToArray();
                i += lines.Length + 1;
                var top = Number(parts[2]);
                foreach (DataRow row in Table(parts[1]).Rows)
                {
                    var bottom = top + Number(parts[3]);
                    foreach (var line in lines)
                    {
                        bottom = Math.Max(bottom, Draw(canvas, line, row, top));
                    }
                    top = bottom;
                }
            }
            else
            {
                Draw(canvas, _template[i], null, 0);
            }
        }
        using var notice = new SKPaint { Typeface = SKTypeface.FromFamilyName(_font), TextSize = 8, IsAntialias = true, Color = SKColors.Red };
        canvas.DrawText("Unlicensed: Stimulsoft Reports (stand-in) without a valid licence key", 40, _pageSize.Height - 12, notice);
        _page?.Dispose();
        _page = recorder.EndRecording();
    }

    public void ExportDocument(StiExportFormat format, Stream stream, StiPdfExportSettings settings)
    {
        CheckDisposed();
        var metadata = SKDocumentPdfMetadata.Default;
        metadata.RasterDpi = settings.ImageResolution;
        metadata.EncodingQuality = (int)(settings.ImageQuality * 100);
        using var document = SKDocument.CreatePdf(stream, metadata);
        document.BeginPage(_pageSize.Width, _pageSize.Height).DrawPicture(_page);
        document.EndPage();
        document.Close();
    }

    public void Dispose()
    {
        _page?.Dispose();
        _disposed = true;
    }

    /// <summary>Draws one template line moved down by top; returns the bottom of what it drew.</summary>
    private float Draw(SKCanvas canvas, string line, DataRow row, float top)
    {
        var parts = line.Split(new[] { ' ' }, 6);
        switch (parts[0])
        {
            case "font":
                _font = Fill(parts[1], row);
                return top;
            case "text":
                var bold = parts[5].StartsWith("bold ");
                var text = Fill(bold ? parts[5].Substring(5) : parts[5], row);
                return DrawText(canvas, text, Number(parts[1]), top + Number(parts[2]), Number(parts[3]), Number(parts[4]), bold);
            case "image":
                var box = SKRect.Create(Number(parts[1]), top + Number(parts[2]), Number(parts[3]), Number(parts[4]));
                DrawImage(canvas, Fill(parts[5], row), box);
                return box.Bottom;
            case "":
            case "#":
                return top;
        }
        throw new FormatException($"Unknown template line: {line}");
    }

    private float DrawText(SKCanvas canvas, string text, float x, float y, float width, float size, bool bold)
    {
        using var paint = new SKPaint { Typeface = SKTypeface.FromFamilyName(_font, bold ? SKFontStyle.Bold : SKFontStyle.Normal), TextSize = size, IsAntialias = true };
        foreach (var paragraph in text.Replace("\r", "").Split('\n'))
        {
            var current = "";
            foreach (var word in paragraph.Split(' '))
            {
                if (current.Length > 0 && paint.MeasureText(current + " " + word) > width)
                {
                    canvas.DrawText(current, x, y += size * 1.2f, paint);
                    current = word;
                }
                else
                {
                    current = current.Length > 0 ? current + " " + word : word;
                }
            }
            canvas.DrawText(current, x, y += size * 1.2f, paint);
        }
        return y + size * 0.3f;
    }

    private static void DrawImage(SKCanvas canvas, string content, SKRect box)
    {
        if (string.IsNullOrWhiteSpace(content))
        {
            return;
        }
        canvas.Save();
        canvas.ClipRect(box);
        canvas.Translate(box.Left, box.Top);
        if (content.TrimStart().StartsWith("<"))
        {
            using var svg = new SKSvg();
            var picture = svg.FromSvg(content);
            canvas.Scale(Math.Min(box.Width / picture.CullRect.Width, box.Height / picture.CullRect.Height));
            canvas.DrawPicture(picture);
        }
        else
        {
            using var image = SKImage.FromEncodedData(Convert.FromBase64String(content));
            canvas.Scale(Math.Min(box.Width / image.Width, box.Height / image.Height));
            canvas.DrawImage(image, 0, 0);
        }
        canvas.Restore();
    }

    private string Fill(string content, DataRow row) => Regex.Replace(content, @"\{([^}]+)\}", m =>
    {
        var name = m.Groups[1].Value;
        var dot = name.IndexOf('.');
        var value = dot > 0 ? FirstRow(name.Substring(0, dot))[name.Substring(dot + 1)]
            : row != null && row.Table.Columns.Contains(name) ? row[name]
            : _variables.TryGetValue(name, out var variable) ? variable : null;
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    });

    private DataRow FirstRow(string source) => _dataSources[source].Tables[0].Rows[0];

    /// <summary>The nested table in a field of a source's first row; none (an empty list) gives no rows.</summary>
    private DataTable Table(string field)
    {
        var dot = field.IndexOf('.');
        return FirstRow(field.Substring(0, dot))[field.Substring(dot + 1)] as DataTable ?? new DataTable();
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private void CheckDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(StiReport));
        }
    }
}
