/*
 * Holds one luminaire's descriptive, dimensional and photometric header values together with its
 * lists of equipment and light-emitting objects. The same private fields are exposed through a
 * read-write interface and a read-only interface. The two copy constructors build an independent
 * instance, either from the read-only view or from the serializable form, by constructing new
 * Metadata, Equipment and LightEmittingObject instances from the source's entries. A third
 * constructor assembles a minimal luminaire around one equipment and one light-emitting object.
 * SetOtherTotalFlux keeps a light distribution and an equipment's luminous flux in step by
 * replacing the distribution and writing the same flux value to the equipment.
 */
namespace Dial.PhotometrySuite.Core.BaseFormat
{
    #region Using statements

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Dial.PhotometrySuite.Core.Public;
    using Dial.PhotometrySuite.Core.Serializable;

    #endregion

    /// <summary>
    /// Every property is an explicit interface implementation, so it is reachable only through an
    /// ILuminaireMutable or ILuminaireImmutable reference. Both interfaces read the same private
    /// fields, so a change made through the mutable view is immediately visible through the
    /// read-only one.
    /// </summary>
    internal sealed class Luminaire : ILuminaireMutable, ILuminaireImmutable
    {
        #region Constructors

        /// <summary>
        /// Copies a luminaire from its read-only view. LampPosition is not read here and stays
        /// null, and DescriptionText and TenderText are left null as well.
        /// </summary>
        public Luminaire(ILuminaireImmutable source)
        {
            _manufacturer = source.Manufacturer;
            _productName = source.ProductName;
            _productNumber = source.ProductNumber;
            _productFamily = source.ProductFamily;
            _imageFilename = source.ImageFilename;
            _drawingFilename = source.DrawingFilename;
            _luminaireLength = source.Length;
            _luminairewidth = source.Width;
            _luminaireHeight = source.Height;
            _downwardFluxFraction = source.DownwardFluxFraction;
            _lightOutputRatio = source.LightOutputRatio;
            _colorConstant = source.ColorConstant;
            // A new array of the same length is allocated before copying, so later element changes
            // on the source's DirectRatios do not reach this instance. A null source array throws
            // here, because its Length is read first.
            _directRatios = new double[source.DirectRatios.Length];
            Array.Copy(source.DirectRatios, _directRatios, _directRatios.Length);
            _elxControlGear = source.ElxControlGear;
            _elxMountingPosition = source.ElxMountingPosition;
            _elxMountingMode = source.ElxMountingMode;
            _elxSchockProtection = source.ElxSchockProtection;
            _elxSafetyDefinitions = source.ElxSafetyDefinitions;
            _elxSpecificSuitability = source.ElxSpecificSuitability;
            _iesMaintenanceCategory = source.IesMaintenanceCategory;
            _elxIngressProtection = source.ElxIngressProtection;
            _ldtGeometry = source.Geometry;
            _elxShape = source.ElxShape;
            _elxReflectorType = source.ElxReflectorType;
            _elxLouvreType = source.ElxLouvreType;
            _elxDiffuserType = source.ElxDiffuserType;
            _elxDimensionalSuitability = source.ElxDimensionalSuitability;
            _elxMaintenanceFactorCategory = source.ElxMaintenanceFactorCategory;
            // Metadata, each equipment and each light-emitting object are constructed anew from
            // the source entries rather than shared with the source. Both lists keep the source's
            // enumeration order.
            _metadata = new Metadata(source.Metadata);
            _equipments = new List<IEquipmentMutable>();
            _leos = new List<ILightEmittingObjectMutable>();

            foreach (var equipment in source.Equipments)
            {
                _equipments.Add(new Equipment(equipment));
            }

            foreach (var leo in source.Leos)
            {
                _leos.Add(new LightEmittingObject(leo));
            }
        }

        /// <summary>
        /// Copies from the serializable form, following the same steps as the read-only-view
        /// constructor.
        /// </summary>
        public Luminaire(LuminaireSerializable source)
        {
            _manufacturer = source.Manufacturer;
            _productName = source.ProductName;
            _productNumber = source.ProductNumber;
            _productFamily = source.ProductFamily;
            _imageFilename = source.ImageFilename;
            _drawingFilename = source.DrawingFilename;
            _luminaireLength = source.Length;
            _luminairewidth = source.Width;
            _luminaireHeight = source.Height;
            _downwardFluxFraction = source.DownwardFluxFraction;
            _lightOutputRatio = source.LightOutputRatio;
            _colorConstant = source.ColorConstant;
            _directRatios = new double[source.DirectRatios.Length];
            Array.Copy(source.DirectRatios, _directRatios, _directRatios.Length);
            _elxControlGear = source.ElxControlGear;
            _elxMountingPosition = source.ElxMountingPosition;
            _elxMountingMode = source.ElxMountingMode;
            _elxSchockProtection = source.ElxSchockProtection;
            _elxSafetyDefinitions = source.ElxSafetyDefinitions;
            _elxSpecificSuitability = source.ElxSpecificSuitability;
            _iesMaintenanceCategory = source.IesMaintenanceCategory;
            _elxIngressProtection = source.ElxIngressProtection;
            _ldtGeometry = source.Geometry;
            // Only this constructor takes LampPosition. It stores the source's array reference as
            // it is, so edits to that array's elements show up on both objects.
            _lampPosition = source.LampPosition;
            _elxShape = source.ElxShape;
            _elxReflectorType = source.ElxReflectorType;
            _elxLouvreType = source.ElxLouvreType;
            _elxDiffuserType = source.ElxDiffuserType;
            _elxDimensionalSuitability = source.ElxDimensionalSuitability;
            _elxMaintenanceFactorCategory = source.ElxMaintenanceFactorCategory;
            _metadata = new Metadata(source.Metadata);
            _equipments = new List<IEquipmentMutable>();
            _leos = new List<ILightEmittingObjectMutable>();

            foreach (var equipment in source.Equipments)
            {
                _equipments.Add(new Equipment(equipment));
            }

            foreach (var leo in source.Leos)
            {
                _leos.Add(new LightEmittingObject(leo));
            }
        }

        /// <summary>
        /// Builds a minimal luminaire. String fields keep their empty-string defaults, numeric
        /// fields are zero, DirectRatios holds ten zeros, and LampPosition, DescriptionText and
        /// TenderText stay null. The metadata and equipment objects are stored exactly as passed,
        /// without being copied.
        /// </summary>
        public Luminaire(Metadata metadata,
            ILightEmittingObject leo,
            IEquipmentMutable equipment)
        {
            _metadata = metadata;
            _directRatios = new double[10];
            _equipments = new List<IEquipmentMutable> { equipment };
            // The light-emitting object must also implement ILightEmittingObjectMutable; otherwise
            // this cast throws InvalidCastException.
            _leos = new List<ILightEmittingObjectMutable> { (ILightEmittingObjectMutable)leo };
        }
        #endregion

        #region Methods

        /// <summary>
        /// Joins geometry, length, width, height, downward flux fraction, light output ratio and
        /// DirectRatios with commas, in that order.
        /// </summary>
        public override string ToString()
        {
            return $"{_ldtGeometry}, {_luminaireLength}, {_luminairewidth}, {_luminaireHeight}, " +
                $"{_downwardFluxFraction}, {_lightOutputRatio}, {_directRatios}";
        }
        #endregion

        #region ILuminaireMutable Members

        string ILuminaireMutable.Manufacturer { get => _manufacturer; set => _manufacturer = value; }

        string ILuminaireMutable.ProductName { get => _productName; set => _productName = value; }

        string ILuminaireMutable.ProductNumber { get => _productNumber; set => _productNumber = value; }

        string ILuminaireMutable.ProductFamily { get => _productFamily; set => _productFamily = value; }

        double ILuminaireMutable.Length { get => _luminaireLength; set => _luminaireLength = value; }

        double ILuminaireMutable.Width { get => _luminairewidth; set => _luminairewidth = value; }

        double ILuminaireMutable.Height { get => _luminaireHeight; set => _luminaireHeight = value; }

        double ILuminaireMutable.DownwardFluxFraction { get => _downwardFluxFraction; set => _downwardFluxFraction = value; }

        double ILuminaireMutable.LightOutputRatio { get => _lightOutputRatio; set => _lightOutputRatio = value; }

        double ILuminaireMutable.ColorConstant { get => _colorConstant; set => _colorConstant = value; }

        /// <summary>
        /// The getter hands out the stored array itself, so a caller that edits its elements
        /// changes this luminaire. The setter replaces the reference without copying it or checking
        /// its length.
        /// </summary>
        double[] ILuminaireMutable.DirectRatios { get => _directRatios; set => _directRatios = value; }

        string ILuminaireMutable.ImageFilename { get => _imageFilename; set => _imageFilename = value; }

        string ILuminaireMutable.DrawingFilename { get => _drawingFilename; set => _drawingFilename = value; }

        LdtGeometry ILuminaireMutable.Geometry { get => _ldtGeometry; set => _ldtGeometry = value; }

        int ILuminaireMutable.ElxControlGear { get => _elxControlGear; set => _elxControlGear = value; }

        int ILuminaireMutable.ElxMountingPosition { get => _elxMountingPosition; set => _elxMountingPosition = value; }

        int ILuminaireMutable.ElxMountingMode { get => _elxMountingMode; set => _elxMountingMode = value; }

        int ILuminaireMutable.ElxSchockProtection { get => _elxSchockProtection; set => _elxSchockProtection = value; }

        int ILuminaireMutable.ElxSafetyDefinitions { get => _elxSafetyDefinitions; set => _elxSafetyDefinitions = value; }

        int ILuminaireMutable.ElxSpecificSuitability { get => _elxSpecificSuitability; set => _elxSpecificSuitability = value; }

        int ILuminaireMutable.IesMaintenanceCategory { get => _iesMaintenanceCategory; set => _iesMaintenanceCategory = value; }

        string ILuminaireMutable.ElxIngressProtection { get => _elxIngressProtection; set => _elxIngressProtection = value; }

        ElxShape ILuminaireMutable.ElxShape { get => _elxShape; set => _elxShape = value; }

        ElxReflectorType ILuminaireMutable.ElxReflectorType { get => _elxReflectorType; set => _elxReflectorType = value; }

        ElxLouvreType ILuminaireMutable.ElxLouvreType { get => _elxLouvreType; set => _elxLouvreType = value; }

        ElxDiffuserType ILuminaireMutable.ElxDiffuserType { get => _elxDiffuserType; set => _elxDiffuserType = value; }

        ElxDimensionalSuitability ILuminaireMutable.ElxDimensionalSuitability { get => _elxDimensionalSuitability; set => _elxDimensionalSuitability = value; }

        ElxMaintenanceFactorCategory ILuminaireMutable.ElxMaintenanceFactorCategory { get => _elxMaintenanceFactorCategory; set => _elxMaintenanceFactorCategory = value; }

        double[] ILuminaireMutable.LampPosition { get => _lampPosition; set => _lampPosition = value; }

        Dictionary<CultureInfo, string> ILuminaireMutable.DescriptionText { get => _descriptionText; set => _descriptionText = value; }

        Dictionary<CultureInfo, string> ILuminaireMutable.TenderText { get => _tenderText; set => _tenderText = value; }

        /// <summary>
        /// The setter casts to the concrete Metadata class, so assigning any other IMetadataMutable
        /// implementation throws InvalidCastException.
        /// </summary>
        IMetadataMutable ILuminaireMutable.Metadata { get => _metadata; set => _metadata = (Metadata)value; }

        /// <summary>
        /// The getters return the live lists and the setters replace them outright, so AddEquipment
        /// and SetOtherTotalFlux then work on whatever list was assigned.
        /// </summary>
        IList<IEquipmentMutable> ILuminaireMutable.Equipments { get => _equipments; set => _equipments = value; }

        IList<ILightEmittingObjectMutable> ILuminaireMutable.Leos { get => _leos; set => _leos = value; }
        #endregion
        #region ILuminaireMethods Members

        /// <summary>
        /// Appends a default-constructed Equipment at the end, so its index equals the Count before
        /// the call.
        /// </summary>
        public void AddEquipment()
        {
            _equipments.Add(new Equipment());
        }

        /// <summary>
        /// Sets a new total flux on one light-emitting object and one equipment, each chosen by
        /// index, with both indices defaulting to the first entry. For example, with one leo and
        /// two equipments, leoIdx 0 and equipmentIdx 1 pass, while equipmentIdx 2 fails because 2
        /// &gt; 2 - 1.
        /// </summary>
        public void SetOtherTotalFlux(double totalFlux, int leoIdx = 0, int equipmentIdx = 0)
        {
            // Both indices are checked before anything is changed, so an out-of-range index leaves
            // the luminaire untouched. For an empty list, Count - 1 is -1, so every index fails.
            if (leoIdx < 0 || leoIdx > _leos.Count - 1)
            {
                throw new IndexOutOfRangeException();
            }

            if (equipmentIdx < 0 || equipmentIdx > _equipments.Count - 1)
            {
                throw new IndexOutOfRangeException();
            }

            // A new distribution is built from the current one and rescaled, and it then replaces
            // the old one instead of the existing instance being rescaled in place.
            var newDistri = new LightDistribution(_leos[leoIdx].Photometry.LightDistribution);
            newDistri.SetNewTotalFlux(totalFlux);

            _leos[leoIdx].Photometry.LightDistribution = newDistri;
            // The equipment receives the same flux value that was passed in, which keeps the two
            // records in agreement.
            _equipments[equipmentIdx].LuminousFlux = totalFlux;
        }
        #endregion

        #region ILuminaireImmutable Members

        string ILuminaireImmutable.Manufacturer => _manufacturer;

        string ILuminaireImmutable.ProductName => _productName;

        string ILuminaireImmutable.ProductNumber => _productNumber;

        string ILuminaireImmutable.ProductFamily => _productFamily;

        double ILuminaireImmutable.Length => _luminaireLength;

        double ILuminaireImmutable.Width => _luminairewidth;

        double ILuminaireImmutable.Height => _luminaireHeight;

        double ILuminaireImmutable.DownwardFluxFraction => _downwardFluxFraction;

        double ILuminaireImmutable.LightOutputRatio => _lightOutputRatio;

        double ILuminaireImmutable.ColorConstant => _colorConstant;

        double[] ILuminaireImmutable.DirectRatios => _directRatios;

        string ILuminaireImmutable.ImageFilename => _imageFilename;

        string ILuminaireImmutable.DrawingFilename => _drawingFilename;

        LdtGeometry ILuminaireImmutable.Geometry => _ldtGeometry;

        int ILuminaireImmutable.ElxControlGear => _elxControlGear;

        int ILuminaireImmutable.ElxMountingPosition => _elxMountingPosition;

        int ILuminaireImmutable.ElxMountingMode => _elxMountingMode;

        int ILuminaireImmutable.ElxSchockProtection => _elxSchockProtection;

        int ILuminaireImmutable.ElxSafetyDefinitions => _elxSafetyDefinitions;

        int ILuminaireImmutable.ElxSpecificSuitability => _elxSpecificSuitability;

        int ILuminaireImmutable.IesMaintenanceCategory => _iesMaintenanceCategory;

        string ILuminaireImmutable.ElxIngressProtection => _elxIngressProtection;

        ElxShape ILuminaireImmutable.ElxShape => _elxShape;

        ElxReflectorType ILuminaireImmutable.ElxReflectorType => _elxReflectorType;

        ElxLouvreType ILuminaireImmutable.ElxLouvreType => _elxLouvreType;

        ElxDiffuserType ILuminaireImmutable.ElxDiffuserType => _elxDiffuserType;

        ElxDimensionalSuitability ILuminaireImmutable.ElxDimensionalSuitability => _elxDimensionalSuitability;

        ElxMaintenanceFactorCategory ILuminaireImmutable.ElxMaintenanceFactorCategory => _elxMaintenanceFactorCategory;

        double[] ILuminaireImmutable.LampPosition => _lampPosition;

        Dictionary<CultureInfo, string> ILuminaireImmutable.DescriptionText => _descriptionText;

        Dictionary<CultureInfo, string> ILuminaireImmutable.TenderText => _tenderText;

        IMetadataImmutable ILuminaireImmutable.Metadata => _metadata;

        /// <summary>
        /// Each access builds a new list of the same element objects. Adding or removing entries
        /// through this view does not change the luminaire, but changes made to the elements
        /// themselves still apply.
        /// </summary>
        IList<IEquipmentImmutable> ILuminaireImmutable.Equipments => _equipments.ToList<IEquipmentImmutable>();

        IList<ILightEmittingObjectImmutable> ILuminaireImmutable.Leos => _leos.ToList<ILightEmittingObjectImmutable>();
        #endregion

        #region Private Fields

        /// <summary>
        /// String fields start as empty strings. Arrays, dictionaries and metadata start null until
        /// a constructor or setter assigns them.
        /// </summary>
        private string _manufacturer = string.Empty;
        private string _productName = string.Empty;
        private string _productNumber = string.Empty;
        private string _productFamily = string.Empty;
        private string _imageFilename = string.Empty;
        private string _drawingFilename = string.Empty;
        private double _colorConstant;

        private double _downwardFluxFraction;
        private double _luminaireHeight;
        private double _luminaireLength;
        private double _lightOutputRatio;
        private double _luminairewidth;
        private double[] _directRatios;
        private int _elxControlGear;
        private int _elxMountingMode;
        private int _elxMountingPosition;
        private int _elxSafetyDefinitions;
        private int _elxSchockProtection;
        private int _elxSpecificSuitability;
        private int _iesMaintenanceCategory;
        private string _elxIngressProtection = string.Empty;
        private ElxShape _elxShape;
        private ElxReflectorType _elxReflectorType;
        private ElxLouvreType _elxLouvreType;
        private ElxDiffuserType _elxDiffuserType;
        private ElxDimensionalSuitability _elxDimensionalSuitability;
        private ElxMaintenanceFactorCategory _elxMaintenanceFactorCategory;
        private double[] _lampPosition;
        private LdtGeometry _ldtGeometry;
        private Dictionary<CultureInfo, string> _descriptionText;
        private Dictionary<CultureInfo, string> _tenderText;
        private Metadata _metadata;
        private IList<IEquipmentMutable> _equipments;
        private IList<ILightEmittingObjectMutable> _leos;

        #endregion
    }
}
