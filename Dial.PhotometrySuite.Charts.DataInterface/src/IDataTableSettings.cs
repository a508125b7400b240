/*
 * Cell, header and footer sizes that table charts share, plus a remainder width and height.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IDataTableSettings : ISettings
{
    int CellWidth { get; set; }
    int CellHeight { get; set; }
    int HeaderHeight { get; set; }
    int FooterHeight { get; set; }

    int RemainderWidth { get; set; }
    int RemainderHeight { get; set; }
}
