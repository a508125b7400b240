/*
 * Settings for the light distribution table. They add header, sub-header, footer and origin cell
 * texts, a choice of representation, and counts and increments for C and G. They also hold text
 * styles for column headers, row headers, even and uneven rows, and header and footer.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ILightDistributionDataTableSettings : IDataTableSettings
{
    string TextForHeader { get; set; }

    string TextForSubHeader { get; set; }

    string TextForFooter { get; set; }

    string OriginCellContent { get; set; }

    double OtherFlux { get; set; }

    /// <summary>
    /// Chooses a luminance table or a luminous intensity table with absolute or relative values.
    /// </summary>
    LightDistributionRepresentation LightDistributionRepresentation { get; set; }

    /// <summary>
    /// Count and increment for C; the G pair follows below.
    /// </summary>
    int CCount { get; set; }

    int GCount { get; set; }

    double CIncrement { get; set; }

    double GIncrement { get; set; }

    TextStyle ColumnHeader { get; set; }

    TextStyle RowHeader { get; set; }

    TextStyle EvenRows { get; set; }

    TextStyle UnevenRows { get; set; }

    TextStyle HeaderSubHeaderAndFooter { get; set; }
}
