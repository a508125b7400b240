using StructureEnums;

namespace Structure
{
    /// <summary>
    /// An accessory node (node type 28): texts in LDIs (0 name, 1 number, 2 description), values
    /// in infos, pictures among its files.
    /// </summary>
    public class Accessory : BasicFilesObject
    {
        /// <summary>
        /// Information type of the accessory type (its numeric content).
        /// </summary>
        private const InfoTypes AccessoryTypeInfo = (InfoTypes)37;

        public Spectrum SpectrumRef { get; set; }

        public AccessoryType AccessoryType
        {
            get => (AccessoryType)(int)GetDialDefinedInfoValue(AccessoryTypeInfo, 0d);
            set => SetDialDefinedInfoValue(AccessoryTypeInfo, (double)value);
        }

        public double FluxCorrectionFactor
        {
            get => GetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, 1.0);
            set => SetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, value);
        }

        /// <summary>
        /// The first picture file, or null.
        /// </summary>
        public File Picture => GetPicture(0);

        /// <summary>
        /// The second picture file, or null.
        /// </summary>
        public File Picture2 => GetPicture(1);

        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public string GetNumber(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ProductionItemNumber, langID);
        }

        private File GetPicture(int index)
        {
            foreach (File file in Files)
            {
                if (file != null && file.NodeSubType == (int)NodeSubTypes.PictureFile && index-- == 0)
                {
                    return file;
                }
            }

            return null;
        }
    }
}
