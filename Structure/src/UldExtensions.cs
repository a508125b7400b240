/*
 * Extension methods over a luminaire product: one gathers every light-emitting object (LEO) in its
 * data-item tree, one copies the product by saving it to a safe array and building a new one from
 * that, and one reduces each LEO to a single lamp-data entry. The exporter combines them by
 * copying a product and then trimming the copy.
 */
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure;

public static class UldExtensions
{
    /// <summary>
    /// Reads the entry to keep first, then empties the LEO and adds that entry back alone. For
    /// example, with three entries and index 1, entry 1 is read, index 0 is removed three times,
    /// and entry 1 is re-added as the only one.
    /// </summary>
    public static void RemoveAllLampDatasExcept(this IProductDisp6 uld, int lampDataToKeepAtIndex)
    {
        foreach (ILightEmittingObjDisp8 leo in uld.GetLeos())
        {
            if (lampDataToKeepAtIndex > leo.NrLampData)
            {
                throw new ArgumentException(
                    $"Der angegebene Index {lampDataToKeepAtIndex} ist größer als die " + $"Anzahl der LampDatas {leo.NrLampData} in einem LEO",
                    nameof(lampDataToKeepAtIndex));
            }

            object lampDataToKeep = leo.LampData[lampDataToKeepAtIndex];

            // The count is read once up front because NrLampData shrinks with each removal.
            int lampDatasCount = leo.NrLampData;
            for (int i = 0; i < lampDatasCount; i++)
            {
                // Index 0 is always removed because each removal shifts the remaining entries
                // down.
                leo.RemoveLampData(0);
            }

            leo.AddLampData(lampDataToKeep);
        }
    }

    public static IProductDisp6 CreateCopy(this IProductDisp6 uld)
    {
        ULDCreatorClass uldCreator = new();
        // Because the copy is rebuilt from the saved array, trimming it leaves the source product
        // as it was.
        object savedUldAsSafeArray = uld.SaveSafeArray();
        return (IProductDisp6)uldCreator.CreateFromSafearray(ref savedUldAsSafeArray);
    }

    /// <summary>
    /// Walks the top-level data items and flattens the LEOs that each one's recursive GetLeos
    /// returns.
    /// </summary>
    public static List<ILightEmittingObjDisp8> GetLeos(this IProductDisp6 uld)
    {
        List<ILightEmittingObjDisp8> leosInUld = new();
        for (int i = 0; i < uld.NrDataItems; i++)
        {
            leosInUld.AddRange(((IDataItemDisp8)uld.DataItem[i]).GetLeos());
        }

        return leosInUld;
    }

    /// <summary>
    /// The order is regular LEOs, then emergency LEOs, then the LEOs of nested data items, depth
    /// first.
    /// </summary>
    public static List<ILightEmittingObjDisp8> GetLeos(this IDataItemDisp8 dataItem)
    {
        List<ILightEmittingObjDisp8> leosInDataItem = new();

        for (int i = 0; i < dataItem.NrLightEmittingObj; i++)
        {
            leosInDataItem.Add((ILightEmittingObjDisp8)dataItem.LightEmittingObj[i]);
        }

        for (int i = 0; i < dataItem.NrEmergencyLightEmittingObj; i++)
        {
            leosInDataItem.Add((ILightEmittingObjDisp8)dataItem.EmergencyLightEmittingObj[i]);
        }

        for (int i = 0; i < dataItem.NrDataItems; i++)
        {
            leosInDataItem.AddRange(((IDataItemDisp8)dataItem.DataItem[i]).GetLeos());
        }

        return leosInDataItem;
    }
}
