using System;

namespace Structure
{
    /// <summary>
    /// An equipment with its lamp or module, as found in a LEO.
    /// </summary>
    [Serializable]
    public class LampData : IComparable<LampData>
    {
        public Equipment Equip { get; set; }

        public LampGeometry Lamp { get; set; }

        public Module Module { get; set; }

        /// <summary>
        /// Index of the optional geometry combination it came from; -1 for none.
        /// </summary>
        public int OptionalID { get; set; } = -1;

        /// <summary>
        /// Orders by equipment (SortNo, then ID). A missing equipment compares as equal.
        /// </summary>
        public int CompareTo(LampData other)
        {
            try
            {
                return Equip.CompareTo(other.Equip);
            }
            catch
            {
                return 0;
            }
        }
    }
}
