/*
 * Holds one plotted series: its samples, label text, the Axis its values refer to, its stroke and
 * fill style, and whether it is drawn as a closed polygon.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.Basics
{
    [DebuggerDisplay("{RefAxis.ToString()} > {Text} > ({Samples.Count})")]
    internal class Curve
    {
        public Curve(Axis refAxis, string text, IStrokeAndFillStyle strokeAndFillStyle, bool isPolygon = false)
        {
            Text = text;
            Style = strokeAndFillStyle;
            RefAxis = refAxis;
            IsPolygon = isPolygon;
        }

        public Curve(ObservableCollection<LinePlotSample> samples, Axis refAxis, string description, IStrokeAndFillStyle strokeAndFillStyle,
            bool isPolygon = false) : this(refAxis, description, strokeAndFillStyle, isPolygon)
        {
            // The chained constructor has already created an empty collection; this replaces it
            // with the caller's collection, so later changes the caller makes to it show up in the
            // curve.
            Samples = samples;
        }

        public ObservableCollection<LinePlotSample> Samples { get; } = new ObservableCollection<LinePlotSample>();

        public string Text { get; }
        public Axis RefAxis { get; }
        public bool IsPolygon { get; }

        public IStrokeAndFillStyle Style { get; }
    }
}
