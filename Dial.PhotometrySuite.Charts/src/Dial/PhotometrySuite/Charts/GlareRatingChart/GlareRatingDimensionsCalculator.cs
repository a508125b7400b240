/*
 * Adjusts a text style's font size one point at a time, measuring with MeasureText, towards a size
 * whose text fits a given box.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.GlareRatingChart
{
    internal class GlareRatingDimensionsCalculator : DataTableDimensionsCalculator
    {
        public SKSize OptimizeFontSize(string text, TextStyle textStyle, SKSize maxTextSize)
        {
            bool plusUsed = false;
            bool minusUsed = false;

            SKSize size;

            // Shrinks while either dimension overflows and grows while either has room. It stops
            // on an exact fit, at a font size of 6 or less that still overflows, or once it has
            // both grown and shrunk, which ends the back-and-forth around the fitting size.
            do
            {  
                //get textsize with fontsize
                size = MeasureText(text, textStyle);

                if (size.Width > maxTextSize.Width || size.Height > maxTextSize.Height)
                {
                    if (textStyle.FontSize <= 6)
                    {
                        return size; //EXIT -> LOOP
                    }

                    textStyle.FontSize--;
                    minusUsed = true;
                }
                else if (size.Width < maxTextSize.Width || size.Height < maxTextSize.Height)
                {
                    textStyle.FontSize++;
                    plusUsed = true;
                }
                else
                {
                    return size; //EXIT -> LOOP
                }
            } while (!(plusUsed && minusUsed));
            return size;
        }
    }
}
