/*
 * Writes photometry records and their maintenance-factor sets to two tables, PhotometryData and
 * LightEmittingObjMF, through parameterized OLE DB statements. An ID of -1 marks an object that
 * has no row yet: the save methods then draw a fresh ID from StructureRepository, write it back
 * onto the object and insert. Otherwise photometry data is updated in place, while
 * maintenance-factor sets can only be inserted. CheckPhotometryMFInDB looks up an existing
 * maintenance-factor row by its five values and answers -1 when none matches, the same marker
 * SavePhotometryMF reads as new.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Dial;
using Dial.Data.OleDatabases;

namespace Structure.Repositories{
    internal class PhotometryRepository : DataRepository {

        public PhotometryRepository(DBI dbi) : base(dbi) {

        }

        /// <summary>
        /// Returns the row's ID, and throws on any outcome other than exactly one affected row. The
        /// transaction flag is passed unchanged to every database call, including the ID
        /// allocation.
        /// </summary>
        public int SavePhotometryData(PhotometryData photoData, bool transaction)
        {
            // When this repository came from RepositoryLocator.Resolve, Locator is that locator,
            // which returns one cached StructureRepository per locator.
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameter;
            if (photoData.ID == -1)
            {
                // The new ID is stored on the object before the insert runs, so after a failed
                // insert the object no longer carries -1.
                photoData.ID = repo.GetNextFreeId("PhotometryData", transaction);

                // Sixteen parameters, one per column, in the same order as the column list and
                // placeholders of the INSERT below.
                var parameterInsert = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("ID", OleDbType.Integer, photoData.ID),
                    new("PosX", OleDbType.Double, photoData.PosX),
                    new("PosY", OleDbType.Double, photoData.PosY),
                    new("PosZ", OleDbType.Double, photoData.PosZ),
                    new("RotX", OleDbType.Double, photoData.RotX),
                    new("RotY", OleDbType.Double, photoData.RotY),
                    new("RotZ", OleDbType.Double, photoData.RotZ),
                    new("LumDistTypeID", OleDbType.Integer, photoData.LumDistType),
                    new("DimValue", OleDbType.Double, photoData.DimValue),
                    new("Emergency", OleDbType.Boolean, photoData.Emergency),
                    new("CIELightEmittingObjTypeID", OleDbType.Integer, photoData.CIELightEmittingObjTypeID),
                    new("ParasiticPower", OleDbType.Double, photoData.ParasiticPower),
                    new("FluxCorrectionFactor", OleDbType.Double, photoData.FluxCorrectionFactor),
                    new("LampCanOverridePhotometry", OleDbType.Boolean, photoData.LampCanOverridePhotometry),
                    new("LampUpdateFlag", OleDbType.Integer, photoData.LampUpdateFlag),
                    new("LDTInsertionSide", OleDbType.Integer, photoData.LDTInsertionSide),
                };
                parameter = parameterInsert;

                // Each [Name:] placeholder refers to a parameter of the collection by name. The
                // statement must report exactly one affected row; any other count throws a plain
                // Exception with no message.
                if (ExecuteDBNonQuery(@"INSERT INTO PhotometryData (ID, PosX, PosY, PosZ, RotX, RotY, RotZ, LumDistTypeID, DimValue, Emergency, CIELightEmittingObjTypeID, ParasiticPower, FluxCorrectionFactor, LampCanOverridePhotometry, LampUpdateFlag, LDTInsertionSide)
                                VALUES ([ID:], [PosX:], [PosY:], [PosZ:], [RotX:], [RotY:], [RotZ:], [LumDistTypeID:], [DimValue:], [Emergency:], [CIELightEmittingObjTypeID:], [ParasiticPower:], [FluxCorrectionFactor:], [LampCanOverridePhotometry:], [LampUpdateFlag:], [LDTInsertionSide:])", parameter, transaction) != 1)
                {
                    throw new Exception();
                }
                else
                {
                    return photoData.ID;
                }
            }
            else
            {
                // Same values as the insert, but ID is moved to the end to match its place as the
                // last placeholder, in the WHERE clause.
                var parameterUpdate = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("PosX", OleDbType.Double, photoData.PosX),
                    new("PosY", OleDbType.Double, photoData.PosY),
                    new("PosZ", OleDbType.Double, photoData.PosZ),
                    new("RotX", OleDbType.Double, photoData.RotX),
                    new("RotY", OleDbType.Double, photoData.RotY),
                    new("RotZ", OleDbType.Double, photoData.RotZ),
                    new("LumDistTypeID", OleDbType.Integer, photoData.LumDistType),
                    new("DimValue", OleDbType.Double, photoData.DimValue),
                    new("Emergency", OleDbType.Boolean, photoData.Emergency),
                    new("CIELightEmittingObjTypeID", OleDbType.Integer, photoData.CIELightEmittingObjTypeID),
                    new("ParasiticPower", OleDbType.Double, photoData.ParasiticPower),
                    new("FluxCorrectionFactor", OleDbType.Double, photoData.FluxCorrectionFactor),
                    new("LampCanOverridePhotometry", OleDbType.Boolean, photoData.LampCanOverridePhotometry),
                    new("LampUpdateFlag", OleDbType.Integer, photoData.LampUpdateFlag),
                    new("LDTInsertionSide", OleDbType.Integer, photoData.LDTInsertionSide),
                    new("ID", OleDbType.Integer, photoData.ID),
                };
                parameter = parameterUpdate;

                // An ID with no matching row updates zero rows and therefore throws, as does an ID
                // that matches more than one row.
                if (ExecuteDBNonQuery(@"UPDATE PhotometryData SET PosX=[PosX:], PosY=[PosY:], PosZ=[PosZ:], RotX=[RotX:], RotY=[RotY:], RotZ=[RotZ:], LumDistTypeID=[LumDistTypeID:], DimValue=[DimValue:], Emergency=[Emergency:],
                CIELightEmittingObjTypeID=[CIELightEmittingObjTypeID:], ParasiticPower=[ParasiticPower:], FluxCorrectionFactor=[FluxCorrectionFactor:], LampCanOverridePhotometry=[LampCanOverridePhotometry:], LampUpdateFlag=[LampUpdateFlag:], LDTInsertionSide=[LDTInsertionSide:] WHERE ID=[ID:]", parameter, transaction) != 1)
                {
                    throw new Exception();
                }
                else
                {
                    return photoData.ID;
                }
            }
        }

        /// <summary>
        /// Returns the ID of the first LightEmittingObjMF row whose interval and four maintenance
        /// factors equal the given values, or -1 when none does. The comparison is plain equality
        /// on doubles, so 0.8 and 0.80000001 count as different sets. The object's own ID is
        /// neither read nor changed.
        /// </summary>
        public int CheckPhotometryMFInDB(PhotometryMF photoMF, bool transaction)
        {
            var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new("Interval", OleDbType.Double, photoMF.MaintenanceInterval),
                new("MFVeryClean", OleDbType.Double, photoMF.MFVeryClean),
                new("MFClean", OleDbType.Double, photoMF.MFClean),
                new("MFNormal", OleDbType.Double, photoMF.MFNormal),
                new("MFDirty", OleDbType.Double, photoMF.MFDirty),
            };

            // The DataTable is disposed when the block ends, so the ID is converted to int before
            // that.
            using (DataTable dt = ExecuteDBQuery(@"SELECT ID FROM LightEmittingObjMF WHERE MaintenanceInterval=[Interval:] AND MaintenanceFactorVeryClean=[MFVeryClean:] AND MaintenanceFactorClean=[MFClean:] AND MaintenanceFactorNormal=[MFNormal:] AND MaintenanceFactorDirty=[MFDirty:]", parameter, transaction))
        {
            // With several matching rows the result depends on the order the query returns them
            // in, since no ORDER BY is given.
            if(dt.Rows.Count > 0)
                return Convert.ToInt32(dt.Rows[0]["ID"]);
            else
                return -1;
        }
    }

        /// <summary>
        /// Inserts a new maintenance-factor set and returns its ID. An object whose ID is not -1 is
        /// rejected with an exception instead of being updated, so existing rows are never changed
        /// here.
        /// </summary>
        public int SavePhotometryMF(PhotometryMF pmf, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            if (pmf.ID == -1)
            {
                pmf.ID = repo.GetNextFreeId("LightEmittingObjMF", transaction);

                // The interval parameter is named MFInterval here and Interval in the lookup; each
                // name only has to match the placeholder in its own statement.
                var parameterInsert = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("ID", OleDbType.Integer, pmf.ID),
                    new("MFInterval", OleDbType.Double, pmf.MaintenanceInterval),
                    new("MFVeryClean", OleDbType.Double, pmf.MFVeryClean),
                    new("MFClean", OleDbType.Double, pmf.MFClean),
                    new("MFNormal", OleDbType.Double, pmf.MFNormal),
                    new("MFDirty", OleDbType.Double, pmf.MFDirty),
                };

                if (ExecuteDBNonQuery(@"INSERT INTO LightEmittingObjMF (ID, MaintenanceInterval, MaintenanceFactorVeryClean, MaintenanceFactorClean, MaintenanceFactorNormal, MaintenanceFactorDirty) VALUES ([ID:], [MFInterval:], [MFVeryClean:], [MFClean:], [MFNormal:], [MFDirty:])", parameterInsert, transaction) != 1)
                {
                    throw new Exception();
                }
                else
                {
                    return pmf.ID;
                }
            }
            else {
                throw new Exception("GeometryHeightLEO-Update not implemented");
            }
        }
    }
}
