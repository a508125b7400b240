namespace Structure.LUMsearchManufFeatures
{
    using System;
    using System.Collections.Generic;

    using global::Structure.LUMsearchManufFeatures.Container;


    using global::Structure.LUMsearchManufFeatures.Features;

    /// <summary>
    /// This class is one of the core-parts of the new API System. It defines the interface, the API devices must use 
    /// to retrieve the data belonging to the implemented features.
    /// For every feature there exists a sepcial data provider, which are buildt up from a factory. 
    /// In our case, we later need a real data provider factory to get our real articles.
    /// For prototyping and mockups, it's possible to get a mock-up factory to mock up the needed data
    /// </summary>
    [Serializable]
    public class LUMsearchManufFeatures : BasicObject
    {
        /// <summary>
        /// This class is the entry point for portal features. Each call gets a new provider from
        /// the factory and asks it for data about the article.
        /// </summary>
        private readonly Article _articleReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="LUMsearchManufFeatures"/> class.
        /// </summary>
        /// <param name="article">The article.</param>
        public LUMsearchManufFeatures(Article article)
        {
            this._articleReference = article;
            // The factory is the database factory by default; setting the property swaps every
            // provider at once, for example for mock data.
            this.FeatureDataProviderFactory = new RealDataFeatureDataProviderFactory();
        }

        public IFeatureDataProviderFactory FeatureDataProviderFactory { get; set; }

        /// <summary>
        /// This methods returns all pdf documents, which a assigned to a given article.
        /// </summary>
        public List<AdditionalPDF> GetAllAdditionalPDFs()
        {
            return this.FeatureDataProviderFactory.GetAdditionalPdfProvider().GetPdfs(this._articleReference);
        }

        /// <summary>
        /// This methods returns a dictionary, containing all links given for a special supported language.
        /// </summary>
        public Dictionary<string, string> GetDeeplinks()
        {
            // Keys are language IDs written as invariant strings.
            return this.FeatureDataProviderFactory.GetDeepLingProvider().GetTexts(this._articleReference);
        }


        /// <summary>
        /// This method returns all pciture files, that are not product pictures or sketches (method returns an empty list if no special file exists).
        /// </summary>
        public List<File> GetAllAdditionalProductPictures()
        {
            return this.FeatureDataProviderFactory.GetAdditionalProductImagesProvider().GetFiles(this._articleReference);
        }


        /// <summary>
        /// This method returns all sketches of an article (method returns an empty list if no special file exists).
        /// </summary>
        public List<File> GetAllSketches()
        {
            return this.FeatureDataProviderFactory.GetSketchImageProvider().GetFiles(this._articleReference);
        }

        /// <summary>
        /// Returns all Applications of the article (method returns an empty list if no special file exists).
        /// </summary>
        /// <returns>A List of all Applications with their description,
        ///          an application picture and all assigned application samples
        ///          (method returns an empty list if no special file exists).</returns>
        public List<Application> GetAllApplications()
        {
            return this.FeatureDataProviderFactory.GetApplicationImageProvider().GetApplications(this._articleReference);
        }

        public List<File> GetAllPhotometricFiles()
        {
            return this.FeatureDataProviderFactory.GetPhotometricFilesProvider().GetFiles(this._articleReference);
        }
    }
}
