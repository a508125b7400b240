using Dial.Data.OleDatabases;
using System;
using System.Collections.Generic;
using System.Data;

namespace Structure.FixTools
{
    /// <summary>
    /// This routine corrects the power of the lamp for absolute luminaires by using the leqode from the lampdata node.
    /// </summary>
    /// <seealso cref="Structure.FixTools.IIssueFixer" />
    internal class CorrectLampPowerForAbsolutePhotometries : IIssueFixer
    {
        /// <summary>
        /// Shared list owned by the caller; failures are appended here instead of thrown.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorrectLampPowerForAbsolutePhotometries"/> class.
        /// </summary>
        /// <param name="errors">The errors.</param>
        public CorrectLampPowerForAbsolutePhotometries(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        #region IIssueFixer Members

        /// <summary>
        /// Fixes the issue.
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">The path to database to update.</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            DBA dba = new(pathToDatabaseToUpdate);
            dba.OpenDBConnection();

            // A single exception stops processing of all remaining lamps; changes made before it
            // stay in place.
            try
            {
                // count bad luminaires 
                using (DataTable affectedLamps = dba.ExecuteDBQuery("SELECT ID, Load, Flux, IsAbsolutePhotometry FROM LampData WHERE IsAbsolutePhotometry = 1;", null, false))
                {
                    foreach (DataRow affectedLamp in affectedLamps.Rows)
                    {
                        // Check for Load == Lumineous Flux
                        if (Convert.ToInt32(affectedLamp["Load"]) == Convert.ToInt32(affectedLamp["Flux"]))
                        {
                            int loadId = GetEquipmentLoad(dba, Convert.ToInt32(affectedLamp["ID"]));
                            // A result of -1 means no equipment load was found, and an equal load
                            // needs no update.
                            if (Convert.ToInt32(affectedLamp["Load"]) != loadId && loadId > 0)
                            {
                                SetCorrectLampLoad(dba, Convert.ToInt32(affectedLamp["ID"]), loadId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Error during correction of lamp power for absolute Leos"));
            }
            finally
            {
                dba.CloseDBConnection();  
            }
        }

        /// <summary>
        /// Checks whether update is required or not.
        /// </summary>
        public bool UpdateRequired()
        {
            // Enough to check this one to avoid accessing every database of every customer
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.6.0");
        }

        #endregion



        /// <summary>
        /// Gets the equipment load.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="lampDataId">The lamp data identifier.</param>
        /// <returns></returns>
        private int GetEquipmentLoad(DBA dba, int lampDataId)
        {
            // Walks from the lamp data through its lamp node (type 1, subtype 2) and parent node
            // to the sibling equipment node (type 1, subtype 1), then reads its Information of
            // type 5.
            string sqlCommand = @"SELECT LampData.ID, EquipNode.ID, LampNode.ID, Information.NumericContent
                                        FROM Information INNER JOIN (InformationLink INNER JOIN ((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node AS LampNode ON Link.ParentID = LampNode.ID) INNER JOIN NodeLink ON LampNode.ID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ParentID) INNER JOIN Node AS EquipNode ON NodeLink_1.ChildID = EquipNode.ID) ON InformationLink.ParentID = EquipNode.ID) ON Information.ID = InformationLink.ChildID
                                        WHERE (((LampData.ID)=[lampDataId:]) AND ((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((EquipNode.NodeTypeID)=1) AND ((EquipNode.NodeSubTypeID)=1) AND ((Information.InformationTypeID)=5));
                                        ";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlParam = new()
            {
                new OleDatabaseCommandParameter("[lampDataId:]", System.Data.OleDb.OleDbType.Integer, lampDataId)
            };

            using (DataTable equipmentLoad = dba.ExecuteDBQuery(sqlCommand, sqlParam, false))
            {
                if (equipmentLoad.Rows.Count > 0)
                {
                    // With several equipment nodes only the first returned row is used.
                    return Convert.ToInt32(equipmentLoad.Rows[0]["NumericContent"]);
                }

                // -1 signals that no equipment load exists; callers must check for values above
                // zero.
                return -1;
            }
        }

        /// <summary>
        /// Sets the correct lamp load.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="lampDataId">The lamp data identifier.</param>
        /// <param name="equipmentLoad">The equipment load.</param>
        private void SetCorrectLampLoad(DBA dba, int lampDataId, int equipmentLoad)
        {
            string sqlCommand = "UPDATE LampData SET Load = [load:] WHERE ID = [lampDataID:]";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("[load:]", System.Data.OleDb.OleDbType.Integer, equipmentLoad),
                    new OleDatabaseCommandParameter("[lampDataID:]", System.Data.OleDb.OleDbType.Integer, lampDataId)
                };

            dba.ExecuteDBNonQuery(sqlCommand, sqlParam, false);
        }

    }
}
