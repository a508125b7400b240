/*
 * Loads design-category nodes from an OLE DB database and turns the query rows into
 * DesignCategory, LanguageDependentInformation or Item objects. Each query is parameterized SQL
 * run through the inherited ExecuteDBQuery. Several list methods fetch only node IDs and pass each
 * one to GetDesignCategory(nodeID, langID, transaction). That method builds the entity from
 * StructureRepository lookups and, when catalogue caching is on, stores it in or reuses it from
 * the RepositoryStorage object cache, keyed by node and language. The transaction flag is passed
 * unchanged to every query and nested lookup, and StructureRepository and RepositoryStorage are
 * resolved from Locator on each call rather than held in fields.
 */
using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace Structure.Repositories
{
    /// <summary>
    /// Queries go through ExecuteDBQuery on the DataRepository base, which receives the DBI handed
    /// to the constructor.
    /// </summary>
    class DesignCategoryRepository : DataRepository
    {
        public DesignCategoryRepository(DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// Returns the design categories linked directly under nodeID through NodeLink, with rows
        /// kept in query order. Each ID is resolved through the cached single-node getter, so a
        /// miss costs three further StructureRepository lookups per row. With no matching links the
        /// result is an empty list, never null.
        /// </summary>
        public List<DesignCategory> GetDesignCategoryList(int nodeID, int langID, bool transaction)
        {
            List<DesignCategory> DesignCategoryList = new List<DesignCategory>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            List.Add(new OleDatabaseCommandParameter("DCNodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            // The bracketed placeholders such as [NodeID:] carry the same names as the parameters
            // added just above.
            string selectCommand =
                "SELECT DCNode.ID\n" +
                "FROM (Node AS ArticleNode INNER JOIN NodeLink ON ArticleNode.ID = NodeLink.ParentID) " + 
                "INNER JOIN Node AS DCNode ON NodeLink.ChildID = DCNode.ID\n" +
                "WHERE ArticleNode.ID=[NodeID:] AND DCNode.NodeTypeID=[DCNodeTypeID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);

            int nodeCount = table.Rows.Count;
            for (int i = 0; i < nodeCount; i++)
            {
                // Convert.ToInt32 accepts whichever numeric type the provider returns for the ID
                // column.
                int id = Convert.ToInt32(table.Rows[i]["ID"]);
                DesignCategory entity = GetDesignCategory(id, langID, transaction);
                DesignCategoryList.Add(entity);
            }

            return DesignCategoryList;
        }

        /// <summary>
        /// Builds one design category for a node in one language. On a cache hit it returns the
        /// stored object; otherwise it assembles the object from three StructureRepository calls.
        /// When UseCatalogueCache is false, nothing is cached or counted, and every call rebuilds
        /// the object.
        /// </summary>
        public DesignCategory GetDesignCategory(int nodeID, int langID, bool transaction)
        {
            DesignCategory designCategory;
            // The key holds the node ID and langID, so each language gets its own cached entry;
            // for example, node 42 in language 1 maps to "designCategory_42_1".
            string objectId = "designCategory_" + nodeID.ToString() + "_" + langID.ToString();
            // Both services are resolved per call, so this method works without any setup beyond
            // the Locator registrations.
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();
            // cache lookup
            if (!repoStorage.UseCatalogueCache || !repoStorage.ObjectCache.TryGetItem(objectId, out object value))
            {
                // The subtype, the general information and the language-dependent information each
                // come from a separate StructureRepository query.
                designCategory = new DesignCategory()
                {
                    ID = nodeID,
                    NodeSubType = sr.GetNodeSubTypeId(nodeID, transaction),
                    Infos = sr.GetInformationList(nodeID, transaction),
                    LangDepInfos = sr.GetLanguageDependentInformationList(nodeID, langID, transaction)
                };

                // Cache lookup failed: Cache new value
                if (repoStorage.UseCatalogueCache)
                {
                    // ObjectCacheStats[1] counts misses that were filled, and ObjectCacheStats[0]
                    // in the hit branch counts hits.
                    repoStorage.ObjectCache.Add(objectId, designCategory);
                    repoStorage.ObjectCacheStats[1]++;
                }
            }
            // cache lookup succeeded
            else
            {
                // The cast relies on the "designCategory_" key prefix holding only DesignCategory
                // objects.
                designCategory = (DesignCategory)value;
                repoStorage.ObjectCacheStats[0]++;
            }
            return designCategory;
        }

        /// <summary>
        /// Finds the design category node of subtype dcID whose Dial-defined DialuxID information
        /// has NumericContent equal to dxID. For example, dxID 5 and dcID 3 match a DesignCategory
        /// node with NodeSubTypeID 3 linked to such information with NumericContent 5. This
        /// overload bypasses the cache, takes the first row when several match (no ORDER BY fixes
        /// which) and returns null when none match.
        /// </summary>
        public DesignCategory GetDesignCategory(int dxID, int dcID, int langID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, (int)InformationTypes.DialuxID));
            List.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            List.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, dcID));
            List.Add(new OleDatabaseCommandParameter("DXID", OleDbType.Integer, dxID));

            string selectCommand =
                "SELECT Node.ID\n" +
                "FROM Information INNER JOIN(Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) ON Information.ID = InformationLink.ChildID " +
                "WHERE Information.DialDefined=1 AND Information.InformationTypeID=[InfoTypeID:] AND Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] " +
                "AND Information.NumericContent=[DXID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);
            
            if(table.Rows.Count > 0)
            {
                int id = Convert.ToInt32(table.Rows[0]["ID"]);
                return new DesignCategory()
                {
                    ID = id,
                    NodeSubType = sr.GetNodeSubTypeId(id, transaction),
                    Infos = sr.GetInformationList(id, transaction),
                    LangDepInfos = sr.GetLanguageDependentInformationList(id, langID, transaction)
                };
            }

            return null;
        }

        /// <summary>
        /// Returns every DesignCategory node whose subtype equals searchCriteriaID, each built
        /// through the cached getter. Note that langID comes first here, unlike
        /// GetDesignCategoryList.
        /// </summary>
        public List<DesignCategory> GetSearchCriteriaList(int langID, int searchCriteriaID, bool transaction)
        {
            List<DesignCategory> SearchCriteriaList  = new List<DesignCategory>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            List.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, searchCriteriaID));
            string selectCommand =
                "SELECT Node.ID FROM Node\n" +
                "WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);

            int countRows = table.Rows.Count;
            for (int i = 0; i < countRows; i++)
            {
                int id = Convert.ToInt32(table.Rows[i]["ID"]);
                DesignCategory entity = GetDesignCategory(id, langID, transaction);
                SearchCriteriaList.Add(entity); 
            }

            return SearchCriteriaList;
        }

        /// <summary>
        /// Builds display entries for all design categories of subtype designCriterionID, using
        /// each node's Dial-defined name in langID. Nodes count only if they also have Dial-defined
        /// DialuxID information. Because of the inner joins, a node with two such information rows
        /// or two such names yields one entry per combination.
        /// </summary>
        public List<LanguageDependentInformation> GetDCList(int langID, int designCriterionID, bool transaction)
        {
            List<LanguageDependentInformation> LanguageDependentInformationList = new List<LanguageDependentInformation>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            List.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, designCriterionID));
            List.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, (int)InformationTypes.DialuxID));
            List.Add(new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)LanguageDependentInfoTypes.InformationName));
            List.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            string selectCommand =
                "SELECT Node.ID AS NodeID, Information.ID AS InformationID, Information.Content AS DialuxID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content AS DCName\n" +
                "FROM (((Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) INNER JOIN Information ON InformationLink.ChildID = Information.ID) INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID\n" +
                "WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND Information.InformationTypeID=[InformationTypeID:] AND Information.DialDefined=1 AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:] AND LanguageDependentInfo.LanguageID=[LangID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);

            int countRows = table.Rows.Count;
            for (int i = 0; i < countRows; i++)
            {
                int id = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                // The direct cast throws if DCName is DBNull, unlike Convert.ToInt32 on the ID
                // columns.
                string name = (string)table.Rows[i]["DCName"];
                int nodeID = Convert.ToInt32(table.Rows[i]["NodeID"]);
                int parentID = designCriterionID;
                // Tag carries the owning node ID and the criterion ID, because the entity's own ID
                // is the language-dependent info row, not the node.
                int[] tag = new int[2] { nodeID, parentID };

                // InformationTypeID and DialDefined are set from the query's filter values rather
                // than read from the row.
                LanguageDependentInformation entity = new LanguageDependentInformation()
                {
                    ID = id,
                    Content = name,
                    LangID = langID,
                    InformationTypeID = (int)InformationTypes.DialuxID,
                    DialDefined = 1,
                    Tag = tag
                };

               LanguageDependentInformationList.Add(entity);
            }

            return LanguageDependentInformationList;
        }

        /// <summary>
        /// Runs the same query as GetDCList with the subtype fixed to MountingPlace. Each Item gets
        /// the language-dependent info ID and name, so the node ID is not kept.
        /// </summary>
        public List<Item> GetMountingPlaceList(int langID, bool transaction)
        {
            List<Item> MountingPlaceList = new List<Item>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            List.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.MountingPlace));
            List.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, (int)InformationTypes.DialuxID));
            List.Add(new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)LanguageDependentInfoTypes.InformationName));
            List.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            string selectCommand =
                "SELECT Node.ID AS NodeID, Information.ID AS InformationID, Information.Content AS DialuxID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content AS DCName\n" +
                "FROM (((Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) INNER JOIN Information ON InformationLink.ChildID = Information.ID) INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID\n" +
                "WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND Information.InformationTypeID=[InformationTypeID:] AND Information.DialDefined=1 AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:] AND LanguageDependentInfo.LanguageID=[LangID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);

            int countRows = table.Rows.Count;
            for (int i = 0; i < countRows; i++)
            {
                int id = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                string name = (string)table.Rows[i]["DCName"];

                Item entity = new Item(id, name);

                MountingPlaceList.Add(entity);
            }

            return MountingPlaceList;
        }

        /// <summary>
        /// Despite its name, this returns the ID of the LampType design-category node linked under
        /// nodeID, or -1 when no such link exists. If several exist, the first returned row wins.
        /// </summary>
        public int GetLampTypeID(int nodeID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> List = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            List.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            List.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.DesignCategory));
            List.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.LampType));
            string selectCommand =
                "SELECT DCNode.ID\n" +
                "FROM (Node AS LampNode INNER JOIN NodeLink ON LampNode.ID = NodeLink.ParentID) INNER JOIN Node AS DCNode ON NodeLink.ChildID = DCNode.ID\n" +
                "WHERE LampNode.ID=[NodeID:] AND DCNode.NodeTypeID=[NodeTypeID:] AND DCNode.NodeSubTypeID=[NodeSubTypeID:]";

            using DataTable table = ExecuteDBQuery(selectCommand, List, transaction);

            int dcID = -1;
            if (table.Rows.Count > 0)
            {
                dcID = Convert.ToInt32(table.Rows[0]["ID"]);
            }

            return dcID;
        }

        /// <summary>
        /// Parses criterionName case-insensitively into a NodeSubTypes member; Enum.Parse throws
        /// ArgumentException for a name that matches none. It then scans the design categories
        /// linked under node 2 for one with that subtype. Within that category it looks for a
        /// Dial-defined DialuxID info entry whose Content equals criterionValue, ignoring case. For
        /// example, "mountingplace" parses to NodeSubTypes.MountingPlace.
        /// </summary>
        public bool GetSearchCriterion(string criterionName, string criterionValue, int langId, bool transaction, out DesignCategory category)
        {
            StructureEnums.NodeSubTypes searchCriterionNodeSubType = (StructureEnums.NodeSubTypes)Enum.Parse(typeof(StructureEnums.NodeSubTypes), criterionName, true);
            List<DesignCategory> categories = GetDesignCategoryList(2, langId, transaction);
            category = null;
            
            // Find design category for passed criterion
            foreach (var cat in categories)
            {
                if (cat.NodeSubType == (int)searchCriterionNodeSubType)
                {
                    // Find correct design category value for passed criterion value
                    foreach (var ldi in cat.LangDepInfos)
                    {
                        if(ldi.InformationTypeID == (int)InformationTypes.DialuxID && ldi.DialDefined == 1 && String.Equals(ldi.Content, criterionValue, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The first match is returned with LinkOnly set to true; if nothing
                            // matches, category stays null and the method returns false.
                            category = cat;
                            category.LinkOnly = true;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes, through StructureRepository, the links from parentID to child nodes of the
        /// DesignCategory node type.
        /// </summary>
        public void DeleteAllDesignCategorieLinks(int parentID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();

            sr.DeleteNodeLinkByChildNodeType(parentID, (int)NodeTypes.DesignCategory, transaction);
        }
    }
}
