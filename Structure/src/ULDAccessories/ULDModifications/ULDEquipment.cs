/*
 * Builds an equipment-level modification record from lamp data and combines records that point at
 * the same equipment. TryCreate works out the equipment id, then either stores the photometry file
 * id when the modification targets this equipment or hands the lamp to ULDLightSource.TryCreate.
 * Merge folds another record's light sources into this one by ULDId and reconciles the two
 * photometry ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public class ULDEquipment : ULDObjectBase
    {
        public List<ULDLightSource> LightSources { get; set; } = new();

        public int EquipmentPhotometryId { get; set; }

        /// <summary>
        /// On a direct match it stores the photometry file id, and otherwise it descends into the
        /// lamp's light source.
        /// </summary>
        public static bool TryCreate(LampData lampData, Modification structureModification, Func<IEnumerable<File>, List<int>> fileStorageCallback,
                                     out ULDEquipment equipment)
        {
            equipment = new ULDEquipment {ULDId = lampData.Equip.ID};
            if (equipment.ULDId == -1)
            {
                // An ID of -1 is replaced by the equipment object's hash code, which is then the
                // value compared with ReferenceNodeId below.
                equipment.ULDId = lampData.Equip.GetHashCode();
            }
            if (structureModification.ReferenceNodeId == equipment.ULDId)
            {
                // FirstOrDefault yields 0 when no file is stored, and 0 means "no photometry" in
                // Merge.
                equipment.EquipmentPhotometryId = fileStorageCallback(new[] {lampData.Equip.PhotometryFile}).FirstOrDefault();
                return true;
            }
            if (ULDLightSource.TryCreate(lampData.Lamp, structureModification, fileStorageCallback, out var lightModObject))
            {
                equipment.LightSources.Add(lightModObject);
                return true;
            }
            // On failure the out value is still a new object that carries only its id.
            return false;
        }

        public void Merge(ULDEquipment other)
        {
            if (!this.LightSources.Any() && other.LightSources.Any())
            {
                // The other list is taken by reference rather than copied, so later changes to
                // either record's LightSources show up in both.
                this.LightSources = other.LightSources;
            }
            else if (other.LightSources.Any())
            {
                foreach (var otherLightSource in other.LightSources)
                {
                    // Entries appended earlier in this loop are also candidates here, so two
                    // entries in other with the same ULDId end up merged into one.
                    var thisLightSource = this.LightSources.FirstOrDefault(x => x.ULDId == otherLightSource.ULDId);
                    if (thisLightSource != null)
                    {
                        thisLightSource.Merge(otherLightSource);
                    }
                    else
                    {
                        this.LightSources.Add(otherLightSource);
                    }
                }
            }
            // A photometry id of 0 is filled from the other side, and two non-zero ids conflict
            // only when they differ.
            if (this.EquipmentPhotometryId == 0 && other.EquipmentPhotometryId != 0)
            {
                this.EquipmentPhotometryId = other.EquipmentPhotometryId;
            }
            else if (this.EquipmentPhotometryId != 0 && other.EquipmentPhotometryId != 0 && this.EquipmentPhotometryId != other.EquipmentPhotometryId)
            {
                throw new InvalidOperationException("EquipmentModifications could not be merged");
            }
        }
    }
}
