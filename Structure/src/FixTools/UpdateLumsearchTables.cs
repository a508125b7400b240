/*
 * Rebuilds the LumSearch attribute tables of a product database from a template database while
 * keeping existing attribute values tied to the right attributes. FixIssue opens one product
 * connection and runs the steps in a fixed order. First it records the ReplicationID of the
 * attribute behind each LS_AttributeValues row. Then it drops and recreates the definition tables
 * and copies groups and attributes, with their texts, from the template. Next it rewrites each
 * value's AttributeID to the ID that now carries the same ReplicationID, and it finally ensures an
 * index on ArticleNodeID. The ReplicationIDs must be read before the drop, because afterwards the
 * old LS_Attribute rows are gone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dial.Data.OleDatabases;
using System.Data.OleDb;

namespace Structure.FixTools
{
    internal class UpdateLumsearchTables : IIssueFixer
    {
        /// <summary>
        /// Shared with the caller; several steps add an ErrorItem here instead of letting the
        /// exception escape.
        /// </summary>
        private readonly List<ErrorItem> _errors;
        /// <summary>
        /// Source database whose LS_AttributeGroup and LS_Attribute contents, with their texts, are
        /// copied into the product database.
        /// </summary>
        private readonly string _pathToTemplateDatabase;

        public UpdateLumsearchTables(string pathToTemplateDatabase, List<ErrorItem> errors)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // This one open connection is passed to every step; the template database gets its own
            // connection inside FillLumSearchTables.
            var productDba = new DBA(pathToDatabaseToUpdate);
            productDba.OpenDBConnection();
            List<Tuple<int, int, string>> lsAttributeValues;
            ReadOldLsAttributeValues(productDba, out lsAttributeValues);
            CreateLumSearchTables(productDba);
            FillLumSearchTables(productDba, _pathToTemplateDatabase);
            // The lookup inside MapLsAttributeValues depends on LS_Attribute having been refilled
            // by the step just before it.
            MapLsAttributeValues(productDba, lsAttributeValues);
            SetIndexForLumsearchValues(productDba);
            productDba.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            // Runs when the previous database version is 22 or lower.
            return 22 >= Helper.PreviousDatabaseVersion;
        }

        /// <summary>
        /// Used to give attribute valuesWith set value old id and "ReplicationId" of coresponding attribute
        /// </summary>
        /// <returns>
        /// List of "ArticleNodeId", "AttributeId", "ReplicationId" tuples
        /// </returns>
        private void ReadOldLsAttributeValues(DBA productDba, out List<Tuple<int, int, String>> lsAttributeValues)
        {
            // Tuples collected before an exception are still handed back through the out
            // parameter.
            var result = new List<Tuple<int, int, String>>();
            try
            {
                string queryText;
                // Only ArticleNodeID and AttributeID are read; the value columns stay in the table
                // and are not touched by this migration.
                using (var attributeValues = productDba.ExecuteDBQuery("SELECT ArticleNodeID, AttributeID FROM LS_AttributeValues;"))
                {
                    foreach (DataRow dr in attributeValues.Rows)
                    {
                        var articleId = Convert.ToInt32(dr[0]);
                        var attributeId = Convert.ToInt32(dr[1]);

                        queryText = "SELECT ReplicationID FROM LS_Attribute WHERE AttributeID = [AttributeID:];";
                        var qParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        qParameters.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                        // An attribute missing from LS_Attribute yields no row, so its values get
                        // no tuple and keep their old AttributeID; when several rows match, the
                        // first ReplicationID is used.
                        using (var attributes = productDba.ExecuteDBQuery(queryText, qParameters))
                        {
                            if (attributes.Rows.Count > 0)
                            {
                                var repId = attributes.Rows[0][0].ToString();
                                result.Add(new Tuple<int, int, String>(articleId, attributeId, repId));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in ReadOldLsAttributeValues()."));
            }
            lsAttributeValues = result;
        }

        private void CreateLumSearchTables(DBA dba)
        {
            try
            {
                var list = new List<string>();
                // Restriction slot 3 is the table type, so only user tables are listed; column 2
                // of each returned row is the table name.
                var dt = ((OleDbConnection)dba.OleDbConnection).GetSchema("Tables", new string[] { null, null, null, "TABLE" });
                list.AddRange(dt.Rows.Cast<DataRow>().Select(row => row.ItemArray[2].ToString()));

                // Each definition table is dropped only when present, so a database that lacks
                // some of them does not fail on DROP.
                if (list.Contains("LS_Attribute"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_Attribute;");
                if (list.Contains("LS_AttributeText"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeText;");
                if (list.Contains("LS_AttributeGroup"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeGroup;");
                if (list.Contains("LS_AttributeGroupText"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeGroupText;");
                if (list.Contains("LS_AttributeTemplate"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeTemplate;");
                if (list.Contains("LS_AttributeTemplateValues"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeTemplateValues;");

                // Counter is the Jet auto-number type, so LS_AttributeTemplate gets generated
                // TemplateIDs; the other ID columns are plain Long and receive explicit values
                // later.
                dba.ExecuteDBNonQuery("CREATE TABLE LS_Attribute (AttributeID Long, AttributeGroupId Long, ReplicationId VarChar(255), InternalName VarChar(255), ParentId Long, AttributeType Long, DataMiningKeywords VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeText (AttributeID Long, LanguageID Long, DisplayName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeGroup (AttributeGroupID Long, ReplicationId VarChar(255), InternalName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeGroupText (AttributeGroupID Long, LanguageID Long, DisplayName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeTemplate (TemplateID Counter, Name VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeTemplateValues (TemplateId Long, AttributeID Long, TextValue Text, MinValue Double, MaxValue Double, SingleValue Double);");

                // LS_AttributeValues holds per-article data and is never dropped here; it is
                // created only when missing, and then already with all columns.
                if (!list.Contains("LS_AttributeValues"))
                {
                    dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeValues (ArticleNodeId Long, AttributeID Long, TextValue Text, MinValue Double, MaxValue Double, SingleValue Double, DataState Long, IsDataMined Long, DataMinerVersion Long);");
                }
                // Add columns if needed
                try
                {
                    // The select throws when a queried column is missing, and that exception
                    // triggers the ALTER that adds both columns; the empty using block only
                    // disposes the result.
                    using (dba.ExecuteDBQuery("SELECT IsDataMined, DataMinerVersion FROM LS_AttributeValues;")){}
                }
                catch (Exception)
                {
                    dba.ExecuteDBNonQuery("ALTER TABLE LS_AttributeValues ADD IsDataMined long, DataMinerVersion long;");
                }                
            }
            catch (Exception exc)
            {
                _errors.Add(new ErrorItem(exc, "Exception occured in CreateLumSearchTables()."));
            }
        }

        private void FillLumSearchTables(DBA productDba, string templateDatabase)
        {
            //Copying data from template db to product db

            //table1 = LS_AttributeGroup
            //table2 = LS_AttributeGroupText

            var templateDba = new DBA(templateDatabase);
            // The template connection is closed in finally, even when copying throws.
            templateDba.OpenDBConnection();

            try
            {
                // Groups are copied before attributes, and both keep the IDs of the template rows
                // as they are.
                UpdateLsGroupsTable(productDba, templateDba);
                UpdateLsAttributesTable(productDba, templateDba);
            }
            catch (Exception exc)
            {
                _errors.Add(new ErrorItem(exc, "Exception occured in FillLumSearchTables()."));
            }
            finally
            {
                templateDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Creates LS_AttributeGroup and LS_AttributeGroupText tables with information taken from templateDba
        /// </summary>
        /// <param name="productDatabaseAccess"></param>
        /// <param name="templateDba"></param>
        private void UpdateLsGroupsTable(DBA productDatabaseAccess, DBA templateDba)
        {
            var repIds = new List<string>();
            try
            {
                // Copy data from changemanager template database (to which changemanager template db data is copied)
                string query = "SELECT * FROM LS_AttributeGroup";
                // The same query text runs against both databases before it is reassigned inside
                // the loop.
                using (var attributeGroups = templateDba.ExecuteDBQuery(query))
                {
                    // Get attributes which are already copied from changemanager template db
                    using (var existingAttributeGroups = productDatabaseAccess.ExecuteDBQuery(query))
                    {
                        foreach (DataRow dr in existingAttributeGroups.Rows)
                        {
                            // Save data to know which attributes are already copied from changemanager template db compare to which changemanager template db is copied
                            repIds.Add(Convert.ToString(dr["ReplicationID"]));
                        }

                        // Copy all new attributes which is not already copied to changemanager database
                        foreach (DataRow dr in attributeGroups.Rows)
                        {
                            // Insert LS_AttributeGroup table data
                            query = "INSERT INTO LS_AttributeGroup (AttributeGroupID, ReplicationID, InternalName) VALUES ([AttributeGroupID:], [ReplicationID:], [InternalName:]);";

                            // Every template group row is inserted with its template
                            // AttributeGroupID, ReplicationID and InternalName; in FixIssue's
                            // order the product table has just been recreated and starts empty.
                            var qParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            qParameters.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, dr["AttributeGroupID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, dr["ReplicationID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, dr["InternalName"]));

                            productDatabaseAccess.ExecuteDBNonQuery(query, qParameters);
                            // Now get LS_AttributeGroupText table data for that LS_AttributeGroup
                            query = "SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID = [AttributeGroupId:];";

                            // Match every attribute group text in old template database with new template database 
                            string insertQueryText = "INSERT INTO LS_AttributeGroupText (AttributeGroupID, LanguageID, DisplayName) VALUES ([AttributeGroupID:], [LanguageID:], [DisplayName:]);";
                            var qParametersForText = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            qParametersForText.Add(new OleDatabaseCommandParameter("[AttributeGroupId:]", OleDbType.Integer, dr["AttributeGroupID"]));
                            // Texts are fetched from the template per group, and each text row is
                            // inserted with its own group ID, language and display name, one
                            // insert per language.
                            using (var attGroupText = templateDba.ExecuteDBQuery(query, qParametersForText))
                            {
                                foreach (DataRow drAgt in attGroupText.Rows)
                                {
                                    var qParametersInsertText = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, drAgt["AttributeGroupID"]));
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, drAgt["LanguageID"]));
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, drAgt["DisplayName"]));
                                    productDatabaseAccess.ExecuteDBNonQuery(insertQueryText, qParametersInsertText);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates LS_Attribute and LS_AttributeText tables with information taken from templateDba
        /// </summary>
        /// <param name="productDatabaseAccess"></param>
        /// <param name="templateDba"></param>
        private void UpdateLsAttributesTable(DBA productDatabaseAccess, DBA templateDba)
        {
            var repIds = new List<string>();
            try
            {
                // Copy data from changemanager template database (to which changemanager template db data is copied)
                string query = "SELECT * FROM LS_Attribute;";
                string insertQueryText = "INSERT INTO LS_Attribute (AttributeID, AttributeGroupID, ReplicationID, InternalName, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeID:], [AttributeGroupID:], [ReplicationID:], [InternalName:], [ParentID:], [AttributeType:], [DataMiningKeywords:]);";
                // Like the group copy, this reads the same query from both databases and then
                // inserts every template attribute together with its texts.
                using (var attributes = templateDba.ExecuteDBQuery(query))
                {
                    // Get attributes which are already copied from changemanager template db
                    using (var existing = productDatabaseAccess.ExecuteDBQuery(query))
                    {
                        foreach (DataRow dr in existing.Rows)
                        {
                            // Save data to know which attributes are already copied from changemanager template db compare to which changemanager template db is copied
                            repIds.Add(Convert.ToString(dr["ReplicationID"]));
                        }

                        // Copy all new attributes which is not already copied to changemanager database
                        foreach (DataRow dr in attributes.Rows)
                        {
                            // Insert LS_Attribute data
                            var qParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            qParameters.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, dr["AttributeID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, dr["AttributeGroupID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, dr["ReplicationID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, dr["InternalName"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, dr["ParentID"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.Integer, dr["AttributeType"]));
                            qParameters.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarWChar, dr["DataMiningKeywords"]));
                            productDatabaseAccess.ExecuteDBNonQuery(insertQueryText, qParameters);

                            // Insert LS_AttributeText data
                            int attributeId = Convert.ToInt32(dr["AttributeID"]);
                            // AttributeID is converted once and reused for the text lookup and for
                            // each text insert.
                            query = "SELECT * FROM LS_AttributeText WHERE AttributeID = [AttributeId:];";
                            var qParametersAttributeText = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            qParametersAttributeText.Add(new OleDatabaseCommandParameter("[AttributeId:]", OleDbType.Integer, attributeId));
                            using (var attText = templateDba.ExecuteDBQuery(query, qParametersAttributeText))
                            {
                                // The column order here differs from the table definition, which
                                // has no effect because the columns are named.
                                string insText = "INSERT INTO LS_AttributeText (AttributeID, DisplayName, LanguageID) VALUES ([AttributeID:], [DisplayName:], [LanguageID:]);";
                                // Match every attribute text in old template database with new template database 
                                foreach (DataRow drAs in attText.Rows)
                                {
                                    var qParametersInsertText = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, drAs["DisplayName"]));
                                    qParametersInsertText.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, drAs["LanguageID"]));
                                    productDatabaseAccess.ExecuteDBNonQuery(insText, qParametersInsertText);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each update is narrowed to one article and one old attribute ID, so values of the same
        /// attribute on other articles are handled by their own tuples.
        /// </summary>
        private void MapLsAttributeValues(DBA productDba, List<Tuple<int, int, String>> lsAttributeValues)
        {
            try
            {
                // Example: a value row for article 10 with old attribute 3, whose ReplicationID
                // now belongs to attribute 5, is set to -6 below.
                foreach (var tuple in lsAttributeValues)
                {
                    var articleId = tuple.Item1;
                    var oldAttributeId = tuple.Item2;
                    var replicationId = tuple.Item3;
                    string queryText = "SELECT AttributeID FROM LS_Attribute WHERE ReplicationID = [ReplicationID:];";
                    var qParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    qParameters.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, replicationId));
                    using (var attributes = productDba.ExecuteDBQuery(queryText, qParameters))
                    {
                        // With no attribute holding this ReplicationID, the row keeps its old ID;
                        // when several do, the first one wins.
                        if (attributes.Rows.Count > 0)
                        {
                            var newAttributeId = Convert.ToInt32(attributes.Rows[0][0]);
                            // Rows whose ID is unchanged are skipped, so they are never negated
                            // and the final update leaves them alone.
                            if (newAttributeId != oldAttributeId)
                            {
                                queryText = "UPDATE LS_AttributeValues SET AttributeID = [NewAttributeId:] WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [OldAttributeID:];";
                                var qParametersAttributeValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                                // The new ID is stored as a negative marker first so that later tuples
                                // do not match rows already moved; the markers are resolved below.
                                qParametersAttributeValues.Add(new OleDatabaseCommandParameter("[NewAttributeId:]", OleDbType.Integer, -newAttributeId - 1));
                                qParametersAttributeValues.Add(new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleId));
                                qParametersAttributeValues.Add(new OleDatabaseCommandParameter("[OldAttributeID:]", OleDbType.Integer, oldAttributeId));
                                productDba.ExecuteDBNonQuery(queryText, qParametersAttributeValues);
                            }
                        }
                    }
                }
                // Turns each marker back: -6 becomes -(-6) - 1 = 5, and the extra 1 lets ID 0 be
                // marked as -1, since -0 would not be below zero. Any row that already held a
                // negative AttributeID before this step is flipped the same way.
                productDba.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET AttributeID = -AttributeID - 1 WHERE AttributeID < 0;");
            }
            catch (Exception exc)
            {
                _errors.Add(new ErrorItem(exc, "Exception occured in MapLsAttributeValues()."));
            }
        }

        /// <summary>
        /// Sets index for attribute values to increase performance.
        /// </summary>
        private bool SetIndexForLumsearchValues(DBA productDatabaseAccess)
        {
            // True when the index already existed or when the create call returns a positive
            // count; false when an exception occurs.
            var result = false;
            try
            {
                // Uses the product connection FixIssue already opened; no open or close happens in
                // this check.
                if (!CheckIfIndexExists(productDatabaseAccess, "ArticleNodeID", "LS_AttributeValues"))
                {
                    var createIndex = "CREATE INDEX ArticleNodeID ON LS_AttributeValues (ArticleNodeID);";
                    result = 0 < productDatabaseAccess.ExecuteDBNonQuery(createIndex);
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        private bool CheckIfIndexExists(DBA productDatabaseAccess, string indexName, string tableName)
        {
            // Slot 2 restricts the index name and slot 4 the table name in the OLE DB Indexes
            // schema; the null slots match anything.
            var restrictions = new string[5];
            restrictions[2] = indexName;
            restrictions[4] = tableName;

            var allIndexes = ((OleDbConnection)productDatabaseAccess.OleDbConnection).GetSchema("Indexes", restrictions);
            return allIndexes.Rows.Count > 0;
        }
    }
}
