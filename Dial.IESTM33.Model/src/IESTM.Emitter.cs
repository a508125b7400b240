/*
 * Models one emitter for XML serialization, holding scalar values in fields and child sections as
 * objects the serializer writes as nested elements. Each optional member has a public
 * ShouldSerialize method that the serializer calls before writing it. Strings are skipped when
 * blank and nullable numbers when null. Composite sections are skipped unless one of their own
 * ShouldSerialize checks returns true. Setters store values as given with no validation, so range
 * and consistency rules must be enforced by whoever fills the object.
 */
using Dial.IESTM33.Model.IESTM.EmitterNS;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM
{
    /// <summary>
    /// One emitter entry. Every child section is created in the constructor so the ShouldSerialize
    /// methods can probe them; setting any section to null makes its check throw.
    /// </summary>
    public class Emitter
    {
        /// <summary>
        /// Quantity and Description have no ShouldSerialize method, so Quantity is written as 0
        /// when unset, and Description is written even when it is an empty string.
        /// </summary>
        private int _quantity;
        private string _description;
        private string _catalogNumber;

        private decimal _ratedLumens;
        private decimal _inputWattage;

        /// <summary>
        /// These stay null until set, which is what lets their ShouldSerialize checks tell absent
        /// from zero.
        /// </summary>
        private decimal? _powerFactor;
        private decimal? _ballastFactor;

        /// <summary>
        /// Each section field gets its own instance in the constructor, so two Emitter objects
        /// never share a section unless a setter assigns the same object to both.
        /// </summary>
        private TiltAngles _tiltAngles;
        private ColorTemperature _colorTemperature;

        private ColorRendering _colorRendering;
        private decimal? _duv;

        private decimal? _sPRatio;

        private DataGeneration _dataGeneration;

        private LuminousData _luminousData;
        private RadiantData _radiantData;
        private PhotonData _photonData;
        private SpectralData _spectralData;

        private IllumData _illumData;
        private IrradData _irradData;
        private PFDData _pFDData;

        private SpecIrradData _specIrradData;
        private Channels _channels;

        private EmissionAreas _emissionAreas;
        private EmitterCenter _emitterCenter;

        private Regulatory _regulatory;

        /// <summary>
        /// The order in which the sections are created does not matter; none of them reads another.
        /// </summary>
        public Emitter()
        {
            _regulatory = new Regulatory();
            _emitterCenter = new EmitterCenter();
            _emissionAreas = new EmissionAreas();
            _channels = new Channels();
            _specIrradData = new SpecIrradData();
            _pFDData = new PFDData();
            _irradData = new IrradData();
            _illumData = new IllumData();
            _spectralData = new SpectralData();
            _photonData = new PhotonData();
            _radiantData = new RadiantData();
            _luminousData = new LuminousData();
            _dataGeneration = new DataGeneration();
            _colorRendering = new ColorRendering();
            _colorTemperature = new ColorTemperature();
            _tiltAngles = new TiltAngles();
        }

        /// <summary>
        /// Any int is accepted, including 0 or a negative number, and all of them are written
        /// unchanged.
        /// </summary>
        public int Quantity
        {
            get
            {
                return this._quantity;
            }
            set
            {
                this._quantity = value;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        /// <summary>
        /// Omits CatalogNumber when it is null, empty or whitespace only.
        /// </summary>
        public bool ShouldSerializeCatalogNumber()
        {
            // For example, "ABC-1" gives true and "   " gives false, so the element is left out.
            return !string.IsNullOrWhiteSpace(CatalogNumber);
        }

        public string CatalogNumber
        {
            get
            {
                return this._catalogNumber;
            }
            set
            {
                this._catalogNumber = value;
            }
        }

        /// <summary>
        /// RatedLumens and InputWattage are not nullable and have no ShouldSerialize method, so
        /// they are always written, as 0 when unset.
        /// </summary>
        public decimal RatedLumens
        {
            get
            {
                return this._ratedLumens;
            }
            set
            {
                this._ratedLumens = value;
            }
        }

        public decimal InputWattage
        {
            get
            {
                return this._inputWattage;
            }
            set
            {
                this._inputWattage = value;
            }
        }

        /// <summary>
        /// Nullable values are written only when set, so an unset value never shows up as 0.
        /// </summary>
        public bool ShouldSerializePowerFactor()
        {
            return PowerFactor != null;
        }

        public decimal? PowerFactor
        {
            get
            {
                return this._powerFactor;
            }
            set
            {
                this._powerFactor = value;
            }
        }

        /// <summary>
        /// A ballast factor of 0 is still written; only null is treated as missing.
        /// </summary>
        public bool ShouldSerializeBallastFactor()
        {
            return BallastFactor != null;
        }

        public decimal? BallastFactor
        {
            get
            {
                return this._ballastFactor;
            }
            set
            {
                this._ballastFactor = value;
            }
        }

        /// <summary>
        /// Each composite section is written only when at least one of the listed child members
        /// would be written. Adding a member to a child class without adding it to this check means
        /// it is dropped whenever it is the only member with data.
        /// </summary>
        public bool ShouldSerializeTiltAngles()
        {
            // The || operator stops at the first true check, so when NumberAngles is set, the Tilt
            // check is not even called.
            return TiltAngles.ShouldSerializeNumberAngles() || TiltAngles.ShouldSerializeTilt();
        }

        public TiltAngles TiltAngles
        {
            get
            {
                return this._tiltAngles;
            }
            set
            {
                // A replacement object is probed by the same check, so an empty replacement hides
                // the element just as the default one does.
                this._tiltAngles = value;
            }
        }

        public bool ShouldSerializeColorTemperature()
        {
            // Any one of the three CCT bounds is enough: an emitter with only FixedCCT set still
            // gets a ColorTemperature element.
            return ColorTemperature.ShouldSerializeMaxCCT() || ColorTemperature.ShouldSerializeMinCCT() || ColorTemperature.ShouldSerializeFixedCCT();
        }
        public ColorTemperature ColorTemperature
        {
            get
            {
                return this._colorTemperature;
            }
            set
            {
                this._colorTemperature = value;
            }
        }

        public bool ShouldSerializeColorRendering()
        {
            // Either rendering metric alone makes the section written; neither is required to
            // accompany the other.
            return ColorRendering.ShouldSerializeCIE_CRI() || ColorRendering.ShouldSerializeIES_TM30();
        }

        public ColorRendering ColorRendering
        {
            get
            {
                return this._colorRendering;
            }
            set
            {
                this._colorRendering = value;
            }
        }

        public bool ShouldSerializeDuv()
        {
            // Duv can be negative or zero and is still written in both cases; only null leaves it
            // out.
            return Duv != null;
        }

        public decimal? Duv
        {
            get
            {
                return this._duv;
            }
            set
            {
                this._duv = value;
            }
        }

        public bool ShouldSerializeSPRatio()
        {
            // Same null rule as Duv: an SPRatio of 0 is written, not treated as missing.
            return SPRatio != null;
        }

        public decimal? SPRatio
        {
            get
            {
                return this._sPRatio;
            }
            set
            {
                this._sPRatio = value;
            }
        }

        /// <summary>
        /// Same rule for DataGeneration: any one of its four members makes it written.
        /// </summary>
        public bool ShouldSerializeDataGeneration()
        {
            return DataGeneration.ShouldSerializeAngleInterpolation() || DataGeneration.ShouldSerializeIntensityScaling() || DataGeneration.ShouldSerializeLaboratory() || DataGeneration.ShouldSerializeSimulation();
        }

        public DataGeneration DataGeneration
        {
            get
            {
                return this._dataGeneration;
            }
            set
            {
                this._dataGeneration = value;
            }
        }

        /// <summary>
        /// LuminousData and EmissionAreas have no ShouldSerialize check, so they are always
        /// written, empty or not.
        /// </summary>
        public LuminousData LuminousData
        {
            get
            {
                return this._luminousData;
            }
            set
            {
                this._luminousData = value;
            }
        }

        public bool ShouldSerializeRadiantData()
        {
            // A single wavelength bound with no flux or intensity is enough to make RadiantData
            // written.
            return RadiantData.ShouldSerializeRadiantFlux() || RadiantData.ShouldSerializeMaxWavelength() || RadiantData.ShouldSerializeMinWavelength() || RadiantData.ShouldSerializeRadiantIntensity();
        }

        public RadiantData RadiantData
        {
            get
            {
                return this._radiantData;
            }
            set
            {
                this._radiantData = value;
            }
        }

        public bool ShouldSerializePhotonData()
        {
            // PhotonData follows the same four-part shape as RadiantData, so a lone wavelength
            // bound also makes it written.
            return PhotonData.ShouldSerializePhotonFlux() || PhotonData.ShouldSerializeMaxWavelength() || PhotonData.ShouldSerializeMinWavelength() || PhotonData.ShouldSerializePhotonIntensity();
        }

        public PhotonData PhotonData
        {
            get
            {
                return this._photonData;
            }
            set
            {
                this._photonData = value;
            }
        }

        public bool ShouldSerializeSpectralData()
        {
            // Either angular or per-emitter spectral data alone makes the section written.
            return SpectralData.ShouldSerializeAngularSpectral() || SpectralData.ShouldSerializeEmitterSpectral();
        }

        public SpectralData SpectralData
        {
            get
            {
                return this._spectralData;
            }
            set
            {
                this._spectralData = value;
            }
        }

        public bool ShouldSerializeIllumData()
        {
            // A plane count set on its own makes IllumData written, even when there is no plane
            // data to go with it.
            return IllumData.ShouldSerializeNumberPlanes() || IllumData.ShouldSerializeIllumPlaneData();
        }

        public IllumData IllumData
        {
            get
            {
                return this._illumData;
            }
            set
            {
                this._illumData = value;
            }
        }

        public bool ShouldSerializeIrradData()
        {
            // Any one of the plane count, plane data or the two wavelength bounds causes IrradData
            // to be written.
            return IrradData.ShouldSerializeNumberPlanes() || IrradData.ShouldSerializeIrradPlaneData() || IrradData.ShouldSerializeMinWavelength() || IrradData.ShouldSerializeMaxWavelength();
        }

        public IrradData IrradData
        {
            get
            {
                return this._irradData;
            }
            set
            {
                this._irradData = value;
            }
        }

        public bool ShouldSerializePFDData()
        {
            // Same four-way test as IrradData, but it calls the PfdIpfdPlaneData check on the PFD
            // section.
            return PFDData.ShouldSerializeNumberPlanes() || PFDData.ShouldSerializePfdIpfdPlaneData() || PFDData.ShouldSerializeMinWavelength() || PFDData.ShouldSerializeMaxWavelength();
        }

        public PFDData PFDData
        {
            get
            {
                return this._pFDData;
            }
            set
            {
                this._pFDData = value;
            }
        }

        public bool ShouldSerializeSpecIrradData()
        {
            // The plane-data check here is named ShouldSerializeSpecIrradSpecIrradPlaneData, so it
            // must match that method name on SpecIrradData.
            return SpecIrradData.ShouldSerializeNumberPlanes() || SpecIrradData.ShouldSerializeSpecIrradSpecIrradPlaneData();
        }

        public SpecIrradData SpecIrradData
        {
            get
            {
                return this._specIrradData;
            }
            set
            {
                this._specIrradData = value;
            }
        }

        public bool ShouldSerializeChannels()
        {
            // Either a channel multiplier or a channel count alone makes Channels written.
            return Channels.ShouldSerializeChannelMult() || Channels.ShouldSerializeNumChannels();
        }

        public Channels Channels
        {
            get
            {
                return this._channels;
            }
            set
            {
                this._channels = value;
            }
        }

        /// <summary>
        /// Because the constructor always supplies an instance, EmissionAreas appears in every
        /// serialized emitter unless something sets it to null.
        /// </summary>
        public EmissionAreas EmissionAreas
        {
            get
            {
                return this._emissionAreas;
            }
            set
            {
                this._emissionAreas = value;
            }
        }

        public bool ShouldSerializeEmitterCenter()
        {
            // Any one of the three offsets triggers the element; what counts as set for each
            // offset is decided inside EmitterCenter.
            return EmitterCenter.ShouldSerializeHeightOffset() || EmitterCenter.ShouldSerializeLengthOffset() || EmitterCenter.ShouldSerializeWidthOffset();
        }

        public EmitterCenter EmitterCenter
        {
            get
            {
                return this._emitterCenter;
            }
            set
            {
                this._emitterCenter = value;
            }
        }

        /// <summary>
        /// Covers every Regulatory member; a member left out of this list is lost when it is the
        /// only one set.
        /// </summary>
        public bool ShouldSerializeRegulatory()
        {
            // Twenty child checks are joined by ||, and evaluation stops at the first one that
            // returns true, so checks later in the chain run only when every earlier one is false.
            return Regulatory.ShouldSerializePhotonIntensity() || Regulatory.ShouldSerializePhotonFlux() || Regulatory.ShouldSerializeIES_TM30() || Regulatory.ShouldSerializeLuminousFlux() || Regulatory.ShouldSerializeRadiantIntensity() || Regulatory.ShouldSerializeRadiantFlux() || Regulatory.ShouldSerializeBallastFactor() || Regulatory.ShouldSerializeColorTemperature() || Regulatory.ShouldSerializeDuv() || Regulatory.ShouldSerializeIlluminance() || Regulatory.ShouldSerializeInputWattage() || Regulatory.ShouldSerializeIrradiance() || Regulatory.ShouldSerializeLuminousIntensity() || Regulatory.ShouldSerializePhotonFluxDensity() || Regulatory.ShouldSerializePowerFactor() || Regulatory.ShouldSerializeSPRatio() || Regulatory.ShouldSerializeSpectralIntensity() || Regulatory.ShouldSerializeSpectralIrradiance() || Regulatory.ShouldSerializeSpectralPower() || Regulatory.ShouldSerializeCIE_CRI();
        }

        public Regulatory Regulatory
        {
            get
            {
                return this._regulatory;
            }
            set
            {
                // Replacing Regulatory with an object of a different state changes the result of
                // the check above the next time the emitter is serialized.
                this._regulatory = value;
            }
        }
    }
}
