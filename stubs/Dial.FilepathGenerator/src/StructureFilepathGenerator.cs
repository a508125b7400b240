// Stands in for Dial.FilepathGenerator.FilepathGeneration.Structure of the maker's file name
// library: a file path in a folder from a FilenamePattern filled from a database luminaire.
using System.Globalization;
using Dial.FilepathGenerator.FilepathGeneration.Structure.Abstractions;
using Dial.FilepathGenerator.GenerationPattern;
using Structure;

namespace Dial.FilepathGenerator.FilepathGeneration.Structure.Abstractions
{
    public interface IStructureFilepathGenerator
    {
        bool TryGetFilepath(FilenamePattern pattern, Article article, LampData lampData, string folderPath, out string filepath, int languageId);

        bool TryGetFilepath(FilenamePattern pattern, Article article, Channel channel, string folderPath, out string filepath, int languageId);
    }
}

namespace Dial.FilepathGenerator.FilepathGeneration.Structure
{
    /// <summary>
    /// Fills the placeholders from the article and the lamp set (or channel), drops the characters
    /// a file name may not hold and puts the name in the folder; the path has no extension. No path
    /// comes from a missing or empty pattern, a missing article or a name that ends up empty.
    /// </summary>
    public class StructureFilepathGenerator : IStructureFilepathGenerator
    {
        public bool TryGetFilepath(FilenamePattern pattern, Article article, LampData lampData, string folderPath, out string filepath, int languageId)
        {
            return TryGetFilepath(pattern, article, lampData?.Equip, lampData?.Lamp, lampData?.Module?.GetName(languageId), folderPath, out filepath, languageId);
        }

        public bool TryGetFilepath(FilenamePattern pattern, Article article, Channel channel, string folderPath, out string filepath, int languageId)
        {
            return TryGetFilepath(pattern, article, channel?.Equipment, channel?.Lamp, null, folderPath, out filepath, languageId);
        }

        private static bool TryGetFilepath(FilenamePattern pattern, Article article, Equipment equipment, LampGeometry lamp, string moduleName,
            string folderPath, out string filepath, int languageId)
        {
            filepath = null;
            if (pattern == null || article == null)
            {
                return false;
            }

            var name = string.Concat(pattern.Parts.Select(part => part.Placeholder == null
                ? part.Text
                : Value(part.Placeholder.Value, article, equipment, lamp, moduleName, languageId)));
            name = Helper.CreateProperFileName(name).Trim();
            if (name.Length == 0)
            {
                return false;
            }

            filepath = Path.Combine(folderPath ?? string.Empty, name);
            return true;
        }

        private static string Value(Placeholder placeholder, Article article, Equipment equipment, LampGeometry lamp, string moduleName, int languageId)
        {
            switch (placeholder)
            {
                case Placeholder.ManufacturerName: return article.Manufacturer;
                case Placeholder.ArticleId: return article.ID.ToString(CultureInfo.InvariantCulture);
                case Placeholder.ArticleName: return article.GetName(languageId);
                case Placeholder.ArticleNumber: return article.GetNumber(languageId);
                case Placeholder.ArticleIdentifier: return article.InternalIdentifier;
                case Placeholder.ArticleEan: return article.Ean;
                case Placeholder.EquipmentPower: return equipment?.TotalLoad.ToString(CultureInfo.InvariantCulture);
                case Placeholder.LampName: return lamp != null ? lamp.GetName(languageId) : moduleName;
                case Placeholder.LampNumber: return lamp?.GetNumber(languageId);
                case Placeholder.LampFlux: return lamp?.LampData?.Flux.ToString(CultureInfo.InvariantCulture);
                case Placeholder.LampColorTemperature: return lamp?.LampData?.ColorTemperature;
                case Placeholder.LampPower: return lamp?.LampData?.Power.ToString(CultureInfo.InvariantCulture);
                default: return string.Empty;
            }
        }
    }
}
