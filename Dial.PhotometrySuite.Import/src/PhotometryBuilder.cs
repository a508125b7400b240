using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Core = Dial.PhotometrySuite.Core;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// Turns what a reader found into 002's photometry data. The calculations of 002 interpolate over a
/// full C circle, so the measured planes are first mirrored to every C plane of 0–360°.
/// </summary>
internal static class PhotometryBuilder
{
    private const double Tolerance = 1e-6;

    public static IPhotometryData Build(RawPhotometry raw, LorReturnMode lorReturnMode, IMessageHandler msgHandler)
    {
        var planes = Expand(raw.Planes, raw.Symmetry, raw.RotationGrid);
        var totalFlux = raw.TotalFlux;
        if (double.IsNaN(totalFlux))
        {
            // Absolute IES candela: the flux is the integral of the table, which then becomes cd/klm
            // of that flux.
            var probe = CreateDistribution(planes, raw, 1000.0, false, msgHandler);
            totalFlux = ((ILightDistributionCalculator)probe).IntegratedFluxes.Sum;
            planes = Expand(raw.Planes, raw.Symmetry, raw.RotationGrid);
            if (totalFlux > 0)
            {
                foreach (var plane in planes)
                    plane.SetIntensities(plane.Intensities.Select(v => v * 1000.0 / totalFlux).ToList());
            }
            raw.LampSets[0].Flux = totalFlux;
        }

        var ld = CreateDistribution(planes, raw, totalFlux, raw.IsAbsolute, msgHandler);
        var leo = Core.Module.CreateLightEmittingObject(ld, raw.LeoLength, raw.LeoWidth,
            raw.LeoHeightC0, raw.LeoHeightC90, raw.LeoHeightC180, raw.LeoHeightC270);
        // Sets the calculated light output ratio and downward flux fraction and the first lamp flux.
        var data = Core.Module.CreatePhotometryData(leo, lorReturnMode);

        var model = data.ChangeModel;
        if (lorReturnMode == LorReturnMode.OneIfAbsolute)
        {
            if (raw.LightOutputRatio is { } lor) model.LightOutputRatio = lor;
            if (raw.DownwardFluxFraction is { } dff) model.DownwardFluxFraction = dff;
        }
        model.Manufacturer = raw.Manufacturer;
        model.ProductName = raw.ProductName;
        model.ProductNumber = raw.ProductNumber;
        model.Geometry = raw.Geometry;
        model.Length = raw.Length;
        model.Width = raw.Width;
        model.Height = raw.Height;
        model.DirectRatios = raw.DirectRatios;
        model.Leos[0].Photometry.ConversionFactor = raw.ConversionFactor;

        var metadata = model.Metadata;
        metadata.ReportNumber = raw.ReportNumber;
        metadata.Laboratory = raw.Laboratory;
        metadata.Filename = raw.Filename;
        metadata.DateAndOperator = raw.DateAndOperator;
        metadata.MeasuringDate = raw.MeasuringDate;
        metadata.Tilt = raw.Tilt;
        metadata.RawInformation = raw.RawInformation;

        for (var i = 0; i < raw.LampSets.Count; i++)
        {
            if (i > 0) model.AddEquipment();
            var set = raw.LampSets[i];
            var equipment = model.Equipments[i];
            equipment.Count = set.Count;
            equipment.LampName = set.Name;
            equipment.LuminousFlux = set.Flux;
            equipment.CCT = set.Cct;
            equipment.CRI = set.Cri;
            equipment.ConnectedLoad = set.Watts;
        }
        return data;
    }

    private static ILightDistribution CreateDistribution(List<Halfplane> planes, RawPhotometry raw, double totalFlux, bool isAbsolute, IMessageHandler msgHandler)
    {
        var ld = Core.Module.CreateLightDistribution(msgHandler, totalFlux, isAbsolute);
        var import = (ILightDistributionImportExport)ld;
        import.Halfplanes.AddRange(planes);
        import.SortHalfplanes();
        import.SetGAngles((double[])raw.GAngles.Clone());
        import.SetSymmetry(raw.Symmetry);
        if (raw.GAngles[0] > 0)
        {
            // Tables that start above G0 (an uplight measured from 90°) get dark angles down to 0°.
            var row = raw.DataRow;
            import.AddGAnglesForLowerHemisphere(ref row);
            import.SetIntensitiesToZeroForLowerHemisphere(ref row);
        }
        ((IChangeableLightDistribution)ld).RecalculateLightDistribution();
        return ld;
    }

    /// <summary>
    /// Every measured plane is mirrored by the symmetry (C0–C180: C to 360−C; C90–C270: C to 180−C;
    /// both: all four), so which half or quarter a format stores does not matter. A rotational
    /// plane is copied to every angle of the grid. Each plane gets its own list.
    /// </summary>
    private static List<Halfplane> Expand(List<Halfplane> stored, LdtSymmetry symmetry, double[]? rotationGrid)
    {
        if (symmetry == LdtSymmetry.Rotation)
        {
            var grid = rotationGrid ?? Enumerable.Range(0, 24).Select(i => i * 15.0).ToArray();
            return grid.Select(c => new Halfplane(c, stored[0])).ToList();
        }

        var result = new List<Halfplane>();
        foreach (var plane in stored)
        {
            foreach (var image in Images(plane.Angle, symmetry))
            {
                if (result.All(p => Math.Abs(p.Angle - image) > Tolerance))
                    result.Add(new Halfplane(image, plane));
            }
        }
        return result.OrderBy(p => p.Angle).ToList();
    }

    private static IEnumerable<double> Images(double c, LdtSymmetry symmetry)
    {
        yield return Std.CheckAngleRangeForC(c);
        if (symmetry is LdtSymmetry.C0C180 or LdtSymmetry.C0C90) yield return Std.CheckAngleRangeForC(360 - c);
        if (symmetry is LdtSymmetry.C90C270 or LdtSymmetry.C0C90) yield return Std.CheckAngleRangeForC(180 - c);
        if (symmetry is LdtSymmetry.C0C90) yield return Std.CheckAngleRangeForC(180 + c);
    }
}
