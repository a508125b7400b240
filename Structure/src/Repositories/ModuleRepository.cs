/*
 * Reads, writes and lists module nodes and their channels in an OLE DB node-and-link database,
 * using the StructureRepository, GeometryRepository and FileRepository instances that Locator
 * resolves on each call. SaveModule runs one transaction. A module with ID -1 gets a new node
 * linked under node 3. An existing module has its language-dependent info, its info and its
 * child-node links deleted and rewritten. In both cases its geometries and channels are then saved
 * and linked, and SaveChannel does the same work for a channel's geometries and files inside that
 * transaction. GetModule assembles a Module from the same lookups and can cache it per module and
 * language. The scan methods run a grouped query with ID, Name and Used columns, correct Used for
 * links from node 3, and filter rows by their Deleted status.
 */
using System;
using System.Collections.Generic;
using Dial.Data.OleDatabases;
using System.Data;
using System.Data.OleDb;
using Structure.Repositories;
using StructureEnums;
using Structure;

namespace Structure.Repositories
{
    /// <summary>
    /// Repository for module nodes; every query and transaction call goes through the
    /// DataRepository base built on the given DBI.
    /// </summary>
    internal class ModuleRepository : DataRepository
    {
        public ModuleRepository(DBI dbi)
            : base(dbi)
        {
            
        }

        #region ---------- Save ----------

        /// <summary>
        /// Returns the module's ID and, for a new module, writes the freshly created node ID into
        /// module.ID; any failure rolls back the whole save and rethrows.
        /// </summary>
        public int SaveModule(Module module)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();

            // ID -1 marks a module that has no node yet; any other value is treated as an existing
            // node to update.
            if (module.ID == -1)
            {
                #region ----- save new Module -----

                BeginTransaction();
                try
                {
                    // The new ID must be stored in module.ID before the next calls, because they
                    // all use it as the parent of the links and info they write.
                    module.ID = structureRepository.CreateNewNode(module.NodeType, module.NodeSubType, string.Empty, true);
                    // Links the new node as a child of node 3. The private GetModuleList later
                    // resets Used to 0 for a module whose only parent link comes from node 3, so
                    // this link alone does not count as a use.
                    structureRepository.CreateLinkIfNotExists(3, StructureEnums.TableNames.Node, module.ID, StructureEnums.TableNames.Node);
                    structureRepository.SaveLangDepInfoList(module, true);
                    structureRepository.SaveInformationList(module, true);
                    // save geometry
                    foreach (Geometry geometry in module.Geometries)
                    {
                        // A LinkOnly geometry is not written again; its existing ID is only linked
                        // to the module. Any other geometry is saved first, and the ID that
                        // SaveGeometry returns is the one linked.
                        int geometryId = geometry.ID;
                        if (!geometry.LinkOnly)
                        {
                            geometryId = geometryRepository.SaveGeometry(geometry, true);
                        }
                        structureRepository.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, geometryId, StructureEnums.TableNames.Node);
                    }
                    // save channel
                    foreach (Channel channel in module.Channels)
                    {
                        // Passing true keeps the channel's writes inside the transaction opened
                        // above, so a failure in a channel also undoes the module node.
                        int channelID = SaveChannel(channel, true);
                        structureRepository.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, channelID, StructureEnums.TableNames.Node);
                    }

                    // Commits only after every node, info list, geometry and channel has been
                    // written; any exception before this point reaches the catch.
                    EndTransaction();
                }
                catch
                {
                    // The node created above is undone by the rollback, so module.ID is set back
                    // to -1 and a retry goes through the new-module path again before the
                    // exception is rethrown.
                    RollBackTransaction();
                    module.ID = -1;
                    throw;
                }

                #endregion save new Module

                return module.ID;
            }
            else
            {
                #region ----- save existing Module -----

                BeginTransaction();
                try
                {
                    // Existing info is replaced, not merged: the old links are deleted first, and
                    // then the lists now held on the module are written.
                    structureRepository.DeleteAllLangDepInfoLinks(module.ID, true);
                    structureRepository.SaveLangDepInfoList(module, true);

                    structureRepository.DeleteAllInfoLinks(module.ID, true);
                    structureRepository.SaveInformationList(module, true);

                    // Removes the module's child-node links, so geometries and channels no longer
                    // in the module's lists stay unlinked once the loops below relink the current
                    // ones.
                    structureRepository.DeleteAllNodeLinks(module.ID, true);
                    // save geometry
                    foreach (Geometry geometry in module.Geometries)
                    {
                        int geometryId = geometry.ID;
                        if (!geometry.LinkOnly)
                        {
                            geometryId = geometryRepository.SaveGeometry(geometry, true);
                        }
                        structureRepository.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, geometryId, StructureEnums.TableNames.Node);
                    }
                    // save channel
                    foreach (Channel channel in module.Channels)
                    {
                        int channelID = SaveChannel(channel, true);
                        structureRepository.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, channelID, StructureEnums.TableNames.Node);
                    }

                    // Runs after relinking so the children that are kept are linked again before
                    // the clean-up of unlinked items; it shares the transaction.
                    structureRepository.CleanUpDatabase(true);

                    // Commits the replaced info, the relinked children and the clean-up together.
                    EndTransaction();
                }
                catch
                {
                    // Unlike the new-module path, the ID is kept, since the node existed before
                    // this call.
                    RollBackTransaction();
                    throw;
                }

                #endregion save existing Module

                return module.ID;
            }
        }

        #endregion

        #region ---------- Delete ----------

        /// <summary>
        /// Removes the module's node links and then cleans up unlinked items. It opens no
        /// transaction of its own and passes the caller's flag through to both calls.
        /// </summary>
        public void DeleteModule(int moduleID,bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            structureRepository.DeleteNodeLinks(moduleID, transaction);
            // remove any unlinked items
            structureRepository.CleanUpDatabase(transaction);
        }

        #endregion

        #region ---------- Get ----------
                
        /// <summary>
        /// Returns a cached Module when the catalogue cache is on and holds the key; otherwise it
        /// loads the module, adds it to the cache when caching is on, and returns it.
        /// </summary>
        public Module GetModule(int moduleID, int langID, bool transaction)
        {
            // For module 42 in language 1 the key is "module_42_1".
            string cacheKey = "module_" + moduleID.ToString() + "_" + langID.ToString();
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();

            object obj;
            // The key depends on the ID and the language, so each language has its own cache
            // entry. A later save does not refresh the cache entry.
            if (repStorage.UseCatalogueCache && repStorage.ObjectCache.TryGetItem(cacheKey, out obj))
            {
                Module module = (Module)obj;
                // ObjectCacheStats[0] counts cache hits; ObjectCacheStats[1] below counts modules
                // loaded and added.
                repStorage.ObjectCacheStats[0]++;
                return module;
            }

            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();
            // The module is built from its node subtype, language-independent info, info in
            // langID, geometries and fully loaded channels; NodeType is not set here.
            Module m = new Module()
            {
                NodeSubType = structureRepository.GetNodeSubTypeId(moduleID, transaction),
                ID = moduleID,
                Infos = structureRepository.GetInformationList(moduleID, transaction),
                LangDepInfos = structureRepository.GetLanguageDependentInformationList(moduleID, langID, transaction),
                Geometries = geometryRepository.GetGeometryList(moduleID, langID, transaction),
                Channels = GetChannelList(moduleID, langID, transaction)
            };

            if (repStorage.UseCatalogueCache)
            {
                repStorage.ObjectCache.Add(cacheKey, m);
                repStorage.ObjectCacheStats[1]++;
            }

            return m;
        }

        /// <summary>
        /// Loads one channel with its info, geometries and file list. Channels are not cached
        /// separately; they are cached only as part of a cached Module.
        /// </summary>
        private Channel GetChannel(int channelID, int langID, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();
            Channel c = new Channel()
            {
                NodeSubType = structureRepository.GetNodeSubTypeId(channelID, transaction),
                ID = channelID,
                Infos = structureRepository.GetInformationList(channelID, transaction),
                LangDepInfos = structureRepository.GetLanguageDependentInformationList(channelID, langID, transaction),
                Geometries = geometryRepository.GetGeometryList(channelID, langID, transaction),
                Files = fileRepository.GetFileList(channelID, transaction)
            };
            return c;
        }

        /// <summary>
        /// Saves one channel and returns its ID, setting channel.ID when a node is created. It
        /// opens no transaction itself, so SaveModule's transaction covers it. The caller links the
        /// channel to its module, and a new channel gets no link to node 3.
        /// </summary>
        private int SaveChannel(Channel channel, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();

            if (channel.ID == -1)
            {
                #region ----- save new Channel -----

                // The ID is stored before the info and geometry links are written, because those
                // use channel.ID as the parent.
                channel.ID = structureRepository.CreateNewNode(channel.NodeType, channel.NodeSubType, string.Empty, transaction);
                structureRepository.SaveLangDepInfoList(channel, transaction);
                structureRepository.SaveInformationList(channel, transaction);
                // save geometry
                foreach (Geometry geometry in channel.Geometries)
                {
                    int geometryId = geometry.ID;
                    // As for modules, a LinkOnly geometry is only linked under its existing ID,
                    // and any other geometry is saved first.
                    if (!geometry.LinkOnly)
                    {
                        geometryId = geometryRepository.SaveGeometry(geometry, transaction);
                    }
                    structureRepository.CreateLinkIfNotExists(channel.ID, StructureEnums.TableNames.Node, geometryId, StructureEnums.TableNames.Node);
                }
                // save file
                fileRepository.SaveFileList(channel.ID, channel.Files, transaction);

                #endregion save new Channel

                return channel.ID;
            }
            else
            {
                #region ----- save existing Channel -----

                // Same delete-then-rewrite order as for an existing module: old links go first,
                // then the current lists are written.
                structureRepository.DeleteAllLangDepInfoLinks(channel.ID, transaction);
                structureRepository.SaveLangDepInfoList(channel, transaction);

                structureRepository.DeleteAllInfoLinks(channel.ID, transaction);
                structureRepository.SaveInformationList(channel, transaction);

                // Child-node links of the channel are dropped before its geometries are relinked
                // below; no clean-up runs here, and SaveModule's CleanUpDatabase call afterwards
                // covers this.
                structureRepository.DeleteAllNodeLinks(channel.ID, transaction);
                // save geometry
                foreach (Geometry geometry in channel.Geometries)
                {
                    int geometryId = geometry.ID;
                    if (!geometry.LinkOnly)
                    {
                        geometryId = geometryRepository.SaveGeometry(geometry, transaction);
                    }
                    structureRepository.CreateLinkIfNotExists(channel.ID, StructureEnums.TableNames.Node, geometryId, StructureEnums.TableNames.Node);
                }
                // save file
                fileRepository.SaveFileList(channel.ID, channel.Files, transaction);

                #endregion save existing Channel

                return channel.ID;
            }
        }

        /// <summary>
        /// Lists only the subnodes of type Channel, loading each one through GetChannel in the
        /// order GetSubNodes returns them; if there are none, the list is empty.
        /// </summary>
        public List<Channel> GetChannelList(int nodeID, int langID, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            List<Channel> channels = new List<Channel>();
            foreach (Node childNode in structureRepository.GetSubNodes(nodeID, (int)NodeTypes.Channel, transaction))
            {
                channels.Add(GetChannel(childNode.Id, langID, transaction));
            }
            return channels;
        }

        #endregion

        #region ---------- scan ----------

        /// <summary>
        /// Filters the full module list to the given IDs. Output rows follow the order of nodeIds,
        /// and a repeated ID gives a repeated row; an empty list gives an empty table with the same
        /// columns, because Clone copies the schema only.
        /// </summary>
        public DataTable GetModuleList(int langID, List<int> nodeIds, bool transaction)
        {
            // The full list is disposed when the block ends, so its rows are copied into tb
            // through ItemArray instead of being moved.
            using (DataTable module = GetModuleList(langID, transaction))
            {
                DataTable tb = module.Clone();
                if (nodeIds.Count > 0)
                {
                    foreach (int id in nodeIds)
                    {
                        foreach (DataRow row in module.Rows)
                        {
                            if (Convert.ToInt32(row["ID"]) == id)
                            {
                                tb.Rows.Add(row.ItemArray);
                            }
                        }
                    }
                }
                return tb;
            }
        }
                
        /// <summary>
        /// Same columns and filters as the plain module list, but joins the Channels subquery and
        /// keeps only rows whose channel group has IsAbsolutePhotometry = 1.
        /// </summary>
        public DataTable GetAbsoluteModules(int langID,bool transaction)
        {
            return GetModuleList(langID, transaction, "SELECT DISTINCT Node.ID, Left(NameInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used\n                FROM (NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo AS NameInfo INNER JOIN LanguageDependentInfoLink AS NameLink ON NameInfo.ID = NameLink.ChildID) ON Node.ID = NameLink.ParentID) ON NodeLink.ChildID = Node.ID) INNER JOIN (SELECT LampData.IsAbsolutePhotometry, Count(ChannelNode.ID) AS ChannelCount, ChannelLink.ParentID\n                FROM (NodeLink AS ChannelLink INNER JOIN Node AS ChannelNode ON ChannelLink.ChildID = ChannelNode.ID) INNER JOIN (((NodeLink AS LampLink INNER JOIN Node AS LampNode ON LampLink.ChildID = LampNode.ID) INNER JOIN Link AS LampDataRef ON LampNode.ID = LampDataRef.ParentID) INNER JOIN LampData ON LampDataRef.ChildID = LampData.ID) ON ChannelNode.ID = LampLink.ParentID\n                GROUP BY LampData.IsAbsolutePhotometry, LampNode.NodeTypeID, LampNode.NodeSubTypeID, LampDataRef.ChildTableNameID, ChannelNode.NodeTypeID, ChannelNode.NodeSubTypeID, ChannelLink.ParentID\n                HAVING (((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((LampDataRef.ChildTableNameID)=12) AND ((ChannelNode.NodeTypeID)=24) AND ((ChannelNode.NodeSubTypeID)=0))\n                )  AS Channels ON Node.ID = Channels.ParentID\n                GROUP BY Node.ID, Left(NameInfo.Content,65000), Channels.IsAbsolutePhotometry, Channels.ChannelCount, Node.NodeTypeID, Node.NodeSubTypeID, NameInfo.LanguageID, NameInfo.DialDefined, NameInfo.LanguageDependentInfoTypeID\n                HAVING (((Channels.IsAbsolutePhotometry)=1) AND ((Node.NodeTypeID)=[NodeTypeID:]) AND ((Node.NodeSubTypeID)=[NodeSubTypeID:]) AND ((NameInfo.LanguageID)=[LangID:]) AND ((NameInfo.DialDefined)=1) AND ((NameInfo.LanguageDependentInfoTypeID)=[LDIType:]))");
        }

        /// <summary>
        /// Counterpart of GetAbsoluteModules, using IsAbsolutePhotometry = 0 or a null
        /// IsAbsolutePhotometry in its HAVING clause.
        /// </summary>
        public DataTable GetRelativeModules(int langID,bool transaction)
        {
            return GetModuleList(langID, transaction, "SELECT DISTINCT Node.ID, Left(NameInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used\n                FROM (NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo AS NameInfo INNER JOIN LanguageDependentInfoLink AS NameLink ON NameInfo.ID = NameLink.ChildID) ON Node.ID = NameLink.ParentID) ON NodeLink.ChildID = Node.ID) INNER JOIN (SELECT LampData.IsAbsolutePhotometry, Count(ChannelNode.ID) AS ChannelCount, ChannelLink.ParentID\n                FROM (NodeLink AS ChannelLink INNER JOIN Node AS ChannelNode ON ChannelLink.ChildID = ChannelNode.ID) INNER JOIN (((NodeLink AS LampLink INNER JOIN Node AS LampNode ON LampLink.ChildID = LampNode.ID) INNER JOIN Link AS LampDataRef ON LampNode.ID = LampDataRef.ParentID) INNER JOIN LampData ON LampDataRef.ChildID = LampData.ID) ON ChannelNode.ID = LampLink.ParentID\n                GROUP BY LampData.IsAbsolutePhotometry, LampNode.NodeTypeID, LampNode.NodeSubTypeID, LampDataRef.ChildTableNameID, ChannelNode.NodeTypeID, ChannelNode.NodeSubTypeID, ChannelLink.ParentID\n                HAVING (((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((LampDataRef.ChildTableNameID)=12) AND ((ChannelNode.NodeTypeID)=24) AND ((ChannelNode.NodeSubTypeID)=0))\n                )  AS Channels ON Node.ID = Channels.ParentID\n                GROUP BY Node.ID, Left(NameInfo.Content,65000), Channels.IsAbsolutePhotometry, Channels.ChannelCount, Node.NodeTypeID, Node.NodeSubTypeID, NameInfo.LanguageID, NameInfo.DialDefined, NameInfo.LanguageDependentInfoTypeID\n                HAVING (((Channels.IsAbsolutePhotometry)=0) AND ((Node.NodeTypeID)=[NodeTypeID:]) AND ((Node.NodeSubTypeID)=[NodeSubTypeID:]) AND ((NameInfo.LanguageID)=[LangID:]) AND ((NameInfo.DialDefined)=1) AND ((NameInfo.LanguageDependentInfoTypeID)=[LDIType:])) OR (((Channels.IsAbsolutePhotometry) Is Null))");
        }

        /// <summary>
        /// Lists named modules of the Module type and DownLight subtype in langID. Used is the
        /// number of NodeLink rows that have the node as child, and the RIGHT JOIN keeps nodes with
        /// no parent link, which get a Used value of 0.
        /// </summary>
        public DataTable GetModuleList(int langID, bool transaction)
        {
            return GetModuleList(langID, transaction, "SELECT DISTINCT Node.ID, LEFT(LanguageDependentInfo.Content, 65000) AS Name, Count(NodeLink.ChildID) AS Used\n            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID\n            GROUP BY Node.ID, LEFT(LanguageDependentInfo.Content, 65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID\n            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]");
        }

        /// <summary>
        /// Shared pipeline for the scan queries. The query must select ID, Name and Used in that
        /// order and use the placeholders bound below. The result has Used corrected for node-3
        /// links and rows with a Deleted status removed.
        /// </summary>
        private DataTable GetModuleList(int langID, bool transaction, string query)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // Parameters are bound by the names used in the [Name:] placeholders of the query
            // text.
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Module));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)ModuleTypes.DownLight));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parameters.Add(new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)LanguageDependentInfoTypes.LongName));
            DataTable idWithUsed = ExecuteDBQuery(query,parameters,transaction);
            int rows = idWithUsed.Rows.Count;
            List<int> nodeIds = new List<int>();

            for (int i = 0; i < rows; i++)
            {
                int Id = Convert.ToInt32(idWithUsed.Rows[i]["ID"]);
                // Only modules with exactly one parent link are checked below; a count of 2 or
                // more is left as it is.
                if (Convert.ToInt32(idWithUsed.Rows[i]["Used"]) == 1)
                {
                    nodeIds.Add(Id);
                }
            }

            #region ----- verify module is used as subnode? -----

            // When no module has Used = 1, the second query is skipped.
            if (nodeIds.Count>0)
            {
                string formattedIds = string.Empty;
                foreach (int id in nodeIds)
                {
                    // Builds a comma list for the IN clause; for IDs 4 and 9 the loop yields
                    // "4,9," and TrimEnd leaves "4,9".
                    formattedIds += id.ToString() + ",";
                }
                formattedIds=formattedIds.TrimEnd(',');
                // Finds which of those single-linked modules have their one link from parent 3.
                string getFilterQuery = 
                @"SELECT NodeLink.ChildID AS ID
                        FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
                        WHERE ((NodeLink.ParentID=3) AND (NodeLink.ChildID In (" + formattedIds + ")))";
                using (DataTable node = ExecuteDBQuery(getFilterQuery,null,transaction))
                {
                    int rw = node.Rows.Count;
                    for (int i = 0; i < rw; i++)
                    {
                        // Example: a module whose only link is under node 3 has Used = 1 from the
                        // query; it is found here, and its Used becomes 0.
                        int Id = Convert.ToInt32(node.Rows[i]["ID"]);
                        foreach (DataRow row in idWithUsed.Rows)
                        {
                            if (Convert.ToInt32(row["ID"]) == Id)
                            {
                                object[] tmp = row.ItemArray;
                                // Index 2 is the Used column in the SELECT order of all three
                                // callers' queries; the whole ItemArray is written back to change
                                // that one value.
                                tmp[2] = 0;
                                row.ItemArray = tmp;
                            }
                        }
                    }
                }
            }

            #endregion verify module is used as subnode? 
            
            #region ----- remove deleted -----

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parametersStatus = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersStatus.Add(new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.Status));
            parametersStatus.Add(new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)StatusInfoTypes.Deleted)));
            // Returns the IDs of the nodes that have a Status info whose text content equals the
            // Deleted status value.
            string statusQuery = @"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))";
            using (DataTable statusInfoLink = ExecuteDBQuery(statusQuery, parametersStatus, transaction))
            {
                // Rows are collected first and removed after the loop, because removing rows while
                // enumerating the Rows collection would fail.
                List<DataRow> toRemove = new List<DataRow>();
                foreach (DataRow rowToRemove in idWithUsed.Rows)
                {
                    foreach (DataRow rowToCompare in statusInfoLink.Rows)
                    {
                        if (Convert.ToInt32(rowToRemove["ID"])==Convert.ToInt32(rowToCompare["ID"]))
                        {
                            toRemove.Add(rowToRemove);
                            // One match is enough to mark a row, so the inner scan stops there.
                            break;
                        }
                    }
                }

                foreach (DataRow row in toRemove)
                {
                    idWithUsed.Rows.Remove(row);
                }

                // The caller receives and owns this table; only the status table is disposed by
                // the using block.
                return idWithUsed;
            }

            #endregion remove deleted
        }

        /// <summary>
        /// Inverse of the plain module list: it returns only modules that do have a Deleted status.
        /// Used is taken straight from the count, without the node-3 correction.
        /// </summary>
        public DataTable GetDeletedModuleList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.Module));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)StructureEnums.ModuleTypes.DownLight));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            parameters.Add(new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)StructureEnums.LanguageDependentInfoTypes.LongName));
            DataTable idWithUsed
                = ExecuteDBQuery(
                    @"SELECT Node.ID, Left(LanguageDependentInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used
            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID
            GROUP BY Node.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID
            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]",
                    parameters, transaction);
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parametersStatus = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersStatus.Add(new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)StructureEnums.InformationTypes.Status));
            // The value is a string, as in the other status query, and is bound as text because
            // Information.Content is text.
            parametersStatus.Add(new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)StructureEnums.StatusInfoTypes.Deleted)));
            using (DataTable statusInfoLink = ExecuteDBQuery(
                     @"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", parametersStatus, transaction))
            {
                List<DataRow> toRemove = new List<DataRow>();
                foreach (DataRow rowToRemove in idWithUsed.Rows)
                {
                    // Despite its name, isNotDeleted becomes true when the module's ID does appear
                    // among the Deleted status rows; rows that stay false are removed.
                    bool isNotDeleted = false;
                    foreach (DataRow rowToCompare in statusInfoLink.Rows)
                    {
                        if (Convert.ToInt32(rowToRemove["ID"]) == Convert.ToInt32(rowToCompare["ID"]))
                        {
                            isNotDeleted = true;
                            break;
                        }
                    }

                    if (!isNotDeleted)
                    {
                        toRemove.Add(rowToRemove);
                    }
                }

                // Removal happens after the scan for the same reason as in the private
                // GetModuleList.
                foreach (DataRow row in toRemove)
                {
                    idWithUsed.Rows.Remove(row);
                }

                return idWithUsed;
            }
        }
        #endregion

        #region ----- search -----

        /// <summary>
        /// Collects module IDs below NodeID, depth first. It descends into every non-module subnode
        /// but not into module nodes, so modules nested inside a module are not reached. Each ID
        /// appears once, in the order it is first found.
        /// </summary>
        public List<int> SearchModuleNodes(int NodeID, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            List<int> appendedNodes = new List<int>();
            foreach (Node node in structureRepository.GetSubNodes(NodeID, transaction))
            {
                if (node.Type != StructureEnums.NodeTypes.Module)
                {
                    // IDs found in a subtree are merged one by one so that a module reachable
                    // along several paths is added only once.
                    foreach (int subNode in SearchModuleNodes(node.Id, transaction))
                    {
                        if (!appendedNodes.Contains(subNode))
                        {
                            appendedNodes.Add(subNode);
                        }
                    }
                }
                else
                {
                    if (node.Type == StructureEnums.NodeTypes.Module && !appendedNodes.Contains(node.Id))
                    {
                        appendedNodes.Add(node.Id);
                    }
                }
            }

            return appendedNodes;
        }

        #endregion
    }
}
