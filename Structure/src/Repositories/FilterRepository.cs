/*
 * Reads, writes and removes filter nodes in the structure database, calling the structure, file
 * and spectrum repositories (resolved through Locator) for each node, link and attachment step.
 * Saving either creates a node or rewrites an existing node's information and spectrum link, and
 * then saves its file list. Two list methods each query filters with one language-dependent text
 * per node. They then split the rows using a second query of nodes whose status information is
 * Deleted: one method keeps the remaining filters, the other keeps only the deleted ones. A single
 * filter is assembled from several repository calls and, when the catalogue cache is on, stored
 * and served under a per-ID key.
 */
using Dial.Data.OleDatabases;
using OleDbDataType = System.Data.OleDb.OleDbType;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;

namespace Structure.Repositories
{
    internal class FilterRepository : DataRepository
    {
        /// <summary>
        /// The DBI goes straight to the DataRepository base, and the class keeps no fields of its
        /// own.
        /// </summary>
        public FilterRepository(DBI dbi) : base(dbi) { }

        /// <summary>
        /// The transaction flag is passed unchanged to every repository call. An ID of -1 marks an
        /// unsaved filter, and any other value is treated as an existing node. The passed filter is
        /// changed in place (UpdateGUID, and ID for new filters), and its ID is returned on both
        /// paths.
        /// </summary>
        public int SaveFilter(Structure.Filter filter, bool transaction)
        {
            // Saves filter to database. Returns node-ID.
            StructureRepository rpStructure = Locator.Resolve<StructureRepository>();
            FileRepository rpFile = Locator.Resolve<FileRepository>();

            // Create an UpdateGuid if needed.
            if (string.IsNullOrEmpty(filter.UpdateGUID))
            {
                // A GUID is assigned only when none is set, so a filter keeps its UpdateGUID
                // across later saves.
                filter.UpdateGUID = System.Guid.NewGuid().ToString();
            }
            if (filter.ID == -1) // create new filter
            {
                // The new node ID is written back into filter.ID before the following calls,
                // because the root link, information lists, spectrum link and files are all keyed
                // on it.
                filter.ID = rpStructure.CreateNewNode(filter.NodeType, filter.NodeSubType, "", transaction);
                // Attaches the new node beneath the Root node.
                rpStructure.CreateLinkIfNotExists((int)StructureEnums.NodeMainTypes.Root, StructureEnums.TableNames.Node, filter.ID, StructureEnums.TableNames.Node, 0, transaction);
                rpStructure.SaveLangDepInfoList(filter, transaction);
                rpStructure.SaveInformationList(filter, transaction);
                if (filter.SpectrumRef != null)
                {
                    // The spectrum link has the filter as parent and a Node_Filter-typed child. It
                    // is skipped when SpectrumRef is null.
                    rpStructure.CreateLinkIfNotExists(filter.ID, StructureEnums.TableNames.Node, filter.SpectrumRef.ID, StructureEnums.TableNames.Node_Filter, 0, transaction);
                }
                // Files are saved last, against the final node ID.
                rpFile.SaveFileList(filter.ID, filter.Files, transaction);
                return filter.ID;
            }
            else// update existing filter
            {
                // The root link is requested again on update, so an existing filter is also placed
                // under Root.
                rpStructure.CreateLinkIfNotExists((int)StructureEnums.NodeMainTypes.Root, StructureEnums.TableNames.Node, filter.ID, StructureEnums.TableNames.Node, 0, transaction);
                // Information and language-dependent links are cleared before both lists are saved
                // again. After the save, the node's links follow the filter's current lists.
                rpStructure.DeleteAllInfoLinks(filter.ID, transaction);
                rpStructure.DeleteAllLangDepInfoLinks(filter.ID, transaction);
                rpStructure.SaveLangDepInfoList(filter, transaction);
                rpStructure.SaveInformationList(filter, transaction);
                // Any Node_Filter child link is dropped first, so a changed or cleared SpectrumRef
                // leaves only the link added just below, or none.
                rpStructure.DeleteLinkByChildType(filter.ID, (int)StructureEnums.TableNames.Node_Filter, transaction);
                if (filter.SpectrumRef != null)
                {
                    rpStructure.CreateLinkIfNotExists(filter.ID, StructureEnums.TableNames.Node, filter.SpectrumRef.ID, StructureEnums.TableNames.Node_Filter, 0, transaction);
                }
                rpFile.SaveFileList(filter.ID, filter.Files, transaction);
                return filter.ID;
            }
        }

        /// <summary>
        /// Returns filters that are not marked Deleted for one language, each with its Number text.
        /// Deleted ones are removed from the table in memory after the query.
        /// </summary>
        public DataTable GetFilterList(int langID, bool transaction)
        {
            // get a filter list
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pars = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            pars.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbDataType.Integer, (int)NodeMainTypes.Filter));
            pars.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbDataType.Integer, (int)FilterSubTypes.Filter));
            pars.Add(new OleDatabaseCommandParameter("LangID", OleDbDataType.Integer, langID));
            pars.Add(new OleDatabaseCommandParameter("LDIType", OleDbDataType.Integer, (int)StructureEnums.LangDepInfoTypes.Number));

            // The RIGHT JOIN keeps filter nodes with no NodeLink rows. Used counts links whose
            // child is the node, minus one. For example, a node linked only from Root, as
            // SaveFilter does, gives Count 1 and Used 0, while a node with no links gives Used -1.
            // Content is cut to 65000 characters.
            DataTable filterList = ExecuteDBQuery(
                "SELECT Node.ID, LEFT(LanguageDependentInfo.Content, 65000) AS [Number], Count(NodeLink.ChildID)-1 AS Used\n" +
                "            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID\n" +
                "            GROUP BY Node.ID, LEFT(LanguageDependentInfo.Content, 65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]",
                pars, transaction);

            // get deleted filters
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pars2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // Status is held as text, so the Deleted enum value is turned into its decimal string
            // and compared with Information.Content as VarWChar.
            pars2.Add(new OleDatabaseCommandParameter("InfoType", OleDbDataType.Integer, (int)StructureEnums.InformationTypes.Status));
            pars2.Add(new OleDatabaseCommandParameter("StatusDeleted", OleDbDataType.VarWChar, System.Convert.ToString((int)StatusTypes.Deleted)));

            // This query returns the parent ID of every node with a Deleted status entry, not only
            // filters. The using block disposes this helper table, while filterList is returned.
            using (DataTable deletedLuminaries = this.ExecuteDBQuery(
                 "SELECT InformationLink.ParentID AS ID\n" +
                 "            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\n" +
                 "            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))",
                 pars2, transaction))
            {
                // Matching rows are gathered first and removed afterwards, because changing a
                // DataRowCollection while enumerating it throws InvalidOperationException.
                List<DataRow> dataRowsToDelete = new List<DataRow>();

                // get all "deleted" filters   
                foreach (DataRow filtersRow in filterList.Rows)
                {
                    foreach (DataRow deletedRow in deletedLuminaries.Rows)
                    {
                        // IDs are compared as integers, and the break stops at the first match, so
                        // a filter listed several times as deleted is added only once. The cost is
                        // filter rows times deleted rows.
                        if (System.Convert.ToInt32(filtersRow["ID"]) == System.Convert.ToInt32(deletedRow["ID"]))
                        {
                            dataRowsToDelete.Add(filtersRow);
                            break;
                        }
                    }
                }

                // delete all deleted objectsfield
                foreach (DataRow deleted in dataRowsToDelete)
                {
                    // Rows.Remove only detaches the row from this table; the database is
                    // unchanged.
                    filterList.Rows.Remove(deleted);
                }
                return filterList;
            }
        }
        /// <summary>
        /// Mirrors GetFilterList but returns the Name text and only filters marked Deleted. Used
        /// has no minus one here, so a node linked only from Root shows Used 1 instead of 0.
        /// </summary>
        public DataTable GetDeletedFilterList(int langID, bool transaction)
        {
            // get a filter list
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pars = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            pars.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbDataType.Integer, (int)NodeMainTypes.Filter));
            pars.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbDataType.Integer, (int)FilterSubTypes.Filter));
            pars.Add(new OleDatabaseCommandParameter("LangID", OleDbDataType.Integer, langID));
            pars.Add(new OleDatabaseCommandParameter("LDIType", OleDbDataType.Integer, (int)StructureEnums.LangDepInfoTypes.Name));

            DataTable filterList = ExecuteDBQuery(
                "SELECT Node.ID, Left(LanguageDependentInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used\n" +
                "            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID\n" +
                "            GROUP BY Node.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]",
                pars, transaction);

            // get deleted filters
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pars2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            pars2.Add(new OleDatabaseCommandParameter("InfoType", OleDbDataType.Integer, (int)StructureEnums.InformationTypes.Status));
            pars2.Add(new OleDatabaseCommandParameter("StatusDeleted", OleDbDataType.VarWChar, System.Convert.ToString((int)StatusTypes.Deleted)));

            using (DataTable deletedLuminaries = this.ExecuteDBQuery(
                 "SELECT InformationLink.ParentID AS ID\n" +
                 "            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\n" +
                 "            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))",
                 pars2, transaction))
            {
                List<System.Data.DataRow> dataRowsToDelete = new List<System.Data.DataRow>();

                // get all "not deleted" filters   
                foreach (DataRow filtersRow in filterList.Rows)
                {
                    // A row is kept only if its ID appears among the Deleted-status IDs; every
                    // other row is queued for removal below.
                    bool isDeleted = false;
                    foreach (DataRow deletedRow in deletedLuminaries.Rows)
                    {
                        if (System.Convert.ToInt32(filtersRow["ID"]) == System.Convert.ToInt32(deletedRow["ID"]))
                        {
                            isDeleted = true;
                            break;
                        }
                    }
                    if (!isDeleted)
                    {
                        dataRowsToDelete.Add(filtersRow);
                    }
                }

                // remove all not deleted filters
                foreach (DataRow deleted in dataRowsToDelete)
                {
                    filterList.Rows.Remove(deleted);
                }
                return filterList;
            }
        }


        /// <summary>
        /// With the cache on, a hit returns the cached Filter without reading the database and
        /// increments Retrieves. A miss builds the filter, adds it and increments Consults. With
        /// the cache off, neither counter changes.
        /// </summary>
        public Filter GetFilter(int filterNodeID, bool transaction)
        {
            // For example, node 42 gives the key "filter_42".
            string cacheKey = "filter_" + filterNodeID.ToString();

            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            if (storage.UseCatalogueCache)
            {
                if (storage.ObjectCache.TryGetItem(cacheKey, out object cachedObject))
                {
                    Filter filterCached = (Filter)cachedObject;
                    storage.ObjectCacheStats[(int)CatalogueCacheStats.Retrieves]++;
                    return filterCached;
                }
            }

            var rpStructure = Locator.Resolve<StructureRepository>();
            var rpFile = Locator.Resolve<FileRepository>();
            var rpSpectrum = Locator.Resolve<SpectrumRepository>();

            // Each property comes from a separate repository call keyed on the filter node ID,
            // including the spectrum lookup.
            var filter = new Filter
            {
                NodeType = rpStructure.GetNodeTypeId(filterNodeID, transaction),
                NodeSubType = rpStructure.GetNodeSubTypeId(filterNodeID, transaction),
                ID = filterNodeID,
                Infos = rpStructure.GetInformationList(filterNodeID, transaction),
                LangDepInfos = rpStructure.GetLanguageDependentInformationList(filterNodeID, 0, transaction),
                Files = rpFile.GetFileList(filterNodeID, transaction),
                SpectrumRef = rpSpectrum.GetSpectrumByNodeId(filterNodeID, transaction),
            };

            if (storage.UseCatalogueCache)
            {
                // The entry is added only after the full build. Nothing in this class replaces or
                // removes it, including SaveFilter and DeleteFilter.
                storage.ObjectCache.Add(cacheKey, filter);
                storage.ObjectCacheStats[(int)CatalogueCacheStats.Consults]++;
            }

            return filter;
        }

        /// <summary>
        /// Removes the filter by deleting its node links and then calling the structure
        /// repository's cleanup. It does not write the Deleted status that the two list methods
        /// check.
        /// </summary>
        public void DeleteFilter(int filterID, bool transaction)
        {
            var rpStructure = Locator.Resolve<StructureRepository>();
            rpStructure.DeleteNodeLinks(filterID, transaction);
            rpStructure.CleanUpDatabase(transaction);
        }
    }
}
