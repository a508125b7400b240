/*
 * Defines chart exception types that all derive from PhotometrySuiteException, are marked
 * Serializable and hand a parameter name and message straight to the base constructor. The seven
 * rendering exceptions, one per chart or table kind, also take an inner exception to carry the
 * underlying cause. The four data-check exceptions (zero flux, missing symmetry, a beam angle of
 * 180 or more, indirect-only distribution) take only a name and a message. No type adds state or
 * logic, so catching code tells the cases apart by type alone.
 */
using System;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Charts;

/// <seealso cref="Exception" />
[Serializable]
public class PolarLdcChartRenderingException : PhotometrySuiteException
{
    public PolarLdcChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    /// <summary>
    /// The inner exception keeps the original failure and its stack trace attached for whoever
    /// catches this one.
    /// </summary>
    public PolarLdcChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class CartesianLdcChartRenderingException : PhotometrySuiteException
{
    public CartesianLdcChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public CartesianLdcChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class ConeChartRenderingException : PhotometrySuiteException
{
    public ConeChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public ConeChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class LuminanceChartRenderingException : PhotometrySuiteException
{
    public LuminanceChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public LuminanceChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class EmergencySpacingTableRenderingException : PhotometrySuiteException
{
    public EmergencySpacingTableRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public EmergencySpacingTableRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class UgrTableChartRenderingException : PhotometrySuiteException
{
    public UgrTableChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public UgrTableChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}

/// <seealso cref="Exception" />
[Serializable]
public class IsoluxChartRenderingException : PhotometrySuiteException
{
    public IsoluxChartRenderingException(string paramName, string message) : base(paramName, message)
    {
    }

    public IsoluxChartRenderingException(string paramName, string message, Exception inner) : base(paramName, message, inner)
    {
    }
}


/// <summary>
/// An exception for use when total flux is zero.
/// </summary>
[Serializable]
public class LuminaireFluxIsZeroException : PhotometrySuiteException
{
    /// <summary>
    /// LightDistributionDataTableChart.ValidateAndThrow throws this with the parameter name
    /// "idOmega" when the summed integrated flux is zero or NaN.
    /// </summary>
    public LuminaireFluxIsZeroException(string paramName, string message) : base(paramName, message)
    {
    }
}

/// <summary>
/// An exception for use when symmetry is missing.
/// </summary>
[Serializable]
public class SymmetryIsMissingException : PhotometrySuiteException
{
    public SymmetryIsMissingException(string paramName, string message) : base(paramName, message)
    {
    }
}

/// <summary>
/// An exception for use when any beam angle is >= 180, the charts are expected to fail
/// </summary>
[Serializable]
public class AtLeastOneBeamAngle180OrAboveException : PhotometrySuiteException
{
    /// <summary>
    /// Unlike the rendering exceptions, this has no overload taking an inner exception, so no cause
    /// can be attached.
    /// </summary>
    public AtLeastOneBeamAngle180OrAboveException(string paramName, string message) : base(paramName, message)
    {
    }
}


[Serializable]
public class IsIndirectOnlyException : PhotometrySuiteException
{
    public IsIndirectOnlyException(string paramName, string message) : base(paramName, message)
    {
    }
}
