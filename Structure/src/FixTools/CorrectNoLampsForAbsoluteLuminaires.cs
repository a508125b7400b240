using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;

namespace Structure.FixTools
{
    /// <summary>
    /// This routine sets the number of lamps of the equipment to one for absolute luminaires.
    /// </summary>
    /// <seealso cref="Structure.FixTools.IIssueFixer" />
    internal class CorrectNoLampsForAbsoluteLuminaires : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorrectNoLampsForAbsoluteLuminaires"/> class.
        /// </summary>
        /// <param name="errors">The errors.</param>
        public CorrectNoLampsForAbsoluteLuminaires(List<ErrorItem> errors)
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

            // Any exception aborts the remaining lamps and is recorded; already updated counts
            // stay changed.
            try
            {
                // count bad luminaires 
                using (DataTable affectedLamps = dba.ExecuteDBQuery("SELECT ID, Load, Flux, IsAbsolutePhotometry FROM LampData WHERE IsAbsolutePhotometry = 1;", null, false))
                {
                    foreach (DataRow affectedLamp in affectedLamps.Rows)
                    {
                        CorrectNumberOfLamps(dba, Convert.ToInt32(affectedLamp["ID"]));
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Error during correction of number lamps for absolute luminaires"));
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
        /// Corrects the number of lamps.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="lampDataId">The lamp data identifier.</param>
        private void CorrectNumberOfLamps(DBA dba, int lampDataId)
        {
            // Same node path as the lamp power fix, but reading Information of type 4 for the lamp
            // count.
            string sqlCommand = @"SELECT Information.ID, Information.NumericContent
                                        FROM Information INNER JOIN (InformationLink INNER JOIN ((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node AS LampNode ON Link.ParentID = LampNode.ID) INNER JOIN NodeLink ON LampNode.ID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ParentID) INNER JOIN Node AS EquipNode ON NodeLink_1.ChildID = EquipNode.ID) ON InformationLink.ParentID = EquipNode.ID) ON Information.ID = InformationLink.ChildID
                                        WHERE (((LampData.ID)=[lampDataId:]) AND ((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((EquipNode.NodeTypeID)=1) AND ((EquipNode.NodeSubTypeID)=1) AND ((Information.InformationTypeID)=4));
                                        ";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlParam = new()
            {
                new OleDatabaseCommandParameter("[lampDataId:]", System.Data.OleDb.OleDbType.Integer, lampDataId)
            };

            using (DataTable equipmentLoad = dba.ExecuteDBQuery(sqlCommand, sqlParam, false))
            {
                // Counts of 1 or less are left untouched, so rerunning changes nothing; only the
                // first row found is corrected.
                if (equipmentLoad.Rows.Count > 0 && Convert.ToInt32(equipmentLoad.Rows[0]["NumericContent"]) > 1)
                {
                    SetNumberOfLamps(dba, Convert.ToInt32(equipmentLoad.Rows[0]["ID"]));
                }
            }
        }


        /// <summary>
        /// Sets the number of lamps.
        /// </summary>
        /// <param name="dba">The database access.</param>
        /// <param name="informationId">The information identifier.</param>
        private void SetNumberOfLamps(DBA dba, int informationId)
        {
            // Always writes 1, the lamp count expected for absolute photometry.
            string sqlCommand = "UPDATE Information SET NumericContent = 1 WHERE ID = [ID:]";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("[ID:]", System.Data.OleDb.OleDbType.Integer, informationId)
                };

            dba.ExecuteDBNonQuery(sqlCommand, sqlParam, false);
        }
    }
}
