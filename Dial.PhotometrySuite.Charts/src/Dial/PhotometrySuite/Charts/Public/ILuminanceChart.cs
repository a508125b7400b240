/*
 * Extends IChart with a Create overload that returns the luminance chart as an object in a
 * requested data table format.
 */
using Dial.PhotometrySuite.Charts.DataTable.Factory;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.Public
{
    public interface ILuminanceChart : IChart
    {
        public object Create(DataTableFormat dataTableFormat);
    }
}
