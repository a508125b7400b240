/*
 * Declares one operation that loads geometry into a photometry file model from a data item, a LEO,
 * an M3D description and an article.
 */
using Dial.PhotometryExport.Model;
using Structure;
using M3DToolBox.Abstract;

namespace Dial.PhotometryExport.Import.Structure.Abstractions.Handlers
{
    public interface IGeometryHandler
    {
        void LoadGeometries(DataItem dataItem, LEO leo, PhotometryFileModel fileModel, IM3dDescr m3dDescr, bool useLeoShapeAsCaseShape, Article article);
    }
}
