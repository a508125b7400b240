// Stands in for the host library's indexed text properties (Name[i], ArticleNo[i], Color[i]), indexed by language.
namespace Dial.Dialux.UnifiedLuminaireData;

public class IndexedString : Dictionary<int, string>
{
    /// <summary>
    /// A language without a text gives null.
    /// </summary>
    public new string this[int language]
    {
        get => TryGetValue(language, out var text) ? text : null;
        set => base[language] = value;
    }
}
