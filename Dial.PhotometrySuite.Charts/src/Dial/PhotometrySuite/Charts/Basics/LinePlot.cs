/*
 * Holds a line plot's axes, its curves and a separate collection of sample points, and subscribes
 * to each added curve's sample changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Dial.PhotometrySuite.Charts.Basics;

[DebuggerDisplay("Curves ({Curves.Count})")]
internal class LinePlot
{
    private readonly ObservableCollection<Curve> _curves = new();

    public LinePlot(Axis majorAxis, Axis abcissa)
    {
        // The abscissa and the major axis are required; null throws ArgumentNullException.
        Abcissa = abcissa ?? throw new ArgumentNullException(nameof(abcissa));
        MajorAxis = majorAxis ?? throw new ArgumentNullException(nameof(majorAxis));
    }

    public LinePlot(Axis majorAxis, Axis minorAxis, Axis abcissa) : this(majorAxis, abcissa)
    {
        MinorAxis = minorAxis ?? throw new ArgumentNullException(nameof(minorAxis));
    }

    public Axis Abcissa { get; }
    public Axis MajorAxis { get; }
    /// <summary>
    /// Stays null unless the three-axis constructor was used.
    /// </summary>
    public Axis MinorAxis { get; }
    /// <summary>
    /// Each access wraps the private list in a new read-only view, so curves are added or removed
    /// only through AddNewCurve and RemoveCurve.
    /// </summary>
    public ReadOnlyObservableCollection<Curve> Curves => new(_curves);

    public ObservableCollection<LinePlotSample> Points { get; } = new();

    public void RemoveCurve(Curve curve)
    {
        // Unsubscribing before removal stops a removed curve's sample changes from reaching this
        // plot.
        curve.Samples.CollectionChanged -= SamplesCollectionChanged;
        _curves.Remove(curve);
    }

    public void AddNewCurve(Curve curve)
    {
        curve.Samples.CollectionChanged += SamplesCollectionChanged;
        _curves.Add(curve);
    }

    private void SamplesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var changedCurve = _curves.FirstOrDefault(c => c.Samples == sender);
    }
}
