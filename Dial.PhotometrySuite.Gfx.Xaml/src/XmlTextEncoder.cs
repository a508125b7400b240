using System.Security;

namespace Dial.PhotometrySuite.Gfx.Xaml;

/// <summary>
/// Makes a text safe inside an XML attribute value (either quote) or element content.
/// </summary>
internal static class XmlTextEncoder
{
    /// <summary>
    /// Escapes the five markup characters (&amp; &lt; &gt; " '); null gives an empty string.
    /// </summary>
    public static string Encode(string text) => SecurityElement.Escape(text) ?? string.Empty;
}
