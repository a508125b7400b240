namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This data provider reads all implemented information for one ore more pictures
    /// thus it accesses the database table Picture (all pictures belnging to a certain technical article).
    /// It's a real data provider.
    /// 
    /// For further descriptions, please read the comment of the interface this class implements.
    /// </summary>
    [Serializable]
    public class RealDataAdditionalProductImageProvider : IAdditionalProductImageProvider, IFeatureDataProvider
    {
        /// <summary>
        /// Only files of subtype 60 are additional pictures. Duplicates are skipped according to
        /// File equality.
        /// </summary>
        public List< File> GetFiles(Article articleReference)
        {
            try
            {
                var pictures = new List< File>();

                foreach (File picture in articleReference.Files)
                {
                    if (picture.NodeSubType == 60 && !pictures.Contains(picture))
                        pictures.Add(picture);
                }

                return pictures;
            }
            catch
            {
            }

            return new List< File>();
        }
    }
}
