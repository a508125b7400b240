/*
 * Rates energy efficiency for the first luminaire's light distribution. GetEnergyEfficiencyClass
 * integrates a 60° cone around every measured C/G direction, reporting the total through ConeCount
 * and each step through Progress. It takes the brightest cone, and from the flux share, symmetry,
 * beam angles and flags it decides whether the useful flux comes from that cone or from a 45°
 * cone. It then computes a reference power, the energy consumption and their ratio, and rates that
 * index. Results are left in the public properties, and each call overwrites the previous ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Infrastructure;

namespace Dial.PhotometrySuite.Analytics.EU
{
    sealed class EnergyEfficencyMethod : IEnergyEfficiencyMethod
    {
        #region Fields
        /// <summary>
        /// Both fields refer to the same distribution object, one through its calculator interface;
        /// both are fixed at construction.
        /// </summary>
        private readonly ILightDistribution _ld;
        private readonly ILightDistributionCalculator _ldCalc;

        private int _progress;
        private int _stepConeCount;
        #endregion

        #region Constructor
        public EnergyEfficencyMethod( IPhotometryData data )
        {
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            _ld = data.ReadModel.Leos.First().Photometry.LightDistribution;
            _ldCalc = (ILightDistributionCalculator) _ld;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting ConeCount or Progress stores the value and then raises the matching event with
        /// it.
        /// </summary>
        public int ConeCount
        {
            get { return _stepConeCount; }
            set
            {
                _stepConeCount = value;
                StepCountChanged.InvokeImpl( this, _stepConeCount );
            }
        }
        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                ProgressChanged.InvokeImpl( this, _progress );
            }
        }
        public LampType LampType { get; }
        public double Pref { get; private set; }
        public double PhiUse { get; private set; }
        public LampModel LampModel { get; private set; }
        public double EffectivePower { get; }
        public double EnergyConsumption { get; private set; }
        public double EnergyEfficiencyIndex { get; private set; }
        public string EnergyEfficiencyClass { get; private set; }
        public SpherePoint3D ConeDirection { get; private set; }

        #endregion

        #region Methods
        public void GetEnergyEfficiencyClass( LampType lampType, double effectivePower, bool isIncandescentLamp, bool useForAccentLighting )
        {
            if ( effectivePower <= 0 )
            {
                throw new ArgumentOutOfRangeException( "effectivePower" );
            }

            // If the distribution has no G or C angles, the dictionary is empty and Max throws
            // InvalidOperationException.
            var coneFluxes = GetPhiForCones( 60 );
            var maxFlux = coneFluxes.Values.Max();
            // Exact equality with the maximum picks the first cone in dictionary order that
            // carries that value.
            var maxDirection = coneFluxes.FirstOrDefault( r => r.Value.Equals( maxFlux ) );

            // A best cone holding under 80% of the normalized sum counts as not focused. For
            // example, with NormalizedSum 1000 a best cone of 700 keeps its 60° flux as PhiUse.
            // Incandescent lamps always take this path.
            if ( isIncandescentLamp || maxDirection.Value < _ldCalc.IntegratedFluxes.NormalizedSum * 0.8 )
            {
                PhiUse = maxDirection.Value;
                ConeDirection = maxDirection.Key;
                LampModel = LampModel.NotFocused;
            }
            else
            {
                // Only C-axial distributions test beam angles; other symmetries go straight to the
                // 45° cone.
                if ( _ld.LdtSymmetry == LdtSymmetry.CAxial || _ld.LdtSymmetry == LdtSymmetry.IsoRectangularAndCAxial )
                {
                    double valueC0;
                    _ldCalc.TryGetBeamAngleForCPlane( 0, out valueC0, LdcType.Ge50 );
                    double valueC90;
                    _ldCalc.TryGetBeamAngleForCPlane( 90, out valueC90, LdcType.Ge50 );

                    // A beam angle of 90° or more in either the C0 or the C90 plane marks a wide
                    // beam. A wide beam keeps the 60° flux unless the luminaire is used for accent
                    // lighting.
                    if ( valueC0 >= 90 || valueC90 >= 90 )
                    {
                        if ( useForAccentLighting )
                        {
                            GetPhiUseForCone( maxDirection );
                        }
                        else
                        {
                            PhiUse = maxDirection.Value;
                            ConeDirection = maxDirection.Key;
                            LampModel = LampModel.FocusedWide;
                        }
                    }
                    else
                    {
                        GetPhiUseForCone( maxDirection );
                    }
                }
                else
                {
                    GetPhiUseForCone( maxDirection );
                }
            }

            // The index must be computed before RateIndex, which reads EnergyEfficiencyIndex and
            // LampModel.
            GetEnergyEfficiencyIndex( lampType, effectivePower, PhiUse );
            RateIndex();
        }

        #endregion

        #region Utilities
        public event EventHandler<ValueEventArgs<int>> StepCountChanged;
        public event EventHandler<ValueEventArgs<int>> ProgressChanged;

        /// <summary>
        /// FocusedTight uses one band table and all other models use another, with lower bounds
        /// throughout. An index of 0.7 rates "B" when tight but "C" otherwise. A NaN index matches
        /// no branch and leaves the previous class in place.
        /// </summary>
        private void RateIndex()
        {
            if ( LampModel == LampModel.FocusedTight )
            {
                if ( EnergyEfficiencyIndex <= 0.13 )
                {
                    EnergyEfficiencyClass = "A++";
                }
                else if ( EnergyEfficiencyIndex > 0.13 && EnergyEfficiencyIndex <= 0.18 )
                {
                    EnergyEfficiencyClass = "A+";
                }
                else if ( EnergyEfficiencyIndex > 0.18 && EnergyEfficiencyIndex <= 0.4 )
                {
                    EnergyEfficiencyClass = "A";
                }
                else if ( EnergyEfficiencyIndex > 0.4 && EnergyEfficiencyIndex <= 0.95 )
                {
                    EnergyEfficiencyClass = "B";
                }
                else if ( EnergyEfficiencyIndex > 0.95 && EnergyEfficiencyIndex <= 1.2 )
                {
                    EnergyEfficiencyClass = "C";
                }
                else if ( EnergyEfficiencyIndex > 1.2 && EnergyEfficiencyIndex <= 1.75 )
                {
                    EnergyEfficiencyClass = "D";
                }
                else if ( EnergyEfficiencyIndex > 1.75 )
                {
                    EnergyEfficiencyClass= "E";
                }
            }
            else
            {
                if ( EnergyEfficiencyIndex <= 0.11 )
                {
                    EnergyEfficiencyClass = "A++";
                }
                else if ( EnergyEfficiencyIndex > 0.11 && EnergyEfficiencyIndex <= 0.17 )
                {
                    EnergyEfficiencyClass = "A+";
                }
                else if ( EnergyEfficiencyIndex > 0.17 && EnergyEfficiencyIndex <= 0.24 )
                {
                    EnergyEfficiencyClass = "A";
                }
                else if ( EnergyEfficiencyIndex > 0.24 && EnergyEfficiencyIndex <= 0.6 )
                {
                    EnergyEfficiencyClass = "B";
                }
                else if ( EnergyEfficiencyIndex > 0.6 && EnergyEfficiencyIndex <= 0.8 )
                {
                    EnergyEfficiencyClass = "C";
                }
                else if ( EnergyEfficiencyIndex > 0.8 && EnergyEfficiencyIndex <= 0.95 )
                {
                    EnergyEfficiencyClass = "D";
                }
                else if ( EnergyEfficiencyIndex > 0.95)
                {
                    EnergyEfficiencyClass = "E";
                }
            }
        }

        private void GetEnergyEfficiencyIndex( LampType lampType, double effectivePower, double phiUse )
        {
            if ( effectivePower <= 0 )
            {
                throw new ArgumentOutOfRangeException( "effectivePower" );
            }

            // Pref is linear for a useful flux from 1300 upward and square-root based below it.
            // For example, phiUse 400 gives 0.88·20 + 0.049·400 = 37.2, while 1300 gives 95.43.
            if ( phiUse >= 1300.0 )
            {
                Pref = 0.07341 * phiUse;
            }
            else
            {
                Pref = 0.88 * Math.Sqrt( phiUse ) + 0.049 * phiUse;
            }

            // The lamp type selects a factor applied to effective power; for T4 the factor depends
            // on phiUse instead of being constant.
            switch ( lampType )
            {
                case LampType.T1:
                    EnergyConsumption = effectivePower * 1.06;
                    break;

                case LampType.T2:
                case LampType.T3:

                    EnergyConsumption = effectivePower * 1.10;
                    break;

                case LampType.T4:

                    EnergyConsumption = effectivePower * ( ( 0.24 * Math.Sqrt( phiUse ) + 0.0103 * phiUse ) / ( 0.15 * Math.Sqrt( phiUse ) + 0.0097 * phiUse ) );
                    break;

                case LampType.T5:

                    EnergyConsumption = effectivePower * 1.10;
                    break;

                case LampType.T6:

                    EnergyConsumption = effectivePower * 1.15;
                    break;

                case LampType.None:

                    EnergyConsumption = effectivePower * 1.00;
                    break;
            }

            // For example, effective power 10 with LampType.None and phiUse 400 gives 10 / 37.2 ≈
            // 0.27, which rates "B" outside FocusedTight. With a constant factor, a zero phiUse
            // makes Pref 0 and the index infinite, which rates "E".
            EnergyEfficiencyIndex = EnergyConsumption / Pref;
        }

        /// <summary>
        /// Determines the useful flux of a 45° cone around the given direction
        /// </summary>
        private void GetPhiUseForCone( KeyValuePair<SpherePoint3D, double> maxDirection )
        {
            // A new point at radius 1.0 is built from the brightest direction's angles, the same
            // way GetPhiForCones places its cone axes. The result always marks the model
            // FocusedTight.
            var point = new SpherePoint3D(
                            maxDirection.Key.PhiInDegree,
                            maxDirection.Key.ThetaInDegree,
                            1.0 );
            var cone = new Cone3D( point, 45 );
            var flux = _ldCalc.GetFluxZone( cone );
            PhiUse = flux;
            ConeDirection = maxDirection.Key;
            LampModel = LampModel.FocusedTight;
        }

        private IDictionary<SpherePoint3D, double> GetPhiForCones( double coneAngle )
        {
            var gAngles = _ld.GAngles;
            var cAngles = _ld.CAngles;
            var flux = new Dictionary<SpherePoint3D, double>();

            Progress = 0;
            // The total is published before the loop so listeners know that Progress will count up
            // to G angles × C angles, for example 12 for 3 × 4.
            ConeCount = gAngles.Length * cAngles.Length;

            foreach ( var gAngle in gAngles )
            {
                foreach ( var cAngle in cAngles )
                { 
                    var point = new SpherePoint3D( cAngle, gAngle, 1.0 );
                    var cone = new Cone3D( point, coneAngle );
                    var f = _ldCalc.GetFluxZone( cone );

                    // Keys are the cones' directions; Dictionary.Add throws ArgumentException if
                    // two cones give directions that compare equal.
                    flux.Add( cone.Direction, f );
                    Progress++;
                }
            }

            return flux;
        }
        #endregion
    }
}
