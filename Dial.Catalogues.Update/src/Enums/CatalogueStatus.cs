namespace Dial.Catalogues.Update
{
    /// <summary>The state of the catalogue program an update closes and starts.</summary>
    public enum CatalogueStatus
    {
        Closing,
        Closed,
        Starting,
        Started
    }
}
