/*
 * Reads and writes dynamic attributes, their categories, rule maskings and language-dependent
 * texts through the _dbi helper from the DataRepository base class. Read methods run SQL with
 * named bracket placeholders bound from parameter collections, then map each DataRow into model
 * objects, casting integer columns to the enum types. Attribute saves, value removals and deletes
 * also call StructureRepository, resolved through Locator, for node, link and language-text work.
 * Attribute inserts, updates and value removals run inside BeginTransaction/EndTransaction and
 * roll back on any exception. Overloads taking DynamicAttributeSection cast it to int and forward
 * to the int versions.
 */
using Dial.Data.OleDatabases;
using M3DToolBoxLegacy;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace Structure.Repositories
{
    /// <summary>
    /// Implements IAttributeRepository on the DA_Attributes, DA_Category, DA_Section, DA_Type and
    /// DA_RuleMasking tables. Rows of DA_Section, DA_Type and DA_Category can also be read as plain
    /// ID-to-Name maps.
    /// </summary>
    internal class AttributeRepository : DataRepository, IAttributeRepository
    {
        public AttributeRepository(DBI dbi)
            : base(dbi)
        { }

        #region [IAttributeRepository Members]

        /// <summary>
        /// Forwards to the int overload using the enum's numeric value.
        /// </summary>
        public IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(DynamicAttributeSection section)
        {
            return GetAllAttributesBySectionId((int)section);
        }

        /// <summary>
        /// Builds the full attribute list for one section in three query stages. One query reads
        /// the attributes, then a masking query runs per row, then a language-text query runs per
        /// attribute. The result order comes from the first query only.
        /// </summary>
        public IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(int section)
        {
            var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("Section", OleDbType.Integer, section) };
            // The join with DA_Category exists for ordering. Attributes come out grouped by
            // category SortNo, then category ID as a tie-breaker, then by their own SortIndex.
            using (var dt = _dbi.ExecuteDBQuery(@"SELECT a.* FROM DA_Attributes as a INNER JOIN DA_Category AS c ON c.ID = a.CategoryId WHERE a.SectionId = [Section:] ORDER BY c.SortNo, c.ID, a.SortIndex;", parameter))
            {
                // The list is sized to the row count because every row becomes exactly one
                // attribute.
                var result = new List<DynamicAttribute>(dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    // Maskings are materialised with ToList here. Because GetAllMaskedAttributes
                    // is an iterator, its query runs at this point, once per attribute row, while
                    // the outer DataTable is still open.
                    result.Add(new DynamicAttribute
                    {
                        ID = Convert.ToInt32(row["ID"]),
                        Name = Convert.ToString(row["Name"]),
                        AttributeType = (DynamicAttributeType)Convert.ToInt32(row["TypeId"]),
                        CategoryId = Convert.ToInt32(row["CategoryId"]),
                        Section = (DynamicAttributeSection)Convert.ToInt32(row["SectionId"]),
                        SortIndex = Convert.ToInt32(row["SortIndex"]),
                        TypeName = Convert.ToString(row["TypeNumber"]),
                        ProductPart = Convert.ToString(row["ProductPart"]),
                        SearchCategory = Convert.ToString(row["SearchCategory"]),
                        Maskings = GetAllMaskedAttributes(Convert.ToInt32(row["ID"])).ToList(),
                    });
                }

                // This second pass fills LangDepInfos on the already-built attributes. It runs one
                // query per attribute.
                foreach (DynamicAttribute item in result)
                {
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>() { new OleDatabaseCommandParameter("AttributeID", OleDbType.Integer, item.ID) };
                    // Rows whose LanguageID is 0 are filtered out here. DISTINCT on LanguageID
                    // plus all columns removes duplicate rows produced by the join.
                    using (var ldi = _dbi.ExecuteDBQuery(@"SELECT  distinct LanguageDependentInfo.LanguageID, * FROM DA_Attributes INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON DA_Attributes.ID = LanguageDependentInfoLink.ParentID WHERE (LanguageDependentInfoLink.ParentID) = [AttributeID]  AND LanguageDependentInfo.LanguageID NOT LIKE ""0""", parameters))
                    {
                        var langDepInfos = new List<LanguageDependentInformation>(ldi.Rows.Count);
                        foreach (DataRow row in ldi.Rows)
                        {
                            // The joined tables share ID and TypeName columns, so those two values
                            // are read through their table-qualified column names.
                            langDepInfos.Add(new LanguageDependentInformation
                            {
                                ID = Convert.ToInt32(row["LanguageDependentInfo.ID"]),
                                LangID = Convert.ToInt32(row["LanguageID"]),
                                DialDefined = Convert.ToInt32(row["DialDefined"]),
                                Content = Convert.ToString(row["Content"]),
                                TypeName = Convert.ToString(row["LanguageDependentInfo.TypeName"]),
                                InformationTypeID = Convert.ToInt32(row["LanguageDependentInfoTypeID"]),
                            });
                        }

                        // Existing entries in item.LangDepInfos are only extended when the query
                        // returned at least one row.
                        if (langDepInfos.Any())
                        {
                            item.LangDepInfos.AddRange(langDepInfos);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets all attributes of a section and category with the names of their type, category and section.
        /// </summary>
        /// <param name="section">Enum value of the section</param>
        /// <param name="category">Name of the category</param>
        public DataTable GetAllAttributesBySectionAndCategory(int section, string category)
        {
            // Inner joins drop any attribute whose section, category or type row is missing. Rows
            // come ordered by category SortNo, then attribute SortIndex.
            const string statement = "SELECT a.Name, t.Name AS Type, c.Name AS Category, s.Name AS [Section], a.TypeNumber " +
                "FROM ((DA_Attributes AS a " +
                " INNER JOIN DA_Section AS s ON a.SectionId = s.ID) " +
                " INNER JOIN DA_Category AS c ON a.CategoryId = c.ID)  " +
                " INNER JOIN DA_Type AS t ON a.TypeId = t.ID " +
                " WHERE s.ID = [Section:] AND c.Name = [Category:]" +
                "ORDER BY c.SortNo, a.SortIndex;";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                   {
                                       new OleDatabaseCommandParameter("Section", OleDbType.Integer, section),
                                       new OleDatabaseCommandParameter("Category", OleDbType.VarWChar, category),
                                   };

            return _dbi.ExecuteDBQuery(statement, parameters);
        }

        /// <summary>
        /// Enum overload that forwards to the int version.
        /// </summary>
        public DataTable GetAllAttributesBySectionAndCategory(DynamicAttributeSection section, string category)
        {
            return GetAllAttributesBySectionAndCategory((int)section, category);
        }

        /// <summary>
        /// Returns the attribute mapped from the first matching row, including its maskings. Unlike
        /// GetAllAttributesBySectionId, it does not load LangDepInfos.
        /// </summary>
        public DynamicAttribute GetAttributeById(int id)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>() { new OleDatabaseCommandParameter("ID", OleDbType.Integer, id) };
            using (var dt = _dbi.ExecuteDBQuery(@"SELECT * FROM DA_Attributes WHERE ID = [ID:];", parameters))
            {
                foreach (DataRow row in dt.Rows)
                {
                    // The return inside the loop means only the first row is ever used. Any
                    // further rows with the same ID are ignored.
                    return new DynamicAttribute
                    {
                        ID = Convert.ToInt32(row["ID"]),
                        Name = Convert.ToString(row["Name"]),
                        AttributeType = (DynamicAttributeType)Convert.ToInt32(row["TypeId"]),
                        CategoryId = Convert.ToInt32(row["CategoryId"]),
                        Section = (DynamicAttributeSection)Convert.ToInt32(row["SectionId"]),
                        SortIndex = Convert.ToInt32(row["SortIndex"]),
                        TypeName = Convert.ToString(row["TypeNumber"]),
                        ProductPart = Convert.ToString(row["ProductPart"]),
                        SearchCategory = Convert.ToString(row["SearchCategory"]),
                        Maskings = GetAllMaskedAttributes(Convert.ToInt32(row["ID"])).ToList()
                    };
                }
                // Reached only when the query returns no rows. For example, id 42 with no
                // DA_Attributes row throws with the message "There is no attribute with the id
                // 42".
                throw new IndexOutOfRangeException("There is no attribute with the id " + id);
            }
        }

        /// <summary>
        /// This is an iterator, so the query runs only when the result is enumerated. The DataTable
        /// stays open until enumeration finishes or is abandoned.
        /// </summary>
        public IEnumerable<DynamicAttributeMasking> GetAllMaskedAttributes(int attributeId)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>() { new OleDatabaseCommandParameter("ID", OleDbType.Integer, attributeId) };
            using (var dt = _dbi.ExecuteDBQuery("SELECT * FROM DA_RuleMasking WHERE AttributeId = [ID:];", parameters))
            {
                foreach (DataRow row in dt.Rows)
                {
                    yield return new DynamicAttributeMasking
                    {
                        AttributeId = Convert.ToInt32(row["AttributeId"]),
                        RuleName = Convert.ToString(row["RuleName"]),
                        MaskedName = Convert.ToString(row["MaskedName"]),
                        IsHidden = Convert.ToBoolean(row["IsHidden"]),
                    };
                }
            }
        }

        /// <summary>
        /// Counts the stored values that exist for this attribute. A value counts when a node's
        /// type and subtype match a node type registered for the attribute's section and its link
        /// carries the attribute's TypeNumber. It must also point to a LanguageID 0 text with
        /// non-empty content.
        /// </summary>
        public int GetNumberOfAssignedAttributes(int attributeId)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("id", OleDbType.Integer, attributeId) };
            const string query = @"
            SELECT Count(DA_Attributes.ID) AS CountOfUses
            FROM LanguageDependentInfo
            INNER JOIN ((((DA_Section
            INNER JOIN DA_Attributes ON DA_Section.ID = DA_Attributes.SectionId)
            INNER JOIN DA_SectionNodes ON DA_Section.ID = DA_SectionNodes.SectionId)
            INNER JOIN Node ON (DA_SectionNodes.NodeTypeId = Node.NodeTypeID) AND (DA_SectionNodes.NodeSubTypeId = Node.NodeSubTypeID))
            INNER JOIN LanguageDependentInfoLink ON (Node.ID = LanguageDependentInfoLink.ParentID) AND (DA_Attributes.TypeNumber = LanguageDependentInfoLink.TypeName))
            ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE (((LanguageDependentInfo.LanguageID)=0) AND ((LanguageDependentInfo.Content)<>'') AND ((DA_Attributes.ID)=[id:]));";
            using (var reader = _dbi.ExecuteDBQuery(query, parameters))
            {
                // COUNT without GROUP BY always yields one row, so Rows[0][0] is present even when
                // nothing matches, and the result is then 0.
                return Convert.ToInt32(reader.Rows[0][0]);
            }
        }

        /// <summary>
        /// Despite its name, this returns how many DA_Attributes rows reference the category. It
        /// does so by loading them into an ID-to-Name map and taking the Count.
        /// </summary>
        public int GetNumberOfAssignedCategories(int categoryId)
        {
            return GetAllValuesWithinEnumTable("DA_Attributes", "WHERE CategoryId = " + categoryId).Count;
        }

        /// <summary>
        /// Maps DA_Category rows of one section into category objects. A DBNull SortNo or SectionId
        /// becomes 0 and a DBNull Flag becomes false. The chained anonymous types carry the row and
        /// the converted values, which is why the final projection reads a.a.a.row.
        /// </summary>
        public IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(int sectionId)
        {
            var query = "SELECT * FROM DA_Category WHERE SectionId = " + sectionId;
            using (var categories = _dbi.ExecuteDBQuery(query))
            {
                // The LINQ chain is returned without being enumerated, so its conversions run when
                // the caller iterates the result.
                return categories.Rows
                        .Cast<DataRow>()
                        .Select(row => new { row, sortNo = (row["SortNo"] is DBNull) ? 0 : Convert.ToInt32(row["SortNo"]) })
                        .Select(a => new { a, flag = !(a.row["Flag"] is DBNull) && Convert.ToBoolean(a.row["Flag"]) })
                        .Select(a => new { a, section = (a.a.row["SectionId"] is DBNull) ? 0 : Convert.ToInt32(a.a.row["SectionId"]) })
                        .Select(a => new DynamicAttributeCategory
                        {
                            Id = Convert.ToInt32(a.a.a.row["ID"]),
                            Name = Convert.ToString(a.a.a.row["Name"]),
                            Section = (DynamicAttributeSection)a.section,
                            SortNo = a.a.a.sortNo,
                            Flag = a.a.flag,
                        });
            }
        }

        /// <summary>
        /// Enum overload forwarding to the int version.
        /// </summary>
        public IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(DynamicAttributeSection section)
        {
            return GetAllCategoriesBySection((int)section);
        }

        /// <summary>
        /// Returns DA_Section as an ID-to-Name map.
        /// </summary>
        public Dictionary<int, string> GetAllSections()
        {
            return GetAllValuesWithinEnumTable("DA_Section");
        }

        /// <summary>
        /// Returns DA_Type as an ID-to-Name map.
        /// </summary>
        public Dictionary<int, string> GetAllTypes()
        {
            return GetAllValuesWithinEnumTable("DA_Type");
        }

        /// <summary>
        /// The attribute's ID is also the ID of a structure node, because InsertAttribute takes it
        /// from CreateNewNode. The node and its language-text links are therefore removed first,
        /// then the DA_Attributes row. These steps are not wrapped in a transaction here.
        /// </summary>
        public void RemoveAttributeById(int id)
        {
            var repository = Locator.Resolve<StructureRepository>();
            repository.DeleteNode(id, false);
            repository.DeleteAllLangDepInfoLinks(id, false);

            // Throws InvalidDataException when no row was deleted. The node and link deletions
            // above have already run by then.
            RemoveDataSetById("DA_Attributes", id);
        }

        /// <summary>
        /// Throws InvalidDataException when no DA_Category row has this ID. Attributes that still
        /// reference the category are not checked here.
        /// </summary>
        public void RemoveCategoryById(int categoryId)
        {
            RemoveDataSetById("DA_Category", categoryId);
        }

        /// <summary>
        /// Removes every masking of the attribute. SaveAttribute calls this before re-inserting the
        /// current list.
        /// </summary>
        public void ClearMaskingByAttributeId(int attributeId)
        {
            var delete = string.Format("DELETE FROM DA_RuleMasking WHERE AttributeId = {0};", attributeId);
            _dbi.ExecuteDBNonQuery(delete);
        }

        /// <summary>
        /// Deletes the links from matching nodes to LanguageID 0 texts for this attribute and
        /// returns how many links were deleted. It uses the same join as
        /// GetNumberOfAssignedAttributes but without the non-empty content condition. For example,
        /// three matching rows lead to three DeleteLink calls and a return of 3.
        /// </summary>
        public int RemoveUsedAttributeValues(int attributeId)
        {
            var repository = Locator.Resolve<StructureRepository>();
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("id", OleDbType.Integer, attributeId) };
            const string query = @"
            SELECT LanguageDependentInfoLink.ParentID, LanguageDependentInfoLink.ChildID
            FROM LanguageDependentInfo
            INNER JOIN ((((DA_Section
            INNER JOIN DA_Attributes ON DA_Section.ID = DA_Attributes.SectionId)
            INNER JOIN DA_SectionNodes ON DA_Section.ID = DA_SectionNodes.SectionId)
            INNER JOIN Node ON (DA_SectionNodes.NodeTypeId = Node.NodeTypeID) AND (DA_SectionNodes.NodeSubTypeId = Node.NodeSubTypeID))
            INNER JOIN LanguageDependentInfoLink ON (Node.ID = LanguageDependentInfoLink.ParentID) AND (DA_Attributes.TypeNumber = LanguageDependentInfoLink.TypeName))
            ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE (((LanguageDependentInfo.LanguageID)=0) AND ((DA_Attributes.ID)=[id:]));";
            using (var reader = _dbi.ExecuteDBQuery(query, parameters))
            {
                // The transaction starts after the query has already filled the DataTable. Only
                // the deletions are covered by it.
                _dbi.BeginTransaction();
                var resultCount = 0;
                try
                {
                    foreach (DataRow row in reader.Rows)
                    {
                        var childId = Convert.ToInt32(row["ChildID"]);
                        var parentId = Convert.ToInt32(row["ParentID"]);
                        // One DeleteLink call per row. If any call throws, the catch block below
                        // rolls back every deletion made so far and rethrows, so no partial count
                        // is returned.
                        repository.DeleteLink(parentId, childId, TableNames.LanguageDependentInformation, true);
                        resultCount++;
                    }
                    _dbi.EndTransaction();
                }
                catch
                {
                    _dbi.RollBackTransaction();
                    throw;
                }
                return resultCount;
            }
        }

        /// <summary>
        /// Saves an attribute, choosing insert or update by ID, and then replaces its whole masking
        /// list. The name must contain non-whitespace text, otherwise ArgumentNullException is
        /// thrown before anything is written.
        /// </summary>
        public DbCommandTypeResult SaveAttribute(DynamicAttribute attribute)
        {
            if (string.IsNullOrWhiteSpace(attribute.Name))
            {
                throw new ArgumentNullException("attribute.Name");
            }

            // An ID above zero means an existing row to update. Zero or negative means a new
            // attribute, whose ID InsertAttribute assigns.
            DbCommandTypeResult result = attribute.ID > 0
                                             ? UpdateAttribute(attribute)
                                             : InsertAttribute(attribute);

            // This runs after the insert or update so it uses the final ID, which is the newly
            // assigned one for inserts. Deleting first and then re-inserting makes the stored
            // maskings match attribute.Maskings. These masking writes happen outside the
            // attribute's transaction.
            ClearMaskingByAttributeId(attribute.ID);
            foreach (var masking in attribute.Maskings)
            {
                SaveMasking(attribute.ID, masking.RuleName, masking.MaskedName, masking.IsHidden);
            }

            return result;
        }

        /// <summary>
        /// Inserts one masking row. maskedName must not be null because it is trimmed. An entry
        /// with a blank masked name that is not hidden is skipped, so SaveAttribute drops such
        /// entries from storage.
        /// </summary>
        public void SaveMasking(int attributeId, string ruleName, string maskedName, bool isHidden)
        {
            if (string.IsNullOrEmpty(maskedName.Trim()) && isHidden == false)
            {
                return;
            }

            var queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                  {
                                      new OleDatabaseCommandParameter("Masked", OleDbType.VarWChar, maskedName),
                                      new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, ruleName),
                                      new OleDatabaseCommandParameter("ID", OleDbType.Integer, attributeId),
                                      new OleDatabaseCommandParameter("Hidden", OleDbType.Boolean, isHidden),
                                  };

            const string query = @"INSERT INTO DA_RuleMasking (
    MaskedName, RuleName, AttributeId, IsHidden
) VALUES (
    [Masked:], [Name:], [ID:], [Hidden:]
); ";

            // No duplicate check is made. Calling this twice with the same values inserts two rows
            // unless ClearMaskingByAttributeId ran in between.
            _dbi.ExecuteDBNonQuery(query, queryParameters);
        }

        /// <summary>
        /// Convenience overload. SortNo is set to 0 and Flag to false, so using it on an existing
        /// category also resets those two columns.
        /// </summary>
        public void SaveCategory(int id, string name, DynamicAttributeSection section)
        {
            SaveCategory(new DynamicAttributeCategory { Id = id, Name = name, Section = section, SortNo = 0, Flag = false });
        }

        /// <summary>
        /// Same as the enum overload but taking the section as an int. It also resets SortNo to 0
        /// and Flag to false.
        /// </summary>
        public void SaveCategory(int id, string name, int section)
        {
            SaveCategory(new DynamicAttributeCategory { Id = id, Name = name, Section = (DynamicAttributeSection)section, SortNo = 0, Flag = false });
        }

        /// <summary>
        /// Inserts the category when Id is zero or negative, otherwise updates the row with that
        /// Id. Name must be non-null because it is trimmed for the check, although the untrimmed
        /// name is the one stored.
        /// </summary>
        public void SaveCategory(DynamicAttributeCategory category)
        {
            var name = category.Name;
            var section = (int)category.Section;
            var id = category.Id;
            var sortNo = category.SortNo;
            var flag = category.Flag;

            var repository = Locator.Resolve<StructureRepository>();
            if (string.IsNullOrWhiteSpace(name.Trim()))
            {
                throw new ArgumentNullException("name");
            }

            // Section values of zero or below are rejected with ArgumentNullException, the same
            // exception type used for a missing name.
            if (section <= 0)
            {
                throw new ArgumentNullException("section");
            }

            bool isNew = false;
            if (id <= 0)
            {
                // New categories get an explicit ID from StructureRepository.GetNextFreeId, which
                // is then written in the ID column of the INSERT.
                id = repository.GetNextFreeId("DA_Category");
                isNew = true;
            }

            string query;
            if (isNew)
            {
                query = @"INSERT INTO DA_Category (
    Name, SectionId, SortNo, Flag, ID 
) VALUES (
    [Name:], [Section:], [SortNo:], [Flag:], [ID:]
); ";
            }
            else
            {
                // The update writes all four columns from the category object. Any field left at
                // its default is therefore stored as that default.
                query = @"UPDATE DA_Category SET " +
                    @" Name = [Name:], " +
                    @" SectionId = [Section:], " +
                    @" SortNo = [SortNo:], " +
                    @" Flag = [Flag:] " +
                    @"WHERE ID = [ID:];";
            }

            var queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                      {
                                          new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, name),
                                          new OleDatabaseCommandParameter("Section", OleDbType.Integer, section),
                                          new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo),
                                          new OleDatabaseCommandParameter("Flag", OleDbType.Boolean, flag),
                                          new OleDatabaseCommandParameter("ID", OleDbType.Integer, id),
                                      };

            _dbi.ExecuteDBNonQuery(query, queryParameters);
        }

        /// <summary>
        /// Reports a conflict when another attribute in the same section has the same name,
        /// ignoring case. The match uses LCase on the column and ToLower on the value. Rows with
        /// the same ID or the same SortIndex are excluded. For example, "Color" with ID 5 and
        /// SortIndex 2 conflicts with "color" with ID 7 and SortIndex 3 in its section, but not
        /// with a row whose SortIndex is also 2.
        /// </summary>
        public bool IsAttributeDefined(DynamicAttribute attribute)
        {
            const string statement = "SELECT ID, ProductPart, SearchCategory FROM DA_Attributes WHERE LCase(Name) = [Name:] " +
                                     "AND SectionId = [Section:] AND ID <> [ID:] AND SortIndex <> [SortIndex:];";
            var queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                    {
                                        new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, attribute.Name.ToLower()),
                                        new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)attribute.Section),
                                        new OleDatabaseCommandParameter("ID", OleDbType.Integer, attribute.ID),
                                        new OleDatabaseCommandParameter("SortIndex", OleDbType.Integer, attribute.SortIndex),
                                    };
            using (var result = _dbi.ExecuteDBQuery(statement, queryParameters))
            {
                return result.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Enum overload forwarding to the int version.
        /// </summary>
        public bool IsCategoryDefined(int id, string name, DynamicAttributeSection section)
        {
            return IsCategoryDefined(id, name, (int)section);
        }

        /// <summary>
        /// Wraps the arguments in a category object. SortNo and Flag keep their defaults, which the
        /// check does not use anyway.
        /// </summary>
        public bool IsCategoryDefined(int id, string name, int section)
        {
            return IsCategoryDefined(new DynamicAttributeCategory
                                         {
                                             Id = id,
                                             Name = name,
                                             Section = (DynamicAttributeSection)section,
                                         });
        }

        /// <summary>
        /// Returns true when another category in the same section matches the trimmed name under
        /// LIKE. The ID condition excludes the category itself, so an update is not flagged against
        /// its own row. A new category with Id 0 is compared against every row.
        /// </summary>
        public bool IsCategoryDefined(DynamicAttributeCategory category)
        {
            const string statement = "SELECT ID FROM DA_Category WHERE Name like [Name:] AND SectionId = [Section:] AND ID <> [ID:];";
            var queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                  {
                                      new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, category.Name.Trim()),
                                      new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)category.Section),
                                      new OleDatabaseCommandParameter("ID", OleDbType.Integer, category.Id),
                                  };
            using (var result = _dbi.ExecuteDBQuery(statement, queryParameters))
            {
                return result.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Returns DA_Category as an ID-to-Name map across all sections.
        /// </summary>
        public Dictionary<int, string> GetAllCategories()
        {
            return GetAllValuesWithinEnumTable("DA_Category");
        }

        #endregion [IAttributeRepository Members]

        #region [Private Members]

        /// <summary>
        /// Updates an attribute based on its ID.
        /// </summary>
        /// <param name="attribute">DynamicAttribute</param>
        /// <returns>DbCommandTypeResult</returns>
        public DbCommandTypeResult UpdateAttribute(DynamicAttribute attribute)
        {
            _dbi.BeginTransaction();
            try
            {

            var repository = Locator.Resolve<StructureRepository>();
            // Existing language-text links are removed before SaveLangDepInfoList writes the
            // current ones. Without this step the old links would remain alongside the new ones.
            repository.DeleteAllLangDepInfoLinks(attribute.ID, true);
            repository.SaveLangDepInfoList(attribute, true);

            const string statement =
                "UPDATE DA_Attributes SET " +
                " Name = [Name:], " +
                " NameId = [NameId:], " +
                " TypeId = [Type:], " +
                " CategoryId = [Category:], " +
                " SectionId = [Section:], " +
                " SortIndex = [SortIndex:], " +
                " TypeNumber = [Number:], " +
                " ProductPart = [ProductPart:], " +
                " SearchCategory = [SearchCategory:]" +
                "WHERE ID = [ID:];";

            // The shared parameter builder also supplies ID, which this statement uses only in its
            // WHERE clause.
            var queryParameters = GetAttributeCommandParameter(attribute);
            _dbi.ExecuteDBNonQuery(statement, queryParameters, true);

            _dbi.EndTransaction();
            }
            catch
            {
                _dbi.RollBackTransaction();
                throw;
            }

            return DbCommandTypeResult.Updated;
        }

        /// <summary>
        /// Inserts a new attribute.
        /// </summary>
        /// <param name="attribute">DynamicAttribute</param>
        /// <returns>DbCommandTypeResult</returns>
        public DbCommandTypeResult InsertAttribute(DynamicAttribute attribute)
        {
            _dbi.BeginTransaction();
            try
            {

            var repository = Locator.Resolve<StructureRepository>();
            repository.SaveLangDepInfoList(attribute, true);
            // The new node's ID becomes the attribute's row ID. It must be assigned before
            // GetAttributeCommandParameter runs, because that method reads attribute.ID for the ID
            // column.
            attribute.ID = repository.CreateNewNode(attribute.NodeType, attribute.NodeSubType, string.Empty, true);

            const string statement =
                "INSERT INTO DA_Attributes (" +
                "    Name, NameId, TypeId, CategoryId, SectionId, SortIndex, TypeNumber, ProductPart, SearchCategory " +
                "    ,ID " +
                ") VALUES (" +
                "    [Name:], [NameId:], [Type:], [Category:], [Section:], [SortIndex:], [Number:], [ProductPart:], [SearchCategory:], [ID:]" +
                "); ";

            var queryParameters = GetAttributeCommandParameter(attribute);
            // Links the new attribute ID under the translatable-object top node, unless such a
            // link already exists. This happens before the DA_Attributes row itself is inserted,
            // within the same transaction.
            repository.CreateLinkIfNotExists(StructureEnums.TopNode.TranslatableObject, StructureEnums.TableNames.Attributes, attribute.ID, StructureEnums.TableNames.Attributes, 0, true);
            _dbi.ExecuteDBNonQuery(statement, queryParameters, true);

            _dbi.EndTransaction();
            }
            catch
            {
                _dbi.RollBackTransaction();
                throw;
            }

            return DbCommandTypeResult.Inserted;
        }

        /// <summary>
        /// Builds the parameter set shared by the insert and update statements. Name, ProductPart
        /// and SearchCategory are trimmed, so they must be non-null. TypeName is stored untrimmed,
        /// and NameLDI must be set because its ID is read.
        /// </summary>
        private OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> GetAttributeCommandParameter(DynamicAttribute attribute)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                  {
                                      new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, attribute.Name.Trim()),
                                      new OleDatabaseCommandParameter("NameId", OleDbType.Integer, attribute.NameLDI.ID),
                                      new OleDatabaseCommandParameter("Type", OleDbType.Integer, (int)attribute.AttributeType),
                                      new OleDatabaseCommandParameter("Category", OleDbType.Integer, attribute.CategoryId),
                                      new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)attribute.Section),
                                      new OleDatabaseCommandParameter("SortIndex", OleDbType.Integer, attribute.SortIndex),
                                      new OleDatabaseCommandParameter("Number", OleDbType.VarWChar, attribute.TypeName),
                                      new OleDatabaseCommandParameter("ProductPart", OleDbType.VarWChar, attribute.ProductPart.Trim()),
                                      new OleDatabaseCommandParameter("SearchCategory", OleDbType.VarWChar, attribute.SearchCategory.Trim()),
                                      new OleDatabaseCommandParameter("ID", OleDbType.Integer, attribute.ID),
                                  };

            return parameters;
        }

        /// <summary>
        /// Reads the whole table with no filter.
        /// </summary>
        private Dictionary<int, string> GetAllValuesWithinEnumTable(string table)
        {
            return GetAllValuesWithinEnumTable(table, string.Empty);
        }

        /// <summary>
        /// Expects the table to have ID and Name columns. The second argument is appended verbatim
        /// after the table name, so it must be a complete SQL clause such as "WHERE CategoryId =
        /// 3", or empty.
        /// </summary>
        private Dictionary<int, string> GetAllValuesWithinEnumTable(string table, string sqlInjection)
        {
            var statement = @"SELECT * FROM " + table + " " + sqlInjection + ";";
            using (var data = _dbi.ExecuteDBQuery(statement))
            {
                Dictionary<int, string> result = new Dictionary<int, string>();
                foreach (DataRow row in data.Rows)
                {
                    var id = Convert.ToInt32(row["ID"]);
                    var name = Convert.ToString(row["Name"]);
                    // Dictionary.Add throws ArgumentException if two rows share an ID, so the ID
                    // column must be unique in the result.
                    result.Add(id, name);
                }
                return result;
            }
        }

        /// <summary>
        /// Deletes the row with the given ID from the named table. The table name is formatted into
        /// the statement while the ID is bound as a parameter.
        /// </summary>
        private void RemoveDataSetById(string table, int id)
        {
            var delete = string.Format("DELETE FROM {0} WHERE ID = [ID:];", table);
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>() { new OleDatabaseCommandParameter("ID", OleDbType.Integer, id) };
            // ExecuteDBNonQuery's return value is compared with 0. A zero result means no row was
            // removed, which is reported as InvalidDataException naming the table.
            if (_dbi.ExecuteDBNonQuery(delete, parameters) == 0)
            {
                throw new InvalidDataException("Could not remove value from table: " + table);
            }
        }

        #endregion [Private Members]
    }
}
