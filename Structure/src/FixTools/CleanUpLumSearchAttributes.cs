/*
 * Migrates old luminaire-search attribute values stored in LS_AttributeValues into other
 * structures of the same product database. FixIssue opens one DBA connection and passes it through
 * three steps in a fixed order. First, attribute IDs 1099–1105 and 849–854 become NodeLink entries
 * to fixed classification node IDs. Second, the power supply attributes become Information rows of
 * type 59. Third, the AC/DC and voltage attributes become Information rows of type 60, each linked
 * to its article node through InformationLink. The first step deletes nothing, while the other two
 * delete each value row they have read.
 */
using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;

namespace Structure.FixTools
{
    /// <summary>
    /// Maps all values of the previously used attributes (from introduction of the attributes to version 3.8.3.1) correctly to intern classification nodes.
    /// Moves responsible requirements such as Installation System and Installation Modes to the luminaires as compatibility infos.
    /// </summary>
    internal class CleanUpLumSearchAttributes : IIssueFixer
    {
        /// <summary>
        /// Fixes the wrong values according to the Luminaires for optimizing search.
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">The path to database to update.</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // The connection opened here is shared by every helper below, and each helper receives
            // this DBA instance rather than opening its own, so all steps must run between
            // OpenDBConnection and CloseDBConnection.
            DBA productDatabaseAccess = new(pathToDatabaseToUpdate);
            productDatabaseAccess.OpenDBConnection();

            // Mapping runs first and only adds node links, so the LS_AttributeValues rows it reads
            // stay in place; the two move steps that follow delete the rows they read.
            MapOldLumSearchValues(productDatabaseAccess);
            MovePowerSupplyAttributesToInfoTable(productDatabaseAccess);
            MoveElectricCurrentAttributesToInfoTable(productDatabaseAccess);

            // Close the database.
            productDatabaseAccess.CloseDBConnection();
        }

        /// <summary>
        /// Checks whether an update is required or not.
        /// </summary>
        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
        }

        /// <summary>
        /// Maps old attribute values to the corresponding internal classification node. 
        /// </summary>
        /// <param name="dba">The database access.</param>
        private void MapOldLumSearchValues(DBA dba)
        {
            // DISTINCT yields each article node once even if it holds several shape values, so
            // MapShapesToDc, which reads all of that article's shape rows itself, runs at most
            // once per article.
            string sqlCommand = "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID IN (1099,1100,1101,1102,1103,1104,1105)";

            using (DataTable dataTable = dba.ExecuteDBQuery(sqlCommand, null, false))
            {
                // map shapes to DC
                foreach (DataRow articleNodeRow in dataTable.Rows)
                {
                    // A DBNull here makes Convert.ToInt32 throw, and the exception leaves FixIssue
                    // without reaching the later steps.
                    int articleNodeId = Convert.ToInt32(articleNodeRow["ArticleNodeId"]);

                    // Check whether for this article is already a DC node set, then do not change the node id!
                    if (!IsDcSet(dba, articleNodeId, NodeSubTypes.LightDistributionCurve))
                    {
                        // An existing light distribution curve link takes precedence, so the
                        // article keeps its current node and this step adds no second node of that
                        // subtype.
                        MapShapesToDc(dba, articleNodeId);
                    }
                    
                }
            }

            // The second pass repeats the same pattern for the adjustability attributes 849–854,
            // checked against the AdjustmentType subtype instead of LightDistributionCurve.
            sqlCommand = "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID IN (849,850,851,852,853,854)";

            using (DataTable articleNodeDataTable = dba.ExecuteDBQuery(sqlCommand, null, false))
            {
                // Map adjustability to DC
                foreach (DataRow articleNodeRow in articleNodeDataTable.Rows)
                {
                    int articleNodeId = Convert.ToInt32(articleNodeRow["ArticleNodeId"]);

                    if (!IsDcSet(dba, articleNodeId, NodeSubTypes.AdjustmentType))
                    {
                        // Unlike the shape mapping, this may add several links to one article, one
                        // for each adjustability value it holds.
                        MapAdjustabilityToDc(dba, articleNodeId);
                    }
                }
            }  
        }

        /// <summary>
        /// Moves the power supply attributes, functionalities like central or single battery to Luminaire as Informationlinks
        /// </summary>
        /// <param name="productDatabaseAccess">The product database access.</param>
        private void MovePowerSupplyAttributesToInfoTable(DBA productDatabaseAccess)
        {
            // The attributes are identified by replication ID rather than by AttributeID, and each
            // entry must also appear as a case in the switch below, or the content written for it
            // stays empty.
            List<string> attributesList = new List<string>();
            attributesList.Add("93bb104944544ba9a3c6fa5005ed1ad0");     // Powersupply central
            attributesList.Add("48a7143df8f341d59039b04b2ed10fc8");     // Powersupply single 1h battery time
            attributesList.Add("63119281b7344ddca6cbd8506ba37442");     // Powersupply single 3h battery time

            foreach (var attId in attributesList)
            {
                // Find all Powersupply attributes with and move it to infotable
                string sqlCommand = "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:]";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> attIdParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // The query returns the value rows of this one attribute across all articles, and
                // it runs once per listed replication ID.
                attIdParam.Add(new OleDatabaseCommandParameter("[ReplicationId:]", System.Data.OleDb.OleDbType.VarChar, attId));

                using (DataTable dataTable = productDatabaseAccess.ExecuteDBQuery(sqlCommand, attIdParam, false))
                {
                    foreach (DataRow lsValueRow in dataTable.Rows)
                    {
                        int articleNodeId = Convert.ToInt32(lsValueRow["ArticleNodeId"]);
                        // SingleValue is read as an integer flag: only 1 produces an Information
                        // entry, and for any other value (for example 0) the row is still deleted
                        // after the block, so it disappears without leaving any Information
                        // behind.
                        int attValue = Convert.ToInt32(lsValueRow["SingleValue"]);
                        int attributeId = Convert.ToInt32(lsValueRow["AttributeID"]);

                        if (attValue == 1)
                        {
                            string content = string.Empty;

                            // Content encodes the supply kind and, for a single battery, the
                            // battery time after a ';'; for example, the 3h attribute yields
                            // "Single;3h".
                            switch (attId)
                            {
                                case "93bb104944544ba9a3c6fa5005ed1ad0":     // Powersupply central
                                    content = "Central";
                                    break;
                                case "48a7143df8f341d59039b04b2ed10fc8":     // Powersupply single 1h battery time
                                    content = "Single;1h";
                                    break;
                                case "63119281b7344ddca6cbd8506ba37442":     // Powersupply single 3h battery time
                                    content = "Single;3h";
                                    break;
                                default:
                                    break;
                            }

                            // 59 is the InformationTypeId written for every power supply entry,
                            // while the electric current entries below use 60.
                            int infoTypeId = 59;
                            // The same new ID serves as the Information primary key and as the
                            // ChildID of the link below, so the two inserts must stay paired and
                            // in this order.
                            int newInformationId = productDatabaseAccess.GetNextFreeID("Information", false);

                            // The VALUES list is positional, so it relies on the Information
                            // table's column order: ID, InformationTypeId and Content go into the
                            // first, fourth and fifth columns, and the other three get the
                            // constants 1, 0 and 0.
                            string sqlInfoInsertCommand = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> infoInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            infoInsertParams.Add(new OleDatabaseCommandParameter("[ID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));
                            infoInsertParams.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", System.Data.OleDb.OleDbType.Integer, infoTypeId));
                            infoInsertParams.Add(new OleDatabaseCommandParameter("[Content:]", System.Data.OleDb.OleDbType.VarChar, content));

                            productDatabaseAccess.ExecuteDBNonQuery(sqlInfoInsertCommand, infoInsertParams, false);

                            // Link it
                            string sqlLinkCommand = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> linkInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            // The article node is the parent and the new Information row the
                            // child; every matching article gets its own Information row, and none
                            // are shared.
                            linkInsertParams.Add(new OleDatabaseCommandParameter("[ParentID:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));
                            linkInsertParams.Add(new OleDatabaseCommandParameter("[ChildID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));

                            productDatabaseAccess.ExecuteDBNonQuery(sqlLinkCommand, linkInsertParams, false);
                        }

                        // Delete Attributes Values
                        DeleteLumSearchAttributes(productDatabaseAccess, articleNodeId, attributeId);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the electric current attributes to infotable as luminaire link.
        /// </summary>
        /// <param name="productDatabaseAccess">The product database access.</param>
        private void MoveElectricCurrentAttributesToInfoTable(DBA productDatabaseAccess)
        {
            // Only AC and DC are iterated here; voltage is not listed but read per article inside
            // the loop.
            List<string> attributesList = [
                "f50a97bfcb194781a21b682e292d6ee0",     // AC
                "7078e301e24645488e8e28d04956b950",     // DC
            ];

            // Voltage rows are shared by AC and DC, so they are deleted after both passes.
            List<(int ArticleNodeId, int AttributeId)> voltageRowsToDelete = new List<(int ArticleNodeId, int AttributeId)>();

            // AC is processed fully before DC, so an article with both flags set gets two
            // Information rows, one per current type, each carrying the same voltage values.
            foreach (string attId in attributesList)
            {
                // First move AC and DC 
                string sqlACCommand = "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:]";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> attIdParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                attIdParam.Add(new OleDatabaseCommandParameter("[ReplicationId:]", System.Data.OleDb.OleDbType.VarChar, attId));

                using (DataTable dataTable = productDatabaseAccess.ExecuteDBQuery(sqlACCommand, attIdParam, false))
                {
                    foreach (DataRow lsValueRow in dataTable.Rows)
                    {
                        int articleNodeId = Convert.ToInt32(lsValueRow["ArticleNodeId"]);
                        int attValue = Convert.ToInt32(lsValueRow["SingleValue"]);
                        int attributeId = Convert.ToInt32(lsValueRow["AttributeID"]);

                        // The flag rule is the same as for the power supply: only a value of 1
                        // builds an entry, and in every case the AC or DC value row itself is
                        // deleted after this block.
                        if (attValue == 1)
                        {
                            // check for the voltage
                            string voltageReplicationId = "6eb6c2b34e7142909cf6a487cea8f87d"; // voltage
                            // Voltage rows are filtered to the current article; an article may
                            // have several, and all of them go into one content string.
                            string sqlVolCommand = "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:] AND LS_AttributeValues.ArticleNodeId = [ArticleNodeId:]";
                            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> volIdParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            volIdParam.Add(new OleDatabaseCommandParameter("[ReplicationId:]", System.Data.OleDb.OleDbType.VarChar, voltageReplicationId));
                            volIdParam.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));

                            using (DataTable dtVoltage = productDatabaseAccess.ExecuteDBQuery(sqlVolCommand, volIdParam, false))
                            {
                                // This is the prefix for each voltage value, chosen by which of
                                // the two attributes is being processed.
                                string currentType = string.Empty;

                                switch (attId)
                                {
                                    case "f50a97bfcb194781a21b682e292d6ee0":     // AC is set
                                        currentType = "AC";
                                        break;
                                    case "7078e301e24645488e8e28d04956b950":     // DC is set
                                        currentType = "DC";
                                        break;
                                    default:
                                        break;
                                }

                                string content = string.Empty;

                                foreach (DataRow voltageRow in dtVoltage.Rows)
                                {
                                    // Each voltage becomes prefix plus value plus ';'; for
                                    // example, AC with voltage values 230 and 110 gives
                                    // "AC230;AC110;" before the trailing ';' is trimmed, and a
                                    // DBNull value converts to an empty string, giving "AC;".
                                    content = content + currentType + voltageRow["SingleValue"]?.ToString() + ";";
                                }

                                // Remove last semi colon
                                content = content.TrimEnd(';');

                                // With no voltage rows the loop adds nothing, so the entry falls
                                // back to the bare type, for example "DC".
                                if (string.IsNullOrWhiteSpace(content))
                                {
                                    content = currentType;
                                }

                                // The Information and InformationLink inserts follow the same
                                // sequence as the power supply step, with type 60 for electric
                                // current.
                                int infoTypeId = 60;
                                int newInformationId = productDatabaseAccess.GetNextFreeID("Information", false);

                                string sqlInfoInsertCommand = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> infoInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                                infoInsertParams.Add(new OleDatabaseCommandParameter("[ID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));
                                infoInsertParams.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", System.Data.OleDb.OleDbType.Integer, infoTypeId));
                                infoInsertParams.Add(new OleDatabaseCommandParameter("[Content:]", System.Data.OleDb.OleDbType.VarChar, content));

                                productDatabaseAccess.ExecuteDBNonQuery(sqlInfoInsertCommand, infoInsertParams, false);

                                // Link it
                                string sqlLinkCommand = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> linkInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                                linkInsertParams.Add(new OleDatabaseCommandParameter("[ParentID:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));
                                linkInsertParams.Add(new OleDatabaseCommandParameter("[ChildID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));

                                productDatabaseAccess.ExecuteDBNonQuery(sqlLinkCommand, linkInsertParams, false);

                                // Delete Attributes Values
                                if (dtVoltage.Rows.Count > 0)
                                {
                                    // Only the AttributeID of the first voltage row is recorded.
                                    // If these rows were deleted here, an article flagged for both
                                    // AC and DC would get only a bare "DC" entry in the second
                                    // pass.
                                    int attIdv = Convert.ToInt32(dtVoltage.Rows[0]["AttributeID"]);
                                    voltageRowsToDelete.Add((articleNodeId, attIdv));
                                }
                            }
                        }

                        // Delete Attributes Values
                        DeleteLumSearchAttributes(productDatabaseAccess, articleNodeId, attributeId);
                    }
                }
            }

            // The queue can hold the same pair twice when an article had both AC and DC set, in
            // which case the second delete matches no rows.
            foreach (var voltageRow in voltageRowsToDelete)
            {
                DeleteLumSearchAttributes(productDatabaseAccess, voltageRow.ArticleNodeId, voltageRow.AttributeId);
            }

            // previously, there where only 1 attribute for voltage and this attribute is appended to both electric current nodes. Unfortunately, currently no way to distinguish between both values.
            int aId = 1286;
            // Attribute 1286 is handled separately: each article that holds it gets one type-60
            // entry whose values are prefixed with "--" instead of a current type.
            string sqlVolHCommand = "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID = [ValuesAttributeId:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> vollIdParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            vollIdParam.Add(new OleDatabaseCommandParameter("[ValuesAttributeId:]", System.Data.OleDb.OleDbType.VarChar, aId));

            using (DataTable dtHVoltage = productDatabaseAccess.ExecuteDBQuery(sqlVolHCommand, vollIdParam, false))
            {
                foreach (DataRow articleRow in dtHVoltage.Rows)
                {
                    // All of this article's 1286 rows are read again, so several values are joined
                    // into one entry; for example, 12 and 24 give "--12;--24".
                    int articleNodeId = Convert.ToInt32(articleRow["ArticleNodeId"]);
                    string sqlHVCommand = "SELECT LS_AttributeValues.SingleValue, LS_AttributeValues.AttributeID FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID = [ValuesAttributeId:] AND LS_AttributeValues.ArticleNodeId = [ArticleNodeId:]";
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sdfParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    sdfParam.Add(new OleDatabaseCommandParameter("[ValuesAttributeId:]", System.Data.OleDb.OleDbType.VarChar, aId));
                    sdfParam.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.VarChar, articleNodeId));

                    using (DataTable dtVoltage = productDatabaseAccess.ExecuteDBQuery(sqlHVCommand, sdfParam, false))
                    {
                        string currentType = "--";
                        string content = string.Empty;
                        foreach (DataRow voltageRow in dtVoltage.Rows)
                        {
                            content = content + currentType + voltageRow["SingleValue"]?.ToString() + ";";
                        }

                        // Remove last semi colon
                        content = content.TrimEnd(';');

                        // The fallback only applies when no rows come back; a blank value still
                        // yields "--" from the loop, because the prefix is always added.
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            content = currentType;
                        }

                        int infoTypeId = 60;
                        int newInformationId = productDatabaseAccess.GetNextFreeID("Information", false);

                        string sqlInfoInsertCommand = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> infoInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        infoInsertParams.Add(new OleDatabaseCommandParameter("[ID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));
                        infoInsertParams.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", System.Data.OleDb.OleDbType.Integer, infoTypeId));
                        infoInsertParams.Add(new OleDatabaseCommandParameter("[Content:]", System.Data.OleDb.OleDbType.VarChar, content));

                        productDatabaseAccess.ExecuteDBNonQuery(sqlInfoInsertCommand, infoInsertParams, false);

                        // Link it
                        string sqlLinkCommand = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> linkInsertParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        linkInsertParams.Add(new OleDatabaseCommandParameter("[ParentID:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));
                        linkInsertParams.Add(new OleDatabaseCommandParameter("[ChildID:]", System.Data.OleDb.OleDbType.Integer, newInformationId));

                        productDatabaseAccess.ExecuteDBNonQuery(sqlLinkCommand, linkInsertParams, false);

                        // Delete Attributes Values
                        if (dtVoltage.Rows.Count > 0)
                        {
                            // No other step reads these rows, so they are deleted right away
                            // instead of being queued.
                            int attIdv = Convert.ToInt32(dtVoltage.Rows[0]["AttributeID"]);
                            DeleteLumSearchAttributes(productDatabaseAccess, articleNodeId, attIdv);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Checks whether a DC is already related to a luminaire
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="articleNodeId">The article node identifier.</param>
        /// <param name="nodeSubTypeOfDc">The node sub type of DC.</param>
        /// <returns></returns>
        private bool IsDcSet(DBA dba, int articleNodeId, NodeSubTypes nodeSubTypeOfDc)
        {
            // Node type 20 is fixed here, and only the subtype varies between the shape check and
            // the adjustability check.
            int lumNodeTypeId = 20; // 20 luminaires

            // The result is true when the article already has any NodeLink to a node of this type
            // and subtype, regardless of which node it is.
            string selectCommand = "SELECT * FROM NodeLink WHERE ChildID IN (SELECT ID FROM Node WHERE NodeTypeID = [NodeType:] AND NodeSubTypeID = [NodeSubType:]) AND ParentID = [ArticleNodeId:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[NodeType:]", System.Data.OleDb.OleDbType.Integer, lumNodeTypeId));
            parameters.Add(new OleDatabaseCommandParameter("[NodeSubType:]", System.Data.OleDb.OleDbType.Integer, nodeSubTypeOfDc));
            parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));

            using (DataTable dataTable = dba.ExecuteDBQuery(selectCommand, parameters, false))
            {
                if (dataTable.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Maps shapes (light distribution) to dc.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="articleNodeId">The article node identifier.</param>
        private void MapShapesToDc(DBA dba, int articleNodeId)
        {
            string selectCommand = "SELECT * FROM LS_AttributeValues WHERE LS_AttributeValues.ArticleNodeId = [ArticleNodeId:] AND LS_AttributeValues.AttributeID IN (1099,1100,1101,1102,1103,1104,1105)";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));

            using (DataTable dataTable = dba.ExecuteDBQuery(selectCommand, parameters, false))
            {
                int newNodeId = 0;
                int activeRow = 0;
                // The caller only passes articles found with these attribute IDs, so at least one
                // row is expected. When the first row is data-mined and a second exists, the
                // second is used; a single row is used even if data-mined, and rows beyond the
                // second are never considered. For example, rows 1103 (data-mined) and 1101 give
                // activeRow 1 and node 50.
                if (dataTable.Rows.Count > 1 && Convert.ToInt16(dataTable.Rows[0]["IsDataMined"]) == 1)
                {
                    // Select the non-datamined row
                    activeRow = 1;
                }
                
                // 1099 and 1105 map to no node, so articles holding only those values get no link,
                // while, for example, 1104 links to node 51.
                switch (Convert.ToInt32(dataTable.Rows[activeRow]["AttributeID"]))
                {
                    case 1100: // "Electrostatic"
                        newNodeId = 52;
                        break;
                    case 1101: // "Uniformly Luminous"
                        newNodeId = 50;
                        break;
                    case 1102: // "Town Planning"
                        newNodeId = 54;
                        break;
                    case 1103: // "Symmetric"
                        newNodeId = 53;
                        break;
                    case 1104: // "Asymmetric"
                        newNodeId = 51;
                        break;
                    case 1099: // "Linear"
                    case 1105: // "Cartesian"
                    default:
                        break;
                }

                // In case there is a long entry for a value that does not exist anymore, skip the insert
                if (newNodeId != 0)
                {
                    // Any exception from CreateLink is caught and discarded, so one failed link
                    // does not stop the remaining articles from being processed.
                    try
                    {
                        dba.CreateLink(articleNodeId, TableNames.Node, newNodeId, TableNames.Node, 0);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Maps adjustability to dc.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="articleNodeId">The article node identifier.</param>
        private void MapAdjustabilityToDc(DBA dba, int articleNodeId)
        {
            // Every row returned here is mapped, unlike the shape mapping, which picks a single
            // row.
            string selectCommand = "SELECT * FROM LS_AttributeValues WHERE LS_AttributeValues.ArticleNodeId = [ArticleNodeId:] AND LS_AttributeValues.AttributeID IN (849,850,851,852,853,854)";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));

            using (DataTable dataTable = dba.ExecuteDBQuery(selectCommand, parameters, false))
            {
                // map shapes to DC
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // The value is reset for each row, so an unmapped AttributeID cannot reuse the
                    // previous row's node.
                    int newNodeId = 0;
                    switch (Convert.ToInt32(dataTable.Rows[i]["AttributeID"])) // Attribut ID to get right DC value
                    {
                        case 849: // adjustable through electrical voltage
                            newNodeId = 32; // 32 = ElectricalVoltage
                            break;
                        case 850: // mechanically adjustable
                            newNodeId = 27; // 27 = Mechanically
                            break;
                        case 851: // adjustable by light control protocol
                            newNodeId = 31; // 31 = LightControlProtocol
                            break;
                        case 852: // adjustable through light sources with preset static color temperature
                            newNodeId = 33; // 33 = LightSourcesStaticColorTemperature
                            break;
                        case 853: // adjustable through selectable light sources
                            newNodeId = 28; // 28 = SelectableLightSources
                            break;
                        case 854: // Is not fixed
                            newNodeId = 29; //29 = "not fixed"
                            break;
                        default:
                            break;
                    }

                    // In case there is a long entry for a value that does not exist anymore, skip the insert
                    if (newNodeId != 0)
                    {
                        // As in the shape mapping, a failing CreateLink is ignored and the loop
                        // continues with the next row.
                        try
                        {
                            dba.CreateLink(articleNodeId, TableNames.Node, newNodeId, TableNames.Node, 0);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the lum search attributes from database.
        /// </summary>
        /// <param name="productDatabaseAccess">The product database access.</param>
        /// <param name="articleNodeId">The article node identifier.</param>
        /// <param name="attributeId">The attribute identifier.</param>
        private void DeleteLumSearchAttributes(DBA productDatabaseAccess, int articleNodeId, int attributeId)
        {
            // Delete it from LSAtt and LSAttVal
            string delSqlCommand = "DELETE FROM LS_AttributeValues WHERE ArticleNodeID=[ArticleNodeId:] AND AttributeID=[AttributeId:]";
            // The delete matches on the article node and attribute pair, so other articles' values
            // and this article's other attributes stay; calling it again for the same pair removes
            // nothing further.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> delSqlParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            delSqlParam.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", System.Data.OleDb.OleDbType.Integer, articleNodeId));
            delSqlParam.Add(new OleDatabaseCommandParameter("[AttributeId:]", System.Data.OleDb.OleDbType.Integer, attributeId));

            productDatabaseAccess.ExecuteDBNonQuery(delSqlCommand, delSqlParam, false);
        }
    }
}
