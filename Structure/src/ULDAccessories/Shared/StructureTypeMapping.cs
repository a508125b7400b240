/*
 * Exposes one static list of integer ids; the field is readonly, but the list itself can change.
 */
using System.Collections.Generic;

namespace Structure.ULDAccessories.Shared
{
    public static class StructureTypeMapping
    {
        public static readonly List<int> AdditionalTextIds = new List<int> {
            36, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35
        };
    }
}
