/*
 * Builds up product-part groups from search rows, one row per call. A group is found or created by
 * the row's ProductPart name in the shared groups dictionary, and a GroupElement by the row's
 * ParentId inside that group. The same element instance is also registered under the article's own
 * Groups, so the global and per-article views share objects. The row's category then decides the
 * effect. A few categories set a named field on the element, a long list is accepted and ignored,
 * and link, picture, file and PDF categories store a numbered attachment plus a raw text entry in
 * AdditionalInfos. For attachments and infos the first row for a key is kept and later ones are
 * dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Dial.Catalogues;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories
{
    public static class GroupFactory
    {
        /// <summary>
        /// The database argument is stored only when the element is created, so an element keeps
        /// the database of the row that first reached its ParentId.
        /// </summary>
        public static void ReadGroupElement(ConcurrentDictionary<string, Group> groups, BaseArticle article, Dial.Catalogues.SearchTableRx.SearchRow searchRow, Database database)
        {
            // Rows from different articles with the same ProductPart text land in the same group
            // object.
            var groupName = searchRow.ProductPart.ToString();
            var group = groups.GetOrAdd(groupName, _ => new Group
            {
                Elements = new ConcurrentDictionary<int, GroupElement>()
            });
            // NodeId starts as ParentId, but an EntitaetsId row can later overwrite it while the
            // dictionary key stays ParentId.
            var groupElement = group.Elements.GetOrAdd(searchRow.ParentId, _ => new GroupElement
            {
                NodeId = searchRow.ParentId,
                Database = database,
                UsedInArticles = [],
                AdditionalInfos = new(),
                AdditionalPictures = new(),
                AdditionalPdfs = new(),
                AdditionalFiles = new()
            });

            //Groups Product -> Product Part  -> Group (product part)
            _ = article.Groups.GetOrAdd(groupName, _ => new Group
            {
                Elements = new ConcurrentDictionary<int, GroupElement>()
            }).Elements.GetOrAdd(searchRow.ParentId, _ => groupElement);

            // Without this check, every row of the same element would add the article again,
            // because rows arrive one per category.
            if (!groupElement.UsedInArticles.Contains(article))
            {
                groupElement.UsedInArticles.Add(article);
            }

            switch (searchRow.Category)
            {
                case SearchCategories.Stringname:
                    // Name, DescriptionText and the picture and description ids are plain
                    // assignments, so a later row of the same category replaces an earlier one.
                    groupElement.Name = searchRow.GetStringValue();
                    break;
                case SearchCategories.TextZumArtikel:
                    groupElement.DescriptionText = searchRow.GetStringValue();
                    break;
                case SearchCategories.EntitaetsId:
                    // After this assignment NodeId may differ from the key under which the element
                    // is stored in both group dictionaries.
                    groupElement.NodeId = searchRow.NodeId.ValueOrDefault();
                    break;
                case SearchCategories.BilderNr:
                    groupElement.Picture = searchRow.NodeId.ValueOrDefault();
                    break;
                case SearchCategories.BildernrZweit:
                    groupElement.Picture2 = searchRow.NodeId.ValueOrDefault();
                    break;
                case SearchCategories.ZusamenstellungTextTNR:
                    groupElement.DescriptionId = searchRow.NodeId.ValueOrDefault();
                    break;                
                // These categories are accepted and dropped. The switch has no default branch, so
                // any category not listed anywhere is dropped in the same way.
                case SearchCategories.WandelbareTexte:
                case SearchCategories.PositionId:
                case SearchCategories.FuehrungsNr:
                case SearchCategories.Integer1:
                case SearchCategories.Integer2:
                case SearchCategories.HyperlinkAuswahlDeutsch:
                case SearchCategories.HyperlinkAuswahlEnglisch:
                case SearchCategories.HyperlinkAuswahlFranzoesisch:
                case SearchCategories.Eins:
                case SearchCategories.Artikelnr:
                case SearchCategories.Tipnr:
                case SearchCategories.Artikelhauptbildnr:
                case SearchCategories.Artikelmasszeichnungnr:
                case SearchCategories.Ldctnr:
                case SearchCategories.Moduletnr:
                case SearchCategories.MentorKonfigurierterArtikel:
                case SearchCategories.Leditnr:
                case SearchCategories.Anzahl:
                case SearchCategories.Wert:
                case SearchCategories.LampenName:
                case SearchCategories.VerfuegbareLampen:
                case SearchCategories.Netzteil:
                case SearchCategories.Em:
                case SearchCategories.Lampenposition:
                case SearchCategories.Leotnr:
                case SearchCategories.ProduktGruppe:
                case SearchCategories.Copytext:
                case SearchCategories.Zugbelastbarkeit:
                case SearchCategories.Produktnummer:
                case SearchCategories.Gewicht:
                case SearchCategories.Sprache:
                case SearchCategories.Integer3:
                case SearchCategories.Integer4:
                case SearchCategories.UpgradeFuerArtTnr:
                case SearchCategories.Hyperlink:
                case SearchCategories.Lastzone:
                case SearchCategories.Warenvorgang:
                case SearchCategories.Filterarbeitsschritt:
                case SearchCategories.RusProductName:
                case SearchCategories.Anzahlleiter:
                case SearchCategories.Lichtstaerkeverteilung:
                case SearchCategories.TypEnergieVerbrauch:
                case SearchCategories.Potential:
                case SearchCategories.Externlink:
                case SearchCategories.AnzahlUndName:
                case SearchCategories.AnzahlUndLeistung:
                case SearchCategories.AnzahlUndNameUndLeistung:
                case SearchCategories.Heizstab:
                    break;
                // These categories all take the same path: an optional numbered attachment, then
                // one AdditionalInfos entry keyed by the enum name.
                case SearchCategories.HyperLinkTitelDeutsch:
                case SearchCategories.HyperlinkBeschreibungDeutsch:
                case SearchCategories.HyperlinkVerweisDeutsch:
                case SearchCategories.HyperLinkTitelDeutsch2:
                case SearchCategories.HyperlinkAdresseDeutsch:
                case SearchCategories.Level3:
                case SearchCategories.Lv3Weiterblaettern:
                case SearchCategories.Lv3AusfuehrungDeutsch:
                case SearchCategories.Lv3AusfuehrungEnglisch:
                case SearchCategories.HyperLinkTitelEnglisch:
                case SearchCategories.HyperLinkBeschreibungEnglisch:
                case SearchCategories.HyperlinkVerweisEnglisch:
                case SearchCategories.HyperlinkAdresseEnglisch:
                case SearchCategories.HyperLinkTitelFranzoesisch:
                case SearchCategories.HyperLinkBeschreibungFranzoesisch:
                case SearchCategories.HyperlinkVerweisFranzoesisch:
                case SearchCategories.HyperlinkAdresseFranzoesisch:
                case SearchCategories.BilderlinkEins:
                case SearchCategories.BilderlinkZwei:
                case SearchCategories.BilderlinkDrei:
                case SearchCategories.AllgbeschreibungText:
                case SearchCategories.AdditionalPicture1:
                case SearchCategories.AdditionalPicture2:
                case SearchCategories.AdditionalPicture3:
                case SearchCategories.AdditionalPicture4:
                case SearchCategories.AdditionalPicture5:
                case SearchCategories.AdditionalPicture6:
                case SearchCategories.AdditionalPicture7:
                case SearchCategories.AdditionalPicture8:
                case SearchCategories.AdditionalPicture9:
                case SearchCategories.AdditionalPicture10:
                case SearchCategories.AdditionalPicture11:
                case SearchCategories.AdditionalPicture12:
                case SearchCategories.AdditionalPicture13:
                case SearchCategories.AdditionalPicture14:
                case SearchCategories.AdditionalPicture15:
                case SearchCategories.AdditionalPicture16:
                case SearchCategories.AdditionalPicture17:
                case SearchCategories.AdditionalPicture18:
                case SearchCategories.AdditionalPicture19:
                case SearchCategories.AdditionalPicture20:
                case SearchCategories.AdditionalFile1:
                case SearchCategories.AdditionalFile2:
                case SearchCategories.AdditionalFile3:
                case SearchCategories.AdditionalFile4:
                case SearchCategories.AdditionalFile5:
                case SearchCategories.AdditionalFile6:
                case SearchCategories.AdditionalFile7:
                case SearchCategories.AdditionalFile8:
                case SearchCategories.AdditionalFile9:
                case SearchCategories.AdditionalFile10:
                case SearchCategories.AdditionalFile11:
                case SearchCategories.AdditionalFile12:
                case SearchCategories.AdditionalFile13:
                case SearchCategories.AdditionalFile14:
                case SearchCategories.AdditionalFile15:
                case SearchCategories.AdditionalFile16:
                case SearchCategories.AdditionalFile17:
                case SearchCategories.AdditionalFile18:
                case SearchCategories.AdditionalFile19:
                case SearchCategories.AdditionalFile20:
                case SearchCategories.AdditionalPDF1:
                case SearchCategories.AdditionalPDF2:
                case SearchCategories.AdditionalPDF3:
                case SearchCategories.AdditionalPDF4:
                case SearchCategories.AdditionalPDF5:
                case SearchCategories.AdditionalPDF6:
                case SearchCategories.AdditionalPDF7:
                case SearchCategories.AdditionalPDF8:
                case SearchCategories.AdditionalPDF9:
                case SearchCategories.AdditionalPDF10:
                case SearchCategories.AdditionalPDF11:
                case SearchCategories.AdditionalPDF12:
                case SearchCategories.AdditionalPDF13:
                case SearchCategories.AdditionalPDF14:
                case SearchCategories.AdditionalPDF15:
                case SearchCategories.AdditionalPDF16:
                case SearchCategories.AdditionalPDF17:
                case SearchCategories.AdditionalPDF18:
                case SearchCategories.AdditionalPDF19:
                case SearchCategories.AdditionalPDF20:
                    // The digits in the category's enum name choose the slot number. For example,
                    // AdditionalPDF12 gives 12 and Level3 gives 3. A name with no digits, such as
                    // BilderlinkZwei, gives an empty string, TryParse fails, and no file entry is
                    // made.
                    var categoryName = searchRow.Category.ToString();
                    var additionalNumber =
                        new string(categoryName.Where(char.IsNumber).ToArray());
                    // Names whose digits form 0 or no number are excluded here, so those rows only
                    // reach the AdditionalInfos step below.
                    if (int.TryParse(additionalNumber, out var no) &&
                        no > 0)
                    {
                        var addFile = new AdditionalFile(searchRow.Value.ValueOrDefault(), searchRow.NodeId.ValueOrDefault());
                        // Digit-bearing names outside the three attachment families, such as
                        // HyperLinkTitelDeutsch2 giving 2 or Lv3AusfuehrungDeutsch giving 3, match
                        // no prefix. They create no attachment, and the AdditionalFile built above
                        // is discarded.
                        if (categoryName.StartsWith("AdditionalPicture",StringComparison.Ordinal))
                        {
                            // The ContainsKey check keeps the first attachment for a slot and
                            // never calls Add on a key that is already present. A second
                            // AdditionalPicture4 row is ignored.
                            if (!groupElement.AdditionalPictures.ContainsKey(no))
                            {
                                groupElement.AdditionalPictures.Add(no, addFile);
                            }
                        }
                        else if (categoryName.StartsWith("AdditionalPDF",StringComparison.Ordinal))
                        {
                            if (!groupElement.AdditionalPdfs.ContainsKey(no))
                            {
                                groupElement.AdditionalPdfs.Add(no, addFile);
                            }
                        }
                        else if (categoryName.StartsWith("AdditionalFile",StringComparison.Ordinal))
                        {
                            if (!groupElement.AdditionalFiles.ContainsKey(no))
                            {
                                groupElement.AdditionalFiles.Add(no, addFile);
                            }
                        }
                    }

                    // This runs for every category in the group, attachments included. An
                    // AdditionalPDF3 row therefore also leaves its string value under the key
                    // "AdditionalPDF3", and again the first value wins.
                    if (groupElement.AdditionalInfos.ContainsKey(searchRow.Category.ToString()))
                    {
                        break;
                    }

                    groupElement.AdditionalInfos.Add(searchRow.Category.ToString(),
                        searchRow.GetStringValue());
                    break;
                //WeiterElemente
                case SearchCategories.HatElementeUebergeordnet:
                    // The key here is the row's CategoryString rather than the enum name used
                    // above, with the same rule that the first value is kept.
                    if (groupElement.AdditionalInfos.ContainsKey(searchRow.CategoryString))
                    {
                        break;
                    }

                    groupElement.AdditionalInfos.Add(searchRow.CategoryString,
                        searchRow.GetStringValue());
                    break;
                case SearchCategories.Sortiernr:
                    // The same half-to-even rounding and overflow behaviour of Convert.ToInt32
                    // applies here, and a missing Numeric gives SortNo 0.
                    groupElement.SortNo = Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                    break;
            }
        }
    }
}
