using System;
using System.Diagnostics;

namespace Dial.PhotometrySuite.Core.Infrastructure;

public static class EventExtensions
{
    /// <summary>
    ///     Safely invokes the EventHandler, doing nothing if
    ///     there are no event subscribers
    /// </summary>
    /// <param name="handler">
    ///     The event being extended "this" event.
    /// </param>
    /// <param name="sender">The event sender.</param>
    /// <param name="value">The value being published.</param>
    [DebuggerStepThrough]
    public static void InvokeImpl<T>(this EventHandler<ValueEventArgs<T>>? handler, object sender, T value)
    {
        var evt = handler;
        // The handler is read once, so an unsubscription in between cannot make the call fail.
        // With no subscribers no ValueEventArgs is created.
        evt?.Invoke(sender, new ValueEventArgs<T>(value));
    }
}
