/*
 * Removes the country with code "CH" from the region named "Africa" in the target database, when
 * the last-opened version calls for it. FixIssue first builds the DBA from the path, then opens a
 * connection and looks up the region. It edits and saves the region only when Switzerland is
 * listed, and closes the connection afterwards. Any exception is added to the error list passed in
 * by the caller instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools
{
    public class CountryToRegionAssignmentFixer : IIssueFixer
    {
        /// <summary>
        /// Error list owned by the caller; failures are appended here rather than thrown.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        private DBA _dba;

        public CountryToRegionAssignmentFixer(List<ErrorItem> errors)
        {
            this._errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            this.InitializeFixer(pathToDatabaseToUpdate);
            this.RemoveReferenceBetweenAfricaAndSwitzerland();
        }

        public bool UpdateRequired()
        {
            // True unless Helper reports the last-opened version as bigger than 3.10.2.0.
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }

        private void InitializeFixer(string databasePath)
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                return;
            }

            this._dba = new DBA(databasePath);
        }

        private void RemoveReferenceBetweenAfricaAndSwitzerland()
        {
            try
            {
                this._dba.OpenDBConnection();
                var africanRegion = this._dba.GetAllRegions(false).FirstOrDefault(x => x.GetName(0) == "Africa");
                if (africanRegion != null)
                {
                    this.RemoveSwitzerlandFromAfricaAndSaveRegion(africanRegion);
                }
            }
            catch (Exception ex)
            {
                this._errors.Add(new ErrorItem(ex, "Exception occured in RemoveReferenceBetweenAfricaAndSwitzerland()"));
            }
            finally
            {
                // Null-conditional because _dba stays null when the path given to FixIssue was
                // empty.
                this._dba?.CloseDBConnection();
            }
        }

        private void RemoveSwitzerlandFromAfricaAndSaveRegion(Region africanRegion)
        {
            var switzerland = africanRegion.Countries.FirstOrDefault(x => x.CountryCode == "CH");
            if (switzerland != null)
            {
                africanRegion.Countries.Remove(switzerland);
                this._dba.SaveRegion(africanRegion, true);
            }
        }
    }
}
