// Stands in for the toolbox's legacy namespace that Structure's AttributeRepository.cs imports; nothing of it is used.
namespace M3DToolBoxLegacy;

/// <summary>
/// A namespace reaches other assemblies only through a type in it.
/// </summary>
internal static class NamespaceMarker
{
}
