/*
 * Maps a modification onto a single lamp. TryCreate succeeds only when the modification references
 * this lamp's id, and it then stores the photometry file's id from the callback. Merge combines
 * the photometry ids of two records, treating 0 as unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public class ULDLightSource : ULDObjectBase
    {
        public int LightSourcePhotometryId { get; set; }

        public static bool TryCreate(Structure.LampGeometry lamp, Structure.Modification structureModification, Func<IEnumerable<Structure.File>, List<int>> fileStorageCallback, out ULDLightSource outLightSource)
        {
            // Assigned before the match check, so the out value is set even when the method
            // returns false.
            outLightSource = new ULDLightSource()
            {
                ULDId = lamp.ID
            };

            // An ID of -1 falls back to the lamp's hash code before matching.
            if (outLightSource.ULDId == -1)
                outLightSource.ULDId = lamp.GetHashCode();

            if (structureModification.ReferenceNodeId != outLightSource.ULDId)
                return false;

            // An empty callback result leaves the id at 0.
            outLightSource.LightSourcePhotometryId = fileStorageCallback(new[] { lamp.PhotometryFile }).FirstOrDefault();
            return true;
        }

        public void Merge(ULDLightSource other)
        {
            // Two nonzero ids throw only when they differ.
            if (LightSourcePhotometryId == 0 && other.LightSourcePhotometryId != 0)
            {
                LightSourcePhotometryId = other.LightSourcePhotometryId;
            }
            else if (LightSourcePhotometryId != 0 && other.LightSourcePhotometryId != 0 && LightSourcePhotometryId != other.LightSourcePhotometryId)
            {
                // Unlike ULDLeo.Merge, a conflict here raises InvalidOperationException.
                throw new System.InvalidOperationException("LightSourceModifications could not be merged");
            }
        }
    }
}
