// Stands in for Dial.FilepathGenerator.LegacyPatternConversion.StringPattern of the maker's file
// name library: the legacy string patterns ("<Article_Number>_<Lamp_Flux>lm") as FilenamePatterns.
using System.Text.RegularExpressions;
using Dial.FilepathGenerator.GenerationPattern;
using Dial.FilepathGenerator.LegacyPatternConversion.StringPattern.Abstractions;

namespace Dial.FilepathGenerator.LegacyPatternConversion.StringPattern.Abstractions
{
    public interface IStringPatternConverter
    {
        FilenamePattern Convert(string pattern);
    }
}

namespace Dial.FilepathGenerator.LegacyPatternConversion.StringPattern
{
    /// <summary>
    /// Reads each "&lt;Name&gt;" whose name, without underscores, is a <see cref="Placeholder"/>
    /// (ignoring case) as that placeholder; the rest stays literal text. Null reads as empty.
    /// </summary>
    public class StringPatternConverter : IStringPatternConverter
    {
        public FilenamePattern Convert(string pattern)
        {
            var result = new FilenamePattern();
            foreach (var token in Regex.Split(pattern ?? string.Empty, "(<[^<>]*>)").Where(token => token.Length > 0))
            {
                var name = Enum.GetNames(typeof(Placeholder)).FirstOrDefault(n =>
                    string.Equals("<" + n + ">", token.Replace("_", string.Empty), StringComparison.OrdinalIgnoreCase));
                if (name == null)
                {
                    result.Add(token);
                }
                else
                {
                    result.Add((Placeholder)Enum.Parse(typeof(Placeholder), name));
                }
            }
            return result;
        }
    }
}
