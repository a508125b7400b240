/*
 * Models one chart axis as a value range from MinLimit to MaxLimit split into StepCount equal
 * steps, with the tick values kept in ScaleParts. The setters for the two limits and the step
 * count rerun RecalculateScale only when the value actually changes. Every constructor therefore
 * sets ScaleMode before them, and the tick list reflects the last of these assignments.
 */
using System;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.Basics;

public class Axis
{
    private double _maxLimit;
    private double _minLimit;
    private int _stepCount;

    public Axis(double minLimit, double maxLimit, string description, int digits, ScaleMode mode = ScaleMode.Automatic)
    {
        Substeps = 1;
        Digits = digits;
        ScaleMode = mode;
        // StepCount is set while both limits are still zero, so this first recalculation yields
        // six zero ticks until a non-zero limit replaces them.
        StepCount = 5;
        MinLimit = minLimit;
        MaxLimit = maxLimit;
        Description = description;
    }

    public Axis(double minLimit, double maxLimit, int stepCount, string description, int digits,
        ScaleMode mode = ScaleMode.Automatic)
    {
        Substeps = 1;
        Digits = digits;
        ScaleMode = mode;
        StepCount = stepCount;
        MinLimit = minLimit;
        MaxLimit = maxLimit;
        Description = description;
    }

    public Axis(double minLimit, double maxLimit, int stepCount, int substeps, string description, int digits,
        ScaleMode mode = ScaleMode.Automatic)
    {
        Digits = digits;
        ScaleMode = mode;
        StepCount = stepCount;
        Substeps = substeps;
        MinLimit = minLimit;
        MaxLimit = maxLimit;
        Description = description;
    }

    public double MinLimit
    {
        get => _minLimit;
        private set
        {
            if (_minLimit.Equals(value))
                return;
            _minLimit = value;
            RecalculateScale();
        }
    }

    public double MaxLimit
    {
        get => _maxLimit;
        private set
        {
            if (_maxLimit.Equals(value))
                return;
            _maxLimit = value;
            RecalculateScale();
        }
    }

    public int StepCount
    {
        get => _stepCount;
        private set
        {
            if (_stepCount == value)
                return;
            _stepCount = value;
            RecalculateScale();
        }
    }

    public int Substeps { get; }

    public double Digits { get; }

    public ScaleMode ScaleMode { get; }

    public string Description { get; }

    public double Range { get; private set; }

    public List<double> ScaleParts { get; } = new();

    public override string ToString()
    {
        return $"{MinLimit} > {MaxLimit}), {Description}";
    }

    protected void RecalculateScale()
    {
        // Range is refreshed first and unconditionally, so it stays current even in UserDefined
        // mode or with reversed limits, where ScaleParts keeps its previous contents.
        Range = Math.Abs(MaxLimit - MinLimit);
        if (ScaleMode == ScaleMode.UserDefined)
            return;
        if (_maxLimit < _minLimit)
            return;
        // This gives StepCount + 1 evenly spaced ticks that include both limits; for example, 0 to
        // 100 with 5 steps is a step of 20 and ticks 0, 20, 40, 60, 80, 100.
        var scalePartLength = (MaxLimit - MinLimit) / StepCount;
        ScaleParts.Clear();
        for (var i = 0; i < StepCount + 1; i++)
            ScaleParts.Add(MinLimit + i * scalePartLength);
    }
}
