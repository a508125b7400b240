namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;
    using StructureEnums;

    /// <summary>
    /// The sketches of an article: its files of the 2D catalogue drawing subtype.
    /// </summary>
    [Serializable]
    public class RealDataSketchImageProvider : ISketchImageProvider, IFeatureDataProvider
    {
        public List<File> GetFiles(Article articleReference)
        {
            var sketches = new List<File>();
            foreach (File file in articleReference.Files)
            {
                if (file.NodeSubType == (int)NodeSubTypes.Catalogue2D && !sketches.Contains(file))
                    sketches.Add(file);
            }

            return sketches;
        }
    }
}
