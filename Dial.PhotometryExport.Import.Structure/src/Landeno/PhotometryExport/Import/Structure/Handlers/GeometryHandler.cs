/*
 * Turns a data item and one light-emitting object into case and light-emitting-surface sizes on a
 * PhotometryFileModel, with structure sizes multiplied by 1000 before use. The public
 * LoadGeometries picks one of two sources: sizes from the optional 3D model description, or sizes
 * read straight from the structure. Both paths end in the same private overload, which sets the
 * shapes first, then the light-emitting sizes, then the case sizes. That order matters because
 * both size methods switch on fileModel.CaseShape, and the case step may copy LeoWidth and
 * LeoLength.
 */
using Dial.Dialux.UnifiedLuminaireData;
using Dial.PhotometryExport.Import.Structure.Abstractions.Handlers;
using Dial.PhotometryExport.Model;
using Dial.PhotometryExport.Model.Enumerations;
using M3DToolBox.Abstract;
using StructureEnums;
using System;
using System.Linq;

namespace Dial.PhotometryExport.Import.Structure.Handlers;

public class GeometryHandler : IGeometryHandler
{
    public void LoadGeometries(global::Structure.DataItem dataItem, global::Structure.LEO leo, PhotometryFileModel fileModel,
        IM3dDescr? m3dDescr, bool useLeoShapeAsCaseShape, global::Structure.Article article)
    {
        if (m3dDescr != null)
        {
            LoadM3dDescr(dataItem, leo, m3dDescr, fileModel, useLeoShapeAsCaseShape);
            return;
        }

        LoadGeometries(dataItem, leo, fileModel, false, article);
    }

    private void LoadGeometries(global::Structure.DataItem dataItem, global::Structure.LEO leo, PhotometryFileModel fileModel,
        bool useLeoShapeAsCaseShape, global::Structure.Article article)
    {
        double leoSizeX = 0;
        double leoSizeY = 0;
        double leoSizeZ = 0;
        double caseSizeX = 0;
        double caseSizeY = 0;
        double caseSizeZ = 0;

        // When the article has no mounting node, the type comes from the first optional mounting;
        // if that list is empty, First throws.
        var mountingType = article.MountingNode?.DialuxMountingType ?? article.MountingOptionalsNode.Mountings.First().DialuxMountingType;

        // For mounting types 4 and 64 the light emitting surface may have a size of 0 along one axis.
        // Therefore, we need to check each size of the light emitting surface for size 0
        // and handle the geometry data accordingly
        if (mountingType.Equals(4) || mountingType.Equals(64))
        {
            // The three zero checks are not exclusive, and leoSizeZ stays 0 in this branch. If two
            // axes are zero, the later block wins. If no axis is zero, every size stays 0.
            // Example: surface X=0, Y=0.6, Z=0.05 gives leoSizeX=50 and leoSizeY=600, and the case
            // Z size moves into caseSizeX.
            if (leo.LightEmittingSurface.SizeX.Equals(0))
            {
                leoSizeX = leo.LightEmittingSurface.SizeZ * 1000;
                leoSizeY = leo.LightEmittingSurface.SizeY * 1000;
                caseSizeX = dataItem.Geo.SizeZ * 1000;
                caseSizeY = dataItem.Geo.SizeY * 1000;
                caseSizeZ = dataItem.Geo.SizeX * 1000;
            }

            if (leo.LightEmittingSurface.SizeZ.Equals(0))
            {
                leoSizeX = leo.LightEmittingSurface.SizeX * 1000;
                leoSizeY = leo.LightEmittingSurface.SizeY * 1000;
                caseSizeX = dataItem.Geo.SizeX * 1000;
                caseSizeY = dataItem.Geo.SizeY * 1000;
                caseSizeZ = dataItem.Geo.SizeZ * 1000;
            }

            // Checked last, so when both X and Y are zero this block replaces the values set by
            // the X block.
            if (leo.LightEmittingSurface.SizeY.Equals(0))
            {
                leoSizeX = leo.LightEmittingSurface.SizeX * 1000;
                leoSizeY = leo.LightEmittingSurface.SizeZ * 1000;
                caseSizeX = dataItem.Geo.SizeX * 1000;
                caseSizeY = dataItem.Geo.SizeZ * 1000;
                caseSizeZ = dataItem.Geo.SizeY * 1000;
            }
        }
        else
        {
            // Any other mounting type keeps the axes as given and only scales each size by 1000.
            leoSizeX = leo.LightEmittingSurface.SizeX * 1000;
            leoSizeY = leo.LightEmittingSurface.SizeY * 1000;
            leoSizeZ = leo.LightEmittingSurface.SizeZ * 1000;
            caseSizeX = dataItem.Geo.SizeX * 1000;
            caseSizeY = dataItem.Geo.SizeY * 1000;
            caseSizeZ = dataItem.Geo.SizeZ * 1000;
        }

        var leoShape = leo.LightEmittingSurface.Shape2D;
        var caseShape = dataItem.Geo.Shape3D;

        LoadGeometries(caseSizeX, caseSizeY, caseSizeZ, caseShape, leoSizeX, leoSizeY, leoSizeZ, leoShape,
            useLeoShapeAsCaseShape, (LumDistType) leo.LightEmittingSurface.LumDistType, fileModel);
    }

    private void LoadGeometries(double caseSizeX, double caseSizeY, double caseSizeZ, int caseShape, double leoSizeX,
        double leoSizeY, double leoSizeZ, int leoShape, bool useLeoShapeAsCaseShape, LumDistType lumDistType,
        PhotometryFileModel fileModel)
    {
        LoadShapes((Shape3D) (short) caseShape, (Shape2D) (short) leoShape, fileModel);

        // The light-emitting sizes must be written before the case sizes, because
        // LoadCaseGeometries may copy them.
        LoadLeoGeometries(leoSizeX, leoSizeY, leoSizeZ, lumDistType, fileModel);
        LoadCaseGeometries(caseSizeX, caseSizeY, caseSizeZ, fileModel, useLeoShapeAsCaseShape);
    }

    internal void LoadM3dDescr(global::Structure.DataItem dataItem, global::Structure.LEO leo, IM3dDescr m3dDescr,
        PhotometryFileModel fileModel, bool useLeoShapeAsCaseShape)
    {
        double leoSizeX = leo.LightEmittingSurface.SizeX * 1000;
        double leoSizeY = leo.LightEmittingSurface.SizeY * 1000;
        double leoSizeZ = leo.LightEmittingSurface.SizeZ * 1000;
        var leoShape = (int) leo.LightEmittingSurface.Shape2D;

        var caseShape = dataItem.Geo.Shape3D;
        // Case sizes come from the 3D model here instead of dataItem.Geo, while the case shape
        // still comes from the structure.
        double caseSizeX = m3dDescr.DataItem.Size.X;
        double caseSizeY = m3dDescr.DataItem.Size.Y;
        double caseSizeZ = m3dDescr.DataItem.Size.Z;

        // The scaled size is rounded to a whole number, so a model size of 0.12345 becomes 123.
        caseSizeX = Math.Round(caseSizeX * 1000, 0, MidpointRounding.AwayFromZero);
        caseSizeY = Math.Round(caseSizeY * 1000, 0, MidpointRounding.AwayFromZero);
        caseSizeZ = Math.Round(caseSizeZ * 1000, 0, MidpointRounding.AwayFromZero);

        if (leo.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.Geometry)
        {
            // This assumes the model's Leos list is in the same order as dataItem.LEOList, so a
            // list position maps one to the other.
            var leoIndex = dataItem.LEOList.IndexOf(leo);

            var leoModel = m3dDescr.DataItem.Leos[leoIndex];

            // Without a transformation size, the structure's surface sizes set above stay in
            // effect.
            if (leoModel.Transformation?.Size != null)
            {
                leoSizeX = leoModel.Transformation.Size.X * 1000;
                leoSizeY = leoModel.Transformation.Size.Y * 1000;
                leoSizeZ = leoModel.Transformation.Size.Z * 1000;
            }
        }
        else if (leo.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.None)
        {
            // The structure's 2D shape is replaced by the fixed value 4. Any other override value
            // keeps the structure shape.
            leoShape = 4;
        }

        LoadGeometries(caseSizeX, caseSizeY, caseSizeZ, caseShape, leoSizeX, leoSizeY, leoSizeZ, leoShape,
            useLeoShapeAsCaseShape, (LumDistType) leo.LightEmittingSurface.LumDistType, fileModel);
    }

    internal void LoadShapes(Shape3D shape3D, Shape2D shape2D, PhotometryFileModel fileModel)
    {
        fileModel.CaseShape = shape3D;
        fileModel.LeoShape = shape2D;
    }

    internal void LoadLeoGeometries(double sizeX, double sizeY, double sizeZ, LumDistType lumDistType,
        PhotometryFileModel fileModel)
    {
        // The mapping is chosen by the case shape, not by the light-emitting shape. Shapes not
        // listed below throw.
        switch (fileModel.CaseShape)
        {
            case Shape3D.Cube:
            case Shape3D.Cuboid:
            case Shape3D.Cylinder:
                fileModel.LeoWidth = sizeX;
                fileModel.LeoLength = sizeY;
                break;
            case Shape3D.Sphere:
            case Shape3D.TruncatedCone:
                fileModel.LeoWidth = sizeX;
                fileModel.LeoLength = sizeX;
                break;
            case Shape3D.Cone:
                // An omnidirectional cone averages X and Y for both values: X=40 and Y=60 give 50
                // and 50. Any other distribution uses X alone.
                if (lumDistType == LumDistType.Omnidirectional)
                {
                    fileModel.LeoWidth = (sizeX + sizeY) / 2;
                    fileModel.LeoLength = (sizeX + sizeY) / 2;
                }
                else
                {
                    fileModel.LeoWidth = sizeX;
                    fileModel.LeoLength = sizeX;
                }

                break;
            case Shape3D.Pyramid:
                fileModel.LeoWidth = sizeX;
                fileModel.LeoLength = sizeZ;
                break;
            case Shape3D.TriangularPrism:
                // The width takes the smaller of X and Z, so X=30 and Z=20 give a width of 20.
                fileModel.LeoWidth = sizeX < sizeZ ? sizeX : sizeZ;
                fileModel.LeoLength = sizeY;
                break;
            default:
                throw new InvalidOperationException("Shape3D is not defined for the current data item.");
        }

        // Round values if they are close to the desired size so 
        // 1,2000001 m does not end up as 1,200 m in the exported file. but would
        // be matching 1,2m 
        fileModel.LeoWidth = Math.Round(fileModel.LeoWidth, 3, MidpointRounding.AwayFromZero);
        fileModel.LeoLength = Math.Round(fileModel.LeoLength, 3, MidpointRounding.AwayFromZero);
    }

    internal void LoadCaseGeometries(double sizeX, double sizeY, double sizeZ, PhotometryFileModel fileModel,
        bool useLeoShapeAsCaseShape)
    {
        // Sizes arrive already scaled. Shapes not listed below throw, just as in
        // LoadLeoGeometries.
        switch (fileModel.CaseShape)
        {
            case Shape3D.Cube:
            case Shape3D.Cone:
                fileModel.CaseWidth = sizeX;
                fileModel.CaseLength = sizeY;
                fileModel.CaseHeight = sizeZ;
                break;
            case Shape3D.Sphere:
                fileModel.CaseWidth = sizeX;
                fileModel.CaseLength = sizeX;
                fileModel.CaseHeight = sizeZ;
                break;
            case Shape3D.Cylinder:
                fileModel.CaseWidth = sizeX;
                fileModel.CaseLength = sizeY;
                // For a cylinder, the height repeats the X size instead of using Z.
                fileModel.CaseHeight = sizeX;
                break;
            case Shape3D.TruncatedCone:
                fileModel.CaseWidth = sizeX;
                fileModel.CaseLength = sizeX;
                // A truncated cone takes all three case values from X.
                fileModel.CaseHeight = sizeX;
                break;
            case Shape3D.Pyramid:
                fileModel.CaseWidth = sizeX;
                // A pyramid takes both the length and the height from Z.
                fileModel.CaseLength = sizeZ;
                fileModel.CaseHeight = sizeZ;
                break;
            case Shape3D.TriangularPrism:
            case Shape3D.Cuboid:
                fileModel.CaseWidth = sizeX;
                fileModel.CaseLength = sizeY;
                fileModel.CaseHeight = sizeZ;
                break;
            default:
                throw new InvalidOperationException("Shape3D is not defined for the current data item.");
        }

        if (useLeoShapeAsCaseShape)
        {
            // The copied values are the light-emitting values already rounded to three decimals.
            // CaseHeight keeps its unrounded value on this branch.
            fileModel.CaseWidth = fileModel.LeoWidth;
            fileModel.CaseLength = fileModel.LeoLength;
        }
        else
        {
            // Case sizes are rounded to whole numbers with midpoints away from zero, so 12.5
            // becomes 13.
            fileModel.CaseWidth = Math.Round(fileModel.CaseWidth, 0, MidpointRounding.AwayFromZero);
            fileModel.CaseLength = Math.Round(fileModel.CaseLength, 0, MidpointRounding.AwayFromZero);
            fileModel.CaseHeight = Math.Round(fileModel.CaseHeight, 0, MidpointRounding.AwayFromZero);
        }
    }
}
