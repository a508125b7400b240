/*
 * Parses accessory-combination rows into shared AccessoryCombi objects, linking each to the
 * article it appears in and storing its modified name, number, description, picture and LDC
 * modifications. An LDC modification row names a geometry (an equipment or a Leo) and a file id.
 * The geometry is found in or added to the article, and the ModifiedLdc is attached to both the
 * combination and that geometry.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;
using Group = Dial.PlugInComponents.Model.Group;

namespace Dial.PlugInComponents.Factories
{
    public static class AccessoryCombiFactory
    {
        /// <summary>
        /// Thread-safe get-or-add keyed by node id; a new combination starts with empty lists so
        /// callers can append without null checks.
        /// </summary>
        public static AccessoryCombi GetOrCreateAccessoryCombi(
            ConcurrentDictionary<int, AccessoryCombi> accessoryCombis, int accessoryCombiId)
        {
            return accessoryCombis.GetOrAdd(accessoryCombiId, _ => new AccessoryCombi
            {
                NodeId = accessoryCombiId,
                Accessories = new List<Accessory>(),

                UsedInArticles = new List<Article>(),
                ModifiedLdcs = new List<ModifiedLdc>()
            });
        }

        public static void ReadAccessoryCombi(ConcurrentDictionary<int, AccessoryCombi> accessoryCombis,
            ConcurrentDictionary<int, Leo> leos, Article article, SearchRow searchRow)
        {
            // The combination is keyed by the row's ParentId, not its ArticleNodeId, so one
            // combination can be shared by several articles.
            var accessoryCombi = GetOrCreateAccessoryCombi(accessoryCombis, searchRow.ParentId);

            // The Contains checks keep the two-way link free of duplicates when many rows describe
            // the same combination for the same article.
            if (!article.AccessoryCombis.Contains(accessoryCombi)) article.AccessoryCombis.Add(accessoryCombi);
            if (!accessoryCombi.UsedInArticles.Contains(article)) accessoryCombi.UsedInArticles.Add(article);

            switch (searchRow.Category)
            {
                case SearchCategories.GroupName:
                    accessoryCombi.ModifiedName = searchRow.GetStringValue();
                    break;

                case SearchCategories.GroupNumber:
                    accessoryCombi.ModifiedNumber = searchRow.GetStringValue();
                    break;

                case SearchCategories.GroupDescription:
                    accessoryCombi.ModifiedDescription = searchRow.GetStringValue();
                    break;
                case SearchCategories.GroupPicture: // Zeichnung

                    // Stores the row's node id, or its default when the row has none.
                    accessoryCombi.ModifiedPicture =
                        searchRow.NodeId.ValueOrDefault();

                    break;

                case SearchCategories.ModifyLdc:
                    // Unlike the other categories, each ModifyLdc row appends a new ModifiedLdc,
                    // with no check for an existing one on the same geometry.
                    var modifiedLdc = new ModifiedLdc { UsedInArticle = article, AccessoryCombi = accessoryCombi };
                    FillAndAssignModificationLdc(searchRow.Value.ValueOrDefault(), modifiedLdc, leos);

                    accessoryCombi.ModifiedLdcs.Add(modifiedLdc);

                    break;
            }
        }


        /// <summary>
        /// Expects "Type:Id;Prefix:FileId". For example, "Leo:12;File:7" gives geometry type Leo,
        /// geometry id 12 and file id 7, and the second prefix is ignored. A value missing a
        /// separator throws IndexOutOfRangeException, and a non-numeric id throws FormatException.
        /// Any type other than Equipment or Leo only sets the file id and leaves UsedInGeometry
        /// unset.
        /// </summary>
        private static void FillAndAssignModificationLdc(string modificationLdcEntry, ModifiedLdc modifiedLdc,
            ConcurrentDictionary<int, Leo> leos)
        {
            var ldcEntry = modificationLdcEntry.Split(';');
            var rawInformation = ldcEntry[0];
            var rawModifiedLdcEntry = ldcEntry[1];

            var splittedInfos = rawInformation.Split(':');
            var geometryType = splittedInfos[0];
            var geometryId = int.Parse(splittedInfos[1]);

            var modifiedLdcFileId = int.Parse(rawModifiedLdcEntry.Split(':')[1]);

            if (geometryType == "Equipment") ModifyEquipmentWithLdc(modifiedLdc, geometryId);

            if (geometryType == "Leo") ModifyLeoWithLdc(modifiedLdc, geometryId, leos);


            modifiedLdc.ModifiedLdcFileId = modifiedLdcFileId;
        }

        /// <summary>
        /// Searches the article's own Leos first. A missing one comes from the shared dictionary,
        /// which may return a Leo already created for another article, and is then appended to this
        /// article's list.
        /// </summary>
        private static void ModifyLeoWithLdc(ModifiedLdc modifiedLdc, int geometryId,
            ConcurrentDictionary<int, Leo> leos)
        {
            var modifiedLeo = modifiedLdc.UsedInArticle.Leos
                .FirstOrDefault(l => l.NodeId == geometryId);

            if (modifiedLeo is null)
            {
                modifiedLeo = leos.GetOrAdd(geometryId, i => new Leo
                {
                    NodeId = i,
                    UsedInArticle = modifiedLdc.UsedInArticle,
                    LdcModifications = new List<ModifiedLdc>()
                });

                modifiedLdc.UsedInArticle.Leos.Add(modifiedLeo);
            }

            modifiedLdc.UsedInGeometry = modifiedLeo;

            modifiedLeo.LdcModifications.Add(modifiedLdc);
        }

        /// <summary>
        /// Unlike the Leo path, an equipment not yet on the article is created here and added only
        /// to the article's Equipments list, not to a shared dictionary.
        /// </summary>
        private static void ModifyEquipmentWithLdc(ModifiedLdc modifiedLdc, int geometryId)
        {
            var modifiedEquipment = modifiedLdc.UsedInArticle.Equipments
                .FirstOrDefault(equip => equip.NodeId == geometryId);

            if (modifiedEquipment is null)
            {
                modifiedEquipment = new Equipment
                {
                    NodeId = geometryId,
                    UsedInArticle = modifiedLdc.UsedInArticle,
                    LdcModifications = new List<ModifiedLdc>(),
                    Lamps = new List<Lamp>()
                };

                modifiedLdc.UsedInArticle.Equipments.Add(modifiedEquipment);
            }

            modifiedLdc.UsedInGeometry = modifiedEquipment;

            modifiedEquipment.LdcModifications.Add(modifiedLdc);
        }
    }
}
