/*
 * Carries per-node display data: the id, type and subtype text, tooltip text and icon, and lists
 * of ancestor ids and error messages that both start empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Structure {
    class NodeInfo {
        public List<int> Ancestors = new List<int>();
        public List<string> ErrorList = [];

        public NodeInfo(int id) {
            TTIcon = ToolTipIcon.None;
            ID = id;
        }

        /// <summary>
        /// The one-argument constructor leaves Type null; this one sets it. Both leave SubType and
        /// ToolTipText null.
        /// </summary>
        public NodeInfo(int id, string type) {
            TTIcon = ToolTipIcon.None;
            ID = id;
            Type = type;
        }

        public int ID { get; set; }

        public string Type { get; set; }
        public string SubType { get; set; }
        public string ToolTipText { get; set; }
        public ToolTipIcon TTIcon { get; set; }
    }
}
