using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

/// <summary>
/// Makes a text safe inside an XML attribute value (either quote) or element content.
/// </summary>
internal static class XmlTextEncoder
{
    /// <summary>
    /// Escapes the five markup characters (&amp; &lt; &gt; " ') and writes tab, line feed and
    /// carriage return as character references, so an attribute keeps them instead of turning them
    /// into spaces. Control characters that XML 1.0 cannot hold at all are left out. Null gives an
    /// empty string.
    /// </summary>
    public static string Encode(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        var builder = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            switch (c)
            {
                case '&': builder.Append("&amp;"); break;
                case '<': builder.Append("&lt;"); break;
                case '>': builder.Append("&gt;"); break;
                case '"': builder.Append("&quot;"); break;
                case '\'': builder.Append("&apos;"); break;
                case '\t': builder.Append("&#9;"); break;
                case '\n': builder.Append("&#10;"); break;
                case '\r': builder.Append("&#13;"); break;
                default:
                    if (c >= ' ' && c != '\uFFFE' && c != '\uFFFF')
                        builder.Append(c);
                    break;
            }
        }

        return builder.ToString();
    }
}
