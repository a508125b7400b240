/*
 * Reads and writes the geometry part of a catalog database: plain, equipment, photometric and
 * luminaire-case geometries, geometry combinations and optionals, and their per-axis
 * modifications, geometry data rows, light emitting object heights and maintenance factor sets.
 * The save methods treat an ID of -1 as "not yet stored": they create a node or row, write its ID
 * back onto the object, then save each child and link it under the parent through
 * StructureRepository. For an already stored object they delete the relevant links first and then
 * rebuild them. The read methods assemble objects from the Link and Node tables, recursing through
 * combis, optionals and geometry lists, and keep finished objects in RepositoryStorage.ObjectCache
 * when UseCatalogueCache is on. RepositoryStorage.TempIdTable is shared state that both saving and
 * loading fill with luminaire-case relations, and each method passes its transaction flag down to
 * every database call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// Provides all geometry data storage related functions.
    /// </summary>
    internal class GeometryRepository : DataRepository
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryRepository"/> class.
        /// </summary>
        /// <param name="dbi">Database interface</param>
        public GeometryRepository(DBI dbi) : base(dbi)
        {
        }
        #endregion Constructor

        #region Functions


        /// <summary>
        /// Stores a geometry into the catalog incl. all files.
        /// </summary>
        /// <param name="geo">geometry to store.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry.</returns>
        public int SaveGeometry(Geometry geo, bool transaction)
        {
            // Collaborating repositories and the shared RepositoryStorage are resolved from the
            // Locator on each call rather than held in fields. StructureRepository owns nodes,
            // informations and links, FileRepository owns files, and PhotometryRepository owns
            // photometric data and maintenance factor sets.
            var structureRepo = Locator.Resolve<StructureRepository>();
            var fileRepo = Locator.Resolve<FileRepository>();
            var photoRepo = Locator.Resolve<PhotometryRepository>();
            var rs = Locator.Resolve<RepositoryStorage>();

            // A NodeSubType of -1 is rejected before anything is written, so no node row is
            // created for a geometry whose subtype is unknown. Any other value is passed to
            // CreateNewNode unchanged in the new-node branch.
            var subTypeId = geo.NodeSubType;
            if (subTypeId == -1)
            {
                throw new Exception("NodeSubType unknown");
            }

            // ID -1 selects the insert branch, which creates a new Geometry node and saves every
            // child. The else branch keeps the existing ID, clears the node's links and rebuilds
            // them from the object's current state.
            if (geo.ID == -1)
            {
                // The new node gets type Geometry, the geometry's own subtype and an empty string.
                // Its ID is the parent of every link created in this branch.
                var id = structureRepo.CreateNewNode((int)NodeTypes.Geometry, subTypeId, string.Empty, transaction);
                if (geo.GeoData is { })
                {
                    // Forcing the GeometryData ID to -1 makes SaveGeometryData take its INSERT
                    // path with a fresh ID from GetNextFreeId. This holds even when the object was
                    // loaded from another node and still carries that node's row ID.
                    geo.GeoData.ID = -1;
                    var geoDataId = SaveGeometryData(geo.GeoData, transaction);
                    // The link pairs parent table Nodes with child table Geometry, which is the
                    // pairing GetGeometryData filters on when it reads the data back.
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geoDataId, StructureEnums.TableNames.Geometry);
                }

                // The new ID is written back to the object before SaveInformationList and
                // SaveLangDepInfoList receive it. Callers such as SaveGeometryCombi and
                // SaveGeometryOptional use the returned value to link this geometry under their
                // own node.
                geo.ID = id;
                structureRepo.SaveInformationList(geo, transaction);
                structureRepo.SaveLangDepInfoList(geo, transaction);

                // Each variable stays -1 when its axis has no modification, and the link step
                // below skips those. Axes are numbered 1, 2 and 3 for X, Y and Z, the same numbers
                // GetGeometryModificationList uses to put rows back into ModX, ModY and ModZ.
                int modXId = -1;
                int modYId = -1;
                int modZId = -1;
                if (geo.ModX is { })
                {
                    // The stored axis comes from this argument, not from the modification object.
                    // Unlike the geometry data above, the modification's ID is not reset. A
                    // modification that already has an ID is therefore updated in place by
                    // SaveGeometryModification, and that same row is linked to the new node.
                    modXId = SaveGeometryModification(geo.ModX, 1, transaction);
                }

                if (geo.ModY is { })
                {
                    modYId = SaveGeometryModification(geo.ModY, 2, transaction);
                }

                if (geo.ModZ is { })
                {
                    modZId = SaveGeometryModification(geo.ModZ, 3, transaction);
                }

                // Links are created only after all three modifications have been saved. Each link
                // uses child table GeometryModification, which is the value
                // GetGeometryModificationList filters on.
                if (modXId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modXId, StructureEnums.TableNames.GeometryModification);
                }

                if (modYId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modYId, StructureEnums.TableNames.GeometryModification);
                }

                if (modZId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modZId, StructureEnums.TableNames.GeometryModification);
                }

                // Null entries in Files are skipped. Every other file has its ID set to -1 before
                // FileRepository.SaveFile; in this class's own save methods, -1 marks a record not
                // yet stored. The file is linked with child table Nodes, the same as other child
                // nodes.
                foreach (var file in geo.Files.Where(file => file is { }))
                {
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                // Only a PhotometricGeometry carries photometric data, heights and maintenance
                // factor sets. The pattern match both tests the runtime type and gives typed
                // access to those members.
                if (geo is PhotometricGeometry photoGeo)
                {
                    if (photoGeo.PhotoData is { })
                    {
                        // PhotoData's ID is reset to -1 before SavePhotometryData, the same as
                        // GeometryData above. The returned ID is linked with child table
                        // Luminaire.
                        photoGeo.PhotoData.ID = -1;
                        var photoDataId = photoRepo.SavePhotometryData(photoGeo.PhotoData, transaction);
                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, photoDataId, StructureEnums.TableNames.Luminaire);
                    }

                    if (photoGeo.CHeights is { })
                    {
                        // Height rows are shared between geometries. CheckGeometryHeightLEOInDB
                        // looks for a row with the same four C-plane heights, and a new row is
                        // inserted only when it returns -1. For example, if heights
                        // 2.0/2.0/2.0/2.0 are already stored under ID 17, this node is linked to
                        // 17 and no duplicate row is added.
                        var heightId = CheckGeometryHeightLEOInDB(photoGeo.CHeights, transaction);
                        if (heightId == -1)
                        {
                            // The reset is required: SaveGeometryHeightLEO throws for any ID other
                            // than -1.
                            photoGeo.CHeights.ID = -1;
                            heightId = SaveGeometryHeightLEO(photoGeo.CHeights, transaction);
                        }

                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, heightId, StructureEnums.TableNames.GeometryHeightLightEmittingObject);
                    }

                    if (photoGeo.PhotometryMFs is { })
                    {
                        foreach (var phMf in photoGeo.PhotometryMFs)
                        {
                            // Maintenance factor sets follow the same look-up-then-insert rule
                            // through PhotometryRepository, so an identical set is linked again
                            // rather than stored twice. Each entry in the list gets its own link
                            // under child table LightEmittingObjectMF.
                            var phMfId = photoRepo.CheckPhotometryMFInDB(phMf, transaction);
                            if (phMfId == -1)
                            {
                                phMf.ID = -1;
                                phMfId = photoRepo.SavePhotometryMF(phMf, transaction);
                            }

                            structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, phMfId, StructureEnums.TableNames.LightEmittingObjectMF);
                        }
                    }
                }

                // This registration runs only when both the geometry and its parent have subtype
                // LuminaireCase. The geometry becomes a key in the shared
                // RepositoryStorage.TempIdTable with its parent as the value; GetLuminaireCase
                // fills the same table while reading.
                if (geo.NodeSubType == (int)StructureEnums.NodeSubTypes.LuminaireCase && geo.Parent is { } && geo.Parent.NodeSubType == (int)StructureEnums.NodeSubTypes.LuminaireCase)
                {
                    rs.TempIdTable.Add(geo, geo.Parent); // add luminaire as value and luminaire-case as key
                }

                return id;
            }
            else
            {
                // Update branch: the stored node ID is reused and no new node is created.
                var id = geo.ID;
                if (geo.GeoData is { })
                {
                    // Here the GeometryData keeps its ID, so SaveGeometryData updates that row
                    // when an ID is set and inserts when it is -1. The Geometry-type link is
                    // deleted and then created again, so the node ends up linked to the returned
                    // row.
                    var geoDataId = SaveGeometryData(geo.GeoData, transaction);
                    structureRepo.DeleteLinkByChildType(id, (int)StructureEnums.TableNames.Geometry, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geoDataId, StructureEnums.TableNames.Geometry);
                }

                // Informations and language dependent informations are deleted before the lists
                // are saved again, so the stored set mirrors the object instead of growing with
                // each save. Node links are removed here as well, ahead of SaveFileList further
                // down.
                structureRepo.DeleteAllInfoLinks(id, transaction);
                structureRepo.DeleteAllLangDepInfoLinks(id, transaction);
                structureRepo.DeleteAllNodeLinks(id, transaction);
                structureRepo.SaveInformationList(geo, transaction);
                structureRepo.SaveLangDepInfoList(geo, transaction);

                // All modification links are dropped before re-saving. A modification that has
                // since been removed from the object, for example ModZ set to null, therefore
                // loses its link. This method does not delete the GeometryModification row itself.
                structureRepo.DeleteLinkByChildType(id, (int)StructureEnums.TableNames.GeometryModification, transaction);

                int modXId = -1;
                int modYId = -1;
                int modZId = -1;
                if (geo.ModX is { })
                {
                    // In this branch too, the modification's own ID decides between update and
                    // insert inside SaveGeometryModification.
                    modXId = SaveGeometryModification(geo.ModX, 1, transaction);
                }

                if (geo.ModY is { })
                {
                    modYId = SaveGeometryModification(geo.ModY, 2, transaction);
                }

                if (geo.ModZ is { })
                {
                    modZId = SaveGeometryModification(geo.ModZ, 3, transaction);
                }

                if (modXId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modXId, StructureEnums.TableNames.GeometryModification);
                }

                if (modYId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modYId, StructureEnums.TableNames.GeometryModification);
                }

                if (modZId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modZId, StructureEnums.TableNames.GeometryModification);
                }

                // Files of a stored geometry go through FileRepository.SaveFileList with the node
                // ID, instead of the per-file reset-and-link loop used in the insert branch.
                fileRepo.SaveFileList(geo.ID, geo.Files, transaction);

                if (geo is PhotometricGeometry)
                {
                    // The 'as' cast cannot yield null here, because the enclosing 'is' test has
                    // already matched the type.
                    var photoGeo = geo as PhotometricGeometry;

                    if (photoGeo.PhotoData is { })
                    {
                        // PhotoData keeps its ID in this branch, unlike the insert branch. The
                        // Luminaire link is created only if it is missing.
                        var photoDataId = photoRepo.SavePhotometryData(photoGeo.PhotoData, transaction);
                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, photoDataId, StructureEnums.TableNames.Luminaire);
                    }

                    // Height links are removed before re-linking. A geometry whose CHeights is now
                    // null ends up with no height link, and one whose heights changed is linked to
                    // the matching, possibly shared, row. Rows shared with other geometries are
                    // not edited.
                    structureRepo.DeleteLinkByChildType(geo.ID, (int)StructureEnums.TableNames.GeometryHeightLightEmittingObject, transaction);

                    if (photoGeo.CHeights is { })
                    {
                        var heightId = CheckGeometryHeightLEOInDB(photoGeo.CHeights, transaction);
                        if (heightId == -1)
                        {
                            photoGeo.CHeights.ID = -1;
                            heightId = SaveGeometryHeightLEO(photoGeo.CHeights, transaction);
                        }

                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, heightId, StructureEnums.TableNames.GeometryHeightLightEmittingObject);
                    }

                    // Removing every LightEmittingObjectMF link first lets the loop below rebuild
                    // exactly the current list. A null or empty PhotometryMFs leaves the geometry
                    // with no maintenance factor links.
                    structureRepo.DeleteLinkByChildType(geo.ID, (int)StructureEnums.TableNames.LightEmittingObjectMF, transaction);

                    if (photoGeo.PhotometryMFs is { })
                    {
                        foreach (var phMf in photoGeo.PhotometryMFs)
                        {
                            var phMfId = photoRepo.CheckPhotometryMFInDB(phMf, transaction);
                            if (phMfId == -1)
                            {
                                phMf.ID = -1;
                                phMfId = photoRepo.SavePhotometryMF(phMf, transaction);
                            }

                            structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, phMfId, StructureEnums.TableNames.LightEmittingObjectMF);
                        }
                    }
                }

                // This is the same TempIdTable registration as in the insert branch, repeated on
                // every save of a stored luminaire-case geometry.
                if (geo.NodeSubType == (int)StructureEnums.NodeSubTypes.LuminaireCase && geo.Parent is { } && geo.Parent.NodeSubType == (int)StructureEnums.NodeSubTypes.LuminaireCase)
                {
                    rs.TempIdTable.Add(geo, geo.Parent); // add luminaire as value and luminaire-case as key
                }

                return id;
            }
        }

        /// <summary>
        /// Stores a geometry-combi into the catalog incl. all files.
        /// </summary>
        /// <param name="geoCombi">geometry-combi to store.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-combi.</returns>
        public int SaveGeometryCombi(GeometryCombi geoCombi, bool transaction)
        {
            // This method is the hub of the save recursion. It calls itself for nested combis,
            // calls SaveGeometryCombiOptional (which calls back into this method), and calls
            // SaveGeometryOptional and SaveGeometry for the remaining children. Each saved child's
            // returned ID is then linked under this node.
            var structureRepo = Locator.Resolve<StructureRepository>();
            var fileRepo = Locator.Resolve<FileRepository>();

            if (geoCombi.ID == -1)
            {
                // A combination node is created with subtype 0 and an empty string. Unlike
                // SaveGeometry, no subtype check is made first.
                var id = structureRepo.CreateNewNode((int)NodeTypes.GeometryCombination, 0, string.Empty, transaction);
                geoCombi.ID = id;
                structureRepo.DeleteAllNodeLinks(geoCombi.ID, transaction);
                // The new ID is set on the object before the information lists are saved, so those
                // calls see the stored node's ID.
                structureRepo.SaveInformationList(geoCombi, transaction);
                structureRepo.SaveLangDepInfoList(geoCombi, transaction);

                // Per-axis modifications are handled exactly as in SaveGeometry: axis 1 for ModX,
                // 2 for ModY and 3 for ModZ, with a link only for axes that have a modification.
                int modXId = -1;
                int modYId = -1;
                int modZId = -1;
                if (geoCombi.ModX is { })
                {
                    modXId = SaveGeometryModification(geoCombi.ModX, 1, transaction);
                }

                if (geoCombi.ModY is { })
                {
                    modYId = SaveGeometryModification(geoCombi.ModY, 2, transaction);
                }

                if (geoCombi.ModZ is { })
                {
                    modZId = SaveGeometryModification(geoCombi.ModZ, 3, transaction);
                }

                if (modXId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modXId, StructureEnums.TableNames.GeometryModification);
                }

                if (modYId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modYId, StructureEnums.TableNames.GeometryModification);
                }

                if (modZId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modZId, StructureEnums.TableNames.GeometryModification);
                }

                // Children are saved in a fixed order: combi-optionals, nested combis, optionals,
                // then geometries. Each is linked with child table Nodes. GetGeometryCombi reads
                // them back with separate sub-node queries per node type, so this order does not
                // decide how they are grouped on load.
                foreach (var geometryCombiOptional in geoCombi.GeometryCombiOptionals)
                {
                    var geometryCombiOptionalId = SaveGeometryCombiOptional(geometryCombiOptional, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiOptionalId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometryCombi in geoCombi.GeometryCombis)
                {
                    // Recursive call: a nested combi is saved together with all its own children
                    // before it is linked under this node, and its returned node ID becomes the
                    // link's child.
                    var geometryCombiId = SaveGeometryCombi(geometryCombi, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometryOptional in geoCombi.GeometryOptionals)
                {
                    var geometryOptionalId = SaveGeometryOptional(geometryOptional, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryOptionalId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometry in geoCombi.Geometries)
                {
                    int geometryId;
                    // A LinkOnly geometry is not saved here, only its existing ID is linked.
                    // GetGeometryList sets this flag on the modules, filters and lamps it loads.
                    if (!geometry.LinkOnly)
                    {
                        geometryId = SaveGeometry(geometry, transaction);
                    }
                    else
                    {
                        geometryId = geometry.ID;
                    }

                    // A link is created only for an ID other than -1, so a LinkOnly geometry that
                    // was never stored is passed over without error.
                    if (geometryId != -1)
                    {
                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryId, StructureEnums.TableNames.Nodes);
                    }
                }

                // Files are saved one by one with their IDs set to -1 and linked as child nodes,
                // as in the insert branch of SaveGeometry.
                foreach (var file in geoCombi.Files)
                {
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                return id;
            }
            else
            {
                // Update branch: informations are replaced, then all node links and modification
                // links are dropped, so the children saved below are linked afresh.
                var id = geoCombi.ID;
                structureRepo.DeleteAllInfoLinks(geoCombi.ID, transaction);
                structureRepo.DeleteAllLangDepInfoLinks(geoCombi.ID, transaction);
                structureRepo.SaveInformationList(geoCombi, transaction);
                structureRepo.SaveLangDepInfoList(geoCombi, transaction);
                // Dropping node links is what detaches children that are no longer in the lists.
                // This method itself deletes no child nodes.
                structureRepo.DeleteAllNodeLinks(geoCombi.ID, transaction);
                structureRepo.DeleteLinkByChildType(geoCombi.ID, (int)StructureEnums.TableNames.GeometryModification, transaction);

                int modXId = -1;
                int modYId = -1;
                int modZId = -1;
                if (geoCombi.ModX is { })
                {
                    // Modifications are re-saved after their links were removed just above, and
                    // only axes with a modification are linked again.
                    modXId = SaveGeometryModification(geoCombi.ModX, 1, transaction);
                }

                if (geoCombi.ModY is { })
                {
                    modYId = SaveGeometryModification(geoCombi.ModY, 2, transaction);
                }

                if (geoCombi.ModZ is { })
                {
                    modZId = SaveGeometryModification(geoCombi.ModZ, 3, transaction);
                }

                if (modXId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modXId, StructureEnums.TableNames.GeometryModification);
                }

                if (modYId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modYId, StructureEnums.TableNames.GeometryModification);
                }

                if (modZId != -1)
                {
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, modZId, StructureEnums.TableNames.GeometryModification);
                }

                foreach (var geometryCombiOptional in geoCombi.GeometryCombiOptionals)
                {
                    var geometryCombiOptionalId = SaveGeometryCombiOptional(geometryCombiOptional, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiOptionalId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometryCombi in geoCombi.GeometryCombis)
                {
                    // Nested combis are saved recursively even when they already have an ID, so
                    // updating a top-level combi also updates the whole subtree it holds.
                    var geometryCombiId = SaveGeometryCombi(geometryCombi, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometryOptional in geoCombi.GeometryOptionals)
                {
                    var geometryOptionalId = SaveGeometryOptional(geometryOptional, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryOptionalId, StructureEnums.TableNames.Nodes);
                }

                foreach (var geometry in geoCombi.Geometries)
                {
                    int geometryId;
                    // The same LinkOnly rule as in the insert branch: only the existing ID is
                    // linked, and the geometry itself is not saved.
                    if (!geometry.LinkOnly)
                    {
                        geometryId = SaveGeometry(geometry, transaction);
                    }
                    else
                    {
                        geometryId = geometry.ID;
                    }

                    if (geometryId != -1)
                    {
                        structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryId, StructureEnums.TableNames.Nodes);
                    }
                }

                // Files of a stored combi go through SaveFileList, as in SaveGeometry's update
                // branch.
                fileRepo.SaveFileList(geoCombi.ID, geoCombi.Files, transaction);

                // The ID is returned unchanged, since no node is created in this branch.
                return geoCombi.ID;
            }
        }

        /// <summary>
        /// Stores a geometry-combi-optional into the catalog incl. all files.
        /// </summary>
        /// <param name="geoCombiOpt">geometry-combi-optional to store.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-combi-optional.</returns>
        public int SaveGeometryCombiOptional(GeometryCombiOptional geoCombiOpt, bool transaction)
        {
            // A combi-optional holds only nested combis and files, so it has no modifications.
            // Each combi is saved through SaveGeometryCombi and linked as a child node.
            var structureRepo = Locator.Resolve<StructureRepository>();
            var fileRepo = Locator.Resolve<FileRepository>();

            int id;
            if (geoCombiOpt.ID == -1)
            {
                // The new node has type GeometryOptionalCombination and subtype 0, and its ID is
                // written back before the information lists are saved.
                id = structureRepo.CreateNewNode((int)NodeTypes.GeometryOptionalCombination, 0, string.Empty, transaction);
                geoCombiOpt.ID = id;
                structureRepo.DeleteAllNodeLinks(geoCombiOpt.ID, transaction);
                structureRepo.SaveInformationList(geoCombiOpt, transaction);
                structureRepo.SaveLangDepInfoList(geoCombiOpt, transaction);

                foreach (var geometryCombi in geoCombiOpt.GeometryCombis)
                {
                    // This call can recurse back into this method through the combi's own
                    // GeometryCombiOptionals.
                    var geometryCombiId = SaveGeometryCombi(geometryCombi, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiId, StructureEnums.TableNames.Nodes);
                }

                foreach (var file in geoCombiOpt.Files)
                {
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                return id;
            }
            else
            {
                // Update branch: node links are dropped, the information lists are saved, and then
                // combis and files are linked again.
                id = geoCombiOpt.ID;
                structureRepo.DeleteAllNodeLinks(geoCombiOpt.ID, transaction);
                structureRepo.SaveInformationList(geoCombiOpt, transaction);
                structureRepo.SaveLangDepInfoList(geoCombiOpt, transaction);

                foreach (var geometryCombi in geoCombiOpt.GeometryCombis)
                {
                    var geometryCombiId = SaveGeometryCombi(geometryCombi, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryCombiId, StructureEnums.TableNames.Nodes);
                }

                foreach (var file in geoCombiOpt.Files)
                {
                    // Files of a stored combi-optional are saved individually with IDs set to -1,
                    // rather than through SaveFileList as SaveGeometry and SaveGeometryCombi do in
                    // their update branches.
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                return id;
            }
        }

        /// <summary>
        /// Stores a geometry-optional into the catalog incl. all files.
        /// </summary>
        /// <param name="geoOpt">geometry-optional to store.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-optional.</returns>
        public int SaveGeometryOptional(GeometryOptional geoOpt, bool transaction)
        {
            // A geometry-optional groups geometries and files. Each child geometry is saved
            // through SaveGeometry unless it is marked LinkOnly.
            var structureRepo = Locator.Resolve<StructureRepository>();
            var fileRepo = Locator.Resolve<FileRepository>();

            int id;
            if (geoOpt.ID == -1)
            {
                // The new node has type GeometryOptional and subtype 0, and its ID is written back
                // before the information lists are saved.
                id = structureRepo.CreateNewNode((int)NodeTypes.GeometryOptional, 0, string.Empty, transaction);
                geoOpt.ID = id;
                structureRepo.DeleteAllNodeLinks(geoOpt.ID, transaction);
                structureRepo.SaveInformationList(geoOpt, transaction);
                structureRepo.SaveLangDepInfoList(geoOpt, transaction);

                foreach (var geo in geoOpt.Geometries)
                {
                    // geometryId starts as the existing ID, so a LinkOnly geometry is linked as it
                    // is. Any other geometry is saved, and the returned ID replaces the starting
                    // value.
                    var geometryId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        geometryId = SaveGeometry(geo, transaction);
                    }

                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryId, StructureEnums.TableNames.Nodes);
                }

                foreach (var file in geoOpt.Files)
                {
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                return id;
            }
            else
            {
                id = geoOpt.ID;
                // Update branch: node links are dropped and rebuilt from the current Geometries
                // and Files lists.
                structureRepo.DeleteAllNodeLinks(geoOpt.ID, transaction);
                structureRepo.SaveInformationList(geoOpt, transaction);
                structureRepo.SaveLangDepInfoList(geoOpt, transaction);

                foreach (var geo in geoOpt.Geometries)
                {
                    var geometryId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        geometryId = SaveGeometry(geo, transaction);
                    }

                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, geometryId, StructureEnums.TableNames.Nodes);
                }

                foreach (var file in geoOpt.Files)
                {
                    file.ID = -1;
                    var fileId = fileRepo.SaveFile(file, transaction);
                    structureRepo.CreateLinkIfNotExists(id, StructureEnums.TableNames.Nodes, fileId, StructureEnums.TableNames.Nodes);
                }

                return id;
            }
        }

        /// <summary>
        /// Stores a geometry-modification into the catalog.
        /// </summary>
        /// <param name="geoMod">Geometry-optional to store.</param>
        /// <param name="axis">Axis of geometry-modification.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-optional.</returns>
        public int SaveGeometryModification(GeometryModification geoMod, int axis, bool transaction)
        {
            // Writes one row of the GeometryModification table. An ID of -1 selects an INSERT with
            // a new ID; any other ID selects an UPDATE of that row.
            var structureRepo = Locator.Resolve<StructureRepository>();

            int id;
            if (geoMod.ID == -1)
            {
                // The new ID comes from GetNextFreeId for this table and is stored on the object
                // before the insert runs. If the insert then fails, the object still carries that
                // ID.
                id = structureRepo.GetNextFreeId("GeometryModification", transaction);
                geoMod.ID = id;
                // Parameters follow the order of the placeholders in the INSERT text. Axis comes
                // from the argument; for example, SaveGeometry passes 2 when it saves ModY.
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoModValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("ID", OleDbType.Integer, geoMod.ID),
                        new OleDatabaseCommandParameter("Axis", OleDbType.Integer, axis),
                        new OleDatabaseCommandParameter("MinAngle", OleDbType.Double, geoMod.MinAngle),
                        new OleDatabaseCommandParameter("MaxAngle", OleDbType.Double, geoMod.MaxAngle),
                        new OleDatabaseCommandParameter("Step", OleDbType.Double, geoMod.Step),
                        new OleDatabaseCommandParameter("DefaultAngle", OleDbType.Double, geoMod.DefaultAngle),
                        new OleDatabaseCommandParameter("BasicAngle", OleDbType.Double, geoMod.BasicAngle),
                        new OleDatabaseCommandParameter("Displacement", OleDbType.Double, geoMod.Displacement),
                        new OleDatabaseCommandParameter("MinDisplacement", OleDbType.Double, geoMod.MinDisplacement),
                        new OleDatabaseCommandParameter("MaxDisplacement", OleDbType.Double, geoMod.MaxDisplacement),
                    };
                var result = ExecuteDBNonQuery("INSERT INTO GeometryModification (ID, Axis, MinAngle, MaxAngle, Step, DefaultAngle, BasicAngle, Displacement, MinDisplacement, MaxDisplacement) VALUES ([ID:], [Axis:], [MinAngle:], [MaxAngle:], [Step:], [DefaultAngle:], [BasicAngle:], [Displacement:], [MinDisplacement:], [MaxDisplacement:])", geoModValues, transaction);
                // Exactly one affected row is required, and any other count raises an exception.
                // That exception propagates out of the SaveGeometry or SaveGeometryCombi call that
                // invoked this method.
                if (result != 1)
                {
                    throw new Exception("Cannot save Geometry Modification");
                }

                return id;
            }
            else
            {
                // ID is placed last, matching the WHERE clause at the end of the UPDATE text,
                // while the other values follow the SET order.
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoModValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new("Axis", OleDbType.Integer, axis),
                        new("MinAngle", OleDbType.Double, geoMod.MinAngle),
                        new("MaxAngle", OleDbType.Double, geoMod.MaxAngle),
                        new("Step", OleDbType.Double, geoMod.Step),
                        new("DefaultAngle", OleDbType.Double, geoMod.DefaultAngle),
                        new("BasicAngle", OleDbType.Double, geoMod.BasicAngle),
                        new("Displacement", OleDbType.Double, geoMod.Displacement),
                        new("MinDisplacement", OleDbType.Double, geoMod.MinDisplacement),
                        new("MaxDisplacement", OleDbType.Double, geoMod.MaxDisplacement),
                        new("ID", OleDbType.Integer, geoMod.ID),
                    };
                var result = ExecuteDBNonQuery("UPDATE GeometryModification SET Axis=[Axis:], MinAngle=[MinAngle:], MaxAngle=[MaxAngle:], Step=[Step:], DefaultAngle=[DefaultAngle:], BasicAngle=[BasicAngle:], Displacement=[Displacement:], MinDisplacement=[MinDisplacement:], MaxDisplacement=[MaxDisplacement:] WHERE ID=[ID:]", geoModValues, transaction);
                // An ID with no matching row updates zero rows, so this throws instead of
                // inserting anything.
                if (result != 1)
                {
                    throw new Exception("Cannot update Geometry Modification");
                }

                return geoMod.ID;
            }
        }

        /// <summary>
        /// Stores information data of geometry into catalog.
        /// </summary>
        /// <param name="geoData"><see cref="GeometryData"/> object which contains geometry information data.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-optional.</returns>
        public int SaveGeometryData(GeometryData geoData, bool transaction)
        {
            // Follows the same insert-or-update pattern for the Geometry table. An ID of -1 gets a
            // new ID from GetNextFreeId and an INSERT; any other ID gets an UPDATE of that row.
            var structureRepo = Locator.Resolve<StructureRepository>();

            int id;
            if (geoData.ID == -1)
            {
                id = structureRepo.GetNextFreeId("Geometry", transaction);
                geoData.ID = id;
                // Shape2D and Shape3D are written to the Shape2DID and Shape3DID columns.
                // IncludedInMeasurement and Rotatable are bound as OLE DB booleans, and
                // GetGeometryData casts them straight back to bool.
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoDataValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("ID", OleDbType.Integer, geoData.ID),
                        new OleDatabaseCommandParameter("GeometryTypeID", OleDbType.Integer, geoData.GeometryTypeID),
                        new OleDatabaseCommandParameter("Shape2DID", OleDbType.Integer, geoData.Shape2D),
                        new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer, geoData.Shape3D),
                        new OleDatabaseCommandParameter("SizeX", OleDbType.Double, geoData.SizeX),
                        new OleDatabaseCommandParameter("SizeY", OleDbType.Double, geoData.SizeY),
                        new OleDatabaseCommandParameter("SizeZ", OleDbType.Double, geoData.SizeZ),
                        new OleDatabaseCommandParameter("Color", OleDbType.Integer, geoData.Color),
                        new OleDatabaseCommandParameter("IncludedInMeasurement", OleDbType.Boolean, geoData.IncludedInMeasurement),
                        new OleDatabaseCommandParameter("Rotatable", OleDbType.Boolean, geoData.Rotatable),
                    };

                var result = ExecuteDBNonQuery("INSERT INTO Geometry (ID, GeometryTypeID, Shape2DID, Shape3DID, SizeX, SizeY, SizeZ, Color, IncludedInMeasurement, Rotatable) VALUES ([ID:], [GeometryTypeID:], [Shape2DID:], [Shape3DID:], [SizeX:], [SizeY:], [SizeZ:], [Color:], [IncludedInMeasurement:], [Rotatable:])", geoDataValues, transaction);

                // Any result other than one inserted row throws, by which point geoData.ID has
                // already been set.
                if (result != 1)
                {
                    throw new Exception();
                }

                return geoData.ID;
            }
            else
            {
                // ID comes last, matching its placeholder in the WHERE clause at the end of the
                // UPDATE text.
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoDataValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new("GeometryTypeID", OleDbType.Integer, geoData.GeometryTypeID),
                        new("Shape2DID", OleDbType.Integer, geoData.Shape2D),
                        new("Shape3DID", OleDbType.Integer, geoData.Shape3D),
                        new("SizeX", OleDbType.Double, geoData.SizeX),
                        new("SizeY", OleDbType.Double, geoData.SizeY),
                        new("SizeZ", OleDbType.Double, geoData.SizeZ),
                        new("Color", OleDbType.Integer, geoData.Color),
                        new("IncludedInMeasurement", OleDbType.Boolean, geoData.IncludedInMeasurement),
                        new("Rotatable", OleDbType.Boolean, geoData.Rotatable),
                        new("ID", OleDbType.Integer, geoData.ID),
                    };

                var result = ExecuteDBNonQuery("UPDATE Geometry SET GeometryTypeID=[GeometryTypeID:], Shape2DID=[Shape2DID:], Shape3DID=[Shape3DID:], SizeX=[SizeX:], SizeY=[SizeY:], SizeZ=[SizeZ:], Color=[Color:], IncludedInMeasurement=[IncludedInMeasurement:], Rotatable=[Rotatable:] WHERE ID=[ID:]", geoDataValues, transaction);

                // An ID with no Geometry row updates zero rows and throws here.
                if (result != 1)
                {
                    throw new Exception("Update Article-Information failed");
                }

                return geoData.ID;
            }
        }

        /// <summary>
        /// Checks, if luminaire height already exists within catalogue.
        /// </summary>
        /// <param name="geoHeightLEO"><see cref="GeometryHeightLEO"/> object to check.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Id (database) of GeometryHeightLEO-Object, or -1 if it doesn't exist in db.</returns>
        public int CheckGeometryHeightLEOInDB(GeometryHeightLEO geoHeightLEO, bool transaction)
        {
            // All four heights are matched by exact equality on doubles, so 2.0 and 2.0000001
            // count as different rows. If several rows match, the ID of the first one returned is
            // used; if none match, -1 is returned.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoHeightValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("HeightC0", OleDbType.Double, geoHeightLEO.HeightC0),
                new OleDatabaseCommandParameter("HeightC90", OleDbType.Double, geoHeightLEO.HeightC90),
                new OleDatabaseCommandParameter("HeightC180", OleDbType.Double, geoHeightLEO.HeightC180),
                new OleDatabaseCommandParameter("HeightC270", OleDbType.Double, geoHeightLEO.HeightC270),
            };
            // The DataTable is disposed by the using block after the ID has been read from it.
            using (var data = ExecuteDBQuery("SELECT ID FROM GeometryHeightLightEmittingObject WHERE HeightC0=[HeightC0:] AND HeightC90=[HeightC90:] AND HeightC180=[HeightC180:] AND HeightC270=[HeightC270:]", geoHeightValues, transaction))
            {
                if (data.Rows.Count > 0)
                {
                    return Convert.ToInt32(data.Rows[0]["ID"]);
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Stores geometry-height-light-emitting-object into catalog.
        /// </summary>
        /// <param name="geoHeightData"><see cref="GeometryHeightLEO"/> object.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Node-ID of geometry-height-light-emitting-object.</returns>
        public int SaveGeometryHeightLEO(GeometryHeightLEO geoHeightData, bool transaction)
        {
            // Only inserts are performed. An object with ID -1 gets a new ID and one new row, and
            // any other ID raises an exception. SaveGeometry sets the ID to -1 before calling for
            // this reason.
            var structureRepo = Locator.Resolve<StructureRepository>();

            if (geoHeightData.ID == -1)
            {
                // The ID is assigned to the object before the INSERT runs, so it stays set even if
                // the insert fails.
                geoHeightData.ID = structureRepo.GetNextFreeId("GeometryHeightLightEmittingObject", transaction);
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoHeightValues = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, geoHeightData.ID),
                    new OleDatabaseCommandParameter("HeightC0", OleDbType.Double, geoHeightData.HeightC0),
                    new OleDatabaseCommandParameter("HeightC90", OleDbType.Double, geoHeightData.HeightC90),
                    new OleDatabaseCommandParameter("HeightC180", OleDbType.Double, geoHeightData.HeightC180),
                    new OleDatabaseCommandParameter("HeightC270", OleDbType.Double, geoHeightData.HeightC270),
                };

                var result = ExecuteDBNonQuery("INSERT INTO GeometryHeightLightEmittingObject (ID, HeightC0, HeightC90, HeightC180, HeightC270) VALUES ([ID:], [HeightC0:], [HeightC90:], [HeightC180:], [HeightC270:])", geoHeightValues, transaction);

                // Anything other than one inserted row throws.
                if (result != 1)
                {
                    throw new Exception();
                }

                return geoHeightData.ID;
            }
            else
            {
                throw new Exception("GeometryHeightLEO-Update not implemented");
            }
        }

        /// <summary>
        /// Gets all <see cref="StructureEnums.NodeSubTypes.LuminaireCase"/> available for passed values.
        /// </summary>
        /// <param name="dialuxMountingTypeID">Dialux mounting type id.</param>
        /// <param name="guiShapeID">Gui shape id.</param>
        /// <param name="transaction">transaction</param>
        /// <returns>Datatable.</returns>
        public DataTable GetAvailableGeometries(int dialuxMountingTypeID, int guiShapeID, bool transaction)
        {
            // Rows of LuminaireTypeInformation must match both the mounting type and the GUI shape
            // ID. The DataTable is returned without being disposed, so the caller owns it.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("MountingTypeID", OleDbType.Integer, dialuxMountingTypeID),
                    new("GUIShapeID", OleDbType.Integer, guiShapeID),
                };
            return ExecuteDBQuery("SELECT LuminaireTypeInformation.ID, LuminaireTypeInformation.MountingType, LuminaireTypeInformation.GUIShapeID, LuminaireTypeInformation.LumDistType, LuminaireTypeInformation.Shape3D, LuminaireTypeInformation.Shape2D, LuminaireTypeInformation.DataItemPosY, LuminaireTypeInformation.LeoPosX, LuminaireTypeInformation.LeoPosY, LuminaireTypeInformation.LeoPosZ, LuminaireTypeInformation.DefaultDistanceID, LuminaireTypeInformation.MountingHeightID, LuminaireTypeInformation.DataItemTextXID, LuminaireTypeInformation.DataItemTextYID, LuminaireTypeInformation.DataItemTextZID, LuminaireTypeInformation.LeoTextXID, LuminaireTypeInformation.LeoTextYID, LuminaireTypeInformation.LeoTextZID, LuminaireTypeInformation.Picture, LuminaireTypeInformation.Comment\n            FROM LuminaireTypeInformation\n            WHERE LuminaireTypeInformation.MountingType=[MountingTypeID:] AND LuminaireTypeInformation.GUIShapeID=[GUIShapeID:]", parameters, transaction);
        }

        /// <summary>
        /// Gets all values related to the <see cref="StructureEnums.NodeSubTypes.LuminaireCase"/>.
        /// </summary>
        /// <param name="geoID">luminaire id.</param>
        /// <param name="transaction">transaction</param>
        /// <returns>Datatable.</returns>
        public DataTable GetGeometryValues(int geoID, bool transaction)
        {
            // Selects the same columns as GetAvailableGeometries, filtered by the
            // LuminaireTypeInformation ID only. The caller owns and disposes the returned table.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("GeoID", OleDbType.Integer, geoID),
                };
            return ExecuteDBQuery("SELECT LuminaireTypeInformation.ID, LuminaireTypeInformation.MountingType, LuminaireTypeInformation.GUIShapeID, LuminaireTypeInformation.LumDistType, LuminaireTypeInformation.Shape3D, LuminaireTypeInformation.Shape2D, LuminaireTypeInformation.DataItemPosY, LuminaireTypeInformation.LeoPosX, LuminaireTypeInformation.LeoPosY, LuminaireTypeInformation.LeoPosZ, LuminaireTypeInformation.DefaultDistanceID, LuminaireTypeInformation.MountingHeightID, LuminaireTypeInformation.DataItemTextXID, LuminaireTypeInformation.DataItemTextYID, LuminaireTypeInformation.DataItemTextZID, LuminaireTypeInformation.LeoTextXID, LuminaireTypeInformation.LeoTextYID, LuminaireTypeInformation.LeoTextZID, LuminaireTypeInformation.Picture, LuminaireTypeInformation.Comment\n            FROM LuminaireTypeInformation\n            WHERE LuminaireTypeInformation.ID = [GeoID:]", parameters, transaction);
        }

        /// <summary>
        /// Gets geometry information in accordance with <see cref="StructureEnums.NodeSubTypes.LuminaireCase"/>.
        /// </summary>
        /// <param name="mountingTypeID">Dialux mounting type id.</param>
        /// <param name="shape3DID">Shape 3d id.</param>
        /// <param name="transaction">transaction</param>
        /// <returns>Datatable.</returns>
        public DataTable GetLuminaireGeometry(int mountingTypeID, int shape3DID, bool transaction)
        {
            // Reads the GeometryValues table rather than LuminaireTypeInformation, matching the
            // mounting type and the 3D shape. The returned table is the caller's to dispose.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new("MountingTypeID", OleDbType.Integer, mountingTypeID),
                    new("Shape3DID", OleDbType.Integer, shape3DID),
                };
            return ExecuteDBQuery("SELECT Shape2D, DefaultDistanceEnabled, MountingHeightEnabled,\n            DataItemWidthEnabled, DataItemLengthEnabled, DataItemHeightEnabled, LeoWidthEnabled,\n            LeoLengthEnabled, PictureSet, Recessed FROM GeometryValues\n            WHERE MountingType=[MountingTypeID:] AND Shape3D=[Shape3DID:]", parameters, transaction);
        }

        /// <summary>
        /// Deletes all connected GeometryHeightLEO data.
        /// </summary>
        /// <param name="geoHeightLEOIDs">GeometryHeightLEO ids.</param>
        /// <param name="transaction">transaction.</param>
        public void DeleteGeometryHeightLEO(List<int> geoHeightLEOIDs, bool transaction)
        {
            // An empty list issues no statement. Otherwise all IDs go into a single DELETE with an
            // IN list.
            if (geoHeightLEOIDs.Count > 0)
            {
                // The list is joined by hand. IDs 4, 7 and 9 give "4,7,9," and TrimEnd removes the
                // final comma, which yields "IN (4,7,9)". The values are ints, so the text holds
                // only digits, minus signs and commas.
                string ids = string.Empty;
                foreach (var geoHeightLEOID in geoHeightLEOIDs)
                {
                    ids += geoHeightLEOID.ToString() + ",";
                }

                ids = ids.TrimEnd(',');

                if (ids == string.Empty)
                {
                    return;
                }

                string delStmt = "DELETE FROM GeometryHeightLightEmittingObject WHERE ID In (" + ids + ")";
                // No parameters are passed because the IDs are already in the statement text. The
                // affected-row count is not checked, so IDs with no row produce no error.
                ExecuteDBNonQuery(delStmt, null, transaction);
            }
        }

        /// <summary>
        /// Gets geometry-modification data from catalog.
        /// </summary>
        /// <param name="geometryModID">Node-ID of geometry-modification object.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns><c>null</c>, if geometry-modification object is not found, else populated geometry-modification object.</returns>
        public GeometryModification GetGeometryModification(int geometryModID, bool transaction)
        {
            // Returns null when no row exists for the ID, and GetGeometryModificationList skips
            // null results.
            GeometryModification geoMod = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> geoModId = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            geoModId.Add(new OleDatabaseCommandParameter("GeoModID", OleDbType.Integer, geometryModID));

            using (var data = this.ExecuteDBQuery("SELECT GeometryModification.Axis, GeometryModification.MinAngle, GeometryModification.MaxAngle, GeometryModification.Step, GeometryModification.DefaultAngle, GeometryModification.BasicAngle, GeometryModification.Displacement, GeometryModification.MinDisplacement, GeometryModification.MaxDisplacement\n            FROM GeometryModification\n            WHERE GeometryModification.ID=[GeoModID:]", geoModId, transaction))
            {
                if (data.Rows.Count > 0)
                {
                    // ID is taken from the argument, because the SELECT does not return that
                    // column.
                    geoMod = new GeometryModification
                    {
                        ID = geometryModID,
                        Axis = Convert.ToInt32(data.Rows[0]["Axis"]),
                        MaxAngle = Convert.ToDouble(data.Rows[0]["MaxAngle"]),
                        MinAngle = Convert.ToDouble(data.Rows[0]["MinAngle"]),
                        Step = Convert.ToDouble(data.Rows[0]["Step"]),
                        DefaultAngle = Convert.ToDouble(data.Rows[0]["DefaultAngle"]),
                        BasicAngle = Convert.ToDouble(data.Rows[0]["BasicAngle"]),
                        Displacement = Convert.ToDouble(data.Rows[0]["Displacement"]),
                    };
                    if (data.Rows[0]["MinDisplacement"] != DBNull.Value)
                    {
                        geoMod.MinDisplacement = Convert.ToDouble(data.Rows[0]["MinDisplacement"]);
                    }

                    if (data.Rows[0]["MaxDisplacement"] != DBNull.Value)
                    {
                        geoMod.MaxDisplacement = Convert.ToDouble(data.Rows[0]["MaxDisplacement"]);
                    }
                }

                return geoMod;
            }
        }

        /// <summary>
        /// Gets a list of geometries under a node.
        /// </summary>
        /// <param name="nodeID">Node-ID of node.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>List contains all luminaire items.</returns>
        public List<Geometry> GetGeometryList(int nodeID, int langID, bool transaction)
        {
            // Builds the mixed list of children under a node: modules first, then geometries
            // dispatched by subtype to the loader that knows their concrete type.
            var rs = Locator.Resolve<RepositoryStorage>();
            var structureRepo = Locator.Resolve<StructureRepository>();
            var moduleRepo = Locator.Resolve<ModuleRepository>();
            var lampRepo = Locator.Resolve<LampRepository>();
            var filterRepo = Locator.Resolve<FilterRepository>();

            var list = new List<Geometry>();

            // GetSubNodes is asked for Module nodes, and the Type test below keeps only entries
            // whose type is Module.
            var optionals = structureRepo.GetSubNodes(nodeID, (int)NodeTypes.Module, transaction);
            foreach (var optional in optionals)
            {
                if (optional.Type == NodeTypes.Module)
                {
                    var mod = moduleRepo.GetModule(optional.Id, langID, transaction);
                    // Modules, filters and lamps are flagged LinkOnly. When the owning optional or
                    // combi is saved, only a link to their existing node is written and they are
                    // not saved again.
                    mod.LinkOnly = true;
                    list.Add(mod);
                }
            }

            var geometries = structureRepo.GetSubNodes(nodeID, (int)NodeTypes.Geometry, transaction);
            foreach (var geo in geometries)
            {
                if (geo.Type == NodeTypes.Geometry)
                {
                    switch (geo.SubType)
                    {
                        case NodeSubTypes.Filter:
                            // With GetOnlyLdcInfos set, filters and plain geometries are left out,
                            // while lamps, equipment, photometric geometries and luminaire cases
                            // are still loaded.
                            if (!rs.GetOnlyLdcInfos)
                            {
                                var filter = filterRepo.GetFilter(geo.Id, transaction);
                                filter.LinkOnly = true;
                                list.Add(filter);
                            }

                            break;

                        case NodeSubTypes.Lamp:
                            // Lamps come from LampRepository's file-cache loader rather than from
                            // this class.
                            var lamp = lampRepo.GetLampUsingFileCache(geo.Id, langID, transaction);
                            lamp.LinkOnly = true;
                            list.Add(lamp);
                            break;

                        case NodeSubTypes.Equipment:
                            // Equipment, photometric geometries and luminaire cases have their own
                            // loaders in this class, each with its own cache key prefix. Unlike
                            // modules, filters and lamps, they are not flagged LinkOnly, so saving
                            // their parent saves them again.
                            var equ = GetEquipmentGeometry(geo.Id, langID, transaction);
                            list.Add(equ);
                            break;

                        case NodeSubTypes.PhotometricGeometry:
                            var photGeo = GetPhotometricGeometry(geo.Id, langID, transaction);
                            list.Add(photGeo);
                            break;

                        case NodeSubTypes.LuminaireCase:
                            var lumCase = GetLuminaireCase(geo.Id, langID, transaction);
                            list.Add(lumCase);
                            break;

                        // Any other subtype is loaded as a plain Geometry through GetGeometry.
                        default:
                            if (!rs.GetOnlyLdcInfos)
                            {
                                var geometry = GetGeometry(geo.Id, langID, transaction);
                                list.Add(geometry);
                            }

                            break;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gets a list of geometry-combis under a node.
        /// </summary>
        /// <param name="nodeID">Node-ID of node.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>List contains all <see cref="GeometryCombi"/> items.</returns>
        public List<GeometryCombi> GetGeometryCombiList(int nodeID, int langID, bool transaction)
        {
            // Makes one GetGeometryCombi call per GeometryCombination sub-node, and that call
            // recurses into the combi's own children, so loading a node loads its whole combi
            // tree.
            var structureRepo = Locator.Resolve<StructureRepository>();

            var list = new List<GeometryCombi>();
            var combis = structureRepo.GetSubNodes(nodeID, (int)NodeTypes.GeometryCombination, transaction);
            foreach (var combi in combis)
            {
                list.Add(GetGeometryCombi(combi.Id, langID, transaction));
            }

            return list;
        }

        /// <summary>
        /// Gets a list of geometry-combi-optionals under a node.
        /// </summary>
        /// <param name="nodeID">Node-ID of node.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>List contains all <see cref="GeometryCombiOptional"/> items.</returns>
        public List<GeometryCombiOptional> GetGeometryCombiOptionalList(int nodeID, int langID, bool transaction)
        {
            // Makes one GetGeometryCombiOptional call per GeometryOptionalCombination sub-node, in
            // the order GetSubNodes returns them.
            var structureRepo = Locator.Resolve<StructureRepository>();

            var list = new List<GeometryCombiOptional>();
            var combis = structureRepo.GetSubNodes(nodeID, (int)NodeTypes.GeometryOptionalCombination, transaction);
            foreach (var combi in combis)
            {
                list.Add(GetGeometryCombiOptional(combi.Id, langID, transaction));
            }

            return list;
        }

        /// <summary>
        /// Gets a list of geometry-optionals under a node.
        /// </summary>
        /// <param name="nodeID">Node-ID of node.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>List contains all <see cref="GeometryOptional"/> items.</returns>
        public List<GeometryOptional> GetGeometryOptionalList(int nodeID, int langID, bool transaction)
        {
            // Makes one GetGeometryOptional call per GeometryOptional sub-node; each of those
            // loads its geometries through GetGeometryList.
            var structureRepo = Locator.Resolve<StructureRepository>();

            var list = new List<GeometryOptional>();
            var opts = structureRepo.GetSubNodes(nodeID, (int)NodeTypes.GeometryOptional, transaction);
            foreach (var opt in opts)
            {
                list.Add(GetGeometryOptional(opt.Id, langID, transaction));
            }

            return list;
        }

        /// <summary>
        /// Gets part name from <see cref="GeometryCombiOptional"/> information.
        /// </summary>
        /// <param name="nodeID">Node-ID of geometry-combi-optional.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns><see cref="StructureEnums.NodeSubTypes.LuminaireCase"/> part name.</returns>
        public string GetPartName(int nodeID, bool transaction)
        {
            // Returns the Content of the first information linked to the node with type
            // OrderInformationChapter98 and DialDefined equal to 1, or an empty string when there
            // is none.
            string partName = string.Empty; // default
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            idParameters.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, (int)StructureEnums.InformationTypes.OrderInformationChapter98)); // Order Information

            using (var information = this.ExecuteDBQuery("SELECT Information.[Content]\n            FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID\n            WHERE (((Node.ID)=[NodeID:]) AND ((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoTypeID:]));", idParameters, transaction))
            {
                if (information.Rows.Count > 0)
                {
                    // The direct string cast assumes the content is not null; a DBNull value here
                    // throws InvalidCastException.
                    partName = (string)information.Rows[0]["Content"];
                }

                return partName;
            }
        }

        /// <summary>
        /// Gets a <see cref="GeometryCombiOptional"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="GeometryCombiOptional"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="GeometryOptional"/> object.</returns>
        public GeometryCombiOptional GetGeometryCombiOptional(int nodeID, int langID, bool transaction)
        {
            // The cache key is "geometryCombiOptional_" plus the node ID. Each loader uses its own
            // prefix, so objects of different kinds with the same node ID get separate entries.
            var nodeKeyName = "geometryCombiOptional_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            // With UseCatalogueCache on, a hit returns the cached object and increments
            // ObjectCacheStats[0]. A miss builds the object and, if caching is on, stores it and
            // increments ObjectCacheStats[1]. With caching off, neither counter changes.
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedCombi = (GeometryCombiOptional)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedCombi;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                // Nested combis are loaded through GetGeometryCombiList, which may recurse several
                // levels before this object is cached.
                GeometryCombiOptional geoCombiOptional = new GeometryCombiOptional
                {
                    ID = nodeID,
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    GeometryCombis = GetGeometryCombiList(nodeID, langID, transaction),
                };
                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, geoCombiOptional);
                    rs.ObjectCacheStats[1]++;
                }

                return geoCombiOptional;
            }
        }

        /// <summary>
        /// Gets a <see cref="GeometryOptional"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="GeometryOptional"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="GeometryOptional"/> object.</returns>
        public GeometryOptional GetGeometryOptional(int nodeID, int langID, bool transaction)
        {
            // The cache key uses the "geoopt_" prefix, for example "geoopt_12" for node 12.
            var nodeKeyName = "geoopt_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedGeo = (GeometryOptional)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedGeo;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                // Geometries come from GetGeometryList, so any modules, filters and lamps inside
                // arrive flagged LinkOnly.
                GeometryOptional geoOptional = new GeometryOptional
                {
                    ID = nodeID,
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    Geometries = GetGeometryList(nodeID, langID, transaction),
                };
                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, geoOptional);
                    rs.ObjectCacheStats[1]++;
                }

                return geoOptional;
            }
        }

        /// <summary>
        /// Gets a <see cref="GeometryCombi"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="GeometryCombi"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="GeometryCombi"/> object.</returns>
        public GeometryCombi GetGeometryCombi(int nodeID, int langID, bool transaction)
        {
            // The "geocomb" prefix has no underscore, so node 12 is stored under "geocomb12".
            var nodeKeyName = "geocomb" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedCombi = (GeometryCombi)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedCombi;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                // All four child lists are loaded before the object is cached, so a cached combi
                // already holds its full subtree.
                GeometryCombi geometryCombi = new GeometryCombi
                {
                    ID = nodeID,
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    GeometryCombis = GetGeometryCombiList(nodeID, langID, transaction),
                    Geometries = GetGeometryList(nodeID, langID, transaction),
                    GeometryCombiOptionals = GetGeometryCombiOptionalList(nodeID, langID, transaction),
                    GeometryOptionals = GetGeometryOptionalList(nodeID, langID, transaction),
                };
                // Language dependent informations are skipped when only LDC infos are wanted,
                // leaving LangDepInfos at whatever GeometryCombi initializes it to.
                if (!rs.GetOnlyLdcInfos)
                {
                    geometryCombi.LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction);
                }

                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, geometryCombi);
                    rs.ObjectCacheStats[1]++;
                }

                return geometryCombi;
            }
        }

        /// <summary>
        /// Gets a <see cref="Equipment"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="Equipment"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="Geometry"/> object.</returns>
        public Equipment GetEquipmentGeometry(int nodeID, int langID, bool transaction)
        {
            // Follows the same cache pattern under the "equipment_" prefix.
            var nodeKeyName = "equipment_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedCase = (Equipment)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedCase;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                var fileRepo = Locator.Resolve<FileRepository>();

                // NodeType and NodeSubType are read back from the node itself. GeoData is null
                // when no Geometry row is linked, in which case SaveGeometry later skips it.
                Equipment equipment = new Equipment
                {
                    NodeType = structureRepo.GetNodeTypeId(nodeID, transaction),
                    NodeSubType = structureRepo.GetNodeSubTypeId(nodeID, transaction),
                    ID = nodeID,
                    GeoData = this.GetGeometryData(nodeID, transaction),
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    Files = fileRepo.GetFileList(nodeID, transaction),
                };

                // modifications
                this.GetGeometryModificationList(equipment, transaction);
                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, equipment);
                    rs.ObjectCacheStats[1]++;
                }

                return equipment;
            }
        }

        /// <summary>
        /// Gets a <see cref="StructureEnums.NodeSubTypes.LuminaireCase"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="StructureEnums.NodeSubTypes.LuminaireCase"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="Geometry"/> object.</returns>
        public Geometry GetLuminaireCase(int nodeID, int langID, bool transaction)
        {
            // Follows the same cache pattern under the "lumcase_" prefix.
            var nodeKeyName = "lumcase_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedCase = (Geometry)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedCase;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                var fileRepo = Locator.Resolve<FileRepository>();
                // Loads the case the same way as GetGeometry, before the TempIdTable step below.
                Geometry geo = new Geometry
                {
                    NodeType = structureRepo.GetNodeTypeId(nodeID, transaction),
                    NodeSubType = structureRepo.GetNodeSubTypeId(nodeID, transaction),
                    ID = nodeID,
                    GeoData = this.GetGeometryData(nodeID, transaction),
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    Files = fileRepo.GetFileList(nodeID, transaction),
                };

                // modifications
                this.GetGeometryModificationList(geo, transaction);

                // The case is first registered in TempIdTable with a null value, which the loop
                // below replaces with a number if it finds the linking information. On a cache hit
                // the method returns before this point, so no entry is made.
                rs.TempIdTable.Add(geo, null);

                // search type geometry information and be position of luminaire containing case.
                if (geo.Infos.Count > 0)
                {
                    // Walking backwards lets RemoveAt run without shifting indexes not yet
                    // visited, and the break stops at the last matching entry. For example, with
                    // matches at indexes 1 and 3, only index 3 is used and removed.
                    for (int i = geo.Infos.Count - 1; i >= 0; i--)
                    {
                        if (geo.Infos[i].DialDefined == (int)InformationDefinedType.Automatic)
                        {
                            if (geo.Infos[i].InformationTypeID == (int)InformationTypes.TextBetweenCaseAndLuminaire)
                            {
                                // NumericContent is truncated to int by the cast. The information
                                // is removed from Infos, so its value is held only in TempIdTable
                                // and not among the case's regular informations.
                                int geoFamilyID = (int)geo.Infos[i].NumericContent;
                                rs.TempIdTable[geo] = geoFamilyID;
                                geo.Infos.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, geo);
                    rs.ObjectCacheStats[1]++;
                }

                return geo;
            }
        }

        /// <summary>
        /// Gets a <see cref="Geometry"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="Geometry"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="Geometry"/> object.</returns>
        public Geometry GetGeometry(int nodeID, int langID, bool transaction)
        {
            // The cache key uses the "geom_" prefix; GetGeometryList reaches this loader for any
            // subtype it has no dedicated branch for.
            var nodeKeyName = "geom_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedGeo = (Geometry)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedGeo;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                var fileRepo = Locator.Resolve<FileRepository>();
                // GeoData is null when the node has no Geometry link, and modifications are
                // attached afterwards by GetGeometryModificationList.
                Geometry geo = new Geometry
                {
                    ID = nodeID,
                    NodeType = structureRepo.GetNodeTypeId(nodeID, transaction),
                    NodeSubType = structureRepo.GetNodeSubTypeId(nodeID, transaction),
                    GeoData = this.GetGeometryData(nodeID, transaction),
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    Files = fileRepo.GetFileList(nodeID, transaction),
                };

                // modifications
                this.GetGeometryModificationList(geo, transaction);

                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, geo);
                    rs.ObjectCacheStats[1]++;
                }

                return geo;
            }
        }

        /// <summary>
        /// Gets a <see cref="Geometry"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="Geometry"/>.</param>
        /// <param name="langID">Language-ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="Geometry"/> object.</returns>
        public PhotometricGeometry GetPhotometricGeometry(int nodeID, int langID, bool transaction)
        {
            // Follows the same cache pattern under the "photgeom_" prefix, so the same node ID
            // loaded as a plain geometry is cached separately.
            var nodeKeyName = "photgeom_" + nodeID.ToString();
            var rs = Locator.Resolve<RepositoryStorage>();
            object cachedVal;
            if (rs.UseCatalogueCache && rs.ObjectCache.TryGetItem(nodeKeyName, out cachedVal))
            {
                var cachedGeo = (PhotometricGeometry)cachedVal;
                rs.ObjectCacheStats[0]++;
                return cachedGeo;
            }
            else
            {
                var structureRepo = Locator.Resolve<StructureRepository>();
                var lampRepo = Locator.Resolve<LampRepository>();
                var fileRepo = Locator.Resolve<FileRepository>();
                // Extends the plain geometry load with photometric data from LampRepository, the
                // linked height row and all linked maintenance factor sets. CHeights is null when
                // no height is linked.
                PhotometricGeometry photoGeo = new PhotometricGeometry
                {
                    ID = nodeID,
                    NodeType = structureRepo.GetNodeTypeId(nodeID, transaction),
                    NodeSubType = structureRepo.GetNodeSubTypeId(nodeID, transaction),
                    GeoData = this.GetGeometryData(nodeID, transaction),
                    Infos = structureRepo.GetInformationList(nodeID, transaction),
                    LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    PhotoData = lampRepo.GetPhotoData(nodeID, transaction),
                    Files = fileRepo.GetFileList(nodeID, transaction),
                    CHeights = this.GetGeometryHeightLEO(nodeID, transaction),
                    PhotometryMFs = this.GetPhotometryMFList(nodeID, transaction),
                };

                // modifications
                this.GetGeometryModificationList(photoGeo, transaction);
                if (rs.UseCatalogueCache)
                {
                    rs.ObjectCache.Add(nodeKeyName, photoGeo);
                    rs.ObjectCacheStats[1]++;
                }

                return photoGeo;
            }
        }

        /// <summary>
        /// Gets a <see cref="GeometryHeightLEO"/> from catalog.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="GeometryHeightLEO"/>.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="GeometryHeightLEO"/> object.</returns>
        private GeometryHeightLEO GetGeometryHeightLEO(int nodeID, bool transaction)
        {
            // Follows the node's Link row with child table GeometryHeightLightEmittingObject and
            // uses only the first row. It returns null when there is none, which leaves CHeights
            // null and makes SaveGeometry skip heights.
            GeometryHeightLEO heightLEO = null;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            idParameters.Add(new OleDatabaseCommandParameter("GeoHeightLEO", OleDbType.Integer, (int)StructureEnums.TableNames.GeometryHeightLightEmittingObject)); // GeometryHeightLightEmittingObject

            using (var heightData = this.ExecuteDBQuery("SELECT GeometryHeightLightEmittingObject.ID, GeometryHeightLightEmittingObject.HeightC0, GeometryHeightLightEmittingObject.HeightC90, GeometryHeightLightEmittingObject.HeightC180, GeometryHeightLightEmittingObject.HeightC270\n            FROM Link INNER JOIN GeometryHeightLightEmittingObject ON Link.ChildID = GeometryHeightLightEmittingObject.ID\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[GeoHeightLEO:]", idParameters, transaction))
            {
                if (heightData.Rows.Count > 0)
                {
                    heightLEO = new GeometryHeightLEO
                    {
                        ID = Convert.ToInt32(heightData.Rows[0]["ID"]),
                        HeightC0 = Convert.ToDouble(heightData.Rows[0]["HeightC0"]),
                        HeightC90 = Convert.ToDouble(heightData.Rows[0]["HeightC90"]),
                        HeightC180 = Convert.ToDouble(heightData.Rows[0]["HeightC180"]),
                        HeightC270 = Convert.ToDouble(heightData.Rows[0]["HeightC270"]),
                    };
                }

                return heightLEO;
            }
        }

        /// <summary>
        /// Gets list of <see cref="PhotometryMF"/>.
        /// </summary>
        /// <param name="nodeID">parent nodeID of <see cref="PhotometryMF"/> connection.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="List{PhotometryMF}"/>object.</returns>
        private List<PhotometryMF> GetPhotometryMFList(int nodeID, bool transaction)
        {
            // Works in two steps: link rows give the child IDs, then GetPhotometryMF reads each
            // one. IDs that have no LightEmittingObjMF row are skipped, so the list can be shorter
            // than the number of links.
            var photoMFList = new List<PhotometryMF>();

            var childTable = (int)StructureEnums.TableNames.LightEmittingObjectMF;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            idParameters.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, childTable));

            using (var linkData = this.ExecuteDBQuery("SELECT Link.ChildID\n            FROM Link\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]", idParameters, transaction))
            {
                int resultCnt = linkData.Rows.Count;
                for (int i = 0; i < resultCnt; i++)
                {
                    var photoMFID = Convert.ToInt32(linkData.Rows[i]["ChildID"]);
                    var photoMF = this.GetPhotometryMF(photoMFID, transaction);

                    if (photoMF != null)
                    {
                        photoMFList.Add(photoMF);
                    }
                }

                return photoMFList;
            }
        }

        /// <summary>
        /// Get <see cref="PhotometryMF"/> object.
        /// </summary>
        /// <param name="photoMFID"><see cref="PhotometryMF"/> ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="PhotometryMF"/> object.</returns>
        private PhotometryMF GetPhotometryMF(int photoMFID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("ID", OleDbType.Integer, photoMFID),
            };

            using (var photoMFData = this.ExecuteDBQuery("SELECT MaintenanceInterval, MaintenanceFactorVeryClean, MaintenanceFactorClean, MaintenanceFactorNormal, MaintenanceFactorDirty FROM LightEmittingObjMF WHERE ID=[ID:]", idParameters, transaction))
            {
                if (photoMFData.Rows.Count > 0)
                {
                    var maintenanceInterval = Convert.ToDouble(photoMFData.Rows[0]["MaintenanceInterval"]);
                    var mfVeryClean = Convert.ToDouble(photoMFData.Rows[0]["MaintenanceFactorVeryClean"]);
                    var mfClean = Convert.ToDouble(photoMFData.Rows[0]["MaintenanceFactorClean"]);
                    var mfNormal = Convert.ToDouble(photoMFData.Rows[0]["MaintenanceFactorNormal"]);
                    var mfDirty = Convert.ToDouble(photoMFData.Rows[0]["MaintenanceFactorDirty"]);

                    return new PhotometryMF
                    {
                        ID = photoMFID,
                        MaintenanceInterval = maintenanceInterval,
                        MFVeryClean = mfVeryClean,
                        MFClean = mfClean,
                        MFNormal = mfNormal,
                        MFDirty = mfDirty,
                    };
                }

                // Returns null when the ID has no row, and GetPhotometryMFList drops such entries.
                return null;
            }
        }

        /// <summary>
        /// Adds geometry-modification objects to geometry.
        /// </summary>
        /// <param name="geo">Geometry object.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        public void GetGeometryModificationList(Geometry geo, bool transaction)
        {
            // Fills ModX, ModY and ModZ in place on the geometry passed in, rather than returning
            // a list. geo.ID must already be set, because it is the parent ID in the link query.
            var nodeID = geo.ID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            idParameters.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)StructureEnums.TableNames.GeometryModification)); // GeometryModification

            using (var linkData = this.ExecuteDBQuery("SELECT Link.ChildID\n            FROM Link\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]", idParameters, transaction))
            {
                int resultCnt = linkData.Rows.Count;
                for (int i = 0; i < resultCnt; i++)
                {
                    var geoModID = Convert.ToInt32(linkData.Rows[i]["ChildID"]);
                    var geoMod = GetGeometryModification(geoModID, transaction);
                    if (geoMod != null)
                    {
                        // Axes 1, 2 and 3 map to X, Y and Z, and any other axis value is ignored.
                        // If two linked rows share an axis, the row read later replaces the
                        // earlier one.
                        if (geoMod.Axis == 1)
                        {
                            geo.ModX = geoMod;
                        }

                        if (geoMod.Axis == 2)
                        {
                            geo.ModY = geoMod;
                        }

                        if (geoMod.Axis == 3)
                        {
                            geo.ModZ = geoMod;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="GeometryData"/> object.
        /// </summary>
        /// <param name="nodeID">Node-ID of <see cref="GeometryData"/> object.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Populated <see cref="GeometryData"/> object.</returns>
        public GeometryData GetGeometryData(int nodeID, bool transaction)
        {
            // Follows the node's link with child table Geometry to the Geometry table and uses
            // only the first row. Returns null when no such link exists.
            GeometryData geoData = null;
            string cmdString = "SELECT Geometry.ID AS GeometryDataID, Geometry.GeometryTypeID, Geometry.Shape2DID, Geometry.Shape3DID, Geometry.SizeX, Geometry.SizeY, Geometry.SizeZ, Geometry.Color, Geometry.IncludedInMeasurement, Geometry.Rotatable\n            FROM (Node INNER JOIN Link ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)) INNER JOIN Geometry ON Link.ChildID = Geometry.ID\n            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[GeometryTableName:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            idParameters.Add(new OleDatabaseCommandParameter("GeometryTableName", OleDbType.Integer, (int)StructureEnums.TableNames.Geometry)); // Geometry

            using (var data = this.ExecuteDBQuery(cmdString, idParameters, transaction))
            {
                if (data.Rows.Count > 0)
                {
                    // The bool casts require the provider to return booleans; a DBNull in
                    // IncludedInMeasurement or Rotatable throws InvalidCastException.
                    geoData = new GeometryData
                    {
                        ID = Convert.ToInt32(data.Rows[0]["GeometryDataID"]),
                        GeometryTypeID = Convert.ToInt32(data.Rows[0]["GeometryTypeID"]),
                        Shape2D = Convert.ToInt32(data.Rows[0]["Shape2DID"]),
                        Shape3D = Convert.ToInt32(data.Rows[0]["Shape3DID"]),
                        SizeX = Convert.ToDouble(data.Rows[0]["SizeX"]),
                        SizeY = Convert.ToDouble(data.Rows[0]["SizeY"]),
                        SizeZ = Convert.ToDouble(data.Rows[0]["SizeZ"]),
                        Color = Convert.ToInt32(data.Rows[0]["Color"]),
                        IncludedInMeasurement = (bool)data.Rows[0]["IncludedInMeasurement"],
                        Rotatable = (bool)data.Rows[0]["Rotatable"],
                    };
                }

                return geoData;
            }
        }

        /// <summary>
        /// Gets 3D shape.
        /// </summary>
        /// <param name="shapeID">Shape ID.</param>
        /// <param name="langID">Language ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>Shape name string.</returns>
        public string GetShape3DName(int shapeID, int langID, bool transaction)
        {
            // Returns the label in the requested language, or an empty string when no row matches
            // both the shape and the language.
            string shapeName = string.Empty;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("ShapeID", OleDbType.Integer, shapeID));
            idParameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));

            using (var shape = this.ExecuteDBQuery("SELECT Label FROM Shape3D WHERE ID=[ShapeID:] AND LanguageID=[LangID:] ", idParameters, transaction))
            {
                if (shape.Rows.Count > 0)
                {
                    shapeName = (string)shape.Rows[0]["Label"];
                }

                return shapeName;
            }
        }

        /// <summary>
        /// Gets 3D shape IDs
        /// </summary>
        /// <param name="langID">Language ID.</param>
        /// <param name="transaction">Execute inside transaction.</param>
        /// <returns>List of Shape objects.</returns>
        public List<Item> GetShapeList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> idParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            idParameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID));

            // Rows are sorted by ID, and each becomes an Item of ID and label; a null label would
            // make the string cast throw.
            using (var data = this.ExecuteDBQuery("SELECT ID, Label FROM Shape3D WHERE LanguageID=[LangID:] ORDER BY ID", idParameters, transaction))
            {
                var list = new List<Item>();
                int resultCnt = data.Rows.Count;
                for (int i = 0; i < resultCnt; i++)
                {
                    int id = Convert.ToInt32(data.Rows[i]["ID"]);
                    string label = (string)data.Rows[i]["Label"];
                    var item = new Item(id, label);
                    list.Add(item);
                }

                return list;
            }
        }

        /// <summary>
        /// Walks from LampData rows flagged IsAbsolutePhotometry through Link and a chain of
        /// NodeLink and Node joins. It returns pairs of PhotometricGeometryID and
        /// PhotometricFileNodeID, as named in the SELECT list. The parameter collection is empty
        /// because all filters are literals in the statement text.
        /// </summary>
        public IEnumerable<Tuple<int, int>> GetAbsoluteGeometryPhotometryIDs(bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            using (var data = ExecuteDBQuery("SELECT Node_2.ID AS PhotometricGeometryID, Node_3.ID AS PhotometricFileNodeID FROM ((((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN NodeLink ON Link.ParentID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ChildID) INNER JOIN Node AS Node_1 ON NodeLink_1.ParentID = Node_1.ID) INNER JOIN NodeLink AS NodeLink_2 ON Node_1.ID = NodeLink_2.ParentID) INNER JOIN Node AS Node_2 ON NodeLink_2.ChildID = Node_2.ID) INNER JOIN NodeLink AS NodeLink_3 ON Node_2.ID = NodeLink_3.ParentID) INNER JOIN Node AS Node_3 ON NodeLink_3.ChildID = Node_3.ID WHERE (((LampData.IsAbsolutePhotometry)=1) AND ((Link.ChildTableNameID)=12) AND ((Node.NodeTypeID)=2) AND ((Node_1.NodeTypeID)=2) AND ((Node_2.NodeTypeID)=1) AND ((Node_2.NodeSubTypeID)=3) AND ((Node_3.NodeTypeID)=5) AND ((Node_3.NodeSubTypeID)=3));", parameters, transaction))
            {
                if (data.Rows.Count > 0)
                {
                    // Item1 is column 0 and Item2 is column 1, and the direct int unboxing needs
                    // both columns to come back as Int32. The rows are copied into a List before
                    // the using block disposes the DataTable, so the result stays valid
                    // afterwards.
                    return data.Rows.Cast<DataRow>().Select((row) => new Tuple<int, int>((int)row[0], (int)row[1])).ToList();
                }

                // With no rows, the result is an empty sequence, not null.
                return Enumerable.Empty<Tuple<int, int>>();
            }
        }

        #endregion Functions
    }
}
