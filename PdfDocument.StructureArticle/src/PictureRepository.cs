/*
 * Turns Structure files into strings for the PDF sheet: a picture becomes line-broken Base64, and
 * a photometry file becomes a polar LDC chart in SVG form. Chart creation catches its own
 * exceptions, logs them and returns null, so a bad photometry file gives an empty chart instead of
 * an aborted sheet.
 */
using System;
using Dial.Infrastructure.Logging;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Import.Public;
using Structure;
using System.IO;
using File = Structure.File;

namespace PdfDocument.StructureArticle
{
    internal class PictureRepository
    {
        private readonly ILogger _logger;

        public PictureRepository(ILogger logger)
        {
            _logger = logger;
        }

        public string GetImageAsBase64String(File file)
        {
            // InsertLineBreaks wraps the Base64 text every 76 characters.
            return Convert.ToBase64String(file.BinaryContent, Base64FormattingOptions.InsertLineBreaks);
        }

        public string GetPolarLdcAsSvg(File file, int flux)
        {
            try
            {
                using (var stream = new MemoryStream(file.BinaryContent))
                {

                    IPhotometryParser parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser();
                    var chartSettings = Dial.PhotometrySuite.Charts.Module.ChartSettings.CreateForPolarLdc();

                    // The chart has no frame, a single 12 pt font size for all text and a 550 by
                    // 550 canvas.
                    chartSettings.DrawFrame = false;

                    chartSettings.FontSizeNormalInPt = 12;
                    chartSettings.FontSizeSmallInPt = 12;
                    chartSettings.FontSizeHugeInPt = 12;

                    chartSettings.Dimensions = new CanvasSize(550, 550);
                    // A flux of zero or less leaves the chart settings' own flux untouched.
                    if (flux > 0) chartSettings.OtherFlux = flux;

                    // Parsing and drawing both happen inside the try, so their exceptions are
                    // logged here and never reach the caller.
                    var photometry = parser.Parse(stream, false);
                    var chart = Dial.PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(photometry, chartSettings);

                    // For SVG output the wrapped bitmap holds the markup as a string.
                    return (string)chart.Create(GfxFormat.Svg).WrappedBitmap;
                }
            }
            catch (OverflowException e)
            {
                _logger.Error(e, string.Format("File is not a valid photometry file.", file.FileName));
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }

            // Null is what the caller stores as the LDC when parsing or drawing failed.
            return null;
        }
    }
}
