/*
 * Collects the distinct photometric files reachable from one article by walking its data items and
 * then each item's LEO entries. A LEO counts only when its light emitting surface has an LDC. That
 * LDC comes first, followed by the equipment, lamp and per-channel module files of its lamp data,
 * and then the files of its optional lamp data. Each candidate is null-checked and added only when
 * Contains does not already find it, so the list keeps first-seen order. Any exception stops the
 * walk, and the files gathered so far are returned.
 */
namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class PhotometricFilesProvider : IPhotometricFilesProvider, IFeatureDataProvider
    {
        public List< File> GetFiles(Article articleReference)
        {
            return GetArticleLPhotometricFiles(articleReference);
        }

        private List< File> GetArticleLPhotometricFiles(Article articleReference)
        {
            var photometricFiles = new List< File>();

            try
            {
                // Several data items and LEOs can point at the same file, which is why every add
                // below is guarded by a Contains check.
                var dataItems = ULDEngine.GetDataItems(articleReference);
                foreach (DataItem dataItem in dataItems)
                {
                    foreach (LEO leo in dataItem.LEOList)
                    {
                        // Lamp data and optional lamp data are only read inside this block, so a
                        // LEO without an LDC contributes no files at all.
                        if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                        {
                            if (!photometricFiles.Contains(leo.LightEmittingSurface.LDC))
                            {
                                photometricFiles.Add(leo.LightEmittingSurface.LDC);
                            }

                            if (leo.LampData != null)
                            {
                                // The equipment file is taken only when its FileName is set, while
                                // the lamp file below has no such check.
                                if (leo.LampData.Equip != null && leo.LampData.Equip.PhotometryFile != null &&
                                    leo.LampData.Equip.PhotometryFile.FileName != null &&
                                    !photometricFiles.Contains(leo.LampData.Equip.PhotometryFile))
                                {
                                    photometricFiles.Add(leo.LampData.Equip.PhotometryFile);
                                }

                                if (leo.LampData.Lamp != null && leo.LampData.Lamp.PhotometryFile != null &&
                                    !photometricFiles.Contains(leo.LampData.Lamp.PhotometryFile))
                                {
                                    photometricFiles.Add(leo.LampData.Lamp.PhotometryFile);
                                }

                                if (leo.LampData.Module != null)
                                {
                                    foreach (var channel in leo.LampData.Module.Channels)
                                    {
                                        LampGeometry item2 = null;
                                        Equipment item1 = null;
                                        // Only the last LampGeometry and the last Equipment in
                                        // each channel are kept. With geometries [LampGeometry A,
                                        // Equipment E, LampGeometry B], B and E are used and A is
                                        // skipped.
                                        foreach (var geometry in channel.Geometries)
                                        {
                                            var lampGeometry = geometry as LampGeometry;
                                            var equipment = geometry as Equipment;
                                            if (lampGeometry != null) item2 = lampGeometry;
                                            if (equipment != null) item1 = equipment;
                                        }

                                        if (item2 != null && item2.PhotometryFile != null &&
                                            !photometricFiles.Contains(item2.PhotometryFile))
                                        {
                                            photometricFiles.Add(item2.PhotometryFile);
                                        }

                                        if (item1 != null && item1.PhotometryFile != null &&
                                            !photometricFiles.Contains(item1.PhotometryFile))
                                        {
                                            photometricFiles.Add(item1.PhotometryFile);
                                        }
                                    }
                                }
                            }

                            if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                            {
                                // Sorting first fixes the order in which the optional files are
                                // appended.
                                leo.LampDataOptionals.Sort();

                                foreach (var lampDataOptional in leo.LampDataOptionals)
                                {
                                    if (lampDataOptional.Equip != null &&
                                        lampDataOptional.Equip.PhotometryFile != null &&
                                        lampDataOptional.Equip.PhotometryFile.FileName != null &&
                                        !photometricFiles.Contains(lampDataOptional.Equip.PhotometryFile))
                                    {
                                        photometricFiles.Add(lampDataOptional.Equip.PhotometryFile);
                                    }

                                    if (lampDataOptional.Lamp != null && lampDataOptional.Lamp.PhotometryFile != null &&
                                        !photometricFiles.Contains(lampDataOptional.Lamp.PhotometryFile))
                                    {
                                        photometricFiles.Add(lampDataOptional.Lamp.PhotometryFile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // This line is reached both after a full walk and after a swallowed exception, so the
            // list may be partial.
            return photometricFiles;
        }
    }
}
