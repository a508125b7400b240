using System;
using System.Collections.Generic;
using System.Linq;
using StructureEnums;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// The languages the LUMsearch portal is served in.
    /// </summary>
    public static class LumSearchLanguages
    {
        /// <summary>
        /// The language ids of StructureEnums.LanguageId.
        /// </summary>
        public static IEnumerable<int> Languages => Enum.GetValues(typeof(LanguageId)).Cast<int>();
    }
}
