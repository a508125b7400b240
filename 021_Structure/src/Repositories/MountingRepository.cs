using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using UpgradeHelpers.Helpers.Locators;
using DataTable = System.Data.DataTable;

namespace Structure.Repositories;

internal class MountingRepository : DataRepository
{
    #region Constructors

    /// <summary>
    /// Constructor 
    /// </summary>
    /// <param name="dbi"></param>
    public MountingRepository(DBI dbi)
        : base(dbi)
    {

    }

    #endregion

    #region PublicMethods

    /// <summary>
    /// Return the Ids of the mountings associated to the specified language dependent info.
    /// </summary>
    /// <param name="langDepInfoId"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public List<int> GetMountingTypeIDs(int langDepInfoId, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LDIID", OleDbType.Integer, langDepInfoId)
        ];

        using DataTable dt = ExecuteDBQuery(
                      "SELECT MountingTypeMapping.ID\n            FROM MountingTypeMapping\n            WHERE MountingTypeMapping.LanguageDependentInfoID=[LDIID:]", paramList, transaction);

        // A direct cast; the ID column must hold Int32 values.
        return dt.Rows.Cast<DataRow>().Select(row => (int)row["ID"]).ToList();
    }

    /// <summary>
    /// Save mounting optionals object
    /// </summary>
    /// <param name="mountOpt"></param>
    /// <param name="transaction"></param>
    /// <returns>Id of the saved mounting optionals</returns>
    public int SaveMountingOptionals(MountingOptional mountOpt, bool transaction)
    {

        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        // An ID of -1 marks an unsaved set: a new node is created and each mounting is linked
        // under it with its list index as the order.
        if (mountOpt.ID == -1) //New insert
        {
            int mountingOptID = structRep.CreateNewNode((int)TableNames.LuminaireMountingOptional, 0, string.Empty, transaction);

            // Each mounting is saved first so the link can use its node ID; SaveMounting also
            // inserts mountings that are still at -1.
            for (int i = 0; i < mountOpt.Mountings.Count; i++)
            {
                int mountID = SaveMounting(mountOpt.Mountings[i], transaction);
                structRep.CreateLinkIfNotExists(mountingOptID, TableNames.Node, mountID, TableNames.Node, i, transaction);

            }

            structRep.SaveInformationList(mountOpt, transaction);
            structRep.SaveLangDepInfoList(mountOpt, transaction);

            // The ID is written back only after all children and infos are saved, so the object
            // stays at -1 if any of those steps throws.
            mountOpt.ID = mountingOptID;

            return mountingOptID;
        }

        //else

        //Delete Mounting-Node links, because the chain will be rebuilt 
        structRep.DeleteAllNodeLinks(mountOpt.ID, transaction);

        //Recreate Mounting-Node links
        for (int i = 0; i < mountOpt.Mountings.Count; i++)
        {
            int mountID = SaveMounting(mountOpt.Mountings[i], transaction);
            structRep.CreateLinkIfNotExists(mountOpt.ID, TableNames.Node, mountID, TableNames.Node, i, transaction);
        }

        // Infos and language-dependent infos are unlinked and saved again from the object, so the
        // stored lists match the object exactly, including when the object's list is empty.
        structRep.DeleteAllInfoLinks(mountOpt.ID, transaction);
        structRep.DeleteAllLangDepInfoLinks(mountOpt.ID, transaction);
        structRep.SaveInformationList(mountOpt, transaction);
        structRep.SaveLangDepInfoList(mountOpt, transaction);

        return mountOpt.ID;
    }

    /// <summary>
    /// Update or insert Mounting in database.
    /// </summary>
    /// <param name="mount">The Mounting data.</param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The generated ID.</returns>
    public int SaveMounting(Mounting mount, bool transaction)
    {

        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        // -1 means no row exists yet: a node and a MountingInformation row are created and linked.
        // Otherwise the existing MountingInformation row is updated through MountingInfoID.
        if (mount.ID == -1) //nothing was found in DB -> Do a FRESH insert
        {
            int mountID = -1;
            int mountInfoID = -1;

            mountID = structRep.CreateNewNode((int)TableNames.LuminaireMounting, 0, "Mounting", transaction);

            if (mountID != -1)
            {
                // The MountingInformation ID is taken from GetNextFreeId rather than generated by
                // the database, so two concurrent inserts could both read the same free ID.
                mountInfoID = structRep.GetNextFreeId("MountingInformation", transaction);

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
                [
                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountInfoID),
                    new OleDatabaseCommandParameter("DefaultDistance", OleDbType.Double, mount.DefaultDistance),
                    new OleDatabaseCommandParameter("MountingHeight", OleDbType.Double, mount.MountingHeight),
                    new OleDatabaseCommandParameter("MountingTypeMappingID", OleDbType.Integer, mount.MountingType),
                    new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, mount.DialDefined)
                ];

                // Exactly one inserted row counts as success; any other count throws before the
                // IDs are written back to the object.
                if (ExecuteDBNonQuery(
                               "INSERT INTO MountingInformation (ID, DefaultDistance, MountingHeight, MountingTypeMappingID, DialDefined) VALUES ([ID:], [DefaultDistance:], [MountingHeight:], [MountingTypeMappingID:], [DialDefined:])", paramList, transaction) != 1)
                {
                    throw new Exception("Cannot save Mounting-Information");
                }

                // IDs are set before the infos are saved because SaveInformationList and
                // SaveLangDepInfoList receive the mounting object.
                mount.MountingInfoID = mountInfoID;
                mount.ID = mountID;
                // This link call passes no transaction flag, unlike the calls around it.
                structRep.CreateLinkIfNotExists(mountID, TableNames.Node, mountInfoID, TableNames.MountingInformation);

                structRep.SaveInformationList(mount, transaction);

                structRep.SaveLangDepInfoList(mount, transaction);

                return mountID;
            }

            throw new Exception("Mounting-Node-Creation failed");
        }

        //else
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList2 =
        [
            new OleDatabaseCommandParameter("DefaultDistance", OleDbType.Double, mount.DefaultDistance),
            new OleDatabaseCommandParameter("MountingHeight", OleDbType.Double, mount.MountingHeight),
            new OleDatabaseCommandParameter("MountingTypeMappingID", OleDbType.Integer, mount.MountingType),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, mount.DialDefined),
            new OleDatabaseCommandParameter("ID", OleDbType.Integer, mount.MountingInfoID)
        ];

        // The WHERE clause uses MountingInfoID, not the node ID; a count other than one throws, so
        // a stale or missing MountingInfoID fails the save.
        if (ExecuteDBNonQuery(
            "UPDATE MountingInformation SET DefaultDistance=[DefaultDistance:], MountingHeight=[MountingHeight:], MountingTypeMappingID=[MountingTypeMappingID:], DialDefined=[DialDefined:] WHERE ID=[ID:]", paramList2, transaction) != 1)
        {
            throw new Exception("Update Article-Information failed");
        }

        // As with the optional set, infos are fully replaced by the object's current lists.
        structRep.DeleteAllInfoLinks(mount.ID, transaction);
        structRep.DeleteAllLangDepInfoLinks(mount.ID, transaction);

        structRep.SaveInformationList(mount, transaction);

        structRep.SaveLangDepInfoList(mount, transaction);

        return mount.ID;
    }

    /// <summary>
    /// Gets the mounting.
    /// </summary>
    /// <param name="nodeID">The node ID.</param>
    /// <param name="langID">The language ID.</param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The requested Mounting.</returns>
    public Mounting GetMounting(int nodeID, int langID, bool transaction)
    {
        // Mountings are cached per node ID only, so the language of the first load is kept for
        // later requests in other languages.
        string mountingCacheKey = "mounting_" + nodeID;
        RepositoryStorage rs = Locator.Resolve<RepositoryStorage>();
        // Counter 0 counts cache hits and counter 1 counts loads added to the cache.
        if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(mountingCacheKey, out object? tmp))
        {
            Mounting mounting = (Mounting)tmp;
            rs.ObjectCacheStats[0]++;
            return mounting;
        }
        //else
        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        Mounting? retMount = null;

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID),
            new OleDatabaseCommandParameter("MountingInfoTable", OleDbType.Integer, (int)TableNames.MountingInformation)
        ];

        using (DataTable dt = ExecuteDBQuery(
                        "SELECT MountingInformation.ID, MountingInformation.DefaultDistance, MountingInformation.MountingHeight, MountingInformation.MountingTypeMappingID, MountingInformation.DialDefined\n            FROM (Node INNER JOIN Link ON Node.ID = Link.ParentID) INNER JOIN MountingInformation ON Link.ChildID = MountingInformation.ID\n            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[MountingInfoTable:]", paramList, transaction))
        {
            // Only the first matching row is read; with no row the result is null, and that null
            // is cached too, so later calls get null without querying the database.
            if (dt.Rows.Count > 0)
            {
                int mountingInfoID = Convert.ToInt32(dt.Rows[0]["ID"]);
                double defaultDistance = Convert.ToDouble(dt.Rows[0]["DefaultDistance"]);
                double mountingHeight = Convert.ToDouble(dt.Rows[0]["MountingHeight"]);
                int mountingType = Convert.ToInt32(dt.Rows[0]["MountingTypeMappingID"]);
                int dialDefined = Convert.ToInt32(dt.Rows[0]["DialDefined"]);

                retMount = new Mounting
                {
                    ID = nodeID,
                    MountingHeight = mountingHeight,
                    MountingInfoID = mountingInfoID,
                    DefaultDistance = defaultDistance,
                    MountingType = mountingType,
                    Infos = structRep.GetInformationList(nodeID, transaction),
                    LangDepInfos = structRep.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    DialDefined = dialDefined
                };

                // The DIALux type is resolved from the pair of mapping ID and DialDefined, because
                // the same ID can exist once for each DialDefined value.
                retMount.DialuxMountingType = GetDialuxMountingTypeID(retMount.MountingType, retMount.DialDefined, transaction);
            }

            if (rs.UseCatalogueCache)
            {
                rs.ObjectCache.Add(mountingCacheKey, retMount);
                rs.ObjectCacheStats[1]++;
            }

            // May return null despite the non-null return type when the node has no
            // MountingInformation link.
            return retMount!;
        }
    }

    /// <summary>
    /// Gets the mountings all mountings
    /// </summary>
    /// <param name="nodeID">The node ID.</param>
    /// <param name="langID">The language ID.</param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The requested Mounting.</returns>
    public MountingOptional GetMountingOptionals(int nodeID, int langID, bool transaction)
    {
        // Uses a different key prefix from single mountings so that a node ID cannot collide
        // across the two caches.
        string mountingOptionalCacheKey = "mountingopt_" + nodeID;
        RepositoryStorage rs = Locator.Resolve<RepositoryStorage>();
        if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(mountingOptionalCacheKey, out object? tmp))
        {
            MountingOptional mountingOptional = (MountingOptional)tmp;
            rs.ObjectCacheStats[0]++;
            return mountingOptional;
        }
        //else
        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        MountingOptional retMountingOptional = new(){ ID = nodeID };
        var nodes = structRep.GetSubNodes(nodeID, (int)TableNames.LuminaireMounting, transaction);

        if (nodes.Count > 0)
        {
            foreach (var node in nodes)
            {
                // Each child goes through GetMounting, so the children are cached on their own and
                // may be null.
                retMountingOptional.Mountings.Add(GetMounting(node.Id, langID, transaction));
            }
        }

        retMountingOptional.LangDepInfos = structRep.GetLanguageDependentInformationList(nodeID, langID, transaction);
        retMountingOptional.Infos = structRep.GetInformationList(nodeID, transaction);

        if (rs.UseCatalogueCache)
        {
            rs.ObjectCache.Add(mountingOptionalCacheKey, retMountingOptional);
            rs.ObjectCacheStats[1]++;
        }

        return retMountingOptional;
    }

    /// <summary>
    /// Gets the list of available mounting types.
    /// </summary>
    /// <param name="langID">The language ID.</param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The list of available mounting types.</returns>
    public List<Item> GetMountingTypeList(int langID, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
        ];

        using DataTable dt = ExecuteDBQuery(
                    "SELECT MountingTypeMapping.ID, Content, DialuxID FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:]", paramList, transaction);

        List<Item> itemList = new();
        int cnt = dt.Rows.Count;
        for (int i = 0; i < cnt; i++)
        {
            int id = Convert.ToInt32(dt.Rows[i]["ID"]);
            string name = (string)dt.Rows[i]["Content"];
            int dialuxId = Convert.ToInt32(dt.Rows[i]["DialuxID"]);

            Item item = new(id, name, dialuxId);
            itemList.Add(item);
        }

        return itemList;
    }

    /// <summary>
    /// Get all user defined mounting types from database as data table
    /// </summary>
    /// <param name="langID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public DataTable GetUserDefinedMountingTypes(int langID, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
        ];

        // RIGHT JOIN keeps mapping entries with no use, counting 0 for them; matches must agree on
        // DialDefined as well as ID. HAVING keeps only user-defined entries (DialDefined 0) in the
        // given language.
        return ExecuteDBQuery(
                      "SELECT MountingTypeMapping.ID AS [No], LanguageDependentInfo.[Content] AS Name, MountingTypeMapping.DialuxID AS DialuxMT, Count(MountingInformation.MountingTypeMappingID) AS Used\n            FROM MountingInformation RIGHT JOIN (MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID = LanguageDependentInfo.ID) ON (MountingInformation.MountingTypeMappingID = MountingTypeMapping.ID AND MountingInformation.DialDefined = MountingTypeMapping.DialDefined)\n            GROUP BY MountingTypeMapping.ID, LanguageDependentInfo.[Content], MountingTypeMapping.DialuxID, LanguageDependentInfo.LanguageID, MountingTypeMapping.DialDefined\n            HAVING (((LanguageDependentInfo.LanguageID)=[LangID:]) AND ((MountingTypeMapping.DialDefined)=0))", paramList, transaction);
    }

    /// <summary>
    /// Get language dependent information object of mounting type
    /// </summary>
    /// <param name="mountingTypeID"></param>
    /// <param name="dialDefined"></param>
    /// <param name="langID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public LanguageDependentInformation GetMountingTypeLanguageDependentInfo(int mountingTypeID, int dialDefined, int langID, bool transaction)
    {
        LanguageDependentInformation? retLdi = null;

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountingTypeID),
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        using (DataTable dt = ExecuteDBQuery(
                        "SELECT LanguageDependentInfo.ID, LanguageDependentInfo.Content, LanguageDependentInfo.TypeName, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.SortNo, LanguageDependentInfo.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE MountingTypeMapping.ID = [ID:] AND LanguageDependentInfo.LanguageID = [LangID:] AND MountingTypeMapping.DialDefined=[DialDefined:]", paramList, transaction))
        {
            if (dt.Rows.Count > 0)
            {
                int ldiID = Convert.ToInt32(dt.Rows[0]["ID"]);
                string content = ((string)dt.Rows[0]["Content"]).Trim();
                string typeName = dt.Rows[0]["TypeName"].ToString() ?? string.Empty;
                int infoTypeID = Convert.ToInt32(dt.Rows[0]["LanguageDependentInfoTypeID"]);
                int LdiDialDefined = Convert.ToInt32(dt.Rows[0]["DialDefined"]);

                retLdi = new LanguageDependentInformation
                {
                    LangID = langID,
                    InformationTypeID = infoTypeID,
                    ID = ldiID,
                    Content = content,
                    TypeName = typeName,
                    DialDefined = LdiDialDefined
                };
            }

            // Returns null when no mapping exists for the ID, DialDefined and language.
            return retLdi!;
        }
    }

    /// <summary>
    /// Delete the mounting type mapping entry with the given id and dialdefined value
    /// </summary>
    /// <param name="mountingTypeID"></param>
    /// <param name="dialDefined"></param>
    /// <param name="transaction"></param>
    public void DeleteMountingTypeMappingEntry(int mountingTypeID, int dialDefined, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountingTypeID),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        ExecuteDBNonQuery(
                    "DELETE FROM MountingTypeMapping WHERE ID=[ID:] AND DialDefined=[DialDefined:]", paramList, transaction);
    }

    /// <summary>
    /// Delete user defined mounting type by given id
    /// </summary>
    /// <param name="mountingTypeID"></param>
    /// <param name="transaction"></param>
    public void DeleteUserDefinedMountingType(int mountingTypeID, bool transaction)
    {
        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        // User-defined types are looked up with DialDefined 0 and language 0. If no entry exists
        // the null result throws here, before anything is deleted.
        int ldiID = GetMountingTypeLanguageDependentInfo(mountingTypeID, 0, 0, transaction).ID;
        // The mapping row goes before its language-dependent info, since the mapping points at
        // that info.
        DeleteMountingTypeMappingEntry(mountingTypeID, 0, transaction);

        List<int> ldiIDsToDelete = [ldiID];
        structRep.DeleteLangDepInformation(ldiIDsToDelete, transaction);

        structRep.DeleteLink((int)TableNames.Enumeration, ldiID, TableNames.LanguageDependentInfo, transaction);
    }

    /// <summary>
    /// Update mounting type mapping by given mounting type id and given dialux mounting type id
    /// </summary>
    /// <param name="userDefinedMountingTypeID"></param>
    /// <param name="dialuxMountingTypeID"></param>
    /// <param name="dialDefined"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public bool UpdateMountingTypeMapping(int userDefinedMountingTypeID, int dialuxMountingTypeID, int dialDefined, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("DialuxID", OleDbType.Integer, dialuxMountingTypeID),
            new OleDatabaseCommandParameter("ID", OleDbType.Integer, userDefinedMountingTypeID),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        if (ExecuteDBNonQuery(
                      "UPDATE MountingTypeMapping SET DialuxID=[DialuxID:] WHERE ID=[ID:] AND DialDefined=[DialDefined:]", paramList, transaction) != 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets the list of available dialux mounting types with respective name.
    /// </summary>
    /// <param name="langID">The language ID.</param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The list of available dialux mounting types.</returns>
    public List<Item> GetDialuxMountingTypeList(int langID, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
        ];

        using DataTable dt = ExecuteDBQuery(
                    "SELECT Content, DialuxID FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageID = [LangID:] AND MountingTypeMapping.DialDefined=1", paramList, transaction);

        List<Item> itemList = new();
        int count = dt.Rows.Count;
        for (int i = 0; i < count; ++i)
        {
            string name = (string)dt.Rows[i]["Content"];
            Item item = new(Convert.ToInt32(dt.Rows[i]["DialuxID"]), name);
            itemList.Add(item);
        }

        return itemList;
    }

    /// <summary>
    /// Gets the ID of the corresponding Dialux mounting type. The mapping is defined in the database
    /// </summary>
    /// <param name="mountingTypeID">The mounting type ID.</param>
    /// <param name="dialDefined"></param>
    /// <param name="transaction">Indicates whether to create a transaction for the modifications in the database.</param>
    /// <returns>The Dialux mounting type ID.</returns>
    public int GetDialuxMountingTypeID(int mountingTypeID, int dialDefined, bool transaction)
    {
        // -1 is returned when no mapping matches the ID and DialDefined.
        int retVal = -1;

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("MTID", OleDbType.Integer, mountingTypeID),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        using (DataTable dt = ExecuteDBQuery(
                        "SELECT MountingTypeMapping.DialuxID\n            FROM MountingTypeMapping\n            WHERE MountingTypeMapping.ID=[MTID:] AND MountingTypeMapping.DialDefined=[DialDefined:]", paramList, transaction))
        {
            if (dt.Rows.Count > 0)
            {
                // A direct cast, unlike Convert elsewhere; a DialuxID column of another numeric
                // type or DBNull would throw here.
                retVal = (int)dt.Rows[0]["DialuxID"];
            }

            return retVal;
        }
    }

    /// <summary>
    /// Get dialux mounting types of specific GUI shape ID 
    /// </summary>
    /// <param name="guiShapeID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public List<int> GetDialuxMountingTypeIDs(int guiShapeID, bool transaction)
    {
        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("guiShapeID", OleDbType.Integer, guiShapeID)
        ];

        using DataTable dt = ExecuteDBQuery(@"SELECT DISTINCT LuminaireTypeInformation.MountingType
                                 FROM LuminaireTypeInformation
                                 WHERE (((LuminaireTypeInformation.GUIShapeID)=[guiShapeID:]))", paramList, transaction);

        List<int> retList = new();
        int cnt = dt.Rows.Count;
        for (int i = 0; i < cnt; i++)
        {
            int id = Convert.ToInt32(dt.Rows[i]["MountingType"]);
            retList.Add(id);
        }

        return retList;
    }

    /// <summary>
    /// Get mounting type name of mounting type defined by given mounting type id and respective dialdefined value
    /// </summary>
    /// <param name="mountingType"></param>
    /// <param name="dialDefined"></param>
    /// <param name="langID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public string GetMountingTypeName(int mountingType, int dialDefined, int langID, bool transaction)
    {
        string retVal = string.Empty;

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID),
            new OleDatabaseCommandParameter("MTID", OleDbType.Integer, mountingType),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        using (DataTable dt = ExecuteDBQuery(@"SELECT LanguageDependentInfo.[Content] FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID=[LangID:] AND MountingTypeMapping.ID=[MTID:] AND MountingTypeMapping.DialDefined=[DialDefined:]", paramList, transaction))
        {
            if (dt.Rows.Count > 0)
            {
                // Stays empty when the type has no text in the given language; there is no
                // fallback to language 0.
                retVal = (string)dt.Rows[0]["Content"];
            }

            return retVal;
        }
    }

    /// <summary>
    /// Maps dialux mounting types from a list of int to a list of tuples string + int
    /// </summary>
    /// <param name="langID"></param>
    /// <param name="dialuxMountingTypes"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public List<Item> GetMountingTypesByDialuxID(int langID, List<int> dialuxMountingTypes, bool transaction)
    {
        List<Item> retList = [];
        // An empty list returns an empty result without any query, which also keeps "IN ()" out of
        // the SQL.
        if (dialuxMountingTypes.Count > 0)
        {
            //Build up array string with values
            string arrValues = string.Empty;

            // The IDs are joined into the SQL text itself, not passed as parameters; they are
            // ints, so the text holds only digits, minus signs and commas. Example: [3, 7, 12]
            // becomes "3,7,12" after the trailing comma is trimmed.
            foreach (int MountingTypeValue in dialuxMountingTypes)
            {
                arrValues = arrValues + MountingTypeValue + ",";
            }

            arrValues = arrValues.TrimEnd(',');
            string sqlCommand = "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:] AND DialuxID in (" + arrValues + ")";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList1 =
            [
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
            ];

            using DataTable dt = ExecuteDBQuery(sqlCommand, paramList1, transaction);

            sqlCommand =
                "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:] AND DialuxID in (" + arrValues + ")";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList2 =
            [
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, 0)
            ];

            using DataTable dt2 = ExecuteDBQuery(sqlCommand, paramList2, transaction);

            int cntDt = dt.Rows.Count;
            int cntDt2 = dt2.Rows.Count;
            // Rows with language 0 drive the result; a row from the requested language replaces
            // the content only when its ID and DialDefined both match and its content is neither
            // null nor empty. Example: ID 4/DialDefined 1 reads "X" for language 0 and "Y" for
            // language 2, so asking for language 2 yields "Y". A type with no language-0 row is
            // never returned.
            for (int i = 0; i < cntDt2; i++)
            {
                int id = Convert.ToInt32(dt2.Rows[i]["ID"]);
                string content = (string)dt2.Rows[i]["Content"];
                int dialDefined = Convert.ToInt32(dt2.Rows[i]["DialDefined"]);
                for (int j = 0; j < cntDt; j++)
                {
                    int id2 = Convert.ToInt32(dt.Rows[j]["ID"]);
                    int dialDefined2 = Convert.ToInt32(dt.Rows[j]["DialDefined"]);
                    if (id2 == id && dialDefined2 == dialDefined && dt.Rows[j]["Content"] != DBNull.Value)
                    {
                        string content2 = (string)dt.Rows[j]["Content"];
                        if (!string.IsNullOrEmpty(content2))
                        {
                            content = content2;
                            break;
                        }
                    }
                }

                int dialuxId = Convert.ToInt32(dt2.Rows[i]["DialuxID"]);

                // The extra value carries both the DIALux ID and DialDefined, because an ID alone
                // is not unique across standard and user-defined types.
                retList.Add(new Item(id, content, new[] { dialuxId, dialDefined }));
            }
        }

        return retList;
    }

    /// <summary>
    /// Get unique (mounting type + ldi content + dialdefined) dialux mounting types for display 
    /// There are more than one user defined entries for the same dialux type, this collides with the presentation
    /// (the values do differ (more entries), but show up identically (same name and <c>dialuxMountingTypeID</c>) on display)
    /// </summary>
    /// <param name="langID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public List<Item> GetAllMountingTypes(int langID, bool transaction)
    {
        List<Item> mountingTypeList = new List<Item>();

        string sqlCommand =
            "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:]";

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
        ];

        using (DataTable dt = ExecuteDBQuery(sqlCommand, paramList, transaction))
        {
            sqlCommand =
                "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:]";

            paramList =
            [
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, 0)
            ];

            using DataTable dt2 = ExecuteDBQuery(sqlCommand, paramList, transaction);

            int cntDt = dt.Rows.Count;
            int cntDt2 = dt2.Rows.Count;
            // Same merge as in GetMountingTypesByDialuxID: language 0 decides which types appear,
            // and the requested language only supplies a non-empty name for a row with the same ID
            // and DialDefined. The inner scan makes this rows(lang 0) × rows(lang) comparisons.
            for (int i = 0; i < cntDt2; i++)
            {
                int id = Convert.ToInt32(dt2.Rows[i]["ID"]);
                string content = (string)dt2.Rows[i]["Content"];
                int dialDefined = Convert.ToInt32(dt2.Rows[i]["DialDefined"]);
                for (int j = 0; j < cntDt; j++)
                {
                    int id2 = Convert.ToInt32(dt.Rows[j]["ID"]);
                    int dialDefined2 = Convert.ToInt32(dt.Rows[j]["DialDefined"]);
                    if (id2 == id && dialDefined2 == dialDefined && dt.Rows[j]["Content"] != DBNull.Value)
                    {
                        string content2 = (string)dt.Rows[j]["Content"];
                        if (!string.IsNullOrEmpty(content2))
                        {
                            content = content2;
                            break;
                        }
                    }
                }

                int dialuxId = Convert.ToInt32(dt2.Rows[i]["DialuxID"]);

                Item item = new(id, content, new [] { dialuxId, dialDefined });
                mountingTypeList.Add(item);
            }
        }

        return mountingTypeList;
    }

    /// <summary>
    /// Save new mounting type (to user defined types)
    /// </summary>
    /// <param name="mountingTypeName"></param>
    /// <param name="dialuxMountingType"></param>
    /// <param name="dialDefined"></param>
    /// <param name="langID"></param>
    /// <param name="transaction"></param>
    /// <returns></returns>
    public bool SaveNewMountingType(string mountingTypeName, int dialuxMountingType, int dialDefined, int langID, bool transaction)
    {
        StructureRepository structRep = Locator.Resolve<StructureRepository>();

        // With transaction set, this method owns the whole transaction: every early return rolls
        // it back, and only the success path ends it.
        if (transaction)
        {
            BeginTransaction();
        }

        LanguageDependentInformation ldi = new()
        {
            Content = mountingTypeName,
            InformationTypeID = (int)InformationType.LanguageDependentInformationMounting,
            DialDefined = 1,
            LangID = langID
        };
        int ldiID = structRep.CheckLanguageDependentInformationInDB(ldi, transaction);

        if (ldiID == -1)
        {
            ldiID = structRep.GetNextFreeId("LanguageDependentInfo", transaction);
            ldi.ID = ldiID;
            // Saved without passing the transaction flag.
            structRep.SaveLanguageDependentInformation(ldi);
        }
        else //entry already exists -> error
        {
            if (transaction)
            {
                RollBackTransaction();
            }

            return false;
        }

        // Every new entry is linked under node 3.
        structRep.CreateLinkIfNotExists(3, TableNames.Node, ldi.ID, TableNames.LanguageDependentInfo);

        // The free ID is taken per DialDefined, so user-defined and DIALux-defined entries have
        // separate ID ranges.
        int ID = structRep.GetNextFreeId("MountingTypeMapping", dialDefined, transaction);

        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList =
        [
            new OleDatabaseCommandParameter("ID", OleDbType.Integer, ID),
            new OleDatabaseCommandParameter("DialuxID", OleDbType.Integer, dialuxMountingType),
            new OleDatabaseCommandParameter("LanguageDependentInfoID", OleDbType.Integer, ldi.ID),
            new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
        ];

        if (ExecuteDBNonQuery(
            "INSERT INTO MountingTypeMapping (ID, DialuxID, LanguageDependentInfoID, DialDefined ) VALUES ([ID:], [DialuxID:], [LanguageDependentInfoID:], [DialDefined:])", paramList, true) != 1)
        {
            if (transaction)
            {
                RollBackTransaction();
            }

            return false;
        }

        if (transaction)
        {
            EndTransaction();
        }

        return true;
    }
    #endregion
}
