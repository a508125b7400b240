/*
 * Pins the whole process to a single core and later restores its full affinity. Turning the mode
 * on claims the first free system-wide named mutex slot, counting from 0, and pins the process to
 * the core matching that slot, so processes doing the same spread over the cores. Turning the mode
 * off releases the slot. A lock serialises switches, and a request for the current state does
 * nothing.
 */
namespace Structure.ProcessManagement
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    public static class ProcessorControls
    {
        private static readonly object Lock = new object();

        private static readonly Process AppProcess = Process.GetCurrentProcess();
        private static readonly int ProcessorCount = Environment.ProcessorCount;
        /// <summary>
        /// This mask enables all cores: with 4 processors, (1 &lt;&lt; 4) - 1 = 15, which sets bits
        /// 0 to 3.
        /// </summary>
        private static readonly IntPtr DefaultAffinity = (IntPtr)((1 << Environment.ProcessorCount) - 1);

        private static Mutex _currentMutex;

        private static bool _isSingleCoreMode;

        public static bool IsSingleCoreMode
        {
            get { return _isSingleCoreMode; }
            set
            {
                SetSingleCoreMode(value);
            }
        }

        private static void SetSingleCoreMode(bool newValue)
        {
            lock (Lock)
            {
                if (_isSingleCoreMode == newValue)
                {
                    return;
                }

                if (newValue)
                {
                    SetProcessorAffinity();
                }
                else
                {
                    RestoreDefaultProcessorAffinity();
                }

                _isSingleCoreMode = newValue;
            }
        }

        private static void RestoreDefaultProcessorAffinity()
        {
            // ReleaseMutex only succeeds on the thread that acquired the mutex, so the mode must
            // be switched off on the same thread that switched it on.
            _currentMutex?.ReleaseMutex();
            _currentMutex?.Dispose();
            AppProcess.ProcessorAffinity = DefaultAffinity;
        }

        private static void SetProcessorAffinity()
        {
            var i = -1;
            var success = false;
            while (!success)
            {
                const bool initialOwner = false;
                _currentMutex = new Mutex(initialOwner, $"{typeof(DBA).FullName}_{++i}");
                
                try
                {
                    success = _currentMutex.WaitOne(1);

                    // Affinity is set on every attempt, not just the successful one. For example,
                    // slot 5 on 4 cores gives core 1 and mask 2.
                    var coreID = i % ProcessorCount;
                    var mask = 1 << (int)coreID;
                    AppProcess.ProcessorAffinity = (IntPtr)mask;
                }
                catch
                {
                    if (success)
                    {
                        throw;
                    }
                }
                finally
                {
                    if (!success)
                    {
                        _currentMutex.Dispose();
                    }
                }
            }
        }
    }
}
