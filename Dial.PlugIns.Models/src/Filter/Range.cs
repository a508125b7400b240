/*
 * Holds optional lower and upper bounds of a value type, either of which may be null; the
 * non-generic Range fixes the type to int.
 */
using System;

namespace Dial.PlugIns.Models.Filter
{
    public class Range<T> where T : struct
    {
        public T? Min { get; set; }
        public T? Max { get; set; }

        public Range(T? min, T? max)
        {
            Min = min;
            Max = max;
        }
    }

    public class Range : Range<int>
    {
        public Range(int? min, int? max) : base(min, max)
        {
        }
    }
}
