/*
 * Reports whether a debugger is attached, which decides between console logging and the text log
 * file.
 */
using Dial.PhotometryExport.Import.Structure.Abstractions.System;
using System.Diagnostics;

namespace Dial.PhotometryExport.Import.Structure.System;

internal class DebuggerProvider : IDebuggerProvider
{
    public bool IsDebuggerAttached()
    {
        return Debugger.IsAttached;
    }
}
