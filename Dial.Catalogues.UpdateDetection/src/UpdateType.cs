/*
 * Names the kind of update: database, catalogue, or none.
 */
namespace Dial.Catalogues.UpdateDetection
{
    public enum UpdateType
    {
        Database,
        Catalogue,
        None
    }
}
