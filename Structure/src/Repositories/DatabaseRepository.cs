/*
 * Performs database-wide maintenance: a key/value table _DatabaseStatus, a structure check,
 * PostgreSQL login role management and the wiping of non-master tables. CheckDBStructure starts at
 * node 1 and walks the NodeLink child rows depth first through GetChildren. It mirrors them as
 * TreeNodes whose Tag holds a NodeInfo with the ancestor chain. Each node is tested for child
 * count, allowed parent/child types, cycles and nesting of languages and countries, and every
 * failed test adds one to a shared error count. The fields m_NoArticles and m_ProcessedArticles
 * carry progress between the recursive calls and are reset at the start of each check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows.Forms;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    #region #REGION20:CLASS_DatabaseRepository

    internal class DatabaseRepository : DataRepository
    {
        /// <summary>
        /// Total number of article nodes, counted at the start of a check and used as the divisor
        /// for the progress percentage.
        /// </summary>
        private int m_NoArticles;
        /// <summary>
        /// Article nodes visited so far in the current check; the numerator of the progress
        /// percentage.
        /// </summary>
        private int m_ProcessedArticles;

        public DatabaseRepository(DBI dbi)
            : base(dbi)
        {
        }

        #region #REGION20:METHODS_PUBLIC

        /// <summary>
        /// Upsert by select-then-write, keeping one row per property: the row is updated when
        /// present and inserted otherwise. The two steps are separate statements, so the row count
        /// seen by the select decides which one runs.
        /// </summary>
        public void SetDataBaseStatus(string property, string value, bool transaction)
        {
            #region Checking whether a row exists or not
            var query = "SELECT [Property], [Value] FROM [_DatabaseStatus] WHERE [Property]=[Property:]";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var parameter = new OleDatabaseCommandParameter("Property", System.Data.OleDb.OleDbType.VarWChar, property);
            parameters.Add(parameter);
            #endregion

            using (var infos = ExecuteDBQuery(query, parameters, transaction))
            {
                if (infos.Rows.Count > 0)
                {
                    // Parameters are added in the order their placeholders appear in this
                    // statement: Value, then Property.
                    query = "UPDATE [_DatabaseStatus] SET [Value]=[Value:] WHERE [Property]=[Property:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameter = new OleDatabaseCommandParameter("Value", System.Data.OleDb.OleDbType.VarWChar, value);
                    var parameter1 = new OleDatabaseCommandParameter("Property", System.Data.OleDb.OleDbType.VarWChar, property);
                    parameters.Add(parameter);
                    parameters.Add(parameter1);
                    ExecuteDBNonQuery(query, parameters, transaction);
                }
                else
                {
                    // Here the order is Property, then Value, matching the placeholders of the
                    // INSERT.
                    query = "INSERT INTO [_DatabaseStatus] ([Property], [Value]) VALUES ([Property:],[Value:])";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameter = new OleDatabaseCommandParameter("Property", System.Data.OleDb.OleDbType.VarWChar, property);
                    var parameter1 = new OleDatabaseCommandParameter("Value", System.Data.OleDb.OleDbType.VarWChar, value);
                    parameters.Add(parameter);
                    parameters.Add(parameter1);

                    ExecuteDBNonQuery(query, parameters, transaction);
                }
            }
        }

        /// <summary>
        /// Returns null both when the property has no row and when its Value is DBNull.
        /// </summary>
        public string GetDatabaseStatus(string property, bool transaction)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var parameter = new OleDatabaseCommandParameter("Property", System.Data.OleDb.OleDbType.VarWChar, property);
            parameters.Add(parameter);
            using (var dataTable = ExecuteDBQuery("SELECT [Property], [Value] FROM [_DatabaseStatus] WHERE [Property]=[Property:]", parameters, transaction))
            {
                if (dataTable.Rows.Count > 0 && dataTable.Rows[0]["Value"] != DBNull.Value)
                {
                    return (string)dataTable.Rows[0]["Value"];
                }
            }
            return null;
        }

        /// <summary>
        /// Reports progress to the worker and honours cancellation. The article count is taken
        /// before the connection state is checked. The returned CheckInfo carries the verdict and a
        /// German message.
        /// </summary>
        public CheckInfo CheckDBStructure(BackgroundWorker worker, DoWorkEventArgs e)
        {
            //Prüft die Datenbank auf zulässigen Aufbau

            var repo = Locator.Resolve<StructureRepository>();

            this.m_ProcessedArticles = 0;
            this.m_NoArticles = repo.GetNoNodesByType(StructureEnums.NodeTypes.Article, false);

            var checkInfo = new CheckInfo();
            checkInfo.Name = "DB Struktur Check";

            //---prüfen Datenbank geöffnet
            if (this._dbi.State == ConnectionState.Open)
            {
                //---prüfen ob die Top-Knoten "Assigned" und "NotAssigned" vorhanden sind
                var query = "SELECT DISTINCT Node.[ID], Node.[Label] FROM ([Node] INNER JOIN NodeType ON Node.NodeTypeID = NodeType.ID )"
                          + "WHERE (Node.[ID] = 1 AND Node.[Label] = \"Assigned\" AND NodeType.[Label] = \"Assigned\") OR (Node.[ID] = 0 AND Node.[Label] = \"NotAssigned\" AND NodeType.[Label] = \"NotAssigned\")";


                // Exactly two rows come back only when node 1 is labelled Assigned with node type
                // Assigned and node 0 is labelled NotAssigned with node type NotAssigned. A
                // missing or mislabelled node changes the count.
                using (var dataTable = ExecuteDBQuery(query, null, false))
                {
                    //---Anzahl der Zeilen ermitteln
                    var noRows = dataTable.Rows.Count;

                    if (noRows != 2)
                    {
                        checkInfo.Result = false;
                        checkInfo.Message = "Assigned- und/oder NotAssigned-Knoten fehlen oder sind fehlerhaft!";
                        // Progress jumps to 100 because the tree walk is skipped.
                        worker.ReportProgress(100);
                    }
                    else
                    {
                        var errors = 0;
                        //---nur den "Assigned" Top-Knoten weiterbearbeiten, "NotAssigned" wird ignoriert
                        query = "SELECT DISTINCT TOP 50 [ID], [Label] FROM [Node] WHERE [ID] = 1";

                        // Only node 1 is walked, so node 0 and anything below it is never checked.
                        using (var dataTable2 = ExecuteDBQuery(query, null, false))
                        {

                            //---Anzahl der Zeilen ermitteln
                            noRows = dataTable2.Rows.Count;

                            // Nodes sind die Wurzeln
                            for (var rowIndex = 0; rowIndex < noRows; rowIndex++)
                            {
                                // A cancelled check breaks out and sets e.Cancel. The verdict
                                // below is still written from the errors counted up to that point.
                                if (worker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    break;
                                }

                                //---Werte zum Node holen
                                var nodeID = Convert.ToInt32(dataTable2.Rows[rowIndex]["ID"]);
                                var nodeLabel = (string)dataTable2.Rows[rowIndex]["Label"];

                                //Knoten erzeugen für die TreeView
                                var tvNode = new TreeNode(nodeLabel);

                                //NodeInfo an den Knoten heften
                                var info = new NodeInfo(nodeID, nodeLabel);
                                // Node 1 lists itself as an ancestor, so any link leading back to
                                // it is caught by IsLoopFree.
                                info.Ancestors.Add(1);   // Wurzelknoten
                                tvNode.Tag = info;

                                //---rufe rekursiv die eventuellen Unterknoten auf
                                tvNode = GetChildren(tvNode, worker, ref errors, false);
                            }

                            // A single failed test anywhere in the tree makes the whole check
                            // fail.
                            if (errors == 0)
                            {
                                checkInfo.Result = true;
                                checkInfo.Message = "Die Datenbankstruktur entspricht den gültigen Eingaberegeln!";
                            }
                            else
                            {
                                checkInfo.Result = false;
                                checkInfo.Message = "Die Datenbankstruktur entspricht nicht den gültigen Eingaberegeln!";
                            }
                        }
                    }
                }
            }
            else
            {
                checkInfo.Result = false;
                checkInfo.Message = "Die Datenbank konnte nicht geöffnet werden!";
            }

            // Abbruch prüfen
            if (worker.CancellationPending)
            {
                // Also catches a cancellation requested after the walk finished.
                e.Cancel = true;
            }

            return checkInfo;
        }

        /// <summary>
        /// Combination and optionals types need at least two children. Every other type, including
        /// unknown ones, passes with any count, zero included. For example, a FileCombi with one
        /// child returns false, which adds one error.
        /// </summary>
        private bool IsValidChildNumber(string nodeType, int noChildren)
        {
            // prüft, ob nodeType die richtige Anzahl Kindknoten hat
            switch (nodeType)
            {
                case "GeometryCombi":
                    // geom. Kombi muss mindestens zwei Unterknoten haben, um sinnvoll zu sein
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                case "GeometryOptionals":
                    // eine Geom. mit Optionals muss mindestens zwei Unterknoten haben
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                case "FileCombi":
                    // Dateikombi muss mindestens zwei Unterknoten haben, um sinnvoll zu sein
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                case "MountingOptionals":
                    // ein Montagetyp mit Optionals muss min. zwei Unterknoten haben
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                case "GeometryCombiOptionals":
                    // eine geom. Kombi mit Optionals muss mindestens zwei Unterknoten haben, um sinnvoll zu sein
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                case "LampOptionals":
                    // eine Lampe mit Optionals muss mindestens zwei Unterknoten haben, um sinnvoll zu sein
                    if (noChildren >= 2)
                    {
                        return true;
                    }

                    break;

                default:
                    return true;
            }

            // Reached only by the six listed types when they have fewer than two children.
            return false;
        }

        /// <summary>
        /// The child's ancestor list is built from the parent's, so a cycle shows up as a child ID
        /// already among the parent's ancestors. Here ci is taken from the parent and pi from the
        /// child.
        /// </summary>
        private bool IsLoopFree(TreeNode parent, TreeNode child)
        {
            // hole die Knoteninfos von Eltern- und Kindknoten
            var ci = (NodeInfo)parent.Tag;
            var pi = (NodeInfo)child.Tag;

            // Prüfe, ob der Kindknoten bereits unter den Vorfahren des Elternknotens ist
            return !ci.Ancestors.Contains(pi.ID);
        }

        /// <summary>
        /// Visits one node. It counts articles for progress, loads the node's distinct children
        /// with their type and subtype labels, and tests the child count and each link. It appends
        /// the children that do not form loops, then recurses into all appended children. Errors
        /// accumulate through the ref argument, and the same node instance is returned.
        /// </summary>
        private TreeNode GetChildren(TreeNode node, BackgroundWorker worker, ref int errors, bool transaction)
        {
            // rekursive Funktion, um die Kindknoten des Knoten 'node' zu holen

            // hole Knoteninfo
            var ni = (NodeInfo)node.Tag;

            if (ni.Type == "Article")
            {
                // für die Fortschrittsanzeige merken wir uns, wie viele Artikel
                // es in der DB gibt und wie viele wir schon bearbeitet haben
                this.m_ProcessedArticles++;

                // Guards the division when the database has no article nodes. For example, 25 of
                // 200 processed gives 12.5, reported as 12 after the cast.
                if (this.m_NoArticles != 0)
                {
                    // hier ist die Fortschrittsangabe in Prozent
                    var progress = ((double)this.m_ProcessedArticles / this.m_NoArticles) * 100;

                    // wenn wir sie melden dürfen, wird sie hier gemeldet
                    if (worker.WorkerReportsProgress)
                    {
                        worker.ReportProgress((int)progress);
                    }
                }
            }

            // Abfrage der Kindknoten
            var nodeID = ni.ID;

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var parameter = new OleDatabaseCommandParameter("nodeID", System.Data.OleDb.OleDbType.Integer, nodeID);
            parameters.Add(parameter);

            // Reads DISTINCT rows of child ID, type label and subtype label for the links whose
            // parent is nodeID. A child without matching NodeType or NodeSubType rows drops out of
            // the inner joins.
            using (var dataTable = ExecuteDBQuery("SELECT DISTINCT NodeLink.ChildID, NodeType.[Label], NodeSubType.[Label] AS SubType FROM ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID WHERE (((NodeLink.ParentID)=[nodeID:]))", parameters, transaction))
            {
                // Anzahl der Kindknoten
                var rowIndex = dataTable.Rows.Count;
                // The count is taken before any child is filtered, so a child later rejected as a
                // loop still counts toward the minimum.
                if (!IsValidChildNumber(ni.Type, rowIndex))
                {
                    errors++;
                }

                // A node with no children is a leaf and is returned unchanged.
                if (rowIndex > 0)
                {
                    // jetzt muss die Liste der Kindknoten ausgewertet werden
                    for (var j = 0; j < rowIndex; j++)
                    {
                        // Cancellation stops both this loop and the recursion below; the top-level
                        // caller then sets e.Cancel.
                        if (worker.CancellationPending)
                        {
                            break;
                        }

                        // Infos über diesen Node holen und einen neuen TreeView-Knoten erzeugen
                        //---hole Node-Id
                        var childNodeID = Convert.ToInt32(dataTable.Rows[j]["ChildID"]);
                        var nodeLabel = (string)dataTable.Rows[j]["Label"];
                        var nodeSubType = (string)dataTable.Rows[j]["SubType"];

                        // A child with a disallowed link is still appended, so its own subtree is
                        // checked as well.
                        if (!IsValidLink(ni.Type, nodeLabel))
                        {
                            errors++;
                        }

                        var child = new TreeNode(nodeLabel);

                        // NodeInfo an den Knoten hängen
                        var info = new NodeInfo(childNodeID, nodeLabel);
                        // Ancestors hold the chain from node 1 down to the parent. For example, a
                        // child of node 9 reached as 1 → 5 → 9 gets [1, 1, 5, 9]; node 1 appears
                        // twice because the root already lists itself.
                        info.Ancestors.AddRange(ni.Ancestors);
                        info.Ancestors.Add(ni.ID);
                        info.SubType = nodeSubType;
                        child.Tag = info;

                        // A loop ends the whole child list: this child is not appended, so the
                        // recursion cannot follow the cycle, and later siblings are not examined.
                        if (!IsLoopFree(node, child))
                        {
                            errors++;

                            // breche Funktion ab
                            break;
                        }

                        //---füge den Kindknoten dem Elternknoten hinzu
                        node.Nodes.Add(child);

                        //---prüfe, ob keine Sprachen oder Länder verschachtelt sind
                        if (!LCTest(node, child))
                        {
                            // LCTest reads node.Parent as the child's grandparent. It is set for
                            // every node except the root, because each node was appended before
                            // its own visit.
                            errors++;
                        }
                    }

                    // rufe rekursiv die Unterknoten der Kindknoten auf
                    foreach (TreeNode n in node.Nodes)
                    {
                        if (worker.CancellationPending)
                        {
                            break;
                        }

                        // Recursion depth equals tree depth. The return value is ignored because
                        // children are filled into node in place.
                        GetChildren(n, worker, ref errors, transaction);
                    }
                }

                return node;
            }
                        
        }

        /// <summary>
        /// Acts as a whitelist of child types per parent type, compared with case-sensitive
        /// string.Equals. A parent type not listed here rejects every child.
        /// </summary>
        private bool IsValidLink(string parentType, string childType)
        {
            switch (parentType)
            {
                case "Assigned":
                    // Below the Assigned root only Range and Article are allowed. Range has no
                    // case of its own, so any child of a Range counts as an error.
                    return new[] {childType.Equals("Range"), childType.Equals("Article")}.Any(x => x);

                case "NotAssigned":
                    return new[] {childType.Equals("Assigned")}.Any(x => x);

                case "Article":
                    return new[]
                    {
                        childType.Equals("Geometry"),
                        childType.Equals("GeometryCombi"),
                        childType.Equals("GeometryOptionals"),
                        childType.Equals("GeometryCombiOptionals"),
                        childType.Equals("Language"),
                        childType.Equals("Country"),
                        childType.Equals("File"),
                        childType.Equals("FileCombi"),
                        childType.Equals("Mounting"),
                        childType.Equals("MountingOptionals"),
						childType.Equals("Group"),
                        childType.Equals("DesignCriterion")
                    }
                        .Any(x => x);

                case "GeometryCombi":
                    return new[]
                    {
                        childType.Equals("Geometry"),
                        childType.Equals("GeometryCombi"),
                        childType.Equals("GeometryOptionals"),
                        childType.Equals("GeometryCombiOptionals"),
                        childType.Equals("Language"),
                        childType.Equals("Country"),
                        childType.Equals("File"),
                        childType.Equals("Mounting"),
                        childType.Equals("MountingOptionals")
                    }
                        .Any(x => x);


                case "GeometryCombiOptionals":
                    return new[]
                    {
                        childType.Equals("GeometryCombi")
                    }
                        .Any(x => x);

                case "Geometry":
                    return new[]
                    {
                        childType.Equals("Language"),
                        childType.Equals("Country"),
                        childType.Equals("File"),
                        childType.Equals("DesignCriterion"),
                        childType.Equals("LampOptionals"),
                        childType.Equals("Mounting"),
                        childType.Equals("MountingOptionals")
                    }
                        .Any(x => x);

                case "GeometryOptionals":
                    return new[]
                    {
                        childType.Equals("Geometry")
                    }
                        .Any(x => x);

                case "File":
                    // Always false, so any child of a File node counts as an error.
                    return new[] {false}.Any(x => x);

                case "Language":
                    return new[] {childType.Equals("Country"), childType.Equals("File")}.Any(x => x);

                case "Mounting":
                    return new[] {childType.Equals("Language"), childType.Equals("Country"), childType.Equals("File")}.Any(x => x);

                case "MountingOptionals":
                    return new[] {childType.Equals("Mounting")}.Any(x => x);

                case "Country":
                    return new[] {childType.Equals("Language"), childType.Equals("File")}.Any(x => x);

                case "Group":
                    return new[] {childType.Equals("Language"), childType.Equals("Country"), childType.Equals("File")}.Any(x => x);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns false only when three consecutive levels (grandparent, parent and child) are all
        /// Language or Country; for example, Country → Language → Country fails. Article → Language
        /// → Country passes, and children of the root always pass because the root has no parent.
        /// </summary>
        private bool LCTest(TreeNode parent, TreeNode child)
        {
            // Hier wird verhindert, dass Länder und Sprachen verschachtelt werden
            if (parent.Parent != null)
            {
                var parentParentType = ((NodeInfo)parent.Parent.Tag).Type;
                bool islc;
                switch (parentParentType)
                {
                    case "Language":
                    case "Country":
                        islc = true;
                        break;
                    default:
                        islc = false;
                        break;
                }

                // Each later level is tested only if the previous one matched, so islc ends true
                // only when all three match.
                if (islc)
                {
                    var parentType = ((NodeInfo)parent.Tag).Type;
                    switch (parentType)
                    {
                        case "Language":
                        case "Country":
                            islc = true;
                            break;
                        default:
                            islc = false;
                            break;
                    }
                }

                if (islc)
                {
                    var childType = ((NodeInfo)child.Tag).Type;
                    switch (childType)
                    {
                        case "Language":
                        case "Country":
                            islc = true;
                            break;
                        default:
                            islc = false;
                            break;
                    }
                }

                if (islc)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns an empty table for any database other than PostgreSQL. The LIKE pattern is the
        /// upper-cased licensee, an underscore and %, so only login roles starting with that prefix
        /// are listed, under the alias Username.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public DataTable GetUserTable()
        {
            DataTable res = new DataTable();

            if (DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                // The licensee comes from the stored license key and is upper-cased, so role names
                // built here, in CreateUser and in ChangeUserPassword share the same prefix.
                string licensee = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();

                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("Pattern", System.Data.OleDb.OleDbType.VarWChar, licensee + "_%"));
              
                var query = "SELECT rolname AS [Username] FROM pg_roles WHERE rolname LIKE [Pattern:] AND rolcanlogin = \"true\"";
                res = ExecuteDBQuery(query, parameters, false);
            }

            return res; 
        }

        /// <summary>
        /// Works only on PostgreSQL and does nothing elsewhere. The role is named licensee_userName
        /// after trimming and is created through the database function create_user_log together
        /// with the product version. It is then granted the group role Users_&lt;licensee&gt;. Both
        /// raw statements run inside one transaction begun and ended here.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void CreateUser(string userName, string password)
        {
            if (DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                BeginTransaction();
                string licensee = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();
                // Values are spliced into the SQL text, so EscapeLiteral doubles single quotes;
                // for example, it's becomes it''s.
                string query = "SELECT create_user_log('" + EscapeLiteral(licensee + "_" + userName.Trim()) + "','" + EscapeLiteral(password.Trim()) + "','" + Application.ProductVersion + "');";
                _dbi.ExecuteDBNonQueryRaw(query, true);

                // Role names are written as double-quoted identifiers, so embedded double quotes
                // are doubled and the upper-case prefix is kept as written.
                query = "GRANT \"" + EscapeIdentifier("Users_" + licensee) + "\" TO \"" + EscapeIdentifier(licensee + "_" + userName.Trim()) + "\"";
                _dbi.ExecuteDBNonQueryRaw(query, true);
                EndTransaction();
            }
        }

        /// <summary>
        /// Sets a new password on the prefixed role with ALTER ROLE inside its own transaction;
        /// nothing happens on other database types.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void ChangeUserPassword(string userName, string password)
        {
            if (DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                BeginTransaction();
                string licensee = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();
                string query = "ALTER ROLE \"" + EscapeIdentifier(licensee + "_" + userName.Trim()) + "\" WITH ENCRYPTED PASSWORD '" + EscapeLiteral(password.Trim()) + "'";
                _dbi.ExecuteDBNonQueryRaw(query, true);
                EndTransaction();
            }
        }

        /// <summary>
        /// Löschung des DB Anmelders wird angestoßen
        /// </summary>
        /// <param name="userName">Benutzer Name (ohne Lizenznehmer Prefix)</param>
        /// <returns>Löschung des Benutzerkontos erfolgreich = true, sonst false</returns>
        public bool DeleteUser(string userName)
        {
            if (DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                bool result = false;
                BeginTransaction();                
                // The trimmed and escaped userName is passed, with the product version, to the
                // database function delete_user_log. The first column of the first row becomes the
                // result, and the result stays false if no row comes back.
                var query = "SELECT delete_user_log('" + EscapeLiteral(userName.Trim()) + "', '" + Application.ProductVersion + "');";
                DataTable resultingTable = _dbi.ExecuteDBQueryRaw(query, true);
                if (resultingTable.Rows.Count > 0)
                {
                    result = Convert.ToBoolean(resultingTable.Rows[0][0]);
                }
                EndTransaction();
                return result;
            }
            return false; 
        }

        /// <summary>
        /// Leert alle Tabellen in der Datenbank außer den Stammdatentabellen
        /// </summary>
        public int ClearAllTablesInOldDB(bool transaction)
        {
            // Master-data tables that are kept. Names must match the catalog exactly, because
            // List.Contains compares case-sensitively.
            List<string> noClearTable= new List<string>();
            noClearTable.Add("_Criteria");
            noClearTable.Add("_CriteriaNames");
            noClearTable.Add("_CriteriaTables");
            noClearTable.Add("_ReturnFields");
            noClearTable.Add("_Tables");
            noClearTable.Add("CIELampType");
            noClearTable.Add("CIELightEmittingObjType");
            noClearTable.Add("DataItemType");
            noClearTable.Add("Language");
            noClearTable.Add("LumDistType");
            noClearTable.Add("MountingType");
            noClearTable.Add("ReferencePlane");
            noClearTable.Add("ProductType");
            noClearTable.Add("Shape2D");
            noClearTable.Add("Shape3D");
            

            int result = 0;

            // Makes three passes, each re-reading the table list and deleting every table not
            // kept, so a table whose delete failed in one pass is tried again. Because result is
            // reset to 1 each pass, the return is 1 when the last pass had no failure and -1
            // otherwise; earlier failures do not count.
            for (int inSch = 0; inSch < 3; inSch++)
            {
                result = 1;
                ArrayList tablenames = DBGetTableNames(transaction);
                for (int i = 0; i < tablenames.Count; i++)
                {
                    if (!noClearTable.Contains(tablenames[i].ToString()))
                    {
                        if (!DBClearTable(tablenames[i].ToString(), transaction))
                        {
                            result = -1;
                        }
                    }
                }
            }
            return result;
        }

        #endregion METHODS_PUBLIC

        #region #REGION20:METHODS_PRIVATE

        private static string EscapeLiteral(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles double quotes for use inside a quoted identifier; for example, a"b becomes a""b.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Queries the Access catalog table MSysObjects for rows with Type 1 and Flags 0, sorted by
        /// name, and returns the first column of each row.
        /// </summary>
        private ArrayList DBGetTableNames(bool transaction)
        {
            var query = "SELECT Name FROM MSysObjects WHERE Type=1 AND Flags=0 ORDER BY Name ;";

            using (var dataTable = ExecuteDBQuery(query, null, transaction))
            {
                var list = new ArrayList();
                for (int rowIndex = dataTable.Rows.Count, i = 0; i < rowIndex; i++)
                {
                    list.Add(dataTable.Rows[i][0]);
                }
                return list;
            }
        }

        /// <summary>
        /// Deletes all rows of one table with the Access DELETE * syntax. Any exception is caught
        /// and reported as false, so the caller only sees the failure in its result.
        /// </summary>
        private bool DBClearTable(string TabName, bool transaction)
        {
            try
            {
                var query = "DELETE * FROM [" + TabName + "] ;";

                ExecuteDBNonQuery(query, null, transaction);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion METHODS_PRIVATE

    }

    #endregion #REGION20:CLASS_DatabaseRepository

}
