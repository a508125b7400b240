using System.Collections.Generic;

namespace Structure.Model
{
    /// <summary>
    /// A hierarchy node with its top level items (rows of the HierarchyNode table).
    /// </summary>
    public class Hierarchy : BasicFilesObject
    {
        public List<HierarchyItem> HierarchyTopLevelItems { get; set; } = new List<HierarchyItem>();
    }

    /// <summary>
    /// One HierarchyNode row: a group placed at a level of a hierarchy, with its child items.
    /// </summary>
    public class HierarchyItem
    {
        /// <summary>
        /// -1 means not yet stored.
        /// </summary>
        public int ItemID { get; set; } = -1;

        public int GroupID { get; set; }

        /// <summary>
        /// 0 for top level items.
        /// </summary>
        public int Level { get; set; }

        public int SortNo { get; set; }

        /// <summary>
        /// Node holding the item's infos, texts and files; may be null.
        /// </summary>
        public HierarchyItemNode ItemNode { get; set; }

        /// <summary>
        /// The parent item; null for top level items.
        /// </summary>
        public HierarchyItem ParentItem { get; set; }

        /// <summary>
        /// The hierarchy of a top level item; null for other items.
        /// </summary>
        public Hierarchy ParentNode { get; set; }

        public List<HierarchyItem> HierarchyChildItems { get; set; } = new List<HierarchyItem>();
    }

    /// <summary>
    /// The info node of a hierarchy item.
    /// </summary>
    public class HierarchyItemNode : BasicFilesObject
    {
    }
}
