/*
 * Stores, loads and deletes tree-shaped hierarchies whose items are rows of the HierarchyNode
 * table, each pointing to its parent through PreviousNodeID. Top-level rows point at the
 * hierarchy's own node and are also reached through Link rows. Saving creates the hierarchy node
 * and then walks the item tree depth-first, inserting each parent before its children so the
 * children can store the parent's new ID. Loading finds the top-level rows through Link, follows
 * PreviousNodeID downward and attaches each item's info node. Deleting reloads the tree, removes
 * item rows children-first and then the hierarchy node's links and node. The remaining methods are
 * ID-list queries over HierarchyNode.
 */
namespace Structure.Repositories {
    using System;
    using System.Collections.Generic;

    using System.Data;
    using Dial.Data.OleDatabases;
    using StructureEnums;
    using System.Data.OleDb;
    using Structure.Model;
    using Newtonsoft.Json;

    /// <summary>
    /// Repository for Hierarchy trees; it resolves StructureRepository and FileRepository through
    /// Locator in each method and passes the transaction flag unchanged to every database call.
    /// </summary>
    internal class HierarchyRepository : DataRepository {

        public HierarchyRepository(DBI dbi) : base(dbi) {}

        /// <summary>
        /// Saves a Hierarchy and all it's data to the database
        /// </summary>
        /// <param name="hierarchy">The Hierarchy to be saved</param>
        /// <param name="hierarchyType">The NodeSubType of the Hierarchy. ie regular or lidor</param>
        /// <param name="transaction">True/False should the save be done ad part of a running Transaction</param>
        /// <returns>The Node ID of the saved Hierarchy</returns>
        public int SaveHierarchy(Hierarchy hierarchy, NodeSubTypes hierarchyType, bool transaction) {
            StructureRepository sRep = Locator.Resolve<StructureRepository>();
            FileRepository fRep = Locator.Resolve<FileRepository>();

            // Check Hierarchy ID: -1 New; >0 Existing
            if (hierarchy.ID == -1) {

                // Save the Base Node, Base Data
                hierarchy.ID = sRep.CreateNewNode(NodeTypes.Hierarchy, (int)hierarchyType, string.Empty, transaction);
                // Information, language-dependent information and files are saved only after
                // CreateNewNode has set hierarchy.ID, because each of these calls is keyed by that
                // ID.
                sRep.SaveInformationList(hierarchy, transaction);
                sRep.SaveLangDepInfoList(hierarchy, transaction);
                fRep.SaveFileList(hierarchy.ID, hierarchy.Files, transaction);
                // Links the new hierarchy node under node 1 in the Node table; the 1 is passed
                // exactly as the info nodes pass 3.
                sRep.CreateLinkIfNotExists(1, /*fix value*/ TableNames.Node, hierarchy.ID, /*fix value */ TableNames.Node, 0, transaction);

                // Save Hierarchy-Specific Data
                SaveHierarchyItemList(hierarchy, hierarchyType, transaction);
                foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems) {
                    // These Link rows (child table HierarchyNode) are what GetHierarchy joins on
                    // to find top-level items, so an item without one is stored but never loaded
                    // back.
                    sRep.CreateLinkIfNotExists(hierarchy.ID, TableNames.Node, item.ItemID, TableNames.HierarchyNode, 0, transaction);
                }
                // Returns the same value that was written into hierarchy.ID, so the caller's
                // object also carries the new ID.
                return hierarchy.ID;
            } else {
                throw new System.NotImplementedException();

            }
        }

        /// <summary>
        /// Creates all necessary Database entrieds for the TopLevel HierarchyItems of a Hierarchy
        /// </summary>
        /// <param name="hierarchy">The hierarchy from which the HierarchyItems should be stored</param>
        /// <param name="hierarchyType">The NodeSubtype of the saved Hierarchy</param>
        /// <param name="transaction">True/False save as transaction</param>
        private void SaveHierarchyItemList(Hierarchy hierarchy, NodeSubTypes hierarchyType, bool transaction) {
            // Handles only the items directly under the hierarchy: their rows use hierarchy.ID as
            // PreviousNodeID, and their descendants are handed to SaveHierarchyItem.
            StructureRepository sRep = Locator.Resolve<StructureRepository>();
            FileRepository fRep = Locator.Resolve<FileRepository>();

            // Loop through the first HierarchyNode; do not loop through recursion
            foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems) {

                // Check HierarchyItem ID: -1 New; >0 Existing
                if (item.ItemID == -1) {

                    // Check ItemNode (NodePresentationType): -1 New; >0 Existing
                    if (item.ItemNode != null) {
                        if (item.ItemNode.ID == -1) {

                            // Save the HierarchyItem's Infonode
                            item.ItemNode.ID = sRep.CreateNewNode(NodeTypes.HierarchyItemInfoNode, (int)hierarchyType, string.Empty, transaction);
                            sRep.SaveInformationList(item.ItemNode, transaction);
                            sRep.SaveLangDepInfoList(item.ItemNode, transaction);
                            fRep.SaveFileList(item.ItemNode.ID, item.ItemNode.Files, transaction);
                            // Links the new info node under node 3 in the Node table, just as
                            // SaveHierarchy links the hierarchy node under node 1.
                            sRep.CreateLinkIfNotExists(3, /*fix value*/ TableNames.Node, item.ItemNode.ID, /*fix value*/ TableNames.Node, 0, transaction);
                        } else {
                            throw new NotImplementedException();
                        }
                    }

                    // Save HierarchyItem-Specific Data
                    if (sRep.AssertNodeInDB(item.GroupID, NodeTypes.Group, -1, false, transaction) != DBA.NodeResult.Success) {
                        throw new ArgumentException("The group node is missing in the database");
                    }

                    // The new item ID comes from the HierarchyNode.NodeID column, not from the
                    // Node table that supplied hierarchy.ID.
                    int newIdItem = sRep.GetNextFreeId("HierarchyNode", "NodeID", transaction);
                    // An item may not share the hierarchy's ID. Children are found by
                    // PreviousNodeID = parent ID, and top-level rows store hierarchy.ID as
                    // PreviousNodeID, so such an item's children query would return the top-level
                    // rows, which are level 0 and make loading throw. Example: next free ID 42
                    // with hierarchy.ID 42 gives the item 43.
                    if (newIdItem == hierarchy.ID) {
                        newIdItem++;
                    }
                    // The assigned ID is written back into the item before its children are saved,
                    // because SaveHierarchyItem reads it through each child's ParentItem.ItemID.
                    item.ItemID = newIdItem;
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parCol.Add(new OleDatabaseCommandParameter("ItemID", OleDbType.Integer, item.ItemID));
                    parCol.Add(new OleDatabaseCommandParameter("GroupID", OleDbType.Integer, item.GroupID));
                    parCol.Add(new OleDatabaseCommandParameter("PrevNodeID", OleDbType.Integer, hierarchy.ID));
                    parCol.Add(new OleDatabaseCommandParameter("Level", OleDbType.Integer, item.Level));
                    parCol.Add(new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, item.SortNo));
                    // An item without an ItemNode is stored with -1 in NodePresentationTypeID
                    // instead of NULL.
                    parCol.Add(item.ItemNode != null ? new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, item.ItemNode.ID) : new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, -1));

                    // The column names differ from the parameter names: GroupID is stored in
                    // LanguageID, the hierarchy ID in PreviousNodeID and the info node ID in
                    // NodePresentationTypeID. GetHierarchy and GetHierarchyItemChildren read them
                    // back through the same mapping.
                    ExecuteDBNonQuery(@"INSERT INTO HierarchyNode (NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID)
                       VALUES ([ItemID:], [GroupID:], [PrevNodeID:], [Level:], [SortNo:], [InfoNodeID:])", parCol, transaction);

                    // Recursive Save-Call
                    foreach (HierarchyItem cItem in item.HierarchyChildItems) {
                        // Children are saved only after this row is inserted, so their
                        // PreviousNodeID refers to an ID that already exists.
                        SaveHierarchyItem(cItem, hierarchyType, transaction, hierarchy);
                    }

                } else {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Private save function for HierarchyItems
        /// Do not use for first level HierarchyItems; 
        /// else all connections from the hierarchy to the HierarchyItem wont be made and the item wont be loaded.
        /// </summary>
        /// <param name="item">The HierarchyItem</param>
        /// <param name="hierarchyType">The NodeSubtype of the saved Hierarchy</param>
        /// <param name="transaction">True/False save as transaction</param>
        /// <param name="hierarchy">The Hierarchy the HierarchyItem is a child to</param>
        private void SaveHierarchyItem(HierarchyItem item, NodeSubTypes hierarchyType, bool transaction, Hierarchy hierarchy) {
            // Works like the top-level save, with two differences: PreviousNodeID is the parent
            // item's ID, and no Link row is created. These rows are therefore found only by the
            // PreviousNodeID walk that starts from a linked top-level item.
            StructureRepository sRep = Locator.Resolve<StructureRepository>();
            FileRepository fRep = Locator.Resolve<FileRepository>();

            // Check HierarchyItem ID: -1 New; >0 Existing
            if (item.ItemID == -1) {

                // Check ItemNode (NodePresentationType): -1 New; >0 Existing
                if (item.ItemNode != null) {
                    if (item.ItemNode.ID == -1) {

                        // Save the HierarchyItem's Infonode
                        item.ItemNode.ID = sRep.CreateNewNode(NodeTypes.HierarchyItemInfoNode, (int)hierarchyType, string.Empty, transaction);
                        sRep.SaveInformationList(item.ItemNode, transaction);
                        sRep.SaveLangDepInfoList(item.ItemNode, transaction);
                        fRep.SaveFileList(item.ItemNode.ID, item.ItemNode.Files, transaction);
                        // Uses the same parent node 3 and Node-table child type as the top-level
                        // info nodes.
                        sRep.CreateLinkIfNotExists(3, /*fix value*/ TableNames.Node, item.ItemNode.ID, /*fix value*/ TableNames.Node, 0, transaction);
                    } else {
                        throw new NotImplementedException();
                    }
                }

                // Save HierarchyItem-Specific Data
                if (sRep.AssertNodeInDB(item.GroupID, NodeTypes.Group, -1, false, transaction) != DBA.NodeResult.Success) {
                    throw new ArgumentException("The group node is missing in the database");
                }

                // The hierarchy argument is used only for this ID comparison; see the matching
                // step in SaveHierarchyItemList.
                int newIdItem = sRep.GetNextFreeId("HierarchyNode", "NodeID", transaction);
                if (newIdItem == hierarchy.ID) {
                    newIdItem++;
                }

                item.ItemID = newIdItem;

                string query = @"INSERT INTO HierarchyNode (NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID)
                   VALUES ([ItemID:], [GroupID:], [PrevNodeID:], [Level:], [SortNo:], [InfoNodeID:])";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parCol.Add(new OleDatabaseCommandParameter("ItemID", OleDbType.Integer, item.ItemID));
                parCol.Add(new OleDatabaseCommandParameter("GroupID", OleDbType.Integer, item.GroupID));
                // Each child must have ParentItem set to the object being saved one level up, and
                // that parent must already have been inserted. The recursion below keeps both
                // conditions by inserting before it descends.
                parCol.Add(new OleDatabaseCommandParameter("PrevNodeID", OleDbType.Integer, item.ParentItem.ItemID));
                parCol.Add(new OleDatabaseCommandParameter("Level", OleDbType.Integer, item.Level));
                parCol.Add(new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, item.SortNo));
                parCol.Add(item.ItemNode != null ? new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, item.ItemNode.ID) : new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, -1));

                ExecuteDBNonQuery(query, parCol, transaction);

                // Recursive Save-Call
                foreach (HierarchyItem cItem in item.HierarchyChildItems) {
                    // The same hierarchy is passed down so the ID comparison at every depth uses
                    // the hierarchy's ID, not the parent item's ID.
                    SaveHierarchyItem(cItem, hierarchyType, transaction, hierarchy);
                }

            } else {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Search for a hierarchy providing input from a information nodes ID field. use numeric field of value. in that case the informationtype is fixed
        /// </summary>
        /// <param name="langID">The language id of the searched language</param>
        /// <param name="hierarchyType">The hierarchyType</param>
        /// <param name="transaction">Should the database search be part of an active transaction</param>
        /// <returns></returns>
        public Hierarchy GetHierarchyByLangID(int langID, NodeSubTypes hierarchyType, bool transaction) {
            // Finds the hierarchy through an information entry of type ID whose numeric content is
            // the language ID, and restricts the match to Hierarchy nodes of the requested
            // subtype.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parCol.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, (int)InformationTypes.ID));
            parCol.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parCol.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Hierarchy));
            parCol.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)hierarchyType));

            // The query only yields node IDs; the full hierarchy is then loaded by GetHierarchy
            // with the same transaction flag.
            using (DataTable dt = ExecuteDBQuery(@"SELECT Node.ID FROM Node INNER JOIN (InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID) ON InformationLink.ParentID = Node.ID WHERE Information.DialDefined = 1 AND Information.InformationTypeID = [InfoTypeID:] AND Information.NumericContent = [LangID:] AND Node.NodeTypeID = [NodeTypeID:] AND Node.NodeSubTypeID = [NodeSubTypeID:]", parCol, transaction)) {
                if (dt.Rows.Count > 0) {
                    // The query has no ORDER BY, so if several hierarchies match, whichever row
                    // comes first is loaded and the others are ignored.
                    return GetHierarchy(Convert.ToInt32(dt.Rows[0]["ID"]), transaction);
                } else {
                    // Returns null when nothing matches, so callers must check the result before
                    // use.
                    return null;
                }
            }
        }

        /// <summary>
        /// Fundtion to delete a Hierarchy and it's related Hierarchy-Items from the DB
        /// </summary>
        /// <param name="hierarchyNodeID">The hierarchy node ID which should be deleted</param>
        /// <param name="transaction">Should the database in  be part of an active transaction</param>
        public void DeleteHierarchy(int hierarchyNodeID, bool transaction) {
            StructureRepository sRep = Locator.Resolve<StructureRepository>();

            // The tree is loaded before anything is removed, because GetHierarchy finds top-level
            // items through the Link rows that are deleted further down.
            Hierarchy hierarchy = GetHierarchy(hierarchyNodeID, transaction);
            // A hierarchy with no loaded top-level items still has one delete run for a
            // top-level HierarchyNode row of this hierarchy whose NodeID equals the hierarchy id,
            // which covers a row stored under that id.
            if (hierarchy.HierarchyTopLevelItems.Count > 0) {
                foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems) {
                    // Each top-level item is deleted together with its whole loaded subtree,
                    // children before parents.
                    DeleteHierarchyItems(item, transaction);
                }
            } else {
                HierarchyItem item = new HierarchyItem();
                item.ItemID = hierarchyNodeID;
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parCol.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, item.ItemID));
                parCol.Add(new OleDatabaseCommandParameter("PrevNodeID", OleDbType.Integer, hierarchyNodeID));
                // HierarchyLevel = 0 limits this fallback to a top-level row, so a deeper row that
                // happens to have the same NodeID is not removed.
                ExecuteDBNonQuery(@"DELETE FROM HierarchyNode WHERE NodeID = [ID:] AND PreviousNodeID = [PrevNodeID:] AND HierarchyLevel = 0", parCol, transaction);
            }

            // The order matters: links, then information links, then the node itself, so the node
            // is deleted last after all rows that refer to it are gone.
            sRep.DeleteLinkByChildType(hierarchyNodeID, /* fix value */TableNames.HierarchyNode, transaction);
            sRep.DeleteAllInfoLinks(hierarchyNodeID, transaction);
            sRep.DeleteAllLangDepInfoLinks(hierarchyNodeID, transaction);
            sRep.DeleteNode(hierarchyNodeID, transaction);            
        }

        /// <summary>
        /// Deletes post-order: all descendants first, then this item's own row. It only follows
        /// children already present on the object and issues no query to find more.
        /// </summary>
        private void DeleteHierarchyItems(HierarchyItem item, bool transaction) {

            // A null child list is treated as a leaf instead of throwing.
            if (item.HierarchyChildItems != null){
                foreach (HierarchyItem howItem in item.HierarchyChildItems) {
                    DeleteHierarchyItems(howItem, transaction);
                }
            }
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol;
            parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parCol.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, item.ItemID));
            string squery = @"DELETE FROM HierarchyNode WHERE NodeID = [ID:]";
            // Deletes by NodeID alone, so every HierarchyNode row with this ID is removed,
            // whatever its PreviousNodeID or level.
            ExecuteDBNonQuery(squery, parCol, transaction);
        }

        /// <summary>
        /// Each ID becomes a bare item with no loaded children. Only rows whose NodeID equals a
        /// given ID are deleted, and rows that point to them through PreviousNodeID stay in place.
        /// A null list does nothing.
        /// </summary>
        public void DeleteHierarchyItemsByID(List<int> hierarchyItemIDs, bool transaction) {
            if (hierarchyItemIDs != null) {
                foreach (int howItemID in hierarchyItemIDs) {
                    HierarchyItem item = new HierarchyItem();
                    item.ItemID = howItemID;
                    DeleteHierarchyItems(item, transaction);
                }
            }
        }

        /// <summary>
        /// Gets a full Hierarchy and it's data from the database. Actual LanguageIndependent Information is load only.
        /// </summary>
        /// <param name="hierarchyNodeID">The NodeID of the Hierarchy to load</param>
        /// <param name="transaction">Should the database search be part of an active transaction</param>
        /// <returns>An instance of a Hierarchy and all it's data</returns>
        public Hierarchy GetHierarchy(int hierarchyNodeID, bool transaction) {
            // Performs no existence check for hierarchyNodeID: an ID with no linked items still
            // yields a Hierarchy, with an empty top-level list. DeleteHierarchy relies on that
            // empty list.
            StructureRepository sRep = Locator.Resolve<StructureRepository>();
            FileRepository fRep = Locator.Resolve<FileRepository>();
            Hierarchy hierarchy;

            // Load Node Data
            hierarchy = new Hierarchy();
            hierarchy.ID = hierarchyNodeID;
            hierarchy.Infos = sRep.GetInformationList(hierarchyNodeID, transaction);
            hierarchy.LangDepInfos = sRep.GetLanguageDependentInformationList(hierarchyNodeID, 0, transaction);
            // Files are read through the file cache, while the information lists come straight
            // from StructureRepository.
            hierarchy.Files = fRep.GetFileListUsingCache(hierarchyNodeID, transaction);

            // Load the top level Hierarchy Items linked to the hierarchy; their children are loaded recursively
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parcol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parcol.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, hierarchyNodeID));
            parcol.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.HierarchyNode));

            // Only rows linked from the hierarchy with child table HierarchyNode count as
            // top-level items. The rows come back in database order and are added in that order,
            // so SortNo is stored on each item but not used to sort.
            using (DataTable dtHierarchyItems = ExecuteDBQuery(
@"SELECT NodeID, LanguageID, PreviousNodeID, HierarchyLevel, HierarchyNode.SortNo, NodePresentationTypeID FROM HierarchyNode INNER JOIN Link ON HierarchyNode.NodeID = Link.ChildID WHERE Link.ParentID = [NodeID:] AND Link.ChildTableNameID = [TableNameID:]", parcol, transaction)) {

                foreach (DataRow r in dtHierarchyItems.Rows) {
                    HierarchyItem newItem = new HierarchyItem();

                    // Load Base Hierarchy Item Properties
                    if (r["NodeID"] != DBNull.Value) {
                        newItem.ItemID = Convert.ToInt32(r["NodeID"]);
                    }
                    if (r["LanguageID"] != DBNull.Value) {
                        // LanguageID holds the group ID, which mirrors the save path.
                        newItem.GroupID = Convert.ToInt32(r["LanguageID"]);
                    }
                    // If PreviousNodeID or HierarchyLevel is NULL, the item keeps its default
                    // ParentNode and Level. If both are set, any level other than 0 aborts the
                    // whole load.
                    if (r["PreviousNodeID"] != DBNull.Value && r["HierarchyLevel"] != DBNull.Value) {
                        if (Convert.ToInt32(r["HierarchyLevel"]) == 0) {
                            newItem.ParentNode = hierarchy;
                            newItem.Level = 0;
                        } else {
                            throw new Exception("Hierarchy-Item TopNodes must have Level 0");
                        }
                    }
                    if (r["SortNo"] != DBNull.Value) {
                        newItem.SortNo = Convert.ToInt32(r["SortNo"]);
                    }
                    if (r["NodePresentationTypeID"] != DBNull.Value) {
                        // Any non-NULL value, including the -1 written for items without an info
                        // node, is loaded as an info node with that ID.
                        newItem.ItemNode = GetHierarchyItemInfoNode(Convert.ToInt32(r["NodePresentationTypeID"]), transaction);
                    }

                    // Each top-level item is filled depth-first with its entire subtree before it
                    // is added to the hierarchy.
                    GetHierarchyItemChildren(newItem, transaction);

                    hierarchy.HierarchyTopLevelItems.Add(newItem);
                }

                return hierarchy;
            }
        }

        /// <summary>
        /// The returned node's ID is set from hierarchyItemNodeID.
        /// </summary>
        private HierarchyItemNode GetHierarchyItemInfoNode(int hierarchyItemNodeID, bool transaction) {
            StructureRepository sRep = Locator.Resolve<StructureRepository>();
            FileRepository fRep = Locator.Resolve<FileRepository>();
            HierarchyItemNode infoNode = new HierarchyItemNode();
            infoNode.ID = hierarchyItemNodeID;

            infoNode.Infos = sRep.GetInformationList(hierarchyItemNodeID, transaction);
            // Uses language argument 0, the same as GetHierarchy.
            infoNode.LangDepInfos = sRep.GetLanguageDependentInformationList(hierarchyItemNodeID, 0, transaction);
            infoNode.Files = fRep.GetFileListUsingCache(hierarchyItemNodeID, transaction);

            return infoNode;
        }

        /// <summary>
        /// Fills parentItem.HierarchyChildItems with every row whose PreviousNodeID equals the
        /// parent's ID, recursing into each child before adding it.
        /// </summary>
        private void GetHierarchyItemChildren(HierarchyItem parentItem, bool transaction) {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parcol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter opar = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, parentItem.ItemID);
            parcol.Add(opar);

            using (DataTable dtItems = ExecuteDBQuery(
                @"SELECT NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID FROM HierarchyNode WHERE PreviousNodeID = [NodeID:]", parcol, transaction)) {

                foreach (DataRow r in dtItems.Rows) {
                    HierarchyItem newItem = new HierarchyItem();

                    // Load Base Hierarchy Item Properties
                    if (r["NodeID"] != DBNull.Value) {
                        newItem.ItemID = Convert.ToInt32(r["NodeID"]);
                    }
                    if (r["LanguageID"] != DBNull.Value) {
                        newItem.GroupID = Convert.ToInt32(r["LanguageID"]);
                    }
                    if (r["PreviousNodeID"] != DBNull.Value && r["HierarchyLevel"] != DBNull.Value) {
                        // A level-0 row found under an item is rejected, since level 0 is reserved
                        // for rows reached through Link. For example, a child ID equal to the
                        // hierarchy ID would pull in top-level rows and throw here.
                        if (Convert.ToInt32(r["HierarchyLevel"]) == 0) {
                            throw new Exception("Hierarchy-Item TopNodes must have Level 0");
                        } else {
                            newItem.ParentItem = parentItem;
                            // A child's level is taken from the row as stored and is not checked
                            // against the parent's level plus one.
                            newItem.Level = Convert.ToInt32(r["HierarchyLevel"]);
                        }
                    }
                    if (r["SortNo"] != DBNull.Value) {
                        newItem.SortNo = Convert.ToInt32(r["SortNo"]);
                    }
                    if (r["NodePresentationTypeID"] != DBNull.Value) {
                        newItem.ItemNode = GetHierarchyItemInfoNode(Convert.ToInt32(r["NodePresentationTypeID"]), transaction);
                    }

                    GetHierarchyItemChildren(newItem, transaction);

                    parentItem.HierarchyChildItems.Add(newItem);
                }
            }
        }

        public List<int> GetUnassignedHierarchyItems(bool transaction) {
            List<int> result = new List<int>();
            // Finds non-top rows (HierarchyLevel > 0) whose PreviousNodeID matches no
            // HierarchyNode.NodeID. The subquery collects every NodeID that has a parent row.
            // Example: a level-2 row with NodeID 7 and PreviousNodeID 5 is returned if no row has
            // NodeID 5.
            using (DataTable dt = ExecuteDBQuery(@"SELECT HierarchyNode.NodeID FROM HierarchyNode WHERE (HierarchyNode.NodeID NOT IN (SELECT DISTINCT H2.NodeID FROM HierarchyNode AS H1 Left JOIN HierarchyNode AS H2 ON H2.PreviousNodeID = H1.NodeID WHERE H2.NodeID Is Not Null) AND HierarchyNode.HierarchyLevel > 0);", null, transaction)) {
                if (dt.Rows.Count <= 0) {
                    // Returns null, not an empty list, when there are no such rows.
                    return null;
                } else {
                    foreach (DataRow row in dt.Rows) {
                        result.Add(Convert.ToInt32(row[0].ToString()));
                    }
                    return result;
                }
            }

        }

        public List<int> GetUnassignedTopHierarchyItems(bool transaction) {
            List<int> result = new List<int>();

            // Finds level-0 rows whose PreviousNodeID matches no Node.ID. These are top-level
            // items whose hierarchy node no longer exists. The method returns null when there are
            // none.
            using (DataTable dt = ExecuteDBQuery(@"SELECT HierarchyNode.NodeID FROM HierarchyNode WHERE (HierarchyNode.NodeID NOT IN (SELECT DISTINCT HierarchyNode.NodeID FROM HierarchyNode LEFT JOIN Node ON HierarchyNode.PreviousNodeID = Node.ID WHERE HierarchyNode.HierarchyLevel = 0 AND Node.ID IS NOT NULL) AND HierarchyNode.HierarchyLevel = 0);", null, transaction)) {
                if (dt.Rows.Count <= 0) {
                    return null;
                } else {
                    foreach (DataRow row in dt.Rows) {
                        result.Add(Convert.ToInt32(row[0].ToString()));
                    }
                    return result;
                }
            }

        }

        public List<int> GetHierarchyChildIds(int parentId, bool transaction) {
            List<int> result = new List<int>();

            var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            param.Add(new OleDatabaseCommandParameter("PreviousNodeID", OleDbType.Integer, parentId));
            // Returns only the direct children of parentId, with duplicates removed. The method
            // returns null, not an empty list, when there are none.
            using (DataTable dt = ExecuteDBQuery(@"SELECT DISTINCT HierarchyNode.NodeID FROM HierarchyNode WHERE PreviousNodeID = [PreviousNodeID:];", param, transaction)) {
                if (dt.Rows.Count <= 0) {
                    return null;
                } else {
                    foreach (DataRow row in dt.Rows) {
                        result.Add(Convert.ToInt32(row[0].ToString()));
                    }
                    return result;
                }
            }

        }

        public List<int> GetGroupsUsedInHierarchies(bool transaction) {
            List<int> list = new List<int>();

            // Unlike the other list queries, this method returns an empty list when nothing is
            // found. NULL LanguageID values are skipped, and the returned values are the group IDs
            // stored in that column.
            using (DataTable dt = ExecuteDBQuery(@"SELECT DISTINCT LanguageID FROM HierarchyNode", null, transaction)) {

                for (int i = 0; i < dt.Rows.Count; i++) {
                    if (dt.Rows[i][0] != DBNull.Value) {
                        int groupId = Convert.ToInt32(dt.Rows[i][0]);
                        if (!list.Contains(groupId)) {
                            list.Add(groupId);
                        }
                    }
                }

                return list;
            }

        }

    }
}
