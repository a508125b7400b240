/*
 * Pairs a database's label and internal name with the path of its search table.
 */
using System;

namespace Dial.PlugIns.Models
{
    public class SearchTableLocationInformation
    {
        public string DatabaseLabel { get; set; } = String.Empty;
        public string DatabaseInternalName { get; set; } = String.Empty;
        public string SearchTablePath { get; set; } = String.Empty;
    }
}
