/*
 * Fills equipment and file models from a structure's lamp, equipment and emitting-surface data,
 * and picks which photometry bytes to export. LoadChannel clones the given file and equipment
 * models, adds the file copy to the shared set and hands the per-channel values to
 * LoadChannelInformation. Photometry is chosen through a chain of fallbacks: the surface's
 * override flag, then the equipment file, then the lamp file when the equipment allows it, then
 * the files of the lowest-SortNo channel, and finally the surface LDC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Dial.PhotometryExport.Import.Structure.Abstractions;
using Dial.PhotometryExport.Import.Structure.Abstractions.Handlers;
using Dial.PhotometryExport.Model;
using Structure;

namespace Dial.PhotometryExport.Import.Structure.Handlers
{
    /// <inheritdoc cref="ILightSourceHandler" />
    public class LightSourceHandler : ILightSourceHandler
    {
        /// <inheritdoc/>
        public void LoadChannel(Module module, Channel channel, EquipmentModel equipmentModel, PhotometryFileModel fileModel,
            HashSet<PhotometryFileModel> fileModels, byte[] photometryData, int noOfLamps)
        {
            // Later writes go to the clone, and the clone rather than the passed model is what
            // joins the shared set; being a HashSet, it keeps the entry only if no equal model is
            // already present.
            fileModel = fileModel.Clone();
            fileModels.Add(fileModel);

            // The equipment copy is attached to the file copy, so LoadChannelInformation below
            // fills the instance that the file now holds.
            equipmentModel = equipmentModel.Clone();
            fileModel.EquipmentModels.Add(equipmentModel);
            fileModel.PhotometryData = photometryData;

            LoadChannelInformation(module, channel, equipmentModel, noOfLamps);
        }

        internal void LoadChannelInformation(Module module, Channel channel, EquipmentModel equipmentModel, int noOfLamps)
        {
            equipmentModel.ColorTemperature = channel.Lamp.LampData.ColorTemperature;
            equipmentModel.ColorRenderingIndex = channel.Lamp.LampData.ColorIndex;

            // A light output ratio override info equal to 1, compared within 0.0001 to absorb
            // floating-point error, names the lamp after module.GetName(0); otherwise the channel
            // lamp's own name is used.
            if (module.Infos.Any(info => info.InformationTypeID == (int)EnumInformationType.LightOutputRatioOverride &&
                                         Math.Abs(info.NumericContent - 1) < 0.0001))
                equipmentModel.LampName = module.GetName(0);
            else
                equipmentModel.LampName = channel.Lamp.GetName();

            // Flux is per-lamp flux times the equipment's lamp count, e.g. 1200 with NoLamps 3
            // gives 3600, while NumberOfLightSources comes from the noOfLamps argument, so the two
            // counts can differ.
            equipmentModel.LampFlux = channel.Lamp.LampData.Flux * channel.Equipment.NoLamps;
            equipmentModel.LampType = channel.Lamp.LampTypeID;
            equipmentModel.NumberOfLightSources = noOfLamps;
            equipmentModel.IlcosDesignation = channel.Lamp.LampData.ILCOS;

            // A total load of exactly 0 counts as unset and is replaced by lamp power times lamp
            // count, e.g. 10 × 4 = 40; any other value is used as is.
            equipmentModel.TotalSystemPower = channel.Equipment.TotalLoad.Equals(0)
                ? channel.Lamp.LampData.Power * channel.Equipment.NoLamps
                : channel.Equipment.TotalLoad;
        }

        /// <inheritdoc/>
        public void LoadEquipmentInformation(LampData lampData, EquipmentModel equipmentModel)
        {
            // Only system power and lamp count come from the equipment; lamp-specific values are
            // set by LoadLightSourceInformation.
            equipmentModel.TotalSystemPower = lampData.Equip.TotalLoad;
            equipmentModel.NumberOfLightSources = lampData.Equip.NoLamps;
        }

        /// <inheritdoc/>
        public void LoadLightSourceInformation(LampData lampData, EquipmentModel equipmentModel)
        {
            // Unlike LoadChannelInformation, flux and power stay per lamp with no lamp-count
            // multiplier, and LampPower is set while TotalSystemPower is left alone.
            equipmentModel.ColorTemperature = lampData.Lamp.LampData.ColorTemperature;
            equipmentModel.ColorRenderingIndex = lampData.Lamp.LampData.ColorIndex;
            equipmentModel.LampName = lampData.Lamp.GetName();
            equipmentModel.LampFlux = lampData.Lamp.LampData.Flux;
            equipmentModel.LampPower = lampData.Lamp.LampData.Power;
            equipmentModel.LampType = lampData.Lamp.LampTypeID;
            equipmentModel.IlcosDesignation = lampData.Lamp.LampData.ILCOS;
        }

        /// <inheritdoc/>
        public void LoadCHeights(LEO leo, PhotometryFileModel fileModel)
        {
            // Each height is multiplied by 1000 and rounded to three decimals with halves away
            // from zero, e.g. 0.0123456 becomes 12.3456 and then 12.346.
            fileModel.HeightC0 = Math.Round(leo.LightEmittingSurface.HeightC0 * 1000, 3, MidpointRounding.AwayFromZero);
            fileModel.HeightC90 = Math.Round(leo.LightEmittingSurface.HeightC90 * 1000, 3, MidpointRounding.AwayFromZero);
            fileModel.HeightC180 = Math.Round(leo.LightEmittingSurface.HeightC180 * 1000, 3, MidpointRounding.AwayFromZero);
            fileModel.HeightC270 = Math.Round(leo.LightEmittingSurface.HeightC270 * 1000, 3, MidpointRounding.AwayFromZero);
        }

        public byte[] GetPhotometricData(LEO leo, LampData lampData)
        {
            // The surface flag gates the whole override chain; when it is false, the surface LDC
            // bytes are returned whatever files the equipment or lamp carry.
            if (leo.LightEmittingSurface.LampCanOverridePhotometry)
                return GetEquipmentPhotometry(leo, lampData);

            return leo.LightEmittingSurface.LDC.BinaryContent;
        }

        internal byte[] GetEquipmentPhotometry(LEO leo, LampData lampData)
        {
            // An equipment file wins outright; without one the chain moves on to the lamp check.
            return lampData.Equip.PhotometryFile?.BinaryContent ?? GetLampPhotometry(leo, lampData);
        }

        internal byte[] GetLampPhotometry(LEO leo, LampData lampData)
        {
            // Equipment that disallows lamp override ends the chain at the surface LDC, even when
            // the lamp has its own file.
            if (lampData.Equip.LampCanOverridePhotometry)
                return lampData.Lamp?.PhotometryFile?.BinaryContent ?? GetChannelPhotometry(leo, lampData);

            return leo.LightEmittingSurface.LDC.BinaryContent;
        }

        internal byte[] GetChannelPhotometry(LEO leo, LampData lampData)
        {
            // Only the channel with the smallest SortNo is consulted, the first in list order on
            // ties; a null module, a null channel list or an empty list leaves channel null, and
            // the method falls back to the LDC.
            var channel = lampData.Module?.Channels?.OrderBy(x => x.SortNo).FirstOrDefault();

            // Within that channel the equipment file takes precedence over the lamp file.
            if (channel?.Equipment?.PhotometryFile != null)
                return channel.Equipment.PhotometryFile.BinaryContent;

            // A channel with no lamp, or a lamp with no file, falls back to the surface LDC.
            return channel?.Lamp?.PhotometryFile?.BinaryContent ?? leo.LightEmittingSurface.LDC.BinaryContent;
        }
    }
}
