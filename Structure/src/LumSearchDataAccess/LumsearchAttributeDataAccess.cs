/*
 * Reads and writes search attribute definitions, their groups and per-language names, and the
 * values attached to articles and to reusable templates, all through the one DBA accessor held in
 * _dba. Definitions live in LS_Attribute and LS_AttributeGroup, with LS_AttributeText and
 * LS_AttributeGroupText beside them. Article values go to LS_AttributeValues keyed by attribute
 * and article, and template values go to LS_AttributeTemplateValues keyed by attribute and
 * template. Public calls switch on AttributeType and hand off to one of five typed readers or
 * writers, each following a select, then delete, update or insert pattern, with the writers
 * wrapping their work in BeginTransaction and EndTransaction. Loading an attribute starts from
 * GetLocalizedAttributeInitData, which builds the article-free object that the value readers then
 * fill with Data and DataState, while templates are applied to an article by passing each of their
 * attributes to SaveAttributeData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure.LumSearchDataAccess.DataStructure;
using Structure.Repositories;
using System.Data;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// A data access class that allows to handle the attributes setting and options.
    /// </summary>
    public class LumsearchAttributeDataAccess : ILumsearchAttributeDataAccess, IDisposable, IAttributeDataAccess, ITemplateManager
    {
        /// <summary>
        /// Every query, command and transaction in the class runs through this one accessor, so a
        /// transaction opened by one method is the one that later calls on the same instance see.
        /// The instance is handed in rather than created here, yet Dispose rolls back its open
        /// transaction or closes its connection.
        /// </summary>
        private readonly DBA _dba;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LumsearchAttributeDataAccess"/> class.
        /// </summary>
        /// <param name="dba">The dba.</param>
        /// <exception cref="System.IO.FileNotFoundException">The database file was not found.</exception>
        public LumsearchAttributeDataAccess(DBA dba)
        {
            // The accessor is stored first and its database path is checked next; when the file
            // does not exist the constructor throws FileNotFoundException carrying that path, so
            // no usable instance is ever returned for a missing database.
            _dba = dba;

            if (!System.IO.File.Exists(dba.PathToDatabaseFile))
            {
                throw new FileNotFoundException("Database path not found.", dba.PathToDatabaseFile);
            }
        }

        /// <summary>
        /// Saves the article attribute data. The correct method will be called based on the attribute type.
        /// </summary>
        /// <param name="attribute">The attribute to save to the database.</param>
        /// <param name="articleId">The article Id to save the data for.</param>
        /// <returns>True if the attribute was saved.</returns>
        public bool SaveAttributeData(DataStructure.ArticleAttribute attribute, int articleId)
        {
            // An attribute marked Unchanged is skipped with no database call and the method
            // returns false. Any other state, Empty included, goes on to the type-specific writer,
            // where Empty makes the numeric, range and tagged writers remove the stored row
            // instead of writing one.
            if (attribute.DataState == DataState.Unchanged)
            {
                return false;
            }

            // Each case wraps the attribute in the typed data class for its type and passes it
            // with the article id to the matching writer. Those writers begin and end their own
            // transaction, so each attribute is written on its own. A type outside the five cases
            // returns false without any write.
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    SaveTaggedAttributeData(new TaggedAttributeData(attribute), articleId);
                    break;
                case AttributeType.Numeric:
                    SaveNumericAttributeData(new NumericAttributeData(attribute), articleId);
                    break;
                case AttributeType.MultipleNumeric:
                    SaveMultipleDiscreteNumericAttributeData(
                        new MultipleDiscreteNumericAttributeData(attribute), articleId);
                    break;
                case AttributeType.Range:
                    SaveNumericRangeAttributeData(new NumericRangeAttributeData(attribute), articleId);
                    break;
                case AttributeType.String:
                    SaveTextualAttributeData(new TextualAttributeData(attribute), articleId);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposal goes through Dispose(bool) with true, which is the only path that rolls
            // back or closes the connection held by the accessor.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a localized attribute group data object. This data will be used by the search engine in the UI to allow the user to
        /// set an attribute value.
        /// </summary>
        /// <param name="attributeGroupReplicationId">The attribute group replication id.</param>
        /// <returns>A localized attribute group data object.</returns>
        public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId)
        {
            // Loading runs in three nested steps: the group row by replication id, then its
            // per-language display names, then every attribute row that points at the group, each
            // loaded in full by GetLocalizedAttributeInitData. When no group matches, null is
            // returned before any other query runs.
            var q = "SELECT * FROM LS_AttributeGroup WHERE ReplicationID = [ReplicationID:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("ReplicationID:", global::System.Data.OleDb.OleDbType.VarWChar, attributeGroupReplicationId));
            // The third argument false is the same flag that GetAttributesByArticleId forwards
            // under the name useTransaction.
            using (var groupTable = this._dba.ExecuteDBQuery(q, p, false))
            {
                if (groupTable.Rows.Count == 0)
                {
                    return null;
                }

                // Only the first matching row is used if the replication id occurs more than once.
                // The InternalName column becomes GroupDisplayName; SaveAttributeGroups writes
                // GroupDisplayName back into that same column, so the two stay paired on a round
                // trip.
                var groupRow = groupTable.Rows[0];
                var group = new AttributeGroup();
                group.ReplicationId = attributeGroupReplicationId;
                group.GroupDisplayName = (string)groupRow["InternalName"];
                group.Translations = new List<KeyValuePair<int, string>>();

                var q1 = "SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID=[AttributeGroupID:];";
                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // The text and attribute tables are joined to the group by its numeric
                // AttributeGroupID taken from the database row, not by the replication id passed
                // in.
                p.Add(new OleDatabaseCommandParameter("AttributeGroupID:", global::System.Data.OleDb.OleDbType.Integer, groupRow["AttributeGroupID"]));
                using (var groupTextTable = this._dba.ExecuteDBQuery(q1, p))
                {
                    foreach (DataRow groupTextRow in groupTextTable.Rows)
                    {
                        // The unboxing casts require languageID to hold an Int32 and DisplayName a
                        // string; a DBNull display name throws InvalidCastException and aborts the
                        // whole load.
                        var languageId = (int)groupTextRow["languageID"];
                        var displayName = (string)groupTextRow["DisplayName"];

                        // Translations are kept as a list in row order, so two rows for the same
                        // language would both appear rather than one replacing the other.
                        var languageNamePair = new KeyValuePair<int, string>(languageId, displayName);
                        group.Translations.Add(languageNamePair);
                    }

                    var q2 = "SELECT * FROM LS_Attribute WHERE AttributeGroupID=[AttributeGroupID:];";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("AttributeGroupID:", global::System.Data.OleDb.OleDbType.Integer, groupRow["AttributeGroupID"]));
                    using (var attributesTable = this._dba.ExecuteDBQuery(q2, p))
                    {
                        // A group with no attributes still gets an empty list, which the article
                        // overload of this method relies on when it iterates over Attributes.
                        group.Attributes = new List<ArticleAttribute>();
                        foreach (DataRow attributeRow in attributesTable.Rows)
                        {
                            var attributeReplicationId = (string)attributeRow["ReplicationID"];
                            // Each attribute costs two more queries, its row and its texts. For a
                            // group with three attributes this method runs 3 + 3 × 2 = 9 queries
                            // in total.
                            group.Attributes.Add(GetLocalizedAttributeInitData(attributeReplicationId));
                        }

                        return group;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a localized attribute data object. This data will be used by the search engine in the UI to allow the user to
        /// set an attribute value.
        /// </summary>
        /// <param name="attributeReplicationId">The attribute replication id.</param>
        /// <returns>A localized attribute data object.</returns>
        public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId)
        {
            // Builds the article-independent part of an attribute: id, internal name, type and
            // translations, with null returned when no row matches. Details and
            // DataMiningKeywords, which SaveAttributes writes, are not read back here.
            var q = "SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeReplicationId));
            using (var attributeTable = this._dba.ExecuteDBQuery(q, p))
            {
                if (attributeTable.Rows.Count == 0)
                {
                    return null;
                }

                var attributeRow = attributeTable.Rows[0];
                var attribute = new ArticleAttribute();
                attribute.ReplicationId = attributeReplicationId;
                // InternalName is exposed as LocalizedDisplayName while the per-language names go
                // to Translations; SaveAttributes and SaveAttributeDetails write
                // LocalizedDisplayName back into InternalName.
                attribute.LocalizedDisplayName = (string)attributeRow["InternalName"];
                attribute.Id = (int)attributeRow["AttributeID"];

                // Default attribute type is 'tagged'
                if (attributeRow["AttributeType"] is DBNull)
                {
                    attribute.Type = AttributeType.Tagged;
                }
                else
                {
                    // The stored number is unboxed and cast to the enum, which needs the boxed
                    // value to match the enum's underlying type. A number with no named member
                    // still passes the cast and then falls through every type switch in this
                    // class.
                    attribute.Type = (AttributeType)attributeRow["AttributeType"];
                }

                attribute.Translations = new List<KeyValuePair<int, string>>();

                var q2 = "SELECT * FROM LS_AttributeText WHERE AttributeID=[AttributeID:];";
                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeRow["AttributeID"]));
                using (var attributeTextTable = this._dba.ExecuteDBQuery(q2, p))
                {
                    foreach (DataRow attributeTextRow in attributeTextTable.Rows)
                    {
                        var languageId = (int)attributeTextRow["languageID"];
                        var displayName = (string)attributeTextRow["DisplayName"];

                        var languageNamePair = new KeyValuePair<int, string>(languageId, displayName);
                        attribute.Translations.Add(languageNamePair);
                    }

                    // Empty marks an object that carries no article value yet; the article
                    // overloads overwrite Data and DataState when they find a stored value row.
                    attribute.DataState = DataState.Empty;
                    return attribute;
                }
            }
        }

        /// <summary>
        /// Saves the attribute groups. If the attribute group already exists it will be updated, otherwise it will be added.
        /// </summary>
        /// <param name="attributeGroups">A list of attribute group data objects.</param>
        public void SaveAttributeGroups(IList<AttributeGroup> attributeGroups)
        {
            // One transaction is opened for the whole list and reopened inside the loop whenever a
            // new group is inserted. Each group is upserted by replication id, and its
            // translations and attributes are upserted right after it.
            _dba.BeginTransaction();

            foreach (var attrGroup in attributeGroups)
            {
                var groupExists = false;
                {   // block group
                    var q = "SELECT * FROM LS_AttributeGroup WHERE ReplicationID = [ReplicationID:];";
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, attrGroup.ReplicationId));
                    // The third argument true is the flag that GetAttributesByArticleId names
                    // useTransaction; the load path above passes false here.
                    using var groupTable = this._dba.ExecuteDBQuery(q, p, true);

                    if (groupTable.Rows.Count > 0)
                    {
                        groupExists = true;
                    }

                    // Add or update group
                    string query;
                    // An existing group only has its InternalName refreshed. Its AttributeGroupID
                    // in the database is left as it is, while the translations and attributes
                    // written below still use attrGroup.Id as the group key.
                    if (groupExists)
                    {
                        query = $"UPDATE LS_AttributeGroup SET InternalName = [InternalName:] WHERE ReplicationID = [ReplicationID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, attrGroup.GroupDisplayName));
                        p.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, attrGroup.ReplicationId));
                    }
                    else
                    {
                        // A new group takes its key from attrGroup.Id, so the caller supplies the
                        // id rather than the database generating one.
                        query = $"INSERT INTO LS_AttributeGroup (AttributeGroupID, ReplicationID, InternalName) VALUES ([AttributeGroupID:], [ReplicationID:], [InternalName:])";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, attrGroup.Id));
                        p.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, attrGroup.ReplicationId));
                        p.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, attrGroup.GroupDisplayName));
                        // Before the insert runs, the transaction opened at the top is ended and a
                        // new one begun, so the rows written for earlier groups are closed off and
                        // this group's rows start a fresh transaction that the final
                        // EndTransaction closes.
                        this._dba.EndTransaction();
                        this._dba.BeginTransaction();
                    }

                    _dba.ExecuteDBNonQuery(query, p);
                    // Translations go before attributes; both use attrGroup.Id as the group key,
                    // the same value inserted above for new groups.
                    SaveAttributeGroupTranslations(attrGroup, attrGroup.Id);
                    SaveAttributes(attrGroup, attrGroup.Id);
                } // free group

            }

            _dba.EndTransaction();
        }

        /// <summary>
        /// Gets a localized attribute group data object. This data will be used by the search engine in the UI to allow the user to
        /// set an attribute value.
        /// </summary>
        /// <param name="attributeGroupReplicationId">The attribute group replication id.</param>
        /// <param name="articleId">The article id to fetch the attribute group data for.</param>
        /// <returns>
        /// A localized attribute group data object.
        /// </returns>
        public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId, int articleId)
        {
            // The base overload gives the group with article-free attributes. Each one is then
            // reloaded with its article value and only Data and DataState are copied across, so
            // the group keeps its plain ArticleAttribute objects instead of the typed wrappers the
            // reload returns.
            var attributeGroup = GetLocalizedGroupAttributeInitData(attributeGroupReplicationId);
            if (attributeGroup == null)
            {
                return null;
            }

            foreach (var attribute in attributeGroup.Attributes)
            {
                // Data and the DataState read for the article are copied back from the
                // temporary object.
                var articleAttribute = GetLocalizedAttributeInitData(attribute.ReplicationId, articleId);
                // The reload repeats the attribute's two setup queries and adds one value query,
                // so for three attributes the whole call runs 9 + 3 × 3 = 18 queries. If the
                // reload finds no attribute row it returns null and this line throws
                // NullReferenceException.
                var attributeData = articleAttribute.Data;
                attribute.Data = attributeData;
                attribute.DataState = articleAttribute.DataState;
            }

            return attributeGroup;
        }

        /// <summary>
        /// Gets a localized attribute data object. This data will be used by the search engine in the UI to allow the user to
        /// set an attribute value.
        /// </summary>
        /// <param name="attributeReplicationId">The attribute replication id.</param>
        /// <param name="articleId">The article id to fetch the attribute data for.</param>
        /// <returns>
        /// A localized attribute data object.
        /// </returns>
        public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId, int articleId)
        {
            // Starts from the article-free data and lets the reader for the attribute's type fill
            // Data and DataState from LS_AttributeValues; a null base result is passed straight
            // back to the caller.
            ArticleAttribute attribute = GetLocalizedAttributeInitData(attributeReplicationId);
            if (attribute == null)
            {
                return null;
            }

            // Types outside the five cases keep the base object with no Data and DataState Empty.
            // The Range reader returns the same object it was given, while the other four return a
            // new typed wrapper built from it, so callers may get a different instance than the
            // base load produced.
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    attribute = GetTaggedAttributeData(attribute, articleId);
                    break;
                case AttributeType.Numeric:
                    attribute = GetNumericAttributeData(attribute, articleId);
                    break;
                case AttributeType.MultipleNumeric:
                    attribute = GetMultipleNumericAttributeData(attribute, articleId);
                    break;
                case AttributeType.Range:
                    attribute = GetRangeAttributeData(attribute, articleId);
                    break;
                case AttributeType.String:
                    attribute = GetTextualAttributeData(attribute, articleId);
                    break;
            }
            return attribute;
        }


        /// <summary>
        /// Gets the attribute data for an attribute of type Range.
        /// </summary>
        /// <param name="attributeData">The attribute initialization data.</param>
        /// <param name="articleNodeId">The article to fetch the data for.</param>
        /// <returns>The initialization data with data set.</returns>
        private ArticleAttribute GetRangeAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            // Reads the value row for this attribute and article; only the first row is used, and
            // its MinValue and MaxValue become a new RangeValue. With no row, Data is null and
            // DataState is Empty.
            string q = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("AttributeID:", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("ArticleNodeId:", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p, true))
            {
                if (table.Rows.Count > 0)
                {
                    var rangeValue = new RangeValue();
                    rangeValue.Min = Convert.ToDouble(table.Rows[0]["MinValue"]);
                    rangeValue.Max = Convert.ToDouble(table.Rows[0]["MaxValue"]);
                    attributeData.Data = rangeValue;        // Box and set
                    // The DataState stored with the row is returned as written, so a value saved
                    // as ConfirmedChange comes back as ConfirmedChange.
                    attributeData.DataState = (DataState)table.Rows[0]["DataState"];
                }
                else
                {
                    attributeData.Data = null;  // No data..
                    attributeData.DataState = DataState.Empty;
                }

                return attributeData;
            }
        }

        /// <summary>
        /// Gets the attribute data for an attribute of type String.
        /// </summary>
        /// <param name="attributeData">The attribute initialization data.</param>
        /// <param name="articleNodeId">The article to fetch the data for.</param>
        /// <returns>The initialization data with data set.</returns>
        private ArticleAttribute GetTextualAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            // The first matching row's TextValue becomes Data; the string cast throws
            // InvalidCastException on a DBNull TextValue. Before being returned the attribute is
            // wrapped in TextualAttributeData.
            string q = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p, true))
            {
                if (table.Rows.Count > 0)
                {
                    attributeData.Data = (string)table.Rows[0]["TextValue"];
                    attributeData.DataState = (DataState)table.Rows[0]["DataState"];
                }
                else
                {
                    attributeData.Data = null;
                    attributeData.DataState = DataState.Empty;
                }

                return new TextualAttributeData(attributeData);
            }
        }

        /// <summary>
        /// Gets the attribute data for an attribute of type Tagged.
        /// </summary>
        /// <param name="attributeData">The attribute initialization data.</param>
        /// <param name="articleNodeId">The article to fetch the data for.</param>
        /// <returns>The initialization data with data set.</returns>
        private TaggedAttributeData GetTaggedAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            // Tagged values share LS_AttributeValues with the other types and are keyed by
            // AttributeID and ArticleNodeId; a missing row means untagged and gives null Data with
            // Empty.
            var q = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p, true))
            {
                if (table.Rows.Count > 0)
                {
                    // Convert.ToBoolean turns any nonzero SingleValue into true and zero into
                    // false. Since SaveTaggedAttributeData deletes the row whenever the attribute
                    // is untagged, a row it left behind holds 1 and reads as true.
                    attributeData.Data = Convert.ToBoolean(table.Rows[0]["SingleValue"]);
                    attributeData.DataState = (DataState)table.Rows[0]["DataState"];
                }
                else
                {
                    attributeData.Data = null; // No data..
                    attributeData.DataState = DataState.Empty;
                }

                return new TaggedAttributeData(attributeData);
            }
        }

        /// <summary>
        /// Gets the attribute data for an attribute of type Numeric.
        /// </summary>
        /// <param name="attributeData">The attribute initialization data.</param>
        /// <param name="articleNodeId">The article to fetch the data for.</param>
        /// <returns>The initialization data with data set.</returns>
        private NumericAttributeData GetNumericAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            // Reads the first matching row for this attribute and article and stores its
            // SingleValue as a double, with DataState taken from the row.
            var q = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p, true))
            {
                if (table.Rows.Count > 0)
                {
                    double dataValue;
                    // The stored value is turned into text and parsed back with double.TryParse
                    // under the current culture. A DBNull value gives an empty string, which fails
                    // to parse and leaves Data as it arrived, while DataState is still copied from
                    // the row.
                    if (double.TryParse(table.Rows[0]["SingleValue"].ToString(), out dataValue))
                    {
                        attributeData.Data = dataValue;
                    }

                    attributeData.DataState = (DataState)table.Rows[0]["DataState"];
                }
                else
                {
                    // With no row, Data becomes the boxed int 0 rather than a double, and the
                    // state is Empty.
                    attributeData.Data = 0;         // No data..
                    attributeData.DataState = DataState.Empty;
                }

                return new NumericAttributeData(attributeData);
            }
        }


        /// <summary>
        /// Gets the attribute data for an attribute of type Multiple Numeric.
        /// </summary>
        /// <param name="attributeData">The attribute initialization data.</param>
        /// <param name="articleNodeId">The article to fetch the data for.</param>
        /// <returns>The initialization data with data set.</returns>
        private MultipleDiscreteNumericAttributeData GetMultipleNumericAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            // Every matching row adds one value, in the order the table returns them, to a new
            // List<double>; zero rows leave an empty list and Empty.
            var q = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new  OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p, true))
            {
                var dataList = new List<double>();
                attributeData.DataState = DataState.Empty;

                foreach (DataRow row in table.Rows)
                {
                    dataList.Add(Convert.ToDouble(row["SingleValue"]));
                    // DataState is overwritten on each row, so the result carries the last row's
                    // state; rows 1.5 and 2.0 give Data [1.5, 2.0] and the state stored with 2.0.
                    attributeData.DataState = (DataState)row["DataState"];
                }

                attributeData.Data = dataList;
                return new MultipleDiscreteNumericAttributeData(attributeData);
            }
        }

        /// <summary>
        /// Saves the attribute group translations.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="groupId">The group id.</param>
        private void SaveAttributeGroupTranslations(AttributeGroup group, int groupId)
        {
            // Upserts one LS_AttributeGroupText row per language pair, keyed by group id and
            // language id: an existing pair gets its DisplayName replaced and a missing one is
            // inserted. Languages absent from Translations keep whatever rows they already have.
            foreach (var attributeGroupTextPair in group.Translations)
            {
                var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, groupId));
                p.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeGroupTextPair.Key));
                // Duplicate language keys are applied in list order: with (1, "A") then (1, "B"),
                // the first inserts a row and the second finds that row and updates it to "B".
                using (var table = _dba.ExecuteDBQuery($"SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID = [AttributeGroupID:] AND LanguageID = [LanguageID:];", p))
                {
                    string query;
                    // Add or update translation pair
                    if (table.Rows.Count > 0)
                    {
                        query = "UPDATE LS_AttributeGroupText SET DisplayName = [DisplayName:] WHERE AttributeGroupID = [AttributeGroupID:] AND LanguageID = [LanguageID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[DisplayName:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeGroupTextPair.Value));
                        p.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, groupId));
                        p.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeGroupTextPair.Key));
                        }
                    else
                    {
                        query =   "INSERT INTO LS_AttributeGroupText(AttributeGroupID, LanguageID, DisplayName) VALUES ([AttributeGroupID:], [LanguageID:], [DisplayName:]);";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, groupId));
                        p.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeGroupTextPair.Key));
                        p.Add(new OleDatabaseCommandParameter("[DisplayName:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeGroupTextPair.Value));
                        }
                    
                    _dba.ExecuteDBNonQuery(query, p);
                }
            }
        }

        /// <summary>
        /// Saves the attributes of a group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="groupId">The group id.</param>
        private void SaveAttributes(AttributeGroup group, int groupId)
        {
            // Each attribute of the group is upserted into LS_Attribute by replication id, as a
            // top-level row with ParentID 0 that points at groupId; its details and translations
            // are written after it.
            foreach (var ga in group.Attributes)
            {
                using (var table = _dba.ExecuteDBQuery($"SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]", new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(new List<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.ReplicationId) })))
                {
                    string query;
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> queryParameter;
                    if (table.Rows.Count > 0)
                    {
                        // The update rewrites name, group, type and keywords but not AttributeID,
                        // so an attribute moved to another group keeps its key and takes the new
                        // groupId.
                        query =
                            "UPDATE LS_Attribute SET InternalName = [InternalName:], AttributeGroupID = [AttributeGroupID:], ParentID = 0, AttributeType = [AttributeType:], DataMiningKeywords = [DataMiningKeywords:] WHERE ReplicationID = [ReplicationID:];";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.LocalizedDisplayName));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, groupId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeType:]", global::System.Data.OleDb.OleDbType.Integer, (int)ga.Type));
                        queryParameter.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.DataMiningKeywords));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.ReplicationId));
                    }
                    else
                    {
                        // A new row gets ga.Id as AttributeID, and the type is stored as its
                        // integer value, which GetLocalizedAttributeInitData casts back to
                        // AttributeType.
                        query = "INSERT INTO LS_Attribute(AttributeID, InternalName, AttributeGroupID, ReplicationID, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeID:], [InternalName:], [AttributeGroupID:], [ReplicationID:], 0, [AttributeType:], [DataMiningKeywords:]);";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.Id));
                        queryParameter.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.LocalizedDisplayName));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.Integer, groupId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.ReplicationId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeType:]", global::System.Data.OleDb.OleDbType.Integer, (int)ga.Type));
                        queryParameter.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.DataMiningKeywords));
                    }
                    
                    _dba.ExecuteDBNonQuery(query, queryParameter);

                    // The row is looked up again after the write, and details and translations are
                    // saved only when it is found. ga.Id serves both as the parent id of the
                    // details and as the key of the translations, whether or not it equals the
                    // AttributeID already stored for an updated row.
                    using (var attributeTable = _dba.ExecuteDBQuery($"SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]", new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(new List<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, ga.ReplicationId) })))
                    {
                        if (attributeTable.Rows.Count > 0)
                        {
                            var parentId = ga.Id;
                            SaveAttributeDetails(ga, groupId, parentId);
                            SaveAttributeTranslations(ga, parentId);
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// Saves the details of an attribute.
        /// </summary>
        /// <param name="attribute">The attribute to save the details for.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="parentId">The attribute parent id.</param>
        private void SaveAttributeDetails(ArticleAttribute attribute, int groupId, int parentId)
        {
            // Writes each detail of an attribute as its own LS_Attribute row in the same group
            // with ParentID set to parentId, followed by the detail's translations. Only one level
            // is handled: details of a detail are not visited.
            foreach (var detail in attribute.Details)
            {
                var selectQuery = "SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
                var selectParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                selectParameter.Add(new OleDatabaseCommandParameter("[ReplicationID:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.ReplicationId));

                using (var table = this._dba.ExecuteDBQuery(selectQuery, selectParameter))
                {
                    string query;
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> queryParameter;
                    if (table.Rows.Count > 0)
                    {
                        // The update keeps the detail's AttributeID and rewrites name, group,
                        // parent, type and keywords; the name and type come from the detail, but
                        // the keywords come from the parent attribute passed in.
                        query = $"UPDATE LS_Attribute SET InternalName = [InternalName:], AttributeGroupID = [AttributeGroupID:], ParentID = [ParentID:], AttributeType = [AttributeType:], DataMiningKeywords = [DataMiningKeywords:] WHERE ReplicationID = [ReplicationId:];";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.LocalizedDisplayName));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.VarWChar, groupId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ParentID:]", global::System.Data.OleDb.OleDbType.VarWChar, parentId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeType:]", global::System.Data.OleDb.OleDbType.VarWChar, (int)detail.Type));
                        queryParameter.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", global::System.Data.OleDb.OleDbType.VarWChar, attribute.DataMiningKeywords));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ReplicationId:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.ReplicationId));
                    }
                    else
                    {
                        // A new detail row takes detail.Id as its key and the parent's
                        // DataMiningKeywords, like the update branch.
                        query = $"INSERT INTO LS_Attribute(AttributeId, InternalName, AttributeGroupID, ReplicationID, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeId:], [InternalName:], [AttributeGroupID:], [ReplicationId:], [ParentID:], [AttributeType:], [DataMiningKeywords:]);";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeId:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.Id));
                        queryParameter.Add(new OleDatabaseCommandParameter("[InternalName:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.LocalizedDisplayName));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", global::System.Data.OleDb.OleDbType.VarWChar, groupId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ReplicationId:]", global::System.Data.OleDb.OleDbType.VarWChar, detail.ReplicationId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[ParentID:]", global::System.Data.OleDb.OleDbType.VarWChar, parentId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeType:]", global::System.Data.OleDb.OleDbType.VarWChar, (int)detail.Type));
                        queryParameter.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", global::System.Data.OleDb.OleDbType.VarWChar, attribute.DataMiningKeywords));
                    }

                    _dba.ExecuteDBNonQuery(query, queryParameter);

                    // The same select is run again with its original parameters to confirm the row
                    // now exists; the detail's translations are then keyed by detail.Id.
                    using (var attributeTable = this._dba.ExecuteDBQuery(selectQuery, selectParameter))
                    {
                        if (attributeTable.Rows.Count > 0)
                        {
                            var attributeId = detail.Id;
                            SaveAttributeTranslations(detail, attributeId);
                        } 
                    }       
                }
            }
        }

        /// <summary>
        /// Saves the attribute translations.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="attributeId">The attribute id.</param>
        private void SaveAttributeTranslations(ArticleAttribute attribute, int attributeId)
        {
            // Same upsert as for group texts, on LS_AttributeText keyed by attribute id and
            // language id; the list is applied in order, so a repeated language ends up with its
            // last display name.
            foreach (var attributeTextPair in attribute.Translations)
            {
                var query = $"SELECT * FROM LS_AttributeText WHERE AttributeID = [AttributeID:] AND LanguageID = [LanguageID:];";
                var queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeId));
                queryParameter.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeTextPair.Key));

                using (var table = this._dba.ExecuteDBQuery(query,queryParameter))
                {
                    // Add or update translation pair
                    if (table.Rows.Count > 0)
                    {
                        query = "UPDATE LS_AttributeText SET DisplayName = [DisplayName:] WHERE AttributeID = [AttributeID:] AND LanguageID = [LanguageID:];";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[DisplayName:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeTextPair.Value));
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeTextPair.Key));
                        }
                    else
                    {
                        query = "INSERT INTO LS_AttributeText(AttributeID, LanguageID, DisplayName) VALUES ([AttributeID:], [LanguageID:], [DisplayName:]);";
                        queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeId));
                        queryParameter.Add(new OleDatabaseCommandParameter("[LanguageID:]", global::System.Data.OleDb.OleDbType.Integer, attributeTextPair.Key));
                        queryParameter.Add(new OleDatabaseCommandParameter("[DisplayName:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeTextPair.Value));
                    }
                    
                    _dba.ExecuteDBNonQuery(query, queryParameter);
                }                  
            }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">True to cleanup the database connection.</param>
        private void Dispose(bool disposing)
        {
            // Acts only when disposing and the connection is not Closed: it rolls back whatever
            // transaction the accessor has open, and the connection is closed only when that
            // rollback throws.
            if (disposing && this._dba.State != ConnectionState.Closed)
            {
                try
                {
                    this._dba.RollBackTransaction();
                }
                catch
                {
                    this._dba.CloseDBConnection();
                }
            }
        }

        /// <summary>
        /// Inserts a tagged attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="articleNodeId">The Id of the article .</param>
        private void SaveTaggedAttributeData(TaggedAttributeData attributeData, int articleNodeId)
        {
            // Within one transaction: a row exists and the attribute is untagged or Empty, delete
            // it; a row exists and it is tagged, update value, state and mining fields; no row and
            // untagged or Empty, end and write nothing; no row and tagged, insert. After this
            // method a row exists only for a tagged, non-Empty attribute.
            this._dba.BeginTransaction();

            var query = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            queryParameter.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));

            using (var table = this._dba.ExecuteDBQuery(query, queryParameter))
            {
                var toExists = table.Rows.Count > 0;
                // Convert.ToInt32(bool) gives 1 for true and 0 for false; because untagged
                // attributes never reach the update or the insert, the value written is 1.
                var boolValue = Convert.ToInt32(attributeData.IsTagged);

                // Update, delete or insert
                string queryString;
                if (toExists)
                {
                        if (attributeData.IsTagged == false || attributeData.DataState == DataState.Empty)
                        {
                            queryString = $"DELETE FROM LS_AttributeValues WHERE AttributeID = {attributeData.Id} AND ArticleNodeId = {articleNodeId};";
                            queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            queryParameter.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                            queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                        }
                        else
                        {
                            queryString =
                                "UPDATE LS_AttributeValues SET SingleValue = [SingleValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeId = [ArticleNodeId:] AND AttributeID = [AttributeID:];";
                            queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            queryParameter.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Integer, boolValue));
                            queryParameter.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                            queryParameter.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                            queryParameter.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                            queryParameter.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                            queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                        }
                }
                else
                {
                    if (attributeData.IsTagged == false || attributeData.DataState == DataState.Empty)
                    {
                        // An untagged or Empty attribute without a row has nothing to write, so
                        // the transaction is ended before the early return to keep each Begin
                        // paired with an End.
                        this._dba.EndTransaction();
                        return;
                    }

                    queryString =
                        $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[SingleValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);";
                    queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    queryParameter.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                    queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    queryParameter.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Integer, boolValue));
                    queryParameter.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                    queryParameter.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    queryParameter.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                }

                this._dba.ExecuteDBNonQuery(queryString, queryParameter);
                this._dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts a numeric attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="articleNodeId">The Id of the article .</param>
        private void SaveNumericAttributeData(NumericAttributeData attributeData, int articleNodeId)
        {
            // Same select-then-branch shape as the tagged writer, but only DataState decides:
            // Empty deletes an existing row or skips the insert, and any other state updates or
            // inserts SingleValue as a double along with state and mining fields.
            this._dba.BeginTransaction();

            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery("SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];", p))
            {
                var exists = table.Rows.Count > 0;
                // Value is read once and used by whichever of the update or insert runs; the
                // delete branch ignores it.
                var value = attributeData.Value;

                // Update, delete or insert
                string query;
                if (exists)
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        query = $"DELETE FROM LS_AttributeValues WHERE AttributeID = {attributeData.Id} AND ArticleNodeId = {articleNodeId};";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                    else
                    {
                        query = $"UPDATE LS_AttributeValues SET SingleValue = [SingleValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeId = [ArticleNodeId:] AND AttributeID = [AttributeID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Double, value));
                        p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                        p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                        p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                        p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                }
                else
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        // Nothing is stored and nothing needs removing, so the transaction is
                        // ended before returning to keep Begin and End paired.
                        this._dba.EndTransaction();
                        return;
                    }

                    query = $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:], [AttributeID:], [SingleValue:], [DataState:], [IsDataMined:], [DataMinerVersion:]);";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                    p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Double, value));
                    p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                    p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                }

                _dba.ExecuteDBNonQuery(query, p);
                _dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts an array of discrete numeric values into the database as multiple entries of discrete values.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="articleNodeId">The Article Id to save for.</param>
        private void SaveMultipleDiscreteNumericAttributeData(MultipleDiscreteNumericAttributeData attributeData, int articleNodeId)
        {
            // Replace-all: every stored value for the attribute and article is deleted first, then
            // one row is inserted per element of Values, all sharing the same DataState and mining
            // fields. An empty Values leaves no rows, and DataState is not checked, so an Empty
            // attribute that still has values is written.
            _dba.BeginTransaction();
            var p= new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            _dba.ExecuteDBNonQuery($"DELETE FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];", p);

            foreach (var value in attributeData.Values)
            {
                // Each number is stored in SingleValue as invariant-culture text, so 2.5 becomes
                // "2.5" even where the current culture would write "2,5".
                var valueAsString = Convert.ToString(value, CultureInfo.InvariantCulture.NumberFormat);

                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.VarWChar, valueAsString));
                p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                _dba.ExecuteDBNonQuery(
                    $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:], [AttributeID:], [SingleValue:], [DataState:], [IsDataMined:], [DataMinerVersion:]);", p);
            }

            _dba.EndTransaction();
        }

        /// <summary>
        /// Inserts a numeric range attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="articleNodeId">The Id of the article .</param>
        private void SaveNumericRangeAttributeData(NumericRangeAttributeData attributeData, int articleNodeId)
        {
            // The range is put in order before anything is written: Min 10 and Max 2 are swapped
            // to Min 2 and Max 10, so the stored MinValue is never above MaxValue.
            var value = attributeData.Value;

            if (value.Min > value.Max)
            {
                var temp = value.Max;
                value.Max = value.Min;
                value.Min = temp;
            }
            // From here the branching matches the numeric writer: Empty deletes an existing row or
            // skips the insert, and any other state updates or inserts MinValue and MaxValue with
            // state and mining fields.
            this._dba.BeginTransaction();

            var q = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery(q, p))
            {
                var exists = table.Rows.Count > 0;
                // These invariant-culture strings are what the insert text embeds, so 2.5 appears
                // as 2.5; a comma form such as 2,5 would be read as two separate items in the
                // VALUES list.
                var queryMinVal = Convert.ToString(value.Min, CultureInfo.InvariantCulture.NumberFormat);
                var queryMaxVal = Convert.ToString(value.Max, CultureInfo.InvariantCulture.NumberFormat);

                // Update, delete or insert
                string query;
                if (exists)
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        query = $"DELETE FROM LS_AttributeValues WHERE AttributeID = {attributeData.Id} AND ArticleNodeId = {articleNodeId};";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                    else
                    {
                        query = $"UPDATE LS_AttributeValues SET MinValue = [MinValue:], MaxValue = [MaxValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [AttributeID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[MinValue:]", global::System.Data.OleDb.OleDbType.Double, value.Min));
                        p.Add(new OleDatabaseCommandParameter("[MaxValue:]", global::System.Data.OleDb.OleDbType.Double, value.Max));
                        p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                        p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                        p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                        p.Add(new OleDatabaseCommandParameter("[ArticleNodeID:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                }
                else
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        this._dba.EndTransaction();
                        return;
                    }
                    
                    query = $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, MinValue, MaxValue, DataState, IsDataMined, DataMinerVersion) VALUES ({articleNodeId},{attributeData.Id},{queryMinVal},{queryMaxVal},{(int)attributeData.DataState},{(attributeData.IsDataMined ? 1 : 0)},{attributeData.DataMinerVersion});";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                    p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    p.Add(new OleDatabaseCommandParameter("[MinValue:]", global::System.Data.OleDb.OleDbType.Double, value.Min));
                    p.Add(new OleDatabaseCommandParameter("[MaxValue:]", global::System.Data.OleDb.OleDbType.Double, value.Max));
                    p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                    p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                }

                _dba.ExecuteDBNonQuery(query, p);
                _dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts a textual attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="articleNodeId">The article Id to save for.</param>
        private void SaveTextualAttributeData(TextualAttributeData attributeData, int articleNodeId)
        {
            // Delete-then-insert: any stored text for the attribute and article is removed, and a
            // new row is inserted only when Value is non-empty, so saving "" clears the value and
            // writes nothing. DataState is stored with the row but never consulted to decide.
            this._dba.BeginTransaction();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            using (var table = this._dba.ExecuteDBQuery($"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];", p))
            {
                if (table.Rows.Count > 0)
                {
                    var q = "DELETE FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:] ;";
                    // The select parameters are reused for the delete because both statements
                    // filter on the same two ids.
                    _dba.ExecuteDBNonQuery(q, p);
                }
                
                if (string.IsNullOrEmpty(attributeData.Value))
                {
                    // With no text to store, the transaction is ended here so the earlier delete,
                    // if any, is closed off before returning.
                    this._dba.EndTransaction();
                    return;
                }

                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
                p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                p.Add(new OleDatabaseCommandParameter("[TextValue:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeData.Value));
                p.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, (int)attributeData.DataState));
                p.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                p.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.DataMinerVersion));
                _dba.ExecuteDBNonQuery(
                    $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, TextValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[TextValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);", p);
                this._dba.EndTransaction();
             }
        }

        /// <summary>
        /// Gets the datastate of a specific attribute
        /// </summary>
        /// <param name="attribute">The attribute which state should be fetched</param>
        /// <param name="articleNodeId">The article to fetch the data for</param>
        /// <returns>The current <see cref="DataState"/> of the attribute</returns>
        public DataState GetAttributeDateState(ArticleAttribute attribute, int articleNodeId)
        {
            // The read runs in its own short transaction that is ended right after the query and
            // before the rows are examined. No row yields Empty; otherwise the first row's stored
            // state is returned.
            _dba.BeginTransaction();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            var q = $"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            using (var table = _dba.ExecuteDBQuery(q, p))
            {
                _dba.EndTransaction();

                if (table.Rows.Count == 0)
                {
                    return DataState.Empty;
                }

                return (DataState)table.Rows[0]["DataState"];
            }
        }

        /// <summary>
        /// Gets a generic list of all attributes.
        /// </summary>
        /// <returns>A generic list of all attributes.</returns>
        public List<ArticleAttribute> GetAttributeList()
        {
            // Lists every LS_Attribute row, including detail rows that SaveAttributeDetails adds
            // with a ParentID, and loads each by replication id; N rows cost 1 + 2N queries.
            var attributes = new List<ArticleAttribute>();
            var q = $"SELECT * FROM LS_Attribute;";
            using (var table = _dba.ExecuteDBQuery(q))
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    attributes.Add(GetLocalizedAttributeInitData(dataRow["ReplicationId"].ToString()));
                }

                return attributes;
            }
        }

        /// <summary>
        /// Gets a generic list of all attributes with the data of an article.
        /// </summary>
        /// <param name="articleId">The article Id</param>
        /// <returns>A generic list of all attributes with the article's data</returns>
        public List<ArticleAttribute> GetAttributeList(int articleId)
        {
            // Same list with article values: each row goes through the article overload, so N rows
            // cost 1 + 3N queries, and attributes with no stored value come back Empty.
            var attributes = new List<ArticleAttribute>();
            var q = $"SELECT * FROM LS_Attribute;";
            using (var table = _dba.ExecuteDBQuery(q))
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    attributes.Add(GetLocalizedAttributeInitData(dataRow["ReplicationId"].ToString(), articleId));
                }

                return attributes;
            }
        }

        /// <summary>
        ///     Returns a generic list of attributes by article Id
        /// </summary>
        /// <param name="articleId">The Id of the article to return attributes for</param>
        /// <returns>A generic list of article attributes by article Id</returns>
        public List<ArticleAttribute> GetAttributesByArticleId(int articleId)
        {
            // Defaults to reading inside a transaction.
            return GetAttributesByArticleId(articleId, true);
        }

        /// <summary>
        ///     Returns a generic list of attributes by article Id with the option of not using a transaction
        /// </summary>
        /// <param name="articleId">The Id of the article to return attributes for</param>
        /// <param name="useTransaction">Indicates whether or not to use a transaction</param>
        /// <returns>A generic list of article attributes by article Id</returns>
        public List<ArticleAttribute> GetAttributesByArticleId(int articleId, bool useTransaction)
        {
            // The key is the article id appended to a fixed prefix, so article 42 maps to
            // "ls_attrs_42". When UseCatalogueCache is on and the key is found, the cached list is
            // cast and returned without any query, and ObjectCacheStats[0] is incremented.
            string cacheKey = "ls_attrs_" + articleId; // this cache holds all the attributes associated with a particular article
            RepositoryStorage repoStorage = this._dba.Locator.Resolve<RepositoryStorage>();
            object cachedObj;
            if (repoStorage.UseCatalogueCache && repoStorage.ObjectCache.TryGetItem(cacheKey, out cachedObj))
            {
                List<ArticleAttribute> attributeDataCopy = (List<ArticleAttribute>)cachedObj;
                repoStorage.ObjectCacheStats[0]++;
                return attributeDataCopy;
            }

            var attributes = new List<ArticleAttribute>();
            // The inner join keeps only attributes with at least one value row for the article and
            // yields one row per value row: a MultipleNumeric attribute stored as three values
            // appears three times in the result, each entry fully reloaded by
            // GetLocalizedAttributeInitData.
            var q = $"SELECT a.*, v.ArticleNodeID FROM LS_Attribute AS a INNER JOIN LS_AttributeValues AS v ON a.AttributeID = v.AttributeID WHERE v.ArticleNodeID = [ArticleNodeId:];";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleId));
            using (var table = this._dba.ExecuteDBQuery(q, parameters, useTransaction))
            {
                foreach (DataRow row in table.Rows)
                {
                    attributes.Add(this.GetLocalizedAttributeInitData(row["ReplicationId"].ToString(), articleId));
                }

                // A freshly built list is cached under the same key and ObjectCacheStats[1] is
                // incremented. The save, copy and delete methods in this class do not update or
                // remove this entry.
                if (repoStorage.UseCatalogueCache)
                {
                    repoStorage.ObjectCache.Add(cacheKey, attributes);
                    repoStorage.ObjectCacheStats[1]++;
                }
                return attributes;
            }
        }

        /// <summary>
        /// Copies the attributes of updated article to the new (updated) article.
        /// </summary>
        /// <param name="oldArticleId">The old article Id.</param>
        /// <param name="newArticleId">The new article Id.</param>
        public void CopyAttributes(int oldArticleId, int newArticleId)
        {
            // Duplicates every value row of the old article under the new article id, copying all
            // value columns as stored, DBNull ones included. No transaction is opened here, the
            // old rows are kept, and rows already present for the new id are not removed first.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, oldArticleId));
            var q = "SELECT * FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeID:]";
            using (var table = _dba.ExecuteDBQuery(q, p))
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    var query = $"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, TextValue, MinValue, MaxValue, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[TextValue:],[MinValue:],[MaxValue:],[SingleValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);";
                    var queryParameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    queryParameter.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, newArticleId));
                    queryParameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, dataRow["AttributeID"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[TextValue:]", global::System.Data.OleDb.OleDbType.VarWChar, dataRow["TextValue"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[MinValue:]", global::System.Data.OleDb.OleDbType.Double, dataRow["MinValue"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[MaxValue:]", global::System.Data.OleDb.OleDbType.Double, dataRow["MaxValue"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Double, dataRow["SingleValue"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[DataState:]", global::System.Data.OleDb.OleDbType.Integer, dataRow["DataState"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[IsDataMined:]", global::System.Data.OleDb.OleDbType.Integer, dataRow["IsDataMined"]));
                    queryParameter.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", global::System.Data.OleDb.OleDbType.Integer, dataRow["DataMinerVersion"]));
                    _dba.ExecuteDBNonQuery(query, queryParameter);
                }
            }
         }

        /// <summary>
        /// Deletes attributes from the database that belong to an article node Id. 
        /// </summary>
        /// <param name="articleNodeId">The article node Id.</param>
        public void DeleteAttributes(int articleNodeId)
        {
            // Removes all value rows of the article whatever their attribute; attribute
            // definitions and template values are left alone.
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", global::System.Data.OleDb.OleDbType.Integer, articleNodeId));
            var query = $"DELETE FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeId:]";
            _dba.ExecuteDBNonQuery(query, p);
        }

        #endregion

        #region Templates

        /// <summary>
        /// Creates a new template
        /// </summary>
        /// <returns><see cref="AttributeTemplate"/> An AttributeTemplate instance</returns>
        public AttributeTemplate CreateTemplate()
        {
            // Inserts a header row with an empty name and reads back its key with SELECT
            // @@IDENTITY, which returns the last identity value generated on the connection; both
            // run inside one transaction on the same accessor, so the read sees this insert. The
            // (int) unboxing requires the result to be an Int32.
            _dba.BeginTransaction();

            var q = $"INSERT INTO LS_AttributeTemplate (Name) values ('');";
            _dba.ExecuteDBNonQuery(q, null);
            using (var table = _dba.ExecuteDBQuery("SELECT @@IDENTITY;"))
            {
                var templateId = (int)table.Rows[0][0];

                _dba.EndTransaction();
                // The returned template holds only the new id; SaveTemplate later writes its name
                // and attribute values.
                return new AttributeTemplate(templateId);
            }
        }

        /// <summary>
        /// Gets a all saved templates as key value pairs with the templated Id as the KEY and the Name as the VALUE
        /// </summary>
        /// <returns>The template ids and names.</returns>
        public Dictionary<int, string> GetTemplateHeaderList()
        {
            // Every template header becomes one dictionary entry keyed by TemplateId, and
            // Dictionary.Add throws ArgumentException if an id appears twice. A DBNull Name
            // becomes an empty string through ToString.
            var templates = new Dictionary<int, string>();
            var q = $"SELECT * FROM LS_AttributeTemplate;";
            _dba.BeginTransaction();
            using (var table = _dba.ExecuteDBQuery(q))
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    var templateId = (int)dataRow["TemplateId"];
                    var templateName = dataRow["Name"].ToString();
                    templates.Add(templateId, templateName);
                }

                _dba.EndTransaction();
                return templates;
            }

        }

        /// <summary>
        /// Gets the template's id and name.
        /// </summary>
        /// <param name="id">The template id.</param>
        /// <returns>The template's id and name</returns>
        public KeyValuePair<int, string> GetTemplateHeader(int id)
        {
            // With no matching template, Rows[0] throws IndexOutOfRangeException, so LoadTemplate
            // and other callers get an exception rather than a default pair.
            var q = $"SELECT * FROM LS_AttributeTemplate WHERE TemplateId = {id};";
            using (var table = this._dba.ExecuteDBQuery(q))
            {
                var row = table.Rows[0];
                return new KeyValuePair<int, string>((int)row["TemplateId"], row["Name"].ToString());
            }
        }

        /// <summary>
        /// Loads a template given a template Id.
        /// </summary>
        /// <param name="id">The template Id.</param>
        /// <returns><see cref="AttributeTemplate"/>  An AttributeTemplate instance.</returns>
        public AttributeTemplate LoadTemplate(int id)
        {
            // load header information
            var header = this.GetTemplateHeader(id);
            // Saved is set to true because the header came from the database. Every attribute row,
            // detail rows included, is then loaded and filled from LS_AttributeTemplateValues by
            // the reader for its type, so the template lists all attributes, with Empty for those
            // it holds no value for.
            var template = new AttributeTemplate(header.Key);
            template.Name = header.Value;
            template.Saved = true;

            var q = "SELECT * FROM LS_Attribute;";
            using (var attributeTable = this._dba.ExecuteDBQuery(q))
            {
                foreach (DataRow attributeRow in attributeTable.Rows)
                {
                    var attribute = this.GetLocalizedAttributeInitData(attributeRow["ReplicationId"].ToString());
                    // Types outside the five cases keep the base object as loaded, with DataState
                    // Empty and no Data.
                    switch (attribute.Type)
                    {
                        case AttributeType.Tagged:
                            attribute = GetTaggedAttributeTemplateData(attribute, template.Id);
                            break;
                        case AttributeType.Numeric:
                            attribute = GetNumericAttributeTemplateData(attribute, template.Id);
                            break;
                        case AttributeType.MultipleNumeric:
                            attribute = GetMultipleNumericAttributeTemplateData(attribute, template.Id);
                            break;
                        case AttributeType.Range:
                            attribute = GetRangeAttributeTemplateData(attribute, template.Id);
                            break;
                        case AttributeType.String:
                            attribute = GetTextualAttributeTemplateData(attribute, template.Id);
                            break;
                    }

                    template.Attributes.Add(attribute);
                }

                return template;
            }
        }

        /// <summary>
        /// Gets an attribute's template data of the string type
        /// </summary>
        /// <param name="attribute">The attribute to fetch the data for</param>
        /// <param name="templateId">The template Id to fetch the data for</param>
        /// <returns>An attribute instance containing the template data</returns>
        private ArticleAttribute GetTextualAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            // The template writers in this class store no DataState, so every template reader
            // reports a found row as ConfirmedChange and a missing one as Empty; here the first
            // row's TextValue becomes Data, and a missing row gives null.
            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));

            using (var table = this._dba.ExecuteDBQuery(q, p))
            {

                if (table.Rows.Count > 0)
                {
                    attribute.Data = (string)table.Rows[0]["TextValue"];
                    attribute.DataState = DataState.ConfirmedChange;
                }
                else
                {
                    attribute.Data = null;
                    attribute.DataState = DataState.Empty;
                }

                return new TextualAttributeData(attribute);
            }
        }

        /// <summary>
        /// An attribute's template data of the Multiple Numeric type
        /// </summary>
        /// <param name="attribute">The attribute to fetch the data for</param>
        /// <param name="templateId">The template Id to fetch the data for</param>
        /// <returns>An attribute instance containing the template data</returns>
        private ArticleAttribute GetMultipleNumericAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));

            using (var table = this._dba.ExecuteDBQuery(q, p))
            {

                // Each row adds one number and marks the attribute ConfirmedChange; no rows leave
                // an empty list and Empty.
                var dataList = new List<double>();
                attribute.DataState = DataState.Empty;

                foreach (DataRow row in table.Rows)
                {
                    dataList.Add(Convert.ToDouble(row["SingleValue"]));
                    attribute.DataState = DataState.ConfirmedChange;
                }

                attribute.Data = dataList;
                return new MultipleDiscreteNumericAttributeData(attribute);
            }
        }

        /// <summary>
        /// An attribute's template data of the numeric type
        /// </summary>
        /// <param name="attribute">The attribute to fetch the data for</param>
        /// <param name="templateId">The template Id to fetch the data for</param>
        /// <returns>An attribute instance containing the template data</returns>
        private ArticleAttribute GetNumericAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));

            using (var table = this._dba.ExecuteDBQuery(q, p))
            {
                if (table.Rows.Count > 0)
                {
                    attribute.Data = Convert.ToDouble(table.Rows[0]["SingleValue"]);
                    attribute.DataState = DataState.ConfirmedChange;
                }
                else
                {
                    attribute.Data = 0;
                    attribute.DataState = DataState.Empty;
                }

                return new NumericAttributeData(attribute);
            }
        }

        /// <summary>
        /// Gets an attribute's template data of the tagged type
        /// </summary>
        /// <param name="attribute">The attribute to fetch the data for</param>
        /// <param name="templateId">The template Id to fetch the data for</param>
        /// <returns>An attribute instance containing the template data</returns>
        private ArticleAttribute GetTaggedAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            using (var table = this._dba.ExecuteDBQuery(q, p))
            {

                if (table.Rows.Count > 0)
                {
                    // Any nonzero SingleValue reads as true; SaveTaggedAttributeTemplateData
                    // stores rows only for tagged attributes, with the value 1.
                    attribute.Data = Convert.ToBoolean(table.Rows[0]["SingleValue"]);
                    attribute.DataState = DataState.ConfirmedChange;
                }
                else
                {
                    attribute.Data = null;
                    attribute.DataState = DataState.Empty;
                }

                return new TaggedAttributeData(attribute);
            }
        }

        /// <summary>
        /// An attribute's template data of the range type
        /// </summary>
        /// <param name="attribute">The attribute to fetch the data for</param>
        /// <param name="templateId">The template Id to fetch the data for</param>
        /// <returns>An attribute instance containing the template data</returns>
        private ArticleAttribute GetRangeAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("AttributeID:", global::System.Data.OleDb.OleDbType.Integer, attribute.Id));
            p.Add(new OleDatabaseCommandParameter("TemplateId:", global::System.Data.OleDb.OleDbType.Integer, templateId));

            using (var table = this._dba.ExecuteDBQuery(q, p))
            {
                if (table.Rows.Count > 0)
                {
                    // Builds the RangeValue from the first row and returns the same object passed
                    // in, while the other template readers return a new typed wrapper.
                    var rangeValue = new RangeValue();
                    rangeValue.Min = Convert.ToDouble(table.Rows[0]["MinValue"]);
                    rangeValue.Max = Convert.ToDouble(table.Rows[0]["MaxValue"]);
                    attribute.Data = rangeValue;         // Box and set
                    attribute.DataState = DataState.ConfirmedChange;
                }
                else
                {
                    attribute.Data = null;              // No data..
                    attribute.DataState = DataState.Empty;
                }

                return attribute;
            }
        }

        /// <summary>
        /// Saves a given template.
        /// </summary>
        /// <param name="template">An AttributeTemplate instance to save</param>
        public void SaveTemplate(AttributeTemplate template)
        {
            // The header name is updated in its own transaction, with a null name stored as an
            // empty string; each attribute is then written by SaveAttributeTemplateData, whose
            // writers open their own transactions, so the header and the values are written in
            // separate transactions.
            var q = "Update LS_AttributeTemplate SET Name=[Name:] WHERE TemplateID=[TemplateID:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[Name:]", global::System.Data.OleDb.OleDbType.VarWChar, template.Name ?? string.Empty));
            p.Add(new OleDatabaseCommandParameter("[TemplateID:]", global::System.Data.OleDb.OleDbType.Integer, template.Id));
            this._dba.BeginTransaction();
            this._dba.ExecuteDBNonQuery(q, p);
            this._dba.EndTransaction();

            // Every attribute is passed on whatever its DataState: the template dispatcher has no
            // Unchanged check, so an Unchanged numeric attribute is still updated or inserted.
            foreach (var attribute in template.Attributes)
            {
                SaveAttributeTemplateData(attribute, template.Id);
            }
        }

        /// <summary>
        /// Deletes a given template
        /// </summary>
        /// <param name="template">An AttributeTemplate instance to delete</param>
        public void DeleteTemplate(AttributeTemplate template)
        {
            DeleteTemplate(template.Id);
        }

        /// <summary>
        /// Deletes a template given its id.
        /// </summary>
        /// <param name="id">The Id of the template to delete</param>
        public void DeleteTemplate(int id)
        {
            // The id is an int and is placed into both statements as a decimal literal. Value rows
            // are removed before the header row, and both deletes run inside one transaction.
            var q1 = $"DELETE FROM LS_AttributeTemplate WHERE TemplateID={id};";
            var q2 = $"DELETE FROM LS_AttributeTemplateValues WHERE TemplateID={id};";

            this._dba.BeginTransaction();
            this._dba.ExecuteDBNonQuery(q2);
            this._dba.ExecuteDBNonQuery(q1);
            this._dba.EndTransaction();
        }

        /// <summary>
        /// Saves the attribute data. The correct method will be called based on the attribute type.
        /// </summary>
        /// <param name="attribute">The attribute to save to the database.</param>
        /// <param name="templateId">The template id to save the data for.</param>
        /// <returns>True if the attribute was saved.</returns>
        public bool SaveAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            // Same dispatch as SaveAttributeData but aimed at LS_AttributeTemplateValues keyed by
            // template id. With no Unchanged shortcut, every attribute of a supported type is
            // written and true is returned; only a type outside the five cases gives false.
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    SaveTaggedAttributeTemplateData(new TaggedAttributeData(attribute), templateId);
                    break;
                case AttributeType.Numeric:
                    SaveNumericAttributeTemplateData(new NumericAttributeData(attribute), templateId);
                    break;
                case AttributeType.MultipleNumeric:
                    SaveMultipleDiscreteNumericAttributeTemplateData(new MultipleDiscreteNumericAttributeData(attribute), templateId);
                    break;
                case AttributeType.Range:
                    SaveNumericRangeAttributeTemplateData(new NumericRangeAttributeData(attribute), templateId);
                    break;
                case AttributeType.String:
                    SaveTextualAttributeTemplateData(new TextualAttributeData(attribute), templateId);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts a textual attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="templateId">The Id of the template to save for.</param>
        private void SaveTextualAttributeTemplateData(TextualAttributeData attributeData, int templateId)
        {
            // Mirrors the article textual writer: any stored text is deleted, then a row is
            // inserted only when Value is non-empty. Only TemplateId, AttributeID and TextValue
            // are written; state and mining fields are not stored for templates.
            this._dba.BeginTransaction();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            using (var table = this._dba.ExecuteDBQuery("SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];", p))
            {
                if (table.Rows.Count > 0)
                {
                    var q = $"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:] ;";
                    _dba.ExecuteDBNonQuery(q, p);
                }
                
                if (string.IsNullOrEmpty(attributeData.Value))
                {
                    this._dba.EndTransaction();
                    return;
                }

                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                p.Add(new OleDatabaseCommandParameter("[TextValue:]", global::System.Data.OleDb.OleDbType.VarWChar, attributeData.Value));
                _dba.ExecuteDBNonQuery($"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, TextValue) VALUES ([TemplateId:],[AttributeID:],[TextValue:]);", p);
                this._dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts a numeric attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="templateId">The Id of the template to save for.</param>
        private void SaveNumericAttributeTemplateData(NumericAttributeData attributeData, int templateId)
        {
            // Same branching on DataState as SaveNumericAttributeData, but the row holds only
            // SingleValue: an existing row with Empty is deleted, while a new row with
            // ConfirmedChange and value 3.5 is inserted with SingleValue 3.5.
            this._dba.BeginTransaction();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            using (var table = this._dba.ExecuteDBQuery("SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];", p))
            {
                var exists = table.Rows.Count > 0;
                var value = attributeData.Value;

                // Update, delete or insert
                string query;
                if (exists)
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        query = $"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                    else
                    {
                        query = $"UPDATE LS_AttributeTemplateValues SET SingleValue = [SingleValue:] WHERE TemplateId = [TemplateId:] AND AttributeID = [AttributeID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Double, value));
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                }
                else
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        this._dba.EndTransaction();
                        return;
                    }
                    
                    query = $"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:], [AttributeID:], [SingleValue:]);";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                    p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Double, value));
                }

                _dba.ExecuteDBNonQuery(query, p);
                _dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts a numeric range attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="templateId">The Id of the article .</param>
        private void SaveNumericRangeAttributeTemplateData(NumericRangeAttributeData attributeData, int templateId)
        {
            // Min and Max are swapped first when reversed, as in SaveNumericRangeAttributeData, so
            // Min 8 and Max 3 are stored as 3 and 8; the row is then deleted, updated or inserted
            // according to DataState, storing only MinValue and MaxValue.
            var value = attributeData.Value;

            if (value.Min > value.Max)
            {
                var temp = value.Max;
                value.Max = value.Min;
                value.Min = temp;
            }

            this._dba.BeginTransaction();

            var q = $"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            using (var table = this._dba.ExecuteDBQuery(q, p))
            {
                var exists = table.Rows.Count > 0;
                var queryMinVal = Convert.ToString(value.Min, CultureInfo.InvariantCulture.NumberFormat);
                var queryMaxVal = Convert.ToString(value.Max, CultureInfo.InvariantCulture.NumberFormat);

                // Update, delete or insert
                string query;
                if (exists)
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        query = $"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                    else
                    {
                        query = $"UPDATE LS_AttributeTemplateValues SET MinValue = [MinValue:], MaxValue = [MaxValue:] WHERE TemplateId = [TemplateId:]  AND AttributeID = [AttributeID:] ;";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[MinValue:]", global::System.Data.OleDb.OleDbType.Double, value.Min));
                        p.Add(new OleDatabaseCommandParameter("[MaxValue:]", global::System.Data.OleDb.OleDbType.Double, value.Max));
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                }
                else
                {
                    if (attributeData.DataState == DataState.Empty)
                    {
                        this._dba.EndTransaction();
                        return;
                    }
                    
                    query = $"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, MinValue, MaxValue) VALUES ({templateId},{attributeData.Id},{queryMinVal},{queryMaxVal});";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                    p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    p.Add(new OleDatabaseCommandParameter("[MinValue:]", global::System.Data.OleDb.OleDbType.Double, value.Min));
                    p.Add(new OleDatabaseCommandParameter("[MaxValue:]", global::System.Data.OleDb.OleDbType.Double, value.Max));
                }

                _dba.ExecuteDBNonQuery(query, p);
                _dba.EndTransaction();
            }
        }

        /// <summary>
        /// Inserts an array of discrete numeric values into the database as multiple entries of discrete values.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="templateId">The template Id to save for.</param>
        private void SaveMultipleDiscreteNumericAttributeTemplateData(MultipleDiscreteNumericAttributeData attributeData, int templateId)
        {
            // Clears all template values for the attribute, then inserts one row per value unless
            // the attribute is Empty. The Empty check sits inside the loop, so an Empty attribute
            // with values [1, 2] skips both inserts and leaves no rows.
            _dba.BeginTransaction();
            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            _dba.ExecuteDBNonQuery($"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];", p);

            foreach (var value in attributeData.Values)
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    continue;
                }

                var valueAsString = Convert.ToString(value, CultureInfo.InvariantCulture.NumberFormat);

                p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.VarWChar, valueAsString));
                _dba.ExecuteDBNonQuery($"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:], [AttributeID:], [SingleValue:]);", p);
            }

            _dba.EndTransaction();
        }

        /// <summary>
        /// Inserts a tagged attribute to the database.
        /// </summary>
        /// <param name="attributeData">The attribute data to save.</param>
        /// <param name="templateId">The Id of the article .</param>
        private void SaveTaggedAttributeTemplateData(TaggedAttributeData attributeData, int templateId)
        {
            // Same decisions as the article tagged writer: delete when a row exists and the
            // attribute is untagged or Empty, update when it is tagged, skip or insert when no row
            // exists. Only SingleValue is stored, and it is 1 whenever written because untagged
            // attributes never reach the update or the insert.
            this._dba.BeginTransaction();

            var p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
            p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
            using (var table = this._dba.ExecuteDBQuery($"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];", p))
            {
                var toExists = table.Rows.Count > 0;
                var boolValue = Convert.ToInt32(attributeData.IsTagged);

                // Update, delete or insert
                string query;
                if (toExists)
                {
                    if (attributeData.IsTagged == false || attributeData.DataState == DataState.Empty)
                    {
                        query = $"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateID = [TemplateID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                    else
                    {
                        query = $"UPDATE LS_AttributeTemplateValues SET SingleValue = [SingleValue:] WHERE TemplateID = [TemplateID:] AND AttributeID = [AttributeID:];";
                        p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Integer, boolValue));
                        p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                        p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    }
                }
                else
                {
                    if (attributeData.IsTagged == false || attributeData.DataState == DataState.Empty)
                    {
                        // No row exists and nothing is to be stored, so the transaction is ended
                        // before the early return.
                        this._dba.EndTransaction();
                        return;
                    }
                    
                    query = $"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:],[AttributeID:],[SingleValue:]);";
                    p = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    p.Add(new OleDatabaseCommandParameter("[TemplateId:]", global::System.Data.OleDb.OleDbType.Integer, templateId));
                    p.Add(new OleDatabaseCommandParameter("[AttributeID:]", global::System.Data.OleDb.OleDbType.Integer, attributeData.Id));
                    p.Add(new OleDatabaseCommandParameter("[SingleValue:]", global::System.Data.OleDb.OleDbType.Integer, boolValue));

                }

                _dba.ExecuteDBNonQuery(query, p);
                this._dba.EndTransaction();
            }
        }

        /// <summary>
        /// Assigns a template to an article.
        /// </summary>
        /// <param name="template">An AttributeTemplate instance.</param>
        /// <param name="articleId">The Id of the article to assign the attributes to</param>
        public void AssignTemplate(AttributeTemplate template, int articleId)
        {
            // Writes each template attribute onto the article through SaveAttributeData, each in
            // its own transaction. A template from LoadTemplate carries ConfirmedChange or Empty
            // but never Unchanged, so every attribute is applied, and an Empty numeric, range or
            // tagged entry deletes the value the article already had for that attribute.
            foreach (var attribute in template.Attributes)
            {
                this.SaveAttributeData(attribute, articleId);
            }
        }

        #endregion
    }
}
