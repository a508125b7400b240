// Interfaces of the LUMsearch attribute access; nothing calls through them, so they declare no
// members.
namespace Structure.LumSearchDataAccess
{
    public interface ILumsearchAttributeDataAccess
    {
    }

    public interface IAttributeDataAccess
    {
    }

    public interface ITemplateManager
    {
    }
}

namespace Structure.Repositories
{
    public interface IAttributeRepository
    {
    }
}
