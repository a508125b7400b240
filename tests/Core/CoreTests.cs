/*
 * Checks core calculations: the luminous flux integrated from a uniform light distribution, vector
 * normalisation and the cross product, expressing a direction in a rotated coordinate system, and
 * wrapping C angles into 0 to 360.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Xunit;
using CoreModule = Dial.PhotometrySuite.Core.Module;
using ErrorHandlingModule = Dial.PhotometrySuite.ErrorHandling.Module;

namespace Tests.Core {
   public class CoreTests {
      [Fact]
      public void A_uniform_1000_cd_sphere_emits_4_pi_kilolumen() {
         // 24 C planes every 15° (0 to 345) and 37 gamma angles every 5° (0 to 180), with no
         // symmetry, so the whole sphere is given.
         var cAngles = Enumerable.Range(0, 24).Select(i => i * 15.0).ToArray();
         var gAngles = Enumerable.Range(0, 37).Select(i => i * 5.0).ToArray();
         // One value per pair of angles: 24 · 37 = 888 intensities, all 1000.
         var intensities = Enumerable.Repeat(1000.0, cAngles.Length * gAngles.Length).ToArray();

         // Relative data in cd/klm over a 1000 lm lamp: the table is the intensity in cd.
         var ld = CoreModule.CreateLightDistribution(ErrorHandlingModule.CreateMessageHandler(), cAngles, gAngles,
            intensities, LdtSymmetry.None, 1000, false);

         var sum = ((ILightDistributionCalculator)ld).IntegratedFluxes.Sum;
         // 1000 cd over the full sphere of 4π sr is 4000π ≈ 12566 lm; the sum must lie within ±1 %
         // of it.
         Assert.InRange(sum, 4 * Math.PI * 1000 * 0.99, 4 * Math.PI * 1000 * 1.01);
      }

      [Fact]
      public void Vectors_normalise_and_cross_by_the_right_hand_rule() {
         // (3, 4, 0) has length 5, so it becomes (0.6, 0.8, 0).
         var v = Vector3D.Normalize(new Vector3D(3, 4, 0));
         Assert.Equal(1.0, v.GetLength(), 12);
         Assert.Equal(0.6, v.X, 12);

         // The % operator is the cross product: x × y = z.
         var z = new Vector3D(1, 0, 0) % new Vector3D(0, 1, 0);
         Assert.Equal(new Vector3D(0, 0, 1), z);
      }

      [Fact]
      public void A_direction_is_expressed_along_the_axes_of_a_rotated_system() {
         // Local x along global y, local y along global -x.
         var system = new CoordSys3D(Vector3D.Zero, new Vector3D(0, 2, 0), new Vector3D(-1, 0, 0), Vector3D.ZAxis);
         // The y component of (0, 1, 1) lies along local x and z is unchanged, and nothing points
         // along global -x, so the local result is (1, 0, 1).
         var local = system.TransformIntoMyCoordSys(new Vector3D(0, 1, 1));
         Assert.Equal(1.0, local.X, 12);
         Assert.Equal(0.0, local.Y, 12);
         Assert.Equal(1.0, local.Z, 12);
      }

      [Theory]
      [InlineData(-90, 270)]
      [InlineData(360, 0)]
      [InlineData(450, 90)]
      public void C_angles_wrap_into_0_to_360(double c, double expected) {
         // Traced cases: -90 + 360 = 270, 360 maps to 0, 450 - 360 = 90.
         Assert.Equal(expected, Std.CheckAngleRangeForC(c), 12);
      }
   }
}
