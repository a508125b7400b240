/*
 * Orders BasicObjects by SortNo ascending and places nulls after all non-null objects. If reading
 * SortNo throws, the pair is treated as equal. Example: SortNo 2 against 5 gives a negative
 * result.
 */
using System;
using System.Collections.Generic;

namespace Structure;

public class BasicObjectSortNoComparer : IComparer<BasicObject>
{
    public static readonly BasicObjectSortNoComparer Instance = new BasicObjectSortNoComparer();

    public int Compare(BasicObject x, BasicObject y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        if (x == null)
        {
            return 1;
        }

        if (y == null)
        {
            return -1;
        }

        int ret;
        try
        {
            ret = x.SortNo;
            ret = ret.CompareTo(y.SortNo);
        }
        catch (Exception)
        {
            ret = 0;
        }

        return ret;
    }
}
