/*
 * Scopes single-core mode to a using block: construction switches it on and Dispose switches it
 * off.
 */
namespace Structure.ProcessManagement
{
    using System;

    public class SingleCoreMode : IDisposable
    {
        public SingleCoreMode()
        {
            ProcessorControls.IsSingleCoreMode = true;
        }
        public void Dispose()
        {
            ProcessorControls.IsSingleCoreMode = false;
        }
    }
}
