using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// The generic layer of the database: nodes (Node), their links (NodeLink to nodes,
    /// InformationLink to informations, LanguageDependentInfoLink to language-dependent
    /// informations, Link to rows of any other table) and the informations themselves.
    /// Informations and language-dependent informations are shared: saving links an equal row that
    /// exists, else writes a new one; rows that no link uses are removed by CleanUpUnusedInfos.
    /// </summary>
    internal class StructureRepository : DataRepository
    {
        /// <summary>
        /// Nodes up to this id are the fixed top nodes, which have no parent.
        /// </summary>
        private const int LastReservedNodeId = 10;

        private const string OtherTableLink = "Link";
        private const string LdiLink = "LanguageDependentInfoLink";

        public StructureRepository(DBI dbi) : base(dbi)
        {
        }

        #region Nodes

        /// <summary>
        /// Writes a new node with the next free id and returns that id, or −1.
        /// </summary>
        public int CreateNewNode(int nodeType, int nodeSubType, string label, bool transaction)
        {
            int id = GetNextFreeId("Node", transaction);
            int inserted = NonQuery("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES ([ID:], [NodeTypeID:], [NodeSubTypeID:], [NodeLabel:])", transaction,
                Int("ID", id), Int("NodeTypeID", nodeType), Int("NodeSubTypeID", nodeSubType), Text("NodeLabel", label));
            return inserted == 1 ? id : -1;
        }

        public int CreateNewNode(NodeTypes nodeType, int nodeSubType, string label, bool transaction) => CreateNewNode((int)nodeType, nodeSubType, label, transaction);

        /// <summary>
        /// Checks that the node exists with this type and subtype (−1: any subtype) and, with
        /// <paramref name="checkDeleted"/>, that it is not marked deleted.
        /// </summary>
        public DBA.NodeResult AssertNodeInDB(int id, int nodeType, int nodeSubType, bool checkDeleted, bool transaction)
        {
            using (DataTable table = Query("SELECT NodeTypeID, NodeSubTypeID FROM Node WHERE ID = [ID:]", transaction, Int("ID", id)))
            {
                if (table.Rows.Count == 0)
                {
                    return DBA.NodeResult.NodeNotFound;
                }

                DataRow row = table.Rows[0];
                if (ToInt(row["NodeTypeID"]) != nodeType || (nodeSubType != -1 && ToInt(row["NodeSubTypeID"]) != nodeSubType))
                {
                    return DBA.NodeResult.WrongNodeType;
                }
            }

            return checkDeleted && IsNodeMarkedDeleted(id, transaction) ? DBA.NodeResult.NodeMarkedDeleted : DBA.NodeResult.Success;
        }

        public DBA.NodeResult AssertNodeInDB(int id, NodeTypes nodeType, int nodeSubType, bool checkDeleted, bool transaction)
        {
            return AssertNodeInDB(id, (int)nodeType, nodeSubType, checkDeleted, transaction);
        }

        /// <summary>
        /// Whether the node is linked to the status information "deleted".
        /// </summary>
        public bool IsNodeMarkedDeleted(int id, bool transaction)
        {
            using (DataTable table = Query("SELECT InformationLink.ParentID FROM InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID " +
                                           "WHERE InformationLink.ParentID = [NodeID:] AND Information.DialDefined = [DialDefined:] AND Information.InformationTypeID = [InformationTypeID:] AND Information.Content = [Content:]", transaction,
                Int("NodeID", id), Int("DialDefined", 1), Int("InformationTypeID", (int)InformationTypes.Status), Text("Content", Convert.ToString((int)StatusInfoTypes.Deleted))))
            {
                return table.Rows.Count > 0;
            }
        }

        /// <summary>
        /// The node's type id, or −1 if there is no such node.
        /// </summary>
        public int GetNodeTypeId(int id, bool transaction) => NodeColumn(id, "NodeTypeID", transaction);

        public int GetNodeSubTypeId(int id, bool transaction) => NodeColumn(id, "NodeSubTypeID", transaction);

        public int GetNoNodesByType(NodeTypes nodeType, bool transaction)
        {
            using (DataTable table = Query("SELECT Count(ID) AS NoNodes FROM Node WHERE NodeTypeID = [NodeTypeID:]", transaction, Int("NodeTypeID", (int)nodeType)))
            {
                return ToInt(table.Rows[0][0]);
            }
        }

        /// <summary>
        /// The children of a node, in the links' sort order.
        /// </summary>
        public List<Node> GetSubNodes(int id, bool transaction) => SubNodes(id, null, null, transaction);

        public List<Node> GetSubNodes(int id, int nodeType, bool transaction) => SubNodes(id, nodeType, null, transaction);

        public List<Node> GetSubNodes(int id, NodeTypes nodeType, bool transaction) => SubNodes(id, (int)nodeType, null, transaction);

        public List<Node> GetSubNodes(int id, NodeTypes nodeType, int nodeSubType, bool transaction) => SubNodes(id, (int)nodeType, nodeSubType, transaction);

        /// <summary>
        /// The parents of a node.
        /// </summary>
        public List<Node> GetTopNodes(int id, bool transaction)
        {
            return Nodes("SELECT Node.ID, Node.NodeTypeID, Node.NodeSubTypeID FROM NodeLink INNER JOIN Node ON NodeLink.ParentID = Node.ID WHERE NodeLink.ChildID = [ChildID:] ORDER BY Node.ID",
                transaction, Int("ChildID", id));
        }

        /// <summary>
        /// Removes the node row only; its links stay.
        /// </summary>
        public void DeleteNode(int id, bool transaction)
        {
            NonQuery("DELETE FROM Node WHERE ID = [ID:]", transaction, Int("ID", id));
        }

        /// <summary>
        /// Unlinks the node's children and removes, recursively, each child that no other node
        /// links to, with its own links.
        /// </summary>
        public void DeleteSubNodes(int id, bool transaction)
        {
            foreach (Node node in GetSubNodes(id, transaction))
            {
                DeleteLink(id, node.Id, TableNames.Node, transaction);
                using (DataTable parents = Query("SELECT Count(ParentID) AS Parents FROM NodeLink WHERE ChildID = [ChildID:]", transaction, Int("ChildID", node.Id)))
                {
                    if (ToInt(parents.Rows[0][0]) == 0)
                    {
                        DeleteSubNodes(node.Id, transaction);
                        RemoveNode(node.Id, transaction);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the nodes that no node links to (except the top nodes), with their links, until
        /// none is left; children that lose their last parent this way go too.
        /// </summary>
        public void CleanUpDatabase(bool transaction)
        {
            List<int> orphans;
            while ((orphans = Ids("SELECT Node.ID FROM Node LEFT JOIN NodeLink ON Node.ID = NodeLink.ChildID WHERE Node.ID > [LastReservedID:] AND NodeLink.ChildID Is Null",
                       transaction, Int("LastReservedID", LastReservedNodeId))).Count > 0)
            {
                orphans.ForEach(id => RemoveNode(id, transaction));
            }
        }

        /// <summary>
        /// Removes the informations and language-dependent informations that nothing links to (a
        /// mounting type mapping counts as a link).
        /// </summary>
        public void CleanUpUnusedInfos(bool transaction)
        {
            NonQuery("DELETE FROM Information WHERE ID NOT IN (SELECT ChildID FROM InformationLink)", transaction);
            NonQuery("DELETE FROM LanguageDependentInfo WHERE ID NOT IN (SELECT ChildID FROM LanguageDependentInfoLink) " +
                     "AND ID NOT IN (SELECT LanguageDependentInfoID FROM MountingTypeMapping WHERE LanguageDependentInfoID Is Not Null)", transaction);
        }

        #endregion

        #region Links

        public void CreateLink(int parentId, TableNames parentTable, int childId, TableNames childTable, int sortNo = 0, bool transaction = true)
        {
            InsertLink(parentId, parentTable, childId, childTable, sortNo, null, transaction);
        }

        public void CreateLinkIfNotExists(int parentId, TableNames parentTable, int childId, TableNames childTable, int sortNo = 0, bool transaction = true)
        {
            CreateLinkIfNotExists(parentId, parentTable, childId, childTable, sortNo, null, transaction);
        }

        public void CreateLinkIfNotExists(int parentId, TableNames parentTable, int childId, TableNames childTable, string typeName)
        {
            CreateLinkIfNotExists(parentId, parentTable, childId, childTable, 0, typeName);
        }

        /// <param name="typeName">Kept on a link to a language-dependent information; a link with another type name is another link.</param>
        public void CreateLinkIfNotExists(int parentId, TableNames parentTable, int childId, TableNames childTable, int sortNo, string typeName, bool transaction = true)
        {
            var (table, condition, parameters) = LinkWhere(parentId, childId, childTable, typeName);
            using (DataTable links = Query("SELECT ParentID FROM " + table + " WHERE " + condition, transaction, parameters))
            {
                if (links.Rows.Count == 0)
                {
                    InsertLink(parentId, parentTable, childId, childTable, sortNo, typeName, transaction);
                }
            }
        }

        public bool CheckLinkInDb(int parentId, TableNames parentTable, int childId, TableNames childTable, bool transaction)
        {
            var (table, condition, parameters) = LinkWhere(parentId, childId, childTable, null);
            using (DataTable links = Query("SELECT ParentID FROM " + table + " WHERE " + condition, transaction, parameters))
            {
                return links.Rows.Count > 0;
            }
        }

        public void DeleteLink(int parentId, TableNames parentTable, int childId, TableNames childTable, bool transaction)
        {
            DeleteLink(parentId, childId, childTable, transaction);
        }

        /// <param name="childTable">The table of the child, which chooses the link table.</param>
        public void DeleteLink(int parentId, int childId, TableNames childTable, bool transaction)
        {
            var (table, condition, parameters) = LinkWhere(parentId, childId, childTable, null);
            NonQuery("DELETE FROM " + table + " WHERE " + condition, transaction, parameters);
        }

        /// <summary>
        /// Removes the node's links to rows of other tables (Link).
        /// </summary>
        public void DeleteLinks(int id, bool transaction) => DeleteChildLinks(OtherTableLink, id, transaction);

        /// <summary>
        /// Removes the node's links to its child nodes.
        /// </summary>
        public void DeleteAllNodeLinks(int id, bool transaction) => DeleteChildLinks("NodeLink", id, transaction);

        public void DeleteAllInfoLinks(int id, bool transaction) => DeleteChildLinks("InformationLink", id, transaction);

        public void DeleteAllLangDepInfoLinks(int id, bool transaction) => DeleteChildLinks(LdiLink, id, transaction);

        /// <summary>
        /// Removes every node link of the node, to its parents and to its children.
        /// </summary>
        public void DeleteNodeLinks(int id, bool transaction)
        {
            NonQuery("DELETE FROM NodeLink WHERE ParentID = [ParentID:] OR ChildID = [ChildID:]", transaction, Int("ParentID", id), Int("ChildID", id));
        }

        /// <summary>
        /// Removes the node's links to children of one table (a TableNames value).
        /// </summary>
        public void DeleteLinkByChildType(int parentId, int childTable, bool transaction) => DeleteLinkByChildType(parentId, (TableNames)childTable, transaction);

        public void DeleteLinkByChildType(int parentId, TableNames childTable, bool transaction)
        {
            string table = LinkTable(childTable);
            if (table == OtherTableLink)
            {
                NonQuery("DELETE FROM Link WHERE ParentID = [ParentID:] AND ChildTableNameID = [ChildTableNameID:]", transaction, Int("ParentID", parentId), Int("ChildTableNameID", (int)childTable));
            }
            else
            {
                DeleteChildLinks(table, parentId, transaction);
            }
        }

        /// <summary>
        /// Removes the node's links to child nodes of one type (and subtype).
        /// </summary>
        public void DeleteNodeLinkByChildNodeType(int parentId, int childNodeType, bool transaction)
        {
            SubNodes(parentId, childNodeType, null, transaction).ForEach(node => DeleteLink(parentId, node.Id, TableNames.Node, transaction));
        }

        public void DeleteNodeLinkByChildNodeType(int parentId, int childNodeType, int childNodeSubType, bool transaction)
        {
            SubNodes(parentId, childNodeType, childNodeSubType, transaction).ForEach(node => DeleteLink(parentId, node.Id, TableNames.Node, transaction));
        }

        #endregion

        #region Informations

        /// <summary>
        /// The largest id of the table plus one (1 for an empty table).
        /// </summary>
        public int GetNextFreeId(string table, bool transaction = true) => GetNextFreeId(table, "ID", transaction);

        public int GetNextFreeId(string table, string idColumn, bool transaction) => NextId("SELECT Max(" + idColumn + ") AS MaxID FROM " + table, transaction);

        /// <summary>
        /// The next free id among the rows of one DialDefined value, for tables whose user-defined
        /// and predefined rows have separate id ranges.
        /// </summary>
        public int GetNextFreeId(string table, int dialDefined, bool transaction)
        {
            return NextId("SELECT Max(ID) AS MaxID FROM " + table + " WHERE DialDefined = [DialDefined:]", transaction, Int("DialDefined", dialDefined));
        }

        /// <summary>
        /// The id of a stored information equal to this one, or −1.
        /// </summary>
        public int CheckInformationInDB(Information information, bool transaction)
        {
            List<int> ids = Ids("SELECT ID FROM Information WHERE DialDefined = [DialDefined:] AND InformationTypeID = [InformationTypeID:] AND Content = [Content:] AND NumericContent = [NumericContent:]", transaction,
                Int("DialDefined", information.DialDefined), Int("InformationTypeID", information.InformationTypeID), Text("Content", information.Content),
                new OleDatabaseCommandParameter("NumericContent", OleDbType.Double, information.NumericContent));
            return ids.Count > 0 ? ids[0] : -1;
        }

        /// <summary>
        /// The id of a stored language-dependent information with this content in its language
        /// and, if its translations are to be saved, with the same translations; or −1.
        /// </summary>
        public int CheckLanguageDependentInformationInDB(LanguageDependentInformation information, bool transaction)
        {
            List<int> ids = Ids("SELECT ID FROM LanguageDependentInfo WHERE LanguageID = [LangID:] AND DialDefined = [DialDefined:] AND LanguageDependentInfoTypeID = [TypeID:] AND Content = [Content:]", transaction,
                Int("LangID", information.LangID), Int("DialDefined", information.DialDefined), Int("TypeID", information.InformationTypeID), Text("Content", information.Content));
            foreach (int id in ids)
            {
                if (!information.SaveTranslations)
                {
                    return id;
                }

                Dictionary<int, string> stored = GetLanguageDependentInformation(id, information.LangID, transaction).Translations;
                if (stored.Count == information.Translations.Count && !stored.Except(information.Translations).Any())
                {
                    return id;
                }
            }

            return -1;
        }

        /// <summary>
        /// A new UpdateGUID information with the next free id, not yet saved.
        /// </summary>
        public Information CreateUpdateGuid(bool transaction)
        {
            return new Information
            {
                ID = GetNextFreeId("Information", transaction),
                DialDefined = 1,
                InformationTypeID = (int)InformationType.UpdateGUID,
                Content = Guid.NewGuid().ToString()
            };
        }

        /// <summary>
        /// Writes the information as a new row under its id.
        /// </summary>
        public bool SaveInformation(Information information, bool transaction = true)
        {
            return NonQuery("INSERT INTO Information (ID, DialDefined, InformationTypeID, Content, NumericContent) VALUES ([ID:], [DialDefined:], [InformationTypeID:], [Content:], [NumericContent:])", transaction,
                Int("ID", information.ID), Int("DialDefined", information.DialDefined), Int("InformationTypeID", information.InformationTypeID), Text("Content", information.Content),
                new OleDatabaseCommandParameter("NumericContent", OleDbType.Double, information.NumericContent)) == 1;
        }

        /// <summary>
        /// Links each of the object's informations to its node: an equal stored one, else a new row.
        /// The informations get the ids they are stored under.
        /// </summary>
        public void SaveInformationList(BasicObject owner, bool transaction)
        {
            foreach (Information information in owner.Infos)
            {
                int id = CheckInformationInDB(information, transaction);
                if (id == -1)
                {
                    information.ID = GetNextFreeId("Information", transaction);
                    SaveInformation(information, transaction);
                }
                else
                {
                    information.ID = id;
                }

                CreateLinkIfNotExists(owner.ID, TableNames.Node, information.ID, TableNames.Information, 0, transaction);
            }
        }

        /// <summary>
        /// Links each of the object's language-dependent informations to its node, as
        /// <see cref="SaveInformationList"/> does, with its type name on the link.
        /// </summary>
        public void SaveLangDepInfoList(BasicObject owner, bool transaction)
        {
            foreach (LanguageDependentInformation information in owner.LangDepInfos)
            {
                int id = CheckLanguageDependentInformationInDB(information, transaction);
                if (id == -1)
                {
                    information.ID = GetNextFreeId("LanguageDependentInfo", transaction);
                    SaveLanguageDependentInformation(information, transaction);
                }
                else
                {
                    information.ID = id;
                }

                CreateLinkIfNotExists(owner.ID, TableNames.Node, information.ID, TableNames.LanguageDependentInfo, 0, information.TypeName, transaction);
            }
        }

        /// <summary>
        /// Writes the content in its language and, if SaveTranslations is set, the translations:
        /// each as a new row, or over the row of the same id and language.
        /// </summary>
        public bool SaveLanguageDependentInformation(LanguageDependentInformation information, bool transaction = true)
        {
            WriteLdiRow(information, information.LangID, information.Content, transaction);
            SaveTranslations(information, transaction);
            return true;
        }

        /// <summary>
        /// Overwrites the stored content (and, if SaveTranslations is set, the translations); false if
        /// there is no row of this id and language.
        /// </summary>
        public bool UpdateLanguageDependentInfo(LanguageDependentInformation information, bool transaction = true)
        {
            if (UpdateLdiRow(information, information.LangID, information.Content, transaction) == 0)
            {
                return false;
            }

            SaveTranslations(information, transaction);
            return true;
        }

        /// <summary>
        /// One language-dependent information with its content in the language (else in language
        /// 0, else any) and its other languages as translations.
        /// </summary>
        public LanguageDependentInformation GetLanguageDependentInformation(int id, int languageId, bool transaction)
        {
            using (DataTable table = Query("SELECT ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content FROM LanguageDependentInfo WHERE ID = [ID:]", transaction, Int("ID", id)))
            {
                return ToLdi(id, languageId, table.Rows.Cast<DataRow>().ToList());
            }
        }

        /// <summary>
        /// Removes these language-dependent informations in all languages.
        /// </summary>
        public void DeleteLangDepInformation(List<int> ids, bool transaction)
        {
            ids.ForEach(id => NonQuery("DELETE FROM LanguageDependentInfo WHERE ID = [ID:]", transaction, Int("ID", id)));
        }

        public List<Information> GetInformationList(int nodeId, bool transaction) => LinkedInformations(nodeId, transaction).Select(x => x.Information).ToList();

        public List<NumberedObject> GetInformationListWithSortNo(int nodeId, bool transaction)
        {
            return LinkedInformations(nodeId, transaction).Select(x => new NumberedObject { Content = x.Information, SortNo = x.SortNo }).ToList();
        }

        /// <summary>
        /// The node's language-dependent informations, one per link (see <see cref="GetLanguageDependentInformation"/>).
        /// </summary>
        public List<LanguageDependentInformation> GetLanguageDependentInformationList(int nodeId, int languageId, bool transaction)
        {
            return LinkedLdis(nodeId, languageId, transaction).Select(x => x.Information).ToList();
        }

        public List<NumberedObject> GetLanguageDependentInformationListWithSortNo(int nodeId, int languageId, bool transaction)
        {
            return LinkedLdis(nodeId, languageId, transaction).Select(x => new NumberedObject { Content = x.Information, SortNo = x.SortNo }).ToList();
        }

        /// <summary>
        /// The nodes linked to a stored information of this type and content.
        /// </summary>
        public List<int> GetNodeIdsWithInformation(Information information, bool transaction)
        {
            return Ids("SELECT DISTINCT InformationLink.ParentID FROM InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID " +
                       "WHERE Information.DialDefined = [DialDefined:] AND Information.InformationTypeID = [InformationTypeID:] AND Information.Content = [Content:]", transaction,
                Int("DialDefined", information.DialDefined), Int("InformationTypeID", information.InformationTypeID), Text("Content", information.Content));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The table that holds links to rows of <paramref name="childTable"/>.
        /// </summary>
        private static string LinkTable(TableNames childTable)
        {
            if (childTable == TableNames.Information)
            {
                return "InformationLink";
            }

            if (childTable == TableNames.LanguageDependentInfo)
            {
                return LdiLink;
            }

            bool node = childTable == TableNames.Node || childTable == TableNames.NodeBase || childTable == TableNames.Region ||
                        childTable == TableNames.Product || childTable == TableNames.Attributes;
            return node ? "NodeLink" : OtherTableLink;
        }

        /// <summary>
        /// The link table and the condition (with its parameters) selecting the link between parent
        /// and child: in Link also by the child's table, in LanguageDependentInfoLink also by a
        /// type name that is given.
        /// </summary>
        private static (string Table, string Condition, OleDatabaseCommandParameter[] Parameters) LinkWhere(int parentId, int childId, TableNames childTable, string typeName)
        {
            string table = LinkTable(childTable);
            var parameters = new List<OleDatabaseCommandParameter> { Int("ParentID", parentId), Int("ChildID", childId) };
            string condition = "ParentID = [ParentID:] AND ChildID = [ChildID:]";
            if (table == OtherTableLink)
            {
                condition += " AND ChildTableNameID = [ChildTableNameID:]";
                parameters.Add(Int("ChildTableNameID", (int)childTable));
            }
            else if (table == LdiLink && typeName != null)
            {
                condition += " AND TypeName = [TypeName:]";
                parameters.Add(Text("TypeName", typeName));
            }

            return (table, condition, parameters.ToArray());
        }

        /// <summary>
        /// Writes a link; a link to a row of another table (Link) has no sort number.
        /// </summary>
        private void InsertLink(int parentId, TableNames parentTable, int childId, TableNames childTable, int sortNo, string typeName, bool transaction)
        {
            string table = LinkTable(childTable);
            if (table == OtherTableLink)
            {
                NonQuery("INSERT INTO Link (ParentID, ParentTableNameID, ChildID, ChildTableNameID) VALUES ([ParentID:], [ParentTableNameID:], [ChildID:], [ChildTableNameID:])", transaction,
                    Int("ParentID", parentId), Int("ParentTableNameID", (int)parentTable), Int("ChildID", childId), Int("ChildTableNameID", (int)childTable));
            }
            else if (table == LdiLink)
            {
                NonQuery("INSERT INTO LanguageDependentInfoLink (ParentID, ChildID, SortNo, TypeName) VALUES ([ParentID:], [ChildID:], [SortNo:], [TypeName:])", transaction,
                    Int("ParentID", parentId), Int("ChildID", childId), Int("SortNo", sortNo), new OleDatabaseCommandParameter("TypeName", OleDbType.VarWChar, (object)typeName ?? DBNull.Value));
            }
            else
            {
                NonQuery("INSERT INTO " + table + " (ParentID, ChildID, SortNo) VALUES ([ParentID:], [ChildID:], [SortNo:])", transaction,
                    Int("ParentID", parentId), Int("ChildID", childId), Int("SortNo", sortNo));
            }
        }

        private void DeleteChildLinks(string linkTable, int parentId, bool transaction)
        {
            NonQuery("DELETE FROM " + linkTable + " WHERE ParentID = [ParentID:]", transaction, Int("ParentID", parentId));
        }

        /// <summary>
        /// Removes a node that has no parent left, with its links to children of every kind.
        /// </summary>
        private void RemoveNode(int id, bool transaction)
        {
            foreach (string linkTable in new[] { "NodeLink", "InformationLink", LdiLink, OtherTableLink })
            {
                DeleteChildLinks(linkTable, id, transaction);
            }

            DeleteNode(id, transaction);
        }

        private List<Node> SubNodes(int id, int? nodeType, int? nodeSubType, bool transaction)
        {
            string sql = "SELECT Node.ID, Node.NodeTypeID, Node.NodeSubTypeID FROM NodeLink INNER JOIN Node ON NodeLink.ChildID = Node.ID WHERE NodeLink.ParentID = [ParentID:]";
            var parameters = new List<OleDatabaseCommandParameter> { Int("ParentID", id) };
            if (nodeType.HasValue)
            {
                sql += " AND Node.NodeTypeID = [NodeTypeID:]";
                parameters.Add(Int("NodeTypeID", nodeType.Value));
            }

            if (nodeSubType.HasValue)
            {
                sql += " AND Node.NodeSubTypeID = [NodeSubTypeID:]";
                parameters.Add(Int("NodeSubTypeID", nodeSubType.Value));
            }

            return Nodes(sql + " ORDER BY NodeLink.SortNo, Node.ID", transaction, parameters.ToArray());
        }

        private List<Node> Nodes(string sql, bool transaction, params OleDatabaseCommandParameter[] parameters)
        {
            using (DataTable table = Query(sql, transaction, parameters))
            {
                return table.Rows.Cast<DataRow>()
                    .Select(row => new Node(ToInt(row["ID"]), (NodeTypes)ToInt(row["NodeTypeID"]), (NodeSubTypes)ToInt(row["NodeSubTypeID"])))
                    .ToList();
            }
        }

        private int NodeColumn(int id, string column, bool transaction)
        {
            using (DataTable table = Query("SELECT " + column + " FROM Node WHERE ID = [ID:]", transaction, Int("ID", id)))
            {
                return table.Rows.Count > 0 ? ToInt(table.Rows[0][0]) : -1;
            }
        }

        private int NextId(string sql, bool transaction, params OleDatabaseCommandParameter[] parameters)
        {
            using (DataTable table = Query(sql, transaction, parameters))
            {
                return ToInt(table.Rows[0][0]) + 1;
            }
        }

        private List<(Information Information, int SortNo)> LinkedInformations(int nodeId, bool transaction)
        {
            using (DataTable table = Query("SELECT Information.ID, Information.DialDefined, Information.InformationTypeID, Information.Content, Information.NumericContent, InformationLink.SortNo " +
                                           "FROM InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID WHERE InformationLink.ParentID = [NodeID:] ORDER BY InformationLink.SortNo, Information.ID",
                transaction, Int("NodeID", nodeId)))
            {
                return table.Rows.Cast<DataRow>().Select(row => (new Information
                {
                    ID = ToInt(row["ID"]),
                    DialDefined = ToInt(row["DialDefined"]),
                    InformationTypeID = ToInt(row["InformationTypeID"]),
                    Content = Convert.ToString(row["Content"]),
                    NumericContent = row["NumericContent"] == DBNull.Value ? 0 : Convert.ToDouble(row["NumericContent"])
                }, ToInt(row["SortNo"]))).ToList();
            }
        }

        /// <summary>
        /// One language-dependent information per link of the node, with the link's type name.
        /// </summary>
        private List<(LanguageDependentInformation Information, int SortNo)> LinkedLdis(int nodeId, int languageId, bool transaction)
        {
            using (DataTable table = Query("SELECT LanguageDependentInfo.ID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.Content, " +
                                           "LanguageDependentInfoLink.TypeName, LanguageDependentInfoLink.SortNo FROM LanguageDependentInfoLink INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID " +
                                           "WHERE LanguageDependentInfoLink.ParentID = [NodeID:] ORDER BY LanguageDependentInfoLink.SortNo, LanguageDependentInfo.ID", transaction, Int("NodeID", nodeId)))
            {
                return table.Rows.Cast<DataRow>()
                    .GroupBy(row => (Id: ToInt(row["ID"]), TypeName: row["TypeName"] as string, SortNo: ToInt(row["SortNo"])))
                    .Select(link =>
                    {
                        LanguageDependentInformation ldi = ToLdi(link.Key.Id, languageId, link.ToList());
                        ldi.TypeName = link.Key.TypeName;
                        return (ldi, link.Key.SortNo);
                    })
                    .ToList();
            }
        }

        private static LanguageDependentInformation ToLdi(int id, int languageId, List<DataRow> rows)
        {
            var ldi = new LanguageDependentInformation { ID = id, LangID = languageId };
            DataRow main = rows.FirstOrDefault(row => ToInt(row["LanguageID"]) == languageId) ?? rows.FirstOrDefault(row => ToInt(row["LanguageID"]) == 0) ?? rows.FirstOrDefault();
            foreach (DataRow row in rows)
            {
                if (row != main)
                {
                    ldi.Translations[ToInt(row["LanguageID"])] = Convert.ToString(row["Content"]);
                    continue;
                }

                ldi.LangID = ToInt(row["LanguageID"]);
                ldi.DialDefined = ToInt(row["DialDefined"]);
                ldi.InformationTypeID = ToInt(row["LanguageDependentInfoTypeID"]);
                ldi.Content = Convert.ToString(row["Content"]);
            }

            return ldi;
        }

        private int UpdateLdiRow(LanguageDependentInformation information, int languageId, string content, bool transaction)
        {
            return NonQuery("UPDATE LanguageDependentInfo SET DialDefined = [DialDefined:], LanguageDependentInfoTypeID = [TypeID:], Content = [Content:] WHERE ID = [ID:] AND LanguageID = [LangID:]", transaction,
                Int("DialDefined", information.DialDefined), Int("TypeID", information.InformationTypeID), Text("Content", content), Int("ID", information.ID), Int("LangID", languageId));
        }

        /// <summary>
        /// Overwrites the row of the information's id in this language, or writes it.
        /// </summary>
        private void WriteLdiRow(LanguageDependentInformation information, int languageId, string content, bool transaction)
        {
            if (UpdateLdiRow(information, languageId, content, transaction) > 0)
            {
                return;
            }

            NonQuery("INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content) VALUES ([ID:], [LangID:], [DialDefined:], [TypeID:], [Content:])", transaction,
                Int("ID", information.ID), Int("LangID", languageId), Int("DialDefined", information.DialDefined), Int("TypeID", information.InformationTypeID), Text("Content", content));
        }

        private void SaveTranslations(LanguageDependentInformation information, bool transaction)
        {
            if (!information.SaveTranslations)
            {
                return;
            }

            foreach (KeyValuePair<int, string> translation in information.Translations)
            {
                WriteLdiRow(information, translation.Key, translation.Value, transaction);
            }
        }

        private List<int> Ids(string sql, bool transaction, params OleDatabaseCommandParameter[] parameters)
        {
            using (DataTable table = Query(sql, transaction, parameters))
            {
                return table.Rows.Cast<DataRow>().Select(row => ToInt(row[0])).ToList();
            }
        }

        private DataTable Query(string sql, bool transaction, params OleDatabaseCommandParameter[] parameters)
        {
            return ExecuteDBQuery(sql, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(parameters.ToList()), transaction);
        }

        private int NonQuery(string sql, bool transaction, params OleDatabaseCommandParameter[] parameters)
        {
            return ExecuteDBNonQuery(sql, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(parameters.ToList()), transaction);
        }

        private static OleDatabaseCommandParameter Int(string name, int value) => new OleDatabaseCommandParameter(name, OleDbType.Integer, value);

        private static OleDatabaseCommandParameter Text(string name, string value) => new OleDatabaseCommandParameter(name, OleDbType.VarWChar, value ?? string.Empty);

        private static int ToInt(object value) => value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);

        #endregion
    }
}
