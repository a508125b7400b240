// Stands in for the host program's library: whether the host program runs on this machine. Its
// process name is not in the repo; the class name without "Program" is taken.
using System.Diagnostics;

namespace Dial.Dialux;

public static class DIALuxProgram
{
    private static readonly string ProcessName = nameof(DIALuxProgram).Substring(0, nameof(DIALuxProgram).Length - "Program".Length);

    public static bool IsDialuxProcessRunning()
    {
        var processes = Process.GetProcessesByName(ProcessName);
        foreach (var process in processes)
        {
            process.Dispose();
        }

        return processes.Length > 0;
    }
}
