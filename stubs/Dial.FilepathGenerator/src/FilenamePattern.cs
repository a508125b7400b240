// Stands in for Dial.FilepathGenerator.GenerationPattern of the maker's file name library: a file
// name as literal texts and placeholders.
namespace Dial.FilepathGenerator.GenerationPattern;

/// <summary>
/// The values a file name can take from a luminaire: those of the legacy placeholders
/// (Structure.Helper.UldFileNamePatterns), named without the underscore.
/// </summary>
public enum Placeholder
{
    ManufacturerName,
    ArticleId,
    ArticleName,
    ArticleNumber,
    ArticleIdentifier,
    ArticleEan,
    EquipmentPower,
    LampName,
    LampNumber,
    LampFlux,
    LampColorTemperature,
    LampPower
}

/// <summary>A literal text, or a placeholder when <see cref="Placeholder"/> is set.</summary>
public class PatternPart
{
    public string Text { get; set; }

    public Placeholder? Placeholder { get; set; }
}

public class FilenamePattern
{
    public List<PatternPart> Parts { get; } = new List<PatternPart>();

    public FilenamePattern Add(string text)
    {
        Parts.Add(new PatternPart { Text = text });
        return this;
    }

    public FilenamePattern Add(Placeholder placeholder)
    {
        Parts.Add(new PatternPart { Placeholder = placeholder });
        return this;
    }
}
