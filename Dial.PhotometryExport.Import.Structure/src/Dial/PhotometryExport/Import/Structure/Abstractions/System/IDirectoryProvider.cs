/*
 * Puts directory creation and directory-name lookup behind a replaceable interface.
 */
namespace Dial.PhotometryExport.Import.Structure.Abstractions.System;

public interface IDirectoryProvider
{
	void CreateDirectory(string path);

	string GetDirectoryNameThrows(string path);
}
