/*
 * Builds and combines the modification record of a light-emitting object. TryCreate attaches a
 * modification either to the object's own surface photometry or to one of its equipments, turning
 * files into integer ids through a caller-supplied callback. Merge folds another record into this
 * one, matching equipments by ULDId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public class ULDLeo : ULDObjectBase
    {
        public int LEOPhotometryId { get; set; }

        public List<ULDEquipment> Equipments { get; set; } = new List<ULDEquipment>();

        public static bool TryCreate(Structure.LEO leo, Structure.Modification structureModification, Func<IEnumerable<Structure.File>, List<int>> fileStorageCallback, out ULDLeo uldLeo)
        {
            // uldLeo is set before any check, so it exists even when the method returns false.
            uldLeo = new ULDLeo()
            {
                ULDId = leo.LightEmittingSurface.ID
            };

            // An ID of -1 falls back to the hash code, and ReferenceNodeId is then compared with
            // that value.
            if (uldLeo.ULDId == -1)
                uldLeo.ULDId = leo.LightEmittingSurface.GetHashCode();

            if (structureModification.ReferenceNodeId == uldLeo.ULDId)
            {
                // When the callback returns no ids, FirstOrDefault gives 0, which means no
                // photometry.
                uldLeo.LEOPhotometryId = fileStorageCallback(new[] { leo.LightEmittingSurface.LDC })
                    .FirstOrDefault();
                return true;
            }

            // Optional lamp data come first and the main LampData last; nulls are skipped below.
            var lampDataCollection = new List<Structure.LampData>(leo.LampDataOptionals ?? Enumerable.Empty<Structure.LampData>());
            lampDataCollection.Add(leo.LampData);

            // The first lamp data that yields a match ends the search with true.
            foreach (var lampData in lampDataCollection.Where(x => x != null))
            {
                var uldEquipment = uldLeo.Equipments.FirstOrDefault(x => x.ULDId == lampData.Equip.ID);
                if (uldEquipment == null)
                {
                    if (ULDEquipment.TryCreate(lampData, structureModification, fileStorageCallback, out var createdEquipment))
                    {
                        uldLeo.Equipments.Add(createdEquipment);
                        return true;
                    }
                }
                else
                {
                    if (ULDLightSource.TryCreate(lampData.Lamp, structureModification, fileStorageCallback, out var lightSource))
                    {
                        uldEquipment.LightSources.Add(lightSource);
                        return true;
                    }
                }
            }
            return false;
        }

        public void Merge(ULDLeo other)
        {
            if (!Equipments.Any() && other.Equipments.Any())
            {
                // Takes other's list object itself, not a copy, so both records then share it.
                Equipments = other.Equipments;
            }
            else if (other.Equipments.Any())
            {
                foreach (var otherEquipment in other.Equipments)
                {
                    var equipment = Equipments.FirstOrDefault(x => x.ULDId == otherEquipment.ULDId);
                    if (equipment != null)
                    {
                        equipment.Merge(otherEquipment);
                    }
                    else
                    {
                        Equipments.Add(otherEquipment);
                    }
                }
            }

            // 0 and 5 gives 5, 5 and 0 keeps 5, and 5 and 7 throws, after the equipments have
            // already been merged.
            if (LEOPhotometryId == 0 && other.LEOPhotometryId != 0)
            {
                LEOPhotometryId = other.LEOPhotometryId;
            }
            else if (LEOPhotometryId != 0 && other.LEOPhotometryId != 0 && LEOPhotometryId != other.LEOPhotometryId)
            {
                throw new UldUserdefinedPropertyAccessoryException("LEOModifications could not be merged");
            }
        }
    }
}
