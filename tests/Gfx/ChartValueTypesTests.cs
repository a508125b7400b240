/*
 * Checks value behaviour of chart styling types: a named colour is handed out as a copy, automatic
 * digits keep three significant digits, and a copied TextStyle scales without touching its
 * original.
 */
using System.Globalization;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;
using Xunit;

namespace Tests.Gfx {
   public class ChartValueTypesTests {
      [Fact]
      public void A_colour_taken_from_the_named_colours_is_a_copy() {
         // DialColors.Yellow hands out a copy, so changing Alpha on it leaves the named colour at
         // 255.
         var colour = DialColors.Yellow;
         colour.Alpha = 32;

         Assert.Equal(255, DialColors.Yellow.Alpha);
         Assert.NotEqual(DialColors.Yellow, colour);
         // ColorValue converted back to a Skia colour holds the channels 255, 255, 0 with the new
         // alpha 32.
         Assert.Equal(new SKColor(255, 255, 0, 32), new SKColor(colour.ColorValue));
         // The CIE charts turn Skia colours into chart colours through their text form.
         Assert.Equal(colour, new DialColorWrapper(new SKColor(255, 255, 0, 32).ToString()));
      }

      [Theory]
      [InlineData(0.01234, "0.0123")]
      [InlineData(12.34, "12.3")]
      [InlineData(1234.5, "1235")]
      public void Automatic_digits_keep_three_significant_digits(double value, string expected) {
         // The digits count starts at 0; CalculateDigits sets it from the value so three
         // significant digits remain: 0.01234 → 4 decimals, 12.34 → 1, 1234.5 → 0, which rounds to
         // "1235".
         var style = new TextStyle { Digits = new DigitsFormat(0, automatedDigitsCalculationActivated: true) };

         style.Digits.CalculateDigits(value);

         Assert.Equal(expected, string.Format(CultureInfo.InvariantCulture, style.Digits, value));
      }

      [Fact]
      public void A_copied_text_style_is_scaled_on_its_own() {
         var original = new TextStyle { FontSize = 10, Padding = new Padding(1, 2, 3, 4), Digits = new DigitsFormat(2) };
         var copy = new TextStyle(original);

         // Scaling by 2 doubles the copy: font size 10 → 20 and padding 1, 2, 3 → 2, 4, 6.
         copy.AutoScale(2);
         copy.Digits.Count = 0;

         // The original keeps its font size, padding and digits count, so the copy owns its own
         // Padding and DigitsFormat.
         Assert.Equal(10, original.FontSize);
         Assert.Equal(1, original.Padding.Left);
         Assert.Equal(2, original.Digits.Count);
         Assert.Equal(new[] { 20.0, 2, 2, 4, 6 }, new[] { copy.FontSize, copy.FrameThickness, copy.Padding.Left, copy.Padding.Top, copy.Padding.Right });
      }
   }
}
