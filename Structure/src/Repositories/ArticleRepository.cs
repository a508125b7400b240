/*
 * Reads and writes article records in an OLE DB database through the inherited ExecuteDBQuery and
 * ExecuteDBNonQuery, binding values to named placeholders written as [Name:] in the SQL. Articles
 * are Node rows tied through Link to an Article row, through LanguageDependentInfoLink to text
 * rows, and through _ArticleStatus to a bit-mask status, which most readers filter in memory after
 * the query returns. SaveSimpleLuminaire drives the other repositories resolved from Locator
 * between this repository's BeginTransaction and EndTransaction, and rolls back and rethrows on
 * any exception. The readers share state through the RepositoryStorage singleton: wrappers switch
 * its flags around GetSimpleLuminaire, and TempIdTable, reset at the start of each load or save,
 * is read at the end to join child geometries to their parents.
 */
namespace Structure.Repositories
{
    using Dial.Data.OleDatabases;
    using Dial.IO;
    using DBStructureComparer;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Text.RegularExpressions;
    using StructureEnums;
    using OleDatabaseCommandParameterCollection = Dial.Data.OleDatabases.OleDatabaseCommandParameterCollection<Dial.Data.OleDatabases.OleDatabaseCommandParameter>;
    using File = Structure.File;
    using Group = Structure.Group;
    using Region = Structure.Region;

    /// <summary>
    /// Database connection class for LUVILUM data - Articles
    /// </summary>
    internal class ArticleRepository : DataRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleRepository"/> class.
        /// </summary>
        /// <param name="dbi">DialuxDataBaseInterface object no save the database path</param>
        public ArticleRepository(DBI dbi)
            : base(dbi)
        {
            // constructor
        }

        /// <summary>
        /// Checks whether an article exists with the internal identifire
        /// </summary>
        /// <param name="identifier">internal identifier</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>if identifier is unique</returns>
        public bool CheckIdentifier(string identifier, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("Identifier", OleDbType.VarWChar, identifier));
            // The query only needs to know whether any row exists, so it selects the identifier
            // column alone and the row count decides the result.
            using (var table = this.ExecuteDBQuery("SELECT Article.InternalIdentifier FROM Article WHERE Article.InternalIdentifier=[Identifier:]", paraList, transaction))
            {
                // True means no Article row carries this identifier yet, so a caller can take true
                // as "free to use" and false as "already taken".
                return table.Rows.Count <= 0;
            }
        }

        /// <summary>
        /// sums the art ID by identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public int GetArticleIDByIdentifier(string identifier, bool transaction)
        {
            // Returns Article.ID, the key of the Article table row, not the Node ID that other
            // methods here take as articleID or nodeID.
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("Identifier", OleDbType.VarWChar, identifier));
            using (var table = this.ExecuteDBQuery("SELECT Article.ID FROM Article WHERE Article.InternalIdentifier=[Identifier:]", paraList, transaction))
            {
                if (table.Rows.Count > 0)
                {
                    // If several Article rows share the identifier, only the first row the
                    // database returns is used; the query has no ORDER BY, so which one that is is
                    // not fixed.
                    return Convert.ToInt32(table.Rows[0]["ID"]);
                }
                else
                {
                    // -1 is the not-found result; callers must test for it before using the value
                    // as a key.
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns list of Items with article descriptions
        /// </summary>
        /// <param name="langID">language of information</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>list of articles(id + description)</returns>
        public List<Item> GetArticleDescriptionList(int langID, bool transaction)
        {
            // Collects article descriptions in one language, leaving out articles whose status
            // mask has the Deleted flag set.
            var itemList = new List<Item>();
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            // Enum values are cast to int so that they bind as OleDbType.Integer, matching the
            // integer columns the query compares them to.
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoType", OleDbType.Integer, (int)LangDepInfoType.LongDescription));
            paraList.Add(new OleDatabaseCommandParameter("TableName", OleDbType.Integer, (int)TableNames.Article));
            paraList.Add(new OleDatabaseCommandParameter("NodeType", OleDbType.Integer, (int)NodeType.Article));
            // The INNER JOIN on _ArticleStatus means an article node with no status row never
            // reaches the loop; the DBNull test below covers a status row whose value is null.
            using (var table = this.ExecuteDBQuery(
            @"SELECT LanguageDependentInfo.Content, Article.InternalIdentifier, [_ArticleStatus].ArticleStatusID
            FROM _ArticleStatus INNER JOIN ((Link INNER JOIN ((LanguageDependentInfoLink INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON Link.ParentID = Node.ID) INNER JOIN Article ON Link.ChildID = Article.ID) ON [_ArticleStatus].ArticleID = Node.ID
            WHERE LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoType:] AND Link.ChildTableNameID=[TableName:] AND Node.NodeTypeID=[NodeType:]", paraList, transaction))
            {
                for (int i = 0, length = table.Rows.Count; i < length; i++)
                {
                    // Keeps a row when its status is null or lacks the Deleted bit. Suppose
                    // Deleted were 4: a status of 5 (4|1) gives 5&4=4 and is skipped, while a
                    // status of 1 gives 1&4=0 and is kept.
                    if (table.Rows[i]["ArticleStatusID"] == DBNull.Value ||
                        (Convert.ToUInt64(table.Rows[i]["ArticleStatusID"]) & (int)ArticleStatus.Deleted) != (int)ArticleStatus.Deleted)
                    {
                        string title = (string)table.Rows[i]["InternalIdentifier"];
                        string desc = (string)table.Rows[i]["Content"];
                        // The first Item argument is the loop index i, a position in the query
                        // result rather than a database ID, so skipped rows leave gaps; if row 1
                        // is deleted, the items carry 0 and 2.
                        itemList.Add(new Item(i, title, desc));
                    }
                }

                return itemList;
            }
        }

        /// <summary>
        /// Returns the id of the luminaire info with special parameters
        /// </summary>
        /// <param name="mountingTypeId">mounting type id</param>
        /// <param name="shape3dId">shape3d id</param>
        /// <param name="lumDistTypeId">distribution type id</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>return the -1 for an error else the merged id</returns>
        public int GetLuminaireInfoID(int mountingTypeId, int shape3dId, int lumDistTypeId, bool transaction)
        {
            // -1 stays the result when no LuminaireTypeInformation row matches all three values.
            int id = -1;

            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("MountingTypeID", OleDbType.Integer, mountingTypeId));
            paraList.Add(new OleDatabaseCommandParameter("LumDistTypeID", OleDbType.Integer, lumDistTypeId));
            paraList.Add(new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer, shape3dId));
            using (var table = this.ExecuteDBQuery(
            @"SELECT ID FROM LuminaireTypeInformation
            WHERE MountingType=[MountingTypeID:] AND LumDistType=[LumDistTypeID:] AND Shape3D=[Shape3DID:]", paraList, transaction))
            {
                // Only the first matching row is read; any further matches for the same
                // combination are ignored.
                if (table.Rows.Count > 0)
                {
                    id = Convert.ToInt32(table.Rows[0]["ID"]);
                }

                return id;
            }
        }

        /// <summary>
        /// Gets all article informations.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <returns></returns>
        public DataTable GetLuminaireTable(bool transaction)
        {
            // Lists every article node with its short description and its number text, both
            // language 0 and DialDefined 1. Because the WHERE clause tests columns of the
            // LEFT-joined text tables, a node that lacks either text has nulls there, fails those
            // tests and is dropped, so the outer joins act like inner joins here. The DataTable is
            // returned undisposed and the caller owns it.
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));
            return this.ExecuteDBQuery(
            @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.[Content], LanguageDependentInfoNum.[Content] AS ArticleNumber
            FROM ((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", paraList, transaction);
        }

        /// <summary>
        /// Gets the salected article informations.
        /// </summary>
        /// <param name="articleNodeIDs">The article node IDs of the wished information.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public DataTable GetLuminaireTable(List<int> articleNodeIDs, bool transaction)
        {
            // An empty list would yield the text "(  )", which is not a valid IN list, so -1 is
            // added to get "( -1 )". This changes the caller's list.
            if (articleNodeIDs.Count == 0)
            {
                articleNodeIDs.Add(-1);
            }

            // Builds the IN list by hand, because one placeholder cannot hold a list. For [5, 9]
            // the builder holds "( 5, 9, ", TrimEnd removes the trailing comma and space to give
            // "( 5, 9", and the closing bracket makes "( 5, 9 )".
            StringBuilder articleNodList = new StringBuilder("( ");
            foreach (int id in articleNodeIDs)
            {
                articleNodList.Append(id.ToString() + ", ");
            }

            string arg1 = articleNodList.ToString();
            // TrimEnd strips every trailing comma and space, which removes the separator left
            // after the last ID.
            arg1 = arg1.TrimEnd(',', ' ');
            arg1 += " )";

            // The SQL matches the parameterless overload except for the trailing "AND Node.ID IN"
            // clause, which narrows the result to the given nodes; the same rule holds that both
            // texts must exist.
            string sql =
                @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.[Content], LanguageDependentInfoNum.[Content] AS ArticleNumber
            FROM ((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:] AND Node.ID IN " + arg1;

            // The three placeholders carry the same values as in the other overload; the IDs are
            // not bound as parameters but formatted into the SQL text as integers.
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));
            return this.ExecuteDBQuery(sql, paraList, transaction);
        }

        /// <summary>
        /// Determines whether article informations require a unique update id.
        /// </summary>
        /// <returns></returns>
        public LoggingEvent SetMissingArticleUpdateGuids()
        {
            // Gives every article node that lacks one a new update-GUID Information row, and
            // reports DataBaseConverted when it wrote any or NoChanges when nothing was missing.
            LoggingEvent currentAction = LoggingEvent.NoChanges;
            // Both ID lists are read outside a transaction, before any write starts.
            IEnumerable<int> articleIds = this.GetAllArticleIds(false);
            IEnumerable<int> articleIdsWithUpdateGuid = this.GetArticleIdsWithUpdateGuid(false);
            // Except yields the distinct article IDs that have no update-GUID row. ToList
            // evaluates it once, so the set does not change once writing begins.
            IEnumerable<int> nodeIdsWithoutUpdateGuid = articleIds.Except(articleIdsWithUpdateGuid).ToList();
            // A transaction is opened only when there is work to do, so an already complete
            // database is never touched.
            if (nodeIdsWithoutUpdateGuid.Any())
            {
                this.BeginTransaction();

                try
                {
                    this.AddUpdateGuidsToNodeIds(nodeIdsWithoutUpdateGuid, true);
                    this.EndTransaction();
                    currentAction = LoggingEvent.DataBaseConverted;
                }
                catch
                {
                    // Any failure, including the exception AddUpdateGuidsToNodeIds throws when a
                    // save fails, rolls back every GUID added in this run; throw; then passes the
                    // original exception on unchanged.
                    this.RollBackTransaction();
                    throw;
                }
            }

            return currentAction;
        }

        /// <summary>
        /// For each node ID, creates a new Information through StructureRepository, saves it, and
        /// links the node to it as a Node-to-Information link. The steps run in this order because
        /// the link uses info.ID as it stands after the save.
        /// </summary>
        private void AddUpdateGuidsToNodeIds(IEnumerable<int> nodeIdsWithoutUpdateGuid, bool useTransaction)
        {
            // The repository is resolved before the null check, so a null argument still resolves
            // it and then returns without doing anything.
            StructureRepository repos = Locator.Resolve<StructureRepository>();

            if (nodeIdsWithoutUpdateGuid == null)
            {
                return;
            }

            foreach (int id in nodeIdsWithoutUpdateGuid)
            {
                Information info = repos.CreateUpdateGuid(useTransaction);
                // A failed save throws at once, so the caller's transaction is rolled back and the
                // IDs that follow are not processed.
                if (!repos.SaveInformation(info, useTransaction))
                {
                    throw new Exception("Failed to save new UpdateGUID.");
                }

                repos.CreateLink(id, TableNames.Node, info.ID, TableNames.Information);
            }
        }

        private IEnumerable<int> GetArticleIdsWithUpdateGuid(bool useTransaction)
        {
            // Selects nodes of the literal node type 0 that are linked to a DialDefined
            // Information row of the literal information type 25. A node with several such rows
            // appears several times, and the Except in the caller removes the duplicates.
            var sql = @"SELECT Node.ID FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID WHERE (((Information.[DialDefined])=1) AND ((Information.[InformationTypeID])=25) AND ((Node.[NodeTypeID])=0));";

            var ids = new List<int>();
            // No parameters are needed because every value is written into the SQL text, so null
            // is passed for the collection.
            using (DataTable table = this.ExecuteDBQuery(sql, null, useTransaction))
            {
                foreach (DataRow row in table.Rows)
                {
                    ids.Add(Convert.ToInt32(row[0]));
                }

                // The list is returned from inside the using block; the DataTable is disposed on
                // return, but the IDs have already been copied into the list.
                return ids;
            }
        }

        private IEnumerable<int> GetAllArticleIds(bool useTransaction)
        {
            // Every Node row with the literal type 0 counts; no status or link filter is applied.
            var sql = "SELECT ID FROM Node WHERE NodeTypeID=0";

            var ids = new List<int>();
            using (DataTable table = this.ExecuteDBQuery(sql, null, useTransaction))
            {
                foreach (DataRow row in table.Rows)
                {
                    ids.Add(Convert.ToInt32(row[0]));
                }
            }

            return ids;
        }

        /// <summary>
        /// Saves the luminaire but without lum and ies file
        /// </summary>
        /// <param name="luminaire">Luminaire object to save</param>
        /// <param name="newNode">if set to <c>true</c> a new node will be saved</param>
        /// <returns>
        /// id of the luminaire node
        /// </returns>
        /// <exception cref="System.Exception">
        /// Article-Node-Creation failed
        /// or
        /// Save Article-Information failed
        /// or
        /// Update failed: Invalid node id
        /// or
        /// Update Article-Information failed
        /// or
        /// ParentID must not be -1
        /// </exception>
        public int SaveSimpleLuminaire(Article luminaire, bool newNode)
        {
            // All collaborators come from Locator and are called with the transaction flag true,
            // between this repository's BeginTransaction and EndTransaction or
            // RollBackTransaction.
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            LampRepository lampRepository = Locator.Resolve<LampRepository>();
            StructureRepository structurRepository = Locator.Resolve<StructureRepository>();
            LumSearchRepository lumSearchRepository = Locator.Resolve<LumSearchRepository>();
            MountingRepository mountingRepository = Locator.Resolve<MountingRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();
            GroupRepository groupRepository = Locator.Resolve<GroupRepository>();
            DesignCategoryRepository designCategoryRepository = Locator.Resolve<DesignCategoryRepository>();

            // A fresh TempIdTable clears entries left by earlier loads or saves. Entries added
            // while this method runs are read in the parent-ID step near the end of each branch,
            // where a value of type Geometry marks the parent of its key.
            store.TempIdTable = new Dictionary<Geometry, object>();

            // Fills in a GUID in the standard "D" string form when none is set, before anything is
            // written, so both branches persist a non-empty UpdateGUID.
            if (string.IsNullOrEmpty(luminaire.UpdateGUID))
            {
                luminaire.UpdateGUID = Guid.NewGuid().ToString();
            }

            // Only lamps with absolute photometry are saved here. These saves run before
            // BeginTransaction, so a rollback further down does not undo them.
            var absoluteLamps = luminaire.GetLamps().Where(lampGeometry => lampGeometry.LampData.IsAbsolutePhotometry);

            foreach (LampGeometry lampGeom in absoluteLamps)
            {
                // An ID of -1 marks a lamp that is not yet stored, so SaveLamp is told to insert
                // it; any other ID updates it.
                bool newEntity = lampGeom.ID == -1;
                lampRepository.SaveLamp(lampGeom, newEntity);
            }

            // newNode chooses between creating a new article node and rewriting the one named by
            // luminaire.ID.
            if (newNode)
            {
                this.BeginTransaction();
                try
                {

                // Create new UpdateGuid if one is specified.
                foreach (Information info in luminaire.Infos)
                {
                    // Only the first DialDefined UpdateGUID information is looked at, and the loop
                    // stops there either way. If CheckInformationInDB returns -1, the content is
                    // kept; any other result replaces it with a fresh GUID.
                    if (info.DialDefined == 1 && info.InformationTypeID == (int)InformationType.UpdateGUID)
                    {
                        if (structurRepository.CheckInformationInDB(info, true) == -1)
                        {
                            break;
                        }

                        info.Content = Guid.NewGuid().ToString();
                        break;
                    }
                }

                // The ID is written to the luminaire at once, so later steps and the caller see
                // the new node ID. A result of -1 reaches the else branch, whose exception is
                // caught and rolled back.
                int id = structurRepository.CreateNewNode((int)NodeType.Article, (int)NodeSubType.None, string.Empty, true);
                luminaire.ID = id;

                if (id != -1)
                {
                    // SaveArticleStatus inserts or updates the _ArticleStatus row, so a new node
                    // always gets a status row. Readers that INNER JOIN that table depend on it.
                    this.SaveArticleStatus(id, luminaire.Status, true);
                    // Links the new node as a child of the node with the literal ID 1, unless that
                    // link already exists.
                    structurRepository.CreateLinkIfNotExists(1, TableNames.Node, id, TableNames.Node);
                    structurRepository.SaveInformationList(luminaire, true);
                    structurRepository.SaveLangDepInfoList(luminaire, true);
                    lumSearchRepository.SaveLUMsearchApplicationForArticle(luminaire, true);

                    // Groups are only linked, never saved, from here. Any group without LinkOnly
                    // throws, and the whole save is rolled back. GetSimpleLuminaire sets LinkOnly
                    // on every group it loads, so a loaded luminaire can be saved back.
                    foreach (Group group in luminaire.Groups)
                    {
                        // ignore group children.
                        if (group.LinkOnly)
                        {
                            structurRepository.CreateLinkIfNotExists(id, TableNames.Node, group.ID, TableNames.Node);
                        }
                        else
                        {
                            throw new Exception("Groups should not be saved while luminaire is saved. Groups should be linked");
                        }
                    }

                    // Design categories follow the same rule as groups: LinkOnly ones are linked,
                    // and any other aborts the save.
                    foreach (var designCategory in luminaire.DesignCategories)
                    {
                        if (designCategory.LinkOnly)
                        {
                            structurRepository.CreateLinkIfNotExists(id, TableNames.Node, designCategory.ID, TableNames.Node);
                        }
                        else
                        {
                            throw new Exception("Design criteria should not be saved while luminaire is saved. Design criteria should be linked");
                        }
                    }

                    luminaire.ArticleInfoID = -1; // Always force to save a new Article with a new unique identifier for locking mechanism. If it exists already then just update it.
                    // Because of the assignment just above, this condition is true every time on
                    // the create path, so a new Article row is always inserted.
                    if (luminaire.ArticleInfoID == -1)
                    {
                        // The row ID comes from GetNextFreeId rather than from the database, and
                        // it is written back to the luminaire so that later updates can address
                        // this row.
                        int infoId = structurRepository.GetNextFreeId("Article", true);
                        luminaire.ArticleInfoID = infoId;
                        var paraList = new OleDatabaseCommandParameterCollection();
                        paraList.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, infoId));
                        // The identifier is passed as given here, while the update path passes it
                        // through Helper.ShortenString with 255 first.
                        paraList.Add(new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, luminaire.InternalIdentifier));
                        // The date is sent as text in "yyyy-MM-dd HH:mm:ss" form, so fractional
                        // seconds are dropped; a time of 3:05:09.750 PM is stored as 15:05:09.
                        paraList.Add(new OleDatabaseCommandParameter("TimeStamp", OleDbType.DBTimeStamp, this.GetDateTimeAsOleCompatibleString(luminaire.TimeStamp)));
                        paraList.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer));
                        paraList.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, this.GetDateTimeAsOleCompatibleString(luminaire.LastModified)));
                        // Exactly one inserted row counts as success; any other count throws and
                        // rolls back the save.
                        if (this.ExecuteDBNonQuery(@"INSERT INTO Article (ID, InternalIdentifier, [TimeStamp], Manufacturer, LastModified) VALUES ([ID:], [InternalIdentifier:], [TimeStamp:], [Manufacturer:], [LastModified:])", paraList, true) != 1)
                        {
                            throw new Exception("Save Article-Information failed");
                        }

                        // Links the article node to its Article row with the Article table as the
                        // child table, which the readers later follow back through Link.
                        structurRepository.CreateLinkIfNotExists(id, TableNames.Node, infoId, TableNames.Article);
                    }

                    // A mounting is saved as its own node and then linked under the article; a
                    // null mounting simply leaves no link.
                    if (luminaire.MountingNode != null)
                    {
                        int mountId = mountingRepository.SaveMounting(luminaire.MountingNode, true);
                        structurRepository.CreateLinkIfNotExists(id, TableNames.Node, mountId, TableNames.Node);
                    }

                    if (luminaire.MountingOptionalsNode != null)
                    {
                        int mountId = mountingRepository.SaveMountingOptionals(luminaire.MountingOptionalsNode, true);
                        structurRepository.CreateLinkIfNotExists(id, TableNames.Node, mountId, TableNames.Node);
                    }

                    // A LinkOnly geometry keeps its existing ID and is only linked. Any other
                    // geometry is saved first and the returned ID is linked. An ID of -1 from
                    // either route is skipped, not linked.
                    foreach (Geometry geom in luminaire.Geometries)
                    {
                        int geomId = geom.ID;

                        if (!geom.LinkOnly)
                        {
                            geomId = geometryRepository.SaveGeometry(geom, true);
                        }

                        if (geomId != -1)
                        {
                            structurRepository.CreateLinkIfNotExists(id, TableNames.Node, geomId, TableNames.Node);
                        }
                    }

                    // Geometry combinations have no LinkOnly check: each is saved and then linked.
                    foreach (GeometryCombi combi in luminaire.GeometryCombis)
                    {
                        int combiId = geometryRepository.SaveGeometryCombi(combi, true);
                        structurRepository.CreateLinkIfNotExists(id, TableNames.Node, combiId, TableNames.Node);
                    }

                    foreach (File file in luminaire.Files)
                    {
                        // Resetting the ID makes SaveFile store every file as a new record for the
                        // new node. This changes the File objects the caller passed in.
                        file.ID = -1;
                        int fileId = fileRepository.SaveFile(file, true);
                        structurRepository.CreateLinkIfNotExists(id, TableNames.Node, fileId, TableNames.Node);
                    }

                    // save parent id
                    foreach (var geom in store.TempIdTable.Keys)
                    {
                        if (store.TempIdTable[geom] != null && store.TempIdTable[geom] is Geometry)
                        {
                            int parentId = ((Geometry)store.TempIdTable[geom]).ID;
                            // A parent that still has ID -1 was never stored, so there is no ID to
                            // record; the exception rolls back the save.
                            if (parentId == -1)
                            {
                                throw new NotSupportedException("ParentID must not be -1");
                            }

                            // The child's information is read back inside the transaction, so rows
                            // written by SaveGeometry above are included.
                            List<Information> infos = structurRepository.GetInformationList(geom.ID, true);
                            bool found = false;
                            for (int i = 0; i < infos.Count; i++)
                            {
                                if (infos[i].InformationTypeID == (int)InformationType.ParentID
                                    && infos[i].DialDefined == 1)
                                {
                                    // Only the first DialDefined ParentID entry is changed, given
                                    // ID -1 and the new parent ID.
                                    infos[i].ID = -1; // insert new record =>
                                    infos[i].NumericContent = parentId;
                                    found = true;
                                    break;
                                }
                            }

                            // With no ParentID entry present, a new one is added with empty
                            // Content and the parent ID held in NumericContent.
                            if (!found)
                            {
                                var info = new Information();
                                info.ID = -1;
                                info.DialDefined = 1;
                                info.Content = string.Empty;
                                info.InformationTypeID = (int)InformationType.ParentID;
                                info.NumericContent = parentId;
                                infos.Add(info);
                            }

                            geom.Infos = infos;
                            // The geometry's old info links are removed before the list is saved
                            // again, so the edited ParentID entry does not stand next to its old
                            // link.
                            structurRepository.DeleteAllInfoLinks(geom.ID, true);
                            structurRepository.SaveInformationList(geom, true);
                        }
                    }

                    // Regions are linked last. SaveAssignedRegions takes no transaction flag and
                    // calls CreateLinkIfNotExists without one, and a null Regions list throws in
                    // its foreach, which rolls back the save.
                    this.SaveAssignedRegions(id, luminaire.Regions);

                    // The commit happens only after every step above has finished, so the caller
                    // either gets the new node ID or an exception with the writes undone.
                    this.EndTransaction();

                    return id;
                }
                else
                {
                    throw new Exception("Article-Node-Creation failed");
                }
                }
                catch
                {
                    // Every exception from the try, including those thrown on purpose above, is
                    // rolled back and rethrown unchanged.
                    this.RollBackTransaction();
                    throw;
                }
            }
            else
            {
                // The update path needs a stored node. A negative ID throws before any transaction
                // is opened, so there is nothing to roll back.
                if (luminaire.ID < 0)
                {
                    throw new Exception("Update failed: Invalid node id " + luminaire.ID);
                }

                this.BeginTransaction();
                try
                {
                // The status row is inserted or updated the same way as for a new node.
                this.SaveArticleStatus(luminaire.ID, luminaire.Status, true);

                // Sets LastModified to the current UTC time on the Article row with ID
                // ArticleInfoID, whatever luminaire.LastModified holds. The affected row count is
                // not checked here.
                this.UpdateArticleLastModified(luminaire.ArticleInfoID, true);

                // Replace-all approach: every info and language text link is removed first and the
                // lists held by the luminaire are saved again, so entries removed from those lists
                // in memory stop being linked.
                structurRepository.DeleteAllInfoLinks(luminaire.ID, true);
                structurRepository.DeleteAllLangDepInfoLinks(luminaire.ID, true);
                structurRepository.SaveInformationList(luminaire, true);
                structurRepository.SaveLangDepInfoList(luminaire, true);

                // Update groups:
                groupRepository.DeleteAllGroupLinks(luminaire.ID, true);
                // Group links, design category links and then all node links are removed; the
                // loops and steps below create the links that are wanted again with
                // CreateLinkIfNotExists.
                designCategoryRepository.DeleteAllDesignCategorieLinks(luminaire.ID, true);

                // Delete all node links
                structurRepository.DeleteAllNodeLinks(luminaire.ID, true);

                // Update search fields: GroupSearch, LUMsearch:
                lumSearchRepository.SaveLUMsearchApplicationForArticle(luminaire, true);

                // The same LinkOnly rule as when creating applies: groups are relinked, and any
                // group that is not LinkOnly aborts the update.
                foreach (Group group in luminaire.Groups)
                {
                    // ignore group childs.
                    if (group.LinkOnly)
                    {
                        structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, group.ID, TableNames.Node);
                    }
                    else
                    {
                        throw new Exception("Groups should not be saved while luminaire is saved. Groups should be linked");
                    }
                }

                foreach (var designCategory in luminaire.DesignCategories)
                {
                    if (designCategory.LinkOnly)
                    {
                        structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, designCategory.ID, TableNames.Node);
                    }
                    else
                    {
                        throw new Exception("Design criteria should not be saved while luminaire is saved. Design criteria should be linked");
                    }
                }

                // ArticleInfoID of -1 means no Article row is known, so the old Article link is
                // removed and a new row is inserted and linked. Otherwise the existing row is
                // updated in place.
                if (luminaire.ArticleInfoID == -1)
                {
                    structurRepository.DeleteLinkByChildType(luminaire.ID, (int)TableNames.Article, true);
                    int infoID = structurRepository.GetNextFreeId("Article", true);
                    luminaire.ArticleInfoID = infoID;

                    var paraList = new OleDatabaseCommandParameterCollection();
                    paraList.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, infoID));
                    // Helper.ShortenString is applied with 255 before the value is stored.
                    paraList.Add(new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, Helper.ShortenString(luminaire.InternalIdentifier, 255)));
                    paraList.Add(new OleDatabaseCommandParameter("TimeStamp", OleDbType.DBTimeStamp, this.GetDateTimeAsOleCompatibleString(luminaire.TimeStamp)));
                    paraList.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer));
                    paraList.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, this.GetDateTimeAsOleCompatibleString(luminaire.LastModified)));
                    if (this.ExecuteDBNonQuery(
                   @"INSERT INTO Article (ID, InternalIdentifier, [TimeStamp], Manufacturer, LastModified) VALUES ([ID:], [InternalIdentifier:], [TimeStamp:], [Manufacturer:], [LastModified:])", paraList, true) != 1)
                    {
                        throw new Exception("Save Article-Information failed");
                    }

                    structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, infoID, TableNames.Article);
                }
                else
                {
                    // This UPDATE writes only the identifier and the manufacturer; TimeStamp is
                    // kept, and LastModified was already set by UpdateArticleLastModified above.
                    var paraList = new OleDatabaseCommandParameterCollection();
                    paraList.Add(new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, Helper.ShortenString(luminaire.InternalIdentifier, 255)));
                    paraList.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer));
                    paraList.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, luminaire.ArticleInfoID));
                    // Exactly one updated row is required. If no Article row has this
                    // ArticleInfoID, the count is 0 and the update is rolled back.
                    if (this.ExecuteDBNonQuery(
                   @"UPDATE Article SET InternalIdentifier=[InternalIdentifier:], Manufacturer=[Manufacturer:] WHERE ID=[ID:]", paraList, true) != 1)
                    {
                        throw new Exception("Update Article-Information failed");
                    }
                }

                if (luminaire.MountingNode != null)
                {
                    int mountId = mountingRepository.SaveMounting(luminaire.MountingNode, true);
                    structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, mountId, TableNames.Node);
                }

                if (luminaire.MountingOptionalsNode != null)
                {
                    int mountId = mountingRepository.SaveMountingOptionals(luminaire.MountingOptionalsNode, true);
                    structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, mountId, TableNames.Node);
                }

                foreach (Geometry geom in luminaire.Geometries)
                {
                    int geomId = geom.ID;

                    if (!geom.LinkOnly)
                    {
                        geomId = geometryRepository.SaveGeometry(geom, true);
                    }

                    if (geomId != -1)
                    {
                        structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, geomId, TableNames.Node);
                    }
                }

                foreach (GeometryCombi combi in luminaire.GeometryCombis)
                {
                    int combiId = geometryRepository.SaveGeometryCombi(combi, true);
                    structurRepository.CreateLinkIfNotExists(luminaire.ID, TableNames.Node, combiId, TableNames.Node);
                }

                // Files go through SaveFileList for this node rather than the per-file ID reset
                // used when creating.
                fileRepository.SaveFileList(luminaire.ID, luminaire.Files, true);

                // save parent id
                foreach (var geom in store.TempIdTable.Keys)
                {
                    if (store.TempIdTable[geom] != null && store.TempIdTable[geom] is Geometry)
                    {
                        // The parent geometry was saved above, so its ID is the one now in the
                        // database; -1 means it was not stored.
                        int parentId = ((Geometry)store.TempIdTable[geom]).ID;
                        if (parentId == -1)
                        {
                            throw new NotSupportedException("ParentID must not be -1");
                        }

                        List<Information> infos = structurRepository.GetInformationList(geom.ID, true);
                        bool found = false;
                        for (int i = 0; i < infos.Count; i++)
                        {
                            if (infos[i].InformationTypeID == (int)InformationType.ParentID
                                && infos[i].DialDefined == 1)
                            {
                                // Only the first DialDefined ParentID entry is changed before the
                                // list is saved again.
                                infos[i].ID = -1; // insert new record =>
                                infos[i].NumericContent = parentId;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            var info = new Information() { ID = -1, DialDefined = 1, InformationTypeID = (int)InformationType.ParentID, Content = string.Empty, NumericContent = parentId };
                            infos.Add(info);
                        }

                        geom.Infos = infos;
                        structurRepository.DeleteAllInfoLinks(geom.ID, true);
                        structurRepository.SaveInformationList(geom, true);
                    }
                }

                // Regions are stored as node links to children of node type ConfOptionalGeom. They
                // are cleared and then relinked, which is the same set GetSimpleLuminaire reads
                // back.
                this.ClearAssignedRegions(luminaire.ID, true);
                this.SaveAssignedRegions(luminaire.ID, luminaire.Regions);
                // Commit. The method returns the unchanged node ID, since updating does not create
                // a node.
                this.EndTransaction();

                return luminaire.ID;
                }
                catch
                {
                    this.RollBackTransaction();
                    throw;
                }
            }
        }

        private string GetDateTimeAsOleCompatibleString(DateTime date)
        {
            // Custom format with a 24-hour clock. The ':' in a .NET custom format is the current
            // culture's time separator, so the output follows the culture in use.
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private void ClearAssignedRegions(int articleId, bool transaction)
        {
            // Deletes this article's node links to child nodes of type ConfOptionalGeom, which are
            // the links SaveAssignedRegions creates.
            Locator.Resolve<StructureRepository>().DeleteNodeLinkByChildNodeType(articleId, (int)NodeType.ConfOptionalGeom, transaction);
        }

        private void SaveAssignedRegions(int articleId, List<Region> assignedRegions)
        {
            StructureRepository structRepos = Locator.Resolve<StructureRepository>();

            // CreateLinkIfNotExists keeps a region that appears twice from being linked twice; an
            // empty list links nothing.
            foreach (var region in assignedRegions)
            {
                structRepos.CreateLinkIfNotExists(articleId, TableNames.Node, region.ID, TableNames.Node);
            }
        }

        /// <summary> Saves the state of the article status. </summary>
        ///
        /// <param name="articleID">  Identifier for the article. </param>
        /// <param name="status">     The status. </param>
        /// <param name="transaction">True to transaction. </param>
        public void SaveArticleStatus(int articleID, int status, bool transaction)
        {
            // Insert-or-update on _ArticleStatus, decided by HasArticleStatus. If an article had
            // two status rows, the UPDATE would affect 2 rows and throw, because exactly 1 is
            // required.
            if (this.HasArticleStatus(articleID, transaction))
            {
                var paraList = new OleDatabaseCommandParameterCollection();
                paraList.Add(new OleDatabaseCommandParameter("ArticleStatusID", OleDbType.Integer, status));
                paraList.Add(new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID));
                if (this.ExecuteDBNonQuery(
                 @"UPDATE _ArticleStatus SET ArticleStatusID=[ArticleStatusID:] WHERE ArticleID=[ArticleID:]", paraList, transaction) != 1)
                {
                    throw new Exception("Save Article-Status-Information failed");
                }
            }
            else
            {
                // The parameters are added in the same order as the placeholders in the INSERT.
                var paraList = new OleDatabaseCommandParameterCollection();
                paraList.Add(new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID));
                paraList.Add(new OleDatabaseCommandParameter("ArticleStatusID", OleDbType.Integer, status));
                if (this.ExecuteDBNonQuery(
                  @"INSERT INTO _ArticleStatus (ArticleID, ArticleStatusID) VALUES ([ArticleID:], [ArticleStatusID:])", paraList, transaction) != 1)
                {
                    throw new Exception("Save Article-Status-Information failed");
                }
            }
        }

        /// <summary> Updates an article last modified. </summary>
        ///
        /// <param name="articleId">  Identifier for the article. </param>
        /// <param name="transaction">True to transaction. </param>
        public void UpdateArticleLastModified(int articleId, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            // This value is bound as OleDbType.Date with a DateTime, while the save paths pass
            // formatted text as DBTimeStamp for the same column.
            paraList.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.Date, DateTime.UtcNow));
            paraList.Add(new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleId));
            this.ExecuteDBNonQuery(@"UPDATE Article SET LastModified=[LastModified:] WHERE ID=[ArticleID:]", paraList, transaction);
        }

        /// <summary>
        /// Gets the article informations id.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public int GetArticleInfoId(int articleId, bool transaction)
        {
            // Finds the Link row from the node to a child of the literal table ID 0 and returns
            // that child's ID, or 0 when there is none; this lookup returns 0, not -1, when
            // nothing is found.
            string sql =
                "SELECT ChildID FROM Link WHERE ChildTableNameID = 0 AND ParentID=[ParentID:]";
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, articleId));
            // The using declaration disposes the table when the method returns, after the value
            // has been read.
            using var table = this.ExecuteDBQuery(sql, paraList, false);

            if (table.Rows.Count > 0)
            {
                return Convert.ToInt32(table.Rows[0][0]);
            }

            return 0;
        }

        /// <summary>
        /// Gets the article node id of the inf.
        /// </summary>
        /// <param name="articleInfoId">The article ino id.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public int GetArticleNodeId(int articleInfoId, bool transaction)
        {
            // Reverse of GetArticleInfoId: from an Article row ID back to the node that links to
            // it, with 0 when no link exists.
            string sql =
                "SELECT ParentID FROM Link WHERE ChildTableNameID = 0 AND ChildID=[ChildId:]";
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("ChildId", OleDbType.Integer, articleInfoId));
            using var table = this.ExecuteDBQuery(sql, paraList, false);

            if (table.Rows.Count > 0)
            {
                // If several nodes link to the same Article row, only the first returned is used.
                return Convert.ToInt32(table.Rows[0][0]);
            }

            return 0;
        }

        /// <summary> Query if this object has article status. </summary>
        ///
        /// <param name="articleID">  Identifier for the article. </param>
        /// <param name="transaction">True to transaction. </param>
        ///
        /// <returns> True if article status, false if not. </returns>
        public bool HasArticleStatus(int articleID, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID));
            using (var table = this.ExecuteDBQuery(
             @"SELECT [_ArticleStatus].ArticleStatusID FROM _ArticleStatus
            WHERE [_ArticleStatus].ArticleID=[ArticleID:]", paraList, transaction))
            {
                // Existence check only; the status value itself is not read.
                return table.Rows.Count > 0;
            }
        }

        /// <summary> Gets an article status. </summary>
        ///
        /// <param name="articleID">  Identifier for the article. </param>
        /// <param name="transaction">True to transaction. </param>
        ///
        /// <returns> The article status. </returns>
        public int GetArticleStatus(int articleID, bool transaction)
        {
            // 0 is returned when the article has no status row, which means no flag set under the
            // bit tests the filters here use.
            int status = 0;

            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID));
            using (var table = this.ExecuteDBQuery(
             @"SELECT [_ArticleStatus].ArticleStatusID FROM _ArticleStatus
            WHERE [_ArticleStatus].ArticleID=[ArticleID:]", paraList, transaction))
            {
                if (table.Rows.Count > 0)
                {
                    status = Convert.ToInt32(table.Rows[0]["ArticleStatusID"]);
                }

                return status;
            }
        }

        /// <summary> Gets the articles by status. </summary>
        ///
        /// <param name="articleStatus"> The article status. </param>
        /// <param name="transaction">   True to transaction. </param>
        ///
        /// <returns> The articles by status. </returns>
        public List<Item> GetArticlesByStatus(ArticleStatus articleStatus, bool transaction)
        {
            // Lists article nodes whose status has every bit of articleStatus set. The LEFT JOIN
            // brings in nodes without a status row, which come back as DBNull and are skipped.
            var list = new List<Item>();
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeType", OleDbType.Integer, (int)NodeType.Article));
            using (var table = this.ExecuteDBQuery(
             @"SELECT Node.ID, [_ArticleStatus].ArticleStatusID
            FROM Node LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID
            WHERE Node.NodeTypeID=[NodeType:]", paraList, transaction))
            {
                foreach (DataRow dr in table.Rows)
                {
                    // All-bits test. With a mask of 10 (8|2), a status of 11 gives 11&10=10 and is
                    // kept, while 3 gives 2 and is dropped. A mask of 0 keeps every node that has
                    // a non-null status, since x&0 always equals 0.
                    if (dr[1] != DBNull.Value && ((long)Convert.ToUInt64(dr[1]) & (int)articleStatus) == (int)articleStatus)
                    {
                        // The Item carries the node ID, an empty title and the raw status mask as
                        // an unsigned value.
                        Item item = new Item(Convert.ToInt32(dr[0]), string.Empty, Convert.ToUInt64(dr[1]));
                        list.Add(item);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Get All Article Informations filtered by article status.
        /// </summary>
        /// <param name="articleStatus">status flag to filter.</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableByStatus(ArticleStatus articleStatus, bool transaction)
        {
            // Runs the article listing query with a status column added, then filters the rows in
            // memory to those whose status has all bits of articleStatus.
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));
            DataTable table = this.ExecuteDBQuery(
            @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID
            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", paraList, transaction);
            // The rows are walked from the end, so RemoveAt never shifts a row that has not been
            // checked yet. Column 4 is ArticleStatusID.
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                // A row is removed when its status is null or is missing any required bit. Rows
                // without a status row fail the null test, so they never survive this filter.
                if (table.Rows[index][4] == DBNull.Value || ((long)Convert.ToUInt64(table.Rows[index][4]) & (int)articleStatus) != (int)articleStatus)
                {
                    table.Rows.RemoveAt(index);
                }
            }

            return table;
        }

        /// <summary>
        /// Get All Article Informations filtered by article status.
        /// </summary>
        /// <param name="articleStatiIncluded">statuses flag to filter.</param>
        /// <param name="articleStatiExcluded"></param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableByStatus(List<ArticleStatus> articleStatiIncluded, List<ArticleStatus> articleStatiExcluded, bool transaction)
        {
            // The elapsed time is written to the console when filtering ends; it does not affect
            // the result.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));

            // Both lists are folded with bitwise OR into one mask each; for flags worth 2 and 4
            // the mask is 6, and an empty list gives 0.
            int included = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int excluded = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);

            DataTable table = this.ExecuteDBQuery(
            @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID
            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", paraList, transaction);
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                // Check for values to inlcude and remove improper ones.
                if ((table.Rows[index][4] == DBNull.Value && included != 0) || (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & included) != included))
                {
                    table.Rows.RemoveAt(index);
                }
                else if (excluded != 0 && table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & excluded) == excluded)
                {
                    table.Rows.RemoveAt(index);
                }
            }
            stopWatch.Stop();
            Console.WriteLine("ArticleRepository::GetLuminaireTableByStatus: " + stopWatch.ElapsedMilliseconds.ToString() + " ms");
            return table;
        }

        /// <summary>
        /// Get All Article Informations filtered by article status.
        /// </summary>
        /// <param name="articleStatiIncluded">statuses flag to filter.</param>
        /// <param name="articleStatiExcluded"></param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableByStatusIncANDExcOR(List<ArticleStatus> articleStatiIncluded, List<ArticleStatus> articleStatiExcluded, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));

            // Same masks as GetLuminaireTableByStatus; the only difference is that the exclude
            // test here fires on any overlapping bit.
            int included = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int excluded = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);

            DataTable table = this.ExecuteDBQuery(
            @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID
            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", paraList, transaction);

            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                // Check for values to inlcude and remove improper ones.
                if ((table.Rows[index][4] == DBNull.Value && included != 0) || (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & included) != included))
                {
                    table.Rows.RemoveAt(index);
                }
                else if (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & excluded) > 0)
                {
                    table.Rows.RemoveAt(index);
                }
            }

            return table;
        }

        /// <summary>
        /// Get All Article Informations filtered by article status. The specified status is interpreted with OR.
        /// </summary>
        /// <param name="articleStatiIncluded">statuses flag to filter.</param>
        /// <param name="articleStatiExcluded"></param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableByStatusOR(List<ArticleStatus> articleStatiIncluded, List<ArticleStatus> articleStatiExcluded, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, (int)LangDepInfoType.ShortDescription));
            paraList.Add(new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, (int)LangDepInfoType.Number));

            int included = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int excluded = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);

            DataTable table = this.ExecuteDBQuery(
            @"SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID
            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", paraList, transaction);

            // Same in-memory filter, but a row needs only one of the included bits.
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                // Check for values to inlcude and remove improper ones.
                if ((table.Rows[index][4] == DBNull.Value && included != 0) || (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & included) == 0 && included != 0))
                {
                    table.Rows.RemoveAt(index);
                }
                else if (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & excluded) > 0)
                {
                    table.Rows.RemoveAt(index);
                }
            }

            return table;
        }

        /// <summary>
        /// Get All Article Informations without the ArticleStatus.
        /// </summary>
        /// <param name="articleStatus">excluded status flag.</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableWithoutStatus(ArticleStatus articleStatus, bool transaction)
        {
            // Each part is a subquery filtered on literal IDs. Article nodes of type 0 and subtype
            // 0 need a name text (type 0, language 0), and an identifier through a Link whose
            // child table is 0. The number text (type 1) is LEFT JOINed and may be null. The INNER
            // JOIN on _ArticleStatus drops nodes that have no status row.
            DataTable table = this.ExecuteDBQuery(
            @"
                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier,
                    name.Content, num.Content as ArticleNumber,
                    ast.ArticleStatusID

                FROM (((((
                    SELECT *
                    FROM Node
                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0
                ) as articleNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 0
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = articleNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID as id, p.InternalIdentifier
                    FROM Link
                    INNER JOIN Article as p ON
                        p.ID = link.ChildID
                    WHERE link.ChildTableNameID=0) as idf on
                    idf.id = articleNode.id
                )

                INNER JOIN _ArticleStatus as ast on
                    ast.ArticleID = articleNode.ID)", null, transaction);

            // Removes the rows whose status has every bit of articleStatus and keeps all others.
            // An articleStatus of 0 removes every row with a non-null status, since x&0 always
            // equals 0.
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                if (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & (int)articleStatus) == (int)articleStatus)
                {
                    table.Rows.RemoveAt(index);
                }
            }

            return table;
        }

        /// <summary>
        /// Get All Article Informations without the ArticleStatus.
        /// </summary>
        /// <param name="articleStatus">excluded status flag.</param>
        /// <param name="orderByField">The name of the database field to order by</param>
        /// <param name="transaction">executed within transaction</param>
        /// <returns>
        /// the corresponding DataTable
        /// </returns>
        public DataTable GetLuminaireTableWithoutStatusOrderBy(ArticleStatus articleStatus, string orderByField, bool transaction)
        {
            var sw = Stopwatch.StartNew();
            // The query matches GetLuminaireTableWithoutStatus plus ORDER BY on the identifier.
            // Removing rows from the end keeps the rows that remain in that order.
            DataTable table = this.ExecuteDBQuery(
            @"
                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier,
                    name.Content, num.Content as ArticleNumber,
                    ast.ArticleStatusID

                FROM (((((
                    SELECT *
                    FROM Node
                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0
                ) as articleNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 0
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = articleNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID as id, p.InternalIdentifier
                    FROM Link
                    INNER JOIN Article as p ON
                        p.ID = link.ChildID
                    WHERE link.ChildTableNameID=0) as idf on
                    idf.id = articleNode.id
                )

                INNER JOIN _ArticleStatus as ast on
                    ast.ArticleID = articleNode.ID)

                ORDER BY idf.InternalIdentifier;", null, transaction);

            // Same rule as GetLuminaireTableWithoutStatus: rows having all bits of articleStatus
            // are removed.
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                if (table.Rows[index][4] != DBNull.Value && (Convert.ToInt32(table.Rows[index][4]) & (int)articleStatus) == (int)articleStatus)
                {
                    table.Rows.RemoveAt(index);
                }
            }

            sw.Stop();
            Console.WriteLine("ArticleRepository::GetLuminaireTableWithoutStatusOrderBy" + sw.ElapsedMilliseconds.ToString() + " ms");
            return table;
        }

        /// <summary> Gets a simple luminaire incluing simple information of included base objects (no components). </summary>
        ///
        ///  <param name="nodeID">   Identifier for the node. </param>
        /// <param name="langID">     The language identifier. </param>
        /// <returns> The simple luminaire. </returns>
        public Article GetIncompleteLuminaire(int nodeID, int langID)
        {
            // Loads with regions included and the transaction flag set.
            return this.GetIncompleteLuminaire(nodeID, langID, true, true);
        }

        /// <summary> Gets a simple luminaire incluing simple information of included base objects (no components). </summary>
        ///
        ///  <param name="nodeID">   Identifier for the node. </param>
        /// <param name="langID">     The language identifier. </param>
        /// <returns> The simple luminaire. </returns>
        public Article GetIncompleteLuminaire(int nodeID, int langID, bool includeRegions, bool useTransaction)
        {
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            try
            {
                // The flag is on only while the load runs; the finally block sets it back to
                // false, not to the value it held before, even when the load throws.
                store.ForSearchTableBuilderOnly = true;
                return this.GetSimpleLuminaire(nodeID, langID, includeRegions, useTransaction);
            }
            finally
            {
                store.ForSearchTableBuilderOnly = false;
            }
        }

        /// <summary>
        /// Gets a simple luminaire using file content cache.
        /// This function should be used by external applications which extract data from the DiaLux 4 database using DB.DLL in combination SimpleLuminaire::FromArticle,
        /// because the LUM and IES contents is needed.
        /// This function should not be used if the LUM and IES file contents are not needed for faster performance.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="langID">The language identifier.</param>
        /// <returns></returns>
        public Article GetLuminaireUsingFileCache(int nodeID, int langID, bool includeRegions = true)
        {
            // Runs with the transaction flag true.
            return this.GetLuminaireUsingFileCache(nodeID, langID, includeRegions, true);
        }

        /// <summary>
        /// Gets a simple luminaire using file content cache.
        /// This function should be used by external applications which extract data from the DiaLux 4 database using DB.DLL in combination SimpleLuminaire::FromArticle,
        /// because the LUM and IES contents is needed.
        /// This function should not be used if the LUM and IES file contents are not needed for faster performance.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="langID">The language identifier.</param>
        /// <returns></returns>
        public Article GetLuminaireUsingFileCache(int nodeID, int langID, bool includeRegions, bool useTransaction)
        {
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            // The previous cache setting is saved and restored in finally, so a call nested inside
            // code that had already enabled the cache leaves it enabled.
            bool oldvar = store.UseFileContentCache;
            try
            {
                store.UseFileContentCache = true;
                return this.GetSimpleLuminaire(nodeID, langID, includeRegions, useTransaction);
            }
            finally
            {
                store.UseFileContentCache = oldvar;
            }
        }

        /// <summary> Gets an ULD ready luminaire (without using the catalogue cache) </summary>
        ///
        /// <param name="nodeID">   Node Identifier. </param>
        /// <param name="langID">   Language Identifier. </param>
        ///
        /// <returns> The ULD ready luminaire. </returns>
        public Article GetUldReadyLuminaire(int nodeID, int langID)
        {
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            bool oldvar = store.UseFileContentCache;
            try
            {
                // With ForUldUsageOnly set, GetSimpleLuminaire skips groups, search applications,
                // design categories and regions. The two-argument overload also asks for regions
                // and a transaction.
                store.UseFileContentCache = true;
                store.ForUldUsageOnly = true;
                return this.GetSimpleLuminaire(nodeID, langID);
            }
            finally
            {
                store.UseFileContentCache = oldvar;
                // UseFileContentCache goes back to its saved value, but ForUldUsageOnly is set to
                // false, not to its prior value.
                store.ForUldUsageOnly = false;
            }
        }

        /// <summary>
        /// Gets some info for luminaire type code caclulation.
        /// </summary>
        /// <param name="nodeID">The node identifier.</param>
        /// <returns></returns>
        public Article GetLdcInformation(int nodeID)
        {
            // Builds a partial Article: the language texts in LanguageId.INT, the Article row
            // fields, the geometries and combinations, and the parent links between geometries.
            // The flags make the loaders return reduced data; they are reset in finally.
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            StructureRepository structRepos = Locator.Resolve<StructureRepository>();
            GeometryRepository geomRepos = Locator.Resolve<GeometryRepository>();

            store.ForSearchTableBuilderOnly = true;
            store.GetOnlyLdcInfos = true;

            // A fresh TempIdTable lets the parent step below see only geometries loaded by this
            // call.
            store.TempIdTable = new Dictionary<Geometry, object>();
            try
            {
                Article luminaire = new Article();
                luminaire.ID = nodeID;
                luminaire.LangDepInfos = structRepos.GetLanguageDependentInformationList(nodeID, (int)LanguageId.INT, false);

                var paraList = new OleDatabaseCommandParameterCollection();
                paraList.Add(new OleDatabaseCommandParameter("ArticleTableName", OleDbType.Integer, (int)TableNames.Article));
                paraList.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
                using (var table = this.ExecuteDBQuery(
                @"SELECT Article.ID AS ArticleID, Article.InternalIdentifier, Article.TimeStamp, Article.Manufacturer, Article.LastModified
                FROM Node INNER JOIN (Article INNER JOIN Link ON Article.ID = Link.ChildID) ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)
                WHERE Link.ChildTableNameID=[ArticleTableName:] AND Node.ID=[NodeID:]", paraList, false))
                {
                    if (table.Rows.Count > 0)
                    {
                        // These fields are set only when a linked Article row exists; otherwise
                        // they keep the values the new Article starts with.
                        luminaire.ArticleInfoID = Convert.ToInt32(table.Rows[0]["ArticleID"]);
                        luminaire.InternalIdentifier = (string)table.Rows[0]["InternalIdentifier"];
                        // The column is read as a string. If it holds a non-string value or text
                        // that cannot be parsed, the current UTC time is used instead.
                        luminaire.TimeStamp = DateTime.TryParse(table.Rows[0]["TimeStamp"] as string, out var timestamp) ? timestamp : DateTime.UtcNow;
                        if (table.Rows[0]["LastModified"] is DBNull)
                        {
                            luminaire.LastModified = DateTime.UtcNow;
                        }
                        else
                        {
                            luminaire.LastModified = Convert.ToDateTime(table.Rows[0]["LastModified"]);
                        }

                        luminaire.Manufacturer = (string)table.Rows[0]["Manufacturer"];
                    }

                    luminaire.Geometries = geomRepos.GetGeometryList(nodeID, (int)LanguageId.INT, true);
                    luminaire.GeometryCombis = geomRepos.GetGeometryCombiList(nodeID, (int)LanguageId.INT, false);

                    // Here TempIdTable values are int parent IDs for geometries loaded above; the
                    // save path stores Geometry values instead, and each path checks for its own
                    // type.
                    foreach (var geom in store.TempIdTable.Keys)
                    {
                        if (store.TempIdTable[geom] != null && store.TempIdTable[geom] is int)
                        {
                            int parentId = (int)store.TempIdTable[geom];
                            // -1 cannot name a parent, so loading stops with an exception rather
                            // than leaving the geometry detached.
                            if (parentId == -1)
                            {
                                throw new NotSupportedException("ParentID of geometry with ID " + geom.ID.ToString() + " must not be -1");
                            }

                            Geometry parentGeom = null;
                            // Linear search over the loaded geometries for the parent ID. Geometry
                            // 12 recorded with 7 becomes a child of the loaded geometry whose ID
                            // is 7, and the loop ends at the first match.
                            foreach (var geometry in store.TempIdTable.Keys)
                            {
                                if (geometry.ID == parentId)
                                {
                                    parentGeom = geometry;
                                    break;
                                }
                            }

                            if (parentGeom == null)
                            {
                                // A parent outside this article's loaded geometries cannot be
                                // joined to the child, so loading fails.
                                throw new NotSupportedException("Unable to locate parent geometry in current article.");
                            }

                            geom.Parent = parentGeom;
                        }
                    }

                    return luminaire;
                }
            }
            finally
            {
                // The flags go back to false even when an exception leaves the try.
                store.ForSearchTableBuilderOnly = false;
                store.GetOnlyLdcInfos = false;
            }
        }

        /// <summary> Gets article identifier by language dependent information identifiers. </summary>
        ///
        /// <param name="langDepInfoIds"> List of identifiers for the language dependent information. </param>
        /// <param name="transaction">    if set to <c>true</c> [transaction]. </param>
        ///
        /// <returns> The article identifier by language dependent information identifiers. </returns>
        public IEnumerable<int> GetArticleIdsByLangDepInfoIds(IEnumerable<int> langDepInfoIds, bool transaction)
        {
            // The IDs are joined into SQL text in place of %IDS%; for 3, 8 and 11 the clause reads
            // "In (3, 8, 11)". Because this is an iterator, the query runs on the first MoveNext,
            // not when the method is called, and the table is disposed when enumeration ends or
            // the enumerator is disposed.
            string ids = string.Join(", ", langDepInfoIds);
            string sql =
                "SELECT DISTINCT Link.ChildID\n" +
                "                      FROM (LanguageDependentInfo INNER JOIN (Node INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) INNER JOIN Link ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)\n" +
                "                      WHERE (((LanguageDependentInfo.ID) In (%IDS%)) AND ((Node.NodeTypeID)=0));";
            using var table = this.ExecuteDBQuery(sql.Replace("%IDS%", ids), new OleDatabaseCommandParameterCollection(), transaction);
            foreach (DataRow dataRow in table.Rows)
            {
                // DISTINCT in the query yields each child ID once, however many of the given texts
                // point to the same node.
                yield return Convert.ToInt32(dataRow["ChildID"]);
            }
        }

        /// <summary> Gets a simple luminaire. </summary>
        ///
        /// <exception cref="Exception">
        /// Unable to locate parent geometry in current article.
        /// </exception>
        ///
        /// <param name="nodeID">       Identifier for the node. </param>
        /// <param name="langID">       The language identifier. </param>
        /// <returns> The simple luminaire. </returns>
        public Article GetSimpleLuminaire(int nodeID, int langID)
        {
            // Defaults to including regions, and from there to the transaction flag.
            return this.GetSimpleLuminaire(nodeID, langID, true);
        }

        /// <summary>Gets a simple luminaire plus the regions associated to the luminaire</summary>
        /// <param name="nodeID">Identifier for the node.</param>
        /// <param name="langID">The language identifier.</param>
        /// <param name="includeRegions">Set whether regions should be included in returned SimpleLuminaire object.</param>
        /// <returns>The simple luminaire.</returns>
        public Article GetSimpleLuminaire(int nodeID, int langID, bool includeRegions)
        {
            // Defaults the transaction flag to true.
            return this.GetSimpleLuminaire(nodeID, langID, includeRegions, true);
        }

        /// <summary> Gets a simple luminaire. </summary>
        ///
        /// <exception cref="Exception">
        /// Unable to locate parent geometry in current article.
        /// </exception>
        ///
        /// <param name="nodeID">       Identifier for the node. </param>
        /// <param name="langID">       The language identifier. </param>
        /// <param name="includeRegions">Set whether regions should be included in returned SimpleLuminaire object.</param>
        /// <param name="useTransaction">Should the function use transaction?</param>
        /// <returns> The simple luminaire. </returns>
        public Article GetSimpleLuminaire(int nodeID, int langID, bool includeRegions, bool useTransaction)
        {
            RepositoryStorage store = Locator.Resolve<RepositoryStorage>();
            StructureRepository structRepos = Locator.Resolve<StructureRepository>();
            LumSearchRepository searchRepos = Locator.Resolve<LumSearchRepository>();
            MountingRepository mountingRepos = Locator.Resolve<MountingRepository>();
            GeometryRepository geomRepos = Locator.Resolve<GeometryRepository>();
            FileRepository fileRepos = Locator.Resolve<FileRepository>();
            GroupRepository groupRepos = Locator.Resolve<GroupRepository>();
            DesignCategoryRepository designCategoryRepos = Locator.Resolve<DesignCategoryRepository>();
            RegionRepository regions = Locator.Resolve<RegionRepository>();

            // With the catalogue cache on, a cached node is returned at once and the database is
            // not read. Index 0 of ArticleCacheStats counts these hits, and index 1 counts entries
            // added below.
            if (store.UseCatalogueCache && store.ArticleCache.ContainsKey(nodeID))
            {
                store.ArticleCacheStats[0]++;
                return (Article)store.ArticleCache.GetItem(nodeID);
            }

            // TempIdTable is reset before geometries are loaded, so the parent step at the end
            // sees only this article's geometries.
            store.TempIdTable = new Dictionary<Geometry, object>();

            Article luminaire = new Article();
            luminaire.ID = nodeID;
            // A node without a status row gets 0.
            luminaire.Status = this.GetArticleStatus(nodeID, useTransaction);
            luminaire.Infos = structRepos.GetInformationList(nodeID, useTransaction);
            luminaire.LangDepInfos = structRepos.GetLanguageDependentInformationList(nodeID, langID, useTransaction);

            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("ArticleTableName", OleDbType.Integer, (int)TableNames.Article));
            paraList.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            using (var table = this.ExecuteDBQuery(
            @"SELECT Article.ID AS ArticleID, Article.InternalIdentifier, Article.TimeStamp, Article.Manufacturer, Article.LastModified
                FROM Node INNER JOIN (Article INNER JOIN Link ON Article.ID = Link.ChildID) ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)
                WHERE Link.ChildTableNameID=[ArticleTableName:] AND Node.ID=[NodeID:]", paraList, useTransaction))
            {
                // With no linked Article row, ArticleInfoID, identifier, timestamps and
                // manufacturer keep the values a new Article starts with.
                if (table.Rows.Count > 0)
                {
                    luminaire.ArticleInfoID = Convert.ToInt32((table.Rows[0]["ArticleID"]));
                    luminaire.InternalIdentifier = (string)table.Rows[0]["InternalIdentifier"];
                    // TimeStamp is not initialized for older projects
                    luminaire.TimeStamp = DateTime.TryParse(table.Rows[0]["TimeStamp"] as string, out var timestamp) ? timestamp : DateTime.UtcNow;
                    if (table.Rows[0]["LastModified"] is DBNull)
                    {
                        luminaire.LastModified = DateTime.UtcNow;
                    }
                    else
                    {
                        luminaire.LastModified = Convert.ToDateTime(table.Rows[0]["LastModified"]);
                    }

                    luminaire.Manufacturer = (string)table.Rows[0]["Manufacturer"];
                }

                // The geometry lists are loaded before the parent step, which reads what this
                // loading put into TempIdTable.
                luminaire.Geometries = geomRepos.GetGeometryList(nodeID, langID, useTransaction);
                luminaire.GeometryCombis = geomRepos.GetGeometryCombiList(nodeID, langID, useTransaction);
                luminaire.GeometryCombiOptionals = geomRepos.GetGeometryCombiOptionalList(nodeID, langID, useTransaction);
                luminaire.GeometryOptionals = geomRepos.GetGeometryOptionalList(nodeID, langID, useTransaction);

                List<Node> mountingNodes = structRepos.GetSubNodes(nodeID, (int)NodeSubType.Mounting, useTransaction);
                try
                {
                    // Only the first mounting sub-node is used. Any exception while loading it is
                    // caught and gives a null mounting, so the load carries on without it.
                    if (mountingNodes.Count > 0)
                    {
                        luminaire.MountingNode = mountingRepos.GetMounting(mountingNodes[0].Id, langID, useTransaction);
                    }
                    else
                    {
                        luminaire.MountingNode = null;
                    }
                }
                catch
                {
                    luminaire.MountingNode = null;
                }

                List<Node> mountingOptionalsNodes = structRepos.GetSubNodes(nodeID, (int)NodeSubType.MountingOptionals, useTransaction);
                try
                {
                    // Same approach for the optional mountings: the first sub-node, or null on
                    // absence or on any exception.
                    if (mountingOptionalsNodes.Count > 0)
                    {
                        luminaire.MountingOptionalsNode = mountingRepos.GetMountingOptionals(mountingOptionalsNodes[0].Id, langID, useTransaction);
                    }
                    else
                    {
                        luminaire.MountingOptionalsNode = null;
                    }
                }
                catch
                {
                    luminaire.MountingOptionalsNode = null;
                }

                luminaire.Files = fileRepos.GetFileList(nodeID, useTransaction);

                // ForUldUsageOnly skips groups, search applications, design categories and
                // regions, which then keep the values a new Article starts with.
                if (!store.ForUldUsageOnly)
                {
                    luminaire.Groups = groupRepos.GetNodeGroupList(nodeID, langID, useTransaction);
                    foreach (var group in luminaire.Groups)
                    {
                        // Marking the groups LinkOnly lets SaveSimpleLuminaire save this article
                        // back, since it throws on any group that is not LinkOnly.
                        group.LinkOnly = true;
                    }

                    luminaire.LUMSearchApplications = searchRepos.GetNodeLUMsearchApplicationList(nodeID, langID, useTransaction);

                    luminaire.DesignCategories = designCategoryRepos.GetDesignCategoryList(nodeID, langID, useTransaction);
                    foreach (var designCategory in luminaire.DesignCategories)
                    {
                        // Same reason as for groups: SaveSimpleLuminaire accepts only LinkOnly
                        // design categories.
                        designCategory.LinkOnly = true;
                    }

                    if (includeRegions)
                    {
                        // Regions are the child nodes of type ConfOptionalGeom, each loaded
                        // through RegionRepository.GetById. This is the same set
                        // ClearAssignedRegions removes on update.
                        luminaire.Regions = structRepos.GetSubNodes(nodeID, (int)NodeType.ConfOptionalGeom, useTransaction).Select(x => regions.GetById(x.Id, useTransaction)).ToList();
                    }
                }

                // TempIdTable values of type int hold the parent geometry ID recorded for the key.
                // Each one is resolved to a loaded geometry object and assigned to Parent.
                foreach (var geom in store.TempIdTable.Keys)
                {
                    if (store.TempIdTable[geom] != null && store.TempIdTable[geom] is int)
                    {
                        int parentId = (int)store.TempIdTable[geom];
                        if (parentId == -1)
                        {
                            throw new NotSupportedException("ParentID of geometry with ID " + geom.ID.ToString() + " must not be -1");
                        }

                        Geometry parentGeom = null;
                        // Linear search among the loaded geometries for the first one whose ID
                        // equals the recorded parent ID.
                        foreach (var geometry in store.TempIdTable.Keys)
                        {
                            if (geometry.ID == parentId)
                            {
                                parentGeom = geometry;
                                break;
                            }
                        }

                        if (parentGeom == null)
                        {
                            // The parent must belong to this article's loaded geometries;
                            // otherwise the load stops with an exception.
                            throw new NotSupportedException("Unable to locate parent geometry in current article.");
                        }

                        geom.Parent = parentGeom;
                    }
                }

                // Caching happens after the parents are resolved, so a later cache hit returns an
                // article that is complete in the same way.
                if (store.UseCatalogueCache)
                {
                    store.ArticleCacheStats[1]++;
                    store.ArticleCache.Add(nodeID, luminaire);
                }

                return luminaire;
            }
        }

        /// <summary>
        /// Gets the shape id for the gui.
        /// </summary>
        /// <param name="dxShape3DID">The dx shape3 DID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public int GetGUIShapeID(int dxShape3DID, bool transaction)
        {
            // -1 is returned when no LuminaireTypeInformation row has this Shape3D.
            int id = -1;

            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("dxShape3DID", OleDbType.Integer, dxShape3DID));
            using (var table = this.ExecuteDBQuery(
            @"SELECT DISTINCT LuminaireTypeInformation.GUIShapeID
                                 FROM LuminaireTypeInformation
                                 WHERE LuminaireTypeInformation.Shape3D=[dxShape3DID:]", paraList, transaction))
            {
                if (table.Rows.Count > 0)
                {
                    // If the shape maps to several distinct GUI shape IDs, only the first returned
                    // is used; the query has no ORDER BY.
                    id = Convert.ToInt32(table.Rows[0]["GUIShapeID"]);
                }

                return id;
            }
        }

        /// <summary>
        /// Gets the image of the luminaire.
        /// </summary>
        /// <param name="pictureID">The picture ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public Image GetLuminairePicture(int pictureID, bool transaction)
        {
            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("pictureID", OleDbType.Integer, pictureID));
            using (var table = this.ExecuteDBQuery(
            @"SELECT BinaryContent FROM LuminairePictures WHERE ID=[pictureID:]", paraList, transaction))
            {
                byte[] image;
                if (table.Rows.Count > 0)
                {
                    image = (byte[])table.Rows[0]["BinaryContent"];
                }
                else
                {
                    // A missing picture row gives null rather than an exception, so callers must
                    // check for null.
                    return null;
                }

                // The MemoryStream is not disposed here, because an Image created with
                // Image.FromStream needs its stream to stay open for as long as the image is used.
                return Image.FromStream(new MemoryStream(image));
            }
        }

        /// <summary>
        /// Gets the luminaire ID's corresponding to a group node.
        /// </summary>
        /// <param name="groupNodeID">The ID of the group node.</param>
        /// <param name="transaction">Set to <c>true</c> to run as transaction.</param>
        /// <returns></returns>
        public List<int> GetLuminaireIDsByGroupNode(int groupNodeID, bool transaction)
        {
            List<int> luminaireIDs = new List<int>();

            var paraList = new OleDatabaseCommandParameterCollection();
            paraList.Add(new OleDatabaseCommandParameter("GroupNodeID", OleDbType.Integer, groupNodeID));
            paraList.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeType.Article));

            // Finds article nodes that are parents in NodeLink of the given group node; DISTINCT
            // lists each article once even if it is linked more than once.
            using (var table = this.ExecuteDBQuery(
            @"SELECT DISTINCT Node.ID FROM (NodeLink INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN Node AS Node_1 ON NodeLink.ChildID = Node_1.ID WHERE Node_1.ID=[GroupNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", paraList, transaction))
            {
                int num = table.Rows.Count;
                for (int i = 0; i < num; i++)
                {
                    int id = Convert.ToInt32(table.Rows[i]["ID"]);
                    luminaireIDs.Add(id);
                }

                return luminaireIDs;
            }
        }

        /// <summary>
        /// Gets the name of the manufacturer.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public string GetManufacturerName()
        {
            // Reads the "LicenseKey" option from ToolSettingsAccess and returns whatever
            // ToolLicense.GetLicensee gives for it. The Obsolete attribute makes each caller get
            // the SYSLIB0011 warning.
            return ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey"));
        }
    }
}
