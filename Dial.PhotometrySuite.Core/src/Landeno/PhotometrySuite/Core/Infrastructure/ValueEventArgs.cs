/*
 * Event argument that carries one read-only value of any type.
 */
using System;
using System.Diagnostics;

namespace Dial.PhotometrySuite.Core.Infrastructure;

[DebuggerStepThrough]
public class ValueEventArgs<T>(T value) : EventArgs
{
    public T Value { get; } = value;
}
