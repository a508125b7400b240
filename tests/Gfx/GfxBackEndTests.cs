/*
 * Checks the graphics back ends of GfxFactory for PNG, BMP, SVG and XAML. Scene builds one
 * viewport whose children are drawn in the order added: a white background and then the shapes, so
 * each bitmap test samples pixels inside known shapes, while the vector tests parse the output as
 * XML and check element order and attributes. Clip paths are added to the viewport's Definitions
 * and then referenced by the image that uses them.
 */
using System.Text;
using System.Xml.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;
using Xunit;

namespace Tests.Gfx {
   public class GfxBackEndTests {
      /// <summary>
      /// The picture is 120 x 80, and the viewport's view box has the same size, so one drawing
      /// unit is one pixel.
      /// </summary>
      private const int Width = 120, Height = 80;

      /// <summary>Six shapes on a 120x80 picture: white ground, red box, blue disc, dashed line, polygon, text.</summary>
      private static IViewport Scene(GfxFactory gfx, string text = "Hg") {
         var canvas = gfx.Viewport(Width, Height, Width, Height, RenderingUnit.Pixels);
         // Zero-width transparent stroke with white fill over the whole picture, so every pixel
         // outside the shapes is white, for example (110, 70).
         canvas.Childrens.Add(gfx.Rectangle(0, 0, Width, Height, gfx.StrokeAndFillStyle(0, DialColors.Transparent, DialColors.White)));
         // The red box covers x 10 to 40 and y 10 to 30, so (25, 20) lies inside it.
         canvas.Childrens.Add(gfx.Rectangle(new Point2D(10, 10), new Size2D(30, 20), gfx.StrokeAndFillStyle(1, DialColors.Red, DialColors.Red)));
         // The blue disc is centred on (90, 20), the pixel sampled for it.
         canvas.Childrens.Add(gfx.Circle(new Point2D(90, 20), 10, gfx.StrokeAndFillStyle(1, DialColors.Blue, DialColors.Blue)));
         // A 4 px black line at y = 50 dashed 10 on, 10 off, across the full width.
         canvas.Childrens.Add(gfx.Line(0, 50, Width, 50, gfx.StrokeStyle(4, DialColors.Black, gfx.DashArray(10, 10))));
         canvas.Childrens.Add(gfx.Polygon(new[] { new Point2D(60, 60), new Point2D(70, 60), new Point2D(65, 70) },
            gfx.StrokeAndFillStyle(1, DialColors.Black, DialColors.Orange)));
         // The text "Hg" near the lower left of the picture; the tests look for its dark glyph
         // pixels there.
         canvas.Childrens.Add(gfx.Text(text, 5, 70, 40, new TextStyle { FontSize = 14, FontName = "DejaVu Sans" }));
         return canvas;
      }

      /// <summary>
      /// SKBitmap.Decode gives null for unreadable data; the exception makes that fail clearly.
      /// </summary>
      private static SKBitmap Decode(byte[] file) => SKBitmap.Decode(file) ?? throw new InvalidDataException("not decodable");

      /// <summary>
      /// The start of each file must carry its format's signature: 0x89 then "PNG" for PNG, "BM"
      /// for BMP.
      /// </summary>
      [Theory]
      [InlineData(GfxFormat.Png, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' })]
      [InlineData(GfxFormat.Bmp, new byte[] { (byte)'B', (byte)'M' })]
      public void A_bitmap_file_decodes_to_the_view_box_with_the_shapes_drawn(GfxFormat format, byte[] signature) {
         var gfx = new GfxFactory(format);
         // Transform renders the scene; SaveToByteArray encodes the wrapped result in the
         // factory's format.
         var file = gfx.SaveToByteArray(new BitmapWrapper(Scene(gfx).Transform()));

         Assert.Equal(signature, file.Take(signature.Length).ToArray());
         using var bitmap = Decode(file);
         Assert.Equal(Width, bitmap.Width);
         Assert.Equal(Height, bitmap.Height);
         Assert.Equal(SKColors.Red, bitmap.GetPixel(25, 20));
         Assert.Equal(SKColors.Blue, bitmap.GetPixel(90, 20));
         Assert.Equal(SKColors.White, bitmap.GetPixel(110, 70));
         // The text's glyphs leave dark pixels in its line (a font is installed).
         var textPixels = from x in Enumerable.Range(0, 40) from y in Enumerable.Range(60, 20) select bitmap.GetPixel(x, y);
         Assert.Contains(textPixels, c => c.Red < 128 && c.Green < 128 && c.Blue < 128);
      }

      [Fact]
      public void A_bmp_file_loads_with_system_drawing_as_the_structure_library_reads_it() {
         var gfx = new GfxFactory(GfxFormat.Bmp);
         var file = gfx.SaveToByteArray(new BitmapWrapper(Scene(gfx).Transform()));

         // System.Drawing must read the BMP file as well; colours are compared with ToArgb because
         // System.Drawing.Color equality also compares names, so Color.Red would not equal a
         // colour read from a pixel.
         using var image = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(new MemoryStream(file));
         Assert.Equal(new System.Drawing.Size(Width, Height), image.Size);
         Assert.Equal(System.Drawing.Color.Red.ToArgb(), image.GetPixel(25, 20).ToArgb());
      }

      [Fact]
      public void A_dash_array_reaches_the_bitmap_stroke() {
         var gfx = new GfxFactory(GfxFormat.Png);
         // For the PNG factory Transform returns the SKBitmap itself, without encoding to a file.
         using var bitmap = (SKBitmap)Scene(gfx).Transform();

         // Dash 10 on, 10 off from x = 0: drawn at 5 and 25, left out at 15 and 35.
         Assert.Equal(SKColors.Black, bitmap.GetPixel(5, 50));
         Assert.Equal(SKColors.Black, bitmap.GetPixel(25, 50));
         Assert.Equal(SKColors.White, bitmap.GetPixel(15, 50));
         Assert.Equal(SKColors.White, bitmap.GetPixel(35, 50));
      }

      [Fact]
      public void A_clip_path_keeps_only_the_inside_of_a_bitmap_image() {
         var gfx = new GfxFactory(GfxFormat.Png);
         // No background rectangle here, so pixels outside the clip stay fully transparent.
         var canvas = gfx.Viewport(60, 60, 60, 60, RenderingUnit.Pixels);
         // The clip disc is centred on (30, 30) with radius 10 and has no stroke or fill.
         var clip = gfx.ClipPath("disc", gfx.Circle(new Point2D(30, 30), 10, null, null));
         canvas.Definitions.Add(clip);
         canvas.Childrens.Add(gfx.Image(0, 0, 60, 60, GreenPng(), clip));

         using var bitmap = (SKBitmap)canvas.Transform();

         // The centre is inside the disc and shows the image's lime; (5, 5) and (30, 45), the
         // latter 15 from the centre, are outside radius 10 and stay SKColors.Empty.
         Assert.Equal(SKColors.Lime, bitmap.GetPixel(30, 30));
         Assert.Equal(SKColors.Empty, bitmap.GetPixel(5, 5));
         Assert.Equal(SKColors.Empty, bitmap.GetPixel(30, 45));
      }

      [Fact]
      public void Svg_is_xml_with_one_element_per_shape_and_the_clip_and_dash_on_them() {
         var gfx = new GfxFactory(GfxFormat.Svg);
         // The text holds "<", "&" and a quote, which must be escaped for the XML to parse and
         // come back unchanged.
         var canvas = Scene(gfx, "a < b & 'c'");
         var clip = gfx.ClipPath("disc", gfx.Circle(30, 30, 10, null));
         canvas.Definitions.Add(clip);
         canvas.Childrens.Add(gfx.Image(0, 0, 60, 60, GreenPng(), clip));

         var svg = XDocument.Parse((string)canvas.Transform()).Root;
         XNamespace ns = "http://www.w3.org/2000/svg";

         Assert.Equal(ns + "svg", svg.Name);
         Assert.Equal("0 0 120 80", (string)svg.Attribute("viewBox"));
         // Apart from defs, the children follow the order they were added: background, red box,
         // disc, line, polygon, text, image.
         var drawn = svg.Elements().Where(e => e.Name != ns + "defs").ToList();
         Assert.Equal(new[] { "rect", "rect", "circle", "line", "polygon", "text", "image" }, drawn.Select(e => e.Name.LocalName));
         Assert.Equal("a < b & 'c'", drawn[5].Value);
         // The dash array appears as "10,10", and the image refers to the clip by its id "disc".
         Assert.Equal("10,10", (string)drawn[3].Attribute("stroke-dasharray"));
         Assert.Equal("url(#disc)", (string)drawn[6].Attribute("clip-path"));
         var clipCircle = svg.Element(ns + "defs").Element(ns + "clipPath").Element(ns + "circle");
         // The clip circle's attributes are written without decimals, as "30", "30" and "10".
         Assert.Equal(new[] { "30", "30", "10" }, new[] { "cx", "cy", "r" }.Select(a => (string)clipCircle.Attribute(a)));
      }

      [Fact]
      public void Xaml_is_xml_with_one_element_per_shape_and_the_clip_and_dash_on_them() {
         var gfx = new GfxFactory(GfxFormat.Xaml);
         var canvas = Scene(gfx, "a < b & 'c'");
         var clip = gfx.ClipPath("disc", gfx.Circle(30, 30, 10, null));
         canvas.Definitions.Add(clip);
         canvas.Childrens.Add(gfx.Image(0, 0, 60, 60, GreenPng(), clip));

         // The XAML root wraps a Canvas; its resources hold the clip, and the image appears as a
         // nested Canvas.
         var control = XDocument.Parse((string)canvas.Transform()).Root;
         XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

         var drawing = control.Element(ns + "Canvas");
         var drawn = drawing.Elements().Where(e => e.Name != ns + "Canvas.Resources").ToList();
         Assert.Equal(new[] { "Rectangle", "Rectangle", "Ellipse", "Line", "Polygon", "TextBlock", "Canvas" }, drawn.Select(e => e.Name.LocalName));
         Assert.Equal("a < b & 'c'", (string)drawn[5].Attribute("Text"));
         Assert.Equal("10,10", (string)drawn[3].Attribute("StrokeDashArray"));
         // The clip is referenced as a static resource under the key "disc".
         Assert.Equal("{StaticResource disc}", (string)drawn[6].Attribute("Clip"));
         var geometry = drawing.Element(ns + "Canvas.Resources").Element(ns + "EllipseGeometry");
         Assert.Equal("30,30", (string)geometry.Attribute("Center"));
      }

      [Fact]
      public void Xaml_writes_fractional_numbers_with_a_point_under_a_comma_culture() {
         var culture = System.Globalization.CultureInfo.CurrentCulture;
         // "de-DE" writes a decimal comma; the finally block restores the culture whatever the
         // outcome.
         System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
         try {
            var gfx = new GfxFactory(GfxFormat.Xaml);
            var canvas = gfx.Viewport(Width, Height, Width, Height, RenderingUnit.Pixels);
            // Centre x 10.25 minus radius 2.5 gives Canvas.Left 7.75, which must be written with a
            // point.
            canvas.Childrens.Add(gfx.Circle(10.25, 20, 2.5, gfx.StrokeAndFillStyle(1, DialColors.Blue, DialColors.Blue)));
            // In StrokeDashArray a comma separates values, so a decimal comma in "2.5,10" would
            // turn two values into three.
            canvas.Childrens.Add(gfx.Line(0.5, 50, Width, 50, gfx.StrokeStyle(4, DialColors.Black, gfx.DashArray(2.5, 10))));

            var drawn = XDocument.Parse((string)canvas.Transform()).Root.Descendants().ToList();
            Assert.Equal("7.75", (string)drawn.Single(e => e.Name.LocalName == "Ellipse").Attribute("Canvas.Left"));
            var line = drawn.Single(e => e.Name.LocalName == "Line");
            Assert.Equal(("0.5", "2.5,10"), ((string)line.Attribute("X1"), (string)line.Attribute("StrokeDashArray")));
         } finally {
            System.Globalization.CultureInfo.CurrentCulture = culture;
         }
      }

      [Fact]
      public void Svg_and_xaml_save_as_utf8_text() {
         // "45°" contains a non-ASCII character, so it shows the text is saved as UTF-8.
         foreach (var format in new[] { GfxFormat.Svg, GfxFormat.Xaml }) {
            var gfx = new GfxFactory(format);
            var document = (string)Scene(gfx, "45°").Transform();

            // Decoding the saved bytes as UTF-8 must give exactly the document string; a
            // byte-order mark would appear as an extra leading character and fail the comparison.
            Assert.Equal(document, new UTF8Encoding(false).GetString(gfx.SaveToByteArray(new BitmapWrapper(document))));
         }
      }

      /// <summary>
      /// A 60 x 60 picture filled entirely with lime, encoded as PNG, used as the image the clip
      /// tests cut.
      /// </summary>
      private static byte[] GreenPng() {
         using var bitmap = new SKBitmap(60, 60);
         bitmap.Erase(SKColors.Lime);
         using var image = SKImage.FromBitmap(bitmap);
         using var data = image.Encode(SKEncodedImageFormat.Png, 100);
         return data.ToArray();
      }
   }
}
