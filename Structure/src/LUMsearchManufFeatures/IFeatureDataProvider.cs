namespace Structure.LUMsearchManufFeatures
{
    using System.Collections.Generic;

    using global::Structure.LUMsearchManufFeatures.Container;

    /// <summary>
    /// Creates the data provider of each portal feature.
    /// </summary>
    public interface IFeatureDataProviderFactory
    {
        IPdfProvider GetAdditionalPdfProvider();

        IApplicationImageProvider GetApplicationImageProvider();

        IPhotometricFilesProvider GetPhotometricFilesProvider();

        ISketchImageProvider GetSketchImageProvider();

        IDeepLinkProvider GetDeepLingProvider();

        IAdditionalProductImageProvider GetAdditionalProductImagesProvider();
    }

    /// <summary>
    /// Marks a feature data provider.
    /// </summary>
    public interface IFeatureDataProvider
    {
    }

    /// <summary>
    /// The additional PDF documents of an article, grouped by type.
    /// </summary>
    public interface IPdfProvider
    {
        List<AdditionalPDF> GetPdfs(Article articleReference);
    }

    /// <summary>
    /// The applications of an article with their texts and pictures.
    /// </summary>
    public interface IApplicationImageProvider
    {
        List<Application> GetApplications(Article articleReference);
    }

    /// <summary>
    /// The photometry files of an article.
    /// </summary>
    public interface IPhotometricFilesProvider
    {
        List<File> GetFiles(Article articleReference);
    }

    /// <summary>
    /// The sketches of an article.
    /// </summary>
    public interface ISketchImageProvider
    {
        List<File> GetFiles(Article articleReference);
    }

    /// <summary>
    /// The product pictures of an article that are neither the main picture nor sketches.
    /// </summary>
    public interface IAdditionalProductImageProvider
    {
        List<File> GetFiles(Article articleReference);
    }

    /// <summary>
    /// The deep links of an article, keyed by language id.
    /// </summary>
    public interface IDeepLinkProvider
    {
        Dictionary<string, string> GetTexts(Article articleReference);
    }
}
