using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// A data item geometry with its LEOs.
    /// </summary>
    public class DataItem : IComparable<DataItem>
    {
        public Geometry Geo { get; set; }

        public List<LEO> LEOList { get; set; } = new List<LEO>();

        /// <summary>
        /// Orders by the SortNo of Geo. A missing geometry compares as equal.
        /// </summary>
        public int CompareTo(DataItem other)
        {
            try
            {
                return Geo.SortNo.CompareTo(other.Geo.SortNo);
            }
            catch
            {
                return 0;
            }
        }
    }
}
