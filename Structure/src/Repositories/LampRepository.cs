namespace Structure.Repositories {
    using Dial.Data.OleDatabases;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.Linq;

    using StructureEnums;

    /// <summary>
    /// Class LampRepository
    /// </summary>
    internal class LampRepository : DataRepository {

        /// <summary>
        /// Node type id of lamp type nodes.
        /// </summary>
        private const int LampTypeNodeTypeID = 20;

        /// <summary>
        /// Initializes a new instance of the <see cref="LampRepository"/> class.
        /// </summary>
        /// <param name="dbi">The DB connection router.</param>
        public LampRepository(DBI dbi)
            : base(dbi) {

        }

        /// <summary>
        /// Returns the Content of an Information whose type has Label "Comment" and DialDefined 1
        /// and which is linked to node nodeID through InformationLink. With no match the result is
        /// string.Empty. The query passes false for its transaction flag instead of taking it from
        /// a caller, unlike most methods here.
        /// </summary>
        public string GetComment(int nodeID) {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // The [NodeID:] placeholder in the SQL below carries the name of this parameter; the
            // same pattern is used by every parameterised query in this class.
            lParams.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            using (DataTable table = this.ExecuteDBQuery(@"SELECT Information.Content AS LampComment
            FROM (InformationLink INNER JOIN Node ON InformationLink.ParentID = Node.ID) INNER JOIN (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) ON InformationLink.ChildID = Information.ID
            WHERE (((InformationType.[Label])=""Comment"") AND ((InformationType.DialDefined)=1) AND ((Node.ID)=[NodeID:]))", lParams, false)) {
                string lampComment = string.Empty;
                // With more than one linked comment, the one returned is whichever row the
                // provider delivers first, since the query sets no order.
                if (table.Rows.Count > 0) {
                    lampComment = (string)table.Rows[0]["LampComment"];
                }
                return lampComment;
            }
        }


        /// <summary>
        /// Checks the lamp MF in db.
        /// </summary>
        /// <param name="lampMF">The lamp mf.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Int32.</returns>
        public int CheckLampMFInDB(LampMF lampMF, bool transaction) {
            // Looks for an existing LampMF row whose BurningTime, LumenMaintenanceFactor and
            // SurvivalFactor all equal the given doubles exactly. Two LampMF objects with the same
            // three numbers therefore map to one row, which SaveLamp relies on to reuse rows
            // instead of inserting duplicates. For example, 6000, 0.9 and 0.95 return the ID of a
            // stored row holding exactly those values, or -1 when none does. The object's own ID
            // plays no part in the match.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("BurningTime", OleDbType.Double, lampMF.BurningTime));
            lParams.Add(new OleDatabaseCommandParameter("LMF", OleDbType.Double, lampMF.LumenMaintenanceFactor));
            lParams.Add(new OleDatabaseCommandParameter("SurvivalFactor", OleDbType.Double, lampMF.SurvivalFactor));
            using (DataTable table = this.ExecuteDBQuery(
               "SELECT ID FROM LampMF WHERE BurningTime=[BurningTime:] AND LumenMaintenanceFactor=[LMF:] AND SurvivalFactor = [SurvivalFactor:]", lParams, transaction)) {
                if (table.Rows.Count > 0) {
                    // Convert.ToInt32 accepts whatever numeric type the provider returns for ID;
                    // with several equal rows only the first ID is returned.
                    return Convert.ToInt32(table.Rows[0]["ID"]);
                }
                // -1 is the not-found value that SaveLamp tests before assigning a fresh ID and
                // inserting.
                return -1;
            }
        }

        /// <summary>
        /// Saves the lamp MF.
        /// </summary>
        /// <param name="lampMF">The lamp mf.</param>
        /// <returns>System.Boolean.</returns>
        public bool SaveLampMF(LampMF lampMF) {
            // Inserts lampMF as a new row using the ID already on the object, so the caller must
            // assign a free one first; SaveLamp does so with GetNextFreeId("LampMF"). The
            // statement always runs with the transaction flag true, matching its use inside
            // SaveLamp's open transaction.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampMF.ID));
            lParams.Add(new OleDatabaseCommandParameter("BurningTime", OleDbType.Double, lampMF.BurningTime));
            lParams.Add(new OleDatabaseCommandParameter("LumenMF", OleDbType.Double, lampMF.LumenMaintenanceFactor));
            lParams.Add(new OleDatabaseCommandParameter("SurvivalFactor", OleDbType.Double, lampMF.SurvivalFactor));
            // Success means exactly one affected row; any other count, such as 0, gives false, and
            // SaveLamp then leaves that LampMF unlinked.
            if (this.ExecuteDBNonQuery(
                @"INSERT INTO LampMF (ID, BurningTime, LumenMaintenanceFactor, SurvivalFactor) VALUES ([ID:], [BurningTime:], [LumenMF:], [SurvivalFactor:])", lParams, true) == 1) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the lamp data.
        /// </summary>
        /// <param name="lampData">The lamp data.</param>
        /// <returns>System.Boolean.</returns>
        public bool SaveLampData(LampDataObj lampData) {
            // Text properties that are null on lampData are replaced by string.Empty before
            // binding, so these columns receive empty text rather than a null from the object;
            // numeric and boolean properties are passed as they are.
            string controlGearType = lampData.ControlGearType ?? string.Empty;

            string socketType = lampData.SocketType ?? string.Empty;

            string man = lampData.Manufacturer ?? string.Empty;

            string ilcos = lampData.ILCOS ?? string.Empty;

            string zVEI = lampData.Zvei ?? string.Empty;

            int integratedBallast = lampData.IntegratedBallast;

            int requiredBallast = lampData.RequiredBallast;

            int shape = lampData.Shape;


            string energyLabel = lampData.EnergyLabel ?? string.Empty;

            string colorTemp = lampData.ColorTemperature ?? string.Empty;

            int currentType = lampData.CurrentType;

            string utilityFrequency = lampData.UtilityFrequency ?? string.Empty;

            int maintenanceType = lampData.MaintenanceType;


            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // ID is taken from lampData unchanged; callers assign a free ID first, as SaveLamp and
            // UpdateLampData do with GetNextFreeId("LampData"). Parameters are added in the same
            // order as the columns and placeholders of the INSERT below.
            lParams.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampData.ID));
            lParams.Add(new OleDatabaseCommandParameter("Load", OleDbType.Double, lampData.Power));
            lParams.Add(new OleDatabaseCommandParameter("Flux", OleDbType.Double, lampData.Flux));
            lParams.Add(new OleDatabaseCommandParameter("ColorIndex", OleDbType.Integer, lampData.ColorIndex));
            lParams.Add(new OleDatabaseCommandParameter("CorrectionFactor", OleDbType.Double, lampData.CorrectionFactor));
            // When IsAbsolutePhotometry is true the stored LifeTime is the fixed 50.0 and
            // lampData.LifeTime is ignored; otherwise the object's LifeTime is written.
            lParams.Add(new OleDatabaseCommandParameter("LifeTime", OleDbType.Double, (lampData.IsAbsolutePhotometry ? 50.0 : lampData.LifeTime)));
            lParams.Add(new OleDatabaseCommandParameter("CIELampTypeID", OleDbType.Integer, lampData.CIELampType));
            lParams.Add(new OleDatabaseCommandParameter("EmergencyBallastLumenFactor", OleDbType.Double, lampData.EmergencyBallastLumenFactor));
            lParams.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, man));
            lParams.Add(new OleDatabaseCommandParameter("ILCOS", OleDbType.VarWChar, ilcos));
            lParams.Add(new OleDatabaseCommandParameter("Voltage", OleDbType.Double, lampData.Voltage));
            lParams.Add(new OleDatabaseCommandParameter("Socket", OleDbType.VarWChar, socketType));
            lParams.Add(new OleDatabaseCommandParameter("ControlGearType", OleDbType.VarWChar, controlGearType));
            // LastModified is the current UTC time formatted as text in the current culture and
            // bound with type DBTimeStamp.
            lParams.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, DateTime.UtcNow.ToString(System.Globalization.CultureInfo.CurrentCulture)));
            // The flag is stored as the integer 1 or 0; GetLampData reads it back as true only for
            // a non-null 1.
            lParams.Add(new OleDatabaseCommandParameter("IsAbsolutePhotometry", OleDbType.Integer, (lampData.IsAbsolutePhotometry ? 1 : 0)));
            lParams.Add(new OleDatabaseCommandParameter("Efficacy", OleDbType.Double, lampData.Efficacy));
            lParams.Add(new OleDatabaseCommandParameter("IntegratedBallast", OleDbType.Integer, integratedBallast));
            lParams.Add(new OleDatabaseCommandParameter("ZVEI", OleDbType.VarWChar, zVEI));
            lParams.Add(new OleDatabaseCommandParameter("UtilityFrequency", OleDbType.VarWChar, utilityFrequency));
            lParams.Add(new OleDatabaseCommandParameter("RequiredBallast", OleDbType.Integer, requiredBallast));
            lParams.Add(new OleDatabaseCommandParameter("BeamAngle", OleDbType.Double, lampData.BeamAngle));
            lParams.Add(new OleDatabaseCommandParameter("ColorTemp", OleDbType.VarWChar, colorTemp));
            lParams.Add(new OleDatabaseCommandParameter("IsHidden", OleDbType.Boolean, lampData.IsHidden));
            lParams.Add(new OleDatabaseCommandParameter("Shape", OleDbType.Integer, shape));
            lParams.Add(new OleDatabaseCommandParameter("Length", OleDbType.Double, lampData.Length));
            lParams.Add(new OleDatabaseCommandParameter("Width", OleDbType.Double, lampData.Width));
            lParams.Add(new OleDatabaseCommandParameter("Height", OleDbType.Double, lampData.Height));
            lParams.Add(new OleDatabaseCommandParameter("EnergyLabel", OleDbType.VarWChar, energyLabel));
            lParams.Add(new OleDatabaseCommandParameter("CurrentType", OleDbType.Integer, currentType));
            lParams.Add(new OleDatabaseCommandParameter("MaintenanceType", OleDbType.Integer, maintenanceType));
            // IsReusableLed is filled from IsAbsolutePhotometry as well, so both columns get the
            // same 1 or 0 on insert.
            lParams.Add(new OleDatabaseCommandParameter("IsReusableLed", OleDbType.Integer, (lampData.IsAbsolutePhotometry ? 1 : 0)));
            // Returns true only when exactly one row was inserted; the statement runs with the
            // transaction flag true.
            return this.ExecuteDBNonQuery(@"INSERT INTO LampData (ID, Load, Flux, ColorIndex, CorrectionFactor, LifeTime, CIELampTypeID, EmergencyBallastLumenFactor, Manufacturer, ILCOS, Voltage, Socket, ControlGearType, LastModified, IsAbsolutePhotometry, Efficacy, IntegratedBallast, ZVEI, UtilityFrequency, RequiredBallast, BeamAngle, ColorTemp, IsHidden, Shape, Length, Width, Height, EnergyLabel, CurrentType, MaintenanceType, IsReusableLed) VALUES ([ID:], [Load:], [Flux:], [ColorIndex:], [CorrectionFactor:], [LifeTime:], [CIELampTypeID:], [EmergencyBallastLumenFactor:], [Manufacturer:], [ILCOS:], [Voltage:], [Socket:], [ControlGearType:], [LastModified:], [IsAbsolutePhotometry:], [Efficacy:], [IntegratedBallast:], [ZVEI:], [UtilityFrequency:], [RequiredBallast:], [BeamAngle:], [ColorTemp:], [IsHidden:], [Shape:], [Length:], [Width:], [Height:], [EnergyLabel:], [CurrentType:], [MaintenanceType:], [IsReusableLed:])", lParams, true) == 1;
        }

        /// <summary>
        /// Updates the lamp data.
        /// </summary>
        /// <param name="lampData">The lamp data.</param>
        /// <returns>System.Boolean.</returns>
        public bool UpdateLampData(LampDataObj lampData) {
            // Writes lampData back to its LampData row, but first counts how many Link rows point
            // at that row as a LampData child. When more than one parent shares it, the object
            // receives a fresh ID and is inserted as a separate row through SaveLampData, so the
            // other parents keep the old values; SaveLamp then moves its own link to the new ID.
            // With one parent or none the row is updated in place.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // A null lampData gives false without touching the database.
            if (lampData == null) {
                return false;
            }

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> c
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // The shared-row check identifies links by the LampData table ID as child table and
            // the object's current ID as child.
            c.Add(new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, (int)TableNames.LampData));
            c.Add(new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, lampData.ID));
            int parentCount = 0;
            // Count over Link yields one aggregate row; if no row comes back, parentCount stays 0
            // and control falls through to the in-place update.
            using (DataTable t = this.ExecuteDBQuery("SELECT Count(ParentID) AS ParentCount FROM Link WHERE ChildTableNameID=[ChildTableNameID:] AND ChildID=[ChildID:]", c, true)) {
                if (t.Rows.Count > 0) {
                    parentCount = Convert.ToInt32(t.Rows[0][0]);
                }
            }

            // Worked case: LampData row 40 linked from two lamp nodes gives parentCount 2, so
            // lampData.ID becomes the next free ID, say 77, and a new row 77 is inserted with the
            // edited values while row 40 stays as it was for the other lamp.
            if (parentCount > 1) {
                lampData.ID = structureRepo.GetNextFreeId("LampData", true);
                if (!this.SaveLampData(lampData)) {
                    // On a failed insert the ID is set to -1 so the caller can tell no row exists
                    // under the new ID; SaveLamp checks for ID other than -1 before trying
                    // SaveLampData itself.
                    lampData.ID = -1;
                    return false;
                }
                return true;
            }

            // Zvei and EnergyLabel fall back to string.Empty here; Manufacturer, ILCOS and
            // SocketType get the same fallback inline when their parameters are added.
            string zvei = string.Empty;

            int integratedBallast = lampData.IntegratedBallast;

            int requiredBallast = lampData.RequiredBallast;

            int shape = lampData.Shape;

            if (lampData.Zvei != null) {
                zvei = lampData.Zvei;
            }


            string energyLabel = lampData.EnergyLabel ?? string.Empty;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("Load", OleDbType.Double, lampData.Power));
            lParams.Add(new OleDatabaseCommandParameter("Flux", OleDbType.Double, lampData.Flux));
            lParams.Add(new OleDatabaseCommandParameter("ColorIndex", OleDbType.Integer, lampData.ColorIndex));
            lParams.Add(new OleDatabaseCommandParameter("CorrectionFactor", OleDbType.Double, lampData.CorrectionFactor));
            // Same LifeTime rule as SaveLampData: 50.0 replaces the object's value for absolute
            // photometry.
            lParams.Add(new OleDatabaseCommandParameter("LifeTime", OleDbType.Double, (lampData.IsAbsolutePhotometry ? 50.0 : lampData.LifeTime)));
            lParams.Add(new OleDatabaseCommandParameter("CIELampTypeID", OleDbType.Integer, lampData.CIELampType));
            lParams.Add(new OleDatabaseCommandParameter("EmergencyBallastLumenFactor", OleDbType.Double, lampData.EmergencyBallastLumenFactor));
            lParams.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, lampData.Manufacturer ?? string.Empty));
            lParams.Add(new OleDatabaseCommandParameter("ILCOS", OleDbType.VarWChar, lampData.ILCOS ?? string.Empty));
            lParams.Add(new OleDatabaseCommandParameter("Voltage", OleDbType.Double, lampData.Voltage));
            lParams.Add(new OleDatabaseCommandParameter("Socket", OleDbType.VarWChar, lampData.SocketType ?? string.Empty));
            lParams.Add(new OleDatabaseCommandParameter("ControlGearType", OleDbType.VarWChar, lampData.ControlGearType));
            // Unlike the insert, LastModified is bound here as a DateTime value with type Date.
            lParams.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.Date, DateTime.UtcNow));
            lParams.Add(new OleDatabaseCommandParameter("IsAbsolutePhotometry", OleDbType.Integer, (lampData.IsAbsolutePhotometry ? 1 : 0)));
            lParams.Add(new OleDatabaseCommandParameter("Efficacy", OleDbType.Double, lampData.Efficacy));
            lParams.Add(new OleDatabaseCommandParameter("IntegratedBallast", OleDbType.Integer, integratedBallast));
            lParams.Add(new OleDatabaseCommandParameter("ZVEI", OleDbType.VarWChar, zvei));
            lParams.Add(new OleDatabaseCommandParameter("UtilityFrequency", OleDbType.VarWChar, lampData.UtilityFrequency));
            lParams.Add(new OleDatabaseCommandParameter("RequiredBallast", OleDbType.Integer, requiredBallast));
            lParams.Add(new OleDatabaseCommandParameter("BeamAngle", OleDbType.Double, lampData.BeamAngle));
            lParams.Add(new OleDatabaseCommandParameter("ColorTemp", OleDbType.VarWChar, lampData.ColorTemperature));
            lParams.Add(new OleDatabaseCommandParameter("IsHidden", OleDbType.Boolean, lampData.IsHidden));
            lParams.Add(new OleDatabaseCommandParameter("Shape", OleDbType.Integer, shape));
            lParams.Add(new OleDatabaseCommandParameter("Length", OleDbType.Double, lampData.Length));
            lParams.Add(new OleDatabaseCommandParameter("Width", OleDbType.Double, lampData.Width));
            lParams.Add(new OleDatabaseCommandParameter("Height", OleDbType.Double, lampData.Height));
            lParams.Add(new OleDatabaseCommandParameter("EnergyLabel", OleDbType.VarWChar, energyLabel));
            lParams.Add(new OleDatabaseCommandParameter("CurrentType", OleDbType.Integer, lampData.CurrentType));
            lParams.Add(new OleDatabaseCommandParameter("MaintenanceType", OleDbType.Integer, lampData.MaintenanceType));
            // ID is added last because its placeholder is in the WHERE clause, after all SET
            // placeholders. IsReusableLed is not among the SET columns, so an update leaves that
            // column as it was stored.
            lParams.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampData.ID));
            // c is reused to carry the update parameters; the count query that used it has already
            // finished.
            c = lParams;
            // True only when exactly one row was updated; an ID with no LampData row updates 0
            // rows and gives false, which SaveLamp turns into a ReferenceNotFoundException.
            return this.ExecuteDBNonQuery("UPDATE LampData SET Load=[Load:], Flux=[Flux:], ColorIndex=[ColorIndex:], CorrectionFactor=[CorrectionFactor:], LifeTime=[LifeTime:], CIELampTypeID=[CIELampTypeID:], EmergencyBallastLumenFactor=[EmergencyBallastLumenFactor:], Manufacturer=[Manufacturer:], ILCOS=[ILCOS:], Voltage=[Voltage:], Socket=[Socket:], ControlGearType=[ControlGearType:], LastModified=[LastModified:], IsAbsolutePhotometry=[IsAbsolutePhotometry:], Efficacy=[Efficacy:], IntegratedBallast=[IntegratedBallast:], ZVEI=[ZVEI:], UtilityFrequency=[UtilityFrequency:],RequiredBallast=[RequiredBallast:], BeamAngle=[BeamAngle:], ColorTemp=[ColorTemp:], IsHidden=[IsHidden:], Shape=[Shape:], Length=[Length:], Width=[Width:], Height=[Height:], EnergyLabel=[EnergyLabel:], CurrentType=[CurrentType:], MaintenanceType=[MaintenanceType:]  WHERE ID=[ID:]", c, true) == 1;

        }

        /// <summary>
        /// Gets the lamp table without status or Order By Name
        /// </summary>
        /// <param name="transaction">true if transaction should be used, otherwise false</param>
        /// <returns>DataTable</returns>
        public DataTable GetLampTableWithoutStatusOrderBy(bool transaction) {
            // Times the query and writes the elapsed milliseconds to the console; the timing does
            // not affect the result.
            Stopwatch sw = Stopwatch.StartNew();

            // Keeps nodes with NodeTypeID 1 and NodeSubTypeID 2 that have a LampData link through
            // TableName ID 12 and whose IsAbsolutePhotometry is null or not 1. Names come from
            // LanguageDependentInfo of type 0 through an inner join, so a node without such a text
            // in language 0 is dropped; numbers come from type 1 through a left join, so
            // LampNumber is null where none exists. Only DialDefined 1 texts in LanguageID 0 are
            // read, and neither a status filter nor ordering is applied.
            const string QUERY = @"
                SELECT lampNode.ID AS LampNodeID,
                    name.Content as LampName, num.Content as LampNumber

                FROM (((
                    SELECT Node.ID
                    FROM ((Node

                    INNER JOIN Link on link.ParentID = node.ID)
                    INNER JOIN TableName as tbl on link.ChildTableNameID = tbl.ID)
                    INNER JOIN LampData as ld on ld.ID = link.ChildID
                    WHERE node.NodeTypeID = 1
                      AND node.NodeSubTypeID = 2
                      AND tbl.ID = 12
                      AND (ld.IsAbsolutePhotometry is null or ld.IsAbsolutePhotometry <> 1)
                ) as lampNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 0
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = lampNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = lampNode.ID);";

            // The query has no parameters, so null is passed. The DataTable is returned outside
            // any using block, so disposing it falls to the caller.
            DataTable ret = this.ExecuteDBQuery(QUERY, null, transaction);

            sw.Stop();
            Console.WriteLine("LampRepository::GetLampTableWithoutStatusOrderBy" + sw.ElapsedMilliseconds.ToString() + "ms");

            return ret;
        }

        /// <summary>
        /// Destroys the lamp.
        /// </summary>
        /// <param name="lampID">The lamp ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        public void DestroyLamp(int lampID, bool transaction) {
            // Removes a lamp's data outright rather than marking it: the LampData row linked to
            // the node is deleted, then all links of the node through DeleteNodeLinks. If several
            // LampData links exist only the first row's child is deleted; with none, only the
            // links are removed.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // The SQL is built by concatenating integers, which format as plain digits; for lampID
            // 15 it reads SELECT ChildID FROM Link WHERE ParentID = 15 AND ChildTableNameID =
            // followed by the integer of TableNames.LampData.
            string sqlString = "SELECT ChildID FROM Link WHERE ParentID = " + lampID.ToString() + " AND ChildTableNameID = " + ((int)TableNames.LampData).ToString() + ";";

            using (DataTable t = this.ExecuteDBQuery(sqlString, null, transaction)) {
                if (t.Rows.Count > 0) {
                    int childID = Convert.ToInt32(t.Rows[0]["ChildID"]);

                    // delete this node from database
                    sqlString = "DELETE FROM LampData WHERE ID = " + childID.ToString();
                    this.ExecuteDBNonQuery(sqlString, null, transaction);

                }

                // Called whether or not a LampData child was found, and with the same transaction
                // flag as the queries before it.
                structureRepo.DeleteNodeLinks(lampID, transaction); // delete all my links
            }
        }

        /// <summary>
        /// Saves the lamp.
        /// </summary>
        /// <param name="lamp">The lamp.</param>
        /// <param name="newNode">if set to <c>true</c> [new node].</param>
        /// <returns>System.Int32.</returns>
        public int SaveLamp(LampGeometry lamp, bool newNode) {
            // Saves a LampGeometry in one transaction and returns its node ID, or -1 on failure.
            // With newNode true a new node is always created, even when lamp.ID is already set,
            // and every part is linked to it; with newNode false and lamp.ID >= 0 the existing
            // node's links are deleted by kind and rebuilt from the object. A negative ID with
            // newNode false throws before any transaction starts. Failures inside either branch
            // are reported through repoStorage.OnOperationFailed, rolled back and returned as -1
            // instead of rethrown.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            SpectrumRepository spectrumRepo = Locator.Resolve<SpectrumRepository>();
            GroupRepository groupRepo = Locator.Resolve<GroupRepository>();
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();

            // oldID keeps the incoming ID so the create branch can put it back on the object after
            // a rollback.
            int oldID = -1;


            // A null lamp returns -1 without opening a transaction.
            if (lamp == null) {
                return -1;
            }


            // An empty UpdateGUID gets a new GUID string before either branch runs; an existing
            // value is kept.
            if (string.IsNullOrEmpty(lamp.UpdateGUID)) {
                lamp.UpdateGUID = System.Guid.NewGuid().ToString();
            }

            if (newNode) {

                // Everything from here to EndTransaction is one unit; the repository calls inside
                // pass true for their transaction flag.
                this.BeginTransaction();
                try {
                    // Only the first Information with DialDefined 1 and InformationTypeID 25 gets
                    // a new GUID as its content, because of the break; later matches keep theirs.
                    // The change is made on the in-memory object before the Infos are saved below,
                    // so the new content is what gets matched or stored.
                    foreach (Information info in lamp.Infos) {
                        if ((info.DialDefined == 1) && (info.InformationTypeID == 25)) {    // if dial info and catalog has changed
                            info.Content = Guid.NewGuid().ToString(); // workaround for computing a new fold number
                            break;
                        }
                    }




                    oldID = lamp.ID;
                    // The new node has type BaseGeometry and subtype Lamp; -1 from CreateNewNode
                    // is turned into an exception so the catch rolls back.
                    int newNodeID = structureRepo.CreateNewNode((int)NodeTypes.BaseGeometry, (int)NodeSubTypes.Lamp, string.Empty, true);


                    if (newNodeID == -1) {
                        throw new Exception();
                    }
                    lamp.ID = newNodeID;
                    // Adds the new lamp as a child of the RootNodeLampsID node.
                    structureRepo.CreateLinkIfNotExists((int)NodeIds.RootNodeLampsID, TableNames.Node, lamp.ID, TableNames.Node);

                    // if lamp has lampType link lamp to given lampType, so the lamp sub parts can be accessed (lampMFs, lampScan)
                    if (lamp.LampTypeID != -1) {
                        // The lamp type must exist as a node of type LampTypeNodeTypeID and
                        // subtype LampType; any other result aborts the save with
                        // ReferenceNotFoundException, which the catch reports as
                        // ReferenceNotFoundError. A LampTypeID of -1 skips both the check and the
                        // link.
                        if (structureRepo.AssertNodeInDB(lamp.LampTypeID, LampTypeNodeTypeID, (int)NodeSubTypes.LampType, false, true) != DBA.NodeResult.Success) {
                            throw new ReferenceNotFoundException("LampTypeNode check failed!");
                        }
                        structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.LampTypeID, TableNames.Node);
                    }

                    // The spectrum is looked up by ID. When GetSpectrum finds none (ID -1), it is
                    // saved only if it has an ID other than -1, a non-empty Label, Type 1 and
                    // non-empty Content; one missing any of these aborts the whole save. A
                    // spectrum already stored is just linked.
                    if (lamp.SpectrumRef != null) {
                        // Check spectrum reference
                        if (spectrumRepo.GetSpectrum(lamp.SpectrumRef.ID, true).ID == -1) {
                            // Not yet in DB, so save it
                            if (lamp.SpectrumRef.ID != -1
                               && !string.IsNullOrEmpty(lamp.SpectrumRef.Label)
                               && lamp.SpectrumRef.Type == 1
                               && !string.IsNullOrEmpty(lamp.SpectrumRef.Content)) {
                                if (!spectrumRepo.SaveSpectrum(lamp.SpectrumRef, true)) {
                                    throw new ReferenceNotFoundException("Spectrum could not be saved.");
                                }

                                // A successful spectrum save is reported as a debug event with
                                // MessageCode 1 before the link is made.
                                DBAEventArgs e = new DBAEventArgs();
                                e.MessageCode = 1;
                                e.Message = "Spectrum saved during lamp creation!";
                                e.MethodeName = nameof(SaveLamp);
                                e.ThrownException = null;
                                this.OnOperationDebug(e);

                            } else {
                                throw new ReferenceNotFoundException("Spectrum not found.");
                            }
                        }

                        // Set link to spectrum
                        structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.SpectrumRef.ID, TableNames.Spectrum);
                    }

                    // Groups are only linked here, never written: a group with LinkOnly false
                    // throws and rolls back the whole lamp. Each linked group becomes a child of
                    // the new node.
                    foreach (Group grp in lamp.Groups) {
                        if (!grp.LinkOnly) {
                            throw new Exception("Groups should not be saved while lamp is saved. Groups should be linked");
                        }

                        structureRepo.CreateLinkIfNotExists(newNodeID, TableNames.Node, grp.ID, TableNames.Node);
                    }

                    // Each LampMF either reuses a row with the same three values or receives the
                    // next free ID and is inserted; the object's ID is overwritten in both cases.
                    // A failed insert leaves that LampMF unlinked without aborting the save.
                    if (lamp.LampMFs != null && lamp.LampMFs.Count > 0) {
                        foreach (LampMF lampMF in lamp.LampMFs) {
                            lampMF.ID = this.CheckLampMFInDB(lampMF, true);
                            if (lampMF.ID == -1) {
                                lampMF.ID = structureRepo.GetNextFreeId("LampMF", true);
                                if (this.SaveLampMF(lampMF)) {
                                    structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lampMF.ID, TableNames.LampMF);
                                }
                            } else {
                                structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lampMF.ID, TableNames.LampMF);
                            }

                        }
                    }

                    // Every non-null file has its ID set to -1 before the list goes to
                    // SaveFileList under the new node ID; null entries stay in the list.
                    lamp.Files.ForEach(file => {
                        if (file != null) {
                            file.ID = -1;
                        }
                    });

                    // Files are saved before the Information and text links are built; the order
                    // of these steps does not depend on one another's IDs.
                    fileRepo.SaveFileList(lamp.ID, lamp.Files, true);

                    // Each Information reuses a matching row when CheckInformationInDB returns an
                    // ID, otherwise receives the next free ID and is saved; either way the lamp
                    // gets a link to it. In the reuse case inf.ID itself is left unchanged.
                    foreach (Information inf in lamp.Infos) {
                        int infoID;
                        if ((infoID = structureRepo.CheckInformationInDB(inf, true)) == -1)      // Information noch nicht in DB
                        {
                            int newID = structureRepo.GetNextFreeId("Information", true);
                            inf.ID = newID;
                            structureRepo.SaveInformation(inf);
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, inf.ID, TableNames.Information);
                        } else {
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, infoID, TableNames.Information);
                        }
                    }

                    // Same reuse-or-insert rule for language-dependent texts, except that the link
                    // also carries ldInf.TypeName.
                    foreach (LanguageDependentInformation ldInf in lamp.LangDepInfos) {
                        int ldInfoID;
                        if ((ldInfoID = structureRepo.CheckLanguageDependentInformationInDB(ldInf, true)) == -1)      // Information noch nicht in DB
                        {
                            int newID = structureRepo.GetNextFreeId("LanguageDependentInfo", true);
                            ldInf.ID = newID;
                            structureRepo.SaveLanguageDependentInformation(ldInf);
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, ldInf.ID, TableNames.LanguageDependentInfo, ldInf.TypeName);
                        } else {
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, ldInfoID, TableNames.LanguageDependentInfo, ldInf.TypeName);
                        }
                    }

                    // LampData is always inserted as a new row under a fresh ID on this path, even
                    // if the object arrived with an ID, so the new node starts with its own
                    // LampData row.
                    lamp.LampData.ID = structureRepo.GetNextFreeId("LampData", true);
                    this.SaveLampData(lamp.LampData);
                    structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.LampData.ID, TableNames.LampData);

                    // EndTransaction is reached only after every step above completed without
                    // throwing; the new node ID is returned.
                    this.EndTransaction();
                    return lamp.ID;

                } catch (Exception ex) {
                    // Every exception in the create branch ends here, including those thrown on
                    // purpose above: ReferenceNotFoundException maps to ReferenceNotFoundError,
                    // anything else to Error, and the event goes to
                    // RepositoryStorage.OnOperationFailed rather than to the caller.
                    DBAEventArgs args = new DBAEventArgs();
                    args.MessageCode = (int)OperationCodes.Error;

                    if (ex is ReferenceNotFoundException) {
                        args.MessageCode = (int)OperationCodes.ReferenceNotFoundError;
                    }

                    args.Message = ex.Message;
                    args.ThrownException = ex;
                    args.MethodeName = nameof(SaveLamp);
                    repoStorage.OnOperationFailed(args);


                    // After the rollback only lamp.ID is restored; IDs written during this attempt
                    // into LampMF, Information, LanguageDependentInformation, file and LampData
                    // objects stay as assigned, and the GUID content set at the start also remains
                    // on the object.
                    this.RollBackTransaction();
                    lamp.ID = oldID;
                    return -1;

                }
            } else if (lamp.ID >= 0) {
                // Update

                this.BeginTransaction();
                // The update branch works on an existing node and opens its own transaction, just
                // like the create branch.
                try {
                    // node has to exist, if something is updated!
                    DBA.NodeResult nodeResult = structureRepo.AssertNodeInDB(lamp.ID, (int)NodeTypes.BaseGeometry, (int)NodeSubTypes.Lamp, true, true);
                    // A node marked deleted is undeleted with the overload that takes a
                    // transaction flag and opens no transaction of its own, so the undelete runs
                    // inside the transaction begun above.
                    if (nodeResult == DBA.NodeResult.NodeMarkedDeleted) {
                        if (!this.UndeleteLamp(lamp.ID, true)) {
                            // should not happen
                            throw new Exception("LampNode is marked deleted, undelete failed!");
                        }

                    } else if (nodeResult == DBA.NodeResult.NodeNotFound) {
                        // node has been deleted from NODE TABLE during database maintenance, not nice but needed workaround
                        const string RECREATE_SQL_STRING = "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES ([LampID:], [NodeTypeID:], [NodeSubTypeID:])";
                        // When the Node row itself is missing it is inserted again with the same
                        // ID, type BaseGeometry and subtype Lamp, so the links rebuilt below have
                        // a parent; anything but one inserted row aborts the save.
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> RECREATE_SQL_PARAMETERS = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        RECREATE_SQL_PARAMETERS.Add(new OleDatabaseCommandParameter("LampID", OleDbType.Integer, lamp.ID));
                        RECREATE_SQL_PARAMETERS.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.BaseGeometry));
                        RECREATE_SQL_PARAMETERS.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.Lamp));
                        if (this.ExecuteDBNonQuery(RECREATE_SQL_STRING, RECREATE_SQL_PARAMETERS, true) != 1) {
                            throw new Exception();
                        }
                        // The recreation is reported as an OperationDebug event, and the save then
                        // continues as for any existing node.
                        DBAEventArgs args = new DBAEventArgs();
                        args.MessageCode = (int)OperationCodes.OperationDebug;
                        args.Message = "LampNode recreated";
                        args.MethodeName = nameof(SaveLamp);
                        args.ThrownException = null;
                        this.OnOperationDebug(args);

                    } else if (nodeResult != DBA.NodeResult.Success) {
                        // Any other result of the node check that is not Success aborts with
                        // ReferenceNotFoundException.
                        throw new ReferenceNotFoundException("Lamp node check failed!");
                    }

                    // links deleted und create spectrum
                    structureRepo.DeleteLinkByChildType(lamp.ID, (int)TableNames.Spectrum, true);
                    // All spectrum links of the node were removed just before, so a lamp whose
                    // SpectrumRef is now null ends up with no spectrum link; otherwise the same
                    // check, save-or-throw rule as in the create branch applies.
                    if (lamp.SpectrumRef != null) {
                        // Check spectrum reference
                        if (spectrumRepo.GetSpectrum(lamp.SpectrumRef.ID, true).ID == -1) {
                            // Not yet in DB, so save it
                            if (lamp.SpectrumRef.ID != -1
                               && !string.IsNullOrEmpty(lamp.SpectrumRef.Label)
                               && lamp.SpectrumRef.Type == 1
                               && !string.IsNullOrEmpty(lamp.SpectrumRef.Content)) {
                                if (!spectrumRepo.SaveSpectrum(lamp.SpectrumRef, true)) {
                                    throw new ReferenceNotFoundException("Spectrum could not be saved.");
                                }

                                DBAEventArgs e = new DBAEventArgs();
                                e.MessageCode = 1;
                                e.Message = "Spectrum saved during lamp creation!";
                                e.MethodeName = nameof(SaveLamp);
                                e.ThrownException = null;
                                this.OnOperationDebug(e);

                            } else {
                                throw new ReferenceNotFoundException("Spectrum not found.");
                            }
                        }

                        // Set link to spectrum
                        structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.SpectrumRef.ID, TableNames.Spectrum);

                    }

                    // LampMF links are removed and rebuilt from lamp.LampMFs, so entries dropped
                    // from the object lose their link; the LampMF rows themselves are not deleted
                    // here.
                    structureRepo.DeleteLinkByChildType(lamp.ID, (int)TableNames.LampMF, true);

                    // if lampMFs are set then save them
                    if (lamp.LampMFs != null && lamp.LampMFs.Count > 0) {
                        // Same reuse-or-insert rule as in the create branch.
                        foreach (LampMF lampMF in lamp.LampMFs) {
                            lampMF.ID = this.CheckLampMFInDB(lampMF, true);
                            if (lampMF.ID == -1) {
                                lampMF.ID = structureRepo.GetNextFreeId("LampMF", true);
                                if (this.SaveLampMF(lampMF)) {
                                    structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lampMF.ID, TableNames.LampMF);
                                }
                            } else {
                                structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lampMF.ID, TableNames.LampMF);
                            }

                        }
                    }


                    // update information des lampTypes und des Lamps
                    structureRepo.DeleteNodeLinkByChildNodeType(lamp.ID, LampTypeNodeTypeID, (int)NodeSubTypes.LampType, true);   // Link vom GeoType zum Lamp löschen
                    // if lamp has lampType link lamp to given lampType
                    if (lamp.LampTypeID != -1) {
                        // The lamp type link was removed just above by child node type and
                        // subtype, so it is recreated only when LampTypeID is not -1 and the type
                        // node checks out.
                        if (structureRepo.AssertNodeInDB(lamp.LampTypeID, LampTypeNodeTypeID, (int)NodeSubTypes.LampType, false, true) != DBA.NodeResult.Success) {
                            throw new ReferenceNotFoundException("LampTypeNode check failed!");
                        }
                        structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.LampTypeID, TableNames.Node);
                    }

                    // Unlike the create branch, file IDs are passed as they are, so SaveFileList
                    // receives the existing IDs.
                    fileRepo.SaveFileList(lamp.ID, lamp.Files, true);

                    // Information links are all removed and rebuilt from lamp.Infos, so the
                    // object's list becomes the full set of linked infos; the Information rows
                    // stay and can be reused through CheckInformationInDB.
                    structureRepo.DeleteAllInfoLinks(lamp.ID, true); // die Info Links löschen
                    foreach (Information inf in lamp.Infos) {
                        int infoID;

                        if ((infoID = structureRepo.CheckInformationInDB(inf, true)) == -1) { // Information noch nicht in DB
                            int newID = structureRepo.GetNextFreeId("Information", true);
                            inf.ID = newID;
                            structureRepo.SaveInformation(inf);
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, inf.ID, TableNames.Information);
                        } else {
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, infoID, TableNames.Information);
                        }
                    }

                    // Same remove-and-rebuild for the language-dependent text links, again passing
                    // TypeName with each link.
                    structureRepo.DeleteAllLangDepInfoLinks(lamp.ID, true); // die lang dep Info Links löschen
                    foreach (LanguageDependentInformation ldInf in lamp.LangDepInfos) {
                        int ldInfoID;

                        if ((ldInfoID = structureRepo.CheckLanguageDependentInformationInDB(ldInf, true)) == -1) // Information noch nicht in DB
                        {
                            int newID = structureRepo.GetNextFreeId("LanguageDependentInfo", true);
                            ldInf.ID = newID;
                            structureRepo.SaveLanguageDependentInformation(ldInf);
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, ldInf.ID, TableNames.LanguageDependentInfo, ldInf.TypeName);
                        } else {
                            // Link zur Information erstellen
                            structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, ldInfoID, TableNames.LanguageDependentInfo, ldInf.TypeName);
                        }
                    }

                    //---------------------------------------------
                    //  Save Groups
                    //---------------------------------------------
                    groupRepo.DeleteAllGroupLinks(lamp.ID, true);
                    // Group links were removed through GroupRepository just above; each group must
                    // again be LinkOnly or the whole update is rolled back.
                    foreach (Group grp in lamp.Groups) {
                        if (!grp.LinkOnly) {
                            throw new Exception("Groups should not be saved while lamp is saved. Groups should be linked");
                        }

                        structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, grp.ID, TableNames.Node);
                    }

                    // The previous LampData ID is kept so that, if UpdateLampData moved the object
                    // to a new row because the old one is shared, the old link can be removed
                    // below.
                    int tmpLampDataID = lamp.LampData.ID;
                    // When UpdateLampData fails, SaveLampData is tried for an object whose ID is
                    // not -1, but the ReferenceNotFoundException is thrown in any case, so this
                    // path always ends in the catch and returns -1.
                    if (!this.UpdateLampData(lamp.LampData)) {
                        if (lamp.LampData != null && lamp.LampData.ID != -1) {
                            this.SaveLampData(lamp.LampData);
                        }
                        throw new ReferenceNotFoundException("LampData not found!");
                    }
                    // Example: old ID 40 shared with another lamp and new ID 77; the link from
                    // this lamp to 40 is deleted and the following call links the lamp to 77. With
                    // an unchanged ID no link is deleted.
                    if (lamp.LampData.ID != tmpLampDataID) {
                        structureRepo.DeleteLink(lamp.ID, TableNames.Node, tmpLampDataID, TableNames.LampData, true);   // alten link löschen!
                    }
                    structureRepo.CreateLinkIfNotExists(lamp.ID, TableNames.Node, lamp.LampData.ID, TableNames.LampData);

                    this.EndTransaction();
                    return lamp.ID;

                } catch (Exception ex) {
                    // Reports failures like the create branch, but lamp.ID is not reset, since
                    // this branch never changes it.
                    DBAEventArgs args = new DBAEventArgs();
                    args.MessageCode = (int)OperationCodes.Error;

                    if (ex is ReferenceNotFoundException) {
                        args.MessageCode = (int)OperationCodes.ReferenceNotFoundError;
                    }

                    args.Message = ex.Message;
                    args.ThrownException = ex;
                    args.MethodeName = nameof(SaveLamp);
                    repoStorage.OnOperationFailed(args);

                    this.RollBackTransaction();
                    return -1;
                }

            } else {
                // Reached for newNode false with a negative ID; the exception goes straight to the
                // caller because no try block or transaction is active here.
                throw new Exception("Update failed: Invalid node id " + lamp.ID.ToString());
            }
        }

        /// <summary>
        /// Gets the lamp photometry file node ID.
        /// </summary>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Int32.</returns>
        public int GetLampPhotometryFileNodeID(int lampNodeID, bool transaction) {
            // Finds a child of lampNodeID, through NodeLink, that is a FileSystemNode of subtype
            // PhotometryFile, and returns its ID; -1 means the lamp has no such child. With
            // several, the first row read decides.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("LampNodeID", OleDbType.Integer, lampNodeID));
            lParams.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.FileSystemNode));
            lParams.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.PhotometryFile));
            using (DataTable table = this.ExecuteDBQuery(@"SELECT FileNode.ID AS FileNodeID
            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS FileNode ON NodeLink.ChildID = FileNode.ID
            WHERE (((Node.ID)=[LampNodeID:]) AND ((FileNode.NodeTypeID)=[NodeTypeID:]) AND ((FileNode.NodeSubTypeID)=[NodeSubTypeID:]))", lParams, transaction)) {
                if (table.Rows.Count > 0) {
                    return Convert.ToInt32(table.Rows[0]["FileNodeID"]);
                }
                return -1;
            }
        }

        /// <summary>
        /// Deletes the lamp.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="removeLinks">if set to <c>true</c> [remove links].</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Boolean.</returns>
        public bool DeleteLamp(int nodeID, bool removeLinks, bool transaction = true) {
            // Marks a lamp deleted without removing data: an Information with Content "0",
            // DialDefined 1 and InformationTypeID 8 is found or created and linked to the node,
            // which is the link IsDeletedLamp and UndeleteLamp look for. With removeLinks the
            // NodeLink rows that have this node as child are deleted too, detaching it from every
            // parent. Any exception gives false, after a rollback when this call opened the
            // transaction.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            // Passing false lets a caller that already holds a transaction include this call; the
            // statements inside still pass true for their own flag.
            if (transaction) {
                this.BeginTransaction();
            }
            try {
                // delete node: link the deleted status information // i don't care about overhead here
                Information inf = new Information { Content = ("0"), DialDefined = 1, InformationTypeID = 8 };
                int infoID = structureRepo.CheckInformationInDB(inf, true);
                inf.ID = infoID;
                // When no equal Information exists yet it is inserted under the next free ID;
                // otherwise the existing ID is reused, so deleted lamps can share one row.
                if (infoID == -1)                       // Information noch nicht in DB
                {
                    inf.ID = structureRepo.GetNextFreeId("Information", true);
                    structureRepo.SaveInformation(inf);
                }
                structureRepo.CreateLinkIfNotExists(nodeID, TableNames.Node, inf.ID, TableNames.Information);

                if (removeLinks) {
                    // die Links zu mir löschen
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> c
                        = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter cID = new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, nodeID);
                    c.Add(cID);
                    this.ExecuteDBNonQuery(@"DELETE FROM NodeLink WHERE ChildID=[ChildID:]", c, true);
                }

                if (transaction) {
                    this.EndTransaction();
                }
                return true;
            } catch (Exception e) {
                // The error goes only to the console; callers see just false.
                Console.WriteLine(e.TargetSite?.ToString() + ": " + e.Message);
                if (transaction) {
                    this.RollBackTransaction();
                }
                return false;
            }
        }

        /// <summary>
        /// Undeletes the lamp.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <returns>System.Boolean.</returns>
        public bool UndeleteLamp(int nodeID) {
            // Removes the link between the node and the deletion Information inside its own
            // transaction, and reports any failure as false after a rollback.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            this.BeginTransaction();

            try {
                Information inf = new Information { Content = ("0"), DialDefined = 1, InformationTypeID = 8 };
                int infoID = structureRepo.CheckInformationInDB(inf, true);
                // The Information is found by value, the same Content, DialDefined and type that
                // DeleteLamp uses, so the link removed is the one it created.
                structureRepo.DeleteLink(nodeID, infoID, TableNames.Information, true);

                this.EndTransaction();
                return true;
            } catch (Exception e) {
                Console.WriteLine(e.TargetSite?.ToString() + ": " + e.Message);
                this.RollBackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Same undelete without opening a transaction; the flag is only handed on to the
        /// repository calls, so SaveLamp can call it inside its open transaction. Any exception is
        /// swallowed and returned as false.
        /// </summary>
        public bool UndeleteLamp(int nodeID, bool transaction) {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            try {
                Information inf = new Information { Content = ("0"), DialDefined = 1, InformationTypeID = 8 };
                int infoID = structureRepo.CheckInformationInDB(inf, transaction);
                structureRepo.DeleteLink(nodeID, infoID, TableNames.Information, transaction);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Deletes LampMF rows by ID in one statement; an empty list does nothing. The IN list is
        /// built from the integers, so [3, 7, 9] becomes "3,7,9" and the statement DELETE FROM
        /// LampMF WHERE ID In (3,7,9). Links pointing at these rows are not touched here.
        /// </summary>
        public void DeleteLampMF(List<int> lampMFIDs, bool transaction) {
            if (lampMFIDs.Count > 0) {
                string sqlInString = string.Empty;
                foreach (int id in lampMFIDs) {
                    sqlInString += id.ToString() + ",";
                }
                sqlInString = sqlInString.TrimEnd(',');
                if (sqlInString == string.Empty) {
                    return;
                }
                string sqlString = "DELETE FROM LampMF WHERE ID In (" + sqlInString + ")";
                this.ExecuteDBNonQuery(sqlString, null, transaction);
            }
        }

        /// <summary>
        /// Gets the equipment lamps.
        /// </summary>
        /// <param name="equipmentId">The equipment id.</param>
        /// <param name="useTransaction">if set to <c>true</c> [use transaction].</param>
        /// <returns>List<LampGeometry>.</returns>
        public IList<LampGeometry> GetEquipmentLamps(int equipmentId, bool useTransaction) {
            // Collects lamps below the nodes GetTopNodes returns for the equipment: a sub node
            // that is a BaseGeometry of subtype Lamp is loaded directly, and a FaceGroup sub node
            // is searched one level further for such lamps. Deeper nesting is not searched, lamps
            // are loaded with langID 0 through GetLampUsingFileCache, and a lamp reached twice
            // appears twice in the list.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            List<LampGeometry> lampList = new List<LampGeometry>();
            IList<Node> topNodes = structureRepo.GetTopNodes(equipmentId, useTransaction);
            foreach (Node node in topNodes) {
                IList<Node> subNodes = structureRepo.GetSubNodes(node.Id, useTransaction);
                foreach (Node subNode in subNodes) {
                    if (subNode.Type == NodeTypes.BaseGeometry && subNode.SubType == NodeSubTypes.Lamp) {
                        LampGeometry lampGeom = this.GetLampUsingFileCache(subNode.Id, 0, useTransaction);
                        lampList.Add(lampGeom);
                    } else if (subNode.Type == NodeTypes.FaceGroup) {
                        IList<Node> lampSubNodes = structureRepo.GetSubNodes(subNode.Id, useTransaction);
                        foreach (Node lampSubNode in lampSubNodes) {
                            if (lampSubNode.Type == NodeTypes.BaseGeometry && lampSubNode.SubType == NodeSubTypes.Lamp) {
                                LampGeometry lampGeom = this.GetLampUsingFileCache(lampSubNode.Id, 0, useTransaction);
                                lampList.Add(lampGeom);
                            }
                        }
                    }
                }
            }

            return lampList;
        }

        /// <summary>
        /// Gets the lamp photometry.
        /// </summary>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>File.</returns>
        public File GetLampPhotometry(int lampNodeID, int langID, bool transaction) {
            // Loads the photometry file attached to a lamp node: the FileSystemNode child of
            // subtype PhotometryFile, its FileName row through a Link of table FileName, and the
            // FileContent row that name points to. Returns null when any of these joins finds
            // nothing; otherwise the first row becomes a File.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.FileSystemNode));
            lParams.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.PhotometryFile));
            lParams.Add(new OleDatabaseCommandParameter("LampNodeID", OleDbType.Integer, lampNodeID));
            lParams.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.FileName));
            using (DataTable table = this.ExecuteDBQuery(@"SELECT FileNode.ID AS FileNodeID, FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.BinaryContent, FileContent.CheckSum
            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN (((Node AS FileNode INNER JOIN Link ON FileNode.ID = Link.ParentID) INNER JOIN FileName ON Link.ChildID = FileName.ID) INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON NodeLink.ChildID = FileNode.ID
            WHERE (((FileNode.NodeTypeID)=[NodeTypeID:]) AND ((FileNode.NodeSubTypeID)=[NodeSubTypeID:]) AND ((Node.ID)=[LampNodeID:]) AND ((Link.ChildTableNameID)=[TableNameID:]))", lParams, transaction)) {
                File ret = null;
                if (table.Rows.Count > 0) {
                    int fileNodeID = Convert.ToInt32(table.Rows[0]["FileNodeID"]);
                    int fileNameID = Convert.ToInt32(table.Rows[0]["FileNameID"]);
                    int fileContentID = Convert.ToInt32(table.Rows[0]["FileContentID"]);
                    // BinaryContent, CheckSum and Label are cast directly, so these columns must
                    // be filled for a photometry file.
                    byte[] content = (byte[])table.Rows[0]["BinaryContent"];
                    string checkSum = (string)table.Rows[0]["CheckSum"];
                    string fileName = (string)table.Rows[0]["Label"];

                    // The File is built from the byte content first; IDs, checksum, name, node
                    // types and the file node's information lists in language langID are set on it
                    // afterwards.
                    ret = new File(content);
                    ret.Checksum = checkSum;
                    ret.FileNameID = fileNameID;
                    ret.FileContentID = fileContentID;
                    ret.ID = fileNodeID;
                    ret.FileName = fileName;
                    ret.NodeType = (int)NodeTypes.FileSystemNode;
                    ret.NodeSubType = (int)NodeSubTypes.PhotometryFile;
                    ret.Infos = structureRepo.GetInformationList(fileNodeID, transaction);
                    ret.LangDepInfos = structureRepo.GetLanguageDependentInformationList(fileNodeID, langID, transaction);
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the lamp data.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>LampDataObj.</returns>
        public LampDataObj GetLampData(int nodeID, bool transaction) {
            // Results are cached per node under "lampdata_" plus the node ID, e.g. node 42 uses
            // "lampdata_42"; with UseCatalogueCache on, a hit returns the cached object without a
            // query and counts one Retrieve in ObjectCacheStats.
            string cacheKey = "lampdata_" + nodeID.ToString();
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();

            object item;
            if (repoStorage.UseCatalogueCache && repoStorage.ObjectCache.TryGetItem(cacheKey, out item)) {
                LampDataObj xItem = (LampDataObj)item;
                repoStorage.ObjectCacheStats[(int)CacheAction.Retrieve]++;
                return xItem;
            }
            // Stays null when the node has no LampData link, and with caching on that null is
            // added to the cache as well.
            LampDataObj ret = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            lParams.Add(new OleDatabaseCommandParameter("TableName", OleDbType.Integer, (int)TableNames.LampData));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT LampData.ID, LampData.Load, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.Manufacturer, LampData.ILCOS, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.IsAbsolutePhotometry,
            LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle,
            LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length,
            LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM (LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node ON Link.ParentID = Node.ID
            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[TableName:]", lParams, transaction)) {
                if (table.Rows.Count > 0) {
                    // The columns up to Socket are converted without a DBNull check, so they must
                    // be filled; the later columns each fall back to a default when null.
                    int ID = Convert.ToInt32(table.Rows[0]["ID"]);
                    double power = Convert.ToDouble(table.Rows[0]["Load"]);
                    double flux = Convert.ToDouble(table.Rows[0]["Flux"]);
                    int colorIndex = Convert.ToInt32(table.Rows[0]["ColorIndex"]);
                    double correctionFactor = Convert.ToDouble(table.Rows[0]["CorrectionFactor"]);
                    // LifeTime is read into an int; Convert.ToInt32 rounds a double to the nearest
                    // integer with ties to even, so 12000.4 and 12000.5 both become 12000, while
                    // 12001.5 becomes 12002.
                    int lifetime = Convert.ToInt32(table.Rows[0]["LifeTime"]);
                    int CIELampType = Convert.ToInt32(table.Rows[0]["CIELampTypeID"]);
                    string manufacturer = (string)table.Rows[0]["Manufacturer"];
                    string ilcos = (string)table.Rows[0]["ILCOS"];
                    double voltage = Convert.ToDouble(table.Rows[0]["Voltage"]);

                    string socket = (string)table.Rows[0]["Socket"];
                    // True only when the column is not DBNull and holds 1; null, 0 or any other
                    // number give false.
                    bool isAbsolutePhotometry = ((table.Rows[0]["IsAbsolutePhotometry"].GetType() != typeof(System.DBNull)) && (Convert.ToInt32(table.Rows[0]["IsAbsolutePhotometry"]) == 1));
                    double efficacy = 0;
                    if (table.Rows[0]["Efficacy"] != DBNull.Value) {
                        efficacy = Convert.ToDouble(table.Rows[0]["Efficacy"]);
                    }

                    int integratedBallast = 0;
                    if (table.Rows[0]["IntegratedBallast"] != DBNull.Value) {
                        integratedBallast = Convert.ToInt32(table.Rows[0]["IntegratedBallast"]);
                    }

                    string zvei = string.Empty;
                    if (table.Rows[0]["ZVEI"] != DBNull.Value) {
                        zvei = (string)table.Rows[0]["ZVEI"];
                    }

                    // A missing UtilityFrequency reads as the text "0.0" instead of the empty
                    // string the other text columns fall back to.
                    string utilityFrequency = "0.0";
                    if (table.Rows[0]["UtilityFrequency"] != DBNull.Value) {
                        utilityFrequency = (string)table.Rows[0]["UtilityFrequency"];
                    }

                    int requiredBallast = 0;
                    if (table.Rows[0]["RequiredBallast"] != DBNull.Value) {
                        requiredBallast = Convert.ToInt32(table.Rows[0]["RequiredBallast"]);
                    }

                    double beamAngle = 0;
                    if (table.Rows[0]["BeamAngle"] != DBNull.Value) {
                        beamAngle = Convert.ToDouble(table.Rows[0]["BeamAngle"]);
                    }

                    string colorTemp = string.Empty;
                    if (table.Rows[0]["ColorTemp"] != DBNull.Value) {
                        colorTemp = (string)table.Rows[0]["ColorTemp"];
                    }

                    bool isHidden = false;
                    if (table.Rows[0]["IsHidden"] != DBNull.Value) {
                        isHidden = Convert.ToBoolean(table.Rows[0]["IsHidden"]);
                    }

                    int shape = 0;
                    if (table.Rows[0]["Shape"] != DBNull.Value) {
                        shape = Convert.ToInt32(table.Rows[0]["Shape"]);
                    }

                    double length = 0;
                    if (table.Rows[0]["Length"] != DBNull.Value) {
                        length = Convert.ToDouble(table.Rows[0]["Length"]);
                    }

                    double width = 0;
                    if (table.Rows[0]["Width"] != DBNull.Value) {
                        width = Convert.ToDouble(table.Rows[0]["Width"]);
                    }

                    double height = 0;
                    if (table.Rows[0]["Height"] != DBNull.Value) {
                        height = Convert.ToDouble(table.Rows[0]["Height"]);
                    }

                    string energyLabel = string.Empty;
                    if (table.Rows[0]["EnergyLabel"] != DBNull.Value) {
                        energyLabel = (string)table.Rows[0]["EnergyLabel"];
                    }

                    int currentType = 0;
                    if (table.Rows[0]["CurrentType"] != DBNull.Value) {
                        currentType = Convert.ToInt32(table.Rows[0]["CurrentType"]);
                    }

                    int maintenanceType = 0;
                    if (table.Rows[0]["MaintenanceType"] != DBNull.Value) {
                        maintenanceType = Convert.ToInt32(table.Rows[0]["MaintenanceType"]);
                    }

                    ret = new LampDataObj {
                        ID = ID,
                        Power = power,
                        Flux = flux,
                        ColorIndex = colorIndex,
                        CorrectionFactor = correctionFactor,
                        LifeTime = lifetime,
                        CIELampType = CIELampType,
                        Manufacturer = manufacturer,
                        ILCOS = ilcos,
                        Voltage = voltage,

                        SocketType = socket,
                        IsAbsolutePhotometry = isAbsolutePhotometry,
                        Efficacy = efficacy,
                        IntegratedBallast = integratedBallast,
                        Zvei = zvei,
                        UtilityFrequency = utilityFrequency,
                        RequiredBallast = requiredBallast,
                        BeamAngle = beamAngle,
                        ColorTemperature = colorTemp,
                        IsHidden = isHidden,
                        Shape = shape,
                        Length = length,
                        Width = width,
                        Height = height,
                        EnergyLabel = energyLabel,
                        CurrentType = currentType,
                        MaintenanceType = maintenanceType
                    };
                }


                // The add counts one Add in ObjectCacheStats, for a found object or for null
                // alike.
                if (repoStorage.UseCatalogueCache) {
                    repoStorage.ObjectCache.Add(cacheKey, ret);
                    repoStorage.ObjectCacheStats[(int)CacheAction.Add]++;
                }
                return ret;
            }
        }


        /// <summary>
        /// Gets the lamp.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>LampGeometry.</returns>
        public LampGeometry GetLamp(int nodeID, int langID, bool transaction) {
            // Builds a full LampGeometry for a node and caches it under "lampgeom_" plus the node
            // ID when UseCatalogueCache is on. The key holds only the node ID, so langID and the
            // ForUldUsageOnly and WithoutGroups flags in effect at caching time are not part of
            // it.
            string cacheKey = "lampgeom_" + nodeID.ToString();
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();

            object item;
            if (repoStorage.UseCatalogueCache && repoStorage.ObjectCache.TryGetItem(cacheKey, out item)) {
                LampGeometry xItem = (LampGeometry)item;
                repoStorage.ObjectCacheStats[(int)CacheAction.Retrieve]++;
                return xItem;
            }
            // The other repositories are resolved only on a cache miss.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            SpectrumRepository spectrumRepo = Locator.Resolve<SpectrumRepository>();
            GroupRepository groupRepo = Locator.Resolve<GroupRepository>();
            GeometryRepository geometryRepo = Locator.Resolve<GeometryRepository>();
            DesignCategoryRepository designCategoryRepo = Locator.Resolve<DesignCategoryRepository>();

            // Each property comes from a separate repository call; LampData and LampMFs use this
            // class's own readers, so GetLampData's cache also serves the LampData part.
            LampGeometry ret = new LampGeometry {
                ID = nodeID,
                NodeType = (int)structureRepo.GetNodeTypeId(nodeID, transaction),
                NodeSubType = (int)structureRepo.GetNodeSubTypeId(nodeID, transaction),
                SpectrumRef = spectrumRepo.GetSpectrumByNodeId(nodeID, transaction),
                Infos = structureRepo.GetInformationList(nodeID, transaction),
                LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                LampTypeID = designCategoryRepo.GetLampTypeID(nodeID, transaction),
                LampData = this.GetLampData(nodeID, transaction),
                LampMFs = this.GetLampMFList(nodeID, transaction),
            };

            // The call receives ret itself and its return value is not used here.
            geometryRepo.GetGeometryModificationList(ret, transaction);

            // ForUldUsageOnly gives empty groups and files; WithoutGroups gives empty groups but
            // loaded files; otherwise both are loaded. Empty lists stand in where nothing is
            // loaded, so Groups and Files are never left null by this method.
            if (repoStorage.ForUldUsageOnly) {
                ret.Groups = new List<Group>();
                ret.Files = new List<File>();
            } else {
                if (repoStorage.WithoutGroups) {
                    ret.Groups = new List<Group>();
                    ret.Files = fileRepo.GetFileList(ret.ID, transaction);

                } else {
                    ret.Groups = groupRepo.GetNodeGroupList(nodeID, langID, transaction);
                    ret.Files = fileRepo.GetFileList(ret.ID, transaction);
                }
            }

            if (repoStorage.UseCatalogueCache) {
                repoStorage.ObjectCache.Add(cacheKey, ret);
                repoStorage.ObjectCacheStats[(int)CacheAction.Add]++;
            }
            return ret;
        }

        /// <summary>
        /// OUAT 3.0: Load lamp without groups. Should be used only inside the ULD catalog app!!
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>LampGeometry.</returns>
        public LampGeometry GetLampWithoutGroups(int nodeID, int langID, bool transaction) {
            // Sets UseFileContentCache and WithoutGroups on the shared RepositoryStorage for one
            // GetLampUsingFileCache call; the finally block puts back the saved
            // UseFileContentCache value and sets WithoutGroups to false even when the load throws.
            // A lamp already in the catalogue cache is returned as cached, with groups if it was
            // cached with them.
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();

            bool oldUseFileContentCacheValue = repoStorage.UseFileContentCache;

            try {
                repoStorage.UseFileContentCache = true;
                repoStorage.WithoutGroups = true;
                return this.GetLampUsingFileCache(nodeID, langID, transaction);
            } finally { // make sure the old setting of the repo is restored
                repoStorage.UseFileContentCache = oldUseFileContentCacheValue;
                repoStorage.WithoutGroups = false;
            }

        }

        /// <summary>
        /// Gets the lamp using file cache.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>LampGeometry.</returns>
        public LampGeometry GetLampUsingFileCache(int nodeID, int langID, bool transaction) {
            // Sets UseFileContentCache on the shared RepositoryStorage for the length of the
            // GetLamp call, so it is set while GetLamp calls the other repositories, then puts
            // back the saved value.
            RepositoryStorage repoStorage = Locator.Resolve<RepositoryStorage>();

            bool oldUseFileContentCacheValue = repoStorage.UseFileContentCache;
            repoStorage.UseFileContentCache = true;

            LampGeometry result = this.GetLamp(nodeID, langID, transaction);

            repoStorage.UseFileContentCache = oldUseFileContentCacheValue;

            return result;
        }

        /// <summary>
        /// Gets the lamp MF list.
        /// </summary>
        /// <param name="parentID">The parent ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.IList<LampMF>.</returns>
        public System.Collections.Generic.List<LampMF> GetLampMFList(int parentID, bool transaction) {
            // Reads every Link from the node to a LampMF row and loads each through GetLampMF, one
            // query per link; a link whose LampMF row is gone adds null to the list. An empty list
            // means no links.
            System.Collections.Generic.List<LampMF> retList = new System.Collections.Generic.List<LampMF>();
            int nodeID = parentID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            lParams.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.LampMF));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT Link.ChildID
            FROM Link
            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]", lParams, transaction)) {
                int numFound = table.Rows.Count;
                for (int count = 0; count < numFound; count++) {
                    int lampMFID = Convert.ToInt32(table.Rows[count]["ChildID"]);
                    LampMF lampMF = this.GetLampMF(lampMFID, transaction);
                    retList.Add(lampMF);
                }
                return retList;
            }
        }

        /// <summary>
        /// Gets the photo data.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>PhotometryData.</returns>
        public PhotometryData GetPhotoData(int nodeID, bool transaction) {
            // Maps the first PhotometryData row linked to the node into a PhotometryData object,
            // or returns null when none is linked. Emergency and LampCanOverridePhotometry are
            // cast straight to bool, so those columns must hold non-null booleans.
            PhotometryData ret = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            lParams.Add(new OleDatabaseCommandParameter("PhotometryDataTableNameID", OleDbType.Integer, (int)TableNames.PhotometryData));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT PhotometryData.ID, PhotometryData.PosX, PhotometryData.PosY, PhotometryData.PosZ, PhotometryData.RotX, PhotometryData.RotY, PhotometryData.RotZ, PhotometryData.LumDistTypeID, PhotometryData.DimValue, PhotometryData.Emergency, PhotometryData.CIELightEmittingObjTypeID, PhotometryData.ParasiticPower, PhotometryData.FluxCorrectionFactor, PhotometryData.LampCanOverridePhotometry, PhotometryData.LampUpdateFlag, PhotometryData.LDTInsertionSide
            FROM (Node INNER JOIN Link ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)) INNER JOIN PhotometryData ON Link.ChildID = PhotometryData.ID
            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[PhotometryDataTableNameID:]", lParams, transaction)) {
                if (table.Rows.Count > 0) {
                    ret = new PhotometryData {
                        ID = Convert.ToInt32(table.Rows[0]["ID"]),
                        PosX = Convert.ToDouble(table.Rows[0]["PosX"]),
                        PosY = Convert.ToDouble(table.Rows[0]["PosY"]),
                        PosZ = Convert.ToDouble(table.Rows[0]["PosZ"]),
                        RotX = Convert.ToDouble(table.Rows[0]["RotX"]),
                        RotY = Convert.ToDouble(table.Rows[0]["RotY"]),
                        RotZ = Convert.ToDouble(table.Rows[0]["RotZ"]),
                        LumDistType = Convert.ToInt32(table.Rows[0]["LumDistTypeID"]),
                        DimValue = Convert.ToDouble(table.Rows[0]["DimValue"]),
                        Emergency = (bool)table.Rows[0]["Emergency"],
                        CIELightEmittingObjTypeID = Convert.ToInt32(table.Rows[0]["CIELightEmittingObjTypeID"]),
                        ParasiticPower = Convert.ToDouble(table.Rows[0]["ParasiticPower"]),
                        FluxCorrectionFactor = Convert.ToDouble(table.Rows[0]["FluxCorrectionFactor"]),
                        LampCanOverridePhotometry = (bool)table.Rows[0]["LampCanOverridePhotometry"],
                        LampUpdateFlag = Convert.ToInt32(table.Rows[0]["LampUpdateFlag"]),
                        LDTInsertionSide = Convert.ToInt32(table.Rows[0]["LDTInsertionSide"])
                    };
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the lamp MF.
        /// </summary>
        /// <param name="lampMFID">The lamp MF ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>LampMF.</returns>
        public LampMF GetLampMF(int lampMFID, bool transaction) {
            // Returns null when no row has this ID; otherwise the ID is taken from the argument
            // and the three factors from the row.
            LampMF ret = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampMFID));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT ID, BurningTime, LumenMaintenanceFactor, SurvivalFactor
            FROM LampMF WHERE ID = [ID:]", lParams, transaction)) {
                if (table.Rows.Count > 0) {
                    ret = new LampMF();
                    ret.ID = lampMFID;
                    ret.BurningTime = Convert.ToDouble(table.Rows[0]["BurningTime"]);
                    ret.LumenMaintenanceFactor = Convert.ToDouble(table.Rows[0]["LumenMaintenanceFactor"]);
                    ret.SurvivalFactor = Convert.ToDouble(table.Rows[0]["SurvivalFactor"]);
                }
                return ret;
            }

        }

        /// <summary>
        /// Gets the type of the lamp.
        /// </summary>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;Structure.LanguageDependentInformation&gt;.</returns>
        public System.Collections.Generic.List<LanguageDependentInformation> GetLampTypeList(int langID, bool transaction) {
            // Lists lamp type texts in language langID: each row pairs a lamp type node, kept in
            // Tag, with its DialDefined language-dependent text of type LampType, kept as ID and
            // trimmed Content.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // LampTypeNodeTypeID is the same node type constant SaveLamp uses when checking a lamp
            // type node.
            lParams.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, LampTypeNodeTypeID));
            lParams.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.LampType));
            lParams.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            lParams.Add(new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)LanguageDependentTypes.LampType));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT Node.ID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content
            FROM LanguageDependentInfo INNER JOIN (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:]", lParams, transaction)) {
                List<LanguageDependentInformation> ret = new System.Collections.Generic.List<LanguageDependentInformation>();
                // The list always starts with this entry, with ID and Tag -1, so it has at least
                // one element even when the query finds no lamp types.
                LanguageDependentInformation first = new LanguageDependentInformation();

                // we set content to NotAssigned as it was replaced by a member variable of type number in the past,
                // so null-elements should not exist!
                first.Content = "NotAssigned";
                first.ID = -1;
                first.Tag = -1;
                ret.Add(first);
                int numFound = table.Rows.Count;
                if (numFound > 0) {
                    for (int count = 0; count < numFound; count++) {
                        int langDepInfoID = Convert.ToInt32(table.Rows[count]["LangDepInfoID"]);
                        string content = ((string)table.Rows[count]["Content"]).Trim();
                        int nodeID = Convert.ToInt32(table.Rows[count]["ID"]);
                        LanguageDependentInformation ldi = new LanguageDependentInformation();
                        ldi.ID = langDepInfoID;
                        ldi.Content = content;
                        ldi.Tag = nodeID;
                        ret.Add(ldi);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the color of the lamp.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.String.</returns>
        public string GetLampColor(int id, int langID, bool transaction) {
            // Returns the first language-dependent text whose type has Label "LampColor" and
            // DialDefined 1, linked to the node in language langID, or string.Empty when none
            // exists.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, id));
            lParams.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT LanguageDependentInfo.Content AS LampColor
            FROM (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN (LanguageDependentInfoType INNER JOIN LanguageDependentInfo ON (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined) AND (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID)) ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID
            WHERE (((LanguageDependentInfoType.Label)=""LampColor"") AND ((LanguageDependentInfoType.DialDefined)=1) AND ((Node.ID)=[NodeID:]) AND ((LanguageDependentInfo.LanguageID)=[LangID:]))", lParams, transaction)) {
                int numFound = table.Rows.Count;
                string lampColor = string.Empty;

                if (numFound > 0) {
                    lampColor = (string)table.Rows[0]["LampColor"];
                }

                return lampColor;
            }
        }

        /// <summary>
        /// Returns all lamp-numbers identified by their IDs for a given lang-id.
        /// </summary>
        /// <param name="langId"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public Dictionary<int, string> GetLampNumbers(int langId, bool transaction) {
            // Maps node IDs with NodeTypeID 1 and NodeSubTypeID 2 to their language-dependent text
            // of type 1 in language langId. Although the joins are LEFT JOINs, the WHERE
            // conditions on LanguageDependentInfo_1 drop nodes without such a text, so they are
            // absent from the dictionary rather than mapped to null.
            string sqlString = @"SELECT Node.ID, LanguageDependentInfo_1.Content, LanguageDependentInfo_1.LanguageID
            FROM (Node LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLink_1 ON Node.ID = LanguageDependentInfoLink_1.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfo_1 ON LanguageDependentInfoLink_1.ChildID = LanguageDependentInfo_1.ID
            WHERE (((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=2) AND ((LanguageDependentInfo_1.LanguageDependentInfoTypeID)=1) AND ((LanguageDependentInfo_1.LanguageID)=[LangId:]));";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangId", OleDbType.Integer, langId));
            using (DataTable table = ExecuteDBQuery(sqlString, parameters, transaction)) {
                Dictionary<int, string> ret = new Dictionary<int, string>();
                foreach (DataRow row in table.Rows) {
                    int id = Convert.ToInt32(row["ID"]);
                    // Convert.ToString turns a DBNull Content into an empty string.
                    string num = Convert.ToString(row["Content"]);
                    // Dictionary.Add throws on a repeated key, so a node with two matching texts
                    // in that language makes the whole call throw.
                    ret.Add(id, num);
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets the lamp list.
        /// </summary>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <param name="includeFakeLamps"></param>
        /// <returns>DataTable.</returns>
        public DataTable GetLampList(int langID, bool transaction, bool includeFakeLamps = false) {
            // Selects one row per lamp name with its LampData fields and Used, the count of
            // NodeLink rows having the lamp node as child; HAVING keeps DialDefined texts of the
            // Name type in language langID for Geometry/Lamp nodes linked to LampData. The {0}
            // slot receives nothing when includeFakeLamps is true, otherwise a filter keeping rows
            // whose IsAbsolutePhotometry is null or not 1. Because NodeLink is inner joined, a
            // lamp with no parent link at all is not listed.
            string sqlString = string.Format(@"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, LampData.IsAbsolutePhotometry, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined)
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.IsAbsolutePhotometry, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:])){0}"
            , (includeFakeLamps ? string.Empty : " AND ((LampData.IsAbsolutePhotometry IS NULL) OR (LampData.IsAbsolutePhotometry <> 1))")
            );
            // The private overload binds LangID, corrects Used, removes rows carrying the deleted
            // status and trims names.
            return this.GetLampList(langID, transaction, sqlString);
        }

        /// <summary>
        /// Returns a table with IES Fake-Lamp node ides.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public DataTable GetFakeLampList(int langID, bool transaction) {
            // Returns lamps whose LampData has IsAbsolutePhotometry 1, with Name, Power,
            // IsAbsolutePhotometry and Used as the leading columns like GetLampList, so the
            // private overload can adjust them. Used comes from the LampCount subquery counting
            // NodeLink parents per lamp node; names are texts of type 0 joined inner and numbers
            // texts of type 1 joined left, both in language LangID. DISTINCT collapses the
            // otherwise identical rows that the join with NodeLink yields for lamps with several
            // parents.
            string sqlString = @"SELECT DISTINCT LampName.Name, Power, IsAbsolutePhotometry, Used, Flux, ColorIndex, LifeTime, CIELampTypeID, EmergencyBallastLumenFactor, Manufacturer, ILCOS, Node.ID, LampData.ID AS LampDataID, CorrectionFactor, Voltage, Socket, ControlGearType, Efficacy, IntegratedBallast, ZVEI, UtilityFrequency, RequiredBallast, BeamAngle, ColorTemp, IsHidden, Shape, Length, Width, Height, EnergyLabel, CurrentType, MaintenanceType, IsReusableLed, LampNumber.Number
                        FROM (((((Node
                        INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID)

                        INNER JOIN (
	                        SELECT Count(NodeLink.ParentID) AS Used, Node.ID AS LampNodeId
	                        FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
	                        GROUP BY Node.ID, Node.NodeSubTypeID, Node.NodeTypeID
	                        HAVING (((Node.NodeSubTypeID)=2) AND ((Node.NodeTypeID)=1))
                        ) AS LampCount ON LampCount.LampNodeId = Node.ID)

                        INNER JOIN (
	                        SELECT Node.ID AS LampNodeId, Load AS Power, IsAbsolutePhotometry, Flux, ColorIndex, LifeTime, CIELampTypeID, EmergencyBallastLumenFactor, Manufacturer, ILCOS, Node.ID, LampData.ID AS LampDataID, CorrectionFactor, Voltage, Socket, ControlGearType, Efficacy, IntegratedBallast, ZVEI, UtilityFrequency, RequiredBallast, BeamAngle, ColorTemp, IsHidden, Shape, Length, Width, Height, EnergyLabel, CurrentType, MaintenanceType, IsReusableLed
	                        FROM (Node
	                        INNER JOIN Link ON Link.ParentID = Node.ID)
	                        INNER JOIN LampData ON Link.ChildID = LampData.ID
	                        WHERE IsAbsolutePhotometry=1 AND Link.ChildTableNameID=12 AND Node.NodeSubTypeID=2 AND Node.NodeTypeID=1
                        ) AS LampData ON LampData.LampNodeId = Node.ID)

                        INNER JOIN (
	                        SELECT Left(Content,65000) AS Name, Node.ID AS LampNodeId, LanguageDependentInfo.ID AS NameID
	                        FROM ((Node
	                        INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfoLink.ParentID = Node.ID)
	                        INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID)
	                        WHERE LanguageID=[LangID:] AND Node.NodeSubTypeID=2 AND Node.NodeTypeID=1 AND LanguageDependentInfoTypeID=0
                        ) AS LampName ON LampName.LampNodeId =  Node.ID)

                        LEFT JOIN (
	                        SELECT Left(Content,65000) AS [Number], Node.ID AS LampNodeId, LanguageDependentInfo.ID AS NumberID
	                        FROM ((Node
	                        INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfoLink.ParentID = Node.ID)
	                        INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID)
	                        WHERE LanguageID=[LangID:] AND Node.NodeSubTypeID=2 AND Node.NodeTypeID=1 AND LanguageDependentInfoTypeID=1
                        ) AS LampNumber ON LampNumber.LampNodeId =  Node.ID)

                        WHERE (((Node.NodeSubTypeID)=2) AND ((Node.NodeTypeID)=1))";
            return this.GetLampList(langID, transaction, sqlString);
        }

        /// <summary>
        /// Gets the lamp list.
        /// </summary>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>DataTable.</returns>
        private DataTable GetLampList(int langID, bool transaction, string sqlString) {

            // Runs sqlString with the LangID parameter and edits the resulting table in memory: a
            // lamp counted as used once whose single parent link comes from node 0 gets its Used
            // value set to 0, and every row whose node carries the status Information with content
            // DeletedStatusCodes.NotExist is removed. The Name column is trimmed last. sqlString
            // must therefore yield ID, Used and Name columns, with Used at index 3.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));

            DataTable dbResult = this.ExecuteDBQuery(sqlString, parameters, transaction);

            int rowCount = dbResult.Rows.Count;
            List<int> usedElements = new List<int>();
            for (int count = 0; count < rowCount; count++) {
                // Only rows with Used exactly 1 are candidates; a lamp with two or more parents
                // keeps its count.
                int nodeID = Convert.ToInt32(dbResult.Rows[count]["ID"]);
                if (Convert.ToInt32(dbResult.Rows[count]["Used"]) == 1) {
                    usedElements.Add(nodeID);
                }
            }
            if (usedElements.Count > 0) {
                int maxIdsPerRun = 10000;
                // IDs go out in batches of at most 10000 per IN list. With 25000 used IDs, (25000
                // - 1) / 10000 = 2, so runs 0, 1 and 2 handle 10000, 10000 and 5000 IDs; with
                // exactly 10000 the bound is 0 and one run covers them.
                for (int runCount = 0; runCount <= ((usedElements.Count - 1) / maxIdsPerRun); runCount++) {
                    string sqlInString = string.Empty;
                    foreach (int id in usedElements.Skip(runCount * maxIdsPerRun).Take(maxIdsPerRun)) {
                        sqlInString += id.ToString() + ",";
                    }
                    sqlInString = sqlInString.TrimEnd(',');
                    // Returns each listed ID that has a NodeLink row with ParentID 0.
                    string sqlStringNodes = @"SELECT NodeLink.ChildID AS ID
                        FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
                        WHERE ((NodeLink.ParentID=0) AND (NodeLink.ChildID In (" + sqlInString + ")))";

                    using (DataTable tableParents = this.ExecuteDBQuery(sqlStringNodes, null, transaction)) {
                        int numParents = tableParents.Rows.Count;
                        for (int countParents = 0; countParents < numParents; countParents++) {
                            int parentID = Convert.ToInt32(tableParents.Rows[countParents]["ID"]);
                            // Each matching ID is compared against all result rows, so the work
                            // grows with used lamps times result rows.
                            foreach (DataRow rowLampDataRows in dbResult.Rows) {
                                // A row is matched by node ID, and its fourth column (index 3) is
                                // then set to 0. The column order of every query passed into this
                                // method decides which field index 3 is.
                                if (Convert.ToInt32(rowLampDataRows["ID"]) == parentID) {  // parent != 0 means used in another lamp
                                    // The row values are copied out, changed and written back as a
                                    // whole through ItemArray.
                                    object[] itemAry = rowLampDataRows.ItemArray;
                                    itemAry[3] = 0;
                                    rowLampDataRows.ItemArray = itemAry;
                                }
                            }
                        }
                    }
                }
            }

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter infoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.Status);
            // The status code is compared as text, because Information.Content holds strings; the
            // integer of NotExist is converted with Convert.ToString.
            OleDatabaseCommandParameter statusDel = new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)DeletedStatusCodes.NotExist));
            lParams.Add(infoType);
            lParams.Add(statusDel);

            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))",
               lParams, transaction)) {
                // Matching rows are gathered first and removed afterwards, since removing rows
                // from dbResult.Rows while a foreach enumerates it would throw.
                List<DataRow> deleteList = new List<DataRow>();
                foreach (DataRow lampDataRow in dbResult.Rows) {
                    foreach (DataRow infoRow in table.Rows) {
                        if (Convert.ToInt32(lampDataRow["ID"]) == Convert.ToInt32(infoRow["ID"])) {
                            deleteList.Add(lampDataRow);
                            break;
                        }
                    }
                }
                foreach (DataRow deleteRow in deleteList) {
                    dbResult.Rows.Remove(deleteRow);
                }

                foreach (DataRow row in dbResult.Rows) {
                    // Names are trimmed after the removals, so only kept rows are touched.
                    row["Name"] = row["Name"].ToString().Trim();
                }

                return dbResult;
            }
        }

        /// <summary>
        /// Gets the lamp list.
        /// </summary>
        /// <param name="langID">The lang ID.</param>
        /// <param name="lampNodeIDs">The lamp node I ds.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <param name="includeFakeLamps"></param>
        /// <returns>DataTable.</returns>
        public DataTable GetLampList(int langID, List<int> lampNodeIDs, bool transaction, bool includeFakeLamps) {
            // An empty ID list gets -1 appended so the IN clause stays valid; this changes the
            // caller's list.
            if (lampNodeIDs.Count == 0) {
                lampNodeIDs.Add(-1); // use invalid ID in select IN
            }
            // Builds the IN clause: for IDs 5 and 9 the builder holds "( 5, 9, ", TrimEnd strips
            // the trailing comma and space, and appending " )" gives "( 5, 9 )".
            System.Text.StringBuilder sb = new System.Text.StringBuilder("( ");
            foreach (int lampNodeId in lampNodeIDs) {
                sb.Append(lampNodeId.ToString() + ", ");
            }
            string inCondition = sb.ToString();
            inCondition = inCondition.TrimEnd(',', ' ');
            inCondition += " )";

            // Same query as the other public GetLampList, with Node.ID limited to the given IDs as
            // {0} and the fake-lamp filter as {1}. This overload does not go through the private
            // one: Used values are not corrected and names are not trimmed, and only rows with the
            // deleted status are removed.
            string sqlString = string.Format(@"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, LampData.IsAbsolutePhotometry, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined)
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.IsAbsolutePhotometry, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:]) AND (Node.ID IN {0})){1}"
            , inCondition
            , (includeFakeLamps ? string.Empty : " AND ((LampData.IsAbsolutePhotometry IS NULL) OR (LampData.IsAbsolutePhotometry <> 1))"));

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));

            DataTable dbResult = this.ExecuteDBQuery(sqlString, parameters, transaction);

            int rowCount = dbResult.Rows.Count;
            List<int> usedElements = new List<int>();
            for (int count = 0; count < rowCount; count++) {
                int nodeID = Convert.ToInt32(dbResult.Rows[count]["ID"]);
                if (Convert.ToInt32(dbResult.Rows[count]["Used"]) == 1) {
                    usedElements.Add(nodeID);
                }
            }
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter infoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.Status);
            OleDatabaseCommandParameter statusDel = new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)DeletedStatusCodes.NotExist));
            lParams.Add(infoType);
            lParams.Add(statusDel);

            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))",
               lParams, transaction)) {
                // Same two-phase removal of rows whose node carries the deleted status.
                List<DataRow> deleteList = new List<DataRow>();
                foreach (DataRow lampRow in dbResult.Rows) {
                    foreach (DataRow infoRow in table.Rows) {
                        if (Convert.ToInt32(lampRow["ID"]) == Convert.ToInt32(infoRow["ID"])) {
                            deleteList.Add(lampRow);
                            break;
                        }
                    }
                }
                foreach (DataRow deleteRow in deleteList) {
                    dbResult.Rows.Remove(deleteRow);
                }

                return dbResult;
            }
        }

        /// <summary>
        /// Gets the deleted lamp list.
        /// </summary>
        /// <param name="langID">The lang ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>DataTable.</returns>
        public DataTable GetDeletedLampList(int langID, bool transaction) {
            // Runs the lamp list query without the IsAbsolutePhotometry column or filter, so
            // absolute-photometry lamps are included and column positions differ from
            // GetLampList's, then keeps only the rows whose node carries the status Information of
            // DeletedStatusCodes.NotExist.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));
            DataTable dbResult = this.ExecuteDBQuery(
               @"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined)
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:]))",
               lParams, transaction);
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> c
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            c.Add(new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.Status));
            c.Add(new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)DeletedStatusCodes.NotExist)));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", c, transaction)) {
                List<DataRow> deleteList = new List<DataRow>();
                foreach (DataRow lampRow in dbResult.Rows) {
                    // The flag turns true when the node is found among the status rows; rows left
                    // false are removed, which is the reverse of the filter in GetLampList.
                    bool isNotDeleted = false;
                    foreach (DataRow infoRow in table.Rows) {
                        if (Convert.ToInt32(lampRow["ID"]) == Convert.ToInt32(infoRow["ID"])) {
                            isNotDeleted = true;
                            break;
                        }
                    }
                    if (!isNotDeleted) {
                        deleteList.Add(lampRow);
                    }
                }
                foreach (DataRow deleteRow in deleteList) {
                    dbResult.Rows.Remove(deleteRow);
                }
                return dbResult;
            }
        }

        /// <summary>
        /// Searches the lamp nodes.
        /// </summary>
        /// <param name="NodeID">The node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;System.Int32&gt;.</returns>
        public System.Collections.Generic.List<int> SearchLampNodes(int NodeID, bool transaction) {
            // Walks down from NodeID through GetSubNodes: any sub node that is not a BaseGeometry
            // is searched recursively, and a BaseGeometry of subtype Lamp is collected.
            // BaseGeometry nodes of other subtypes are neither collected nor searched below. The
            // Contains checks keep each lamp ID once even when it is reached through several
            // paths.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            List<int> ret = new System.Collections.Generic.List<int>();
            System.Collections.Generic.IList<Node> topNodes = structureRepo.GetSubNodes(NodeID, transaction);
            foreach (Node node in topNodes) {
                if (node.Type != NodeTypes.BaseGeometry) {
                    foreach (int id in this.SearchLampNodes(node.Id, transaction)) {
                        if (!ret.Contains(id)) {
                            ret.Add(id);
                        }

                    }
                } else {
                    if (node.Type == NodeTypes.BaseGeometry && node.SubType == NodeSubTypes.Lamp && !ret.Contains(node.Id)) {
                        ret.Add(node.Id);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Determines whether [is lamp used] [the specified lamp node ID].
        /// </summary>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns><c>true</c> if [is lamp used] [the specified lamp node ID]; otherwise, <c>false</c>.</returns>
        public bool IsLampUsed(int lampNodeID, bool transaction) {
            // Walks from the lamp through the nodes GetTopNodes returns, recursively: a Submodul
            // counts as a use when its article status does not have bit 16 set, a SupplierModule
            // counts when it is not marked deleted, and any other node type is searched further.
            // The first use found returns true; with none on any path the result is false. For
            // example, status 17 (16 + 1) has bit 16 set and is not a use, while status 1 is.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            ArticleRepository articleRepo = Locator.Resolve<ArticleRepository>();

            System.Collections.Generic.List<Node> topNodes = structureRepo.GetTopNodes(lampNodeID, transaction);
            foreach (Node node in topNodes) {


                if (node.Type != NodeTypes.Submodul && node.Type != NodeTypes.SupplierModule) {
                    if (this.IsLampUsed(node.Id, transaction)) {
                        return true;
                    }

                } else if (node.Type == NodeTypes.Submodul || node.Type == NodeTypes.SupplierModule) {
                    if (((node.Type == NodeTypes.Submodul) && ((articleRepo.GetArticleStatus(node.Id, transaction) & 16) != 16))) {
                        return true;

                    } else if ((node.Type == NodeTypes.SupplierModule) && !structureRepo.IsNodeMarkedDeleted(node.Id, transaction)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Used in product.
        /// </summary>
        /// <param name="TopNodes">The top nodes.</param>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;System.Int32&gt;.</returns>
        public System.Collections.Generic.List<int> LampUsedInProducts(System.Collections.Generic.IList<Node> TopNodes, int lampNodeID, bool transaction) {
            // Collects Submodul IDs reachable from the given nodes whose article status lacks bit
            // 16; other node types are expanded through the single-ID overload, which fetches
            // their top nodes and comes back here. Only Submoduls found directly are checked
            // against the list, so IDs returned through AddRange can appear more than once.
            ArticleRepository articleRepo = Locator.Resolve<ArticleRepository>();

            List<int> ret = new List<int>();
            foreach (Node node in TopNodes) {
                if (node.Type != NodeTypes.Submodul) {
                    ret.AddRange(this.LampUsedInProducts(node.Id, transaction));
                } else if ((node.Type == NodeTypes.Submodul) && ((articleRepo.GetArticleStatus(node.Id, transaction) & 16) != 16) && !ret.Contains(node.Id)) {
                    ret.Add(node.Id);
                }
            }
            return ret;
        }
        /// <summary>
        /// Lamps the used in products.
        /// </summary>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;System.Int32&gt;.</returns>
        public System.Collections.Generic.List<int> LampUsedInProducts(int lampNodeID, bool transaction) {
            // Starts the product search from the lamp's own top nodes.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            System.Collections.Generic.List<Node> topNodes = structureRepo.GetTopNodes(lampNodeID, transaction);
            return this.LampUsedInProducts(topNodes, lampNodeID, transaction);
        }

        /// <summary>
        /// Used in module.
        /// </summary>
        /// <param name="topNodes">The top nodes.</param>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;System.Int32&gt;.</returns>
        public System.Collections.Generic.List<int> LampUsedInModules(System.Collections.Generic.IList<Node> topNodes, int lampNodeID, bool transaction) {
            // Same walk as LampUsedInProducts, but collects SupplierModule nodes that are not
            // marked deleted, and recursive results are also checked here so each ID appears once.
            // Every node that is not a SupplierModule is expanded, Submodul nodes included.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            List<int> ret = new List<int>();
            foreach (Node node in topNodes) {
                if (node.Type != NodeTypes.SupplierModule) {
                    foreach (int id in this.LampUsedInModules(node.Id, transaction)) {
                        if (!ret.Contains(id)) {
                            ret.Add(id);
                        }
                    }
                } else if ((node.Type == NodeTypes.SupplierModule) && !structureRepo.IsNodeMarkedDeleted(node.Id, transaction) && !ret.Contains(node.Id)) {
                    ret.Add(node.Id);
                }
            }
            return ret;
        }
        /// <summary>
        /// Lamps the used in modules.
        /// </summary>
        /// <param name="lampNodeID">The lamp node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns>System.Collections.Generic.List&lt;System.Int32&gt;.</returns>
        public System.Collections.Generic.List<int> LampUsedInModules(int lampNodeID, bool transaction) {
            // Starts the module search from the lamp's own top nodes.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            System.Collections.Generic.List<Node> topNodes = structureRepo.GetTopNodes(lampNodeID, transaction);
            return this.LampUsedInModules(topNodes, lampNodeID, transaction);
        }

        /// <summary>
        /// Is this lamp deleted?
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public bool IsDeletedLamp(int nodeId) {
            // Looks for any Information of type 8, the type DeleteLamp links, on a node with
            // NodeTypeID 1 and NodeSubTypeID 2. IIf returns the text 'true' or 'false', which is
            // compared as a string; a node of another type or subtype gives false. The query
            // passes false for its transaction flag.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> lParams
                = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            lParams.Add(new OleDatabaseCommandParameter("LampNodeId:", OleDbType.Integer, nodeId));
            using (DataTable table = this.ExecuteDBQuery(
               @"SELECT IIf(Count(Node.ID)=0,'false','true') AS IsDeletedLamp
            FROM (Node INNER JOIN InformationLink AS link ON Node.ID = link.ParentID) INNER JOIN Information AS info ON link.ChildID = info.ID
            WHERE (((Node.ID)=[LampNodeId:]) AND ((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=2) AND ((info.InformationTypeID)=8));", lParams, false)) {
                if (table.Rows.Count > 0) {
                    // The Count aggregate yields one row, so the false below is reached only if
                    // the provider returns no row.
                    return table.Rows[0][0].ToString() == "true" ? true : false;
                }
                return false;
            }
        }

    }
}
