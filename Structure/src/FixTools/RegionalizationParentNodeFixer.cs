/*
 * Re-parents product structure nodes from TopNode.Assigned to TopNode.Pool. A single UPDATE on
 * NodeLink rewrites the parent of each link whose child is a Node of type 7, 33 or 34, or of
 * subtype 77, and whose parent is the assigned top node. All other links keep their parent.
 */
using System.Linq;
using StructureEnums;

namespace Structure.FixTools
{
    /// <summary>
    /// Fixes the issue when switching from base structure to regionalization structure the parentIds of product structure nodes are not correct
    /// </summary>
    internal class RegionalizationParentNodeFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            dba.OpenDBConnection();
            var allowedNodeTypeIds = new[] { 7, 33, 34 }.Select(x => x.ToString());
            // Placeholders: {0} becomes the list "7, 33, 34", {1} the subtype 77, {2} the old
            // parent TopNode.Assigned and {3} the new parent TopNode.Pool.
            var updateQuery = "UPDATE NodeLink SET NodeLink.ParentID = {3} WHERE (NodeLink.ChildID IN     (SELECT Node.ID FROM Node         WHERE NodeTypeId IN ({0})         OR NodeSubTypeID = {1})) AND NodeLink.ParentID = {2};";
            var updateQueryFinished = string.Format(updateQuery, string.Join(", ",
                allowedNodeTypeIds),
                77,
                TopNode.Assigned,
                TopNode.Pool);
            dba.ExecuteDBNonQuery(updateQueryFinished);
            dba.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            return new System.Version(Helper.LastOpenendWithDmsVersion) <= new System.Version(3, 9, 0, 0);
        }
    }
}
