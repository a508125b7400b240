using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Dial.Data.OleDatabases;
using Dial.Security.Cryptography;

namespace Structure.Repositories;

/// <summary>
/// Implements access to the accessory data.
/// </summary>
internal class AccessoryRepository : DataRepository
{
    /// <inheritdoc/>
    public AccessoryRepository(DBI dbi) : base(dbi)
    { }

    /// <summary>
    /// Updates the modification link for a lamp and accessory combination.
    /// </summary>
    /// <param name="articleNodeId">The lamp node id.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="modificationId">The modification id to update to.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the update was successful.</returns>
    public bool UpdateLampModificationLink(int articleNodeId, int combiId, int modificationId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ModificationID", System.Data.OleDb.OleDbType.Integer, modificationId),
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        var q = "UPDATE LampAccessoryModifications SET ModificationId = [ModificationID:] WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        // This counts as success only when exactly one row changed. No matching link returns
        // false, and so do duplicate links.
        return ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }

    /// <summary>
    /// Updates the modification link for a luminaire and accessory combination.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="modificationId">The modification id to update to.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the update was successful.</returns>
    public bool UpdateLuminaireModificationLink(int articleNodeId, int combiId, int modificationId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ModificationID", System.Data.OleDb.OleDbType.Integer, modificationId),
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        var q = "UPDATE ArticleAccessoryModifications SET ModificationId = [ModificationID:] WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        return ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }

    /// <summary>
    /// Builds a map for all lamps at once: lamp node id, then combination id, then modification id.
    /// Rows with any null column are skipped. If a lamp and combination pair repeats, the last row
    /// read wins. With caching on, the whole map is stored under "modnodeidsforlamp".
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> GetModificationNodeIdForLamp(bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();
        // A cached map is returned as the same instance, so callers must not change it. Nothing in
        // this class removes that cache entry, and the Update and Save methods here do not either.
        if (rs.UseCatalogueCache && rs.UseNodeCache && rs.ObjectCache.TryGetItem("modnodeidsforlamp", out var obj))
        {
            var celem = (Dictionary<int, Dictionary<int, int>>)obj;
            // ObjectCacheStats[0] counts cache hits and [1] counts entries added, the same as in
            // the other cached getters in this class.
            rs.ObjectCacheStats[0]++;
            return celem;
        }

        const string q = "SELECT AccessoryCombinationId, LampNodeId, ModificationId FROM LampAccessoryModifications";
        using var dt = ExecuteDBQuery(q, null, transaction);

        var modNodeIdsForLamp = new Dictionary<int, Dictionary<int, int>>();
        if (dt?.Rows is { Count: > 0 })
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row["AccessoryCombinationId"] == DBNull.Value || row["LampNodeId"] == DBNull.Value ||
                    row["ModificationId"] == DBNull.Value)

                    continue;

                var modId = Convert.ToInt32(row["ModificationId"]);
                var lampId = Convert.ToInt32(row["LampNodeId"]);
                var accId = Convert.ToInt32(row["AccessoryCombinationId"]);

                if (modNodeIdsForLamp.TryGetValue(lampId, out var subdict))
                    subdict[accId] = modId;

                else
                    modNodeIdsForLamp[lampId] = new Dictionary<int, int> { { accId, modId } };
            }
        }

        if (rs.UseCatalogueCache && rs.UseNodeCache)
        {
            rs.ObjectCache.Add("modnodeidsforlamp", modNodeIdsForLamp);
            rs.ObjectCacheStats[1]++;
        }

        return modNodeIdsForLamp;
    }

    /// <summary>
    /// When caching is on, this reads from the full-table map and returns a new empty map for an
    /// unknown lamp. Otherwise it runs one query for that lamp alone. A combination with a null
    /// modification is left out, which the public getter then reports as -1.
    /// </summary>
    private Dictionary<int, int> GetModificationNodeIdForLamp(int lampNodeId, bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();

        if (rs.UseCatalogueCache && rs.UseNodeCache)
            return !this.GetModificationNodeIdForLamp(transaction).TryGetValue(lampNodeId, out Dictionary<int, int> result) ? new Dictionary<int, int>() : result;


        const string query = "SELECT AccessoryCombinationId, ModificationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:]";

        using var dt = ExecuteDBQuery(query, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, lampNodeId)
        },
        transaction);

        var modNodeIdsForLamp = new Dictionary<int, int>();
        if (dt?.Rows is { Count: > 0 })
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row["AccessoryCombinationId"] != DBNull.Value && row["ModificationId"] != DBNull.Value)
                {
                    var accId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    var modId = Convert.ToInt32(row["ModificationId"]);
                    modNodeIdsForLamp[accId] = modId;
                }
            }
        }

        return modNodeIdsForLamp;
    }

    /// <summary>
    /// Gets the modification node id for the lamp and accessory combination.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The node id of the modification. If no modification is used -1 is returned.</returns>
    public int GetModificationNodeIdForLamp(int articleNodeId, int combiId, bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();

        // With caching on, the answer comes from the full map loaded earlier, so an update made
        // after the map was cached is not seen here.
        if (rs.UseCatalogueCache && rs.UseNodeCache)
            return !this.GetModificationNodeIdForLamp(articleNodeId, transaction).TryGetValue(combiId, out int result) ? -1 : result;


        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        // If duplicate rows exist, only the first row is used. A null ModificationId, or no row at
        // all, gives -1, the same as a missing link.
        const string q = "SELECT ModificationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt?.Rows is { Count: > 0 })
        {
            var row = dt.Rows[0];
            if (row["ModificationId"] != DBNull.Value)
                return Convert.ToInt32(row["ModificationId"]);
        }

        return -1;
    }

    /// <summary>
    /// This is the luminaire counterpart of the lamp map. It is keyed by article node id, then
    /// combination id, gives the modification id, and is cached under "modnodeidsforlum".
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> GetModificationNodeIdsForLuminaire(bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();
        if (rs.UseCatalogueCache && rs.UseNodeCache && rs.ObjectCache.TryGetItem("modnodeidsforlum", out var obj))
        {
            var celem = (Dictionary<int, Dictionary<int, int>>)obj;
            rs.ObjectCacheStats[0]++;
            return celem;
        }

        const string q = "SELECT ArticleNodeId, AccessoryCombinationId, ModificationId FROM ArticleAccessoryModifications";
        using var dt = ExecuteDBQuery(q, null, transaction);

        var modNodeIds = new Dictionary<int, Dictionary<int, int>>();
        if (dt?.Rows is { Count: > 0 })
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row["ArticleNodeId"] == DBNull.Value || row["AccessoryCombinationId"] == DBNull.Value ||
                    row["ModificationId"] == DBNull.Value)
                    continue;

                var modId = Convert.ToInt32(row["ModificationId"]);
                var articleId = Convert.ToInt32(row["ArticleNodeId"]);
                var accId = Convert.ToInt32(row["AccessoryCombinationId"]);

                if (modNodeIds.TryGetValue(articleId, out var subdict))
                    subdict[accId] = modId;

                else
                    modNodeIds[articleId] = new Dictionary<int, int> { { accId, modId } };
            }
        }

        if (rs.UseCatalogueCache && rs.UseNodeCache)
        {
            rs.ObjectCache.Add("modnodeidsforlum", modNodeIds);
            rs.ObjectCacheStats[1]++;
        }

        return modNodeIds;
    }

    private Dictionary<int, int> GetModificationNodeIdsForLuminaire(int articleNodeId, bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();

        if (rs.UseCatalogueCache && rs.UseNodeCache)
            return !this.GetModificationNodeIdsForLuminaire(transaction).TryGetValue(articleNodeId, out Dictionary<int, int> result) ? new Dictionary<int, int>() : result;


        const string query = "SELECT AccessoryCombinationId, ModificationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:]";
        using var dt = ExecuteDBQuery(query, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
        },
        transaction);

        var modNodeIds = new Dictionary<int, int>();
        if (dt?.Rows is { Count: > 0 })
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row["AccessoryCombinationId"] != DBNull.Value && row["ModificationId"] != DBNull.Value)
                {
                    var accId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    var modId = Convert.ToInt32(row["ModificationId"]);
                    modNodeIds[accId] = modId;
                }
            }
        }

        return modNodeIds;
    }

    /// <summary>
    /// Gets the modification node id for the article and accessory combination.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The node id of the modification. If no modification is used -1 is returned.</returns>
    public int GetModificationNodeIdForLuminaire(int articleNodeId, int combiId, bool transaction)
    {
        var rs = Locator.Resolve<RepositoryStorage>();

        // With caching on, the answer comes from the full map cached earlier, so it can miss links
        // made after that. -1 means there is no link or the modification is null.
        if (rs.UseCatalogueCache && rs.UseNodeCache)
            return !this.GetModificationNodeIdsForLuminaire(articleNodeId, transaction).TryGetValue(combiId, out int result) ? -1 : result;


        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        const string q = "SELECT ModificationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt?.Rows is { Count: > 0 })
        {
            var row = dt.Rows[0];
            if (row["ModificationId"] != DBNull.Value)
                return Convert.ToInt32(row["ModificationId"]);
        }

        return -1;
    }

    /// <summary>
    /// Gets the accessory combination Ids from the selected luminaire.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory combination Ids from the selected luminaire.</returns>
    public List<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleNodeId, bool transaction)
    {
        var result = new List<int>();

        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
        };

        const string q = "SELECT AccessoryCombinationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var accCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                result.Add(accCombiId);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the accessory combination Ids from the selected luminaires.
    /// </summary>
    /// <param name="articleNodeIds">The list of the selected luminaires.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory combination Ids from the selected luminaires.</returns>
    public List<int> GetAccessoryCombinationsFromSelectedLuminaire(List<int> articleNodeIds, bool transaction)
    {
        // With exactly one node, this hands off to the single-node overload, which returns every
        // row including duplicates. With several nodes, the result is the set of combinations that
        // all nodes share.
        if (articleNodeIds.Count == 1)
            return this.GetAccessoryCombinationsFromSelectedLuminaire(articleNodeIds[0], transaction);

        var result = new List<int>();

        var k = 0;
        foreach (var articleNodeId in articleNodeIds)
        {
            var tmp = new List<int>();
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            };

            const string q = "SELECT AccessoryCombinationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:]";
            using var dt = ExecuteDBQuery(q, parameters, transaction);

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var accCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    tmp.Add(accCombiId);
                }
            }

            // The first node's combinations seed the result, and every later node can only remove
            // entries from it, giving the intersection. The order follows the first node, and
            // duplicates from the first node are kept.
            if (k > 0)
            {
                var accCombisToRemove = new List<int>();
                foreach (var accCombi in result)
                {
                    if (tmp.Contains(accCombi)) continue;
                    accCombisToRemove.Add(accCombi);
                }

                foreach (var accCombi in accCombisToRemove)
                    result.Remove(accCombi);
            }
            else
                result.AddRange(tmp);

            ++k;

            // Once nothing is shared, later nodes cannot add anything back, so the loop stops
            // without querying them.
            if (result.Count == 0)
                return result;
        }

        return result;
    }

    /// <summary>
    /// Gets the accessory combination Ids from the selected lamp.
    /// </summary>
    /// <param name="lampNodeId">The lamp node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory combination Ids from the selected lamp.</returns>
    public List<int> GetAccessoryCombinationsFromSelectedLamp(int lampNodeId, bool transaction)
    {
        var result = new List<int>();

        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, lampNodeId),
        };

        const string q = "SELECT AccessoryCombinationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var accCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                result.Add(accCombiId);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the accessory combination Ids from the selected lamps.
    /// </summary>
    /// <param name="lampNodeIds">The list of the selected lamps.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory combination Ids from the selected lamps.</returns>
    public List<int> GetAccessoryCombinationsFromSelectedLamp(List<int> lampNodeIds, bool transaction)
    {
        // With exactly one lamp, this hands off to the single-lamp overload. With several lamps,
        // the result is the intersection of their combination ids, in the order of the first lamp,
        // and the loop stops early once nothing is left. An empty list returns an empty result.
        if (lampNodeIds.Count == 1)
            return this.GetAccessoryCombinationsFromSelectedLamp(lampNodeIds[0], transaction);

        var result = new List<int>();

        var k = 0;
        foreach (var lampNodeId in lampNodeIds)
        {
            var tmp = new List<int>();
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new("LampNodeId", System.Data.OleDb.OleDbType.Integer, lampNodeId),
            };

            const string q = "SELECT AccessoryCombinationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:]";
            using var dt = ExecuteDBQuery(q, parameters, transaction);

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var accCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    tmp.Add(accCombiId);
                }
            }

            if (k > 0)
            {
                var accCombisToRemove = new List<int>();
                foreach (var accCombi in result)
                {
                    if (tmp.Contains(accCombi)) continue;
                    accCombisToRemove.Add(accCombi);
                }

                foreach (var accCombi in accCombisToRemove)
                    result.Remove(accCombi);
            }
            else
                result.AddRange(tmp);

            ++k;

            if (result.Count == 0)
                return result;
        }

        return result;
    }

    /// <summary>
    /// Computes the hash code for the accessory combination given
    /// by accessory node ids. To avoid combinations with same accessories in other order,
    /// the accessory node ids should be sorted before they are given to this method.
    /// </summary>
    /// <param name="accessoryNodeIds">The accessory node ids.</param>
    /// <param name="accessoryOrderMatters">
    /// Indicates whether the order of the passed accessory node ids matters for the hash and if so whether the order should be kept or resorted.
    /// </param>
    /// <returns>The hash code.</returns>
    public string ComputeAccessoryCombinationHash(IEnumerable<int> accessoryNodeIds, bool accessoryOrderMatters)
    {
        // The ids are copied first so that sorting does not reorder the caller's sequence.
        var sortedIds = new List<int>(accessoryNodeIds);
        if (!accessoryOrderMatters)
            sortedIds.Sort();

        // Each id is wrapped as "+id+" before hashing. For the ids 3 and 12 the input is
        // "+3++12+". The separators keep 1,23 and 12,3 from producing the same text.
        var buf = new StringBuilder();
        foreach (var accId in sortedIds)
        {
            buf.Append('+');
            buf.Append(accId);
            buf.Append('+');
        }

        // When accessoryOrderMatters is false, the ids are sorted first, so [5,2] and [2,5] give
        // the same hash. When it is true, the two orders are separate combinations.
        return SHA256Hash.ComputeHash(buf.ToString());
    }

    /// <summary>
    /// Gets the List of Accessories used in the link.
    /// </summary>
    /// <param name="combiId">The id of the combination node.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory combination.</returns>
    public List<int> GetAccessoriesFromCombination(int combiId, bool transaction)
    {
        var result = new List<int>();
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("Id", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        // The members come back in OrderNo order, which is the order they had when the combination
        // was saved.
        const string q = "SELECT AccessoryNodeId FROM AccessoryCombinations WHERE ID=[Id:] ORDER BY OrderNo";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var accessoryId = Convert.ToInt32(row["AccessoryNodeId"]);
                result.Add(accessoryId);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the luminaire accessories of the specified accessory type.
    /// </summary>
    /// <param name="accessoryType">The accessory type.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The list of node ids of all accessories with the specified accessory type.</returns>
    public List<int> GetLuminaireAccessoriesByType(StructureEnums.AccessoryType accessoryType, bool transaction)
    {
        return this.GetAccessoriesByType(accessoryType, 0, transaction);  // 0 = luminaire
    }

    /// <summary>
    /// Gets the lamp accessories of the specified accessory type.
    /// </summary>
    /// <param name="accessoryType">The accessory type.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The list of node ids of all accessories with the specified accessory type.</returns>
    public List<int> GetLampAccessoriesByType(StructureEnums.AccessoryType accessoryType, bool transaction)
    {
        return this.GetAccessoriesByType(accessoryType, 2, transaction);  // 2 = lamp
    }

    private List<int> GetAccessoriesByType(StructureEnums.AccessoryType accessoryType, int productType, bool transaction)
    {
        var result = new List<int>();

        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ProductType", System.Data.OleDb.OleDbType.Integer, productType),
            new("AccessoryType", System.Data.OleDb.OleDbType.Integer, (int)accessoryType)
        };

        // Returns accessory nodes (type 28) of the given sub type whose information of type 37 has
        // a NumericContent equal to the accessory type. The query text carries its own indentation
        // because it was built from a multi-line string.
        const string q = "SELECT Node.ID\n" +
                  "                                      FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID\n" +
                  "                                      WHERE Node.NodeTypeID=28 AND Node.NodeSubTypeID=[ProductType:] AND Information.NumericContent=[AccessoryType:] AND Information.InformationTypeID=37";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                var accessoryId = Convert.ToInt32(row["ID"]);
                result.Add(accessoryId);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the id of the accessory combination for the hash.
    /// If no combination exists for the hash, -1 is returned.
    /// </summary>
    /// <param name="hash">The hash of the accessory combination.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The id of the accessory combination.</returns>
    public int GetAccessoryCombination(string hash, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("HashValue", System.Data.OleDb.OleDbType.VarWChar, hash),
        };

        const string q = "SELECT ID FROM AccessoryCombinationData WHERE HashValue=[HashValue:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        // The hash is treated as unique, and only the first matching row's id is returned.
        if (dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value)
            return Convert.ToInt32(dt.Rows[0][0]);

        return -1;
    }

    /// <summary>
    /// Gets the number of usages of the given accessory combination.
    /// </summary>
    /// <param name="combiId">The combination id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The count of of usages of the given accessory combination.</returns>
    public int GetLuminaireAccessoryCombinationUseCount(int combiId, bool transaction)
    {
        // This counts the luminaire links and the template uses separately and adds them. A
        // combination that appears in both places is counted once in each.
        var use1 = this.GetLuminaireAccessoryCombinationUseInArticleCount(combiId, transaction);
        var use2 = this.GetAccessoryCombinationUseInTemplateCount(combiId, transaction);
        return use1 + use2;
    }

    /// <summary>
    /// Gets the number of usages of the given accessory combination.
    /// </summary>
    /// <param name="combiId">The combination id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The count of of usages of the given accessory combination.</returns>
    public int GetLampAccessoryCombinationUseCount(int combiId, bool transaction)
    {
        var use1 = this.GetLampAccessoryCombinationUseInArticleCount(combiId, transaction);
        var use2 = this.GetAccessoryCombinationUseInTemplateCount(combiId, transaction);
        return use1 + use2;
    }

    private int GetLampAccessoryCombinationUseInArticleCount(int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        const string q = "SELECT COUNT(LampNodeId) FROM LampAccessoryModifications WHERE AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value)
            return Convert.ToInt32(dt.Rows[0][0]);

        return 0;
    }

    private int GetLuminaireAccessoryCombinationUseInArticleCount(int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        const string q = "SELECT COUNT(ArticleNodeId) FROM ArticleAccessoryModifications WHERE AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value)
            return Convert.ToInt32(dt.Rows[0][0]);

        return 0;
    }

    private int GetAccessoryCombinationUseInTemplateCount(int combiId, bool transaction)
    {
        // Counts the information rows of type 41 on template nodes (type 21, sub type 48) whose
        // content contains "<combiId>#". Because of GROUP BY, each distinct content string forms
        // its own group, and only the first group's count is read below.
        const string q1 = "SELECT Count(Node.ID) AS AnzahlvonID FROM Node INNER JOIN " +
                "(Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID" +
                " GROUP BY Node.NodeTypeID, Node.NodeSubTypeID, Information.DialDefined, Information.InformationTypeID, Information.Content " +
                "HAVING (((Node.NodeTypeID)=21) AND ((Node.NodeSubTypeID)=48) AND ((Information.DialDefined)=1) AND ((Information.InformationTypeID)=41)" +
                " AND ((Information.[Content]) LIKE \"%[ContentToFind:]%\"));";
        // The combination id is placed straight into the SQL text, because a parameter cannot be
        // used inside a LIKE pattern in quotes. The trailing "#" narrows the match, so combination
        // 12 searches for "%12#%". That pattern still matches "112#".
        var q = q1.Replace("[ContentToFind:]", $"{combiId}#");

        using var dt = ExecuteDBQuery(q, null, transaction);

        if (dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value)
            return Convert.ToInt32(dt.Rows[0][0]);

        return 0;
    }

    /// <summary>
    /// Determines whether the article has the given accessory combination as modification link.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="combiId">The combination id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>
    ///   <c>true</c> if the article has the given accessory combination; otherwise, <c>false</c>.
    /// </returns>
    public bool HasLuminaireAccessoryCombination(int articleNodeId, int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        const string q = "SELECT COUNT(ArticleNodeId) FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        if (dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value)
            return Convert.ToInt32(dt.Rows[0][0]) > 0;

        return false;
    }

    /// <summary>
    /// Determines whether the lamp has the given accessory combination as modification link.
    /// </summary>
    /// <param name="articleNodeId">The article node id.</param>
    /// <param name="combiId">The combination id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>
    ///   <c>true</c> if the article has the given accessory combination; otherwise, <c>false</c>.
    /// </returns>
    public bool HasLampAccessoryCombination(int articleNodeId, int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        const string q = "SELECT COUNT(LampNodeId) FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        using var dt = ExecuteDBQuery(q, parameters, transaction);

        // No table, no row, a null count or a count of 0 all give false.
        return dt?.Rows is { Count: > 0 } && dt.Rows[0][0] != DBNull.Value && Convert.ToInt32(dt.Rows[0][0]) > 0;
    }

    /// <summary>
    /// Saves the accessory combination.
    /// </summary>
    /// <param name="accessoryIds">The list of node ids of the accessories in their correct order.</param>
    /// <param name="accessoryOrderMatters">
    /// Indicates whether the order of the passed accessory node ids matters for the hash and if so whether the order should be kept or resorted.
    /// </param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The id of the saved accessory combination.</returns>
    public int SaveAccessoryCombination(List<int> accessoryIds, bool accessoryOrderMatters, bool transaction)
    {
        // The combination is looked up by its hash first, so saving an existing set of accessories
        // returns the id already stored and writes nothing.
        var hash = this.ComputeAccessoryCombinationHash(accessoryIds, accessoryOrderMatters);
        var id = this.GetAccessoryCombination(hash, transaction);

        if (id == -1)
        {
            // The new id is taken from the AccessoryCombinations counter but is also used for the
            // row in AccessoryCombinationData. Both tables share the same ID.
            id = Locator.Resolve<StructureRepository>()
                        .GetNextFreeId("AccessoryCombinations", transaction);

            var q = "INSERT INTO AccessoryCombinationData (ID, HashValue) VALUES ([ID:], [HashValue:])";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new("ID", System.Data.OleDb.OleDbType.Integer, id),
                new("HashValue", System.Data.OleDb.OleDbType.VarWChar, hash)
            };

            this.ExecuteDBNonQuery(q, parameters, transaction);

            // One row is written per accessory, with OrderNo counting from 0 in the order of
            // accessoryIds. This is the order GetAccessoriesFromCombination reads back. When the
            // order does not matter, the hash is built from the sorted ids but the rows keep the
            // caller's order.
            q = "INSERT INTO AccessoryCombinations (ID, AccessoryNodeId, OrderNo) VALUES (" +
                "[CombinationId:], [AccessoryNodeId:], [OrderNo:])";

            var i = 0;
            foreach (var accessoryId in accessoryIds)
            {
                parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("CombinationId", System.Data.OleDb.OleDbType.Integer, id),
                    new("AccessoryNodeId", System.Data.OleDb.OleDbType.Integer, accessoryId),
                    new("OrderNo", System.Data.OleDb.OleDbType.Integer, i)
                };

                this.ExecuteDBNonQuery(q, parameters, transaction);
                ++i;
            }
        }

        return id;
    }

    /// <summary>
    /// Saves the luminaire accessory combination modification link.
    /// </summary>
    /// <param name="articleNodeId">The node id of the luminaire.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="modificationId">The id of the modification.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the save was successful.</returns>
    public bool SaveLuminaireAccessoryCombiModification(int articleNodeId, int combiId, int modificationId, bool transaction)
    {
        // ArticleNodeId is an int but is passed as VarWChar, while the update and delete methods
        // pass it as Integer.
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.VarWChar, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
            new("ModificationId", System.Data.OleDb.OleDbType.Integer, modificationId)
        };

        const string q = "INSERT INTO ArticleAccessoryModifications (ArticleNodeId, AccessoryCombinationId, " +
                   "ModificationId) VALUES ([ArticleNodeId:], [AccessoryCombinationId:], [ModificationId:])";
        // The link is inserted without checking whether it already exists.
        // HasLuminaireAccessoryCombination can be used to test for that first.
        return this.ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }

    /// <summary>
    /// Saves the luminaire accessory combination modification link.
    /// </summary>
    /// <param name="articleNodeId">The node id of the article.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the save was successful.</returns>
    public bool SaveLuminaireAccessoryCombiModification(int articleNodeId, int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.VarWChar, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        // This inserts the link with no modification, leaving ModificationId to the column
        // default. Readers in this class skip a null ModificationId or treat it as -1.
        const string q = "INSERT INTO ArticleAccessoryModifications (ArticleNodeId, AccessoryCombinationId) " +
                   "VALUES ([ArticleNodeId:], [AccessoryCombinationId:])";
        return this.ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }

    /// <summary>
    /// Saves the lamp accessory combination modification link.
    /// </summary>
    /// <param name="lampNodeId">The node id of the lamp.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="modificationId">The id of the modification.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the save was successful.</returns>
    public bool SaveLampAccessoryCombiModification(int lampNodeId, int combiId, int modificationId, bool transaction)
    {
        // LampNodeId is an int but is passed as VarWChar, while the update and delete methods pass
        // it as Integer.
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.VarWChar, lampNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
            new("ModificationId", System.Data.OleDb.OleDbType.Integer, modificationId)
        };

        const string q = "INSERT INTO LampAccessoryModifications (LampNodeId, AccessoryCombinationId, " +
                   "ModificationId) VALUES ([LampNodeId:], [AccessoryCombinationId:], [ModificationId:])";
        return this.ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }

    /// <summary>
    /// Saves the lamp accessory combination modification link.
    /// </summary>
    /// <param name="lampNodeId">The node id of the lamp.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>True, if the save was successful.</returns>
    public bool SaveLampAccessoryCombiModification(int lampNodeId, int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.VarWChar, lampNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        // This inserts a lamp link with no modification. Readers in this class skip a null
        // ModificationId or treat it as -1.
        const string q = "INSERT INTO LampAccessoryModifications (LampNodeId, AccessoryCombinationId) " +
                   "VALUES ([LampNodeId:], [AccessoryCombinationId:])";
        return this.ExecuteDBNonQuery(q, parameters, transaction) == 1;
    }


    /// <summary>
    /// Gets the modification given by its node id.
    /// </summary>
    /// <param name="nodeId">The modifications node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The modification.</returns>
    public Modification GetModification(int nodeId, bool transaction)
    {
        // Cached per node under "mod_<id>", and the same instance is handed to every caller. This
        // does not depend on UseNodeCache.
        var cacheKey = "mod_" + nodeId.ToString();
        var storage = Locator.Resolve<RepositoryStorage>();
        if (storage.UseCatalogueCache && storage.ObjectCache.TryGetItem(cacheKey, out var obj))
        {
            var celem = (Modification)obj;
            storage.ObjectCacheStats[0]++;
            return celem;
        }

        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();
        var lampRepo = Locator.Resolve<LampRepository>();

        var modification = new Modification
        {
            ID = nodeId,
            LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeId, 0, transaction),  // 0 = default language
            Infos = structureRepo.GetInformationList(nodeId, transaction),
            Files = fileRepo.GetFileListUsingCache(nodeId, transaction)
        };


        // Lamp data is loaded only for sub type 2. Other sub types leave LampData as it is.
        var nodeSubType = structureRepo.GetNodeSubTypeId(nodeId, transaction);
        modification.NodeSubType = nodeSubType;

        if (nodeSubType == 2)  // 2 = lamp modification
            modification.LampData = lampRepo.GetLampData(nodeId, transaction);

        if (storage.UseCatalogueCache)
        {
            storage.ObjectCache.Add(cacheKey, modification);
            storage.ObjectCacheStats[1]++;
        }

        return modification;
    }

    /// <summary>
    /// Deletes the modification given by its node id.
    /// </summary>
    /// <param name="nodeId">The modifications node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    public void DeleteModification(int nodeId, bool transaction)
    {
        var repository = Locator.Resolve<StructureRepository>();
        // First delete the node links of the images.
        var images = repository.GetSubNodes(nodeId, 30, transaction);  // 30 = beamanglemodification
        foreach (var image in images)
        {
            repository.DeleteNodeLinks(image.Id, transaction);
        }

        // Now delete the node links of the modification.
        repository.DeleteNodeLinks(nodeId, transaction);

        // The optional cleanup runs after unlinking. Without it, the unlinked nodes stay in the
        // database.
        if (DBA.CleanUpAfterAccessoryDeletion)
        {
            repository.CleanUpDatabase(transaction);
        }
    }

    /// <summary>
    /// Deletes the accessory given by its node id.
    /// </summary>
    /// <param name="nodeId">The accessory node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    public void DeleteAccessory(int nodeId, bool transaction)
    {
        var repository = Locator.Resolve<StructureRepository>();
        // Now delete the node links of the accessory.
        repository.DeleteNodeLinks(nodeId, transaction);

        if (DBA.CleanUpAfterAccessoryDeletion)
        {
            repository.CleanUpDatabase(transaction);
        }
    }

    /// <summary>
    /// Gets the modification combi given by its node id.
    /// </summary>
    /// <param name="nodeId">The modification combi node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The modification combi.</returns>
    public ModificationCombi GetModificationCombi(int nodeId, bool transaction)
    {
        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();

        var modCombi = new ModificationCombi { ID = nodeId };

        // Each sub modification is loaded through GetModification, so cached instances are shared
        // with other callers.
        var aModification = structureRepo.GetSubNodes(nodeId, 30, transaction);
        foreach (var modNode in aModification)
        {
            modCombi.Modifications.Add(this.GetModification(modNode.Id, transaction));
        }

        modCombi.LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeId, 0, transaction);
        modCombi.Infos = structureRepo.GetInformationList(nodeId, transaction);
        modCombi.Files = fileRepo.GetFileListUsingCache(nodeId, transaction);

        return modCombi;
    }

    /// <summary>
    /// Saves the given modification combi.
    /// </summary>
    /// <param name="modCombi">The modification combi to save.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The node id of the new modification combi link.</returns>
    public int SaveModificationCombi(ModificationCombi modCombi, bool transaction)
    {
        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();
        // An ID of -1 means the combination is new. A node of type 29 is created first, because
        // the information, files and links below all need its id.
        if (modCombi.ID == -1)
        {
            var newID = structureRepo.CreateNewNode(29, modCombi.NodeSubType, string.Empty, transaction);  // 29 = beamanglemodificationcombination
            modCombi.ID = newID;
            structureRepo.SaveLangDepInfoList(modCombi, transaction);
            structureRepo.SaveInformationList(modCombi, transaction);
            fileRepo.SaveFileList(modCombi.ID, modCombi.Files, transaction);
            // This CreateLinkIfNotExists call passes no transaction argument, unlike the calls
            // around it.
            structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.eNode3Q, modCombi.ID, StructureEnums.TableNames.eNode3Q);  // 3 = luminaire

            foreach (var modification in modCombi.Modifications)
            {
                var modNodeId = modification.ID;
                // A modification marked LinkOnly is only linked by its existing ID and is not
                // saved. Any other modification is saved first, and the id SaveModification
                // returns is used for the link.
                if (!modification.LinkOnly)
                    modNodeId = this.SaveModification(modification, transaction);

                structureRepo.CreateLinkIfNotExists(modCombi.ID, StructureEnums.TableNames.eNode3Q, modNodeId, StructureEnums.TableNames.eNode3Q);
            }

            return modCombi.ID;
        }
        else
        {
            // First delete the node links of the images and mods.
            var aModification = structureRepo.GetSubNodes(modCombi.ID, 30, transaction);  // 30 = beamanglemodification
            foreach (var modNode in aModification)
            {
                structureRepo.DeleteNodeLinks(modNode.Id, transaction);
            }

            // Delete the link to the modifications.
            structureRepo.DeleteNodeLinkByChildNodeType(modCombi.ID, 30, transaction);

            // Delete all infos
            structureRepo.DeleteAllInfoLinks(modCombi.ID, transaction);
            structureRepo.DeleteAllLangDepInfoLinks(modCombi.ID, transaction);

            structureRepo.SaveLangDepInfoList(modCombi, transaction);
            structureRepo.SaveInformationList(modCombi, transaction);
            fileRepo.SaveFileList(modCombi.ID, modCombi.Files, transaction);

            // And save the modifications again.
            structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.eNode3Q, modCombi.ID, StructureEnums.TableNames.eNode3Q);  // 3 = luminaire


            foreach (var modification in modCombi.Modifications)
            {
                var modNodeId = modification.ID;
                if (!modification.LinkOnly)
                    modNodeId = this.SaveModification(modification, transaction);

                structureRepo.CreateLinkIfNotExists(modCombi.ID, StructureEnums.TableNames.eNode3Q, modNodeId, StructureEnums.TableNames.eNode3Q);
            }

            // Cleanup here always runs, while DeleteModification runs it only when the flag is
            // set.
            structureRepo.CleanUpDatabase(transaction);
            return modCombi.ID;
        }
    }

    /// <summary>
    /// Saves the given modification.
    /// </summary>
    ///
    /// <param name="mod">The modification.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The nodeid (part of node type of child node type!) of the modification.</returns>
    public int SaveModification(Modification mod, bool transaction)
    {
        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();
        var lampRepo = Locator.Resolve<LampRepository>();
        // A new modification gets a node of type 30. An existing one has its information and
        // language-dependent information unlinked and written again.
        if (mod.ID == -1)
        {
            mod.ID = structureRepo.CreateNewNode(30, mod.NodeSubType, string.Empty, transaction);  // 30 = beamanglemodification
            structureRepo.SaveLangDepInfoList(mod, transaction);
            structureRepo.SaveInformationList(mod, transaction);
            fileRepo.SaveFileList(mod.ID, mod.Files, transaction);
        }
        else
        {
            // Delete all infos
            structureRepo.DeleteAllInfoLinks(mod.ID, transaction);
            structureRepo.DeleteAllLangDepInfoLinks(mod.ID, transaction);
            structureRepo.SaveLangDepInfoList(mod, transaction);
            structureRepo.SaveInformationList(mod, transaction);
            fileRepo.SaveFileList(mod.ID, mod.Files, transaction);
        }

        structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.eNode3Q, mod.ID, StructureEnums.TableNames.eNode3Q);  // 3 = luminaire

        if (mod.LampData != null)
        {
            // A LampData ID below 0 means the lamp data is new. It gets the next free id before it
            // is saved and linked to the modification node. SaveLampData and UpdateLampData take
            // no transaction flag.
            if (mod.LampData.ID < 0)
            {
                // Create new lamp data
                var id = structureRepo.GetNextFreeId("LampData", transaction);
                mod.LampData.ID = id;
                lampRepo.SaveLampData(mod.LampData);
                structureRepo.CreateLink(mod.ID, StructureEnums.TableNames.eNode3Q, mod.LampData.ID, StructureEnums.TableNames.eLampData);
            }
            else
            {
                // Lamp data exists, simply update it ....
                lampRepo.UpdateLampData(mod.LampData);
            }
        }

        return mod.ID;
    }

    /// <summary>
    /// Gets the accessory given by its node id.
    /// </summary>
    /// <param name="nodeId">The accessories node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The accessory.</returns>
    public Accessory GetAccessory(int nodeId, bool transaction)
    {
        var cacheKey = "accessory_" + nodeId.ToString();
        var storage = Locator.Resolve<RepositoryStorage>();
        // Cached per node under "accessory_<id>". SaveAccessory does not refresh this entry, so
        // the cache can hold values from before a save.
        if (storage.UseCatalogueCache && storage.ObjectCache.TryGetItem(cacheKey, out var obj))
        {
            var celem = (Accessory)obj;
            storage.ObjectCacheStats[0]++;
            return celem;
        }

        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();
        var spectrumRepo = Locator.Resolve<SpectrumRepository>();

        var accessory = new Accessory
        {
            ID = nodeId,
            NodeType = structureRepo.GetNodeTypeId(nodeId, transaction),
            NodeSubType = structureRepo.GetNodeSubTypeId(nodeId, transaction),
            SpectrumRef = spectrumRepo.GetSpectrumByNodeId(nodeId, transaction),
            LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeId, 0, transaction),  // 0 = default language
            Infos = structureRepo.GetInformationList(nodeId, transaction),
            Files = fileRepo.GetFileListUsingCache(nodeId, transaction)
        };


        if (storage.UseCatalogueCache)
        {
            storage.ObjectCache.Add(cacheKey, accessory);
            storage.ObjectCacheStats[1]++;
        }

        return accessory;
    }

    /// <summary>
    /// Saves the given accessory.
    /// </summary>
    ///
    /// <param name="accessory">The accessory.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The nodeid (part of node typ of child node type!) of the accessory.</returns>
    public int SaveAccessory(Accessory accessory, bool transaction)
    {
        var structureRepo = Locator.Resolve<StructureRepository>();
        var fileRepo = Locator.Resolve<FileRepository>();
        var spectrumRepo = Locator.Resolve<SpectrumRepository>();
        if (accessory.ID == -1)
        {
            var newID = structureRepo.CreateNewNode(28, accessory.NodeSubType, string.Empty, transaction);  // 28 = accessory
            accessory.ID = newID;
            structureRepo.SaveLangDepInfoList(accessory, transaction);
            structureRepo.SaveInformationList(accessory, transaction);
            fileRepo.SaveFileList(accessory.ID, accessory.Files, transaction);
            structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.eNode3Q, accessory.ID, StructureEnums.TableNames.eNode3Q);  // 3 = luminaire

            if (accessory.SpectrumRef != null)
            {
                // The spectrum is saved only when it is not stored yet, has an id, has a label, is
                // of type 1 and has content. In every case the accessory is then linked to
                // SpectrumRef.ID, even when the spectrum was not saved.
                if (spectrumRepo.GetSpectrum(accessory.SpectrumRef.ID, transaction).ID == -1 && accessory.SpectrumRef.ID != -1 &&
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Label) &&
                    (accessory.SpectrumRef.Type == 1) && // 1 = spd
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Content))
                {
                    if (!spectrumRepo.SaveSpectrum(accessory.SpectrumRef, transaction))
                        throw new ReferenceNotFoundException("Spectrum could not be saved.");

                    this.OnOperationDebug(new DBAEventArgs { MessageCode = 1, Message = "Spectrum saved during accessory creation!", MethodeName = "SaveAccessory", ThrownException = null });
                }

                structureRepo.CreateLinkIfNotExists(accessory.ID, StructureEnums.TableNames.eNode3Q, accessory.SpectrumRef.ID, StructureEnums.TableNames.eSpectrum);
            }

            // The modification-date information uses the current local time in invariant culture
            // and runs with the transaction flag fixed to true. Any error while saving it is
            // ignored, so the accessory has already been created either way.
            try
            {
                var infoId = structureRepo.GetNextFreeId(StructureEnums.TableNames.eInformation.ToString(), true);
                var info = new Information
                {
                    Content = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                    DialDefined = 1,  // 1 = default: information is defined by the dial module and is not changeable
                    ID = infoId,
                    InformationTypeID = 52  // 52 = modificationdate
                };

                if (structureRepo.SaveInformation(info))
                {
                    structureRepo.CreateLink(accessory.ID, StructureEnums.TableNames.eNode3Q, infoId, StructureEnums.TableNames.eInformation);
                }
            }
            catch
            {
                // ignored
            }

            return accessory.ID;
        }
        else
        {
            // Delete all infos
            structureRepo.DeleteAllInfoLinks(accessory.ID, transaction);
            structureRepo.DeleteAllLangDepInfoLinks(accessory.ID, transaction);
            // The spectrum link is removed so that it can be linked again below from SpectrumRef.
            // If SpectrumRef is null, the accessory ends up with no spectrum.
            structureRepo.DeleteLinkByChildType(accessory.ID, (int)StructureEnums.TableNames.eSpectrum, transaction);

            // save
            structureRepo.SaveLangDepInfoList(accessory, transaction);
            structureRepo.SaveInformationList(accessory, transaction);
            fileRepo.SaveFileList(accessory.ID, accessory.Files, transaction);
            structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.eNode3Q, accessory.ID, StructureEnums.TableNames.eNode3Q);  // 3 = luminaire

            if (accessory.SpectrumRef != null)
            {
                if (spectrumRepo.GetSpectrum(accessory.SpectrumRef.ID, transaction).ID == -1 && accessory.SpectrumRef.ID != -1 &&
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Label) &&
                    (accessory.SpectrumRef.Type == 1) && // 1 = spd
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Content))
                {
                    if (!spectrumRepo.SaveSpectrum(accessory.SpectrumRef, transaction))
                        throw new ReferenceNotFoundException("Spectrum could not be saved.");

                    this.OnOperationDebug(new DBAEventArgs { MessageCode = 1, Message = "Spectrum saved during accessory creation!", MethodeName = "SaveAccessory", ThrownException = null });
                }

                structureRepo.CreateLinkIfNotExists(accessory.ID, StructureEnums.TableNames.eNode3Q, accessory.SpectrumRef.ID, StructureEnums.TableNames.eSpectrum);
            }

            return accessory.ID;
        }
    }

    /// <summary>
    /// Gets the number of different luminaires where the given accessory is used.
    /// </summary>
    /// <param name="accessoryNodeId">The accessory node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The count of used of the accessory in luminaires.</returns>
    public int GetUsedCountOfAccessory(int accessoryNodeId, bool transaction)
    {
        var result1 = 0;
        var result2 = 0;

        // Each combination link row counts once, so an accessory used by several combinations of
        // the same luminaire is counted several times, despite what the summary says. The join to
        // Node drops links to nodes that no longer exist.
        var q = "SELECT COUNT(c.ID) AS Used FROM ((AccessoryCombinations as c " +
                "INNER JOIN ArticleAccessoryModifications AS m " +
                "   ON c.ID = m.AccessoryCombinationId) " +
                "INNER JOIN Node AS n " +
                "   ON n.ID = m.ArticleNodeId) " +
                "WHERE c.AccessoryNodeId = [AccessoryNodeId:]";

        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("AccessoryNodeId", System.Data.OleDb.OleDbType.Integer, accessoryNodeId),
        };

        using (var dt = this.ExecuteDBQuery(q, parameters, transaction))
        {
            // Unlike the other queries in this class, dt is not checked for null here.
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                result1 = Convert.ToInt32(dt.Rows[0][0]);
        }

        q = "SELECT COUNT(c.ID) AS Used FROM ((AccessoryCombinations as c " +
            "INNER JOIN LampAccessoryModifications AS m " +
            "   ON c.ID = m.AccessoryCombinationId) " +
            "INNER JOIN Node AS n " +
            "   ON n.ID = m.LampNodeId) " +
           "WHERE c.AccessoryNodeId = [AccessoryNodeId:]";

        // The same parameter collection is reused, because both queries take only AccessoryNodeId.
        using var dt2 = this.ExecuteDBQuery(q, parameters, transaction);
        if (dt2.Rows.Count > 0 && dt2.Rows[0][0] != DBNull.Value)
            result2 = Convert.ToInt32(dt2.Rows[0][0]);

        return result2 + result1;
    }

    /// <summary>
    ///     Gets the ids of all articles where the given accessory is used.
    /// </summary>
    /// <param name="accessoryNodeId">The accessory node id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The ids of all articles where the given accessory is used.</returns>
    public List<int> GetArticlesToAccessory(int accessoryNodeId, bool transaction)
    {
        var list = new List<int>();


        // This returns one id per link row, so an article linked through several combinations that
        // hold the accessory appears more than once. Lamp links are not included.
        const string Q1 = "SELECT ArticleNodeId FROM ArticleAccessoryModifications WHERE AccessoryCombinationId IN (" +
                                "SELECT ID FROM AccessoryCombinations WHERE AccessoryNodeId = [AccessoryNodeId:])";

        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("AccessoryNodeId", System.Data.OleDb.OleDbType.Integer, accessoryNodeId),
        };

        using var dt1 = this.ExecuteDBQuery(Q1, parameters, transaction);
        foreach (DataRow dr in dt1.Rows)
            list.Add(Convert.ToInt32(dr[0]));

        return list;
    }

    private DataTable GetAccessoryListBySubType(int langID, int nodeSubType, bool transaction)
    {
        const int NODE_TYPE = 28;  // 28 = accessory
        // "LangID" is added twice because the query uses [LangID:] twice, once for the name join
        // and once for the number join. Keep this list in the same order as the placeholders
        // appear in the query text.
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("NodeType", System.Data.OleDb.OleDbType.Integer, NODE_TYPE),
            new("NodeSubType", System.Data.OleDb.OleDbType.Integer, nodeSubType),
            new("LangID", System.Data.OleDb.OleDbType.Integer, langID),
            new("LangID", System.Data.OleDb.OleDbType.Integer, langID)
        };

        // Builds the accessory picker list: one row per accessory node of the given sub type that
        // has both a name (type 0) and a number (type 1) in the requested language, plus an
        // optional EAN (information type 31). Rows with no name or no number in that language are
        // dropped by the inner joins, while a missing EAN only leaves that column empty.
        const string Q1 = "\n" +
                   "                SELECT node.ID AS ID,\n" +
                   "                    name.Content AS Name, num.Content as [Number], ean.Content AS Ean\n" +
                   "\n" +
                   "                FROM ((((\n" +
                   "                    SELECT *\n" +
                   "                    FROM Node\n" +
                   "                    WHERE NodeTypeID = [nodeType:] AND NodeSubTypeID = [nodeSubType:]) as node\n" +
                   "\n" +
                   "                INNER JOIN (\n" +
                   "                    SELECT link.ParentID AS ID, info.Content\n" +
                   "                    FROM (LanguageDependentInfoLink AS link\n" +
                   "                    INNER JOIN LanguageDependentInfo AS info ON\n" +
                   "                        link.ChildID = info.ID)\n" +
                   "                    WHERE info.DialDefined = 1\n" +
                   "                        AND info.LanguageDependentInfoTypeID = 0\n" +
                   "                        AND info.LanguageID = [LangID:]) as name ON\n" +
                   "                    name.ID = node.ID)\n" +
                   "\n" +
                   "                INNER JOIN (\n" +
                   "                    SELECT link.ParentID AS ID, info.Content\n" +
                   "                    FROM (LanguageDependentInfoLink AS link\n" +
                   "                    INNER JOIN LanguageDependentInfo AS info ON\n" +
                   "                        link.ChildID = info.ID)\n" +
                   "                    WHERE info.DialDefined = 1\n" +
                   "                        AND info.LanguageDependentInfoTypeID = 1\n" +
                   "                        AND info.LanguageID = [LangID:]) as num on\n" +
                   "                    num.ID = node.ID)\n" +
                   "\n" +
                   "                LEFT JOIN (\n" +
                   "                    SELECT link.ParentID AS ID, info.Content\n" +
                   "                    FROM (InformationLink AS link\n" +
                   "                    INNER JOIN Information AS info ON\n" +
                   "                        link.ChildID = info.ID)\n" +
                   "                    WHERE info.DialDefined = 1\n" +
                   "                        AND info.InformationTypeID = 31) as ean on\n" +
                   "                    ean.ID = node.ID)";

        var dt = this.ExecuteDBQuery(Q1, parameters, transaction);

        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("InfoType", System.Data.OleDb.OleDbType.Integer, 8),
            new("StatusDeleted", System.Data.OleDb.OleDbType.VarWChar, Convert.ToString(0))
        };

        // Lists every node whose information of type 8 has the content "0". This method removes
        // those nodes from the first result, whereas GetDeletedAccessoriesList keeps only them.
        const string Q2 = "SELECT InformationLink.ParentID AS ID\n" +
                          "            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\n" +
                          "            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))";

        using var dt2 = this.ExecuteDBQuery(Q2, parameters, transaction);
        var hits = new List<DataRow>();
        // The join is done in memory and compares every row against every row, so the cost grows
        // with the product of the two row counts. The inner loop stops at the first matching id.
        foreach (DataRow row1 in dt.Rows)
        {
            foreach (DataRow row2 in dt2.Rows)
            {
                if (Convert.ToInt32(row1["ID"]) != Convert.ToInt32(row2["ID"]))
                    continue;

                hits.Add(row1);
                break;
            }
        }

        // Rows are removed only after the loop has finished, because removing a row from dt.Rows
        // while a foreach walks over that collection would make the enumerator throw.
        foreach (var row in hits)
            dt.Rows.Remove(row);

        return dt;
    }

    /// <summary>
    /// Gets the list of the luminaire accessories to select in the combo box.
    /// </summary>
    /// <param name="langID">The language id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The list of the luminaire accessories to select in the combo box, containing the deleted accessories masked.</returns>
    public DataTable GetAccessoryList(int langID, bool transaction)
    {
        return this.GetAccessoryListBySubType(langID, 0, transaction);  // 0 = accessory
    }

    /// <summary>
    /// Gets the list of the lamp accessories to select in the combo box.
    /// </summary>
    /// <param name="langID">The language id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The list of the luminaire accessories to select in the combo box, containing the deleted accessories masked.</returns>
    public DataTable GetLampAccessoryList(int langID, bool transaction)
    {
        return this.GetAccessoryListBySubType(langID, 2, transaction);  // 2 = lamp accessory
    }

    /// <summary>
    /// Deletes the luminaire accessory combination.
    /// </summary>
    /// <param name="articleNodeId">The id of the luminaire.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="deleteCombination">Determines whether also the accessory combination shall be deleted.</param>
    /// <param name="deleteModifications">Determines whether also the beam angle modifications shall be deleted.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    public void DeleteLuminaireAccessoryCombination(int articleNodeId, int combiId, bool deleteCombination, bool deleteModifications, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("ArticleNodeId", System.Data.OleDb.OleDbType.Integer, articleNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        string q;
        // The modification id is read before the link row is deleted, because once that row is
        // gone it can no longer be found.
        if (deleteModifications)
        {
            q = "SELECT ModificationId FROM ArticleAccessoryModifications WHERE ArticleNodeId =[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
            using DataTable table = this.ExecuteDBQuery(q, parameters, transaction);
            if (table.Rows.Count > 0 && table.Rows[0][0] != DBNull.Value)
            {
                var modId = Convert.ToInt32(table.Rows[0][0]);
                var nodeType1 = Locator.Resolve<StructureRepository>().GetNodeTypeId(modId, transaction);
                var nodeType2 = Locator.Resolve<StructureRepository>().GetNodeTypeId(modId, transaction);

                if (nodeType1 == 30 || // 30 = beamanglemodification
                    nodeType2 == 29) // 29 = beamanglemodificationcombination
                {
                    this.DeleteModification(modId, transaction);
                }
            }
        }

        // The link row is deleted whether or not the modification was deleted.
        q = "DELETE FROM ArticleAccessoryModifications WHERE ArticleNodeId =[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        this.ExecuteDBNonQuery(q, parameters, transaction);

        // This deletes the combination without checking whether other articles or lamps still use
        // it. Callers can check GetLuminaireAccessoryCombinationUseCount first.
        if (deleteCombination)
            this.DeleteAccessoryCombination(combiId, transaction);
    }

    /// <summary>
    /// Deletes the lamp accessory combination.
    /// </summary>
    /// <param name="lampNodeId">The id of the lamp.</param>
    /// <param name="combiId">The id of the accessory combination.</param>
    /// <param name="deleteCombination">Determines whether also the accessory combination shall be deleted.</param>
    /// <param name="deleteModifications">Determines whether also the beam angle modifications shall be deleted.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    public void DeleteLampAccessoryCombination(int lampNodeId, int combiId, bool deleteCombination, bool deleteModifications, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("LampNodeId", System.Data.OleDb.OleDbType.Integer, lampNodeId),
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        string q;

        if (deleteModifications)
        {
            // The modification id is read before the lamp link row is deleted.
            q = "SELECT ModificationId FROM LampAccessoryModifications WHERE LampNodeId =[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
            using DataTable table = this.ExecuteDBQuery(q, parameters, transaction);
            if (table.Rows.Count > 0 && table.Rows[0][0] != DBNull.Value)
            {
                var modId = Convert.ToInt32(table.Rows[0][0]);
                var nodeType1 = Locator.Resolve<StructureRepository>().GetNodeTypeId(modId, transaction);
                var nodeType2 = Locator.Resolve<StructureRepository>().GetNodeTypeId(modId, transaction);

                if (nodeType1 == 30 || // 30 = beamanglemodification
                    nodeType2 == 29) // 29 = beamanglemodificationcombination
                {
                    this.DeleteModification(modId, transaction);
                }
            }
        }

        q = "DELETE FROM LampAccessoryModifications WHERE LampNodeId =[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
        this.ExecuteDBNonQuery(q, parameters, transaction);

        // The combination is deleted without checking whether it is used elsewhere. Callers can
        // check GetLampAccessoryCombinationUseCount first.
        if (deleteCombination)
            this.DeleteAccessoryCombination(combiId, transaction);
    }

    /// <summary>
    /// Deletes the accessory combination.
    /// </summary>
    /// <param name="combiId">The combi id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    public void DeleteAccessoryCombination(int combiId, bool transaction)
    {
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("AccessoryCombinationId", System.Data.OleDb.OleDbType.Integer, combiId),
        };

        // The member rows are deleted before the header row in AccessoryCombinationData. The links
        // to articles and lamps are left untouched, so callers delete those first, as the
        // DeleteLuminaire and DeleteLamp methods do.
        var q = "DELETE FROM AccessoryCombinations WHERE ID =[AccessoryCombinationId:]";
        this.ExecuteDBNonQuery(q, parameters, transaction);

        q = "DELETE FROM AccessoryCombinationData WHERE ID =[AccessoryCombinationId:]";
        this.ExecuteDBNonQuery(q, parameters, transaction);
    }


    /// <summary>
    /// This method returns a datatable with all luminaires where an accessory
    /// is used. The first switch checks if only the luminaires with or without a specific status
    /// shall be shown. The switch should work like this:
    /// 1) No article status. Shall it be checked at all?
    /// 2) The article status to check. Bit coded.
    /// </summary>
    /// <param name="articleStatus">The article status to check.</param>
    /// <param name="orderByField">The order by field.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>Datatable with all filtered luminaires where an accessory is used.</returns>
    public DataTable GetLuminaireWithAccessoryTableWithoutStatusOrderBy(StructureEnums.ArticleStatus articleStatus, string orderByField, bool transaction)
    {
        // The inner subquery uses DISTINCT so that each luminaire appears only once, even when it
        // has several rows in ArticleAccessoryModifications. Name and number are always read in
        // language 0, and the orderByField parameter is never used; the order is always by
        // InternalIdentifier.
        var q = "\n" +
                "                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier,\n" +
                "                    name.Content, num.Content as ArticleNumber,\n" +
                "                    ast.ArticleStatusID\n" +
                "\n" +
                "                FROM (((((\n" +
                "                    SELECT DISTINCT Node.ID\n" +
                "                    FROM Node\n" +
                "                    INNER JOIN ArticleAccessoryModifications as lam ON lam.ArticleNodeId = node.ID\n" +
                "                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0\n" +
                "                ) as articleNode\n" +
                "\n" +
                "                INNER JOIN (\n" +
                "                    SELECT link.ParentID AS ID, ldi.Content\n" +
                "                    FROM ((\n" +
                "                        SELECT *\n" +
                "                        FROM LanguageDependentInfo as info\n" +
                "                        WHERE info.DialDefined = 1\n" +
                "                        AND info.LanguageDependentInfoTypeID = 0\n" +
                "                        AND info.LanguageID = 0\n" +  // 0 = DEFAULT
                "                    ) as ldi\n" +
                "                    INNER JOIN LanguageDependentInfoLink as link ON\n" +
                "                        link.ChildID = ldi.ID)) as name ON\n" +
                "                    name.ID = articleNode.ID)\n" +
                "\n" +
                "                INNER JOIN (\n" +
                "                    SELECT link.ParentID AS ID, ldi.Content\n" +
                "                    FROM ((\n" +
                "                        SELECT *\n" +
                "                        FROM LanguageDependentInfo as info\n" +
                "                        WHERE info.DialDefined = 1\n" +
                "                        AND info.LanguageDependentInfoTypeID = 1\n" +
                "                        AND info.LanguageID = 0\n" +  // 0 = DEFAULT
                "                    ) as ldi\n" +
                "                    INNER JOIN LanguageDependentInfoLink as link ON\n" +
                "                        link.ChildID = ldi.ID)) as num on\n" +
                "                    num.ID = articleNode.ID)\n" +
                "\n" +
                "                INNER JOIN (\n" +
                "                    SELECT link.ParentID as id, p.InternalIdentifier\n" +
                "                    FROM Link\n" +
                "                    INNER JOIN Article as p ON\n" +
                "                        p.ID = link.ChildID\n" +
                "                    WHERE link.ChildTableNameID=0) as idf on\n" +  // 0 = article
                "                    idf.id = articleNode.id\n" +
                "                )\n" +
                "\n" +
                "                INNER JOIN _ArticleStatus as ast on\n" +
                "                    ast.ArticleID = articleNode.ID)\n" +
                "\n" +
                "                ORDER BY idf.InternalIdentifier;";

        var dt = this.ExecuteDBQuery(q, null, transaction);

        // Rows are walked from the end so that RemoveAt(i) does not shift rows that have not been
        // checked yet. A row is kept when its status is null or when all bits of articleStatus are
        // set. For example, with articleStatus 4, a status of 6 is kept (6 & 4 = 4) and a status
        // of 2 is removed.
        for (var i = dt.Rows.Count - 1; i >= 0; i--)
        {
            // Column 4 is ast.ArticleStatusID, counted by position from the SELECT list, so adding
            // or reordering columns in the query would shift this index.
            if (dt.Rows[i][4] == DBNull.Value || (Convert.ToInt32(dt.Rows[i][4]) & (int)articleStatus) != (int)articleStatus)
                continue;

            dt.Rows.RemoveAt(i);
        }

        return dt;
    }

    /// <summary>
    /// Gets all lamps from database which have lamp accessory referenced lamp data.
    /// </summary>
    /// <returns>Datatable with all lamps where an accessory is used.</returns>
    public DataTable GetLampWithAccessoryTableWithoutStatus()
    {
        // Returns lamps that have at least one accessory link and lamp data with
        // IsAbsolutePhotometry that is null or not 1. The lamp number comes through a LEFT JOIN,
        // so a lamp with no number still appears. The InternalIdentifier column repeats the name.
        const string q = "\n" +
                   "                SELECT lampNode.ID AS LampNodeID,\n" +
                   "                    name.Content as LampName, num.Content as LampNumber,\n" +
                   "                    name.Content as InternalIdentifier\n" +
                   "                FROM (((\n" +
                   "                    SELECT DISTINCT Node.ID\n" +
                   "                    FROM (((Node\n" +
                   "\n" +
                   "                    INNER JOIN Link on link.ParentID = node.ID)\n" +
                   "                    INNER JOIN TableName as tbl on link.ChildTableNameID = tbl.ID)\n" +
                   "                    INNER JOIN LampData as ld on ld.ID = link.ChildID)\n" +
                   "                    INNER JOIN LampAccessoryModifications as lam ON lam.LampNodeId = node.ID\n" +
                   "                    WHERE node.NodeTypeID = 1\n" +
                   "                      AND node.NodeSubTypeID = 2\n" +
                   "                      AND tbl.ID = 12\n" +
                   "                      AND (ld.IsAbsolutePhotometry is null or ld.IsAbsolutePhotometry <> 1)\n" +
                   "                ) as lampNode\n" +
                   "\n" +
                   "                INNER JOIN (\n" +
                   "                    SELECT link.ParentID AS ID, ldi.Content\n" +
                   "                    FROM ((\n" +
                   "                        SELECT *\n" +
                   "                        FROM LanguageDependentInfo as info\n" +
                   "                        WHERE info.DialDefined = 1\n" +
                   "                        AND info.LanguageDependentInfoTypeID = 0\n" +
                   "                        AND info.LanguageID = 0\n" +     // 0 = DEFAULT
                   "                    ) as ldi\n" +
                   "                    INNER JOIN LanguageDependentInfoLink as link ON\n" +
                   "                        link.ChildID = ldi.ID)) as name ON\n" +
                   "                    name.ID = lampNode.ID)\n" +
                   "\n" +
                   "                LEFT JOIN (\n" +
                   "                    SELECT link.ParentID AS ID, ldi.Content\n" +
                   "                    FROM ((\n" +
                   "                        SELECT *\n" +
                   "                        FROM LanguageDependentInfo as info\n" +
                   "                        WHERE info.DialDefined = 1\n" +
                   "                        AND info.LanguageDependentInfoTypeID = 1\n" +
                   "                        AND info.LanguageID = 0\n" +  // 0 = DEFAULT
                   "                    ) as ldi\n" +
                   "                    INNER JOIN LanguageDependentInfoLink as link ON\n" +
                   "                        link.ChildID = ldi.ID)) as num on\n" +
                   "                    num.ID = lampNode.ID);";

        // This always runs outside any running transaction, because no transaction flag is taken
        // and false is passed.
        return this.ExecuteDBQuery(q, null, false);
    }

    /// <summary>
    /// Gets the list of the deleted accessories to select in the combo box.
    /// </summary>
    /// <param name="langID">The language id.</param>
    /// <param name="transaction">Set to true if a running transaction should be used for this method call.</param>
    /// <returns>The list of the luminaire accessories to select in the combo box, containing the deleted accessories masked.</returns>
    public DataTable GetDeletedAccessoriesList(int langID, bool transaction)
    {
        const int NODE_TYPE = 28;  // 28 = accessory
        const int ACCESSORY_NODE_SUB_TYPE = 0;
        var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("NodeTypeID", System.Data.OleDb.OleDbType.Integer, NODE_TYPE),
            new("NodeSubTypeID", System.Data.OleDb.OleDbType.Integer, ACCESSORY_NODE_SUB_TYPE),
            new("LangID", System.Data.OleDb.OleDbType.Integer, langID),
            new("LDIType", System.Data.OleDb.OleDbType.Integer, 0)
        };

        // The name is cut to its first 65000 characters with Left because it is also used as a
        // GROUP BY key. Used counts the NodeLink rows that point to the node as a child, and the
        // RIGHT JOIN keeps nodes that have none, which then get a count of 0.
        var q = "SELECT Node.ID, Left(LanguageDependentInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used\n" +
                "            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID\n" +
                "            GROUP BY Node.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID\n" +
                "            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]";

        var dt = this.ExecuteDBQuery(q, parameters, transaction);

        // StatusDeleted is declared as VarWChar and given the string "0", the same as the filter in
        // GetAccessoryListBySubType.
        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
        {
            new("InfoType", System.Data.OleDb.OleDbType.Integer, 8),
            new("StatusDeleted", System.Data.OleDb.OleDbType.VarWChar, Convert.ToString(0))
        };

        const string Q2 = "SELECT InformationLink.ParentID AS ID\n" +
                          "            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\n" +
                          "            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))";

        using var dt2 = this.ExecuteDBQuery(Q2, parameters, transaction);

        // This is the inverse of the filter in GetAccessoryListBySubType: accessories that have no
        // matching row in dt2 are collected and removed, so only accessories carrying the status
        // information with content "0" remain.
        var hits = new List<DataRow>();
        foreach (DataRow row1 in dt.Rows)
        {
            var isMatch = false;

            foreach (DataRow row2 in dt2.Rows)
            {
                if (Convert.ToInt32(row1["ID"]) != Convert.ToInt32(row2["ID"]))
                    continue;

                isMatch = true;
                break;
            }

            if (!isMatch)
                hits.Add(row1);
        }

        foreach (var row in hits)
            dt.Rows.Remove(row);

        return dt;
    }
}
