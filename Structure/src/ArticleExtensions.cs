/*
 * Saves each lamp geometry with absolute photometry that sits two or three levels down in an
 * article's geometry-combination tree, and gives it the ID the database returns. The two levels
 * are gathered by separate queries and merged before saving.
 */
using System.Linq;

namespace Structure;

public static class ArticleExtensions
{
    public static void DuplicateFakeLamps(this Article article, DBA dba)
    {
        // Walks from top-level combis that have children, to their child combis, to those
        // children's children, and keeps LampGeometry items whose LampData is present and marked
        // absolute.
        var lampsInArticleWithoutPhotometry = article.GeometryCombis
                                                     .Where(gc => gc.GeometryCombis.Count > 0)
                                                     .SelectMany(gc => gc.GeometryCombis)
                                                     .SelectMany(gc => gc.GeometryCombis)
                                                     .SelectMany(gc => gc.Geometries)
                                                     .OfType<LampGeometry>()
                                                     .Where(lampGeometry => lampGeometry.LampData != null && lampGeometry.LampData.IsAbsolutePhotometry)
                                                     .ToList();
        // Applies the same filter one level higher, to the geometries held directly by
        // second-level combis.
        var lampsInArticleWithoutGeoCombiNodesWithoutPhotometry = article.GeometryCombis
                                                                     .Where(gc => gc.GeometryCombis.Count > 0)
                                                                     .SelectMany(gc => gc.GeometryCombis)
                                                                     .SelectMany(gc => gc.Geometries)
                                                                     .OfType<LampGeometry>()
                                                                     .Where(lampGeometry => lampGeometry.LampData != null && lampGeometry.LampData.IsAbsolutePhotometry)
                                                                     .ToList();
        // Union drops lamps that compare equal, so a lamp found by both queries is saved only
        // once.
        foreach (var lampGeometry in lampsInArticleWithoutPhotometry.Union(lampsInArticleWithoutGeoCombiNodesWithoutPhotometry))
        {
            var id = dba.SaveLamp(lampGeometry, true);
            lampGeometry.ID = id;
        }
    }
}
