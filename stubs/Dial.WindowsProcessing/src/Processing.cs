// Stands in for Dial.WindowsProcessing.Processing of the maker's library: starts, kills and
// watches processes over System.Diagnostics.Process. A program is started directly (no shell),
// in its own folder; under Mono a managed .exe runs through the runtime.
using System.Diagnostics;

namespace Dial.WindowsProcessing;

public static class Processing
{
    /// <summary>Starts <paramref name="file"/> without arguments.</summary>
    public static Process StartProcess(string file) => StartProcess(file, ProcessWindowStyle.Normal, "", false);

    /// <summary>Starts <paramref name="file"/> with <paramref name="arguments"/>; waits for its end when <paramref name="waitForExit"/>.</summary>
    public static Process StartProcess(string file, ProcessWindowStyle windowStyle, string arguments, bool waitForExit)
    {
        var fullPath = Path.GetFullPath(file);
        var process = Process.Start(new ProcessStartInfo(fullPath, arguments ?? "")
        {
            UseShellExecute = false,
            WindowStyle = windowStyle,
            WorkingDirectory = Path.GetDirectoryName(fullPath),
        })!;
        if (waitForExit)
        {
            process.WaitForExit();
        }

        return process;
    }

    /// <summary>Kills the process <paramref name="processId"/> and waits for its end; one that has already ended is left.</summary>
    public static void KillProcess(int processId)
    {
        Process process;
        try
        {
            process = Process.GetProcessById(processId);
        }
        catch (ArgumentException)
        {
            return;
        }

        using (process)
        {
            Kill(process);
        }
    }

    /// <summary>Kills every process named <paramref name="processName"/> (no extension).</summary>
    public static void KillProcess(string processName)
    {
        foreach (var process in Process.GetProcessesByName(processName))
        {
            using (process)
            {
                Kill(process);
            }
        }
    }

    public static bool IsProcessRunning(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return !process.HasExited;
        }
        catch (ArgumentException)
        {
            return false;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    private static void Kill(Process process)
    {
        try
        {
            process.Kill();
            process.WaitForExit(10000);
        }
        catch (InvalidOperationException)
        {
            // ended meanwhile
        }
    }
}
