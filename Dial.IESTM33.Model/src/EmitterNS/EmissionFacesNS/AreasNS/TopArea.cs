/*
 * Concrete area type that only forwards its parameterless constructor to EmissionAreaBase.
 */
namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS.AreasNS
{
    public class TopArea : EmissionAreaBase
    {
        public TopArea() : base() { }
    }
}
