using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public
{
    /// <summary>
    /// Derived photometric quantities of a light distribution. Results and problems are reported
    /// through IMessageable.
    /// </summary>
    public interface ILightDistributionCalculator : IMessageable
    {
        public IntegratedFluxes IntegratedFluxes { get; }

        public double GetLightOutputRatio();
        public double GetIntensityFactor();
        public double GetFluxZone(Cone3D cone);
        public double GetFluxZone(double gStartAngleInDegree, double gTargetAngleInDegree, bool doNormalize); // for ITable continuity the c-value is evaluated at c-angle = 0 only; No interpolation took place
        /// <summary>
        /// Like the overload above, but limited to a C-angle range as well as a G-angle range.
        /// </summary>
        public double GetFluxZone(double gStartAngleInDegree, double gTargetAngleInDegree, double cStartAngleInDegree, double cTargetAngleInDegree, bool doNormalize = false);
        /// <summary>
        /// Beam, field and maximum-intensity searches default to the lower half sphere, so upward
        /// light needs LdcType passed explicitly. A false result means the out value should not be
        /// used.
        /// </summary>
        public bool TryGetBeamAngleForCPlane(double cInDegree, out double beamAngle, LdcType halfSphere = LdcType.Full);
        public bool TryGetFieldAngleForCPlane(double cInDegree, out double fieldAngle, LdcType halfSphere = LdcType.Full);
        public bool TryGetGAngleForXPercentOfMaxIntensity(double cInDegree, double percentage, out double gInDegree, LdcType halfSphere = LdcType.Full);
        public double GetMaxIntensity();
        public CgDirection GetCgOfMaxIntensity();
        public bool TryGetMaxIntensityForSpecificCAngle(double cInDegree, out double maxIntensity, LdcType halfSphere = LdcType.Full);
        public bool TryGetCgOfMaxIntensityForSpecificCAngle(double cInDegree, out CgDirection direction, LdcType halfSphere = LdcType.Full);
        /// <summary>
        /// Get the intensity as relative or absolute value for a given interpolation type.
        /// </summary>
        /// <param name="iType">Interpolation type</param>
        /// <param name="cInDegree">C-angle in degree</param>
        /// <param name="gInDegree">G-angle in degree</param>
        /// <param name="ignoreAbsPhotometry">Returns the relative intensity if set to true</param>
        public double GetIntensity(InterpolationType iType, double cInDegree, double gInDegree, bool ignoreAbsPhotometry = false);
        /// <summary>
        /// The flux is passed in by the caller, not taken from TotalFlux.
        /// </summary>
        public double GetLuminance(ILightEmittingObject leo, InterpolationType pType, double cInDegree, double gInDegree, double flux);
        public LdtSymmetry GetSymmetryAfterRotationPreview(double rotationInDegree);
    }
}
