/*
 * Builds up an equipment graph from search rows, one row per call, through dictionaries the caller
 * shares across calls. Each row first finds or creates the Equipment for its ParentId and links it
 * to the article. Lamp and module rows then find or create a shared entity by NodeId and
 * cross-link it. Every other handled category writes a single value onto the equipment. Because
 * scalar fields are plain assignments, the last row of a category for a given ParentId decides its
 * value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dial.Catalogues;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;

namespace Dial.PlugInComponents.Factories
{
    public static class EquipmentFactory
    {
        /// <summary>
        /// The caller runs this once per row, passing the same three dictionaries each time, so
        /// rows with the same ParentId accumulate on one Equipment.
        /// </summary>
        public static void ReadEquipment(ConcurrentDictionary<int, Equipment> equipments, ConcurrentDictionary<int, Lamp> lamps, ConcurrentDictionary<int, Module> modules, Article article, Dial.Catalogues.SearchTableRx.SearchRow searchRow)
        {
            // UsedInArticle is set only when the equipment is created, so it records the article
            // whose row first reached this ParentId. Later articles only get the equipment added
            // to their own Equipments list.
            var equipment = equipments.GetOrAdd(searchRow.ParentId, id =>
            {
                var en = new Equipment { NodeId = id, UsedInArticle = article, Lamps = new List<Lamp>(), LdcModifications = new List<ModifiedLdc>() };
                return en;
            });
            // The linear Contains check keeps the article's list free of duplicates, since every
            // row under the same parent returns the same equipment.
            if (!article.Equipments.Contains(equipment))
            {
                article.Equipments.Add(equipment);
            }
            switch (searchRow.Category)
            {
                case SearchTableWorksEnums.SearchCategories.Leditnr:
                    // A missing NodeId becomes 0, so rows without an id all share the lamp under
                    // key 0. The factory runs only when the key is absent; every article that
                    // reaches a lamp is linked to it below.
                    var lamp = lamps.GetOrAdd(searchRow.NodeId.ValueOrDefault(), id =>
                    {
                        var la = new Lamp { NodeId = id, UsedInArticles = new List<Article>(), UsedInEquipment = new List<Equipment>(), AdditionalInfos = new Dictionary<string, string>() };
                        return la;
                    });
                    if (!article.Lamps.Contains(lamp)) article.Lamps.Add(lamp);
                    if (!lamp.UsedInArticles.Contains(article)) lamp.UsedInArticles.Add(article);
                    if (!lamp.UsedInEquipment.Contains(equipment))
                    {
                        lamp.UsedInEquipment.Add(equipment);
                    }
                    // Each lamp is listed once per equipment, however many rows refer to it.
                    if (!equipment.Lamps.Contains(lamp))
                    {
                        equipment.Lamps.Add(lamp);
                    }
                    break;
                case SearchTableWorksEnums.SearchCategories.Moduletnr:
                    // As with lamps, a module joins article.Modules for every article that
                    // reaches it. equipment.Module keeps whatever the last Moduletnr row set.
                    var module = modules.GetOrAdd(searchRow.NodeId.ValueOrDefault(), id =>
                    {
                        var mo = new Module { NodeId = id, Channels = new List<Channel>() };
                        return mo;
                    });
                    if (!article.Modules.Contains(module)) article.Modules.Add(module);
                    equipment.Module = module;
                    break;
                case SearchTableWorksEnums.SearchCategories.Wert:
                    // A row without Numeric sets Power to 0 rather than leaving the earlier value,
                    // and so do the other ValueOrDefault assignments below.
                    equipment.Power = searchRow.Numeric.ValueOrDefault();
                    break;
                case SearchTableWorksEnums.SearchCategories.Anzahl:
                    equipment.NrLamps = searchRow.Numeric.ValueOrDefault();
                    break;
                case SearchTableWorksEnums.SearchCategories.AnzahlUndName:
                    equipment.NrLampsAndName = searchRow.Value.ValueOrDefault();
                    break;
                case SearchTableWorksEnums.SearchCategories.AnzahlUndLeistung:
                    equipment.NrLampsAndPower = new Tuple<string, double>(searchRow.Value.ValueOrDefault(), searchRow.Numeric.ValueOrDefault());
                    break;
                case SearchTableWorksEnums.SearchCategories.AnzahlUndNameUndLeistung:
                    equipment.NrLampsAndNameAndPower = new Tuple<string, double>(searchRow.Value.ValueOrDefault(), searchRow.Numeric.ValueOrDefault());
                    break;
                case SearchTableWorksEnums.SearchCategories.Ldctnr:
                    equipment.Ldc = searchRow.NodeId.ValueOrDefault();
                    break;
                case SearchTableWorksEnums.SearchCategories.Leotnr:
                    equipment.LeoId = searchRow.NodeId.ValueOrDefault();
                    break;
                case SearchTableWorksEnums.SearchCategories.Sortiernr:
                    // Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4. It
                    // throws OverflowException for values outside the int range.
                    equipment.SortNo = Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                    break;
                case SearchTableWorksEnums.SearchCategories.Lichtstaerkeverteilung:
                    // Only an exact 1.0 turns the flag on. Values such as 0.999 or 2, or a missing
                    // Numeric, turn it off.
                    equipment.UseLampPhotometry = searchRow.Numeric.ValueOrDefault().Equals(1d);
                    break;
                case SearchTableWorksEnums.SearchCategories.Lampenposition:
                    equipment.Position = searchRow.Value.ValueOrDefault();
                    break;
                // A Heizstab row, like any category not listed, still creates the equipment and
                // links it to the article but sets no field.
                case SearchTableWorksEnums.SearchCategories.Heizstab:
                    break;
            }
        }
    }
}
