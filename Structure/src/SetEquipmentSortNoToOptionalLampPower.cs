using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure;

/// <summary>
/// Sets the SortNo of all Equipments to the LampPower defined in the LampData from the LampDataOptional
/// </summary>
[Obsolete("Die Funktionalität dieser Klasse scheint nicht den Erwartungen des Entwicklers während der Entwicklung zu entsprechen und sollte nicht verwendet werden.", true)]
public class SetEquipmentSortNoToOptionalLampPower : IObjectModificator<Article>
{
    /// <summary>
    /// Marked obsolete with error, so no caller can compile against it. SortNo takes the lamp power
    /// cast to int, dropping the fraction: 35.8 becomes 35.
    /// </summary>
    public void Modify(Article operand)
    {
        List<DataItem> dataItems;

        // A failure to get data items is treated as having none, so nothing is changed.
        try
        {
            dataItems = ULDEngine.GetDataItems(operand);
        }
        catch (Exception)
        {
            dataItems = [];
        }

        foreach (DataItem dataItem in dataItems)
        {
            foreach (LampData lampData in dataItem.LEOList.SelectMany(leo => leo.LampDataOptionals))
                lampData.Equip.SortNo = (int)lampData.Lamp.LampData.Power;
        }
    }
}
