/*
 * Reads and writes group nodes in an OLE DB database, where each node reaches its information,
 * language-dependent information and file entries through link tables. Read methods build Group
 * objects from a node row plus three content lists, each carrying its own SortNo values. Reads can
 * go through an object cache and a file-content cache flag, both held in RepositoryStorage. The
 * list methods find node IDs with one query, then call GetGroup or GetGroupUsingFileCache for each
 * ID. SaveGroup and DeleteGroup each run in one transaction of the base repository, hand row and
 * link work to StructureRepository and FileRepository from Locator, and roll back and report
 * failure on any exception.
 */
using Dial.Data.OleDatabases;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Linq;
using System;

using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// The GroupRepository class provides all methods and queries to access and modify group data. 
    /// </summary>
    class GroupRepository : DataRepository
    {
        /// <summary>
        /// Hands the database interface to DataRepository, the base that supplies ExecuteDBQuery
        /// and the BeginTransaction, EndTransaction and RollBackTransaction calls used below.
        /// </summary>
        public GroupRepository(DBI dbi)
            : base(dbi)
        {
        }

        /// <summary>
        /// Returns the assigned group properties.
        /// </summary>
        /// <param name="langID">language identifier</param>
        /// <param name="groupID">group node subtype identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns list of project specific information.</returns>
        public List<LanguageDependentInformation> GetGroupAssignmentList(int langID, int groupID, bool transaction)
        {
            // Stays empty when no group node matches; the method never returns null.
            List<LanguageDependentInformation> retVal = new List<LanguageDependentInformation>();

            // Each parameter name matches a [Name:] placeholder in the query below, so keep the
            // names and the SQL text in step when editing either.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Group));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, groupID));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parameters.Add(new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)LanguageDependentInformationTypes.Name));

            // Selects the name entries of every group node of the given subtype in the given
            // language, one row per node and name. Left cuts Content to its first 65000
            // characters. Used counts the NodeLink rows that have the node as child, minus one: a
            // group linked under three parents gives Used = 2. The inner join to NodeLink drops
            // any group node that is not the child of at least one link.
            using (DataTable table = ExecuteDBQuery("SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used\n" +
                "FROM ((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID\n" +
                "GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "HAVING ((Node.NodeTypeID=[NodeTypeID:]) AND (Node.NodeSubTypeID=[NodeSubTypeID:]) AND (LanguageDependentInfo.DialDefined=1) AND (LanguageDependentInfo.LanguageID=[LangID:]) AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:])", parameters, transaction))
            {
                int nrRows = table.Rows.Count;
                for (int i = 0; i < nrRows; i++)
                {
                    int langDepInfoID = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                    // The cast to string is a direct unboxing, so a DBNull Content would throw
                    // InvalidCastException.
                    string content = (string)table.Rows[i]["Content"];
                    int groupNodeID = Convert.ToInt32(table.Rows[i]["NodeID"]);
                    // The subtype is the one asked for, because the HAVING clause only lets nodes
                    // of that subtype through.
                    int groupNodeSubTypeID = groupID;

                    // Tag holds {node ID, subtype} as an int array. GetIncompleteGroupList casts
                    // Tag back and reads these two positions, so their order must stay the same.
                    // The query's Used column is not copied into the object.
                    LanguageDependentInformation lanDep = new LanguageDependentInformation() { ID = langDepInfoID, Content = content, LangID = langID, InformationTypeID = (int)LanguageDependentInformationTypes.Name, DialDefined = 1, Tag = new int[] { groupNodeID, groupNodeSubTypeID } };
                    retVal.Add(lanDep);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Saves the group data into the database.
        /// </summary>
        /// <param name="groupItem">group item</param>
        /// <param name="newGroup">true, insert new group, else false, update exisiting group</param>
        /// <returns>Returns the identifier, if the group is saved, else -1.</returns>
        public int SaveGroup(Group groupItem, bool newGroup)
        {
            // Both helper repositories are resolved on each call, and their calls below pass true,
            // the value this file's own query methods use to run inside a transaction.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            // Before either branch runs, an empty UpdateGUID is replaced with a fresh GUID. A null
            // UpdateGUID does not equal string.Empty and is left as it is.
            if (groupItem.UpdateGUID == string.Empty)
                groupItem.UpdateGUID = Guid.NewGuid().ToString();

            if (newGroup)
            {
                // Node creation and every link after it form one transaction. Any exception,
                // including those thrown on purpose below, ends in the catch, which rolls back and
                // returns -1.
                BeginTransaction();

                try
                {
                    // Set data change information
                    foreach (NumberedObject numObj in groupItem.ContentList)
                    {
                        Information numInfo = numObj.Content as Information;
                        if (numInfo != null)
                        {
                            // Only the first dial-defined entry of type GroupDataSetLastUpdated is
                            // handled, because both branches leave the loop once it is found. If a
                            // matching row already exists in the database, the content is replaced
                            // by a new GUID, so the lookup in the second loop runs with the new
                            // value instead of the stored one.
                            if (numInfo.DialDefined == 1 && numInfo.InformationTypeID == (int)InformationTypes.GroupDataSetLastUpdated)
                            {
                                if (structureRepo.CheckInformationInDB(numInfo, true) == -1)
                                {
                                    break;
                                }
                                else
                                {                                    
                                    numInfo.Content = Guid.NewGuid().ToString();
                                    break;
                                }
                            }
                        }
                    }

                    // Creates the group node with the item's subtype. A result of -1 means no node
                    // was made, and the bare exception sends control to the rollback.
                    int groupNodeID = structureRepo.CreateNewNode((int)NodeTypes.Group, groupItem.NodeSubType, string.Empty, true);
                    if (groupNodeID == -1)
                        throw new Exception();

                    // Links the new node as child of node 3, using the same argument order as the
                    // file link below (parent, parent table, child, child table). DeleteGroup
                    // removes this link with DeleteLink(3, ...).
                    structureRepo.CreateLink(3, TableNames.Node, groupNodeID, TableNames.Node);

                    // Each content entry is routed by its runtime type: plain Information, then
                    // LanguageDependentInformation, then File. Anything else throws "Type unknown"
                    // and rolls back the whole save.
                    foreach (NumberedObject numObj in groupItem.ContentList)
                    {
                        int sortNo = numObj.SortNo;
                        // The first test excludes LanguageDependentInformation explicitly, so a
                        // language-dependent entry always reaches the second branch.
                        if ((numObj.Content as Information) != null && !((numObj.Content as Information) is LanguageDependentInformation))
                        {
                            Information info = numObj.Content as Information;
                            // An existing matching row is reused through the ID the check returns.
                            // A result of -1 leads to a new row with the next free Information ID,
                            // which is saved before it is linked. Either way the link carries the
                            // entry's SortNo.
                            int infoID = structureRepo.CheckInformationInDB(info, true);
                            if (infoID == -1)
                            {
                                int nodeInfoID = structureRepo.GetNextFreeId(TableNames.Information.ToString(), true);
                                info.ID = nodeInfoID;
                                structureRepo.SaveInformation(info);
                                structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, info.ID, TableNames.Information, sortNo);
                            }
                            else
                            {
                                structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, infoID, TableNames.Information, sortNo);
                            }
                        }
                        else
                        {
                            if (numObj.Content as LanguageDependentInformation != null)
                            {
                                LanguageDependentInformation langDepInfo = numObj.Content as LanguageDependentInformation;

                                // A blank or whitespace TypeName is set before the lookup, so the
                                // stored row, the lookup and the link's type name all use the same
                                // value.
                                if (string.IsNullOrWhiteSpace(langDepInfo.TypeName))
                                {
                                    langDepInfo.TypeName = "0"; //Overview
                                }

                                // Follows the same reuse-or-create rule as plain information, but
                                // against the LanguageDependentInfo table, and passes TypeName as
                                // the link's extra argument.
                                int langDepInfoID = structureRepo.CheckLanguageDependentInformationInDB(langDepInfo, true);
                                if (langDepInfoID == -1)
                                {
                                    int nodeInfoID = structureRepo.GetNextFreeId(TableNames.LanguageDependentInfo.ToString(), true);
                                    langDepInfo.ID = nodeInfoID;
                                    structureRepo.SaveLanguageDependentInformation(langDepInfo);
                                    structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, langDepInfo.ID, TableNames.LanguageDependentInfo, sortNo, langDepInfo.TypeName);
                                }
                                else
                                {
                                    structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, langDepInfoID, TableNames.LanguageDependentInfo, sortNo, langDepInfo.TypeName);
                                }

                            }
                            else
                            {
                                File file = numObj.Content as File;
                                if (file != null)
                                {
                                    // Files are saved through FileRepository and linked as Node
                                    // children with CreateLink rather than CreateLinkIfNotExists.
                                    // A file ID of -1 aborts the save and rolls it back.
                                    int fileID = fileRepo.SaveFile(file, true);
                                    if (fileID == -1)
                                        throw new Exception("File not saved");

                                    structureRepo.CreateLink(groupNodeID, TableNames.Node, fileID, TableNames.Node, sortNo);
                                }
                                else
                                {
                                    throw new Exception("Type unknown");
                                }
                            }
                        }
                    }
                    // Commits only after every entry has been stored and linked, then returns the
                    // new node ID.
                    EndTransaction();

                    return groupNodeID;
                }
                catch
                {
                    // The caught exception is discarded, so callers only see -1.
                    RollBackTransaction();
                    return -1;
                }
            }
            else
            {
                // An update replaces the group's content rather than comparing it. The file nodes
                // and the group's info, language-dependent info and node links are removed, then
                // the content list is written back as in the insert branch, all in one
                // transaction.
                BeginTransaction();
                try
                {
                    // delete properties of group
                    List<int> fileIDList = fileRepo.GetFileNodeIDList(groupItem.ID, true);
                    // Each file node under the group is stripped of all its links and info links
                    // before the node itself is deleted.
                    foreach (int nodeID in fileIDList)
                    {
                        structureRepo.DeleteLinks(nodeID, true);
                        structureRepo.DeleteAllInfoLinks(nodeID, true);
                        structureRepo.DeleteAllLangDepInfoLinks(nodeID, true);
                        structureRepo.DeleteAllNodeLinks(nodeID, true);
                        structureRepo.DeleteNode(nodeID, true);
                    }

                    // group properties
                    structureRepo.DeleteAllInfoLinks(groupItem.ID, true);
                    structureRepo.DeleteAllLangDepInfoLinks(groupItem.ID, true);
                    structureRepo.DeleteAllNodeLinks(groupItem.ID, true);

                    // The group node itself is not deleted, so groupItem.ID serves as the parent
                    // for the new links and is the return value.
                    int groupNodeID = groupItem.ID;

                    // Uses the same per-type routing as the insert branch, but without the
                    // GroupDataSetLastUpdated step.
                    foreach (NumberedObject numObj in groupItem.ContentList)
                    {
                        int sortNo = numObj.SortNo;
                        if ((numObj.Content as Information) != null && !((numObj.Content as Information) is LanguageDependentInformation))
                        {
                            Information info = numObj.Content as Information;
                            int infoID = structureRepo.CheckInformationInDB(info, true);
                            if (infoID == -1)
                            {
                                int nodeInfoID = structureRepo.GetNextFreeId(TableNames.Information.ToString(), true);
                                info.ID = nodeInfoID;
                                structureRepo.SaveInformation(info);
                                structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, info.ID, TableNames.Information, sortNo);
                            }
                            else
                            {
                                structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, infoID, TableNames.Information, sortNo);
                            }
                        }
                        else
                        {
                            if (numObj.Content as LanguageDependentInformation != null)
                            {
                                LanguageDependentInformation langDepInfo = numObj.Content as LanguageDependentInformation;

                                if (string.IsNullOrWhiteSpace(langDepInfo.TypeName))
                                {
                                    langDepInfo.TypeName = "0"; //Overview
                                }

                                int langDepInfoID = structureRepo.CheckLanguageDependentInformationInDB(langDepInfo, true);
                                if (langDepInfoID == -1)
                                {
                                    int nodeInfoID = structureRepo.GetNextFreeId(TableNames.LanguageDependentInfo.ToString(), true);
                                    langDepInfo.ID = nodeInfoID;
                                    structureRepo.SaveLanguageDependentInformation(langDepInfo);
                                    structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, langDepInfo.ID, TableNames.LanguageDependentInfo, sortNo, langDepInfo.TypeName);
                                }
                                else
                                {
                                    structureRepo.CreateLinkIfNotExists(groupNodeID, TableNames.Node, langDepInfoID, TableNames.LanguageDependentInfo, sortNo, langDepInfo.TypeName);
                                }

                            }
                            else
                            {
                                File file = numObj.Content as File;
                                if (file != null)
                                {
                                    // Resets the file's ID to -1 before SaveFile, because the
                                    // group's earlier file nodes were already deleted above in
                                    // this transaction.
                                    file.ID = -1;
                                    int fileID = fileRepo.SaveFile(file, true);
                                    if (fileID == -1)
                                        throw new Exception("File not saved");

                                    structureRepo.CreateLink(groupNodeID, TableNames.Node, fileID, TableNames.Node, sortNo);
                                }
                                else
                                {
                                    throw new Exception("Type unknown");
                                }
                            }
                        }
                    }

                    EndTransaction();
                    return groupNodeID;
                }
                catch
                {
                    RollBackTransaction();
                    return -1;
                }
            }
        }

        /// <summary>
        /// Deletes the group data from the database.
        /// </summary>
        /// <param name="nodeID">node identifier</param>
        /// <param name="removeLinks">true if existing links should be removed, else false.</param>
        /// <returns>Returns true if the groups is sucessfully removed from the database, else false.</returns>
        public bool DeleteGroup(int nodeID, bool removeLinks)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // Deletes the group node and what hangs from it in one transaction. Any exception
            // rolls back and returns false.
            BeginTransaction();
            try
            {
                // The sub-node list is read before DeleteSubNodes runs, because the loop below
                // needs it to find the Catalogue2D file nodes whose links it removes.
                List<Node> nodeList = structureRepo.GetSubNodes(nodeID, true);
                structureRepo.DeleteSubNodes(nodeID, true);
                structureRepo.DeleteLinks(nodeID, true);

                structureRepo.DeleteAllNodeLinks(nodeID, true);
                structureRepo.DeleteAllInfoLinks(nodeID, true);
                structureRepo.DeleteAllLangDepInfoLinks(nodeID, true);

                foreach (Node file in nodeList.Where(node => node.Type == NodeTypes.File && node.SubType == NodeSubTypes.Catalogue2D))
                {
                    structureRepo.DeleteLinks(file.Id, true);
                }

                structureRepo.DeleteNode(nodeID, true);
                // Removes the link to node 3 that SaveGroup creates for new groups.
                structureRepo.DeleteLink(3, nodeID, TableNames.Node, true);

                // With removeLinks, DeleteNodeLinks also runs. Without it, only the deletions
                // above happen.
                if (removeLinks)
                {
                    structureRepo.DeleteNodeLinks(nodeID, true);
                }
                EndTransaction();
                return true;
            }
            catch
            {
                RollBackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Returns the product group data.
        /// </summary>
        /// <param name="groupID">group identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns product group table.</returns>
        public DataTable GetGroupTable(int groupID, int langID, bool transaction)
        {
            // Unlike the other query methods, this one returns the table without disposing it, so
            // the caller owns it and must dispose it.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Group));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, groupID));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parameters.Add(new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.GroupSortNumber));
            parameters.Add(new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)LanguageDependentInformationTypes.Name));

            // Extends the GetGroupAssignmentList query with each group's sort number. The left
            // joins keep groups that have no linked Information. The HAVING clause accepts either
            // a dial-defined GroupSortNumber row or no Information at all, in which case SortNo is
            // DBNull. Used is again the NodeLink count minus one.
            DataTable table = ExecuteDBQuery("SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used, Information.NumericContent AS SortNo\n" +
                "FROM (((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) LEFT JOIN (InformationLink LEFT JOIN Information ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID\n" +
                "GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), Information.NumericContent, Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, Information.DialDefined, Information.InformationTypeID, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "HAVING (((Node.NodeTypeID)=[NodeTypeID:]) AND ((Node.NodeSubTypeID)=[NodeSubTypeID:]) AND ((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfo.LanguageID)=[LangID:]) AND ((Information.DialDefined)=1 Or (Information.DialDefined) Is Null) AND ((Information.InformationTypeID)=[InfoType:] OR (Information.InformationTypeID) Is Null) AND ((LanguageDependentInfo.LanguageDependentInfoTypeID)=[LDIType:]));", parameters, transaction);

            return table;
        }

        /// <summary>
        /// Returns all groups of a specified node. 
        /// </summary>
        /// <param name="nodeID">node identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns group list.</returns>
        public List<Group> GetNodeGroupList(int nodeID, int langID, bool transaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();

            // When the storage is marked ForUldUsageOnly, no query runs and an empty list is
            // returned.
            if (repositoryStorage.ForUldUsageOnly)
                return new List<Group>();

            List<Group> retVal = new List<Group>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeGroup", OleDbType.Integer, (int)NodeTypes.Group));

            // Finds the direct children of nodeID that are group nodes, through NodeLink with
            // nodeID as parent. There is no ORDER BY, so the order is whatever the database
            // returns.
            using (DataTable table = ExecuteDBQuery("SELECT GroupNode.ID AS GroupNodeID\n" +
                "FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS GroupNode ON NodeLink.ChildID = GroupNode.ID\n" +
                "WHERE Node.ID=[NodeID:] AND GroupNode.NodeTypeID=[NodeTypeGroup:]", parameters, transaction))
            {

                int nrRows = table.Rows.Count;
                for (int rowIndex = 0; rowIndex < nrRows; rowIndex++)
                {
                    int groupNodeID = Convert.ToInt32(table.Rows[rowIndex]["GroupNodeID"]);

                    Group group;
                    // Each ID is loaded with GetGroup, or with GetGroupUsingFileCache when the
                    // file content cache is on. With the catalogue cache on, either may return an
                    // instance shared with other callers.
                    if (!repositoryStorage.UseFileContentCache)
                    {
                        group = GetGroup(groupNodeID, langID, transaction);
                    }
                    else
                    {
                        group = GetGroupUsingFileCache(groupNodeID, langID, transaction);
                    }

                    // GetGroup returns null only when the node row is missing, and such a null
                    // would be added to the list as it is.
                    retVal.Add(group);
                }

                return retVal;
            }
        }

        ///<summary>
        /// Returns a group list of a specified group subtype of groups.
        /// </summary> 
        /// <param name="groupSubTypeID">group node subtype identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns> Returns group list of a specified group subtype of groups.</returns>
        public List<Group> GetGroupList(int groupSubTypeID, int langID, bool transaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();

            List<Group> retVal = new List<Group>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Group));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, groupSubTypeID));

            // Selects every group node of the subtype with no language filter. langID only affects
            // the content loaded for each group.
            using (DataTable table = ExecuteDBQuery("SELECT Node.ID FROM Node\n" +
                "WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]", parameters, transaction))
            {

                int nrRows = table.Rows.Count;
                for (int rowIndex = 0; rowIndex < nrRows; rowIndex++)
                {
                    int groupNodeID = Convert.ToInt32(table.Rows[rowIndex]["ID"]);

                    Group group;
                    // Loads each ID the same way as GetNodeGroupList, but without the
                    // ForUldUsageOnly shortcut.
                    if (!repositoryStorage.UseFileContentCache)
                    {
                        group = GetGroup(groupNodeID, langID, transaction);
                    }
                    else
                    {
                        group = GetGroupUsingFileCache(groupNodeID, langID, transaction);
                    }

                    retVal.Add(group);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Builds lightweight groups from the name rows of GetGroupAssignmentList without loading
        /// any other content. Each Group gets its node ID and subtype from the Tag array and holds
        /// only its name entry, with SortNo 0. A node with several matching names yields several
        /// groups with the same ID.
        /// </summary>
        public List<Group> GetIncompleteGroupList(int groupSubTypeID, int langID, bool transaction)
        {
            List<Group> retVal = new List<Group>();
            List<LanguageDependentInformation> list = GetGroupAssignmentList(langID, groupSubTypeID, transaction);
            foreach (var group in list)
            {
                
                // Tag index 0 is the node ID and index 1 the subtype, as set in
                // GetGroupAssignmentList.
                Group grp = new Group { ID = ((int[])group.Tag)[0], NodeSubType = ((int[])group.Tag)[1] };
                NumberedObject item = new NumberedObject { Content = group, SortNo = 0 };
                grp.ContentList.Add(item);
                retVal.Add(grp);
            }

            return retVal;
        }
        /// <summary>
        /// Returns a group list of a specified group subtype of groups using the file content cache.
        /// </summary>
        /// <param name="groupSubTypeID">group node subtype identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns list of files from the specified group.</returns>
        public List<Group> GetGroupListUsingFileCache(int groupSubTypeID, int langID, bool transaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
            // Saves the current flag, forces it on for the GetGroupList call, then puts the old
            // value back, so the caller's setting is unchanged afterwards.
            bool cache = repositoryStorage.UseFileContentCache;
            repositoryStorage.UseFileContentCache = true;

            List<Group> groupList = GetGroupList(groupSubTypeID, langID, transaction);

            repositoryStorage.UseFileContentCache = cache;
            return groupList;
        }

        /// <summary>
        /// Returns the group by its identifier.
        /// </summary>
        /// <param name="groupNodeID">group node identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns group.</returns>
        public Group GetGroup(int groupNodeID, int langID, bool transaction)
        {
            // The cache key joins node ID and language: node 42 in language 7 gives "group_42_7".
            string groupItemKey = "group_" + groupNodeID.ToString() + "_" + langID.ToString();
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();

            object cachedItem;
            // With the catalogue cache on, a hit returns the shared cached instance. The key
            // includes langID, so each language has its own cached group.
            if (repositoryStorage.UseCatalogueCache && repositoryStorage.ObjectCache.TryGetItem(groupItemKey, out cachedItem))
            {
                // A hit skips all queries and ignores UseFileContentCache, so the cached group
                // keeps whichever file list it was built with.
                Group group = (Group)cachedItem;

                // Increase Read cache hit
                repositoryStorage.ObjectCacheStats[0]++;

                return group;
            }

            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            Group retVal = new Group();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, groupNodeID));

            // Only the subtype is read from the node row. A missing row makes the method return
            // null without caching anything.
            using (DataTable table = ExecuteDBQuery("SELECT Node.NodeSubTypeID\n" +
                "FROM Node\n" +
                "WHERE Node.ID=[NodeID:]", parameters, transaction))
            {
                int groupNodeSubTypeID;
                if (table.Rows.Count > 0)
                {
                    // This is a direct unboxing to int, so the column must come back as Int32.
                    groupNodeSubTypeID = (int)table.Rows[0]["NodeSubTypeID"];
                }
                else
                {
                    return null;
                }

                retVal.NodeType = (int)NodeTypes.Group;
                retVal.ID = groupNodeID;
                retVal.NodeSubType = groupNodeSubTypeID;

                // The content list holds language-dependent entries first, then information, then
                // files. No sorting across the three lists is done here.
                List<NumberedObject> langDepInfoList = structureRepo.GetLanguageDependentInformationListWithSortNo(groupNodeID, langID, transaction);
                List<NumberedObject> infoList = structureRepo.GetInformationListWithSortNo(groupNodeID, transaction);

                List<NumberedObject> fileList;

                if (!repositoryStorage.UseFileContentCache)
                {
                    fileList = fileRepo.GetFileListWithSortNo(groupNodeID, transaction);
                }
                else
                {
                    fileList = fileRepo.GetFileListWithSortNoUsingCache(groupNodeID, transaction);
                }

                retVal.ContentList.AddRange(langDepInfoList);
                retVal.ContentList.AddRange(infoList);
                retVal.ContentList.AddRange(fileList);

                // Only freshly built groups are added, and only when the catalogue cache is on.
                // Later reads with the same key return this same object.
                if (repositoryStorage.UseCatalogueCache)
                {
                    repositoryStorage.ObjectCache.Add(groupItemKey, retVal);

                    // Increase Read cache miss
                    repositoryStorage.ObjectCacheStats[1]++;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Returns the group by its identifier using the file content cache.
        /// </summary>
        /// <param name="groupNodeID">group node identifier</param>
        /// <param name="langID">language identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        /// <returns>Returns group.</returns>
        public Group GetGroupUsingFileCache(int groupNodeID, int langID, bool transaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
            bool cache = repositoryStorage.UseFileContentCache;
            // Applies the save, force and restore pattern of GetGroupListUsingFileCache to a
            // single GetGroup call. On a catalogue cache hit the flag has no effect.
            repositoryStorage.UseFileContentCache = true;
            Group group = GetGroup(groupNodeID, langID, transaction);

            repositoryStorage.UseFileContentCache = cache;
            return group;
        }

        /// <summary>
        /// Deletes all group links in the database of a specified parent node.
        /// </summary>
        /// <param name="parentID">parent identifier</param>
        /// <param name="transaction">true if transaction, else false</param>
        public void DeleteAllGroupLinks(int parentID, bool transaction)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // Passes the Group node type to StructureRepository as the child node type, with
            // parentID as the parent.
            structureRepo.DeleteNodeLinkByChildNodeType(parentID, (int)NodeTypes.Group, transaction);
        }
    }
}
