/*
 * Wraps a luminaire model and exposes it through the flat IEulumdat view. Most photometric values
 * come from the first light emitting object, Leos[0], and spectral and lamp data come from the
 * first equipment. ReadModel and ChangeModel are the same object seen through read-only and
 * mutable interfaces, so edits through ChangeModel show up in every read property. Calculations
 * and ChangeLightDistribution are casts of the first object's light distribution.
 * ConvertFromRelativeToAbsolute uses both to rescale the intensity table and then installs a new
 * absolute distribution.
 */
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.BaseFormat;

internal class PhotometryData : IPhotometryData, IEulumdat
{
    #region Fields
    
    /// <summary>
    /// Set by the constructors that take a mode. The copy constructor does not assign it, so it
    /// stays at the enum's default value there. It only affects LightOutputRatio.
    /// </summary>
    private readonly LorReturnMode _lorReturnMode;
    
    #endregion

    #region Ctors

    public PhotometryData(IPhotometryData data)
    {
        // Builds a new Luminaire from the source's read model instead of sharing it.
        ReadModel = new Luminaire(data.ReadModel);
    }

    public PhotometryData(LuminaireSerializable luminaireSerializable, LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult)
    {
        _lorReturnMode = lorReturnMode;
        ReadModel = new Luminaire(luminaireSerializable);
    }

    public PhotometryData(LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult)
    {
        _lorReturnMode = lorReturnMode;
        // Assembles an empty luminaire from fresh metadata, one light emitting object around an
        // empty Photometry, and fresh equipment.
        var temp = new Luminaire(
            new Metadata(),
            new LightEmittingObject(new Photometry()),
            new Equipment());
        ReadModel = temp;
    }

    public PhotometryData(ILightEmittingObject leo, LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult)
    {
        _lorReturnMode = lorReturnMode;
        // The given light emitting object is used as is, so it stays shared with the caller.
        var temp = new Luminaire(
            new Metadata(),
            leo,
            new Equipment());
        ReadModel = temp;
    }

    public override string ToString()
    {
        // Reading IntegratedFluxes goes through the Calculations cast, so ToString depends on the
        // first object's distribution implementing ILightDistributionCalculator.
        return $"{ArticleDescription} {Calculations.IntegratedFluxes}";
    }

    #endregion

    #region IPhotometryData implementation
    
    public string                     Manufacturer                        => ReadModel.Manufacturer;
    public LdtGeometry                Geometry                            => ReadModel.Geometry;
    /// <summary>
    /// These Leos[0] reads use only the first light emitting object and assume that at least one
    /// exists.
    /// </summary>
    public LdtSymmetry                Symmetry                            => ReadModel.Leos[0].LdtSymmetry;
    public int                        CCount                              => ReadModel.Leos[0].CAngles.Length;
    public double                     CIncrement                          => ReadModel.Leos[0].CIncrement;
    public int                        GCount                              => ReadModel.Leos[0].GAngles.Length;
    public double                     GIncrement                          => ReadModel.Leos[0].GIncrement;
    /// <summary>
    /// Prefers the laboratory text. With Laboratory "A" and ReportNumber "B" it returns "A"; only a
    /// null or empty Laboratory falls back to ReportNumber.
    /// </summary>
    public string                     ReportNumber                        => !string.IsNullOrEmpty(ReadModel.Metadata.Laboratory) ? ReadModel.Metadata.Laboratory : ReadModel.Metadata.ReportNumber;
    public string                     ArticleDescription                  => ReadModel.ProductName;
    public string                     ArticleNumber                       => ReadModel.ProductNumber;
    public string                     Filename                            => ReadModel.Metadata.Filename;
    public string                     Operator                            => ReadModel.Metadata.DateAndOperator;
    /// <summary>
    /// Created once per instance, when the object is constructed.
    /// </summary>
    public IMessageHandler            MsgHandler                          { get; } = ErrorHandling.Module.CreateMessageHandler();
    public double                     LuminaireLength                     => ReadModel.Length;
    public double                     LuminaireWidth                      => ReadModel.Width;
    public double                     LuminaireHeight                     => ReadModel.Height;
    public double                     LeoLength                           => ReadModel.Leos[0].Length;
    public double                     LeoWidth                            => ReadModel.Leos[0].Width;
    public double                     LeoHeightC0                         => ReadModel.Leos[0].HeightC0;
    public double                     LeoHeightC90                        => ReadModel.Leos[0].HeightC90;
    public double                     LeoHeightC180                       => ReadModel.Leos[0].HeightC180;
    public double                     LeoHeightC270                       => ReadModel.Leos[0].HeightC270;
    public double                     DownwardFluxFraction                => ReadModel.DownwardFluxFraction;
    public double                     LightOutputRatio
    {
        get
        {
            // According to Cie 121, we should set LOR=1, because all absolute ldts were measured in air
            if (_lorReturnMode == LorReturnMode.WrappedResultWithAbsoluteDataLorOverride && IsAbsolutePhotometry)
                return 1;
            // Any other mode, or relative photometry, returns the model's own value unchanged.
            return ReadModel.LightOutputRatio;
        }
    }
    public double                     ConversionFactor                    => ReadModel.Leos[0].Photometry.ConversionFactor;
    public double                     TiltDuringMeasurement               => ReadModel.Metadata.Tilt;
    /// <summary>
    /// Counts by enumerating the equipment sequence on every read.
    /// </summary>
    public int                        EquipmentCount                      => ReadModel.Equipments.Count();
    /// <summary>
    /// ToList builds a new list on every read, so adding to or removing from the returned list does
    /// not change the model's equipment.
    /// </summary>
    public IList<IEulumdatEquipment>  Equipments                          => ReadModel.Equipments.Cast<IEulumdatEquipment>().ToList();
    public double[]                   DirectRatios                        => ReadModel.DirectRatios;
    public double[]                   CAngles                             => ReadModel.Leos[0].CAngles;
    public double[]                   GAngles                             => ReadModel.Leos[0].GAngles;
    public bool                       IsAbsolutePhotometry                => ReadModel.Leos[0].IsAbsolutePhotometry;
    public double[]                   Intensities                         => ReadModel.Leos[0].IValues;
    public ILuminaireImmutable        ReadModel                           { get; }
    /// <summary>
    /// A cast of ReadModel, not a separate object.
    /// </summary>
    public ILuminaireMutable          ChangeModel                         => (ILuminaireMutable)ReadModel;
    public ISpectralCalculatorCIE15   Cie15SpectralCalculations
    {
        get
        {
            // Only the first equipment is checked. Without a spectrum the getter throws
            // ArgumentException instead of returning null. Otherwise it casts the spectrum, which
            // Spectrum satisfies because it implements both calculator interfaces.
            if (ReadModel.Equipments[0].Spectrum == null)
            {
                throw new ArgumentException("No spectral data available in photometry data container.");
            }
            return (ISpectralCalculatorCIE15)ReadModel.Equipments[0].Spectrum!;
        }
    }
    public ISpectralCalculatorTM30   Tm30SpectralCalculations
    {
        get
        {
            if (ReadModel.Equipments[0].Spectrum == null)
            {
                throw new ArgumentException("No spectral data available in photometry data container.");
            }
            return (ISpectralCalculatorTM30)ReadModel.Equipments[0].Spectrum!;
        }
    }
    /// <summary>
    /// Both properties cast the first object's current distribution on every read, so after a
    /// replacement they act on the new one.
    /// </summary>
    public ILightDistributionCalculator    Calculations                   => (ILightDistributionCalculator)ReadModel.Leos[0].Photometry.LightDistribution;
    public IChangeableLightDistribution    ChangeLightDistribution        => (IChangeableLightDistribution)ReadModel.Leos[0].Photometry.LightDistribution;

    public void ConvertFromRelativeToAbsolute()
    {
        // Absolute data is left untouched, so a second call does no further scaling.
        if (IsAbsolutePhotometry)
            return;

        // Calculate necessary corrective factor for intensity table values
        var peakValue       = ReadModel.Leos[0].TotalFlux;
        // The integral is read before the table is scaled, and this unscaled sum later becomes
        // both the new total flux and the first equipment's flux.
        var integralValue   = Calculations.IntegratedFluxes.Sum;
        // Example: a TotalFlux of 1000 lm and an integrated sum of 800 give resultFactor 0.8 and
        // correction 1.25, so every intensity is multiplied by 1.25. A TotalFlux of 0 makes
        // resultFactor infinite and correction 0.
        var resultFactor    = integralValue / peakValue;
        var correction      = 1.0 / resultFactor;

        // Correct the intensity values accordingly
        ChangeLightDistribution.MultiplyITableWithFactor(correction);

        // Change the photometry
        var lightDistribution = new LightDistribution(ReadModel.Leos[0].Photometry.LightDistribution);
        // The new distribution is built after the scaling, so it carries the corrected
        // intensities. It is then flagged absolute, given the integral as its total flux and
        // swapped into the first object, whose conversion factor is reset to 1.
        lightDistribution.SetAbsoluteIndicator(true);
        lightDistribution.SetNewTotalFlux(integralValue);
        ChangeModel.Leos[0].Photometry.LightDistribution = lightDistribution;
        ChangeModel.Leos[0].Photometry.ConversionFactor = 1.0;

        // Change the first equipment
        ChangeModel.Equipments[0].LuminousFlux = integralValue;
        ChangeModel.Equipments[0].Count = -1;
    }
    
    #endregion
}
