/*
 * Serves as the single static entry point that builds the analytics calculators. The parameterless
 * factories for DIN, CIE, UTE, CIBSE, NEMA, LiTG, CEN code, BUG rating, roadway lateral and the
 * CIE and JIEG maintenance-factor calculators create their object on the first call, keep it in a
 * private static field, and return that same object on every later call. Calculators that need
 * input data (energy efficiency, UGR, utilization, emergency spacing tables) and the room and
 * field arrangement objects are built anew on each call. A typical utilization run is: create room
 * parameters, turn them into a room, derive field arrangement parameters from the same room
 * parameters, create the arrangement, then pass room and arrangement to
 * CreateUtilizationCalculator.
 */
namespace Dial.PhotometrySuite.Analytics;

using Analytics.DataInterface;
using Analytics.CIE;
using Analytics.CIE.GlareRating;
using Analytics.CIE.Utilization;
using Analytics.IESNA;
using Analytics.LG12;
using CIBSE;
using DIN;
using ErrorHandling.Public;
using LiTG;
using NEMA;
using Public;
using Core.Public;
using JIEG.Maintenance;
using UTE;
using System.Collections.Generic;

public static class Module
{
    /// <summary>
    /// Lazily filled caches, one per parameterless factory; each stays null until its Create method
    /// first runs and is never reset afterwards, so all callers share one instance.
    /// </summary>
    static private IDinMethod DinMethod;
    static private ICieMethod CieMethod;
    static private IUteMethod UteMethod;
    static private ICibseMethod CibseMethod;
    static private INemaMethod NemaMethod;
    static private ILiTGMethod LiTGMethod;
    static private ICenCodeMethod CenCodeMethod;
    static private IBugRatingMethod BugRatingMethod;
    static private IRoadwayLateralMethod RoadwayLateralMethod;
    static private ICieMfCalculatorForIndoor CieMfCalculatorForIndoor;
    static private ICieMfCalculatorForOutdoor CieMfCalculatorForOutdoor;
    static private IJiegMfCalculatorForIndoor JiegMfCalculatorForIndoor;
    static private IJiegMfCalculatorForOutdoor JiegMfCalculatorForOutdoor;

    /// <summary>
    /// Only the first call constructs; later calls hit the null check and return the cached object,
    /// so any state it keeps is seen by every caller.
    /// </summary>
    public static IDinMethod CreateDinCalculator()
    {
        if (DinMethod != null)
            return DinMethod;
        DinMethod = new DIN.DinMethod();
        return DinMethod;
    }

    public static ICieMethod CreateCieCalculator()
    {
        if (CieMethod != null)
            return CieMethod;
        CieMethod = new CIE.CieMethod();
        return CieMethod;
    }

    public static IUteMethod CreateUteCalculator()
    {
        if (UteMethod != null)
            return UteMethod;
        UteMethod = new UTE.UteMethod();
        return UteMethod;
    }

    public static ICibseMethod CreateCibseCalculator()
    {
        if (CibseMethod != null)
            return CibseMethod;
        CibseMethod = new CIBSE.CibseMethod();
        return CibseMethod;
    }

    public static INemaMethod CreateNemaCalculator()
    {
        if (NemaMethod != null)
            return NemaMethod;
        NemaMethod = new NEMA.NemaMethod();
        return NemaMethod;
    }

    public static ILiTGMethod CreateLiTGCalculator()
    {
        if (LiTGMethod != null)
            return LiTGMethod;
        LiTGMethod = new LiTG.LiTGMethod();
        return LiTGMethod;
    }

    public static ICenCodeMethod CreateCenCodeCalculator()
    {
        if (CenCodeMethod != null)
            return CenCodeMethod;
        // The CEN code calculator is built from the DIN namespace but cached separately from the
        // DIN method.
        CenCodeMethod = new DIN.CenCodeMethod();
        return CenCodeMethod;
    }

    public static IBugRatingMethod CreateBugRatingCalculator()
    {
        if (BugRatingMethod != null)
            return BugRatingMethod;
        // The BUG rating and roadway lateral calculators are both taken from the IESNA namespace.
        BugRatingMethod = new IESNA.BUGRatingMethod();
        return BugRatingMethod;
    }

    public static IRoadwayLateralMethod CreateRoadwayLcsCalculator()
    {
        if (RoadwayLateralMethod != null)
            return RoadwayLateralMethod;
        RoadwayLateralMethod = new IESNA.RoadwayLateralMethod();
        return RoadwayLateralMethod;
    }

    /// <summary>
    /// Not cached, because each instance is tied to the photometry data passed in.
    /// </summary>
    public static IEnergyEfficiencyMethod CreateEnergyEfficiencyCalculator(IPhotometryData data)
    {
        return new EU.EnergyEfficencyMethod(data);
    }

    /// <summary>
    /// Height defaults to 2.0 when omitted; this overload passes no reflection matrix, while the
    /// next one forwards a caller-supplied two-dimensional reflections array.
    /// </summary>
    public static IUgrMethod CreateUgrCalculator(IPhotometryData data, UgrShr shr, double flux, double height = 2.0)
    {
        return new UgrCalculation(data, shr, flux, height);
    }

    public static IUgrMethod CreateUgrCalculator(IPhotometryData data, UgrShr shr, double flux, double[,] reflections, double height = 2.0)
    {
        return new UgrCalculation(data, shr, flux, reflections, height);
    }

    public static IRoomParams CreateRoomParameters()
    {
        return new RoomParams();
    }

    /// <summary>
    /// Returns an IEither holding either the room or a string, so callers must check which side is
    /// set instead of assuming a room came back.
    /// </summary>
    public static IEither<IRoom, string> CreateRoom(IRoomParams p)
    {
        return Room.Create(p);
    }

    public static IFieldArrangementParams CreateFieldArrangementParameters()
    {
        return new FieldArrangementParams();
    }

    /// <summary>
    /// Seeds the arrangement parameters from existing room parameters rather than starting empty.
    /// </summary>
    public static IFieldArrangementParams CreateFieldArrangementParameters(IRoomParams p)
    {
        return new FieldArrangementParams(p);
    }

    public static IEither<IFieldArrangement, string> CreateFieldArrangement(IFieldArrangementParams p)
    {
        return FieldArrangement.Create(p);
    }

    /// <summary>
    /// Same as the other overload but fixes the number of luminaires along X and Y explicitly.
    /// </summary>
    public static IEither<IFieldArrangement, string> CreateFieldArrangement(IFieldArrangementParams p,
        int lumCountInX, int lumCountInY)
    {
        return FieldArrangement.Create(p, lumCountInX, lumCountInY);
    }

    /// <summary>
    /// Three overloads accept the light source as one photometry data set, a list of them, or a
    /// list of FluxCodeLeo entries that describe luminaires by size, flux and flux code instead of
    /// photometry.
    /// </summary>
    public static IUtilizationCalculator CreateUtilizationCalculator(IRoom room, IFieldArrangement arrangement, IPhotometryData lightDistribution)
    {
        return new UtilizationCalculator(room, arrangement, lightDistribution);
    }

    public static IUtilizationCalculator CreateUtilizationCalculator(IRoom room, IFieldArrangement arrangement, IList<IPhotometryData> lightDistributions)
    {
        return new UtilizationCalculator(room, arrangement, lightDistributions);
    }

    public static IUtilizationCalculator CreateUtilizationCalculator(IRoom room, IFieldArrangement arrangement, IList<FluxCodeLeo> fluxCodeLuminaires)
    {
        return new UtilizationCalculator(room, arrangement, fluxCodeLuminaires);
    }

    /// <summary>
    /// The maintenance-factor calculators are cached the same way as the method objects above, one
    /// shared instance each.
    /// </summary>
    public static ICieMfCalculatorForIndoor CreateCieMfIndoorCalculator()
    {
        if (CieMfCalculatorForIndoor != null)
            return CieMfCalculatorForIndoor;
        CieMfCalculatorForIndoor = new CIE.Maintenance.CieMfCalculatorForIndoor();
        return CieMfCalculatorForIndoor;
    }

    public static ICieMfCalculatorForOutdoor CreateCieMfOutdoorCalculator()
    {
        if (CieMfCalculatorForOutdoor != null)
            return CieMfCalculatorForOutdoor;
        CieMfCalculatorForOutdoor = new CIE.Maintenance.CieMfCalculatorForOutdoor();
        return CieMfCalculatorForOutdoor;
    }

    public static IJiegMfCalculatorForIndoor CreateJiegMfIndoorCalculator()
    {
        if (JiegMfCalculatorForIndoor != null)
            return JiegMfCalculatorForIndoor;
        JiegMfCalculatorForIndoor = new JIEG.Maintenance.JiegMfCalculatorForIndoor();
        return JiegMfCalculatorForIndoor;
    }

    public static IJiegMfCalculatorForOutdoor CreateJiegMfOutdoorCalculator()
    {
        if (JiegMfCalculatorForOutdoor != null)
            return JiegMfCalculatorForOutdoor;
        JiegMfCalculatorForOutdoor = new JIEG.Maintenance.JiegMfCalculatorForOutdoor();
        return JiegMfCalculatorForOutdoor;
    }

    /// <summary>
    /// Emergency spacing tables can be built from one photometry data set, from none, or from a
    /// list; each call yields a new object.
    /// </summary>
    public static IEmergencySpacingTableMethod CreateEmergencySpacingTableMethod(SpacingTableInputParams inputParams,
        IPhotometryData photometryData)
    {
        return new EmergencySpacingTableMethod(inputParams, photometryData);
    }

    public static IEmergencySpacingTableMethod CreateEmergencySpacingTableMethod(SpacingTableInputParams inputParams)
    {
        return new EmergencySpacingTableMethod(inputParams);
    }

    public static IEmergencySpacingTableMethod CreateEmergencySpacingTableMethod(SpacingTableInputParams inputParams,
        IList<IPhotometryData> photometryData)
    {
        return new EmergencySpacingTableMethod(inputParams, photometryData);
    }

    /// <summary>
    /// The V2 variant takes no constructor input at all.
    /// </summary>
    public static IEmergencySpacingTableMethodV2 CreateEmergencySpacingTableMethodV2()
    {
        return new EmergencySpacingTableMethodV2();
    }
}
