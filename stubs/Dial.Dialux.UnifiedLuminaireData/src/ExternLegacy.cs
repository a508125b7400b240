// Stands in for the host library's legacy namespace that Structure's Photometry.cs imports; nothing of it is used.
namespace Dial.Dialux.extern_legacy;

/// <summary>
/// A namespace reaches other assemblies only through a type in it.
/// </summary>
internal static class NamespaceMarker
{
}
