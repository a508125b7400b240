using M3DToolBox.Abstract;

namespace Dial.PhotometryExport.Import.Structure.Abstractions.Handlers
{
    /// <summary>
    /// Handles loading of the M3D and M4D files
    /// </summary>
    public interface IModelHandler
    {
        /// <summary>
        /// Loads the M4D into the m4dModel
        /// </summary>
        IM4dDescr LoadM4DDescr(byte[] m4dFile, string articleIdentifier);
        
        /// <summary>
        /// Loads the M3D into the m3dModel
        /// </summary>
        IM3dDescr LoadM3DDescr(byte[] m3dFile, string articleIdentifier);

        /// <summary>
        /// Returns the data item description named partName, or null.
        /// </summary>
        IM3dDescr GetMatchingDataItemDescr(IM4dDescr m4DDescr, string partName);
    }
}
