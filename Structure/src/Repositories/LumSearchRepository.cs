/*
 * Persists and reads LUMsearch application nodes and links them to article nodes. Saving turns
 * each ContentList entry into a reused or newly saved Information, LanguageDependentInformation or
 * File record, linked to the application node with its SortNo. An update first strips the old
 * links and file nodes, then writes the list again. Reading builds an application from its node
 * subtype and three content lists and keeps it in the shared RepositoryStorage object cache.
 * Assignment lists present applications as LanguageDependentInformation whose Tag holds the node
 * ID, which the article save uses to link articles to applications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;
using System.Data.OleDb;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.Repositories
{
    /// <summary>
    /// Helper repositories are resolved through Locator inside each method rather than held in
    /// fields.
    /// </summary>
    internal class LumSearchRepository : DataRepository
    {
        public LumSearchRepository(DBI dbi) 
            : base(dbi)
        {
        }

        /// <summary>
        /// Returns the application node ID, or -1 when any step throws. Every exception is caught,
        /// and when transaction is true the whole save is rolled back. newApplication chooses
        /// between creating a new node and rewriting the contents of the existing node
        /// lumsearchApplication.ID. Nested repository calls always get true for their transaction
        /// flag, whatever was passed in.
        /// </summary>
        public int SaveLUMsearchApplication(LUMsearchApplication lumsearchApplication, bool newApplication, bool transaction)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            // An empty UpdateGUID is replaced with a fresh GUID before either path runs, so new
            // and updated applications both come out with one set.
            if (lumsearchApplication.UpdateGUID == string.Empty)
            { lumsearchApplication.UpdateGUID = Guid.NewGuid().ToString(); }

            int lumsearchID;

            if (newApplication)
            {
                if (transaction)
                {
                    BeginTransaction();
                }
                //Save
                try
                {
                    //Make sure a Type-Information (Dial defined Info Type 25 (TypeInformation)) has a unique Content for each LUMsearch application
                    //Find this info in LUMsearch application. Only the first one is checked for unintended multiple uses
                    foreach (NumberedObject obj in lumsearchApplication.ContentList)
                    {
                        Information info = obj.Content as Information;
                        if (info != null && info.DialDefined == 1 && info.InformationTypeID == (int)StructureEnums.InformationTyp.InformationTypeInformation)
                        {
                            // A result of -1 means no matching Information row exists. The save
                            // loop below relies on the same convention to choose between reusing
                            // an ID and saving a new row.
                            int noUse = structureRepo.CheckInformationInDB(info, true);
                            if (noUse == -1) { break; } //The Dial-defined Info Type 25 is free

                            //The Dial-defined Info Type 25 exists. So define a GUID to avoid double-usage
                            info.Content = Guid.NewGuid().ToString();
                            // Setting Content to a GUID string makes the later
                            // CheckInformationInDB call miss, so the save loop stores a new
                            // Information row instead of linking the one already in use.
                            break;
                        }
                    }

                    //Create the LUMsearch application used for this luminaire
                    lumsearchID = structureRepo.CreateNewNode((int)StructureEnums.NodeTypes.LUMsearchApplication, (int)StructureEnums.NodeSubTypes.LumsearchApplication, string.Empty, true);
                    // A -1 node ID is turned into an exception so the catch block rolls back and
                    // the method returns -1.
                    if (lumsearchID == -1)
                    {
                        throw new Exception();
                    }
                    // The parent ID is the integer value of NodeTypes.Structure.
                    // DeleteLUMsearchApplication removes the link from that same parent.
                    Locator.Resolve<StructureRepository>().CreateLink((int)StructureEnums.NodeTypes.Structure, StructureEnums.TableNames.Node, lumsearchID, StructureEnums.TableNames.Node);

                    //Save all Infos as abstract, language-dependent or file-based info
                    foreach (NumberedObject obj in lumsearchApplication.ContentList)
                    {
                        // Every link made for this entry carries its SortNo. That number is the
                        // only record of the content order, because reading concatenates the lists
                        // by kind.
                        int sortNo = obj.SortNo;
                        // The second test keeps LanguageDependentInformation objects out of this
                        // branch so they reach the next one.
                        if (obj.Content is Information
                            && !(obj.Content is LanguageDependentInformation))
                        {
                            //Save new Info or use existing one
                            Information info = (Information)obj.Content;
                            // A matching row is reused by its ID. Otherwise a new ID comes from
                            // GetNextFreeId and is written into info before saving, so the
                            // caller's object ends up holding the stored ID.
                            int id = structureRepo.CheckInformationInDB(info, true);
                            if (id == -1)
                            {
                                //Info not found in DB >> Save new one
                                int nextIdForInfo = Locator.Resolve<StructureRepository>().GetNextFreeId("Information", true);
                                info.ID = nextIdForInfo;
                                structureRepo.SaveInformation(info);
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, info.ID, StructureEnums.TableNames.Information, sortNo);
                            }
                            else
                            {
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, id, StructureEnums.TableNames.Information, sortNo);
                            }
                        }
                        else if (obj.Content is LanguageDependentInformation)
                        {
                            //Save new LanguageDependentInformation or use existing one
                            LanguageDependentInformation ldInfo = (LanguageDependentInformation)obj.Content;

                            if (string.IsNullOrWhiteSpace(ldInfo.TypeName))
                            { ldInfo.TypeName = "0"; }
                            // No name for the LDInfo -->ensure no NULL is transfered

                            int id = structureRepo.CheckLanguageDependentInformationInDB(ldInfo, true);
                            // The TypeName, defaulted to "0" above, is also passed to each link,
                            // so the link row records it too.
                            if (id == -1)
                            {
                                //Info not found in DB >> Save new one
                                int nextIdForInfo = Locator.Resolve<StructureRepository>().GetNextFreeId("LanguageDependentInfo", true);
                                ldInfo.ID = nextIdForInfo;
                                structureRepo.SaveLanguageDependentInformation(ldInfo);
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, ldInfo.ID, StructureEnums.TableNames.LanguageDependentInfo, sortNo, ldInfo.TypeName); //typename added
                            }
                            else
                            {
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, id, StructureEnums.TableNames.LanguageDependentInfo, sortNo, ldInfo.TypeName); //typename added
                            }

                        }
                        else if (obj.Content is Structure.File)
                        {
                            //FileInformation
                            Structure.File file = (Structure.File)obj.Content;
                            // SaveFile returns the file node's ID, and -1 aborts the whole save.
                            // The link targets the Node table because each file is stored as a
                            // node.
                            int fileId = fileRepo.SaveFile(file, true);
                            if (fileId == -1)
                            { throw new Exception("File not saved"); }
                            structureRepo.CreateLink(lumsearchID, StructureEnums.TableNames.Node, fileId, StructureEnums.TableNames.Node, sortNo);
                        }
                        else
                        {
                            // Any other content type aborts the save. With a transaction, links
                            // already written for earlier entries are rolled back; without one
                            // they stay in place.
                            throw new Exception("Type unknown");
                        }
                    }


                    // The commit comes only after every entry succeeded, and the returned node ID
                    // is the success signal.
                    if (transaction)
                    {
                        EndTransaction();
                    }
                    return lumsearchID;
                }
                catch
                {
                    if (transaction)
                    {
                        RollBackTransaction();
                    }
                    // Every exception ends up here, including the ones thrown deliberately above.
                    // The cause is not passed on, so callers see only -1.
                    return -1;
                }
            }
            else
            {
                if (transaction)
                {
                    BeginTransaction();
                }
                //Update
                try
                {
                    //Find All LUMsearch-ImageFileNodes in Application and delete them
                    List<int> idsLumsearchFileNodes = fileRepo.GetFileNodeIDList(lumsearchApplication.ID, true);

                    // Each file node of the application is removed together with its parent links,
                    // info links, language-dependent links and child links before the node itself,
                    // so no link row points at a deleted node. The files are saved again as new
                    // nodes in the loop below.
                    foreach (int id in idsLumsearchFileNodes)
                    {
                        structureRepo.DeleteLinks(id, true);
                        structureRepo.DeleteAllInfoLinks(id, true);
                        structureRepo.DeleteAllLangDepInfoLinks(id, true);
                        structureRepo.DeleteAllNodeLinks(id, true);
                        structureRepo.DeleteNode(id, true);
                    }

                    // The application node keeps its ID and is never passed to DeleteLinks or
                    // DeleteNode. Only its info, language-dependent and node links are cleared, so
                    // the loop below can rebuild them from ContentList.
                    structureRepo.DeleteAllInfoLinks(lumsearchApplication.ID, true);
                    structureRepo.DeleteAllLangDepInfoLinks(lumsearchApplication.ID, true);
                    structureRepo.DeleteAllNodeLinks(lumsearchApplication.ID, true);

                    lumsearchID = lumsearchApplication.ID;

                    //Save all Infos, language-dependent or file-based info
                    foreach (NumberedObject obj in lumsearchApplication.ContentList)
                    {
                        int sortNo = obj.SortNo;
                        // This loop mirrors the create path entry by entry, so a change to one
                        // branch usually belongs in both.
                        if (obj.Content is Information
                            && !(obj.Content is LanguageDependentInformation))
                        {
                            //Save new Info or use existing one
                            Information info = (Information)obj.Content;
                            int id = structureRepo.CheckInformationInDB(info, true);
                            if (id == -1)
                            {
                                //Info not found in DB >> Save new one
                                int nextIdForInfo = Locator.Resolve<StructureRepository>().GetNextFreeId("Information", true);
                                info.ID = nextIdForInfo;
                                structureRepo.SaveInformation(info);
                                Locator.Resolve<StructureRepository>().CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, info.ID, StructureEnums.TableNames.Information, sortNo);
                            }
                            else
                            {
                                Locator.Resolve<StructureRepository>().CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, id, StructureEnums.TableNames.Information, sortNo);
                            }
                        }
                        else if (obj.Content is LanguageDependentInformation)
                        {
                            //Save new LanguageDependentInformation or use existing one
                            LanguageDependentInformation ldInfo = (LanguageDependentInformation)obj.Content;
                            if (string.IsNullOrWhiteSpace(ldInfo.TypeName))
                            { ldInfo.TypeName = "0"; }
                            int id = structureRepo.CheckLanguageDependentInformationInDB(ldInfo, true);
                            if (id == -1)
                            {
                                //Info not found in DB >> Save new one
                                int nextIdForInfo = Locator.Resolve<StructureRepository>().GetNextFreeId("LanguageDependentInfo", true);
                                ldInfo.ID = nextIdForInfo;
                                structureRepo.SaveLanguageDependentInformation(ldInfo);
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, ldInfo.ID, StructureEnums.TableNames.LanguageDependentInfo, sortNo, ldInfo.TypeName); //typename added
                            }
                            else
                            {
                                structureRepo.CreateLinkIfNotExists(lumsearchID, StructureEnums.TableNames.Node, id, StructureEnums.TableNames.LanguageDependentInfo, sortNo, ldInfo.TypeName);
                            }

                        }
                        else if (obj.Content is Structure.File)
                        {
                            //FileInformation
                            Structure.File file = (Structure.File)obj.Content;
                            // Its old node was deleted above, so the ID is reset to -1, the marker
                            // this code uses for unsaved objects, before SaveFile stores it again.
                            file.ID = -1;
                            int fileId = fileRepo.SaveFile(file, true);
                            if (fileId == -1) { throw new Exception("File not saved"); }
                            structureRepo.CreateLink(lumsearchID, StructureEnums.TableNames.Node, fileId, StructureEnums.TableNames.Node, sortNo);
                        }
                        else
                        {
                            throw new Exception("Type unknown");
                        }
                    }


                    // Committing only here means the deletions above are undone together with a
                    // failed re-save when a transaction is used.
                    if (transaction)
                    {
                        EndTransaction();
                    }

                    return lumsearchID;
                }
                catch
                {
                    if (transaction)
                    {
                        RollBackTransaction();
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// Removes an application node, its subnodes and its links inside a transaction that is
        /// always opened here. Returns true after the commit and false after a rollback. With
        /// removeLinks set, DeleteNodeLinks also runs for the node.
        /// </summary>
        public bool DeleteLUMsearchApplication(int nodeID, bool removeLinks)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            BeginTransaction();
            try
            {
                // Subnodes are read before DeleteSubNodes runs, because the partnumber cleanup at
                // the end still needs them after they are gone from the database.
                List<Node> subNodes = structureRepo.GetSubNodes(nodeID, true);

                //Delete Subnodes Recursive
                structureRepo.DeleteSubNodes(nodeID, true);

                //Delete Links to parent node(s) (should there be any...)
                structureRepo.DeleteLinks(nodeID, true);

                //Delete Links to childs
                structureRepo.DeleteAllNodeLinks(nodeID, true);

                //Delete Links to used LangDepInfos(-->here it's the Ldi with LUMsearch's Content)
                structureRepo.DeleteAllLangDepInfoLinks(nodeID, true);

                //Delet node itself
                structureRepo.DeleteNode(nodeID, true);


                //Delete Link from parent to LUMsearch-Application node
                structureRepo.DeleteLink((int)StructureEnums.NodeTypes.Structure, nodeID, StructureEnums.TableNames.Node, true);

                //Delete Links from partnumber nodes to deleted LUMsearchApplication node:
                List<Node> subNodesLumsearch = subNodes.Where(n => n.Type == StructureEnums.NodeTypes.Partnumber && n.SubType == StructureEnums.NodeSubTypes.PartnumberLUMsearchApplication).ToList();
                // Only subnodes of type Partnumber with subtype PartnumberLUMsearchApplication
                // lose their links here; the other captured subnodes are ignored.
                foreach (var n in subNodesLumsearch)
                {
                    structureRepo.DeleteLinks(n.Id,true);
                }

                if (removeLinks)
                {
                    structureRepo.DeleteNodeLinks(nodeID, true);
                }

                EndTransaction();
                return true;
            }
            catch (Exception)
            {
                RollBackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Links an article node to LUMsearch application nodes. Type 39 entries among the
        /// article's language-dependent infos whose Tag is an int[] are replaced by a direct node
        /// link to tags[0]. Given the Tag layout built by GetLUMseachApplicationsAsAssignmentList,
        /// tags[0] is the application node ID. Applications with ID -1 are then matched by
        /// NameString against the language 0 assignment list and linked to every node with that
        /// name.
        /// </summary>
        public void SaveLUMsearchApplicationForArticle(Article luminaire, bool transaction)
        {

            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            //Hinzugefügte Link-LdIs (LUMsearch Name/ID in Artikel=ID in LaungureDependenInfo-Node) suchen
            List<int> foundLdiForLsApplication = new List<int>();
            foreach(LanguageDependentInformation ldi in luminaire.LangDepInfos)
            {
                if (ldi.InformationTypeID == 39)
                {
                    int[] tags;
                    // Entries without an int[] Tag are skipped and keep their language-dependent
                    // link.
                    if ((tags = ldi.Tag as int[]) != null)
                    {
                        foundLdiForLsApplication.Add(tags[0]);
                        // The article is linked straight to the application node, and its link to
                        // the carrying language-dependent info is dropped next, so the assignment
                        // survives only as a node link.
                        structureRepo.CreateLinkIfNotExists(luminaire.ID,StructureEnums.TableNames.Node,tags[0],StructureEnums.TableNames.Node);
                        // Delete Lilnkld, if exists
                        structureRepo.DeleteLink(luminaire.ID,StructureEnums.TableNames.Node,ldi.ID, StructureEnums.TableNames.LanguageDependentInfo,transaction);
                    }
                }
            }


            //Für alle neuen LS-Applications 
            foreach (LUMsearchApplication lsApplication in luminaire.LUMSearchApplications.Where(application => application.ID==-1 && !foundLdiForLsApplication.Contains(application.ID)))
            {
                //Get all LS-Applications with same name and create link to n
                GetLUMseachApplicationsAsAssignmentList(0, transaction).Where(ldi => ldi.DialDefined == 1 && ldi.InformationTypeID == (int)StructureEnums.InformationTyp.LS_Application && lsApplication.NameString == ldi.Content).ToList()
                    .ForEach(ldiPsWithID => {
                            int[] tags;
                            // Only the node ID in tags[0] is used. When two application nodes
                            // share one name, the article is linked to both.
                            if ((tags = ldiPsWithID.Tag as int[]) != null)
                            {
                                Locator.Resolve<StructureRepository>().CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, tags[0], StructureEnums.TableNames.Node);
                            }

                        });

            }

        }

        /// <summary>
        /// Returns every LUMsearch application node that is a direct child of nodeID, each fully
        /// loaded through GetLUMseachApplication. The list is empty when there are none.
        /// </summary>
        public List<LUMsearchApplication> GetNodeLUMsearchApplicationList(int nodeID, int langID, bool transaction)
        {
            List<LUMsearchApplication> applications = new List<LUMsearchApplication>();

            //Partnumber must be assigned to node
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeLUMsearchApplication", OleDbType.Integer, (int)StructureEnums.NodeTypes.LUMsearchApplication));

            // The [Name:] markers in the query are filled from the parameter of the same name. The
            // join runs from the parent node through NodeLink to the child node, so only direct
            // children of the application type are found.
            using (DataTable table = ExecuteDBQuery("SELECT LUMsearchApplicationNode.ID AS LUMsearchApplicationNodeID\n            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS LUMsearchApplicationNode ON NodeLink.ChildID = LUMsearchApplicationNode.ID\n            WHERE Node.ID=[NodeID:] AND LUMsearchApplicationNode.NodeTypeID=[NodeTypeLUMsearchApplication:]", parameters, transaction))
            {
                for (int i = 0, ubound = table.Rows.Count; i < ubound; i++)
                {
                    int id = Convert.ToInt32(table.Rows[i]["LUMsearchApplicationNodeID"]);

                    // Each application goes through the cache-aware loader, so with the catalogue
                    // cache on, repeated calls for the same node return the cached object.
                    LUMsearchApplication application = GetLUMseachApplication(id, langID, transaction);

                    applications.Add(application);
                }
            }

            return applications;
        }

        /// <summary>
        /// Loads one application by node ID, or returns null when no Node row has that ID. Cache
        /// keys use the node ID alone, for example node 42 is stored under "lumappl_42".
        /// ObjectCacheStats[0] counts hits, and [1] counts misses that were then loaded and stored.
        /// </summary>
        public LUMsearchApplication GetLUMseachApplication(int applicationNodeID, int langID, bool transaction)
        {
            string key = "lumappl_" + applicationNodeID.ToString();
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            if (storage.UseCatalogueCache)
            {
                object obj;

                if (storage.ObjectCache.TryGetItem(key, out obj))
                {
                    LUMsearchApplication fromCache = (LUMsearchApplication)obj;
                    storage.ObjectCacheStats[0]++; //number of cache hits

                    return fromCache;
                }
            }

            LUMsearchApplication application = new LUMsearchApplication();
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            //Get Node-Subtype
            int nodeSubType;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parametersSubType = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersSubType.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, applicationNodeID));
            using (DataTable table1 = ExecuteDBQuery("SELECT Node.NodeSubTypeID\n            FROM Node\n            WHERE Node.ID=[NodeID:]", parametersSubType, transaction))
            {
                // A missing node returns null before anything is cached, so an unknown ID goes to
                // the database again on every call.
                if (table1.Rows.Count > 0)
                {
                    nodeSubType = (int)table1.Rows[0]["NodeSubTypeID"];
                }
                else
                {
                    return null;
                }
            }

            // NodeType is set from the enum rather than read, since the query only returns the
            // subtype.
            application.NodeType = (int)StructureEnums.NodeTypes.LUMsearchApplication;
            application.ID = applicationNodeID;
            application.NodeSubType = nodeSubType;

            //Language-Dependent Information
            List<NumberedObject> langDepInfoList = structureRepo.GetLanguageDependentInformationListWithSortNo(applicationNodeID, langID, transaction);
            //Information (like OS or TYP-Information)
            List<NumberedObject> infoList = structureRepo.GetInformationListWithSortNo(applicationNodeID,transaction);
            //Files
            List<NumberedObject> fileList = fileRepo.GetFileListWithSortNoUsingCache(applicationNodeID, transaction);


            // ContentList is filled by kind: language-dependent entries first, then Information,
            // then files. Each entry keeps the SortNo it was read with, so code that needs the
            // saved order must sort by SortNo.
            application.ContentList.AddRange(langDepInfoList);
            application.ContentList.AddRange(infoList);
            application.ContentList.AddRange(fileList);

            // Add To Cache
            if (storage.UseCatalogueCache)
            {
                storage.ObjectCache.Add(key, application);
                storage.ObjectCacheStats[1]++; //number of misses
            }
            
            return application;
        }

        /// <summary>
        /// Lists every Dial-defined LS_Application language-dependent info in langID that is
        /// attached to a LUMsearch application node, one entry per node and info pair. Tag holds
        /// {application node ID, LumsearchApplication subtype}, and
        /// SaveLUMsearchApplicationForArticle reads the first element.
        /// </summary>
        public List<LanguageDependentInformation> GetLUMseachApplicationsAsAssignmentList(int langID,bool transaction)
        {
            List<LanguageDependentInformation> ldis = new List<LanguageDependentInformation>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.LUMsearchApplication));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, StructureEnums.NodeSubTypes.LumsearchApplication));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parameters.Add(new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)StructureEnums.InformationTyp.LS_Application));

            // Content is cut to its first 65000 characters and grouped on. Because the filters sit
            // in HAVING, every filtered column also appears in GROUP BY. The inner join on
            // NodeLink.ChildID drops application nodes that have no parent link, and Used is the
            // count of parent links minus one; for example, three parent links give Used 2.
            using (DataTable table = ExecuteDBQuery(
                "SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used\n" +
                "            FROM ((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID\n" +
                "            GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "            HAVING ((Node.NodeTypeID=[NodeTypeID:]) AND (Node.NodeSubTypeID=[NodeSubTypeID:]) AND (LanguageDependentInfo.DialDefined=1) AND (LanguageDependentInfo.LanguageID=[LangID:]) AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:])"
                , parameters, transaction))
            {
                for (int i = 0, ubound = table.Rows.Count; i < ubound; i++)
                {
                    int id = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                    string name = (string)table.Rows[i]["Content"];
                    int nodeId = Convert.ToInt32(table.Rows[i]["NodeID"]);
                    int subnodeID = (int)StructureEnums.NodeSubTypes.LumsearchApplication;
                    int[] nodeInfo = { nodeId, subnodeID };
                    // DialDefined and InformationTypeID repeat the values the query filtered on,
                    // so callers can filter the list again by them, as the article save does.
                    LanguageDependentInformation ldi = new LanguageDependentInformation { ID = id, Content = name, LangID = langID, InformationTypeID = (int)StructureEnums.InformationTyp.LS_Application, DialDefined = 1, Tag = nodeInfo };
                    ldis.Add(ldi);
                }
            }

            return ldis;
        }

        /// <summary>
        /// Returns the luminaire table of all articles not in Rejected status, with an added
        /// UseInLumSearch column. Rows with no ArticleNodeID are always removed. With
        /// removeUnusedArticles set, rows whose node lacks the active flag are removed as well.
        /// </summary>
        public DataTable GetLuminaireTableForLumSearchImport(bool removeUnusedArticles, bool useTransaction)
        {
            ArticleRepository artRepos = Locator.Resolve<ArticleRepository>();
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // This is a search template: it matches nodes carrying a Dial-defined
            // LS_activeInLUMsearch info whose content is "True".
            Information info = new Information { InformationTypeID = (int)StructureEnums.InformationTyp.LS_activeInLUMsearch, DialDefined = 1, Content = "True" };
            List<int> articleNodeIDs = structureRepo.GetNodeIdsWithInformation(info, useTransaction);

            //Get All Articles Status not Rejected
            DataTable tableArticles = artRepos.GetLuminaireTableWithoutStatus(ArticleStatus.Rejected, useTransaction);
            tableArticles.Columns.Add("UseInLumSearch", typeof(bool));

            // The loop walks from the last row down so RemoveAt never shifts rows still to be
            // visited. For example, with rows 0 to 4 and row 3 removed, the loop continues at row
            // 2, whose index is unchanged.
            for (int n = tableArticles.Rows.Count - 1; n >= 0; n--)
            {
                if (tableArticles.Rows[n]["ArticleNodeID"] == DBNull.Value)
                {
                    tableArticles.Rows.RemoveAt(n);
                    continue;
                }

                // An article counts as usable when its node carries the
                // LS_activeInLUMsearch info with content "True"; only those rows survive when
                // removeUnusedArticles is set.
                bool use = articleNodeIDs.Contains((int)tableArticles.Rows[n]["ArticleNodeID"]);
                tableArticles.Rows[n]["UseInLumSearch"] = use;

                if (removeUnusedArticles && !use)
                {
                    tableArticles.Rows.RemoveAt(n);
                }
            }

            return tableArticles;
        }
    }
}
