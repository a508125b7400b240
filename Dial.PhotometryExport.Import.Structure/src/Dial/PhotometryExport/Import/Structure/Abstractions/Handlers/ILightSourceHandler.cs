using System.Collections.Generic;
using Dial.PhotometryExport.Model;
using Structure;

namespace Dial.PhotometryExport.Import.Structure.Abstractions.Handlers
{
    /// <summary>
    /// Handles loading of light source data
    /// </summary>
    public interface ILightSourceHandler
    {
        /// <summary>
        /// Loads information related to the luminous section of the product
        /// </summary>
        void LoadChannel(Module module, Channel channel, EquipmentModel equipmentModel, PhotometryFileModel fileModel,
            HashSet<PhotometryFileModel> fileModels, byte[] photometryData, int noOfLamps);

        /// <summary>
        /// Loads information related to the actual equipment being represented within the file
        /// </summary>
        void LoadEquipmentInformation(LampData lampData, EquipmentModel equipmentModel);

        /// <summary>
        /// Loads information related to the light source being represented within the file
        /// </summary>
        void LoadLightSourceInformation(LampData lampData, EquipmentModel equipmentModel);

        /// <summary>
        /// Loads information related to C0, C90, C180, and C270 planes
        /// </summary>
        void LoadCHeights(LEO leo, PhotometryFileModel fileModel);

        /// <summary>
        /// Gets the photometry data to be used for export. Prioritizes Equipment, then Lampsetting, and then Lightoutput.
        /// </summary>
        /// <param name="leo">The Lightoutput to be used as lowest priority, if needed.</param>
        /// <param name="lampData">The Equipment/Lampsetting data to check for photometry data.</param>
        /// <returns>The photometry data to use and export.</returns>
        byte[] GetPhotometricData(LEO leo, LampData lampData);
    }
}
