/*
 * Parses photometry files through TestData and runs the Analytics module's calculators on them.
 * Where a Lambertian source has a closed-form value, the results are checked against it. Each test
 * builds its own calculator from the AnalyticsModule factory methods. The field test needs the
 * room parameters first, because CreateFieldArrangementParameters takes them. Results are
 * unwrapped with Case, whose error branch turns an error text into a test failure. The last test
 * builds a photometry with no flux by replacing the file's trailing lines with zeros, then checks
 * that each classifier refuses it.
 */
using System.Text;
using Dial.PhotometrySuite.Analytics.CIE.Maintenance;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Analytics.Public;
using Xunit;
using AnalyticsModule = Dial.PhotometrySuite.Analytics.Module;

namespace Tests.Analytics {
   /// <summary>The Analytics jobs on lambertian.ldt: 1000 lm, I = 1000/π·cos γ cd, a 180 mm disc.</summary>
   public class AnalyticsTests {
      [Fact]
      public void A_lambertian_downlight_has_the_cie_flux_code_44_75_94_100_100_and_bz_5() {
         var data = TestData.Parse("lambertian.ldt");

         // Flux within γ of the axis is sin²γ: 41.4° → 0.44, 60° → 0.75, 75.5° → 0.94; all downward, LOR 1.
         Assert.Equal("44 75 94 100 100", AnalyticsModule.CreateCieCalculator().GetFluxCode(data).ToString());
         // TryGetBZClass must return true for this disc, and the class comes back through the out
         // value as text.
         Assert.True(AnalyticsModule.CreateCibseCalculator().TryGetBZClass(data, out var bz));
         Assert.Equal("BZ 5", bz);
      }

      [Fact]
      public void Ugr_values_rise_by_8_log_of_the_flux_ratio() {
         var data = TestData.Parse("lambertian.ldt");
         // Cell builds a fresh calculator for each flux and reads one table cell, so the two
         // values share room, reflectances and view direction and differ only by the flux
         // argument.
         double Cell(double flux) => AnalyticsModule.CreateUgrCalculator(data, UgrShr.HeightAndSpace, flux).GetUgrTableResults()
            .GetUgrValue(Reflection.Rho705020, RoomSizeX.H4, RoomSizeY.H8, ViewDirection.Crosswise);

         // CIE 117/190: a table for the flux Φ is the table for Φ0 plus 8·log10(Φ/Φ0).
         Assert.Equal(8 * Math.Log10(2), Cell(2000) - Cell(1000), 0.05);
      }

      [Fact]
      public void A_mounting_height_that_does_not_divide_the_largest_room_edge_still_gives_a_ugr_table() {
         var data = TestData.Parse("lambertian.ldt");

         // 12 m / 2.5 m is 4.8 spacings: the field takes 2 · 5 luminaires along the edge, not 2 · 4.
         var ugr = AnalyticsModule.CreateUgrCalculator(data, UgrShr.Shr100, 0, 2.5).GetUgrTableResults()
            .GetUgrValue(Reflection.Rho705020, RoomSizeX.H4, RoomSizeY.H8, ViewDirection.Crosswise);

         // Only the range is checked, because the point is that a table is built for this height
         // at all, not a particular value.
         Assert.InRange(ugr, 0, 40);
      }

      [Fact]
      public void The_field_of_luminaires_gives_the_maintained_illuminance_as_mf_times_the_new_one() {
         var data = TestData.Parse("lambertian.ldt");
         var roomParams = AnalyticsModule.CreateRoomParameters();
         // The room is 6 m by 4 m, which is 24 m², and the field below places 3 by 2 luminaires.
         roomParams.Length = 6;
         roomParams.Width = 4;
         var fieldParams = AnalyticsModule.CreateFieldArrangementParameters(roomParams);
         var room = AnalyticsModule.CreateRoom(roomParams).Case(r => r, e => throw new Xunit.Sdk.XunitException(e));
         var field = AnalyticsModule.CreateFieldArrangement(fieldParams, 3, 2).Case(f => f, e => throw new Xunit.Sdk.XunitException(e));

         var result = AnalyticsModule.CreateUtilizationCalculator(room, field, data).GetIlluminanceForExistingArrangement(0.8)
            .Case(r => r, e => throw new Xunit.Sdk.XunitException(e));

         Assert.Equal(6, result.Arrangement.LuminairePositions.Count);
         // If six luminaires of 1000 lm put all their flux on 24 m², the result is 250 lx, and the
         // factor 1.2 raises the upper bound to 300 lx.
         Assert.InRange(result.IlluminanceNewValue, 100, 6 * 1000 / 24.0 * 1.2);
         // The maintained value must be the new value times the factor 0.8 passed to
         // GetIlluminanceForExistingArrangement, to six decimals.
         Assert.Equal(0.8 * result.IlluminanceNewValue, result.IlluminanceMaintenanceValue, 6);
      }

      [Fact]
      public void A_room_of_zero_height_is_refused_with_an_error_text() {
         var roomParams = AnalyticsModule.CreateRoomParameters();
         roomParams.Height = 0;

         // Case maps a built room to null and a refusal to its text, so error holds text only when
         // the room is refused.
         var error = AnalyticsModule.CreateRoom(roomParams).Case(r => null, e => e);

         Assert.Equal("Length, width or height should not be negative or zero.", error);
      }

      [Fact]
      public void Cie_154_gives_0_53_for_a_closed_luminaire_cleaned_yearly_in_high_pollution() {
         var outdoor = AnalyticsModule.CreateCieMfOutdoorCalculator();

         // At 1.0 year the factor is the table row itself.
         Assert.Equal(0.53, outdoor.GetLmf(CieMfLuminaireType.Closed, CieMfPollutionCategory.High, 1.0), 6);
         // Between the rows of 1 and 1.5 years the factor is interpolated linearly.
         Assert.Equal((0.53 + 0.48) / 2, outdoor.GetLmf(CieMfLuminaireType.Closed, CieMfPollutionCategory.High, 1.25), 6);
      }

      [Fact]
      public void Cie_97_type_e_in_a_very_clean_room_keeps_less_of_its_light_the_longer_it_goes_uncleaned() {
         var indoor = AnalyticsModule.CreateCieMfIndoorCalculator();
         // Six cleaning intervals from half a year to three years, each read for type 5 in a very
         // clean environment.
         var factors = new[] { 0.5, 1.0, 1.5, 2.0, 2.5, 3.0 }.Select(years => indoor.GetLmf(CieMfLuminaireType.Type5, CieMfEnvironmentConditions.VeryClean, years)).ToArray();

         // Being equal to its own descending order means the factors never rise as the interval
         // grows, though equal neighbours still pass.
         Assert.Equal(factors.OrderByDescending(f => f), factors);
      }

      [Fact]
      public void The_wall_distance_of_a_lambertian_escape_light_is_where_e_falls_to_a_40th_of_its_maximum() {
         var data = TestData.Parse("lambertian.ldt");
         var input = new SpacingTableInputParams { EMinCenterLine = 1, EMinHalfWidth = 0.5, MaxDiversity = 40, EscapeRouteWidth = 2 };

         var entry = AnalyticsModule.CreateEmergencySpacingTableMethod(input, data).CalculateEntry(2.5);

         // E(x) = I0·cos⁴γ / h²: the 40:1 limit holds while cos γ ≥ 40^-1/4 (1 lx is met further out).
         var expected = 2.5 * Math.Tan(Math.Acos(Math.Pow(40, -0.25)));
         Assert.Equal(expected, entry.DistanceAxialWall, 0.05);
      }

      [Fact]
      public void The_2025_escape_route_spacing_of_a_route_width_in_half_metres_is_not_zero() {
         var data = TestData.Parse("lambertian.ldt");

         // A 2.5 m route has a 1.5 m band: 16 rows 0.1 m apart.
         var distances = AnalyticsModule.CreateEmergencySpacingTableMethodV2().CalculateEmergencyDistancesDinEn1838_2025(data, new[] { 2.5 }, 1, 40, 2.5);

         Assert.True(distances[0].DistanceBorderAxial > 0);
         Assert.True(distances[0].DistanceAxialAxial > 0);
      }

      [Fact]
      public void A_photometry_without_flux_gets_no_class() {
         // The file is split on CRLF with empty lines dropped.
         var lines = File.ReadAllText(TestData.PathOf("lambertian.ldt")).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
         // The last 37 lines become "0" to give the photometry without flux that the test
         // describes.
         var zero = lines.Take(lines.Length - 37).Concat(Enumerable.Repeat("0", 37));
         // The lines are joined back with a closing CRLF and parsed from ASCII bytes.
         var data = TestData.Parse(Encoding.ASCII.GetBytes(string.Join("\r\n", zero) + "\r\n"));

         Assert.False(AnalyticsModule.CreateCieCalculator().TryGetCIEClass(data, out var cie));
         Assert.False(AnalyticsModule.CreateDinCalculator().TryGetDINClass(data, out var din));
         Assert.False(AnalyticsModule.CreateUteCalculator().TryGetUTEClass(data, out var ute));
         Assert.False(AnalyticsModule.CreateCibseCalculator().TryGetBZClass(data, out var bz));
         // Each refusal still sets its out value to "-", checked in the order CIE, DIN, UTE, BZ.
         Assert.Equal(new[] { "-", "-", "-", "-" }, new[] { cie, din, ute, bz });
      }
   }
}
