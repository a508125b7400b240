/*
 * Builds the per-geometry part of a modification record, keeping emergency and normal
 * light-emitting objects in separate lists. TryCreate fills at most one of those lists with one
 * entry and reports whether anything applied. Merge combines two records for the same geometry,
 * list by list, with the same fill-or-merge rule as the modification record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public class ULDDataItem : ULDObjectBase
    {
        public List<ULDLeo> Leos { get; set; } = new();

        public List<ULDLeo> EmergencyLeos { get; set; } = new();

        public static bool TryCreate(DataItem dataItem, Modification uldModification, Func<IEnumerable<File>, List<int>> fileStorageCallback,
                                     out ULDDataItem uldDataItem)
        {
            // ULDId comes from Geo.ID; the value -1 is replaced by Geo's hash code, so that id
            // depends on GetHashCode of the Geo object.
            uldDataItem = new ULDDataItem {ULDId = dataItem.Geo.ID};
            if (uldDataItem.ULDId == -1)
            {
                uldDataItem.ULDId = dataItem.Geo.GetHashCode();
            }
            // When the modification refers to this geometry itself, the result is a success with
            // both lists empty.
            if (uldModification.ReferenceNodeId == uldDataItem.ULDId)
            {
                return true;
            }
            // Entries that ULDLeo.TryCreate rejects are skipped, and the loop returns after the
            // first accepted one; an empty or fully rejected LEOList gives false.
            foreach (var leo in dataItem.LEOList)
            {
                // The surface's Emergency flag decides which list gets the entry.
                if (leo.LightEmittingSurface.Emergency)
                {
                    if (!ULDLeo.TryCreate(leo, uldModification, fileStorageCallback, out var emergencyLeo))
                    {
                        continue;
                    }
                    uldDataItem.EmergencyLeos.Add(emergencyLeo);
                    return true;
                }
                else
                {
                    if (!ULDLeo.TryCreate(leo, uldModification, fileStorageCallback, out var normalLeo))
                    {
                        continue;
                    }
                    uldDataItem.Leos.Add(normalLeo);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each list is handled on its own: an empty list here adopts other's list by reference,
        /// and otherwise entries are merged by ULDId or appended when no match is found.
        /// </summary>
        public void Merge(ULDDataItem other)
        {
            if (!this.Leos.Any() && other.Leos.Any())
            {
                this.Leos = other.Leos;
            }
            else if (other.Leos.Any())
            {
                foreach (var otherLeo in other.Leos)
                {
                    var thisLeo = this.Leos.FirstOrDefault(x => x.ULDId == otherLeo.ULDId);
                    if (thisLeo != null)
                    {
                        thisLeo.Merge(otherLeo);
                    }
                    else
                    {
                        this.Leos.Add(otherLeo);
                    }
                }
            }

            if (!this.EmergencyLeos.Any() && other.EmergencyLeos.Any())
            {
                this.EmergencyLeos = other.EmergencyLeos;
            }
            else if (other.EmergencyLeos.Any())
            {
                foreach (var otherEmergencyLeo in other.EmergencyLeos)
                {
                    var thisEmergencyLeo = this.EmergencyLeos.FirstOrDefault(x => x.ULDId == otherEmergencyLeo.ULDId);
                    if (thisEmergencyLeo != null)
                    {
                        thisEmergencyLeo.Merge(otherEmergencyLeo);
                    }
                    else
                    {
                        this.EmergencyLeos.Add(otherEmergencyLeo);
                    }
                }
            }
        }
    }
}
