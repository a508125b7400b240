/*
 * Two search table formats; Zip and Xml are aliases of ZIP (0) and XML (1).
 */
namespace Dial.PlugIns.Models.Enums
{
    public enum SearchTableFileFormats
    {
        ZIP,
        XML,

        Zip = ZIP,
        Xml = XML
    }
}
