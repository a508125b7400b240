/*
 * Puts the debugger-attached check behind a replaceable interface.
 */
namespace Dial.PhotometryExport.Import.Structure.Abstractions.System;

public interface IDebuggerProvider
{
	public bool IsDebuggerAttached();
}
