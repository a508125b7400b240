/*
 * Sort direction, Ascending 0 and Descending 1, read through SortDefinition.Order.
 */
namespace Dial.PlugIns.Models.Enums
{
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1
    }
}
