/*
 * Five console commands of the Program class pass a photometry file, or for Maintenance only
 * numbers, through calculators from Analytics and print the results as fixed-width text tables.
 * Classify prints the classifications, then the EU energy class only when the first equipment has
 * a positive load and the file has flux. Ugr reads flat UGR result arrays by room and reflectance
 * set. Utilization chains room, arrangement and calculator through Case callbacks, each with its
 * own error branch. Maintenance prints the CIE 97, CIE 154 and JIEG factor tables. Emergency
 * converts the data to absolute before running both spacing methods. No state is shared: each
 * method builds its own calculators.
 */
using System.Globalization;
using Dial.PhotometrySuite.Analytics.CIE.Maintenance;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Analytics.JIEG.Maintenance;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Public;
using AnalyticsModule = Dial.PhotometrySuite.Analytics.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>Prints every classification that Analytics offers for a photometry file.</summary>
      private static void Classify(string[] args) {
         var data = ReadPhotometry(args[0]);
         var cie = AnalyticsModule.CreateCieCalculator();
         // The bool from TryGetCIEClass gates both CIE lines: when it is false, the flux code and
         // luminaire class are not requested and "-" is printed instead.
         var hasCie = cie.TryGetCIEClass(data, out var downward);
         Console.WriteLine($"CIE flux code:    {(hasCie ? cie.GetFluxCode(data).ToString() : "-")}");
         Console.WriteLine($"CIE class:        {(hasCie ? $"{downward} % down ({cie.GetCIELuminaireClass(data)})" : "-")}");
         // The bool results of the DIN, UTE, CIBSE and CEN tries are discarded, so whatever their
         // out values hold is printed, even after a failed try.
         AnalyticsModule.CreateDinCalculator().TryGetDINClass(data, out var din);
         Console.WriteLine($"DIN 5040:         {din}");
         AnalyticsModule.CreateUteCalculator().TryGetUTEClass(data, out var ute);
         Console.WriteLine($"UTE C71-121:      {ute}");
         AnalyticsModule.CreateCibseCalculator().TryGetBZClass(data, out var bz);
         Console.WriteLine($"CIBSE BZ:         {bz}");
         AnalyticsModule.CreateCenCodeCalculator().TryGetCode(data, out var cen);
         Console.WriteLine($"CEN flux code:    {cen}");
         // Unlike the lines above, the NEMA value is printed only when the try succeeds.
         var hasNema = AnalyticsModule.CreateNemaCalculator().TryGetOutdoorNEMAClassification(data, out var nema);
         Console.WriteLine($"NEMA beam type:   {(hasNema ? nema.ToString() : "-")}");
         var roadway = AnalyticsModule.CreateRoadwayLcsCalculator();
         // Lateral and longitudinal classifications come from two separate calls on the same
         // calculator.
         roadway.GetLrlClassification(data, out var lateral);
         roadway.GetTrlClassification(data, out var longitudinal);
         Console.WriteLine($"IES roadway:      lateral {lateral}, longitudinal {longitudinal}");
         if (AnalyticsModule.CreateBugRatingCalculator().TryGetTable(data, out var bug)) {
            Console.WriteLine($"BUG rating:       {bug.BUGRating} ({bug.CutoffType})");
            foreach (var zone in bug.SolidAngleResults) {
               // One row per solid-angle zone: the zone name padded to 12, the flux 9 wide with
               // one decimal, and the fraction printed as a percentage.
               Console.WriteLine(Invariant($"  {zone.SolidAngleType,-12}{zone.LuminousFlux,9:F1} lm {zone.Fraction,7:P1}"));
            }
         }
         else {
            Console.WriteLine("BUG rating:       -");
         }

         // The EU method rates lumens of the lamp, so relative data is taken at the lamp flux of the file.
         var lamp = data.Equipments.FirstOrDefault();
         // FirstOrDefault takes only the first equipment's connected load, even when there are
         // several; with no equipment the power is 0, which the guard below turns into an early
         // exit.
         var power = lamp == null ? 0 : lamp.ConnectedLoad;
         // A non-positive power or integrated flux sum ends the method here, so nothing is printed
         // after this line.
         if (power <= 0 || data.Calculations.IntegratedFluxes.Sum <= 0) {
            Console.WriteLine("EU energy class:  - (no lamp power or no flux)");
            return;
         }
         var energy = AnalyticsModule.CreateEnergyEfficiencyCalculator(data);
         // The return value is not used. The class, index, flux, reference power and lamp model
         // are read afterwards from the calculator's properties, so this call must come before the
         // next line.
         energy.GetEnergyEfficiencyClass(LampType.None, power, false, false);
         Console.WriteLine(Invariant($"EU energy class:  {energy.EnergyEfficiencyClass} (EEI {energy.EnergyEfficiencyIndex:F2}, Φuse {energy.PhiUse:F0} lm, Pref {energy.Pref:F1} W, {power:F1} W, {energy.LampModel})"));
      }

      /// <summary>Prints the CIE 117 UGR table (SHR 0.25) for the standard rooms and reflectances.</summary>
      private static void Ugr(string[] args) {
         var data = ReadPhotometry(args[0]);
         // The optional second argument is parsed with the invariant culture, so "1000.5" always
         // uses a dot; when it is absent, 0.0 is passed on.
         var flux = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 0.0;
         var ugr = AnalyticsModule.CreateUgrCalculator(data, UgrShr.HeightAndSpace, flux);
         var results = ugr.GetUgrTableResults();
         Console.WriteLine(Invariant($"UGR table, SHR 0.25, reference flux {results.ReferenceFlux:F0} lm"));
         // Each row of Reflections holds three fractions that become a percentage label, e.g. 0.7,
         // 0.5, 0.2 gives "70/50/20".
         var reflections = Enumerable.Range(0, ugr.Reflections.GetLength(0))
            .Select(r => Invariant($"{ugr.Reflections[r, 0] * 100:F0}/{ugr.Reflections[r, 1] * 100:F0}/{ugr.Reflections[r, 2] * 100:F0}"))
            .ToArray();
         // The labels are printed twice, once over the crosswise block and once over the endwise
         // block, matching the two halves of each room row below.
         Console.WriteLine("ceil/wall/floor  " + string.Join(" ", reflections.Select(r => $"{r,8}")) + " | " + string.Join(" ", reflections.Select(r => $"{r,8}")));
         Console.WriteLine("room  x    y     " + $"{"viewed crosswise",-44} | viewed endwise");
         for (var room = 0; room < ugr.Dimensions.GetLength(0); room++) {
            // UgrValues for a direction is flat and room-major, at index room * reflections.Length
            // + r. With 5 reflectance sets, room 2 and set 3 read index 13.
            var cross = Enumerable.Range(0, reflections.Length).Select(r => results.UgrValues[ViewDirection.Crosswise][room * reflections.Length + r]);
            var end = Enumerable.Range(0, reflections.Length).Select(r => results.UgrValues[ViewDirection.Endwise][room * reflections.Length + r]);
            // Columns 0 and 1 of Dimensions are the room's x and y in multiples of H, each printed
            // two wide.
            Console.WriteLine(Invariant($"     {ugr.Dimensions[room, 0],2}H  {ugr.Dimensions[room, 1],2}H     ")
               + string.Join(" ", cross.Select(v => Invariant($"{v,8:F1}"))) + " | "
               + string.Join(" ", end.Select(v => Invariant($"{v,8:F1}"))));
         }
         foreach (var direction in new[] { ViewDirection.Crosswise, ViewDirection.Endwise }) {
            // One correction-summand string is printed per DistanceFactor entry, joined by two
            // spaces; the label names three spacings.
            Console.WriteLine($"{direction,-10} S = 1.0H / 1.5H / 2.0H: "
               + string.Join("  ", Enumerable.Range(0, ugr.DistanceFactor.Length).Select(i => results.GetCorrectionSummandsForVariationsAsString(direction, i)))
               + $"; standard table {results.GetStdTableValueAsString(direction)}, correction {results.GetCorrectionSummandAsString(direction)}");
         }
      }

      /// <summary>Lays out rows x columns luminaires in a room and prints the illuminance by the CIE utilization method.</summary>
      private static void Utilization(string[] args) {
         var data = ReadPhotometry(args[0]);
         // args[1] to args[3] are room length, width and height, and args[4] and args[5] are rows
         // and columns. With fewer than six arguments the indexing throws.
         var numbers = args.Skip(1).Take(3).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
         var rows = int.Parse(args[4], CultureInfo.InvariantCulture);
         var columns = int.Parse(args[5], CultureInfo.InvariantCulture);
         // The fixed factor is used in the calculation and also printed next to the maintained
         // value.
         const double maintenanceFactor = 0.8;

         var roomParams = AnalyticsModule.CreateRoomParameters();
         roomParams.Length = numbers[0];
         roomParams.Width = numbers[1];
         roomParams.Height = numbers[2];
         var fieldParams = AnalyticsModule.CreateFieldArrangementParameters(roomParams);
         // The luminaire sizes are divided by 1000 to match the room's metres, e.g. 1200 becomes
         // 1.2.
         fieldParams.LumLength = data.LuminaireLength / 1000;
         fieldParams.LumWidth = data.LuminaireWidth / 1000;
         fieldParams.LumHeight = data.LuminaireHeight / 1000;

         // Each Case takes a success and an error callback. A failing room therefore skips the
         // arrangement and the calculator and prints only its own labelled error. Columns are
         // passed before rows.
         AnalyticsModule.CreateRoom(roomParams).Case(
            room => AnalyticsModule.CreateFieldArrangement(fieldParams, columns, rows).Case(
               field => {
                  var calculator = AnalyticsModule.CreateUtilizationCalculator(room, field, data);
                  calculator.GetIlluminanceForExistingArrangement(maintenanceFactor).Case(
                     result => {
                        // The first Leo's total flux is used both in the luminaire line and as
                        // Φlamp in the utilization ratio.
                        var lampFlux = data.ReadModel.Leos[0].Photometry.TotalFlux;
                        var count = result.Arrangement.LuminaireCount;
                        Console.WriteLine(Invariant($"Room:             {room.Length:F2} x {room.Width:F2} x {room.Height:F2} m, workplane {room.WorkplaneHeight:F2} m, reflectances {room.ReflectionCeiling:F2}/{room.ReflectionWalls:F2}/{room.ReflectionWorkplane:F2}"));
                        Console.WriteLine(Invariant($"Room index k:     {room.GetCie52RoomIndex():F2}"));
                        Console.WriteLine(Invariant($"Luminaires:       {count} ({result.Arrangement.LuminaireCountInLength} x {result.Arrangement.LuminaireCountInWidth}), {lampFlux:F0} lm lamp flux each"));
                        foreach (var position in result.Arrangement.LuminairePositions) {
                           Console.WriteLine(Invariant($"  #{position.Index,-3} ({position.Position.X:F2}, {position.Position.Y:F2}, {position.Position.Z:F2})"));
                        }
                        Console.WriteLine(Invariant($"E new:            {result.IlluminanceNewValue:F0} lx"));
                        Console.WriteLine(Invariant($"E maintained:     {result.IlluminanceMaintenanceValue:F0} lx (MF {maintenanceFactor:F2})"));
                        // Utilization is E·A / (N·Φ). For example, 500 lx over 50 m² with 10
                        // luminaires of 5000 lm gives 25000 / 50000 = 0.500.
                        Console.WriteLine(Invariant($"Utilization:      {result.IlluminanceNewValue * room.Area / (count * lampFlux):F3} (E·A / N·Φlamp)"));
                     },
                     error => Console.WriteLine($"Utilization:      {error}"));
               },
               error => Console.WriteLine($"Arrangement:      {error}")),
            error => Console.WriteLine($"Room:             {error}"));
      }

      /// <summary>
      /// Prints CIE 97 (indoor), CIE 154 (outdoor) and JIEG maintenance factors; optional arguments:
      /// cleaning interval in years (1), burning hours (12000).
      /// </summary>
      private static void Maintenance(string[] args) {
         // Here args[0] is the cleaning interval, not a file. The defaults are 1 year and 12000
         // burning hours.
         var interval = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 1.0;
         var hours = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 12000;
         // The same four lamp types feed both the indoor and the outdoor lamp tables.
         var lamps = new[] { CieMfLampType.LightEmittingDiode, CieMfLampType.FluorescentTriPhosphorElectronicBallast, CieMfLampType.HighPressureSodium, CieMfLampType.MetalHalide };

         var indoor = AnalyticsModule.CreateCieMfIndoorCalculator();
         Console.WriteLine(Invariant($"CIE 97 indoor LMF, cleaning every {interval:F1} years: very clean / clean / normal / dirty"));
         var indoorTypes = new[] {
            ("A bare batten", CieMfLuminaireType.Type1), ("B open top", CieMfLuminaireType.Type2), ("C closed top", CieMfLuminaireType.Type3),
            ("D enclosed IP2X", CieMfLuminaireType.Type4), ("E dustproof IP5X", CieMfLuminaireType.Type5), ("F indirect uplighter", CieMfLuminaireType.Type6),
            ("G forced ventilated", CieMfLuminaireType.Type7) };
         foreach (var (label, type) in indoorTypes) {
            // Enum.GetValues returns the conditions ordered by value, and the columns follow that
            // order, which the header labels as very clean, clean, normal and dirty.
            var values = Enum.GetValues(typeof(CieMfEnvironmentConditions)).Cast<CieMfEnvironmentConditions>().Select(e => indoor.GetLmf(type, e, interval));
            Console.WriteLine($"  {label,-32}" + string.Join(" ", values.Select(v => Invariant($"{v:F2}"))));
         }
         Console.WriteLine(Invariant($"CIE 97 indoor lamps at {hours} h (group replacement): LLMF / LSF / survival time"));
         foreach (var lamp in lamps) {
            Console.WriteLine(Invariant($"  {lamp,-40}{indoor.GetLlmf(lamp, hours, false):F2} / {indoor.GetLsf(lamp, hours, CieMfEnvironmentConditions.Normal, false):F2} / {indoor.GetLampSurvivalTime(lamp)} h"));
         }
         // The total factor is the product of the three indoor factors for LED, type D and normal
         // conditions, e.g. 0.90 · 0.95 · 0.85 ≈ 0.73.
         var mf = indoor.GetLlmf(CieMfLampType.LightEmittingDiode, hours, false) * indoor.GetLsf(CieMfLampType.LightEmittingDiode, hours, CieMfEnvironmentConditions.Normal, false)
            * indoor.GetLmf(CieMfLuminaireType.Type4, CieMfEnvironmentConditions.Normal, interval);
         Console.WriteLine(Invariant($"  MF = LLMF·LSF·LMF (LED, type D, normal): {mf:F2}"));

         var outdoor = AnalyticsModule.CreateCieMfOutdoorCalculator();
         Console.WriteLine(Invariant($"CIE 154 outdoor LMF, cleaning every {interval:F1} years: low / medium / high pollution"));
         foreach (var (label, type) in new[] { ("closed", CieMfLuminaireType.Closed), ("open, transparent enclosure", CieMfLuminaireType.OpenWithTransparentEnclosure),
                     ("open, no transparent enclosure", CieMfLuminaireType.OpenWithoutTransparentEnclosure) }) {
            // The pollution columns follow value order, as the low/medium/high header expects.
            var values = Enum.GetValues(typeof(CieMfPollutionCategory)).Cast<CieMfPollutionCategory>().Select(p => outdoor.GetLmf(type, p, interval));
            Console.WriteLine($"  {label,-32}" + string.Join(" ", values.Select(v => Invariant($"{v:F2}"))));
         }
         Console.WriteLine(Invariant($"CIE 154 outdoor lamps at {hours} h: LLMF / LSF"));
         foreach (var lamp in lamps) {
            Console.WriteLine(Invariant($"  {lamp,-40}{outdoor.GetLlmf(lamp, hours, false):F2} / {outdoor.GetLsf(lamp, hours, CieMfPollutionCategory.Medium, false):F2}"));
         }

         var jiegTypes = new[] { ("J", JiegMfLuminaireType.TypeJ), ("U1", JiegMfLuminaireType.TypeU1), ("U2", JiegMfLuminaireType.TypeU2), ("F", JiegMfLuminaireType.TypeF) };
         var jiegIndoor = AnalyticsModule.CreateJiegMfIndoorCalculator();
         var jiegOutdoor = AnalyticsModule.CreateJiegMfOutdoorCalculator();
         // Each tuple pairs a calculator with a lambda for the conventional lamp column. The
         // lambdas call the concrete indoor or outdoor variable directly, with FHF indoors and NH
         // outdoors.
         foreach (var (name, jieg, other) in new (string, IJiegMfCalculator, Func<JiegMfLuminaireType, JiegMfEnvironment, double>)[] {
                     ("indoor", jiegIndoor, (t, e) => jiegIndoor.GetMfForOther(t, JiegMfLampType.FluorescentLampFHF, e)),
                     ("outdoor", jiegOutdoor, (t, e) => jiegOutdoor.GetMfForOther(t, JiegMfLampType.HighPressureSodiumLampNH, e)) }) {
            // The lamp name and the changing-interval lamp are chosen by comparing name with
            // "indoor"; they must stay in step with the lamp type inside the matching lambda.
            var lampName = name == "indoor" ? "FHF fluorescent" : "NH sodium";
            Console.WriteLine($"JIEG {name} MF: good / normal / bad — LED L70 60000 h for 40000 h | {lampName} ({jieg.GetLampChangingInterval(name == "indoor" ? JiegMfLampType.FluorescentLampFHF : JiegMfLampType.HighPressureSodiumLampNH)} h)");
            foreach (var (label, type) in jiegTypes) {
               // The environment list is built once per row and used for both the LED and the
               // conventional columns, so the two halves line up.
               var environments = Enum.GetValues(typeof(JiegMfEnvironment)).Cast<JiegMfEnvironment>().ToArray();
               // The LED column is fixed to the L70 60000 h lamp and the 40000 h lifetime that the
               // section header states.
               var led = environments.Select(e => jieg.GetMfForLed(type, JiegMfLampType.LEDL70_60, e, JiegMfLifetime.H40000));
               Console.WriteLine($"  type {label,-4}" + string.Join(" ", led.Select(v => Invariant($"{v:F2}")))
                  + " | " + string.Join(" ", environments.Select(e => Invariant($"{other(type, e):F2}"))));
            }
         }
      }

      /// <summary>Emergency escape-route and anti-panic spacing (EN 1838 limits) for a photometry file.</summary>
      private static void Emergency(string[] args) {
         var data = ReadPhotometry(args[0]);
         // The spacing table scales the stored intensities by the luminaire flux, which holds for
         // absolute photometry; relative cd/klm are per 1000 lm of lamp flux.
         data.ConvertFromRelativeToAbsolute();
         var heights = new[] { 2.5, 3.0, 4.0, 6.0 };
         // These values are the ones written in the header line below: 1 lx centre line, 0.5 lx
         // half width, 40:1 and a 2 m route. Changing one requires changing the text as well.
         var input = new SpacingTableInputParams { EMinCenterLine = 1.0, EMinHalfWidth = 0.5, MaxDiversity = 40, EscapeRouteWidth = 2.0 };
         var method = AnalyticsModule.CreateEmergencySpacingTableMethod(input, data);
         Console.WriteLine("Escape route 2 m, 1 lx centre line, 0.5 lx half width, 40:1 (m):");
         Console.WriteLine("  height   axial-axial  axial-wall  trans-axial  trans-trans  wall-trans");
         foreach (var h in heights) {
            // One entry is calculated per mounting height, in the order of the heights array.
            var e = method.CalculateEntry(h);
            Console.WriteLine(Invariant($"  {h,6:F1} {e.DistanceAxialAxial,13:F2} {e.DistanceAxialWall,11:F2} {e.DistanceTransverseAxial,12:F2} {e.DistanceTransverseTransverse,12:F2} {e.DistanceWallTransverse,11:F2}"));
         }
         Console.WriteLine("Anti-panic 0.5 lx, 40:1 (m):");
         Console.WriteLine("  height   axial-axial  border-axial  border-trans  trans-trans");
         foreach (var h in heights) {
            var e = method.CalculateAntiPanicDistances(h, 0);
            Console.WriteLine(Invariant($"  {h,6:F1} {e.DistanceAxialAxial,13:F2} {e.DistanceBorderAxial,13:F2} {e.DistanceBorderTransverse,13:F2} {e.DistanceTransverseTransverse,12:F2}"));
         }

         var v2 = AnalyticsModule.CreateEmergencySpacingTableMethodV2();
         // The V2 calls repeat the limits of the input object as plain arguments; the 2025
         // escape-route call takes no half-width value.
         Print("DIN EN 1838:2019 escape route", v2.CalculateEmergencyDistancesDinEn1838_2019(data, heights, 1.0, 0.5, 40, 2.0));
         Print("DIN EN 1838:2019 anti-panic", v2.CalculateAntiPanicDistancesDinEn1838(data, heights, 0.5, 40));
         Print("DIN EN 1838:2025 escape route", v2.CalculateEmergencyDistancesDinEn1838_2025(data, heights, 1.0, 40, 2.0));

         // Being static, the local function captures nothing. It prints each returned entry with
         // its own LightPointHeight rather than relying on the order of the heights array.
         static void Print(string title, EmergencyDistances[] distances) {
            Console.WriteLine($"{title} (m):");
            Console.WriteLine("  height   axial-axial  border-axial  border-trans  trans-trans");
            foreach (var d in distances) {
               Console.WriteLine(Invariant($"  {d.LightPointHeight,6:F1} {d.DistanceAxialAxial,13:F2} {d.DistanceBorderAxial,13:F2} {d.DistanceBorderTransverse,13:F2} {d.DistanceTransverseTransverse,12:F2}"));
            }
         }
      }
   }
}
