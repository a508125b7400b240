namespace Structure.LUMsearchManufFeatures.Features
{
    using System;

    /// <summary>
    /// This class implements the FeatureDataProviderFactory for a data base access to get
    /// all data for features. It's a real data provider factory.
    /// 
    /// For further descriptions, please read the comment of the interface this class implements.
    /// </summary>
    [Serializable]
    public class RealDataFeatureDataProviderFactory : IFeatureDataProviderFactory
    {
        /// <summary>
        /// Each call returns a new provider instance; providers hold no state between calls.
        /// </summary>
        public IPdfProvider GetAdditionalPdfProvider()
        {
            return new RealDataPdfProvider();
        }

        public IApplicationImageProvider GetApplicationImageProvider()
        {
            return new RealDataApplicationImageProvider();
        }

        public IPhotometricFilesProvider GetPhotometricFilesProvider()
        {
            return new PhotometricFilesProvider();
        }

        public ISketchImageProvider GetSketchImageProvider()
        {
            return new RealDataSketchImageProvider();
        }

        public IDeepLinkProvider GetDeepLingProvider()
        {
            return new RealDataDeepLinkProvider();
        }

        public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
        {
            return new RealDataAdditionalProductImageProvider();
        }
    }
}
