// Namespaces that files import but use nothing from; a namespace needs a type to exist.
namespace Structure.IO
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Structure.IO.FileEntities.Base
{
    internal static class NamespaceAnchor
    {
    }
}
