/*
 * One sort option; if not set, SortValue is Name and Order is Ascending.
 */
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Models
{
    public class SortDefinition
    {
        public string DisplayText { get; set; } = string.Empty;
        public SortValue SortValue { get; set; }
        public SortOrder Order { get; set; }
    }
}
